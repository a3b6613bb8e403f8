/*
 * Backs a settings page for the composite barcode options of a connected reader, mirrored from the
 * CompositeSymbology in AllSymbologies: four on/off options and two modes stored as indexes into
 * fixed option lists. LoadCurrentSettings copies the values in while the active flag is cleared,
 * so only later user edits are written back through Enable, Disable or SetValue. The two modes are
 * picked from action sheets shown by the dialog service, and the chosen text is mapped back to an
 * index. SetPermCommand is enabled only while some option reports SaveRequired, and its state is
 * re-evaluated after every change sent to the reader.
 */
using System;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using ObleMex.BarcodeConfiguration;
using ObleMex.Rfid.AsciiProtocol;
using ObleMex.Rfid.AsciiProtocol.Commands;
using Common.ViewModels;
using Common.Services;
using Common.Models;
using ReaderConfig.Models;
using ReaderConfig.Core.Services;

namespace ReaderConfig.ViewModels
{
    public class CompositeViewModel : ViewModelBase, ILifeCycle
    {
        private ReaderChangeNotification readerChangeNotification;
        private INavigationService navigator;
        private DialogService dialogService;
        private ReaderInformation information;

        private bool isConnected;
        /// <summary>
        /// False during LoadCurrentSettings, so values read from the reader are not sent back
        /// through the setters.
        /// </summary>
        private bool active;
        private CompositeSymbology symbology;

        public ICommand ClearCodeCommand { get; private set; }
        public ICommand SetPermCommand { get; private set; }
        public ICommand CompositeModeCommand { get; private set; }
        public ICommand CompositeBeepCommand { get; private set; }

