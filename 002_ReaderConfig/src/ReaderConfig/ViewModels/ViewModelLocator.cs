/*
 * Makes the SimpleIoc default container the app's service locator and registers view models,
 * services and models so they can be resolved by type. It also exposes a few view models as
 * properties for bindings. The reader commander is built by a factory that runs on first
 * resolution and attaches the synchronous responder, the shared BarcodeMonitor and the switch
 * responder in that order.
 */
using System;

using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Views;
using ObleMex.Rfid.AsciiProtocol;

using Common.Services;
using Common.ViewModels;
using Common.Models;

using ReaderConfig.Core.Services;
using ReaderConfig.Models;


namespace ReaderConfig.ViewModels
{
    public class ViewModelLocator
    {
        private SimpleIoc container;

        public ViewModelLocator()
        {
            // Points CommonServiceLocator at SimpleIoc.Default. The container field below is that
            // same instance, so every registration here lands in one place.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            SimpleIoc.Default.Register<IDialogService, DialogService>();

            container = SimpleIoc.Default;
            container.Register<ConnectViewModel>();
            container.Register<ReaderViewModel>();
            container.Register<BarcodeViewModel>();
            container.Register<BTReconnectViewModel>();
            container.Register<AboutViewModel>();
            container.Register<GetLengthsViewModel>();
            container.Register<UpcEanViewModel>();
            container.Register<Code128ViewModel>();
            container.Register<Code39ViewModel>();
            container.Register<Code93ViewModel>();
            container.Register<Code11ViewModel>();
            container.Register<ITFViewModel>();
            container.Register<DTFViewModel>();
            container.Register<CodabarViewModel>();
            container.Register<MSIViewModel>();
            container.Register<CTFViewModel>();
            container.Register<MTFViewModel>();
            container.Register<KTFViewModel>();
            container.Register<Inverse1DViewModel>();
            container.Register<PostalViewModel>();
            container.Register<GS1DataBarViewModel>();
            container.Register<CompositeViewModel>();
            container.Register<TwoDViewModel>();
            container.Register<MiscellaneousViewModel>();
            container.Register<SetDefaultsViewModel>();


            // Default asynchronous responder used when tag operations.
            container.Register<SwitchAsynchronousResponder>();

            // The lambda runs only when IAsciiCommander is first resolved, which is why
            // BarcodeMonitor can be registered after it. Since SimpleIoc hands out one cached
            // instance per type, the monitor added as a responder is the same object consumers
            // receive through IMonitorBarcode.
            Func<IAsciiCommander> commanderFactory = () =>
            {
                AsciiCommander newCommander = new AsciiCommander();
                newCommander.AddSynchronousResponder();
                newCommander.AddResponder(container.GetInstance<BarcodeMonitor>());
                newCommander.AddResponder(container.GetInstance<SwitchAsynchronousResponder>());
                return newCommander;
            };
            container.Register(commanderFactory);

            container.Register<BarcodeMonitor>();
            container.Register<IMonitorBarcode>(() => { return container.GetInstance<BarcodeMonitor>(); });

            container.Register<ReaderInformation>();
            // Passing true creates the provider at registration instead of on first request.
            container.Register<ReaderInformationProvider>(true);

            container.Register<CodeLengths>();

            container.Register<AllSymbologies>();
        }

        public BarcodeViewModel BarcodeView
        {
            get
            {
                // GetInstance returns the container's cached instance, so each read of this
                // property yields the same view model.
                return container.GetInstance<BarcodeViewModel>();
            }
        }


        public AboutViewModel AboutView
        {
            get
            {
                return container.GetInstance<AboutViewModel>();
            }
        }

        public GetLengthsViewModel GetLengths
        {
            get
            {
                return container.GetInstance<GetLengthsViewModel>();
            }
        }
    }
}
