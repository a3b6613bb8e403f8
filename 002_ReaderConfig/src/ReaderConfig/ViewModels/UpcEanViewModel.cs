/*
 * Backs a UPC/EAN barcode settings page. Each setting of an UpcEanSymbology object is shown as a
 * bindable property, and a change the user makes is pushed back to that object while a reader is
 * connected. Shown, ReaderConnected and ReaderDisconnecting all refresh the page through
 * LoadCurrentSettings. That method clears the active flag, copies values from the symbology (or
 * fixed defaults when disconnected), then sets the flag again, so loading never writes back.
 * Pick-list commands show an action sheet and turn the chosen string's index into an int setting.
 * SetPermCommand is enabled while any setting reports SaveRequired, and every property setter
 * re-queries it after a write. Scans from IMonitorBarcode are shown in TestCode.
 */
using System;
using System.Windows.Input;
using Common.Models;
using Common.Services;
using Common.ViewModels;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using ReaderConfig.Core.Services;
using ReaderConfig.Models;
using ObleMex.Rfid.AsciiProtocol;
using ObleMex.Rfid.AsciiProtocol.Commands;
using ObleMex.BarcodeConfiguration;

namespace ReaderConfig.ViewModels
{
    public class UpcEanViewModel : ViewModelBase, ILifeCycle
    {
        /// <summary>
        /// Placeholder shown before any scan arrives; ClearCodeCommand puts it back, so the test
        /// area is never left empty.
        /// </summary>
        static string tcEmpty = "( Test scans appear here )";
        private string serialNumber = string.Empty;
        private string testCode = tcEmpty;
        /// <summary>
        /// Holds the connect and disconnecting callbacks built in the constructor; the third
        /// handler is passed as null.
        /// </summary>
        private ReaderChangeNotification readerChangeNotification;

        public ICommand ClearCodeCommand { get; private set; }
        public ICommand SetPermCommand { get; private set; }

        public ICommand DecodeSuppCommand { get; private set; }
        public ICommand SuppRedundCommand { get; private set; }
        public ICommand UPCAPreambleCommand { get; private set; }
        public ICommand UPCEPreambleCommand { get; private set; }
        public ICommand UPCE1PreambleCommand { get; private set; }
        public ICommand ISBNFormatCommand { get; private set; }

        /// <summary>
        /// Key the navigation service uses to reach this page.
        /// </summary>
        public static string NavigationKey { get { return "EanUpcPage"; } }

        readonly INavigationService navigator;
        readonly DialogService dialogService;
        readonly ReaderInformation information;

