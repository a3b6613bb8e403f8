/*
 * Backs a settings page for the Code 93 options of a connected reader: one enable flag and a pair
 * of lengths, mirrored from the Code93Symbology in AllSymbologies. LoadCurrentSettings copies the
 * values in while the active flag is cleared, so only user edits are sent back through Enable,
 * Disable or SetLengths. The load runs on Shown, on connect and after disconnecting. Lengths are
 * edited on a separate page through the shared CodeLengths model, and SetPermCommand is enabled
 * only while NeedsSaving finds an unsaved option.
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
    public class Code93ViewModel : ViewModelBase, ILifeCycle
    {
        private ReaderChangeNotification readerChangeNotification;
        private INavigationService navigator;
        private ReaderInformation information;
        private CodeLengths codeLengths;

        private bool isConnected;
        /// <summary>
        /// False while LoadCurrentSettings copies values in, so the setters do not write those
        /// values back to the reader.
        /// </summary>
        private bool active;
        private Code93Symbology symbology;

        public ICommand ClearCodeCommand { get; private set; }
        public ICommand SetPermCommand { get; private set; }
        public ICommand GetLengthsCommand { get; private set; }

        public Code93ViewModel(IMonitorBarcode barcode, INavigationService navigator, ReaderInformation information, CodeLengths codeLengths, AllSymbologies allSymbologies)
        {
            this.navigator = navigator;
            this.information = information;
            this.codeLengths = codeLengths;

            // Each reported scan replaces the test text, even while the page is hidden.
            barcode.BarcodeScanned += (sender, e) =>
            {
                TestCode = e.Barcode;
            };

            ClearCodeCommand = new RelayCommand(() => {
                TestCode = tcEmpty;
                });

            // After MakePermanent, CanExecute is re-evaluated so the button follows the new
            // SaveRequired flags.
            SetPermCommand = new RelayCommand(() => {
                symbology.MakePermanent();
                (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                },
                () => NeedsSaving());

            GetLengthsCommand = new RelayCommand(() => GetLengths());
            // Fires for edits requested by any page sharing this CodeLengths instance; the handler
            // filters them by CallerID.
            this.codeLengths.LengthsChanged += CodeLengths_LengthsChanged;

            readerChangeNotification = new ReaderChangeNotification(
                version => ReaderConnected(version),
                () => ReaderDisconnecting()
                );

            symbology = allSymbologies.Symb_Code93;
        }

        public static string NavigationKey { get { return "Code93Page"; } }

        private string serialNumber = string.Empty;
        public string SerialNumber
        {
            get { return serialNumber; }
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
            get { return isConnected; }
            set
            {
                Set(ref isConnected, value);
            }
        }

        /// <summary>
        /// Copies the cached connection details from ReaderInformation and reloads the options, so
        /// the page is current each time it appears.
        /// </summary>
        public void Shown()
        {
            SerialNumber = information.SerialNumber;
            IsConnected = information.IsConnected;

            LoadCurrentSettings();
        }

        public void Hidden()
        {
        }

        private void ReaderConnected(VersionInformationCommand version)
        {
            SerialNumber = version.SerialNumber;
            IsConnected = true;
            LoadCurrentSettings();
        }

        /// <summary>
        /// Clears the cached symbology values. Because IsConnected is now false, the reload resets
        /// the flag to false and both lengths to 0.
        /// </summary>
        private void ReaderDisconnecting()
        {
            SerialNumber = String.Empty;
            IsConnected = false;

            symbology.ClearCache();

            LoadCurrentSettings();
        }

        /// <summary>
        /// With active cleared, the assignments below only update the bound fields. When
        /// disconnected, defaults replace any stale values.
        /// </summary>
        private void LoadCurrentSettings()
        {
            active = false;
            if (IsConnected)
            {
                EnCode93 = symbology.Code93.IsEnabled;
                Length1 = symbology.Code93Lengths.GetLength1;
                Length2 = symbology.Code93Lengths.GetLength2;
            }
            else
            {
                EnCode93 = false;
                Length1 = 0; 
                Length2 = 0;
            }
            active = true;
        }

        /// <summary>
        /// Returns true if either the enable option or the length pair has unsaved changes. This is
        /// the CanExecute of SetPermCommand.
        /// </summary>
        private bool NeedsSaving()
        {
            if (symbology.Code93.SaveRequired) { return true; }
            if (symbology.Code93Lengths.SaveRequired) { return true; }
            return false;
        }

        private bool enCode93;
        public bool EnCode93
        {
            get { return enCode93; }
            set
            {
                // Skips unchanged values so that rebinding sends nothing to the reader.
                if (value == enCode93) { return; }
                Set(ref enCode93, value);
                if (IsConnected && active)
                {
                    if (value)
                        symbology.Code93.Enable();
                    else
                        symbology.Code93.Disable();
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Passes the title, this page's key as CallerID, the allowed range from the symbology and
        /// the current lengths to the lengths page, then navigates there.
        /// </summary>
        private void GetLengths()
        {
            codeLengths.Title = "Set Lengths for Code 93";
            codeLengths.CallerID = NavigationKey;
            codeLengths.Mimimum = symbology.Code93Lengths.GetMinimumLength;
            codeLengths.Maximum = symbology.Code93Lengths.GetMaximumLength;
            codeLengths.Length1 = Length1;
            codeLengths.Length2 = Length2;
            navigator.NavigateTo(GetLengthsViewModel.NavigationKey);
        }

        private void CodeLengths_LengthsChanged(object sender, EventArgs e)
        {
            // Only results from a request this page started are applied.
            if (codeLengths.CallerID == NavigationKey)
            {
                // Two separate assignments mean two SetLengths calls when connected: the first
                // pairs the new Length1 with the old Length2.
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
                // No equality check, so each assignment after a load resends the whole pair.
                Set(ref length1, value);
                RaisePropertyChanged("LengthType");
                if (IsConnected && active)
                {
                    symbology.Code93Lengths.SetLengths(length1, length2);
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
                    symbology.Code93Lengths.SetLengths(length1, length2);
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
        
        /// <summary>
        /// Placeholder shown before any scan and after ClearCodeCommand.
        /// </summary>
        private static string tcEmpty = "( Test scans appear here )";

    }
}
