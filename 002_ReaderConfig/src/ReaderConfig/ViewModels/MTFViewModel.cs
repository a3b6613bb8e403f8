/*
 * Backs the MTF barcode settings page. Each bindable flag or length mirrors one setting of the
 * shared MTF symbology object, and once loaded, each user change is written straight back through
 * that object. LoadCurrentSettings fills the properties while the active flag is off, so loading
 * does not echo values back as writes. The connection callbacks and Shown update the serial number
 * and connection state first, then reload. SetPermCommand makes changes permanent and is enabled
 * only while NeedsSaving finds a pending save. Length edits go through the shared CodeLengths
 * object, and its LengthsChanged answer is taken only when its CallerID is this page's key.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;

using Common.ViewModels;
using Common.Models;
using Common.Services;

using ObleMex.BarcodeConfiguration;
using ObleMex.Rfid.AsciiProtocol;
using ObleMex.Rfid.AsciiProtocol.Commands;
using ObleMex.Rfid.AsciiProtocol.Extensions;

using ReaderConfig.Core.Services;
using ReaderConfig.Models;

using System;
using System.Windows.Input;


namespace ReaderConfig.ViewModels
{
    /// <summary>
    /// Of the two ILifeCycle methods only Shown does work, re-syncing the page each time it
    /// appears.
    /// </summary>
    public class MTFViewModel : ViewModelBase, ILifeCycle
    {
        /// <summary>
        /// Placeholder kept in TestCode until a scan arrives; ClearCodeCommand puts it back.
        /// </summary>
        private const string tcEmpty = "( Test scans appear here )";

        #region Instance values

        /// <summary>
        /// Built in the constructor with ReaderConnected and ReaderDisconnecting as its callbacks,
        /// and held in this field.
        /// </summary>
        private ReaderChangeNotification readerChangeNotification;
        private INavigationService navigator;
        /// <summary>
        /// Shared MTF settings object taken from AllSymbologies; every read and write of reader
        /// settings on this page goes through it.
        /// </summary>
        private ObleMex.BarcodeConfiguration.MTFSymbology symbology;
        private ReaderInformation information;
        /// <summary>
        /// Shared with the lengths page: GetLengths writes the request into it, and
        /// CodeLengths_LengthsChanged reads the answer back.
        /// </summary>
        private CodeLengths codeLengths;
        
        private string serialNumber = string.Empty;
        private string testCode = tcEmpty;

        private bool isConnected = false;   // reader active
        /// <summary>
        /// False while LoadCurrentSettings copies values in, so the setters update the UI without
        /// calling Enable, Disable or SetLengths; true again once loading ends.
        /// </summary>
        private bool active = false;

        private bool enMTF;
        public bool EnMTF
        {
            get { return this.enMTF; }
            set
            {
                // Reassigning the current value neither notifies nor writes to the reader.
                if (value != this.enMTF)
                {
                    this.Set(() => this.EnMTF, ref this.enMTF, value);
                    // Writes only for a connected reader and outside loading; the CanExecute
                    // refresh afterwards lets the save command enable once the symbology reports a
                    // pending save.
                    if (IsConnected && active)
                    {
                        if (value)
                            this.symbology.MTF.Enable();
                        else
                            this.symbology.MTF.Disable();
                        (this.SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                    }
                }
            }
        }

        private int length1;
        public int Length1
        {
            get { return this.length1; }
            set
            {
                // There is no equality guard here: Set skips an unchanged value, but the
                // LengthType notice and SetLengths still run on every assignment.
                this.Set(() => this.Length1, ref this.length1, value);
                // LengthType is derived from both lengths, so it must be re-announced whenever
                // either one changes.
                this.RaisePropertyChanged("LengthType");
                if (IsConnected && active)
                {
                    // Sends both fields together, and length1 already holds the new value because
                    // Set ran first; for example, Length1 = 4 with Length2 at 20 calls
                    // SetLengths(4, 20).
                    symbology.MTFLengths.SetLengths(length1, length2);
                    (this.SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        private int length2;
        public int Length2
        {
            get { return this.length2; }
            set
            {
                this.Set(() => this.Length2, ref this.length2, value);
                this.RaisePropertyChanged("LengthType");

                if (IsConnected && active)
                {
                    // Same pairing as in Length1, with length2 just updated.
                    this.symbology.MTFLengths.SetLengths(length1, length2);
                    (this.SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        public string LengthType
        {
            // Has no field of its own; the text is recomputed by CodeLengths.CodeLengthDescription
            // from the current pair on every read.
            get { return CodeLengths.CodeLengthDescription(this.Length1, this.Length2); }
        }

        private bool enMTFRedundancy;
        public bool EnMTFRedundancy
        {
            get { return this.enMTFRedundancy; }
            set
            {
                if (value != this.enMTFRedundancy)
                {
                    this.Set(() => this.EnMTFRedundancy, ref this.enMTFRedundancy, value);
                    if (IsConnected && active)
                    {
                        if (value)
                            this.symbology.MTFRedundancy.Enable();
                        else
                            this.symbology.MTFRedundancy.Disable();
                        (this.SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                    }
                }
            }
        }

        private bool enMTFCheckDigit;
        public bool EnMTFCheckDigit
        {
            get { return this.enMTFCheckDigit; }
            set
            {
                if (value != this.enMTFCheckDigit)
                {
                    this.Set(() => this.EnMTFCheckDigit, ref this.enMTFCheckDigit, value);
                    if (IsConnected && active)
                    {
                        if (value)
                            this.symbology.MTFCheckDigit.Enable();
                        else
                            this.symbology.MTFCheckDigit.Disable();
                        (this.SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                    }
                }
            }
        }

        private bool enTransmitMTFCheckDigit;
        public bool EnTransmitMTFCheckDigit
        {
            get { return this.enTransmitMTFCheckDigit; }
            set
            {
                if (value != this.enTransmitMTFCheckDigit)
                {
                    // Independent of EnMTFCheckDigit in this class: turning this on does not turn
                    // on check-digit checking.
                    this.Set(() => this.EnTransmitMTFCheckDigit, ref this.enTransmitMTFCheckDigit, value);
                    if (IsConnected && active)
                    {
                        if (value)
                            this.symbology.TransmitMTFCheckDigit.Enable();
                        else
                            this.symbology.TransmitMTFCheckDigit.Disable();
                        (this.SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                    }
                }
            }
        }


        #endregion Instance values

        #region ViewModel properties

        /// <summary>
        /// Serves both as the navigation key for this page and as the CallerID that marks a
        /// CodeLengths request as coming from here.
        /// </summary>
        public static string NavigationKey { get { return "MTFPage"; } }

        public string SerialNumber { get { return this.serialNumber; } set { this.Set(() => this.SerialNumber, ref this.serialNumber, value); } }

        public string TestCode { get { return this.testCode; } set { this.Set(() => this.TestCode, ref this.testCode, value); } }

        /// <summary>
        /// Gets and sets whether or not the reader is connected.
        /// </summary>
        public bool IsConnected { get { return this.isConnected; } set { this.Set(() => this.IsConnected, ref this.isConnected, value); } }

        #endregion ViewModel properties

        #region Commands

        public ICommand ClearCodeCommand { get; private set; }

        public ICommand SetPermCommand { get; private set; }

        public ICommand GetLengthsCommand { get; private set; }

        #endregion Commands

        #region Constructor and lifecyle events

        public MTFViewModel(IMonitorBarcode barcode, 
                            INavigationService navigator,
                            ReaderInformation information, 
                            CodeLengths codeLengths,
                            AllSymbologies allSymbologies)
        {
            this.navigator = navigator;
            this.information = information;
            this.codeLengths = codeLengths;

            // Each scan replaces the test text outright; nothing is appended.
            barcode.BarcodeScanned += (sender, e) => TestCode = e.Barcode;

            // Setup commands

            this.ClearCodeCommand = new RelayCommand(() => TestCode = tcEmpty);

            // MakePermanent is followed by a CanExecute refresh, so the command disables once
            // NeedsSaving finds nothing pending.
            this.SetPermCommand = new RelayCommand(() => { symbology.MakePermanent(); (this.SetPermCommand as RelayCommand).RaiseCanExecuteChanged(); }, NeedsSaving);

            this.GetLengthsCommand = new RelayCommand(GetLengths);

            // The subscription is never removed in this class; the CallerID check in the handler
            // ignores answers meant for other pages.
            this.codeLengths.LengthsChanged += CodeLengths_LengthsChanged;

            this.readerChangeNotification = new ReaderChangeNotification(ReaderConnected, ReaderDisconnecting);

            this.symbology = allSymbologies.Symb_MTF;
        }

        public void Shown()
        {
            // get the latest reader details
            SerialNumber = information.SerialNumber;
            // Must be set before LoadCurrentSettings, which picks the reader or the default branch
            // from IsConnected.
            IsConnected = information.IsConnected;
            LoadCurrentSettings();
        }

        public void Hidden()
        {
            // Do nothing
        }

        #endregion Constructor and lifecyle events

        #region Methods

        private void ReaderConnected(VersionInformationCommand version)
        {
            this.SerialNumber = version.SerialNumber;

            // Set before the reload so LoadCurrentSettings takes the branch that reads the reader.
            this.IsConnected = true;

            LoadCurrentSettings();
        }

        private void ReaderDisconnecting()
        {
            this.SerialNumber = string.Empty;

            this.IsConnected = false;

            // Clears the symbology's cache while disconnecting, before the reload below.
            this.symbology.ClearCache();

            // IsConnected is already false, so this shows defaults: all flags off and both lengths
            // 0, with no reader write.
            LoadCurrentSettings();
        }

        // Set the raidio buttons to reflect what is set in the reader
        // Should only be called after Reader has connected or else defaults are displayed
        private void LoadCurrentSettings()
        {
            // Turned off so the assignments below only refresh bindings and send nothing to the
            // reader.
            this.active = false;

            if (this.IsConnected)
            {
                this.EnMTF = this.symbology.MTF.IsEnabled;
                // Length1 is assigned before Length2, but neither calls SetLengths because active
                // is false.
                this.Length1 = this.symbology.MTFLengths.GetLength1;
                this.Length2 = this.symbology.MTFLengths.GetLength2;
                this.EnMTFRedundancy = this.symbology.MTFRedundancy.IsEnabled;
                this.EnMTFCheckDigit = this.symbology.MTFCheckDigit.IsEnabled;
                this.EnTransmitMTFCheckDigit = this.symbology.TransmitMTFCheckDigit.IsEnabled;
            }
            else
            {
                this.EnMTF = false;
                // A length of 0 is only a display default for a disconnected reader.
                this.Length1 = 0;
                this.Length2 = 0;
                this.EnMTFRedundancy = false;
                this.EnMTFCheckDigit = false;
                this.EnTransmitMTFCheckDigit = false;
            }

            // Re-armed last, so only edits made after loading reach the reader.
            this.active = true;
        }

        private bool NeedsSaving()
        {
            // A pending save on any one of the five settings enables SetPermCommand; the checks
            // stop at the first hit.
            if (symbology.MTF.SaveRequired) return true;
            if (symbology.MTFLengths.SaveRequired) return true;
            if (symbology.MTFRedundancy.SaveRequired) return true;
            if (symbology.MTFCheckDigit.SaveRequired) return true;
            if (symbology.TransmitMTFCheckDigit.SaveRequired) return true;
            return false;
        }

        #endregion Methods

        private void GetLengths()
        { 
            // Fills the shared request before navigating, so the lengths page opens with this
            // symbology's title, bounds and current pair.
            codeLengths.Title = "Set Lengths for MTF";
            codeLengths.CallerID = NavigationKey;
            // The bounds come from the symbology, not from this page.
            codeLengths.Mimimum = symbology.MTFLengths.GetMinimumLength;
            codeLengths.Maximum = symbology.MTFLengths.GetMaximumLength;
            codeLengths.Length1 = Length1;
            codeLengths.Length2 = Length2;

            this.navigator.NavigateTo(GetLengthsViewModel.NavigationKey);
        }

        private void CodeLengths_LengthsChanged(object sender, EventArgs e)
        {
            // CodeLengths is shared, so only answers stamped with this page's key are taken.
            if (codeLengths.CallerID == MTFViewModel.NavigationKey)
            {
                // Each assignment calls SetLengths when connected, so two writes go out: going
                // from (4, 20) to (6, 30) sends (6, 20) and then (6, 30).
                Length1 = codeLengths.Length1;
                Length2 = codeLengths.Length2;
            }
        }

    }
}
