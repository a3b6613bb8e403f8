/*
 * Exposes the shared reader information to a view and offers one command, which navigates to the
 * connect page.
 */
using GalaSoft.MvvmLight.Views;
using GalaSoft.MvvmLight;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using Common.Models;

namespace Common.ViewModels
{
    public class ReaderViewModel : ViewModelBase
    {
        public ReaderViewModel(INavigationService navigator, ReaderInformation information)
        {
            this.navigator = navigator;
            
            ConnectCommand = new RelayCommand(ExecuteConnect);

            // This keeps the instance it was given, so changes made to that object elsewhere reach
            // views bound through Information.
            Information = information;
        }

        public ICommand ConnectCommand { get; private set; }

        public ReaderInformation Information { get; private set; }

        public void ExecuteConnect()
        {
            navigator.NavigateTo(ConnectViewModel.NavigationKey);
            RaisePropertyChanged("ReaderImageUri");
        }

        INavigationService navigator;
    }
}
