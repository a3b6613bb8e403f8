/*
 * Sets up the app at start. It registers the navigation, dispatcher and timer services with
 * SimpleIoc, then creates the view-model locator. It maps each navigation key to a page factory
 * and shows a tabbed main page inside the navigation stack. Keyed pages are built only when
 * navigated to, so each visit gets a new page. The dialog service is handed MainPage last, once
 * MainPage exists.
 */
using Common.Services;
using Common.ViewModels;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Views;
using ReaderConfig.ViewModels;
using ReaderConfig.Views;
using Xamarin.Forms;

namespace ReaderConfig
{
    /// <summary>
    /// Registers the services that the view models take, then opens the main page. The platform
    /// registers its IReaderConnectionManager before creating the app.
    /// </summary>
    public class App : Application
    {
        public App()
        {
            var navigation = new NavigationService();
            // Registers the instance already made, so the service configured below is the one
            // resolved as INavigationService.
            SimpleIoc.Default.Register<INavigationService>(() => navigation);
            SimpleIoc.Default.Register<Common.ViewModels.IDispatcher, Dispatcher>();
            SimpleIoc.Default.Register<IRecurringTimerService, RecurringTimerService>();
            Locator = new ViewModelLocator();

            // The connect list shows each item's DisplayName and runs ItemSelectedCommand on a
            // tap; ViewModelPage then leaves out that command's own button.
            navigation.Configure(ConnectViewModel.NavigationKey, () => new ViewModelPage("Connect", Locate.ViewModel<ConnectViewModel>(), "DisplayName", "ItemSelectedCommand"));
            // The lengths screen uses its own page, given the locator's GetLengths view model each
            // time it is opened.
            navigation.Configure(GetLengthsViewModel.NavigationKey, () => new GetLengthsPage(Locator.GetLengths));
            // Every remaining key gets a generic ViewModelPage titled with the code's display
            // name.
            Configure<UpcEanViewModel>(navigation, UpcEanViewModel.NavigationKey, "UPC/EAN");
            Configure<Code128ViewModel>(navigation, Code128ViewModel.NavigationKey, "Code 128");
            Configure<Code39ViewModel>(navigation, Code39ViewModel.NavigationKey, "Code 39");
            Configure<Code93ViewModel>(navigation, Code93ViewModel.NavigationKey, "Code 93");
            Configure<Code11ViewModel>(navigation, Code11ViewModel.NavigationKey, "Code 11");
            Configure<ITFViewModel>(navigation, ITFViewModel.NavigationKey, "Interleaved 2 of 5");
            Configure<DTFViewModel>(navigation, DTFViewModel.NavigationKey, "Discrete 2 of 5");
            Configure<CodabarViewModel>(navigation, CodabarViewModel.NavigationKey, "Codabar");
            Configure<MSIViewModel>(navigation, MSIViewModel.NavigationKey, "MSI");
            Configure<CTFViewModel>(navigation, CTFViewModel.NavigationKey, "Chinese 2 of 5");
            Configure<MTFViewModel>(navigation, MTFViewModel.NavigationKey, "Matrix 2 of 5");
            Configure<KTFViewModel>(navigation, KTFViewModel.NavigationKey, "Korean 3 of 5");
            Configure<Inverse1DViewModel>(navigation, Inverse1DViewModel.NavigationKey, "Inverse 1D");
            Configure<PostalViewModel>(navigation, PostalViewModel.NavigationKey, "Postal Codes");
            Configure<GS1DataBarViewModel>(navigation, GS1DataBarViewModel.NavigationKey, "GS1 Databar");
            Configure<CompositeViewModel>(navigation, CompositeViewModel.NavigationKey, "Composite");
            Configure<TwoDViewModel>(navigation, TwoDViewModel.NavigationKey, "2d Symbologies");
            Configure<MiscellaneousViewModel>(navigation, MiscellaneousViewModel.NavigationKey, "Miscellaneous");
            Configure<SetDefaultsViewModel>(navigation, SetDefaultsViewModel.NavigationKey, "Set Factory Defaults");

            // The tabs are the navigation root, so pushed pages cover them and going back returns
            // to the tabs.
            var mainPage = new TabbedPage { Title = "Reader Config" };
            mainPage.Children.Add(new ViewModelPage("Reader", Locate.ViewModel<ReaderViewModel>()));
            // The barcode tab lists items by Name and runs MenuChoice when one is tapped.
            mainPage.Children.Add(new ViewModelPage("Barcode", Locator.BarcodeView, "Name", "MenuChoice"));
            mainPage.Children.Add(new ViewModelPage("Bluetooth", Locate.ViewModel<BTReconnectViewModel>()));
            mainPage.Children.Add(new ViewModelPage("About", Locator.AboutView));
            // Creates the NavigationPage that NavigateTo pushes onto.
            MainPage = navigation.Initialize(mainPage);
            ((DialogService)SimpleIoc.Default.GetInstance<IDialogService>()).Initialize(MainPage);
        }

        public ViewModelLocator Locator { get; private set; }

        /// <summary>
        /// The lambda runs at each NavigateTo, so Locate.ViewModel is called per visit rather than
        /// at startup.
        /// </summary>
        static void Configure<TViewModel>(NavigationService navigation, string key, string title)
        {
            navigation.Configure(key, () => new ViewModelPage(title, Locate.ViewModel<TViewModel>()));
        }
    }
}
