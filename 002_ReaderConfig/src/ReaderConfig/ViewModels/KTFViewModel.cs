/*
 * Backs the settings page for the KTF symbology, which has one on/off setting, EnKTF, mirrored
 * from the KTFSymbology taken from AllSymbologies. Shown and the reader connect and disconnect
 * callbacks set SerialNumber and IsConnected, then LoadCurrentSettings refills EnKTF with the
 * active flag cleared, so the loaded value is not sent back. Turning EnKTF on or off while
 * connected goes to the symbology and re-queries SetPermCommand. That command runs MakePermanent
 * while KTF reports SaveRequired. Scanned barcodes are shown in TestCode.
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
    public class KTFViewModel : ViewModelBase, ILifeCycle
    {
        private ReaderChangeNotification readerChangeNotification;

        private INavigationService navigator;
        private ReaderInformation information;

        private bool isConnected;
        /// <summary>
        /// False only during LoadCurrentSettings. EnKTF writes to the symbology only when this flag
        /// and IsConnected are both true.
        /// </summary>
        private bool active;

        private KTFSymbology symbology;
        private bool enKTF;

        public ICommand ClearCodeCommand { get; private set; }
        public ICommand SetPermCommand { get; private set; }

        public KTFViewModel(IMonitorBarcode barcode,
            INavigationService navigator, 
            ReaderInformation information, AllSymbologies allSymbologies)
        {
            this.navigator = navigator;
            this.information = information;

            // Every scan replaces TestCode, connected or not.
            barcode.BarcodeScanned += (sender, e) => TestCode = e.Barcode;

            ClearCodeCommand = new RelayCommand(() => TestCode = tcEmpty);

            // CanExecute is re-queried after MakePermanent so the command reflects
            // KTF.SaveRequired afterwards.
            SetPermCommand = new RelayCommand(() =>
                {
                    symbology.MakePermanent();
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                },
                () => NeedsSaving());

            // Built with this page's connect and disconnect handlers and kept in a field.
            readerChangeNotification = new ReaderChangeNotification(ReaderConnected, ReaderDisconnecting);

            symbology = allSymbologies.Symb_KTF;
        }

        public static string NavigationKey { get { return "KTFPage"; } }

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
            // Cleared before reloading. LoadCurrentSettings then takes the disconnected branch and
            // sets EnKTF to false without reading the symbology.
            symbology.ClearCache();
            LoadCurrentSettings();
        }

        private void LoadCurrentSettings()
        {
            active = false;
            if (IsConnected)
            {
                // Plugged in...
                EnKTF = symbology.KTF.IsEnabled;
            }
            else
            {
                // Not plugged in - use defaults
                EnKTF = false;
            }
            // Restored after loading so that later user changes are sent to the reader.
            active = true;
        }

        /// <summary>
        /// Checks there are unsaved commands in the chache
        /// </summary>
        /// <returns>True if any command needs to be saved</returns>
        private bool NeedsSaving()
        {
            // Check each setting whether a save is required
            if (symbology.KTF.SaveRequired) return true;

            // Default - no save required
            return false;
        }


        public bool EnKTF
        {
            get { return enKTF; }
            set
            {
                // An equal value returns early, so nothing is sent and CanExecute is not
                // re-queried.
                if (value == enKTF) return;
                Set(ref enKTF, value);
                // Send change to reader
                if (IsConnected && active)
                {
                    // Enable or Disable changes the symbology setting. NeedsSaving reads
                    // KTF.SaveRequired afterwards to decide whether SetPermCommand can run.
                    if (value) symbology.KTF.Enable();
                    else symbology.KTF.Disable();
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        // No other settings for KTF
    }
}
