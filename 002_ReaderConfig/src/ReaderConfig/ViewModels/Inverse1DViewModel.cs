/*
 * Drives the settings page for ObleMex's Inverse1DSymbology, whose one setting is an integer
 * choice among three named options. The setting is picked from an action sheet, and the chosen
 * option's position in OptionsInverse becomes VaInverse1D. StInverse1D maps that value back to its
 * label for display. LoadCurrentSettings fills the value from the reader with the active flag
 * cleared, so the load is not written back. It runs from Shown, from the reader's connect callback
 * and from its disconnect callback. User choices are written to temporary memory, and
 * SetPermCommand makes them permanent while NeedsSaving reports a pending save.
 */
namespace ReaderConfig.ViewModels
{
    using Common.Models;
    using Common.Services;
    using Common.ViewModels;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Views;
    using ReaderConfig.Core.Services;
    using ReaderConfig.Models;
    using System.Windows.Input;

    public class Inverse1DViewModel : ViewModelBase, ILifeCycle
    {
        private static string tcEmpty = "( Test scans appear here )";

        /// <summary>
        /// Array order defines the setting's values: index 0, 1 or 2 is both VaInverse1D and the
        /// value passed to SetValue.
        /// </summary>
        static string[] OptionsInverse = new[] { "Regular", "Inverse Only", "Inverse Autodetect" };
        static string[] OptionsMirror = new[] { "Never", "Always", "Auto" };

        private ReaderChangeNotification readerChangeNotification;
        private INavigationService navigator;
        private DialogService dialogService;
        private ReaderInformation information;

        private bool isConnected;
        private bool active;

        private ObleMex.BarcodeConfiguration.Inverse1DSymbology symbology;

        public Inverse1DViewModel( IMonitorBarcode barcode, INavigationService navigator, IDialogService dialogService, ReaderInformation information, AllSymbologies allSymbologies)
        {
            this.navigator = navigator;
            // Cast to the concrete DialogService to reach ShowActionSheet; injecting any other
            // IDialogService implementation throws InvalidCastException here.
            this.dialogService = (DialogService)dialogService;
            this.information = information;

            barcode.BarcodeScanned += (sender, e) => // sender, args
            {
                TestCode = e.Barcode; // Display scanned code in TestCode.
            };

            ClearCodeCommand = new RelayCommand(() =>
            {
                TestCode = tcEmpty; // Erase current code from TestCode.
            }, false);

            SetPermCommand = new RelayCommand(() =>
                {
                    symbology.MakePermanent();
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }, NeedsSaving, false);

            Inverse1DCommand = new RelayCommand( async () =>
                {
                    // No dialog is shown without a reader, since the choice could not be applied.
                    if (!IsConnected) { return; }

                    string choice = await this.dialogService.ShowActionSheet("Inverse 1D", "Cancel", null, OptionsInverse);

                    // Any string not in OptionsInverse, such as the cancel text, gives -1 and
                    // leaves the setting unchanged; choosing "Inverse Only" gives 1.
                    int index = System.Array.IndexOf(OptionsInverse, choice);
                    if( index != -1)
                    {
                        // Going through the property writes the choice to the reader and refreshes
                        // StInverse1D and SetPermCommand.
                        VaInverse1D = index;
                    }
                });

            readerChangeNotification = new ReaderChangeNotification(ReaderConnected, ReaderDisconnecting);

            symbology = allSymbologies.Symb_Inverse1D;
        }

        public ICommand ClearCodeCommand { get; private set; }
        public ICommand SetPermCommand { get; private set; }
        public ICommand Inverse1DCommand { get; private set; }

        public static string NavigationKey
        {
            get
            {
                return "Inverse1DPage";
            }
        }

        private string serialNumber = string.Empty;
        public string SerialNumber
        {
            get
            {
                return serialNumber;
            }
            set
            {
                Set(ref serialNumber, value);
            }
        }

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
            get
            {
                return isConnected;
            }
            set
            {
                Set( ref isConnected, value);
            }
        }

        public void Shown()
        {
            SerialNumber = information.SerialNumber;
            IsConnected = information.IsConnected;
            LoadCurrentSettings();
        }

        public void Hidden()
        {
        }

        private void ReaderConnected(ObleMex.Rfid.AsciiProtocol.Commands.VersionInformationCommand version)
        {
            SerialNumber = version.SerialNumber;
            IsConnected = true;
            LoadCurrentSettings();
        }

        private void ReaderDisconnecting()
        {
            SerialNumber = string.Empty;
            IsConnected = false;
            symbology.ClearCache();
            LoadCurrentSettings();
        }

        private void LoadCurrentSettings()
        {
            active = false;
            if (IsConnected)
            {
                // Loaded with active false, so this value is not written straight back to the
                // reader.
                VaInverse1D = symbology.Inverse1D.GetValue;
            }
            else
            {
                // Disconnected state resets the value to 0, which StInverse1D shows as "Regular".
                VaInverse1D = 0;
            }
            active = true;
        }

        /// <summary>
        /// Can-execute test for SetPermCommand; true only while symbology.Inverse1D reports
        /// SaveRequired.
        /// </summary>
        private bool NeedsSaving()
        {
            if (symbology.Inverse1D.SaveRequired)
            {
                return true;
            }
            return false;
        }

        private int vaInverse1D;
        public int VaInverse1D
        {
            get { return vaInverse1D; }
            set
            {
                // There is no equality check, so picking the current option again still sends it
                // to the reader when connected and active.
                Set(ref vaInverse1D, value);
                // The label is derived from this value, so its change is raised from this setter.
                RaisePropertyChanged("StInverse1D");
                if (IsConnected && active)
                {
                    symbology.Inverse1D.SetValue(value, ObleMex.BarcodeConfiguration.ReaderMemory.Temporary);
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Indexes the three-entry OptionsInverse directly, so VaInverse1D must stay between 0 and
        /// 2; any other value throws IndexOutOfRangeException when the label is read.
        /// </summary>
        public string StInverse1D
        {
            get { return OptionsInverse[vaInverse1D]; }
        }

    }
}
