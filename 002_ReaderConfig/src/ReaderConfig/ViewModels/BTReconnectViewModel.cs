/*
 * Backs a reader settings page for reconnect, ePop-Loq, Bluetooth mode and clock, driving a
 * connected reader with ASCII protocol commands through the shared commander. Connect and
 * disconnect callbacks decide whether the firmware is new enough, and then setting IsConnected
 * reads the sleep and factory settings from the reader. Those reads assign AutoReconn, ConnectMode
 * and ChargeData, and the AutoReconn and ChargeData setters send their values back. The reads and
 * those two writes run only while the reader is connected and its firmware is not flagged for
 * update. Command exceptions are caught so that the page stays usable.
 */
using Common.Models;
using Common.Services;
using Common.ViewModels;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;

using System;
using System.Linq;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

using ObleMex.Rfid.AsciiProtocol;
using ObleMex.Rfid.AsciiProtocol.Commands;

using ReaderConfig.Models;

namespace ReaderConfig.ViewModels
{
    public class BTReconnectViewModel : ViewModelBase, ILifeCycle
    {
        public BTReconnectViewModel(INavigationService navigator, IDialogService dialogService, IDispatcher dispatcher, IAsciiCommander commander, ReaderInformationProvider infoProvider, Common.Models.ReaderInformation information)
        {
            this.navigator = navigator;
            this.dialogService = dialogService;
            this.dispatcher = dispatcher;
            this.commander = commander;
            this.infoProvider = infoProvider;
            Information = information;

            // Turns the connect-mode toggle off first. Then, only if connected, it sends a sleep
            // command that sets the connection mode to OFF with an empty MAC address, leaving the
            // other options unset or false.
            ForgetCommand = new RelayCommand(() =>
            {
                ConnectMode = false;
                if (IsConnected)
                {
                    var command = new NewSleepCommand
                    {
                        ResetParameters = false,
                        TakeNoAction = true,
                        ReadParameters = false,
                        AutoReconnect = null,
                        ConnectionMode = ConnectionModes.OFF,
                        MacAddress = ""
                    };

                    // When the commander cannot take a command, the command is skipped without
                    // notice; exceptions from Execute are discarded as well.
                    if (this.commander.CanExecuteCommand())
                    {
                        try
                        {
                            this.commander.Execute(command);
                        }
                        catch
                        { }
                    }
                }
            });

            SetTimeCommand = new RelayCommand(async () =>
            {
                try
                {
                    if (IsConnected)
                    {
                        // Disabled while running so the command cannot overlap itself; an
                        // exception enables it again so the user can retry.
                        IsSetTimeEnabled = false;

                        // Date and time go out as two separate commands, each taking its own
                        // DateTime.Now and each skipped if the commander cannot take it at that
                        // moment.
                        var settingsDateCommand = new DateCommand()
                        {
                            Date = DateTime.Now
                        };
                        if (this.commander.CanExecuteCommand())
                        {
                            this.commander.Execute(settingsDateCommand);
                        }

                        var settingsTimeCommand = new TimeCommand()
                        {
                            Time = DateTime.Now
                        };
                        if (this.commander.CanExecuteCommand())
                        {
                            this.commander.Execute(settingsTimeCommand);
                        }

                        // CheckReaderClock compares against Information, so a status refresh is
                        // requested first and given 500 ms before the clock is checked again.
                        this.infoProvider.RefreshStatus();
                        await Task.Delay(500);
                        CheckReaderClock();

                        IsSetTimeEnabled = true;
                    }
                }
                catch
                {
                    IsSetTimeEnabled = true;
                }
            });

            readerChangeNotification = new ReaderChangeNotification(
                ReaderConnected,
                ReaderDisconnecting);
        }

        public System.Windows.Input.ICommand ForgetCommand { get; private set; }

        public System.Windows.Input.ICommand SetTimeCommand { get; private set; }

        public void Hidden()
        {
        }

        /// <summary>
        /// Runs each time the page appears. Assigning IsConnected re-runs the reader reads in its
        /// setter even when the value is unchanged. A pending firmware warning is shown once and
        /// then cleared.
        /// </summary>
        public async void Shown()
        {
            IsConnected = Information.IsConnected;
            IsSetTimeEnabled = true;
            CheckReaderClock();
            if (showmessage)
            {
                await dialogService.ShowMessageBox("v" + minFirmware + " or greater required for reconnect mode", "Update Reader Firmware");
                showmessage = false;
            }
        }

        /// <summary>
        /// Flags the clock when Date is at least one whole day from now in either direction, or
        /// when Time differs from now by more than a minute. Days truncates, so a Date 23 hours off
        /// passes, while a Time 61 seconds off fails. Both subtract full DateTime values, so the
        /// date part of Time counts too.
        /// </summary>
        void CheckReaderClock()
        {
            IsClockWrong = Math.Abs((DateTime.Now - Information.Date).Days) > 0
                || Math.Abs((DateTime.Now - Information.Time).TotalMinutes) > 1;
        }

