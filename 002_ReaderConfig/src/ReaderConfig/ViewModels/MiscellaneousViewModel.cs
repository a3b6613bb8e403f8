/*
 * Backs the page for miscellaneous barcode settings, which here is the single Transmit Code ID
 * choice held by the MiscellaneousSymbology from AllSymbologies. The user picks from OptionsCodeID
 * in an action sheet, and the position of the pick becomes VaTransmitCodeIDCharacter. While
 * connected, that index is sent to the symbology and SetPermCommand re-checks NeedsSaving. Shown
 * and the connect and disconnect callbacks set SerialNumber and IsConnected before
 * LoadCurrentSettings refills the value with active cleared, so loading sends nothing back.
 */
using System;
using System.Windows.Input;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;

using Common.Models;
using Common.Services;
using Common.ViewModels;

using ReaderConfig.Core.Services;
using ReaderConfig.Models;

using ObleMex.BarcodeConfiguration;
using ObleMex.Rfid.AsciiProtocol;
using ObleMex.Rfid.AsciiProtocol.Commands;

namespace ReaderConfig.ViewModels
{
    public class MiscellaneousViewModel : ViewModelBase, ILifeCycle
    {
        private ReaderChangeNotification readerChangeNotification;

        private INavigationService navigator;
        private DialogService dialogService;
        private ReaderInformation information;

        private bool isConnected;
        /// <summary>
        /// False only while LoadCurrentSettings copies the value in. VaTransmitCodeIDCharacter
        /// writes to the symbology only when this flag and IsConnected are both true.
        /// </summary>
        private bool active;

        private MiscellaneousSymbology symbology;
        private int vaTransmitCodeIDCharacter;
        
        public ICommand ClearCodeCommand { get; private set; }
        public ICommand SetPermCommand { get; private set; }
        public ICommand TransmitCodeIDCommand { get; private set; }
        
        public MiscellaneousViewModel(IMonitorBarcode barcode,
            INavigationService navigator, IDialogService dialogService,
            ReaderInformation information, AllSymbologies allSymbologies)
        {
            this.navigator = navigator;
            // This explicit cast to the concrete DialogService, which provides ShowActionSheet,
            // makes the constructor throw InvalidCastException for any other IDialogService
            // implementation.
            this.dialogService = (DialogService)dialogService;
            this.information = information;

            // Every scan replaces TestCode, connected or not.
            barcode.BarcodeScanned += (sender, e) => TestCode = e.Barcode;

            ClearCodeCommand = new RelayCommand(() => TestCode = tcEmpty);

            // After MakePermanent, CanExecute is re-queried so the command's state follows
            // TransmitCodeIDCharacter.SaveRequired.
            SetPermCommand = new RelayCommand(() => 
                {
                    symbology.MakePermanent();
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                },
                () => NeedsSaving());

            TransmitCodeIDCommand = new RelayCommand(async () =>
            {
                // Nothing is offered without a reader.
                if (!IsConnected) return;
                string result = await this.dialogService.ShowActionSheet("Transmit Code ID", "Cancel", null, OptionsCodeID);
                // The chosen text becomes its index in OptionsCodeID; "Symbol Code ID" gives 2.
                // Cancel, or any result not in the array, gives -1 and leaves the setting
                // unchanged.
                int index = Array.IndexOf(OptionsCodeID, result);
                if (index != -1)
                {
                    VaTransmitCodeIDCharacter = index;
                }
            });

            readerChangeNotification = new ReaderChangeNotification(ReaderConnected, ReaderDisconnecting);

            symbology = allSymbologies.Symb_Miscellaneous;
        }

        public static string NavigationKey { get { return "MiscellaneousPage"; } }

        private static string tcEmpty = "( Test scans appear here )";

        private string serialNumber = String.Empty;
        public string SerialNumber
        {
            get { return serialNumber; }
            set { Set(ref serialNumber, value); }
        }

        private string testCode = tcEmpty;
        public string TestCode
        {
            get { return testCode; }
            set { Set(ref testCode, value); }
        }

        public bool IsConnected
        {
            get { return isConnected; }
            set
            {
                Set(ref isConnected, value);
                // Nothing else to do
            }
        }

        public void Shown()
        {
            SerialNumber = information.SerialNumber;
            // Set before LoadCurrentSettings, which branches on it.
            IsConnected = information.IsConnected;
            LoadCurrentSettings();
        }

        public void Hidden()
        {
            // Nothing to do
        }

        /// <summary>
        /// Values are read here too, so a page already shown is filled.
        /// </summary>
        private void ReaderConnected(VersionInformationCommand version)
        {
            SerialNumber = version.SerialNumber;
            IsConnected = true;
            LoadCurrentSettings();
        }

        private void ReaderDisconnecting()
        {
            SerialNumber = string.Empty;
            IsConnected = false;
            // The cache is cleared before reloading. With IsConnected now false,
            // LoadCurrentSettings stores 0 without reading the symbology.
            symbology.ClearCache();
            LoadCurrentSettings();
        }

        private void LoadCurrentSettings()
        {
            // Cleared so the value loaded below is stored and announced without calling SetValue.
            active = false;
            if (IsConnected)
            {
                // Plugged in...
                VaTransmitCodeIDCharacter = symbology.TransmitCodeIDCharacter.GetValue;
            }
            else
            {
                // Not plugged in - use defaults
                VaTransmitCodeIDCharacter = 0;
            }
            // Restored after loading so later user choices are sent to the reader.
            active = true;
        }

        /// <summary>
        /// Checks there are unsaved commands in the chache
        /// </summary>
        /// <returns>True if any command needs to be saved</returns>
        private bool NeedsSaving()
        {
            // Check each setting whether a save is required
            if (symbology.TransmitCodeIDCharacter.SaveRequired) return true;

            // Default - no save required
            return false;
        }

        /// <summary>
        /// The position in this array is the value exchanged with the symbology: 0 for "None", 1
        /// and 2 for the two ID kinds.
        /// </summary>
        private static string[] OptionsCodeID = { "None", "AIM Code ID", "Symbol Code ID" };

        public int VaTransmitCodeIDCharacter
        {
            get { return vaTransmitCodeIDCharacter; }
            set
            {
                // There is no equality check. An equal value still raises
                // StTransmitCodeIDCharacter and is sent again when connected and active.
                Set(ref vaTransmitCodeIDCharacter, value);
                RaisePropertyChanged("StTransmitCodeIDCharacter");
                // Send change to reader
                if (IsConnected && active)
                {
                    symbology.TransmitCodeIDCharacter.SetValue(value);
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        public string StTransmitCodeIDCharacter
        {
            // The stored value must be 0, 1 or 2 for this lookup to return text.
            get { return OptionsCodeID[vaTransmitCodeIDCharacter]; }
        }
    }
}
