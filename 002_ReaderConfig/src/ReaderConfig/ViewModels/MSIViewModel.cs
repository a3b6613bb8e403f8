/*
 * Backs the settings page for the MSI symbology. The En, Va and Length properties each mirror one
 * setting of the MSISymbology from AllSymbologies, and a change made while connected is sent to
 * that object and makes SetPermCommand re-check NeedsSaving. The check digit count and the check
 * digit algorithm are picked from action sheets and stored as positions in OptionsCheck and
 * OptionsAlgorithm; matching St properties give the text. Shown and the connect and disconnect
 * callbacks set SerialNumber and IsConnected, then LoadCurrentSettings refills every setting with
 * active cleared. Lengths are edited through the shared CodeLengths object and the GetLengths
 * page.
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
    public class MSIViewModel : ViewModelBase, ILifeCycle
    {
        private ReaderChangeNotification readerChangeNotification;

        private INavigationService navigator;
        private DialogService dialogService;
        private ReaderInformation information;
        private CodeLengths codeLengths;

        private bool isConnected;
        /// <summary>
        /// False only while LoadCurrentSettings copies values in. Setters write to the symbology
        /// only when this flag and IsConnected are both true.
        /// </summary>
        private bool active;

        private MSISymbology symbology;
        private bool enMSI;
        private int length1;
        private int length2;
        private int vaMSICheckDigits;
        private bool enTransmitMSICheckDigits;
        private int vaMSICheckDigitAlgorithm;

        public ICommand ClearCodeCommand { get; private set; }
        public ICommand SetPermCommand { get; private set; }
        public ICommand GetLengthsCommand { get; private set; }
        public ICommand MSICheckDigitCommand { get; private set; }
        public ICommand MSIAlgorithmCommand { get; private set; }

        public MSIViewModel(IMonitorBarcode barcode,
            INavigationService navigator, IDialogService dialogService,
            ReaderInformation information, CodeLengths codeLengths, AllSymbologies allSymbologies)
        {
            this.navigator = navigator;
            // This explicit cast to the concrete DialogService, which provides ShowActionSheet,
            // makes the constructor throw InvalidCastException for any other IDialogService
            // implementation.
            this.dialogService = (DialogService)dialogService;
            this.information = information;
            this.codeLengths = codeLengths;

            // Every scan replaces TestCode, connected or not.
            barcode.BarcodeScanned += (sender, e) => TestCode = e.Barcode;

            ClearCodeCommand = new RelayCommand(() => TestCode = tcEmpty);
            
            // After MakePermanent, CanExecute is re-queried so the command's state follows the
            // SaveRequired flags read by NeedsSaving.
            SetPermCommand = new RelayCommand(() => 
            {
                symbology.MakePermanent();
                (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
            },
            () => NeedsSaving());

            MSICheckDigitCommand = new RelayCommand(async () => 
            {
                // Without a reader the sheet is not shown at all.
                if (!IsConnected) return;
                // The chosen text becomes its index in OptionsCheck; "Two MSI Check Digits" gives
                // 1. Cancel, or any result not in the array, gives -1 and changes nothing.
                string result = await this.dialogService.ShowActionSheet("MSI Check Digits", "Cancel", null, OptionsCheck);
                int index = Array.IndexOf(OptionsCheck, result);
                if (index != -1)
                {
                    VaMSICheckDigits = index;
                }
            });

            MSIAlgorithmCommand = new RelayCommand(async () =>
            {
                if (!IsConnected) return;
                string result = await this.dialogService.ShowActionSheet("MSI Check Digit Algorithm", "Cancel", null,
                    OptionsAlgorithm);
                // The same mapping is applied over OptionsAlgorithm: "MOD 10/MOD 10" gives 1, and
                // any result outside the array leaves the setting as it is.
                int index = Array.IndexOf(OptionsAlgorithm, result);
                if (index != -1)
                {
                    VaMSICheckDigitAlgorithm = index;
                }
            });

            GetLengthsCommand = new RelayCommand(GetLengths);
            this.codeLengths.LengthsChanged += CodeLengths_LengthsChanged;

            readerChangeNotification = new ReaderChangeNotification(ReaderConnected, ReaderDisconnecting);

            symbology = allSymbologies.Symb_MSI;
        }

        public static string NavigationKey { get { return "MSIPage"; } }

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
            // LoadCurrentSettings fills defaults without reading the symbology.
            symbology.ClearCache();
            LoadCurrentSettings();
        }

        private void LoadCurrentSettings()
        {
            active = false;
            if (IsConnected)
            {
                // Plugged in...
                EnMSI = symbology.MSI.IsEnabled;
                // With active false, the length setters raise LengthType but send no SetLengths.
                Length1 = symbology.MSILengths.GetLength1;
                Length2 = symbology.MSILengths.GetLength2;
                VaMSICheckDigits = symbology.MSICheckDigits.GetValue;
                EnTransmitMSICheckDigits = symbology.TransmitMSICheckDigits.IsEnabled;
                VaMSICheckDigitAlgorithm = symbology.MSICheckDigitAlgorithm.GetValue;
            }
            else
            {
                // Not plugged in - use defaults
                EnMSI = false;
                Length1 = 0;
                Length2 = 0;
                // Index 0 is "One MSI Check Digit" here and "MOD 10/MOD 11" for the algorithm
                // below.
                VaMSICheckDigits = 0;
                EnTransmitMSICheckDigits = false;
                VaMSICheckDigitAlgorithm = 0;
            }
            // Restored only after all six settings are filled, so later user edits are sent.
            active = true;
        }

        /// <summary>
        /// Checks there are unsaved commands in the chache
        /// </summary>
        /// <returns>True if any command needs to be saved</returns>
        private bool NeedsSaving()
        {
            // Check each setting whether a save is required
            if (symbology.MSI.SaveRequired) return true;

            // Each remaining setting is checked in turn, and the first SaveRequired found true is
            // enough to enable SetPermCommand.
            if (symbology.MSILengths.SaveRequired) return true;

            if (symbology.MSICheckDigits.SaveRequired) return true;

            if (symbology.TransmitMSICheckDigits.SaveRequired) return true;

            if (symbology.MSICheckDigitAlgorithm.SaveRequired) return true;

            // Default - no save required
            return false;
        }

        public bool EnMSI
        {
            get { return enMSI; }
            set
            {
                // An unchanged value returns early, so nothing is sent and CanExecute is not
                // re-queried.
                if (value == enMSI) return;
                Set(ref enMSI, value);
                // Send change to reader
                if (IsConnected && active)
                {
                    if (value) symbology.MSI.Enable();
                    else symbology.MSI.Disable();
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        private void GetLengths()
        {
            // CodeLengths is filled before navigating: the title, this page's key as CallerID, the
            // symbology's minimum and maximum lengths, and the current lengths. The edited result
            // returns through CodeLengths_LengthsChanged.
            codeLengths.Title = "Set Lengths for " + "MSI";
            codeLengths.CallerID = NavigationKey;
            codeLengths.Mimimum = symbology.MSILengths.GetMinimumLength;
            codeLengths.Maximum = symbology.MSILengths.GetMaximumLength;
            codeLengths.Length1 = Length1;
            codeLengths.Length2 = Length2;
            navigator.NavigateTo(GetLengthsViewModel.NavigationKey);
        }

        void CodeLengths_LengthsChanged(object sender, EventArgs e)
        {
            // The shared CodeLengths serves several pages, so only answers tagged with this page's
            // NavigationKey are applied.
            if (codeLengths.CallerID == NavigationKey)
            {
                // When connected, each assignment sends both fields, so replacing lengths 0 and 0
                // with 6 and 12 sends (6,0) and then (6,12).
                Length1 = codeLengths.Length1;
                Length2 = codeLengths.Length2;
            }
        }

        public int Length1
        {
            get { return length1; }
            set
            {
                // There is no early return here. An equal value raises no PropertyChanged for
                // Length1, but LengthType is still raised and SetLengths is still sent when
                // connected and active.
                Set(ref length1, value);
                RaisePropertyChanged("LengthType");
                // Send change to reader
                if (IsConnected && active)
                {
                    // Both lengths go to the reader together, using the fields after this update.
                    symbology.MSILengths.SetLengths(length1, length2);
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        public int Length2
        {
            get { return length2; }
            set
            {
                Set(ref length2, value);
                RaisePropertyChanged("LengthType");
                // Send change to reader
                if (IsConnected && active)
                {
                    symbology.MSILengths.SetLengths(length1, length2);
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        public string LengthType
        {
            get { return CodeLengths.CodeLengthDescription(Length1, Length2); }
        }

        /// <summary>
        /// The position here is the check digit count value exchanged with the symbology: 0 for
        /// one, 1 for two.
        /// </summary>
        private static string[] OptionsCheck = { "One MSI Check Digit", "Two MSI Check Digits" };

        public int VaMSICheckDigits
        {
            get { return vaMSICheckDigits; }
            set
            {
                Set(ref vaMSICheckDigits, value);
                RaisePropertyChanged("StMSICheckDigits");
                // Send change to reader
                if (IsConnected && active)
                {
                    symbology.MSICheckDigits.SetValue(value);
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        public string StMSICheckDigits
        {
            // Indexes OptionsCheck directly, so the stored value must be 0 or 1 for this to return
            // text.
            get { return OptionsCheck[vaMSICheckDigits]; }
        }

        public bool EnTransmitMSICheckDigits
        {
            get { return enTransmitMSICheckDigits; }
            set
            {
                if (value == enTransmitMSICheckDigits) return;
                Set(ref enTransmitMSICheckDigits, value);
                // Send change to reader
                if (IsConnected && active)
                {
                    if (value) symbology.TransmitMSICheckDigits.Enable();
                    else symbology.TransmitMSICheckDigits.Disable();
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// The position here is the algorithm value: 0 for "MOD 10/MOD 11", 1 for "MOD 10/MOD 10".
        /// </summary>
        private static string[] OptionsAlgorithm = { "MOD 10/MOD 11", "MOD 10/MOD 10" };

        public int VaMSICheckDigitAlgorithm
        {
            get { return vaMSICheckDigitAlgorithm; }
            set
            {
                // There is no equality check. An equal value still raises StMSICheckDigitAlgorithm
                // and is sent again when connected and active.
                Set(ref vaMSICheckDigitAlgorithm, value);
                RaisePropertyChanged("StMSICheckDigitAlgorithm");
                // Send change to reader
                if (IsConnected && active)
                {
                    symbology.MSICheckDigitAlgorithm.SetValue(value);
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        public string StMSICheckDigitAlgorithm
        {
            // The stored value must be 0 or 1 for this lookup to return text.
            get { return OptionsAlgorithm[vaMSICheckDigitAlgorithm]; }
        }

    }
}