        public CompositeViewModel(IMonitorBarcode barcode, 
            INavigationService navigator, IDialogService dialogService, ReaderInformation information, 
            AllSymbologies allSymbologies)
        {
            this.navigator = navigator;
            // The cast requires the concrete DialogService, whose ShowActionSheet is used below.
            // Passing any other IDialogService implementation makes the constructor throw
            // InvalidCastException.
            this.dialogService = (DialogService)dialogService;
            this.information = information;

            barcode.BarcodeScanned += (sender, e) =>
            {
                TestCode = e.Barcode;
            };

            ClearCodeCommand = new RelayCommand(() => {
                TestCode = tcEmpty;
                });

            // Re-evaluating CanExecute after MakePermanent keeps the button in step with the
            // SaveRequired flags.
            SetPermCommand = new RelayCommand(() => {
                symbology.MakePermanent();
                (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                },
                () => NeedsSaving());

            // Does nothing while disconnected. The picked text is looked up in OptionsMode to get
            // its index, so choosing "UPC Always Linked" stores 1. Cancel, or any text not in the
            // list, gives -1 and leaves the mode unchanged.
            CompositeModeCommand = new RelayCommand(async () => {
                if (!IsConnected) { return; }
                string choice = await this.dialogService.ShowActionSheet("UPC Composite Mode", "Cancel", null, OptionsMode);
                int value = Array.IndexOf(OptionsMode, choice);
                if (value != -1) { VaUPCCompositeMode = value; }
                });

            // Same lookup against OptionsBeep. For example, "Double Beep after both are decoded"
            // gives 2.
            CompositeBeepCommand = new RelayCommand(async () => {
                if (!IsConnected) { return; }
                string choice = await this.dialogService.ShowActionSheet("Composite Beep Mode", "Cancel", null, OptionsBeep);
                int value = Array.IndexOf(OptionsBeep, choice);
                if (value != -1) { VaCompositeBeepMode = value; }
                });

            readerChangeNotification = new ReaderChangeNotification(
                version => ReaderConnected(version),
                () => ReaderDisconnecting()
                );

            symbology = allSymbologies.Symb_Composite;
        }

        public static string NavigationKey { get { return "CompositePage"; } }

        private string serialNumber = string.Empty;
        public string SerialNumber
        {
            get { return serialNumber; }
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
            get { return isConnected; }
            set
            {
                Set(ref isConnected, value);
            }
        }

        /// <summary>
        /// Copies the cached serial number and connection state from ReaderInformation, then
        /// reloads every option for display.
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

        private void ReaderConnected(VersionInformationCommand version)
        {
            SerialNumber = version.SerialNumber;
            IsConnected = true;
            LoadCurrentSettings();
        }

        /// <summary>
        /// Clears the cached values. The reload then sets both modes to 0, so their text shows the
        /// first entry of each list.
        /// </summary>
        private void ReaderDisconnecting()
        {
            SerialNumber = String.Empty;
            IsConnected = false;

            symbology.ClearCache();

            LoadCurrentSettings();
        }

        /// <summary>
        /// Mode values read through GetValue become indexes into OptionsMode and OptionsBeep, so
        /// they must be 0, 1 or 2 for the text properties to be read.
        /// </summary>
        private void LoadCurrentSettings()
        {
            active = false;
            if (IsConnected)
            {
                EnCompositeCCC = symbology.CompositeCCC.IsEnabled;
                EnCompositeCCAB = symbology.CompositeCCAB.IsEnabled;
                EnCompositeTLC39 = symbology.CompositeTLC39.IsEnabled;
                VaUPCCompositeMode = symbology.UPCCompositeMode.GetValue;
                VaCompositeBeepMode = symbology.CompositeBeepMode.GetValue;
                EnGS1128EmulationModeforUCCEANCompositeCodes = symbology.GS1128EmulationModeforUCCEANCompositeCodes.IsEnabled;
            }
            else
            {
                EnCompositeCCC = false;
                EnCompositeCCAB = false;
                EnCompositeTLC39 = false;
                VaUPCCompositeMode = 0;
                VaCompositeBeepMode = 0;
                EnGS1128EmulationModeforUCCEANCompositeCodes = false;
            }
            active = true;
        }

        /// <summary>
        /// Returns true at the first of the six options whose SaveRequired is set; this is the
        /// CanExecute of SetPermCommand.
        /// </summary>
        private bool NeedsSaving()
        {
            if (symbology.CompositeCCC.SaveRequired) { return true; }
            if (symbology.CompositeCCAB.SaveRequired) { return true; }
            if (symbology.CompositeTLC39.SaveRequired) { return true; }
            if (symbology.UPCCompositeMode.SaveRequired) { return true; }
            if (symbology.CompositeBeepMode.SaveRequired) { return true; }
            if (symbology.GS1128EmulationModeforUCCEANCompositeCodes.SaveRequired) { return true; }
            return false;
        }

        private bool enCompositeCCC;
        public bool EnCompositeCCC
        {
            get { return enCompositeCCC; }
            set
            {
                // Skips unchanged values, so rebinding sends nothing to the reader.
                if (value == enCompositeCCC) { return; }
                Set(ref enCompositeCCC, value);
                // Only edits made after a load are sent; during a load, active is false.
                if (IsConnected && active)
                {
                    if (value)
                        symbology.CompositeCCC.Enable();
                    else
                        symbology.CompositeCCC.Disable();
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        private bool enCompositeCCAB;
        public bool EnCompositeCCAB
        {
            get { return enCompositeCCAB; }
            set
            {
                if (value == enCompositeCCAB) { return; }
                Set(ref enCompositeCCAB, value);
                if (IsConnected && active)
                {
                    if (value)
                        symbology.CompositeCCAB.Enable();
                    else
                        symbology.CompositeCCAB.Disable();
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        private bool enCompositeTLC39;
        public bool EnCompositeTLC39
        {
            get { return enCompositeTLC39; }
            set
            {
                if (value == enCompositeTLC39) { return; }
                Set(ref enCompositeTLC39, value);
                if (IsConnected && active)
                {
                    if (value)
                        symbology.CompositeTLC39.Enable();
                    else
                        symbology.CompositeTLC39.Disable();
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// The position of each entry is the value stored in VaUPCCompositeMode and passed to
        /// SetValue, so the order must not change.
        /// </summary>
        private static string[] OptionsMode = { 
            "UPC Never Linked", 
            "UPC Always Linked", 
            "Autodiscriminate UPC Composites" 
        };

        private int vaUPCCompositeMode;
        public int VaUPCCompositeMode
        {
            get
            {
                return vaUPCCompositeMode;
            }

            set
            {
                // No equality check, so picking the current option again still sends SetValue and
                // re-evaluates SetPermCommand.
                Set(ref vaUPCCompositeMode, value);
                // The text is derived from the index, so its binding is refreshed with it.
                RaisePropertyChanged("StUPCCompositeMode");
                if (IsConnected && active)
                {
                    symbology.UPCCompositeMode.SetValue(value);
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }
        public string StUPCCompositeMode
        {
            get
            {
                // Indexes the array directly, so any stored value outside 0 to 2 throws
                // IndexOutOfRangeException when the text is read.
                return OptionsMode[vaUPCCompositeMode];
            }
        }

        /// <summary>
        /// As with OptionsMode, each entry's index is the value sent to CompositeBeepMode.SetValue.
        /// </summary>
        private static string[] OptionsBeep = { 
            "Single Beep after both are decoded", 
            "Beep as each code type is decoded", 
            "Double Beep after both are decoded" 
        };

        private int vaCompositeBeepMode;
        public int VaCompositeBeepMode
        {
            get
            {
                return vaCompositeBeepMode;
            }

            set
            {
                Set(ref vaCompositeBeepMode, value);
                RaisePropertyChanged("StCompositeBeepMode");
                if (IsConnected && active)
                {
                    symbology.CompositeBeepMode.SetValue(value);
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }
        public string StCompositeBeepMode
        {
            get
            {
                // Same 0 to 2 range requirement as StUPCCompositeMode.
                return OptionsBeep[vaCompositeBeepMode];
            }
        }


        private bool enGS1128EmulationModeforUCCEANCompositeCodes;
        public bool EnGS1128EmulationModeforUCCEANCompositeCodes
        {
            get { return enGS1128EmulationModeforUCCEANCompositeCodes; }
            set
            {
                // Follows the same pattern as the other on/off options: unchanged values return
                // early, and only post-load edits reach the reader.
                if (value == enGS1128EmulationModeforUCCEANCompositeCodes) { return; }
                Set(ref enGS1128EmulationModeforUCCEANCompositeCodes, value);
                if (IsConnected && active)
                {
                    if (value)
                        symbology.GS1128EmulationModeforUCCEANCompositeCodes.Enable();
                    else
                        symbology.GS1128EmulationModeforUCCEANCompositeCodes.Disable();
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }
        
        /// <summary>
        /// Placeholder shown before any scan and after ClearCodeCommand.
        /// </summary>
        private static string tcEmpty = "( Test scans appear here )";

    }
}
