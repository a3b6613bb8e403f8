/*
 * Drives the settings page for ObleMex's DTFSymbology: an on/off switch, a pair of code lengths
 * and a test-scan display. Connect, disconnect and Shown all end in LoadCurrentSettings, which
 * fills EnDTF, Length1 and Length2 from the reader with the active flag cleared so that nothing is
 * echoed back. User changes then go to the reader's temporary memory, and SetPermCommand makes
 * them permanent while NeedsSaving reports a pending save. The lengths are edited on a separate
 * page. GetLengths loads the shared CodeLengths object and navigates there, and the LengthsChanged
 * event brings the edited pair back, but only when CallerID still names this page.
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

    public class DTFViewModel : ViewModelBase, ILifeCycle
    {
        private static string tcEmpty = "( Test scans appear here )";

        private ReaderChangeNotification readerChangeNotification;
        private INavigationService navigator;
        private ReaderInformation information;
        /// <summary>
        /// Shared with the lengths editor page; CallerID records which page opened the editor, so a
        /// LengthsChanged reply can be matched to its requester.
        /// </summary>
        private CodeLengths codeLengths;

        private bool isConnected;
        private bool active;

        private ObleMex.BarcodeConfiguration.DTFSymbology symbology;

        public DTFViewModel(IMonitorBarcode barcode, INavigationService navigator, ReaderInformation information, CodeLengths codeLengths, AllSymbologies allSymbologies)
        {
            this.navigator = navigator;
            this.information = information;
            this.codeLengths = codeLengths;

            barcode.BarcodeScanned += (sender, e) => // sender, args
            {
                TestCode = e.Barcode; // Display scanned code in TestCode.
            };

            ClearCodeCommand = new RelayCommand(() =>
            {
                TestCode = tcEmpty; // Erase current code from TestCode.
            }, false);

            // Re-queries NeedsSaving after MakePermanent so the button turns off once both the
            // switch and the lengths are saved.
            SetPermCommand = new RelayCommand(() =>
            {
                symbology.MakePermanent();
                (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
            }, NeedsSaving, false);

            GetLengthsCommand = new RelayCommand(GetLengths);
            // Subscribed for the view model's lifetime; the CallerID check in the handler filters
            // out replies meant for other pages.
            this.codeLengths.LengthsChanged += CodeLengths_LengthsChanged;

            readerChangeNotification = new ReaderChangeNotification(ReaderConnected, ReaderDisconnecting);

            symbology = allSymbologies.Symb_DTF;
        }

        public ICommand ClearCodeCommand { get; private set; }
        public ICommand SetPermCommand { get; private set; }
        public ICommand GetLengthsCommand { get; private set; }

        public static string NavigationKey
        {
            get
            {
                return "DTFPage";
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
            // With active false, the assignments below update bindings only; the Length setters
            // and EnDTF skip their reader writes.
            active = false;
            if (IsConnected)
            {
                EnDTF = symbology.DTF.IsEnabled;
                // Both lengths are read before active is restored, so SetLengths is not called
                // with a half-updated pair.
                Length1 = symbology.DTFLengths.GetLength1;
                Length2 = symbology.DTFLengths.GetLength2;
            }
            else
            {
                // Disconnected state shows the switch off and 0 for both lengths.
                EnDTF = false;
                Length1 = 0;
                Length2 = 0;
            }
            active = true;
        }

        /// <summary>
        /// True when either the on/off setting or the length pair has SaveRequired set; checks stop
        /// at the first true.
        /// </summary>
        private bool NeedsSaving()
        {
            if (symbology.DTF.SaveRequired)
            {
                return true;
            }

            if (symbology.DTFLengths.SaveRequired)
            {
                return true;
            }

            return false;
        }

        private bool enDTF;
        public bool EnDTF
        {
            get { return enDTF; }
            set
            {
                // An unchanged value returns early, so assigning the current state sends nothing
                // to the reader.
                if (value == enDTF) { return; }
                Set(ref enDTF, value);
                if (IsConnected && active)
                {
                    if (value)
                    {
                        symbology.DTF.Enable(ObleMex.BarcodeConfiguration.ReaderMemory.Temporary);
                    }
                    else
                    {
                        symbology.DTF.Disable(ObleMex.BarcodeConfiguration.ReaderMemory.Temporary);
                    }
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// All fields of codeLengths are filled before NavigateTo, so the editor page finds the
        /// title, limits and current pair already set when it opens.
        /// </summary>
        private void GetLengths()
        {
            codeLengths.Title = "Set Lengths for DTF";
            // NavigationKey is "DTFPage"; CodeLengths_LengthsChanged compares against it to accept
            // only replies to this request.
            codeLengths.CallerID = NavigationKey;
            codeLengths.Mimimum = symbology.DTFLengths.GetMinimumLength;
            codeLengths.Maximum = symbology.DTFLengths.GetMaximumLength;
            codeLengths.Length1 = Length1;
            codeLengths.Length2 = Length2;
            navigator.NavigateTo(GetLengthsViewModel.NavigationKey);
        }

        private void CodeLengths_LengthsChanged(object sender, System.EventArgs e)
        {
            // Ignores LengthsChanged raised for another page's request, since the CodeLengths
            // object is shared.
            if (codeLengths.CallerID == NavigationKey)
            {
                // When connected, assigning Length1 then Length2 writes the reader twice: with an
                // old pair of 4,10 and a new pair of 6,12, SetLengths receives (6,10) first and
                // then (6,12).
                Length1 = codeLengths.Length1;
                Length2 = codeLengths.Length2;
            }
        }

        private int length1;
        public int Length1
        {
            get { return length1; }
            set
            {
                // There is no equality check, so assigning the current value still sends both
                // lengths to the reader when connected and active.
                Set(ref length1, value);
                // LengthType depends on both lengths, so its change is raised from each setter.
                RaisePropertyChanged("LengthType");
                if (IsConnected && active)
                {
                    // Both lengths are always sent together, with the other one at its current
                    // stored value.
                    symbology.DTFLengths.SetLengths(length1, length2, ObleMex.BarcodeConfiguration.ReaderMemory.Temporary);
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        private int length2;
        public int Length2
        {
            get { return length2; }
            set
            {
                Set( ref length2, value);
                RaisePropertyChanged("LengthType");
                if (IsConnected && active)
                {
                    symbology.DTFLengths.SetLengths(length1, length2, ObleMex.BarcodeConfiguration.ReaderMemory.Temporary);
                    (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Has no backing field; its text comes from CodeLengths.CodeLengthDescription for both
        /// lengths, and it relies on the two length setters to raise its change.
        /// </summary>
        public string LengthType
        {
            get
            {
                return CodeLengths.CodeLengthDescription(Length1, Length2);
            }
        }

    }
}