        void ReaderConnected(VersionInformationCommand version)
        {
            // Sets the minimum firmware for each model. Models not listed get 0.0.0, which no
            // version falls below, so only 1128, 1153 and 1166 can be flagged; for example, a 1153
            // on 2.1.9 is below 2.2.0.
            minFirmware = "0.0.0";
            if (Information.Model == "1128") minFirmware = "4.3.0";
            if (Information.Model == "1153") minFirmware = "2.2.0";
            if (Information.Model == "1166") minFirmware = "1.2.0";

            showmessage = false;
            UpdateFirmware = false;
            // Unlike the barcode page there is no HasScanner check; every connected reader below
            // the minimum is flagged. The versions compare part by part as numbers, as there; the
            // firmware version has already been parsed by the connect.
            if (new Version(Information.Firmware) < new Version(minFirmware))
            {
                showmessage = true;
                UpdateFirmware = true;
            }
            // This assignment must come after UpdateFirmware is decided, because the IsConnected
            // setter reads the reader's settings only when UpdateFirmware is false.
            IsConnected = true;

            IsEPopLoqModeChangeSupported = Information.Model == "2128" || Information.Model == "IH21" || Information.Model == "2166";
            // When the value differs from the stored one, the BluetoothModeValue setter sends this
            // mode to the reader in the background.
            BluetoothModeValue = Information.BluetoothMode;
            this.IsConnectedViaUsb = Information.IsUsbConnected;
            CheckReaderClock();
        }

        /// <summary>
        /// Clears the pending warning and the update flag so that the next reader starts unflagged;
        /// with IsConnected false, its setter skips the reads.
        /// </summary>
        void ReaderDisconnecting()
        {
            showmessage = false;
            UpdateFirmware = false;
            IsConnected = false;
        }

        bool isEPopLoqModeChangeSupported;
        public bool IsEPopLoqModeChangeSupported
        {
            get
            {
                return isEPopLoqModeChangeSupported;
            }
            set
            {
                Set(ref isEPopLoqModeChangeSupported, value);
            }
        }

        bool isConnectedViaUsb;
        public bool IsConnectedViaUsb
        {
            get
            {
                return this.isConnectedViaUsb;
            }
            set
            {
                Set(ref this.isConnectedViaUsb, value);
            }
        }

        bool isConnected;
        public bool IsConnected
        {
            get
            {
                return isConnected;
            }
            set
            {
                Set(ref isConnected, value);
                if (isConnected && !UpdateFirmware)
                {
                    // This is a read. ReadParameters is true, and AutoReconnect and ConnectionMode
                    // are null; after Execute, the code reads the reported values from this same
                    // command object.
                    var newSleepCommand = new NewSleepCommand { ResetParameters = false, TakeNoAction = true, ReadParameters = true, AutoReconnect = null, ConnectionMode = null, MacAddress = "" };
                    if (commander.CanExecuteCommand())
                    {
                        try
                        {
                            commander.Execute(newSleepCommand);
                            // Assigning AutoReconn runs its setter, which sends the value straight
                            // back to the reader. ConnectMode is true only for RFCOMM or IAP, so
                            // OFF or a null mode gives false.
                            AutoReconn = (newSleepCommand.AutoReconnect == TriState.True);
                            ConnectMode = (newSleepCommand.ConnectionMode == ConnectionModes.RFCOMM || newSleepCommand.ConnectionMode == ConnectionModes.IAP);
                        }
                        catch { }
                    }

                    // Reads the current ePop-Loq mode. When the reader leaves EpoploqMode unset,
                    // the response messages are parsed instead.
                    NewFactoryCommand newFactoryCommand = new NewFactoryCommand { ResetParameters = false, TakeNoAction = true, ReadParameters = true, EpoploqMode = null };
                    if (commander.CanExecuteCommand())
                    {
                        try
                        {
                            commander.Execute(newFactoryCommand);

                            CaptureAlternativeEPopLoqState(newFactoryCommand);

                            // Runs the ChargeData setter, which sends a mode back whether or not
                            // the value changed. A mode that stays unknown gives false, so
                            // CHARGEONLY is sent.
                            ChargeData = newFactoryCommand.EpoploqMode == EpoploqModes.CHARGEDATA;
                        }
                        catch { }
                    }
                }
            }
        }

        /// <summary>
        /// Used only when EpoploqMode came back unset. It takes the first response message that
        /// starts with the prefix, so "ePop-Loq is charge-only" gives CHARGEONLY. If no message
        /// matches, First throws and the caller's catch skips ChargeData; any other text leaves the
        /// mode null.
        /// </summary>
        private void CaptureAlternativeEPopLoqState(NewFactoryCommand command)
        {
            if (!command.EpoploqMode.HasValue)
            {
                const string Prefix = "ePop-Loq is ";
                string mode = command.Response.Messages.Where(x => x.StartsWith(Prefix)).First().Substring(Prefix.Length).Trim();
                if (mode == "charge-only")
                {
                    command.EpoploqMode = EpoploqModes.CHARGEONLY;
                }
                else if (mode == "charge and data")
                {
                    command.EpoploqMode = EpoploqModes.CHARGEDATA;                    
                }
            }
        }

