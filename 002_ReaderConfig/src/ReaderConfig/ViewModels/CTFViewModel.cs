/*
 * Drives a settings page for one reader symbology, ObleMex's CTFSymbology, through a single on/off
 * switch and a test-scan display. The reader's connect and disconnect callbacks and the page's
 * Shown event all lead to LoadCurrentSettings, which copies the reader's state into EnCTF. While
 * it does so the active flag is cleared, so nothing is written back. Once active is set again,
 * toggling EnCTF writes the change to the reader's temporary memory, and SetPermCommand, enabled
 * only while a save is pending, commits it with MakePermanent. Every scanned barcode replaces
 * TestCode so the user can check the setting's effect.
 */
namespace ReaderConfig.ViewModels
{
    using Common.Models;
    using Common.Services;
    using Common.ViewModels;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Views;
    using ReaderConfig.Core.Services;
    using ReaderConfig.Models;
    using System.Windows.Input;

    public class CTFViewModel : ViewModelBase, ILifeCycle
    {
        /// <summary>
        /// Placeholder for TestCode before any scan and after ClearCodeCommand; being static, every
        /// instance shows the same text.
        /// </summary>
        private static string tcEmpty = "( Test scans appear here )";

        private ReaderChangeNotification readerChangeNotification;
        private INavigationService navigator;
        private ReaderInformation information;

        private bool isConnected;
        /// <summary>
        /// False only while LoadCurrentSettings copies values from the reader, so those assignments
        /// refresh the UI without being sent back to the reader as user changes.
        /// </summary>
        private bool active;

        private ObleMex.BarcodeConfiguration.CTFSymbology symbology;

        public CTFViewModel( IMonitorBarcode barcode, INavigationService navigator, ReaderInformation information, AllSymbologies allSymbologies)
        {
            this.navigator = navigator;
            this.information = information;

            barcode.BarcodeScanned += (sender, e) => // sender, args
            {
                TestCode = e.Barcode; // Display scanned code in TestCode.
            };

            ClearCodeCommand = new RelayCommand(() =>
            {
                TestCode = tcEmpty; // Erase current code from TestCode.
            }, false);

            // NeedsSaving is the can-execute test; after MakePermanent the command is re-queried
            // so the button disables once no save is pending.
            SetPermCommand = new RelayCommand(() =>
                {
                    symbology.MakePermanent();
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }, NeedsSaving, false);

            // Kept in a field so the notification object, and the two callbacks handed to it, stay
            // reachable as long as this view model.
            readerChangeNotification = new ReaderChangeNotification(ReaderConnected, ReaderDisconnecting);

            symbology = allSymbologies.Symb_CTF;
        }

        public ICommand ClearCodeCommand { get; private set; }

        public ICommand SetPermCommand { get; private set; }

        public static string NavigationKey
        {
            get
            {
                return "CTFPage";
            }
        }

        private string serialNumber = string.Empty;
        public string SerialNumber
        {
            get
            {
                return serialNumber;
            }
            set
            {
                Set(ref serialNumber, value);
            }
        }

        private string testCode = tcEmpty;
        public string TestCode
        {
            get
            {
                return testCode;
            }
            set
            {
                Set(ref testCode, value);
            }
        }

        public bool IsConnected
        {
            get
            {
                return isConnected;
            }
            set
            {
                Set(ref isConnected, value);
            }
        }

        /// <summary>
        /// Pulls connection state from the shared ReaderInformation, so a page first shown after
        /// the reader connected still starts with the right serial number and settings.
        /// </summary>
        public void Shown()
        {
            SerialNumber = information.SerialNumber;
            IsConnected = information.IsConnected;
            LoadCurrentSettings();
        }

        public void Hidden()
        {
        }

        private void ReaderConnected(ObleMex.Rfid.AsciiProtocol.Commands.VersionInformationCommand version)
        {
            SerialNumber = version.SerialNumber;
            IsConnected = true;
            LoadCurrentSettings();
        }

        private void ReaderDisconnecting()
        {
            SerialNumber = string.Empty;
            // IsConnected must be false before LoadCurrentSettings runs, so that it takes the else
            // branch and clears EnCTF without writing to the reader.
            IsConnected = false;
            symbology.ClearCache();
            LoadCurrentSettings();
        }

        private void LoadCurrentSettings()
        {
            active = false;
            if (IsConnected)
            {
                EnCTF = symbology.CTF.IsEnabled;
            }
            else
            {
                EnCTF = false;
            }
            active = true;
        }

        /// <summary>
        /// Can-execute test for SetPermCommand; true only while symbology.CTF reports SaveRequired.
        /// </summary>
        private bool NeedsSaving()
        {
            if (symbology.CTF.SaveRequired)
            {
                return true;
            }

            return false;
        }

        private bool enCTF;
        public bool EnCTF
        {
            get { return enCTF; }
            set
            {
                // Returning on an unchanged value keeps a repeated assignment of the current state
                // from writing to the reader again.
                if (value == enCTF) { return; }
                Set(ref enCTF, value);
                // Writes only when a reader is attached and the change did not come from
                // LoadCurrentSettings; the write goes to Temporary memory, so the permanent-save
                // button's enabled state is refreshed afterwards.
                if (IsConnected && active)
                {
                    if (value)
                    {
                        symbology.CTF.Enable(ObleMex.BarcodeConfiguration.ReaderMemory.Temporary);
                    }
                    else
                    {
                        symbology.CTF.Disable(ObleMex.BarcodeConfiguration.ReaderMemory.Temporary);
                    }
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

    }
}
