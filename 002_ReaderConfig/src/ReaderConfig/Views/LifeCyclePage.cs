using Common.ViewModels;
using Xamarin.Forms;

namespace ReaderConfig.Views
{
    /// <summary>
    /// Tells its view model when the page appears and disappears.
    /// </summary>
    public class LifeCyclePage : ContentPage
    {
        protected override void OnAppearing()
        {
            base.OnAppearing();
            (BindingContext as ILifeCycle)?.Shown();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            (BindingContext as ILifeCycle)?.Hidden();
        }
    }
}
