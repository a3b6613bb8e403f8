/*
 * Backs the barcode configuration menu. The constructor fills a fixed list of symbology pages, and
 * the MenuChoice command navigates to the key of the selected item. On reader connect, the
 * firmware is checked against a minimum for each model; a reader with a scanner that falls below
 * it loses its HasScanner flag and queues a warning, which Shown displays once. A debounce flag
 * lets only one navigation through each time the page is shown.
 */
using Common.Models;
using Common.Services;
using Common.ViewModels;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;

using System;
using System.Runtime.CompilerServices;
using System.IO.Compression;

using ObleMex.Rfid.AsciiProtocol;
using ObleMex.Rfid.AsciiProtocol.Commands;

using ReaderConfig.Core.Services;

using ReaderConfig.Models;

namespace ReaderConfig.ViewModels
{
    public class BarcodeViewModel : ViewModelBase, ILifeCycle
    {
        public BarcodeViewModel(INavigationService navigator, IDialogService dialogService, IDispatcher dispatcher, Common.Models.ReaderInformation information)
        {
            this.navigator = navigator;
            this.dialogService = dialogService;
            this.dispatcher = dispatcher;
            Information = information;

            MenuChoice = new RelayCommand(Choice);

            readerChangeNotification = new ReaderChangeNotification(
                ReaderConnected,
                ReaderDisconnecting);

            // Each MenuItem pairs a display title with the navigation key of the page it opens,
            // and the order added is the order displayed.
            MenuItems = new ObservableCollectionEx<MenuItem>();
            MenuItems.Add(new MenuItem("UPC/EAN", UpcEanViewModel.NavigationKey));
            MenuItems.Add(new MenuItem("Code 128", Code128ViewModel.NavigationKey));
            MenuItems.Add(new MenuItem("Code 39", Code39ViewModel.NavigationKey));
            MenuItems.Add(new MenuItem("Code 93", Code93ViewModel.NavigationKey));
            MenuItems.Add(new MenuItem("Code 11", Code11ViewModel.NavigationKey));
            MenuItems.Add(new MenuItem("Interleaved 2 of 5", ITFViewModel.NavigationKey));
            MenuItems.Add(new MenuItem("Discrete 2 of 5", DTFViewModel.NavigationKey));
            MenuItems.Add(new MenuItem("Codabar", CodabarViewModel.NavigationKey));
            MenuItems.Add(new MenuItem("MSI", MSIViewModel.NavigationKey));
            MenuItems.Add(new MenuItem("Chinese 2 of 5", CTFViewModel.NavigationKey));
            MenuItems.Add(new MenuItem("Matrix 2 of 5", MTFViewModel.NavigationKey));
            MenuItems.Add(new MenuItem("Korean 3 of 5", KTFViewModel.NavigationKey));
            MenuItems.Add(new MenuItem("Inverse 1D", Inverse1DViewModel.NavigationKey));
            MenuItems.Add(new MenuItem("Postal Codes", PostalViewModel.NavigationKey));
            MenuItems.Add(new MenuItem("GS1 Databar", GS1DataBarViewModel.NavigationKey));
            MenuItems.Add(new MenuItem("Composite", CompositeViewModel.NavigationKey));
            MenuItems.Add(new MenuItem("2d Symbologies", TwoDViewModel.NavigationKey));
            MenuItems.Add(new MenuItem("Miscellaneous", MiscellaneousViewModel.NavigationKey));
            MenuItems.Add(new MenuItem("Set Factory Defaults", SetDefaultsViewModel.NavigationKey));
        }

        public ObservableCollectionEx<MenuItem> MenuItems { get; private set; }

        public MenuItem selectedMenuItem;
        public MenuItem SelectedMenuItem
        {
            get
            {
                return selectedMenuItem;
            }
            set
            {
                Set(ref selectedMenuItem, value);
            }
        }

        public System.Windows.Input.ICommand MenuChoice { get; private set; }

        public void Hidden()
        {
        }

        /// <summary>
        /// Resets the loading flag and re-arms Choice each time the page appears, so navigation
        /// works again after returning from a sub-page.
        /// </summary>
        public async void Shown()
        {
            IsLoading = false;
            debounce = false;
            if (showmessage)
            {
                await dialogService.ShowMessageBox("v" + minFirmware + " or greater required for barcode configuration", "Update Reader Firmware");
                showmessage = false;
            }
        }

        void ReaderConnected(VersionInformationCommand version)
        {
            // Unknown models get "0.0.0", so no firmware version compares below it and no warning
            // is raised.
            minFirmware = "0.0.0";
            if (Information.Model == "1128") minFirmware = "4.2.2";
            if (Information.Model == "1153") minFirmware = "2.1.2";
            if (Information.Model == "1166") minFirmware = "1.1.2";

            showmessage = false;
            UpdateFirmware = false;
            // The versions compare part by part as numbers, so "4.10.0" is above "4.2.2".
            if (Information.HasScanner && (new Version(Information.Firmware) < new Version(minFirmware)))
            {
                // HasScanner is cleared on the ReaderInformation object passed in, so any other
                // code holding the same object also sees the reader as having no scanner.
                Information.HasScanner = false;
                showmessage = true;
                UpdateFirmware = true;
            }
        }

        /// <summary>
        /// Drops any pending warning so that it is not shown after the reader has gone.
        /// </summary>
        void ReaderDisconnecting()
        {
            showmessage = false;
            UpdateFirmware = false;
        }

        /// <summary>
        /// Ignores repeat taps until Shown clears the flag. It navigates using the field
        /// selectedMenuItem, so an item must already be selected when the command runs.
        /// </summary>
        void Choice()
        {
            if (debounce == true) return;
            debounce = true;
            navigator.NavigateTo(selectedMenuItem.NavigationKey);
        }

        public Common.Models.ReaderInformation Information { get; private set; }

        readonly INavigationService navigator;
        readonly IDialogService dialogService;
        readonly Common.Services.ReaderChangeNotification readerChangeNotification;

        public bool isLoading;
        public bool IsLoading
        {
            get { return isLoading; }
            set { Set(ref isLoading, value); }
        }

        public bool updateFirmware;
        public bool UpdateFirmware
        {
            get { return updateFirmware; }
            set { Set(ref updateFirmware, value); }
        }

        bool debounce;
        string minFirmware;
        /// <summary>
        /// Raised for a reader with a scanner whose firmware is below the minimum; Shown displays
        /// the warning and clears the flag.
        /// </summary>
        public bool showmessage;
        readonly Common.ViewModels.IDispatcher dispatcher;
    }
}
