/*
 * Adapts the MVVM Light dialog interface to Xamarin.Forms by passing every call to DisplayAlert or
 * DisplayActionSheet on the single page given to Initialize. Initialize must run before any show
 * method, since the page field stays null until then. Each optional callback runs only after the
 * awaited dialog has been dismissed, and it receives the same result that the task returns.
 */
using GalaSoft.MvvmLight.Views;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Common.Services
{
    public class DialogService : IDialogService
    {
        public void Initialize(Page dialogPage)
        {
            _dialogPage = dialogPage;
        }

        public async Task ShowError(string message, string title, string buttonText, Action afterHideCallback)
        {
            await _dialogPage.DisplayAlert(title, message, buttonText);
            // A null callback is allowed and is simply skipped.
            if (afterHideCallback != null)
                afterHideCallback();
        }

        public async Task ShowError(Exception error, string title, string buttonText, Action afterHideCallback)
        {
            // Only the exception's Message is shown; the stack trace and inner exceptions are not.
            await _dialogPage.DisplayAlert(title, error.Message, buttonText);
            if (afterHideCallback != null)
                afterHideCallback();
        }

        public async Task ShowMessage(string message, string title)
        {
            await _dialogPage.DisplayAlert(title, message, "OK");
        }

        public async Task ShowMessage(string message, string title, string buttonText, Action afterHideCallback)
        {
            await _dialogPage.DisplayAlert(title, message, buttonText);
            if (afterHideCallback != null)
                afterHideCallback();
        }

        public async Task<bool> ShowMessage(string message, string title, string buttonConfirmText, string buttonCancelText, Action<bool> afterHideCallback)
        {
            // A two-button DisplayAlert yields true for the confirm button and false for cancel.
            // That value goes to the callback and is also returned.
            var response = await _dialogPage.DisplayAlert(title, message, buttonConfirmText, buttonCancelText);
            if (afterHideCallback != null)
                afterHideCallback(response);
            return response;
        }

        public async Task ShowMessageBox(string message, string title)
        {
            await _dialogPage.DisplayAlert(title, message, "OK");
        }

        public async Task<string> ShowActionSheet(string title, string buttonCancelText, string buttonDestructionText, string[] optionButtons, Action<string> afterHideCallback = null)
        {
            // The response is the text of the button the user tapped, which can also be the cancel
            // or destruction text.
            var response = await _dialogPage.DisplayActionSheet(title, buttonCancelText, buttonDestructionText, optionButtons);
            if (afterHideCallback != null)
                afterHideCallback(response);
            return response;
        }

        Page _dialogPage;
    }
}
