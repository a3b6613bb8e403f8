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
            SimpleIoc.Default.Register<INavigationService>(() => navigation);
            SimpleIoc.Default.Register<Common.ViewModels.IDispatcher, Dispatcher>();
            SimpleIoc.Default.Register<IRecurringTimerService, RecurringTimerService>();
            Locator = new ViewModelLocator();

            navigation.Configure(ConnectViewModel.NavigationKey, () => new ViewModelPage("Connect", Locate.ViewModel<ConnectViewModel>(), "DisplayName", "ItemSelectedCommand"));
            navigation.Configure(GetLengthsViewModel.NavigationKey, () => new GetLengthsPage(Locator.GetLengths));
            Configure<UpcEanViewModel>(navigation, UpcEanViewModel.NavigationKey, "UPC/EAN");
            Configure<Code128ViewModel>(navigation, "Code128Page", "Code 128");
            Configure<Code39ViewModel>(navigation, "Code39Page", "Code 39");
            Configure<Code93ViewModel>(navigation, "Code93Page", "Code 93");
            Configure<Code11ViewModel>(navigation, "Code11Page", "Code 11");
            Configure<ITFViewModel>(navigation, "ITFPage", "Interleaved 2 of 5");
            Configure<DTFViewModel>(navigation, "DTFPage", "Discrete 2 of 5");
            Configure<CodabarViewModel>(navigation, "CodabarPage", "Codabar");
            Configure<MSIViewModel>(navigation, "MSIPage", "MSI");
            Configure<CTFViewModel>(navigation, "CTFPage", "Chinese 2 of 5");
            Configure<MTFViewModel>(navigation, "MTFPage", "Matrix 2 of 5");
            Configure<KTFViewModel>(navigation, "KTFPage", "Korean 3 of 5");
            Configure<Inverse1DViewModel>(navigation, "Inverse1DPage", "Inverse 1D");
            Configure<PostalViewModel>(navigation, "PostalPage", "Postal Codes");
            Configure<GS1DataBarViewModel>(navigation, "GS1DataBarPage", "GS1 Databar");
            Configure<CompositeViewModel>(navigation, "CompositePage", "Composite");
            Configure<TwoDViewModel>(navigation, "TwoDPage", "2d Symbologies");
            Configure<MiscellaneousViewModel>(navigation, "MiscellaneousPage", "Miscellaneous");
            Configure<SetDefaultsViewModel>(navigation, SetDefaultsViewModel.NavigationKey, "Set Factory Defaults");

            var mainPage = new TabbedPage { Title = "Reader Config" };
            mainPage.Children.Add(new ViewModelPage("Reader", Locate.ViewModel<ReaderViewModel>()));
            mainPage.Children.Add(new ViewModelPage("Barcode", Locator.BarcodeView, "Name", "MenuChoice"));
            mainPage.Children.Add(new ViewModelPage("Bluetooth", Locate.ViewModel<BTReconnectViewModel>()));
            mainPage.Children.Add(new ViewModelPage("About", Locator.AboutView));
            MainPage = navigation.Initialize(mainPage);
            ((DialogService)SimpleIoc.Default.GetInstance<IDialogService>()).Initialize(MainPage);
        }

        public ViewModelLocator Locator { get; private set; }

        static void Configure<TViewModel>(NavigationService navigation, string key, string title)
        {
            navigation.Configure(key, () => new ViewModelPage(title, Locate.ViewModel<TViewModel>()));
        }
    }
}
