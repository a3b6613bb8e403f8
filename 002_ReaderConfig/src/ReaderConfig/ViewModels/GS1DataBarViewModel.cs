/*
 * Drives the settings page for ObleMex's GS1DataBarSymbology, showing four independent on/off
 * settings and a test-scan display. LoadCurrentSettings copies all four from the reader, or sets
 * them all to false when no reader is attached, with the active flag cleared so those assignments
 * are not sent back. It runs from Shown, from the reader's connect callback and from its
 * disconnect callback. Each switch the user flips afterwards is written to the reader's temporary
 * memory and refreshes SetPermCommand. NeedsSaving enables that command when any of the four
 * settings reports a pending save, and the command then saves the whole symbology with
 * MakePermanent.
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

    public class GS1DataBarViewModel : ViewModelBase, ILifeCycle
    {
        /// <summary>
        /// Static placeholder for TestCode, restored by ClearCodeCommand; each scan overwrites it
        /// with the scanned barcode.
        /// </summary>
        private static string tcEmpty = "( Test scans appear here )";

        private ReaderChangeNotification readerChangeNotification;
        private INavigationService navigator;
        private ReaderInformation information;

        private bool isConnected;
        /// <summary>
        /// Suppresses reader writes in all four setters while LoadCurrentSettings is filling them
        /// from the reader.
        /// </summary>
        private bool active;

        private ObleMex.BarcodeConfiguration.GS1DataBarSymbology symbology;

        public GS1DataBarViewModel( IMonitorBarcode barcode, INavigationService navigator, ReaderInformation information, AllSymbologies allSymbologies)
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

            // MakePermanent acts on the whole symbology, so a single command commits whichever of
            // the four settings changed; the re-query then disables the button.
            SetPermCommand = new RelayCommand(() =>
                {
                    symbology.MakePermanent();
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }, NeedsSaving, false);

            // The callbacks passed here keep the page in step with the reader even when it
            // connects or disconnects while the page is open.
            readerChangeNotification = new ReaderChangeNotification(ReaderConnected, ReaderDisconnecting);

            symbology = allSymbologies.Symb_GS1DataBar;
        }

        public ICommand ClearCodeCommand { get; private set; }
        public ICommand SetPermCommand { get; private set; }

        public static string NavigationKey
        {
            get
            {
                return "GS1DataBarPage";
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
                Set( ref isConnected, value);
            }
        }

        /// <summary>
        /// Syncs from the shared ReaderInformation on each appearance, since the reader may have
        /// connected or disconnected before this page was shown.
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
            // Cleared before LoadCurrentSettings so that the else branch runs and all four
            // switches show off.
            IsConnected = false;
            symbology.ClearCache();
            LoadCurrentSettings();
        }

        private void LoadCurrentSettings()
        {
            // While active is false, each assignment below still raises its property change for
            // the UI but skips the Enable/Disable call.
            active = false;
            if (IsConnected)
            {
                EnGS1DataBar14 = symbology.GS1DataBar14.IsEnabled;
                EnGS1DataBarLimited = symbology.GS1DataBarLimited.IsEnabled;
                EnGS1DataBarExpanded = symbology.GS1DataBarExpanded.IsEnabled;
                EnConvertGS1DataBartoUPCEAN = symbology.ConvertGS1DataBartoUPCEAN.IsEnabled;
            }
            else
            {
                // Disconnected state shows all four settings off; nothing is written because
                // IsConnected is false.
                EnGS1DataBar14 = false;
                EnGS1DataBarLimited = false;
                EnGS1DataBarExpanded = false;
                EnConvertGS1DataBartoUPCEAN = false;
            }
            active = true;
        }

        /// <summary>
        /// Any one of the four settings with SaveRequired set is enough to enable SetPermCommand;
        /// checks stop at the first true, in the same order as the properties.
        /// </summary>
        private bool NeedsSaving()
        {
            if (symbology.GS1DataBar14.SaveRequired)
            {
                return true;
            }

            if (symbology.GS1DataBarLimited.SaveRequired)
            {
                return true;
            }

            if (symbology.GS1DataBarExpanded.SaveRequired)
            {
                return true;
            }

            if (symbology.ConvertGS1DataBartoUPCEAN.SaveRequired)
            {
                return true;
            }

            return false;
        }

        private bool enGS1DataBar14;
        public bool EnGS1DataBar14
        {
            get { return enGS1DataBar14; }
            set
            {
                // An unchanged value returns before Set, so no reader write and no command
                // re-query happen.
                if (value == enGS1DataBar14) { return; }
                Set(ref enGS1DataBar14, value);
                // Only a user change while connected reaches the reader; during
                // LoadCurrentSettings, or with no reader attached, the field changes alone.
                if (IsConnected && active)
                {
                    if (value)
                    {
                        // Temporary memory holds the change until SetPermCommand runs
                        // MakePermanent.
                        symbology.GS1DataBar14.Enable(ObleMex.BarcodeConfiguration.ReaderMemory.Temporary);
                    }
                    else
                    {
                        symbology.GS1DataBar14.Disable(ObleMex.BarcodeConfiguration.ReaderMemory.Temporary);
                    }
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        private bool enGS1DataBarLimited;
        public bool EnGS1DataBarLimited
        {
            get { return enGS1DataBarLimited; }
            set
            {
                // Same early return as the other switches; it prevents repeated writes of the same
                // state.
                if (value == enGS1DataBarLimited) { return; }
                Set(ref enGS1DataBarLimited, value);
                // Guarded like the other switches, so the reader only sees changes made after
                // loading finished.
                if (IsConnected && active)
                {
                    if (value)
                    {
                        symbology.GS1DataBarLimited.Enable(ObleMex.BarcodeConfiguration.ReaderMemory.Temporary);
                    }
                    else
                    {
                        symbology.GS1DataBarLimited.Disable(ObleMex.BarcodeConfiguration.ReaderMemory.Temporary);
                    }
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        private bool enGS1DataBarExpanded;
        public bool EnGS1DataBarExpanded
        {
            get { return enGS1DataBarExpanded; }
            set
            {
                // Returning early here also skips the re-query of SetPermCommand when nothing
                // changed.
                if (value == enGS1DataBarExpanded) { return; }
                Set(ref enGS1DataBarExpanded, value);
                // Written to Temporary memory only; the setting is kept permanently only after
                // SetPermCommand.
                if (IsConnected && active)
                {
                    if (value)
                    {
                        symbology.GS1DataBarExpanded.Enable(ObleMex.BarcodeConfiguration.ReaderMemory.Temporary);
                    }
                    else
                    {
                        symbology.GS1DataBarExpanded.Disable(ObleMex.BarcodeConfiguration.ReaderMemory.Temporary);
                    }
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        private bool enConvertGS1DataBartoUPCEAN;
        public bool EnConvertGS1DataBartoUPCEAN
        {
            get { return enConvertGS1DataBartoUPCEAN; }
            set
            {
                // Same pattern as the three switches above: early return, Set, then a guarded
                // write to Temporary memory.
                if (value == enConvertGS1DataBartoUPCEAN) { return; }
                Set(ref enConvertGS1DataBartoUPCEAN, value);
                // Enabling or disabling goes through ConvertGS1DataBartoUPCEAN, the fourth setting
                // that NeedsSaving checks.
                if (IsConnected && active)
                {
                    if (value)
                    {
                        symbology.ConvertGS1DataBartoUPCEAN.Enable(ObleMex.BarcodeConfiguration.ReaderMemory.Temporary);
                    }
                    else
                    {
                        symbology.ConvertGS1DataBartoUPCEAN.Disable(ObleMex.BarcodeConfiguration.ReaderMemory.Temporary);
                    }
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

    }
}
