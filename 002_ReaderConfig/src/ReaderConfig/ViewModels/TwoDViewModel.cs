/*
 * Backs a page for turning 2D barcode symbologies (PDF417, MicroPDF417, Code128 emulation, Data
 * Matrix, Maxicode, QR, Micro QR, Aztec) on or off on a connected reader, and for choosing inverse
 * modes for Data Matrix, QR and Aztec. Each bound property reads from and writes to the shared
 * TwoD symbology object, and changes go to the reader's temporary memory first. SetPermCommand
 * then makes them permanent, and it is enabled only while some setting reports SaveRequired.
 * Reader connect and disconnect callbacks, and the Shown lifecycle call, reload every property
 * through LoadCurrentSettings. The active flag stops that reload from writing values back to the
 * reader.
 */
using System;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using ReaderConfig.Core.Services;
using ObleMex.BarcodeConfiguration;
using ObleMex.Rfid.AsciiProtocol.Commands;
using ReaderConfig.Models;
using Common.Services;
using Common.Models;
using Common.ViewModels;
using ObleMex.Rfid.AsciiProtocol;

namespace ReaderConfig.ViewModels
{
    /// <summary>
    /// Shown and Hidden come from ILifeCycle, and only Shown does any work.
    /// </summary>
    public class TwoDViewModel : ViewModelBase, ILifeCycle
    {
        /// <summary>
        /// Holds the ReaderConnected and ReaderDisconnecting callbacks, which keep the page in step
        /// with the reader.
        /// </summary>
        private readonly ReaderChangeNotification readerChangeNotification;
        private readonly INavigationService navigator;
        /// <summary>
        /// Kept as the concrete DialogService because the inverse commands call ShowActionSheet on
        /// it.
        /// </summary>
        private readonly DialogService dialogService;
        private readonly ReaderInformation information;

        private bool isConnected;
        /// <summary>
        /// False while LoadCurrentSettings copies reader values into the properties, so their
        /// setters skip the reader write. It also starts false, so nothing is sent to the reader
        /// before the first load.
        /// </summary>
        private bool active;

        /// <summary>
        /// The TwoD part of AllSymbologies, the single source and target for every setting on this
        /// page.
        /// </summary>
        private readonly TwoDSymbology symbology;

        public ICommand ClearCodeCommand { get; private set; }
        public ICommand SetPermCommand { get; private set; }

        public ICommand DataMatrixInverseCommand { get; private set; }
        public ICommand QRInverseCommand { get; private set; }
        public ICommand AztecInverseCommand { get; private set; }

