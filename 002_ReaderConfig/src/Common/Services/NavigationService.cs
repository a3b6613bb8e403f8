/*
 * Keeps one page factory per navigation key and pushes a newly built page from it onto a single
 * NavigationPage. Keys must be configured, and Initialize must have run, before any navigation. An
 * unknown key throws from the dictionary lookup. Each pushed page carries its key in ClassId so
 * CurrentPageKey can read it back.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Views;
using Xamarin.Forms;

namespace Common.Services
{
    /// <summary>
    /// Opens the page registered for each navigation key on one NavigationPage.
    /// </summary>
    public class NavigationService : INavigationService
    {
        public void Configure(string key, Func<Page> createPage)
        {
            // Indexer assignment, so configuring a key again replaces its factory instead of
            // throwing.
            pages[key] = createPage;
        }

        public NavigationPage Initialize(Page rootPage)
        {
            navigationPage = new NavigationPage(rootPage);
            return navigationPage;
        }

        public string CurrentPageKey
        {
            // Gives the key stamped by NavigateTo; the root tabbed page was never stamped.
            get { return navigationPage.CurrentPage.ClassId; }
        }

        public void GoBack()
        {
            navigationPage.PopAsync();
        }

        public void NavigateTo(string pageKey)
        {
            NavigateTo(pageKey, null);
        }

        public void NavigateTo(string pageKey, object parameter)
        {
            var page = pages[pageKey]();
            // The key is stamped before the push, so the page reports it as soon as it becomes
            // current.
            page.ClassId = pageKey;
            navigationPage.PushAsync(page);
        }

        readonly Dictionary<string, Func<Page>> pages = new Dictionary<string, Func<Page>>();
        NavigationPage navigationPage;
    }
}