        public bool autoReconn;
        public bool AutoReconn
        {
            get
            {
                return autoReconn;
            }
            set
            {
                Set(ref autoReconn, value);
                // The new value is kept locally even when the gate stops the command from being
                // sent.
                if (IsConnected && !UpdateFirmware && commander.CanExecuteCommand())
                {
                    var newSleepCommand = new NewSleepCommand() { ResetParameters = false, TakeNoAction = true, ReadParameters = false, ConnectionMode = null, MacAddress = "" };
                    if (autoReconn)
                    {
                        newSleepCommand.AutoReconnect = TriState.True;
                    }
                    else
                    {
                        newSleepCommand.AutoReconnect = TriState.False;
                    }
                    try
                    {
                        commander.Execute(newSleepCommand);
                    }
                    catch
                    { }
                }
            }
        }

        bool isClockWrong;
        public bool IsClockWrong
        {
            get
            {
                return isClockWrong;
            }
            set
            {
                Set(ref isClockWrong, value);
            }
        }

        bool isSetTimeEnabled;
        public bool IsSetTimeEnabled
        {
            get
            {
                return isSetTimeEnabled;
            }
            set
            {
                Set(ref isSetTimeEnabled, value);
            }
        }

        public Common.Models.ReaderInformation Information { get; private set; }

        public bool connectMode;
        public bool ConnectMode
        {
            get { return connectMode; }
            set { Set(ref connectMode, value); }
        }

        public bool updateFirmware;
        public bool UpdateFirmware
        {
            get { return updateFirmware; }
            set { Set(ref updateFirmware, value); }
        }

        public MenuItem selectedMenuItem;

        public bool chargeData;
        public bool ChargeData
        {
            get { return chargeData; }
            set
            {
                Set(ref chargeData, value);
                if (IsConnected && !UpdateFirmware && commander.CanExecuteCommand())
                {
                    var newFactoryCommand = new NewFactoryCommand() { ResetParameters = false, TakeNoAction = true, ReadParameters = true, EpoploqMode = null };
                    // True maps to CHARGEDATA and false to CHARGEONLY, so this setter never sends
                    // an unset mode.
                    if (chargeData == true)
                    {
                        newFactoryCommand.EpoploqMode = EpoploqModes.CHARGEDATA;
                    }
                    else
                    {
                        newFactoryCommand.EpoploqMode = EpoploqModes.CHARGEONLY;
                    }
                    try
                    {
                        commander.Execute(newFactoryCommand);
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Debug.WriteLine(ex.Message);
                    }
                }
            }
        }

        public BluetoothMode BluetoothModeType => BluetoothMode.RFCOMM;

        bool isBluetoothModeChangeEnabled = true;
        public bool IsBluetoothModeChangeEnabled
        {
            get
            {
                return isBluetoothModeChangeEnabled;
            }
            set
            {
                Set(ref isBluetoothModeChangeEnabled, value);
            }
        }

        BluetoothMode bluetoothModeValue;
        public BluetoothMode BluetoothModeValue
        {
            get
            {
                return bluetoothModeValue;
            }
            set
            {
                // Set returns false for an unchanged value, so assigning the same mode again sends
                // nothing and leaves the toggle enabled.
                if (Set(ref bluetoothModeValue, value))
                {
                    // Switch off enabled setting during call
                    IsBluetoothModeChangeEnabled = false;

                    // The command runs off the calling thread, and IsConnected is checked inside
                    // the task. Because the catch is inside, the toggle is enabled again whether
                    // the command was skipped, succeeded or threw.
                    Task.Run(() =>
                    {
                        if (IsConnected && commander.CanExecuteCommand())
                        {
                            var bluetoothCommand = new BluetoothCommand();
                            bluetoothCommand.BluetoothMode = bluetoothModeValue;
                            try
                            {
                                commander.Execute(bluetoothCommand);
                            }
                            catch (Exception ex)
                            {
                                System.Diagnostics.Debug.WriteLine(ex.Message);
                            }
                        }

                        // Enable after call completed
                        IsBluetoothModeChangeEnabled = true;
                    });
                }
            }
        }

        readonly INavigationService navigator;
        readonly IDialogService dialogService;
        readonly Common.Services.ReaderChangeNotification readerChangeNotification;
        readonly IAsciiCommander commander;
        readonly Common.Services.ReaderInformationProvider infoProvider;

        /// <summary>
        /// ReaderConnected sets this for a flagged reader; it is cleared by Shown after the warning
        /// is displayed, or by a disconnect.
        /// </summary>
        public bool showmessage;
        string minFirmware;
        readonly Common.ViewModels.IDispatcher dispatcher;
    }
}
