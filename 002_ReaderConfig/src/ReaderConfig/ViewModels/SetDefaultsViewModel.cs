using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;

using Common.Models;
using Common.Services;
using Common.ViewModels;

using ObleMex.BarcodeConfiguration;
using ObleMex.Rfid.AsciiProtocol;
using ObleMex.Rfid.AsciiProtocol.Commands;
using ObleMex.Rfid.AsciiProtocol.Extensions;

using ReaderConfig.Core.Services;
using ReaderConfig.Models;

using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace ReaderConfig.ViewModels
{
    /// <summary>
    /// View model for the screen that restores every code type on the reader to its factory
    /// defaults.
    /// </summary>
    public class SetDefaultsViewModel : ViewModelBase, ILifeCycle
    {
        private const string tcEmpty = "( Test scans appear here )";

        #region Instance values

        private IDialogService dialogService;
        private ReaderChangeNotification readerChangeNotification;
        private IDispatcher dispatcher;
        private ReaderInformation information;
        
        private string serialNumber = string.Empty;
        private string testCode = tcEmpty;

        private bool isConnected = false;   // reader active

        private bool isAllowed;
        /// <summary>
        /// This field is public, but bindings are notified only when it is set through IsLoading.
        /// </summary>
        public  bool isLoading;

        private AllSymbologies allSymbologies;

        #endregion Instance values

        #region ViewModel properties

        public static string NavigationKey { get { return "SetDefaultsPage"; } }

        public string SerialNumber { get { return this.serialNumber; } set { this.Set(() => this.SerialNumber, ref this.serialNumber, value); } }

        public string TestCode { get { return this.testCode; } set { this.Set(() => this.TestCode, ref this.testCode, value); } }

        /// <summary>
        /// Gets and sets whether or not the reader is connected.
        /// </summary>
        public bool IsConnected { get { return this.isConnected; } set { this.Set(() => this.IsConnected, ref this.isConnected, value); } }

        /// <summary>
        /// Cleared after a reset has finished; nothing shown here sets it to true.
        /// </summary>
        public bool IsAllowed
        {
            get { return this.isAllowed; }
            set { this.Set(() => this.IsAllowed, ref this.isAllowed, value); }
        }

        /// <summary>
        /// True while the reset runs, so the screen can show that it is busy.
        /// </summary>
        public bool IsLoading
        {
            get { return this.isLoading; }
            set { this.Set(() => this.IsLoading, ref this.isLoading, value); }
        }

        /// <summary>
        /// Gets the command that clears the test scan.
        /// </summary>
        public ICommand ClearCodeCommand { get; private set; }

        /// <summary>
        /// Gets the command that restores the factory defaults.
        /// </summary>
        public ICommand DefaultCommand { get; private set; }

        #endregion ViewModel properties

        #region Constructor and lifecyle events

        public SetDefaultsViewModel(IMonitorBarcode barcode,
                            IDialogService dialogService,
                            IDispatcher dispatcher,
                            ReaderInformation information,
                            AllSymbologies allSymbologies)
        {
            this.dialogService = dialogService;
            this.dispatcher = dispatcher;
            this.information = information;
            this.allSymbologies = allSymbologies;

            barcode.BarcodeScanned += (sender, e) => TestCode = e.Barcode;

            // Setup commands
            this.ClearCodeCommand = new RelayCommand(() => TestCode = tcEmpty);
            this.DefaultCommand = new RelayCommand(SetDefaultsCommand);

            // Setup service for handling reader lifecyle events
            this.readerChangeNotification = new ReaderChangeNotification(ReaderConnected, ReaderDisconnecting);
        }

        public void Shown()
        {
            // get the latest reader details
            SerialNumber = information.SerialNumber;

            // get the latest connection state
            IsConnected = information.IsConnected;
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

            IsConnected = true;
        }

        private void ReaderDisconnecting()
        {
            this.SerialNumber = string.Empty;

            this.IsConnected = false;

            // A reset fills the cache of every symbology it resets, also of those whose page has
            // not been opened and so clears nothing; the next reader's values must be read afresh.
            allSymbologies.Symb_UpcEan.ClearCache();
            allSymbologies.Symb_Code128.ClearCache();
            allSymbologies.Symb_Code39.ClearCache();
            allSymbologies.Symb_Code93.ClearCache();
            allSymbologies.Symb_Code11.ClearCache();
            allSymbologies.Symb_ITF.ClearCache();
            allSymbologies.Symb_DTF.ClearCache();
            allSymbologies.Symb_Codabar.ClearCache();
            allSymbologies.Symb_MSI.ClearCache();
            allSymbologies.Symb_CTF.ClearCache();
            allSymbologies.Symb_MTF.ClearCache();
            allSymbologies.Symb_KTF.ClearCache();
            allSymbologies.Symb_Postal.ClearCache();
            allSymbologies.Symb_GS1DataBar.ClearCache();
            allSymbologies.Symb_Composite.ClearCache();
            allSymbologies.Symb_TwoD.ClearCache();
            allSymbologies.Symb_Miscellaneous.ClearCache();
        }

        /// <summary>
        /// With no reader connected nothing is reset and no dialog is shown. The reset calls report
        /// no failure: each write that fails is dropped by the symbology classes.
        /// </summary>
        private async void SetDefaultsCommand()
        {
            if (!IsConnected)
                return;

            this.IsLoading = true;

            // The reset runs off the UI thread so the screen stays responsive; each symbology is
            // reset one after another.
            await Task.Run(() =>
            {
                allSymbologies.Symb_UpcEan.SetFactoryDefault();
                allSymbologies.Symb_Code128.SetFactoryDefault();
                allSymbologies.Symb_Code39.SetFactoryDefault();
                allSymbologies.Symb_Code93.SetFactoryDefault();
                allSymbologies.Symb_Code11.SetFactoryDefault();
                allSymbologies.Symb_ITF.SetFactoryDefault();
                allSymbologies.Symb_DTF.SetFactoryDefault();
                allSymbologies.Symb_Codabar.SetFactoryDefault();
                allSymbologies.Symb_MSI.SetFactoryDefault();
                allSymbologies.Symb_CTF.SetFactoryDefault();
                allSymbologies.Symb_MTF.SetFactoryDefault();
                allSymbologies.Symb_KTF.SetFactoryDefault();
                allSymbologies.Symb_Postal.SetFactoryDefault();
                allSymbologies.Symb_GS1DataBar.SetFactoryDefault();
                allSymbologies.Symb_Composite.SetFactoryDefault();
                allSymbologies.Symb_TwoD.SetFactoryDefault();
                allSymbologies.Symb_Miscellaneous.SetFactoryDefault();
            });

            this.IsLoading = false;

            // Shown only after every reset call has returned, with the serial number as its title.
            await this.dialogService.ShowMessage("Has been reset", this.SerialNumber);

            this.IsAllowed = false;
        }

        #endregion Methods
    }
}