        public TwoDViewModel(IMonitorBarcode barcode, INavigationService navigator, IDialogService dialogService,
            ReaderInformation information, AllSymbologies allSymbologies)
        {
            this.navigator = navigator;
            this.dialogService = dialogService as DialogService;
            this.information = information;

            // Each scanned barcode replaces TestCode, so the user can check which symbologies the
            // current settings accept.
            barcode.BarcodeScanned += (sender, e) =>
            {
                TestCode = e.Barcode;
            };

            this.ClearCodeCommand = new RelayCommand(() =>
            {
                TestCode = tcEmpty;
            });

            // CanExecute is NeedsSaving. After MakePermanent the command re-queries it, so the
            // button disables once nothing is pending.
            this.SetPermCommand = new RelayCommand(
                () =>
                {
                    symbology.MakePermanent();
                    (this.SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }, 
                NeedsSaving);

            // The index of the chosen title becomes the numeric setting, so "Inverse Autodetect"
            // gives 2. Any answer not in OptionsInverse, such as the cancel text, gives -1 and
            // leaves the value unchanged.
            this.DataMatrixInverseCommand = new RelayCommand(async () =>
            {
                // With no reader the sheet is not shown at all, because the value could not be
                // sent.
                if (!IsConnected) return;
                string result = await this.dialogService.ShowActionSheet("Data Matrix Inverse", "Cancel", null, OptionsInverse, null);
                int index = Array.IndexOf(OptionsInverse, result);
                if (index != -1)
                {
                    this.VaDataMatrixInverse = index;
                }
            });

            // Same flow as the Data Matrix command, applied to the QR inverse setting.
            this.QRInverseCommand = new RelayCommand(async () =>
            {
                if (!IsConnected) return;
                string result = await this.dialogService.ShowActionSheet("QR Inverse", "Cancel", null, OptionsInverse, null);
                int index = Array.IndexOf(OptionsInverse, result);
                if (index != -1)
                {
                    this.VaQRInverse = index;
                }
            });

            // Same flow again, applied to the Aztec inverse setting and using the same three
            // option labels.
            this.AztecInverseCommand = new RelayCommand(async () =>
            {
                if (!IsConnected) return;
                string result = await this.dialogService.ShowActionSheet("Aztec Inverse", "Cancel", null, OptionsInverse, null);
                int index = Array.IndexOf(OptionsInverse, result);
                if (index != -1)
                {
                    this.VaAztecInverse = index;
                }
            });

            // ReaderChangeNotification
            this.readerChangeNotification =
                new ReaderChangeNotification(ReaderConnected, ReaderDisconnecting, null);

            // Taken from the injected AllSymbologies, so other view models using the same instance
            // see the same cached state.
            this.symbology = allSymbologies.Symb_TwoD;
        }

        public static string NavigationKey { get { return "TwoDPage"; } }

        private string serialNumber = string.Empty;
        public string SerialNumber
        {
            get { return serialNumber; }
            set { Set(ref serialNumber, value); }
        }

        public bool IsConnected
        {
            get { return isConnected; }
            set { Set(ref isConnected, value); }
        }

        /// <summary>
        /// Placeholder shown before any scan. ClearCodeCommand also restores it.
        /// </summary>
        private static string tcEmpty = "( Test scans appear here )";
        private string testCode = tcEmpty;
        public string TestCode
        {
            get { return testCode; }
            set { Set(ref testCode, value); }
        }

        /// <summary>
        /// Copies the connection state from the shared ReaderInformation, because the reader may
        /// have connected before this page existed. IsConnected must be set before
        /// LoadCurrentSettings, since it picks which branch fills the properties.
        /// </summary>
        public void Shown()
        {
            this.SerialNumber = information.SerialNumber;
            this.IsConnected = information.IsConnected;
            LoadCurrentSettings();
        }

        /// <summary>
        /// Settings stay as they are when the page is hidden, and the next Shown reloads them.
        /// </summary>
        public void Hidden()
        {
        }

        /// <summary>
        /// Settings are loaded here too, so a page already shown is filled.
        /// </summary>
        private void ReaderConnected(VersionInformationCommand version)
        {
            // IsConnected becomes true before the reload, so LoadCurrentSettings reads from the
            // symbology instead of resetting to defaults.
            this.SerialNumber = version.SerialNumber;
            this.IsConnected = true;
            LoadCurrentSettings();
        }

        /// <summary>
        /// The cache is cleared before the reload. Because IsConnected is already false, the reload
        /// takes the default branch and sends nothing to the reader.
        /// </summary>
        private void ReaderDisconnecting()
        {
            this.SerialNumber = string.Empty;
            this.IsConnected = false;
            symbology.ClearCache();
            this.LoadCurrentSettings();
        }

        /// <summary>
        /// Clearing active first makes every setter below update only the bound value, skipping the
        /// temporary write and the SetPermCommand refresh. The bool setters also return early when
        /// a value is unchanged.
        /// </summary>
        private void LoadCurrentSettings()
        {
            this.active = false;
            if (this.IsConnected)
            {
                EnPDF417 = symbology.PDF417.IsEnabled;
                EnMicroPDF417 = symbology.MicroPDF417.IsEnabled;
                EnCode128Emulation = symbology.Code128Emulation.IsEnabled;
                EnDataMatrix = symbology.DataMatrix.IsEnabled;
                // GetValue is used as an index into OptionsInverse by StDataMatrixInverse, so it
                // has to be 0, 1 or 2.
                VaDataMatrixInverse = symbology.DataMatrixInverse.GetValue;

                EnMaxicode = symbology.Maxicode.IsEnabled;

                EnQRCode = symbology.QRCode.IsEnabled;
                VaQRInverse = symbology.QRInverse.GetValue;

                EnMicroQR = symbology.MicroQR.IsEnabled;

                EnAztec = symbology.Aztec.IsEnabled;
                VaAztecInverse = symbology.AztecInverse.GetValue;
            }
            else
            {
                // When disconnected, every switch shows off and every inverse mode shows index 0,
                // "Regular".
                EnPDF417 = false;
                EnMicroPDF417 = false;
                EnCode128Emulation = false;
                EnDataMatrix = false;
                VaDataMatrixInverse = 0;

                EnMaxicode = false;

                EnQRCode = false;
                VaQRInverse = 0;

                EnMicroQR = false;

                EnAztec = false;
                VaAztecInverse = 0;
            }
            // From here on, user changes flow through to the reader.
            this.active = true;
        }

        /// <summary>
        /// Returns true as soon as any of the eleven settings shown on this page has SaveRequired,
        /// checked in order. It returns false only when none do.
        /// </summary>
        private bool NeedsSaving()
        {
            if (symbology.PDF417.SaveRequired) return true;
            if (symbology.MicroPDF417.SaveRequired) return true;
            if (symbology.Code128Emulation.SaveRequired) return true;
            if (symbology.DataMatrix.SaveRequired) return true;
            if (symbology.DataMatrixInverse.SaveRequired) return true;
            if (symbology.Maxicode.SaveRequired) return true;
            if (symbology.QRCode.SaveRequired) return true;
            if (symbology.QRInverse.SaveRequired) return true;
            if (symbology.MicroQR.SaveRequired) return true;
            if (symbology.Aztec.SaveRequired) return true;
            if (symbology.AztecInverse.SaveRequired) return true;

            // Nothing needs saving
            return false;
        }

        #region PDF417

        private bool enPDF417;
        public bool EnPDF417
        {
            get { return enPDF417; }
            set
            {
                // Returning early on an equal value keeps a binding that echoes the same value
                // from sending repeated Enable or Disable calls.
                if (value == enPDF417) return;
                Set(ref enPDF417, value);
                // Writes go to temporary memory only. SetPermCommand is refreshed because this
                // change may now need saving.
                if (this.IsConnected && this.active)
                {
                    if (value)
                    {
                        symbology.PDF417.Enable(ReaderMemory.Temporary);
                    }
                    else
                    {
                        symbology.PDF417.Disable(ReaderMemory.Temporary);
                    }
                    (this.SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        #endregion

        #region MicroPDF417

        private bool enMicroPDF417;
        public bool EnMicroPDF417
        {
            get { return enMicroPDF417; }
            set
            {
                // Same pattern as EnPDF417: guard on equality, then a temporary write and a
                // save-state refresh when connected and not loading.
                if (value == enMicroPDF417) return;
                Set(ref enMicroPDF417, value);
                if (this.IsConnected && this.active)
                {
                    if (value)
                    {
                        symbology.MicroPDF417.Enable(ReaderMemory.Temporary);
                    }
                    else
                    {
                        symbology.MicroPDF417.Disable(ReaderMemory.Temporary);
                    }
                    (this.SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }
        #endregion

        #region Code128Emulation

        private bool enCode128Emulation;
        public bool EnCode128Emulation
        {
            get { return enCode128Emulation; }
            set
            {
                // Same pattern as EnPDF417, applied to Code128 emulation.
                if (value == enCode128Emulation) return;
                Set(ref enCode128Emulation, value);
                if (this.IsConnected && this.active)
                {
                    if (value)
                    {
                        symbology.Code128Emulation.Enable(ReaderMemory.Temporary);
                    }
                    else
                    {
                        symbology.Code128Emulation.Disable(ReaderMemory.Temporary);
                    }
                    (this.SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }
        #endregion

        #region DataMatrix

        private bool enDataMatrix;
        public bool EnDataMatrix
        {
            get { return enDataMatrix; }
            set
            {
                // Same pattern as EnPDF417, applied to Data Matrix.
                if (value == enDataMatrix) return;
                Set(ref enDataMatrix, value);
                if (this.IsConnected && this.active)
                {
                    if (value)
                    {
                        symbology.DataMatrix.Enable(ReaderMemory.Temporary);
                    }
                    else
                    {
                        symbology.DataMatrix.Disable(ReaderMemory.Temporary);
                    }
                    (this.SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// The array order defines the numeric values 0, 1 and 2 used by all three inverse settings
        /// and their display strings.
        /// </summary>
        private static string[] OptionsInverse = { "Regular", "Inverse Only", "Inverse Autodetect" };
        private int vaDataMatrixInverse;
        public int VaDataMatrixInverse
        {
            get { return vaDataMatrixInverse; }
            set
            {
                // There is no equality check here. Every assignment raises both change notices
                // and, when connected and active, sends SetValue to temporary memory.
                Set(ref vaDataMatrixInverse, value);
                // StDataMatrixInverse is derived from this value, so its binding is notified by
                // name.
                RaisePropertyChanged("StDataMatrixInverse");
                if (this.IsConnected && this.active)
                {
                    symbology.DataMatrixInverse.SetValue(value, ReaderMemory.Temporary);
                    (this.SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        public string StDataMatrixInverse
        {
            // Indexing assumes 0 to 2. Any other value held here throws IndexOutOfRangeException
            // when the label is read.
            get { return OptionsInverse[vaDataMatrixInverse]; }
        }

        #endregion

        #region Maxicode

        private bool enMaxicode;
        public bool EnMaxicode
        {
            get { return enMaxicode; }
            set
            {
                // Same pattern as EnPDF417, applied to Maxicode.
                if (value == enMaxicode) return;
                Set(ref enMaxicode, value);
                if (this.IsConnected && this.active)
                {
                    if (value)
                    {
                        symbology.Maxicode.Enable(ReaderMemory.Temporary);
                    }
                    else
                    {
                        symbology.Maxicode.Disable(ReaderMemory.Temporary);
                    }
                    (this.SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        #endregion

        #region QRCode

        private bool enQRCode;
        public bool EnQRCode
        {
            get { return enQRCode; }
            set
            {
                // Same pattern as EnPDF417, applied to QR Code.
                if (value == enQRCode) return;
                Set(ref enQRCode, value);
                if (this.IsConnected && this.active)
                {
                    if (value)
                    {
                        symbology.QRCode.Enable(ReaderMemory.Temporary);
                    }
                    else
                    {
                        symbology.QRCode.Disable(ReaderMemory.Temporary);
                    }
                    (this.SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        private int vaQRInverse;
        public int VaQRInverse
        {
            get { return vaQRInverse; }
            set
            {
                // Same no-guard behaviour as VaDataMatrixInverse, and StQRInverse is notified by
                // name.
                Set(ref vaQRInverse, value);
                RaisePropertyChanged("StQRInverse");
                if (this.IsConnected && this.active)
                {
                    symbology.QRInverse.SetValue(value, ReaderMemory.Temporary);
                    (this.SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        public string StQRInverse
        {
            // Same 0 to 2 index rule as StDataMatrixInverse.
            get { return OptionsInverse[vaQRInverse]; }
        }

        #endregion

        #region MicroQR

        private bool enMicroQR;
        public bool EnMicroQR
        {
            get { return enMicroQR; }
            set
            {
                // Same pattern as EnPDF417, applied to Micro QR.
                if (value == enMicroQR) return;
                Set(ref enMicroQR, value);
                if (this.IsConnected && this.active)
                {
                    if (value)
                    {
                        symbology.MicroQR.Enable(ReaderMemory.Temporary);
                    }
                    else
                    {
                        symbology.MicroQR.Disable(ReaderMemory.Temporary);
                    }
                    (this.SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }
        #endregion

        #region Aztec

        private bool enAztec;
        public bool EnAztec
        {
            get { return enAztec; }
            set
            {
                // Same pattern as EnPDF417, applied to Aztec.
                if (value == enAztec) return;
                Set(ref enAztec, value);
                if (this.IsConnected && this.active)
                {
                    if (value)
                    {
                        symbology.Aztec.Enable(ReaderMemory.Temporary);
                    }
                    else
                    {
                        symbology.Aztec.Disable(ReaderMemory.Temporary);
                    }
                    (this.SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        private static string[] OptionsMirror = { "Never", "Always", "Auto" };
        private int vaAztecInverse;
        public int VaAztecInverse
        {
            get { return vaAztecInverse; }
            set
            {
                // Same no-guard behaviour as the other inverse setters. The value is also the
                // index read by StAztecInverse.
                Set(ref vaAztecInverse, value);
                RaisePropertyChanged("StAztecInverse");
                if (this.IsConnected && this.active)
                {
                    symbology.AztecInverse.SetValue(value, ReaderMemory.Temporary);
                    (this.SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
                }
            }
        }

        public string StAztecInverse
        {
            // Labels come from OptionsInverse, the same three strings as the other inverse
            // settings, with the same 0 to 2 index rule.
            get { return OptionsInverse[vaAztecInverse]; }
        }

        #endregion
    }
}
