/*
 * Backs a settings page for the Code 39 barcode options of a connected reader. Each bindable
 * option property mirrors one setting of the Code39Symbology taken from AllSymbologies.
 * LoadCurrentSettings copies the values in while the active flag is cleared, so only later user
 * edits are written back through Enable, Disable or SetLengths. Connection changes arrive through
 * ReaderChangeNotification, and page visibility arrives through Shown; both reload every value.
 * The two lengths are edited on a separate page through the shared CodeLengths model, and
 * SetPermCommand is enabled only while some option reports SaveRequired.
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
    public class Code39ViewModel : ViewModelBase, ILifeCycle
    {
        /// <summary>
        /// Routes reader connect and disconnect events to ReaderConnected and ReaderDisconnecting.
        /// </summary>
        private ReaderChangeNotification readerChangeNotification;
        private INavigationService navigator;
        private ReaderInformation information;
        /// <summary>
        /// Shared with the lengths editor page: GetLengths writes the request into it, and
        /// CodeLengths_LengthsChanged reads the edited result back.
        /// </summary>
        private CodeLengths codeLengths;

        private bool isConnected;
        /// <summary>
        /// False while LoadCurrentSettings copies values from the symbology, so the property
        /// setters only store them and send nothing back to the reader. It is set true at the end
        /// of each load.
        /// </summary>
        private bool active;
        private Code39Symbology symbology;

        public ICommand ClearCodeCommand { get; private set; }
        public ICommand SetPermCommand { get; private set; }
        public ICommand GetLengthsCommand { get; private set; }

        public Code39ViewModel(IMonitorBarcode barcode, INavigationService navigator, ReaderInformation information, CodeLengths codeLengths, AllSymbologies allSymbologies)
        {
            this.navigator = navigator;
            this.information = information;
            this.codeLengths = codeLengths;

            // Every scan reported by the barcode monitor replaces the test text, whether or not
            // this page is visible.
            barcode.BarcodeScanned += (sender, e) =>
            {
                TestCode = e.Barcode;
            };

            ClearCodeCommand = new RelayCommand(() => {
                TestCode = tcEmpty;
                });

            // Writes the session changes to permanent storage through MakePermanent, then
            // re-evaluates NeedsSaving so the command's enabled state follows the new SaveRequired
            // flags.
            SetPermCommand = new RelayCommand(() => {
                symbology.MakePermanent();
                (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                },
                () => NeedsSaving());

            GetLengthsCommand = new RelayCommand(() => GetLengths());
            // The handler runs for every LengthsChanged on the shared model, including edits
            // started by other pages. CodeLengths_LengthsChanged filters them by CallerID.
            this.codeLengths.LengthsChanged += CodeLengths_LengthsChanged;

            readerChangeNotification = new ReaderChangeNotification(
                version => ReaderConnected(version),
                () => ReaderDisconnecting()
                );

            symbology = allSymbologies.Symb_Code39;
        }

        /// <summary>
        /// Used both as the navigation key for this page and as the CallerID that marks this page's
        /// requests to the lengths editor.
        /// </summary>
        public static string NavigationKey { get { return "Code39Page"; } }

        private string serialNumber = string.Empty;
        public string SerialNumber
        {
            get { return serialNumber; }
            set
            {
                Set(ref serialNumber, value);
            }
        }

        /// <summary>
        /// Starts as the placeholder text. The static tcEmpty is initialized before any instance is
        /// created.
        /// </summary>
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
        /// Runs when the page appears. It copies the serial number and connection state from
        /// ReaderInformation, then reloads every option so the page reflects changes made while it
        /// was hidden.
        /// </summary>
        public void Shown()
        {
            SerialNumber = information.SerialNumber;
            IsConnected = information.IsConnected;

            LoadCurrentSettings();
        }

        /// <summary>
        /// Nothing is detached on hide, so the scan handler and the reader notifications stay
        /// active.
        /// </summary>
        public void Hidden()
        {
        }

        /// <summary>
        /// Option values are read from the reader here too, so a page already shown is filled.
        /// </summary>
        private void ReaderConnected(VersionInformationCommand version)
        {
            SerialNumber = version.SerialNumber;
            IsConnected = true;
            LoadCurrentSettings();
        }

        /// <summary>
        /// Clears the symbology's cached values before the reload. With IsConnected now false,
        /// LoadCurrentSettings resets every option to false and both lengths to 0 without
        /// contacting the reader.
        /// </summary>
        private void ReaderDisconnecting()
        {
            SerialNumber = String.Empty;
            IsConnected = false;

            symbology.ClearCache();

            LoadCurrentSettings();
        }

        /// <summary>
        /// Clearing active first stops the setters from calling Enable, Disable or SetLengths for
        /// values that just came from the reader. When disconnected, the same properties are reset
        /// to false or 0 so the page shows no stale settings.
        /// </summary>
        private void LoadCurrentSettings()
        {
            active = false;
            if (IsConnected)
            {
                EnCode39 = symbology.Code39.IsEnabled;
                EnTriopticCode39 = symbology.TriopticCode39.IsEnabled;
                EnConvertCode39toCode32 = symbology.ConvertCode39toCode32.IsEnabled;
                EnCode32Prefix = symbology.Code32Prefix.IsEnabled;
                Length1 = symbology.Code39Lengths.GetLength1;
                Length2 = symbology.Code39Lengths.GetLength2;
                EnCode39CheckDigitVerification = symbology.Code39CheckDigitVerification.IsEnabled;
                EnTransmitCode39CheckDigit = symbology.TransmitCode39CheckDigit.IsEnabled;
                EnCode39FullASCIIConversion = symbology.Code39FullASCIIConversion.IsEnabled;
                EnCode39Buffering = symbology.Code39Buffering.IsEnabled;
            }
            else
            {
                EnCode39 = false;
                EnTriopticCode39 = false;
                EnConvertCode39toCode32 = false;
                EnCode32Prefix = false;
                Length1 = 0;
                Length2 = 0;
                EnCode39CheckDigitVerification = false;
                EnTransmitCode39CheckDigit = false;
                EnCode39FullASCIIConversion = false;
                EnCode39Buffering = false;
            }
            active = true;
        }

        /// <summary>
        /// Checks all nine options and returns true at the first one whose SaveRequired is set. The
        /// result is the CanExecute of SetPermCommand, so any single unsaved option enables the
        /// button.
        /// </summary>
        private bool NeedsSaving()
        {
            if (symbology.Code39.SaveRequired) { return true; }
            if (symbology.TriopticCode39.SaveRequired) { return true; }
            if (symbology.ConvertCode39toCode32.SaveRequired) { return true; }
            if (symbology.Code32Prefix.SaveRequired) { return true; }
            if (symbology.Code39Lengths.SaveRequired) { return true; }
            if (symbology.Code39CheckDigitVerification.SaveRequired) { return true; }
            if (symbology.TransmitCode39CheckDigit.SaveRequired) { return true; }
            if (symbology.Code39FullASCIIConversion.SaveRequired) { return true; }
            if (symbology.Code39Buffering.SaveRequired) { return true; }
            return false;
        }

        private bool enCode39;
        public bool EnCode39
        {
            get { return enCode39; }
            set
            {
                // Skips unchanged values, so rebinding the same state sends nothing to the reader.
                if (value == enCode39) { return; }
                Set(ref enCode39, value);
                // Only edits made after a load reach the reader. During LoadCurrentSettings,
                // active is false and the value is only stored.
                if (IsConnected && active)
                {
                    // After Enable or Disable, the option may need saving, so SetPermCommand's
                    // CanExecute is re-evaluated.
                    if (value)
                        symbology.Code39.Enable();
                    else
                        symbology.Code39.Disable();
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        private bool enTriopticCode39;
        public bool EnTriopticCode39
        {
            get { return enTriopticCode39; }
            set
            {
                if (value == enTriopticCode39) { return; }
                Set(ref enTriopticCode39, value);
                if (IsConnected && active)
                {
                    if (value)
                        symbology.TriopticCode39.Enable();
                    else
                        symbology.TriopticCode39.Disable();
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        private bool enConvertCode39toCode32;
        public bool EnConvertCode39toCode32
        {
            get { return enConvertCode39toCode32; }
            set
            {
                if (value == enConvertCode39toCode32) { return; }
                Set(ref enConvertCode39toCode32, value);
                if (IsConnected && active)
                {
                    if (value)
                        symbology.ConvertCode39toCode32.Enable();
                    else
                        symbology.ConvertCode39toCode32.Disable();
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        private bool enCode32Prefix;
        public bool EnCode32Prefix
        {
            get { return enCode32Prefix; }
            set
            {
                if (value == enCode32Prefix) { return; }
                Set(ref enCode32Prefix, value);
                if (IsConnected && active)
                {
                    if (value)
                        symbology.Code32Prefix.Enable();
                    else
                        symbology.Code32Prefix.Disable();
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Fills the shared model with this page's title and identity, the symbology's allowed
        /// minimum and maximum, and the current lengths, then opens the lengths page. The result
        /// comes back through CodeLengths_LengthsChanged.
        /// </summary>
        private void GetLengths()
        {
            codeLengths.Title = "Set Lengths for Code 39";
            codeLengths.CallerID = NavigationKey;
            codeLengths.Mimimum = symbology.Code39Lengths.GetMinimumLength;
            codeLengths.Maximum = symbology.Code39Lengths.GetMaximumLength;
            codeLengths.Length1 = Length1;
            codeLengths.Length2 = Length2;
            navigator.NavigateTo(GetLengthsViewModel.NavigationKey);
        }

        private void CodeLengths_LengthsChanged(object sender, EventArgs e)
        {
            // Ignores results from edits that another page requested through the same shared
            // model.
            if (codeLengths.CallerID == NavigationKey)
            {
                // Assigning Length1 and then Length2 sends two SetLengths calls when connected.
                // For old lengths 4 and 20 and new lengths 6 and 30, the reader first gets (6, 20)
                // and then (6, 30).
                Length1 = codeLengths.Length1;
                Length2 = codeLengths.Length2;
            }
        }

        private int length1;
        
        public int Length1
        {
            get
            { return length1; }
            set
            {
                // Unlike the option flags, there is no equality check here, so every assignment
                // after a load resends both lengths.
                Set(ref length1, value);
                // LengthType is computed from both lengths, so its binding is refreshed on each
                // change.
                RaisePropertyChanged("LengthType");
                if (IsConnected && active)
                {
                    // The pair always goes together: the new length1 is sent with the stored
                    // length2.
                    symbology.Code39Lengths.SetLengths(length1, length2);
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }
        
        private int length2;
        
        public int Length2
        {
            get
            { return length2; }
            set
            {
                Set(ref length2, value);
                RaisePropertyChanged("LengthType");
                if (IsConnected && active)
                {
                    // The new length2 is sent with the stored length1.
                    symbology.Code39Lengths.SetLengths(length1, length2);
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }
        
        /// <summary>
        /// Converts the length values into a descriptive string
        /// </summary>
        /// <returns>
        /// A feedback string indicating how the length values 
        /// have been interpreted.
        /// </returns>
        public string LengthType
        {
            get { return CodeLengths.CodeLengthDescription(Length1, Length2); }
        }

        private bool enCode39CheckDigitVerification;
        public bool EnCode39CheckDigitVerification
        {
            get { return enCode39CheckDigitVerification; }
            set
            {
                if (value == enCode39CheckDigitVerification) { return; }
                Set(ref enCode39CheckDigitVerification, value);
                if (IsConnected && active)
                {
                    if (value)
                        symbology.Code39CheckDigitVerification.Enable();
                    else
                        symbology.Code39CheckDigitVerification.Disable();
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        private bool enTransmitCode39CheckDigit;
        public bool EnTransmitCode39CheckDigit
        {
            get { return enTransmitCode39CheckDigit; }
            set
            {
                if (value == enTransmitCode39CheckDigit) { return; }
                Set(ref enTransmitCode39CheckDigit, value);
                if (IsConnected && active)
                {
                    if (value)
                        symbology.TransmitCode39CheckDigit.Enable();
                    else
                        symbology.TransmitCode39CheckDigit.Disable();
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        private bool enCode39FullASCIIConversion;
        public bool EnCode39FullASCIIConversion
        {
            get { return enCode39FullASCIIConversion; }
            set
            {
                if (value == enCode39FullASCIIConversion) { return; }
                Set(ref enCode39FullASCIIConversion, value);
                if (IsConnected && active)
                {
                    if (value)
                        symbology.Code39FullASCIIConversion.Enable();
                    else
                        symbology.Code39FullASCIIConversion.Disable();
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// This is the last option that LoadCurrentSettings and NeedsSaving handle. A new option
        /// needs a property like this one plus an entry in both of those methods.
        /// </summary>
        private bool enCode39Buffering;
        public bool EnCode39Buffering
        {
            get { return enCode39Buffering; }
            set
            {
                if (value == enCode39Buffering) { return; }
                Set(ref enCode39Buffering, value);
                if (IsConnected && active)
                {
                    if (value)
                        symbology.Code39Buffering.Enable();
                    else
                        symbology.Code39Buffering.Disable();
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
