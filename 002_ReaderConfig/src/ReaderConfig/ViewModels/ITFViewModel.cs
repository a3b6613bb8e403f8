/*
 * Backs the settings page for the ITF symbology. The En, Va and Length properties each mirror one
 * setting of the ITFSymbology taken from AllSymbologies. A change made while connected is passed
 * to that object, and SetPermCommand then re-checks NeedsSaving. Shown and the connect and
 * disconnect callbacks set SerialNumber and IsConnected first, then LoadCurrentSettings refills
 * every setting with the active flag cleared, so loading sends nothing back. Length editing goes
 * through the shared CodeLengths object and the GetLengths page, whose answer arrives through
 * LengthsChanged.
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
    public class ITFViewModel : ViewModelBase, ILifeCycle
    {
        /// <summary>
        /// Created with this class's connect and disconnect handlers and kept in a field for the
        /// life of the view model.
        /// </summary>
        private ReaderChangeNotification readerChangeNotification;

        private INavigationService navigator;
        private DialogService dialogService;
        private ReaderInformation information;
        private CodeLengths codeLengths;

        private bool isConnected;
        /// <summary>
        /// False only while LoadCurrentSettings is copying values in. Every setter that writes to
        /// the symbology requires both IsConnected and active, so loaded values are not written
        /// back as changes.
        /// </summary>
        private bool active;

        private ITFSymbology symbology;
        private bool enITF;
        private int length1;
        private int length2;
        private int vaITFCheckDigitVerification;
        private bool enTransmitITFCheckDigits;
        private bool enConvertITFtoEAN13;

        public ICommand ClearCodeCommand { get; private set; }
        public ICommand SetPermCommand { get; private set; }
        public ICommand GetLengthsCommand { get; private set; }
        public ICommand ITFCheckDigitCommand { get; private set; }

        public ITFViewModel(IMonitorBarcode barcode, 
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

            // Runs for every scan, connected or not, and replaces the previous text.
            barcode.BarcodeScanned += (sender, e) => TestCode = e.Barcode;

            ClearCodeCommand = new RelayCommand(() => TestCode = tcEmpty);
            
            // After MakePermanent the command's CanExecute is re-queried, so its enabled state
            // follows the SaveRequired flags read by NeedsSaving.
            SetPermCommand = new RelayCommand(() => 
            {
                symbology.MakePermanent();
                (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
            },
            () => NeedsSaving());

            ITFCheckDigitCommand = new RelayCommand(async () => 
            {
                if (!IsConnected) return;
                // The chosen text is mapped back to its position in OptionsCheck, and that
                // position is the value stored in the setting; for example "OPCC Check Digit"
                // gives 2. Cancel, or any result not in the array, gives -1 and leaves the setting
                // alone.
                string result = await this.dialogService.ShowActionSheet("ITF Check Digit Verification", "Cancel", null, OptionsCheck);
                int index = Array.IndexOf(OptionsCheck, result);
                if (index != -1)
                {
                    VaITFCheckDigitVerification = index;
                }
            });

            GetLengthsCommand = new RelayCommand(GetLengths);
            this.codeLengths.LengthsChanged += CodeLengths_LengthsChanged;

            readerChangeNotification = new ReaderChangeNotification(ReaderConnected, ReaderDisconnecting);

            symbology = allSymbologies.Symb_ITF;
        }

        public static string NavigationKey { get { return "ITFPage"; } }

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

        /// <summary>
        /// IsConnected must be set before LoadCurrentSettings, which branches on it to either read
        /// the symbology or fill defaults.
        /// </summary>
        public void Shown()
        {
            SerialNumber = information.SerialNumber;
            IsConnected = information.IsConnected;
            LoadCurrentSettings();
        }

        public void Hidden()
        {
            // Nothing to do
        }

        /// <summary>
        /// Values are read through LoadCurrentSettings here too, so a page already shown is filled.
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
            // LoadCurrentSettings does not read from it and fills defaults instead.
            symbology.ClearCache();
            LoadCurrentSettings();
        }

        private void LoadCurrentSettings()
        {
            active = false;
            if (IsConnected)
            {
                // Plugged in...
                EnITF = symbology.ITF.IsEnabled;
                // Assigning the lengths raises LengthType, but with active false SetLengths is not
                // called, so no reader command is sent while loading.
                Length1 = symbology.ITFLengths.GetLength1;
                Length2 = symbology.ITFLengths.GetLength2;
                VaITFCheckDigitVerification = symbology.ITFCheckDigitVerification.GetValue;
                EnTransmitITFCheckDigits = symbology.TransmitITFCheckDigits.IsEnabled;
                EnConvertITFtoEAN13 = symbology.ConvertITFtoEAN13.IsEnabled;
            }
            else
            {
                // Not plugged in - use defaults
                EnITF = false;
                Length1 = 0;
                Length2 = 0;
                // Index 0 is "Disable" in OptionsCheck.
                VaITFCheckDigitVerification = 0;
                EnTransmitITFCheckDigits = false;
                EnConvertITFtoEAN13 = false;
            }
            // Set back only after all six settings are filled, so later user edits are sent to the
            // reader.
            active = true;
        }

        /// <summary>
        /// Checks there are unsaved commands in the chache
        /// </summary>
        /// <returns>True if any command needs to be saved</returns>
        private bool NeedsSaving()
        {
            // Check each setting whether a save is required
            if (symbology.ITF.SaveRequired) return true;

            // Each remaining setting is checked in turn, and the first SaveRequired found true is
            // enough to enable SetPermCommand.
            if (symbology.ITFLengths.SaveRequired) return true;

            if (symbology.ITFCheckDigitVerification.SaveRequired) return true;

            if (symbology.TransmitITFCheckDigits.SaveRequired) return true;

            if (symbology.ConvertITFtoEAN13.SaveRequired) return true;

            // Default - no save required
            return false;
        }

        public bool EnITF
        {
            get { return enITF; }
            set
            {
                // An unchanged value returns early, so re-assigning the same state sends nothing
                // and does not re-query the command.
                if (value == enITF) return;
                Set(ref enITF, value);
                // Send change to reader
                if (IsConnected && active)
                {
                    if (value) symbology.ITF.Enable();
                    else symbology.ITF.Disable();
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        private void GetLengths()
        {
            // CodeLengths is filled before navigating: the title, this page's key as CallerID, the
            // symbology's minimum and maximum lengths, and the current lengths. The edited result
            // comes back through CodeLengths_LengthsChanged.
            codeLengths.Title = "Set Lengths for " + "ITF";
            codeLengths.CallerID = NavigationKey;
            codeLengths.Mimimum = symbology.ITFLengths.GetMinimumLength;
            codeLengths.Maximum = symbology.ITFLengths.GetMaximumLength;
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
                // Each setter sends both fields. When connected, the first assignment pairs the
                // new Length1 with the old Length2, and the second sends the final pair: replacing
                // 2 and 2 with 4 and 10 sends (4,2) and then (4,10).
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
                    symbology.ITFLengths.SetLengths(length1, length2);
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
                    symbology.ITFLengths.SetLengths(length1, length2);
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        public string LengthType
        {
            // Recomputed from both lengths on every read; the length setters raise its change
            // notification.
            get { return CodeLengths.CodeLengthDescription(Length1, Length2); }
        }

        /// <summary>
        /// The position in this array is the check digit verification value exchanged with the
        /// symbology.
        /// </summary>
        private static string[] OptionsCheck = { "Disable", "USS Check Digit", "OPCC Check Digit" };

        public int VaITFCheckDigitVerification
        {
            get { return vaITFCheckDigitVerification; }
            set
            {
                Set(ref vaITFCheckDigitVerification, value);
                RaisePropertyChanged("StITFCheckDigitVerification");
                // Send change to reader
                if (IsConnected && active)
                {
                    symbology.ITFCheckDigitVerification.SetValue(value);
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        public string StITFCheckDigitVerification
        {
            // Indexes OptionsCheck directly, so the stored value must be 0, 1 or 2 for this to
            // return text.
            get { return OptionsCheck[vaITFCheckDigitVerification]; }
        }

        public bool EnTransmitITFCheckDigits
        {
            get { return enTransmitITFCheckDigits; }
            set
            {
                if (value == enTransmitITFCheckDigits) return;
                Set(ref enTransmitITFCheckDigits, value);
                // Send change to reader
                if (IsConnected && active)
                {
                    if (value) symbology.TransmitITFCheckDigits.Enable();
                    else symbology.TransmitITFCheckDigits.Disable();
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        public bool EnConvertITFtoEAN13
        {
            get { return enConvertITFtoEAN13; }
            set
            {
                if (value == enConvertITFtoEAN13) return;
                Set(ref enConvertITFtoEAN13, value);
                // Send change to reader
                if (IsConnected && active)
                {
                    if (value) symbology.ConvertITFtoEAN13.Enable();
                    else symbology.ConvertITFtoEAN13.Disable();
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }
    }
}