        public UpcEanViewModel(IMonitorBarcode barcode, INavigationService navigator, IDialogService dialogService,
            ReaderInformation information, AllSymbologies allSymbologies)
        {
            this.navigator = navigator;
            // The cast to the concrete DialogService gives access to ShowActionSheet; an
            // IDialogService of another type throws InvalidCastException here.
            this.dialogService = (DialogService)dialogService;
            this.information = information ;

            // Wire up barcode events
            barcode.BarcodeScanned += (sender, e) =>
            {
                // Each scan replaces the text, so only the latest barcode is visible.
                TestCode = e.Barcode;
            };

            // Configure commands
            ClearCodeCommand = new RelayCommand(() =>
            {
                // The trailing false is MvvmLight's keepTargetAlive flag, passed the same way to
                // every command here.
                TestCode = tcEmpty;
            }, false);

            // CanExecute is NeedsSaving, so the button is only enabled while some setting has an
            // unsaved change. symbology is assigned at the end of the constructor; these lambdas
            // read it only when they run.
            SetPermCommand = new RelayCommand(() =>
            {
                // After MakePermanent the command is re-queried so its enabled state follows
                // whatever SaveRequired flags remain.
                symbology.MakePermanent();
                (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
            }, NeedsSaving, false);

            DecodeSuppCommand = new RelayCommand(async () =>
            {
                // Taps are ignored while disconnected, because the setter would not forward the
                // choice to the reader anyway.
                if (!IsConnected) { return; }
                var opt = await this.dialogService.ShowActionSheet("Decode UPC/EAN/JAN Supplementals", "Cancel", null, OptionsSupplementals);
                // Cancel or dismissing the sheet yields text that is not in the list, IndexOf
                // returns -1, and the setting is left unchanged.
                var idx = Array.IndexOf(OptionsSupplementals, opt);
                if (idx != -1) { VaDecodeUPCEANJANSupplementals = idx; }
            }, false);

            SuppRedundCommand = new RelayCommand(async () =>
            {
                if (!IsConnected) { return; }
                var opt = await this.dialogService.ShowActionSheet("UPC/EAN/JAN Supplemental Redundancy", "Cancel", null, OptionsRedundancy);
                var idx = Array.IndexOf(OptionsRedundancy, opt);
                // OptionsRedundancy starts at "2 attempts", so the stored value is index plus 2.
                // For example, picking "5 attempts" gives idx 3 and a value of 5, and the valid
                // range is 2 to 30.
                if (idx != -1) { VaUPCEANJANSupplementalRedundancy = idx + 2; }
            }, false);

            UPCAPreambleCommand = new RelayCommand(async () =>
            {
                if (!IsConnected) { return; }
                var opt = await this.dialogService.ShowActionSheet("UPC-A Preamble", "Cancel", null, OptionsPreamble);
                var idx = Array.IndexOf(OptionsPreamble, opt);
                // The three preamble commands share OptionsPreamble, so an index of 0 to 2 maps
                // straight to the stored value.
                if (idx != -1) { VaUPCAPreamble = idx; }
            }, false);

            UPCEPreambleCommand = new RelayCommand(async () =>
            {
                if (!IsConnected) { return; }
                var opt = await this.dialogService.ShowActionSheet("UPC-E Preamble", "Cancel", null, OptionsPreamble);
                var idx = Array.IndexOf(OptionsPreamble, opt);
                if (idx != -1) { VaUPCEPreamble = idx; }
            }, false);

            UPCE1PreambleCommand = new RelayCommand(async () =>
            {
                if (!IsConnected) { return; }
                var opt = await this.dialogService.ShowActionSheet("UPC-E1 Preamble", "Cancel", null, OptionsPreamble);
                var idx = Array.IndexOf(OptionsPreamble, opt);
                if (idx != -1) { VaUPCE1Preamble = idx; }
            }, false);

            ISBNFormatCommand = new RelayCommand(async () =>
            {
                if (!IsConnected) { return; }
                var opt = await this.dialogService.ShowActionSheet("Bookland ISBN Format", "Cancel", null, OptionsISBN);
                var idx = Array.IndexOf(OptionsISBN, opt);
                // Index 0 is ISBN-10 and index 1 is ISBN-13, stored unchanged.
                if (idx != -1) { VaBooklandISBNFormat = idx; }
            }, false);

            // Connection changes call ReaderConnected and ReaderDisconnecting, which refresh the
            // page even while it is already shown.
            readerChangeNotification = new ReaderChangeNotification(ReaderConnected, ReaderDisconnecting, null);

            // Taken from the shared AllSymbologies, so the setting objects this page reads and
            // writes are the ones injected here.
            symbology = allSymbologies.Symb_UpcEan;
        }

        // DATA BINDING -------------------------------
        public string SerialNumber
        {
            get { return serialNumber; }
            set { Set(ref serialNumber, value); }
        }

        public string TestCode
        {
            get { return testCode; }
            set { Set(ref testCode, value); }
        }


        private bool isConnected;
        /// <summary>
        /// <c>true</c> if connected to a reader; 
        /// <c>false</c> otherwise.
        /// </summary>
        public bool IsConnected
        {
            get { return isConnected; }
            // Every setter checks this flag, so nothing reaches the symbology while disconnected.
            set { Set(ref isConnected, value); }
        }
        //------------------------------------------------------

        public void Shown()
        {
            // Some of these overlap with the reader connection and reader disconnection notifications defined in the constructor
            SerialNumber = information.SerialNumber;
            // IsConnected must be set before LoadCurrentSettings, because it picks between reading
            // the symbology and applying defaults.
            IsConnected = information.IsConnected;
            LoadCurrentSettings();
        }

        /// <summary>
        /// Nothing is released on hide; the notification handlers stay in place, so the page keeps
        /// tracking the connection.
        /// </summary>
        public void Hidden()
        {
        }

        /// <summary>
        /// Current settings are loaded here too, so a page already shown is filled.
        /// </summary>
        private void ReaderConnected(VersionInformationCommand version)
        {
            SerialNumber = version.SerialNumber;
            // Set before loading so LoadCurrentSettings takes the connected branch and reads this
            // reader's values.
            IsConnected = true;
            LoadCurrentSettings();
        }

        private void ReaderDisconnecting()
        {
            SerialNumber = string.Empty;
            IsConnected = false;
            // The cache is cleared first; because IsConnected is already false, the reload that
            // follows shows defaults rather than symbology values.
            symbology.ClearCache();
            LoadCurrentSettings();
        }
        //------------------------------------------------------------
        private UpcEanSymbology symbology;
        /// <summary>
        /// False while LoadCurrentSettings runs, so the setters update the UI without calling
        /// Enable, Disable or SetValue or marking a change to save.
        /// </summary>
        bool active = false;

        private void LoadCurrentSettings()
        {
            // Without this, copying values in would send each one straight back to the symbology
            // and could flag it as needing a save.
            active = false;

            if (IsConnected)
            {
                EnUPCA = symbology.UPCA.IsEnabled;
                EnUPCE = symbology.UPCE.IsEnabled;
                EnUPCE1 = symbology.UPCE1.IsEnabled;
                EnEAN8JAN8 = symbology.EAN8JAN8.IsEnabled;
                EnEAN13JAN13 = symbology.EAN13JAN13.IsEnabled;
                EnBooklandEAN = symbology.BooklandEAN.IsEnabled;
                // The int settings assign their value without an equality check, so their matching
                // St strings are refreshed on every load.
                VaDecodeUPCEANJANSupplementals = symbology.DecodeUPCEANJANSupplementals.GetValue;
                VaUPCEANJANSupplementalRedundancy = symbology.UPCEANJANSupplementalRedundancy.GetValue;
                EnTransmitUPCACheckDigit = symbology.TransmitUPCACheckDigit.IsEnabled;
                EnTransmitUPCECheckDigit = symbology.TransmitUPCECheckDigit.IsEnabled;
                EnTransmitUPCE1CheckDigit = symbology.TransmitUPCE1CheckDigit.IsEnabled;
                VaUPCAPreamble = symbology.UPCAPreamble.GetValue;
                VaUPCEPreamble = symbology.UPCEPreamble.GetValue;
                VaUPCE1Preamble = symbology.UPCE1Preamble.GetValue;
                EnConvertUPCEtoUPCA = symbology.ConvertUPCEtoUPCA.IsEnabled;
                EnConvertUPCE1toUPCA = symbology.ConvertUPCE1toUPCA.IsEnabled;
                EnEAN8JAN8Extend = symbology.EAN8JAN8Extend.IsEnabled;
                VaBooklandISBNFormat = symbology.BooklandISBNFormat.GetValue;
                EnUCCCouponExtendedCode = symbology.UCCCouponExtendedCode.IsEnabled;
                EnISSNEAN = symbology.ISSNEAN.IsEnabled;
            }
            else
            {
                EnUPCA = false;
                EnUPCE = false;
                EnUPCE1 = false;
                EnEAN8JAN8 = false;
                EnEAN13JAN13 = false;
                EnBooklandEAN = false;
                VaDecodeUPCEANJANSupplementals = 0;
                // 10 rather than 0, because StUPCEANJANSupplementalRedundancy subtracts 2 from the
                // value: 10 shows "10 attempts" (index 8), while 0 would index -2 and throw.
                VaUPCEANJANSupplementalRedundancy = 10;
                EnTransmitUPCACheckDigit = false;
                EnTransmitUPCECheckDigit = false;
                EnTransmitUPCE1CheckDigit = false;
                VaUPCAPreamble = 0;
                VaUPCEPreamble = 0;
                VaUPCE1Preamble = 0;
                EnConvertUPCEtoUPCA = false;
                EnConvertUPCE1toUPCA = false;
                EnEAN8JAN8Extend = false;
                VaBooklandISBNFormat = 0;
                EnUCCCouponExtendedCode = false;
                EnISSNEAN = false;
            }

            // From here on, user edits are forwarded again.
            active = true;
        }

        /// <summary>
        /// Checks the same twenty settings that LoadCurrentSettings reads and returns true at the
        /// first one with SaveRequired. A setting added to the page must be added here too, or its
        /// change will never enable SetPermCommand.
        /// </summary>
        private bool NeedsSaving()
        {
            if (symbology.UPCA.SaveRequired) { return true; };
            if (symbology.UPCE.SaveRequired) { return true; };
            if (symbology.UPCE1.SaveRequired) { return true; };
            if (symbology.EAN8JAN8.SaveRequired) { return true; };
            if (symbology.EAN13JAN13.SaveRequired) { return true; };
            if (symbology.BooklandEAN.SaveRequired) { return true; };
            if (symbology.DecodeUPCEANJANSupplementals.SaveRequired) { return true; };
            if (symbology.UPCEANJANSupplementalRedundancy.SaveRequired) { return true; };
            if (symbology.TransmitUPCACheckDigit.SaveRequired) { return true; };
            if (symbology.TransmitUPCECheckDigit.SaveRequired) { return true; };
            if (symbology.TransmitUPCE1CheckDigit.SaveRequired) { return true; };
            if (symbology.UPCAPreamble.SaveRequired) { return true; };
            if (symbology.UPCEPreamble.SaveRequired) { return true; };
            if (symbology.UPCE1Preamble.SaveRequired) { return true; };
            if (symbology.ConvertUPCEtoUPCA.SaveRequired) { return true; };
            if (symbology.ConvertUPCE1toUPCA.SaveRequired) { return true; };
            if (symbology.EAN8JAN8Extend.SaveRequired) { return true; };
            if (symbology.BooklandISBNFormat.SaveRequired) { return true; };
            if (symbology.UCCCouponExtendedCode.SaveRequired) { return true; };
            if (symbology.ISSNEAN.SaveRequired) { return true; };

            return false;
        }

        // VIEW MODEL PROPERTIES --------
        public bool EnUPCA
        {
            get { return enUPCA; }
            set
            {
                // This early return means assigning the current value again sends nothing to the
                // symbology.
                if (value == enUPCA) { return; }
                Set(ref enUPCA, value);

                // Both conditions are needed: during a load, active is false, and while
                // disconnected there is no reader to change.
                if (IsConnected && active)
                {
                    if (value == true) {
                        symbology.UPCA.Enable();
                    }
                    else {
                        symbology.UPCA.Disable();
                    }
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        public bool EnUPCE
        {
            // Backed by the field isUPCE, unlike the en-prefixed fields of the other bool
            // settings.
            get { return isUPCE; }
            set
            {
                if (value == isUPCE) { return; }
                Set(ref isUPCE, value);

                if (IsConnected && active)
                {
                    if (value == true) {
                        symbology.UPCE.Enable();
                    }
                    else {
                        symbology.UPCE.Disable();
                    }
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        public bool EnUPCE1
        {
            get { return enUPCE1; }
            set
            {
                if (value == enUPCE1) { return; }
                Set(ref enUPCE1, value);

                if (IsConnected && active)
                {
                    if (value == true) {
                        symbology.UPCE1.Enable();
                    }
                    else {
                        symbology.UPCE1.Disable();
                    }
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        public bool EnEAN8JAN8
        {
            get { return enEAN8JAN8; }
            set
            {
                if (value == enEAN8JAN8) { return; }
                Set(ref enEAN8JAN8, value);

                if (IsConnected && active)
                {
                    if (value == true) {
                        symbology.EAN8JAN8.Enable();
                    }
                    else {
                        symbology.EAN8JAN8.Disable();
                    }
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        public bool EnEAN13JAN13
        {
            get { return enEAN13JAN13; }
            set
            {
                if (value == enEAN13JAN13) { return; }
                Set(ref enEAN13JAN13, value);

                if (IsConnected && active)
                {
                    if (value == true) {
                        symbology.EAN13JAN13.Enable();
                    }
                    else {
                        symbology.EAN13JAN13.Disable();
                    }
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        public bool EnBooklandEAN
        {
            get { return enBooklandEAN; }
            set
            {
                if (value == enBooklandEAN) { return; }
                Set(ref enBooklandEAN, value);

                if (IsConnected && active)
                {
                    if (value == true) {
                        symbology.BooklandEAN.Enable();
                    }
                    else {
                        symbology.BooklandEAN.Disable();
                    }
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Unlike the bool settings, this has no equality check, so assigning the same index again
        /// still calls SetValue when connected and active.
        /// </summary>
        public int VaDecodeUPCEANJANSupplementals
        {
            get { return vaDecodeUPCEANJANSupplementals; }
            set
            {
                Set(ref vaDecodeUPCEANJANSupplementals, value);
                // The display string is derived from the index, so it has to be raised by name
                // alongside the value.
                base.RaisePropertyChanged("StDecodeUPCEANJANSupplementals");

                if (IsConnected && active)
                {
                    symbology.DecodeUPCEANJANSupplementals.SetValue(value);
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }
        private int vaDecodeUPCEANJANSupplementals;
        /// <summary>
        /// Valid for 0 to 8; any other value makes this getter throw IndexOutOfRangeException when
        /// the view reads it.
        /// </summary>
        public string StDecodeUPCEANJANSupplementals => OptionsSupplementals[vaDecodeUPCEANJANSupplementals];

        static string[] OptionsSupplementals = { "Ignore Supplementals", "Decode UPC/EAN/JAN Only With Supplementals",
            "Autodiscriminate UPC/EAN/JAN Supplementals", "Enable Smart Supplemental Mode",
            "Enable 378/379 Supplemental Mode", "Enable 978/979 Supplemental Mode", "Enable 414/419/434/439 Supplemental Mode", 
            "Enable 977 Supplemental Mode", "Enable 491 Supplemental Mode" };

        public int VaUPCEANJANSupplementalRedundancy
        {
            get { return vaUPCEANJANSupplementalRedundancy; }
            set
            {
                Set(ref vaUPCEANJANSupplementalRedundancy, value);
                base.RaisePropertyChanged("StUPCEANJANSupplementalRedundancy");

                if (IsConnected && active)
                {
                    symbology.UPCEANJANSupplementalRedundancy.SetValue(value);
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }
        /// <summary>
        /// Starts at 10 so the display string is valid before the first load; a 0 here would index
        /// -2.
        /// </summary>
        private int vaUPCEANJANSupplementalRedundancy = 10;
        /// <summary>
        /// Value 2 maps to index 0 ("2 attempts") and 30 to index 28, the last entry.
        /// </summary>
        public string StUPCEANJANSupplementalRedundancy => OptionsRedundancy[vaUPCEANJANSupplementalRedundancy -2];

        static string[] OptionsRedundancy = { "2 attempts", "3 attempts", "4 attempts", "5 attempts", "6 attempts", "7 attempts", "8 attempts", "9 attempts", "10 attempts", "11 attempts",
            "12 attempts", "13 attempts", "14 attempts", "15 attempts", "16 attempts", "17 attempts", "18 attempts", "19 attempts", "20 attempts", "21 attempts", "22 attempts", "23 attempts",
            "24 attempts", "25 attempts", "26 attempts", "27 attempts", "28 attempts", "29 attempts", "30 attempts" };

        public bool EnTransmitUPCACheckDigit
        {
            get { return enTransmitUPCACheckDigit; }
            set
            {
                if (value == enTransmitUPCACheckDigit) { return; }
                Set(ref enTransmitUPCACheckDigit, value);

                if (IsConnected && active)
                {
                    if (value == true) {
                        symbology.TransmitUPCACheckDigit.Enable();
                    }
                    else {
                        symbology.TransmitUPCACheckDigit.Disable();
                    }
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        public bool EnTransmitUPCECheckDigit
        {
            get { return enTransmitUPCECheckDigit; }
            set
            {
                if (value == enTransmitUPCECheckDigit) { return; }
                Set(ref enTransmitUPCECheckDigit, value);

                if (IsConnected && active)
                {
                    if (value == true) {
                        symbology.TransmitUPCECheckDigit.Enable();
                    }
                    else {
                        symbology.TransmitUPCECheckDigit.Disable();
                    }
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        public bool EnTransmitUPCE1CheckDigit
        {
            get { return enTransmitUPCE1CheckDigit; }
            set
            {
                if (value == enTransmitUPCE1CheckDigit) { return; }
                Set(ref enTransmitUPCE1CheckDigit, value);

                if (IsConnected && active)
                {
                    if (value == true) {
                        symbology.TransmitUPCE1CheckDigit.Enable();
                    }
                    else {
                        symbology.TransmitUPCE1CheckDigit.Disable();
                    }
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Shares OptionsPreamble with the UPC-E and UPC-E1 preambles, so valid values are 0 to 2.
        /// </summary>
        public int VaUPCAPreamble
        {
            get { return vaUPCAPreamble; }
            set
            {
                Set(ref vaUPCAPreamble, value);
                base.RaisePropertyChanged("StUPCAPreamble");

                if (IsConnected && active)
                {
                    symbology.UPCAPreamble.SetValue(value);
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }
        /// <summary>
        /// Starts at 1, so the page shows "System Character" until the first load sets the real
        /// value or 0.
        /// </summary>
        private int vaUPCAPreamble = 1;

        public string StUPCAPreamble => OptionsPreamble[vaUPCAPreamble];

        public int VaUPCEPreamble
        {
            get { return vaUPCEPreamble; }
            set
            {
                Set(ref vaUPCEPreamble, value);
                base.RaisePropertyChanged("StUPCEPreamble");

                if (IsConnected && active)
                {
                    symbology.UPCEPreamble.SetValue(value);
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }
        private int vaUPCEPreamble = 1;
        public string StUPCEPreamble => OptionsPreamble[vaUPCEPreamble];

        public int VaUPCE1Preamble
        {
            get { return vaUPCE1Preamble; }
            set
            {
                Set(ref vaUPCE1Preamble, value);
                base.RaisePropertyChanged("StUPCE1Preamble");

                if (IsConnected && active)
                {
                    symbology.UPCE1Preamble.SetValue(value);
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }
        private int vaUPCE1Preamble = 1;
        /// <summary>
        /// The same 0 to 2 range applies as for the other preamble display strings.
        /// </summary>
        public string StUPCE1Preamble => OptionsPreamble[vaUPCE1Preamble];

        public bool EnConvertUPCEtoUPCA
        {
            get { return enConvertUPCEtoUPCA; }
            set
            {
                if (value == enConvertUPCEtoUPCA) { return; }
                Set(ref enConvertUPCEtoUPCA, value);

                if (IsConnected && active)
                {
                    if (value == true) {
                        symbology.ConvertUPCEtoUPCA.Enable();
                    }
                    else {
                        symbology.ConvertUPCEtoUPCA.Disable();
                    }
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        public bool EnConvertUPCE1toUPCA
        {
            get { return enConvertUPCE1toUPCA; }
            set
            {
                if (value == enConvertUPCE1toUPCA) { return; }
                Set(ref enConvertUPCE1toUPCA, value);

                if (IsConnected && active)
                {
                    if (value == true) {
                        symbology.ConvertUPCE1toUPCA.Enable();
                    }
                    else {
                        symbology.ConvertUPCE1toUPCA.Disable();
                    }
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        public bool EnEAN8JAN8Extend
        {
            get { return enEAN8JAN8Extend; }
            set
            {
                if (value == enEAN8JAN8Extend) { return; }
                Set(ref enEAN8JAN8Extend, value);

                if (IsConnected && active)
                {
                    if (value == true) {
                        symbology.EAN8JAN8Extend.Enable();
                    }
                    else {
                        symbology.EAN8JAN8Extend.Disable();
                    }
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// The value is the OptionsISBN index, 0 or 1; anything else makes StBooklandISBNFormat
        /// throw.
        /// </summary>
        public int VaBooklandISBNFormat
        {
            get { return vaBooklandISBNFormat; }
            set
            {
                Set(ref vaBooklandISBNFormat, value);
                base.RaisePropertyChanged("StBooklandISBNFormat");

                if (IsConnected && active)
                {
                    symbology.BooklandISBNFormat.SetValue(value);
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }
        /// <summary>
        /// Defaults to 0, "Bookland ISBN-10", before any load.
        /// </summary>
        private int vaBooklandISBNFormat;
        public string StBooklandISBNFormat => OptionsISBN[vaBooklandISBNFormat];

        public bool EnUCCCouponExtendedCode
        {
            get { return enUCCCouponExtendedCode; }
            set
            {
                if (value == enUCCCouponExtendedCode) { return; }
                Set(ref enUCCCouponExtendedCode, value);

                if (IsConnected && active)
                {
                    if (value == true) {
                        symbology.UCCCouponExtendedCode.Enable();
                    }
                    else {
                        symbology.UCCCouponExtendedCode.Disable();
                    }
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        public bool EnISSNEAN
        {
            get { return enISSNEAN; }
            set
            {
                if (value == enISSNEAN) { return; }
                Set(ref enISSNEAN, value);

                if (IsConnected && active)
                {
                    if (value == true) {
                        symbology.ISSNEAN.Enable();
                    }
                    else {
                        symbology.ISSNEAN.Disable();
                    }
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }
        //-----------------------------------------------
        bool enUPCA;
        bool isUPCE;
        bool enUPCE1;
        bool enEAN8JAN8;
        bool enEAN13JAN13;
        bool enBooklandEAN;
        /// <summary>
        /// Index order here defines the preamble values sent by SetValue, so reordering entries
        /// changes what the reader is set to.
        /// </summary>
        static string[] OptionsPreamble = { "No Preamble", "System Character", "System Character & Country Code" };
        bool enTransmitUPCACheckDigit;
        bool enTransmitUPCECheckDigit;
        bool enTransmitUPCE1CheckDigit;
        bool enConvertUPCEtoUPCA;
        bool enConvertUPCE1toUPCA;
        bool enEAN8JAN8Extend;
        /// <summary>
        /// Two entries, so the ISBN format value must stay 0 or 1.
        /// </summary>
        static string[] OptionsISBN = { "Bookland ISBN-10", "Bookland ISBN-13" };
        bool enUCCCouponExtendedCode;
        bool enISSNEAN;
        //----------------------------
    }
}
