/*
 * Backs the postal barcode settings page. Ten bindable flags each mirror one enable setting of the
 * shared postal symbology object, and any user change is written straight back through Enable or
 * Disable. LoadCurrentSettings copies the reader's state into the flags, or clears them all when
 * no reader is connected. It runs with the active flag off, so loading sends no writes. The
 * connect and disconnect callbacks and Shown update the serial number and connection state first,
 * then reload. SetPermCommand calls MakePermanent and is enabled only while NeedsSaving sees a
 * pending save on any of the ten settings.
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

using System.Windows.Input;

namespace ReaderConfig.ViewModels
{
    /// <summary>
    /// Of the ILifeCycle pair, Shown re-syncs the page from ReaderInformation each time it appears;
    /// Hidden does nothing.
    /// </summary>
    public class PostalViewModel : ViewModelBase, ILifeCycle
    {
        /// <summary>
        /// Placeholder kept in TestCode until a scan arrives; ClearCodeCommand restores it.
        /// </summary>
        private const string tcEmpty = "( Test scans appear here )";

        #region Instance values

        /// <summary>
        /// Created in the constructor with ReaderConnected and ReaderDisconnecting as its
        /// callbacks, and held in this field.
        /// </summary>
        private ReaderChangeNotification readerChangeNotification;
        private INavigationService navigator;
        /// <summary>
        /// Shared postal settings object from AllSymbologies; every flag below reads from and
        /// writes to one of its settings.
        /// </summary>
        private ObleMex.BarcodeConfiguration.PostalSymbology symbology;
        /// <summary>
        /// Shared reader details; Shown copies its serial number and connection state into this
        /// page.
        /// </summary>
        private ReaderInformation information;

        private string serialNumber = string.Empty;
        private string testCode = tcEmpty;

        /// <summary>
        /// Gates every reader write together with active; while false, the setters only update the
        /// UI.
        /// </summary>
        private bool isConnected = false;   // reader active
        /// <summary>
        /// Held false while LoadCurrentSettings runs, so loaded values are not written back; set
        /// true when loading ends.
        /// </summary>
        private bool active = false;

        private bool enUSPostnet;
        public bool EnUSPostnet
        {
            get { return this.enUSPostnet; }
            set
            {
                // The inequality test means reassigning the current value neither notifies nor
                // writes to the reader.
                if (value != this.enUSPostnet)
                {
                    this.Set(() => this.EnUSPostnet, ref this.enUSPostnet, value);
                    // Both conditions are needed: with no reader there is nothing to write to, and
                    // during loading the value has just come from the reader.
                    if (IsConnected && active)
                    {
                        // True maps to Enable and false to Disable on the USPostnet setting;
                        // SetPermCommand is then refreshed because a save may now be pending.
                        if (value)
                            this.symbology.USPostnet.Enable();
                        else
                            this.symbology.USPostnet.Disable();
                        (this.SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                    }
                }
            }
        }

        private bool enUSPlanet;
        public bool EnUSPlanet
        {
            get { return this.enUSPlanet; }
            set
            {
                if (value != this.enUSPlanet)
                {
                    this.Set(() => this.EnUSPlanet, ref this.enUSPlanet, value);
                    // USPlanet is a separate setting from USPostnet, and nothing here links the
                    // two flags, so both can be on at once.
                    if (IsConnected && active)
                    {
                        if (value)
                            this.symbology.USPlanet.Enable();
                        else
                            this.symbology.USPlanet.Disable();
                        (this.SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                    }
                }
            }
        }

        private bool enTransmitUSPostalCheckDigit;
        public bool EnTransmitUSPostalCheckDigit
        {
            get { return this.enTransmitUSPostalCheckDigit; }
            set
            {
                // Only toggles transmission of the US postal check digit; it leaves EnUSPostnet
                // and EnUSPlanet as they are.
                if (value != this.enTransmitUSPostalCheckDigit)
                {
                    this.Set(() => this.EnTransmitUSPostalCheckDigit, ref this.enTransmitUSPostalCheckDigit, value);
                    if (IsConnected && active)
                    {
                        if (value)
                            this.symbology.TransmitUSPostalCheckDigit.Enable();
                        else
                            this.symbology.TransmitUSPostalCheckDigit.Disable();
                        (this.SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                    }
                }
            }
        }

        private bool enUKPostal;
        public bool EnUKPostal
        {
            get { return this.enUKPostal; }
            set
            {
                // Same guard and write-back as EnUSPostnet, applied to the UKPostal setting.
                if (value != this.enUKPostal)
                {
                    this.Set(() => this.EnUKPostal, ref this.enUKPostal, value);
                    if (IsConnected && active)
                    {
                        if (value)
                            this.symbology.UKPostal.Enable();
                        else
                            this.symbology.UKPostal.Disable();
                        (this.SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                    }
                }
            }
        }

        private bool enTransmitUKPostalCheckDigit;
        public bool EnTransmitUKPostalCheckDigit
        {
            get { return this.enTransmitUKPostalCheckDigit; }
            set
            {
                // Independent of EnUKPostal in this class: enabling check-digit transmission does
                // not enable UK postal reading.
                if (value != this.enTransmitUKPostalCheckDigit)
                {
                    this.Set(() => this.EnTransmitUKPostalCheckDigit, ref this.enTransmitUKPostalCheckDigit, value);
                    if (IsConnected && active)
                    {
                        if (value)
                            this.symbology.TransmitUKPostalCheckDigit.Enable();
                        else
                            this.symbology.TransmitUKPostalCheckDigit.Disable();
                        (this.SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                    }
                }
            }
        }

        private bool enJapanPostal;
        public bool EnJapanPostal
        {
            get { return this.enJapanPostal; }
            set
            {
                // Writes to the JapanPostal setting under the same connected-and-active rule.
                if (value != this.enJapanPostal)
                {
                    this.Set(() => this.EnJapanPostal, ref this.enJapanPostal, value);
                    if (IsConnected && active)
                    {
                        if (value)
                            this.symbology.JapanPostal.Enable();
                        else
                            this.symbology.JapanPostal.Disable();
                        (this.SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                    }
                }
            }
        }

        private bool enAustralianPostal;
        public bool EnAustralianPostal
        {
            get { return this.enAustralianPostal; }
            set
            {
                // Drives the AustralianPostal setting; a change made while disconnected stays in
                // the UI only.
                if (value != this.enAustralianPostal)
                {
                    this.Set(() => this.EnAustralianPostal, ref this.enAustralianPostal, value);
                    if (IsConnected && active)
                    {
                        if (value)
                            this.symbology.AustralianPostal.Enable();
                        else
                            this.symbology.AustralianPostal.Disable();
                        (this.SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                    }
                }
            }
        }

        private bool enNetherlandsKIXCode;
        public bool EnNetherlandsKIXCode
        {
            get { return this.enNetherlandsKIXCode; }
            set
            {
                // Drives the NetherlandsKIXCode setting with the same guard as the other flags.
                if (value != this.enNetherlandsKIXCode)
                {
                    this.Set(() => this.EnNetherlandsKIXCode, ref this.enNetherlandsKIXCode, value);
                    if (IsConnected && active)
                    {
                        if (value)
                            this.symbology.NetherlandsKIXCode.Enable();
                        else
                            this.symbology.NetherlandsKIXCode.Disable();
                        (this.SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                    }
                }
            }
        }
                
        private bool enUSPS4CBOneCodeIntelligentMail;
        public bool EnUSPS4CBOneCodeIntelligentMail
        {
            get { return this.enUSPS4CBOneCodeIntelligentMail; }
            set
            {
                // Drives the USPS4CBOneCodeIntelligentMail setting with the same guard as the
                // other flags.
                if (value != this.enUSPS4CBOneCodeIntelligentMail)
                {
                    this.Set(() => this.EnUSPS4CBOneCodeIntelligentMail, ref this.enUSPS4CBOneCodeIntelligentMail, value);
                    if (IsConnected && active)
                    {
                        if (value)
                            this.symbology.USPS4CBOneCodeIntelligentMail.Enable();
                        else
                            this.symbology.USPS4CBOneCodeIntelligentMail.Disable();
                        (this.SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                    }
                }
            }
        }

        private bool enUPUFICSPostal;
        public bool EnUPUFICSPostal
        {
            get { return this.enUPUFICSPostal; }
            set
            {
                // Last of the ten flags. NeedsSaving and both branches of LoadCurrentSettings list
                // it as well, so a new flag must be added in all three places.
                if (value != this.enUPUFICSPostal)
                {
                    this.Set(() => this.EnUPUFICSPostal, ref this.enUPUFICSPostal, value);
                    if (IsConnected && active)
                    {
                        if (value)
                            this.symbology.UPUFICSPostal.Enable();
                        else
                            this.symbology.UPUFICSPostal.Disable();
                        (this.SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                    }
                }
            }
        }

        #endregion Instance values

        #region ViewModel properties

        /// <summary>
        /// Key the navigator uses to open this page.
        /// </summary>
        public static string NavigationKey { get { return "PostalPage"; } }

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

        public PostalViewModel(IMonitorBarcode barcode, 
                            INavigationService navigator,
                            ReaderInformation information, 
                            AllSymbologies allSymbologies)
        {
            this.navigator = navigator;
            this.information = information;

            // Each scan replaces the test text outright; nothing is appended.
            barcode.BarcodeScanned += (sender, e) => TestCode = e.Barcode;

            // Setup commands
            this.ClearCodeCommand = new RelayCommand(() => TestCode = tcEmpty);
            // The lambda reads SetPermCommand only when run, after the property is assigned, so
            // the CanExecute refresh reaches this same command.
            this.SetPermCommand = new RelayCommand(() => { symbology.MakePermanent(); (this.SetPermCommand as RelayCommand).RaiseCanExecuteChanged(); }, NeedsSaving);

            this.readerChangeNotification = new ReaderChangeNotification(ReaderConnected, ReaderDisconnecting);

            // Picks the postal entry of the shared symbology set; the setters, NeedsSaving and
            // both callbacks all work on it.
            this.symbology = allSymbologies.Symb_Postal;
        }

        public void Shown()
        {
            // get the latest reader details
            SerialNumber = information.SerialNumber;
            // Set before LoadCurrentSettings, which chooses between reading the reader and
            // clearing to defaults based on IsConnected.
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

            // Set before the reload so the flags are read from the newly connected reader.
            this.IsConnected = true;

            LoadCurrentSettings();
        }

        private void ReaderDisconnecting()
        {
            this.SerialNumber = string.Empty;

            this.IsConnected = false;

            // Clears the symbology's cache while disconnecting, before the reload below.
            this.symbology.ClearCache();

            // IsConnected is already false, so this clears all ten flags without any reader write.
            LoadCurrentSettings();
        }

        // Set the raidio buttons to reflect what is set in the reader
        // Should only be called after Reader has connected or else defaults are displayed
        private void LoadCurrentSettings()
        {
            // Turned off so the assignments below only refresh bindings; each setter still skips
            // unchanged values.
            active = false;

            if (this.IsConnected)
            {
                // Each value comes from the symbology's IsEnabled, in the same order as the
                // properties above.
                this.EnUSPostnet = symbology.USPostnet.IsEnabled;
                this.EnUSPlanet = symbology.USPlanet.IsEnabled;
                this.EnTransmitUSPostalCheckDigit = symbology.TransmitUSPostalCheckDigit.IsEnabled;
                this.EnUKPostal = symbology.UKPostal.IsEnabled;
                this.EnTransmitUKPostalCheckDigit = symbology.TransmitUKPostalCheckDigit.IsEnabled;
                this.EnJapanPostal= symbology.JapanPostal.IsEnabled;
                this.EnAustralianPostal = symbology.AustralianPostal.IsEnabled;
                this.EnNetherlandsKIXCode = symbology.NetherlandsKIXCode.IsEnabled;
                this.EnUSPS4CBOneCodeIntelligentMail = symbology.USPS4CBOneCodeIntelligentMail.IsEnabled;
                this.EnUPUFICSPostal = symbology.UPUFICSPostal.IsEnabled;
            }
            else
            {
                // Defaults for a disconnected reader: every flag off.
                this.EnUSPostnet = false;
                this.EnUSPlanet = false;
                this.EnTransmitUSPostalCheckDigit = false;
                this.EnUKPostal = false;
                this.EnTransmitUKPostalCheckDigit= false;
                this.EnJapanPostal = false;
                this.EnAustralianPostal = false;
                this.EnNetherlandsKIXCode = false;
                this.EnUSPS4CBOneCodeIntelligentMail = false;
                this.EnUPUFICSPostal = false;
            }

            // Re-enables write-back for user edits made after loading.
            this.active = true;
        }

        /// <summary>
        /// Supplies SetPermCommand's CanExecute and returns true as soon as any setting reports
        /// SaveRequired; for example, with only UKPostal pending it returns at the fourth check.
        /// </summary>
        private bool NeedsSaving()
        {
            if (symbology.USPostnet.SaveRequired) return true;
            if (symbology.USPlanet.SaveRequired) return true;
            if (symbology.TransmitUSPostalCheckDigit.SaveRequired) return true;
            if (symbology.UKPostal.SaveRequired) return true;
            if (symbology.TransmitUKPostalCheckDigit.SaveRequired) return true;
            if (symbology.JapanPostal.SaveRequired) return true;
            if (symbology.AustralianPostal.SaveRequired) return true;
            if (symbology.NetherlandsKIXCode.SaveRequired) return true;
            if (symbology.USPS4CBOneCodeIntelligentMail.SaveRequired) return true;
            if (symbology.UPUFICSPostal.SaveRequired) return true;
            // Reached only when none of the ten settings has a pending save.
            return false;
        }

        #endregion Methods

    }
}
