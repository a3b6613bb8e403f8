/*
 * Keeps a caller-supplied ReaderInformation object in step with the RFID reader that the
 * connection manager reports. The constructor clears that object, subscribes to connection-state
 * changes and starts two 60-second timers that poll date/time and battery. On Connected, the
 * handler gives the manager's transport to the commander. It then tries up to three times to
 * abort, restore factory defaults and read version information; on success it fills in the rest of
 * the object and calls ReaderChangeNotification.ReaderConnected. On Disconnected it detaches the
 * transport and clears the object. Each query method does nothing unless the state is Connected,
 * and each swallows command exceptions.
 */
using System;

using Common.Models;

namespace Common.Services
{
    using ObleMex.Rfid.AsciiProtocol;
    using ObleMex.Rfid.AsciiProtocol.Commands;
    using ObleMex.Rfid.AsciiProtocol.Extensions;

    public class ReaderInformationProvider
    {
        private IAsciiCommander commander;
        private IReaderConnectionManager readerConnectionManager;

        /// <summary>
        /// Shared with the caller and written only from this class's handlers and timer callbacks;
        /// it is cleared at construction and on each Disconnected event.
        /// </summary>
        private ReaderInformation information;
        private IRecurringTimerService timerService;

        /// <summary>
        /// The timers start whether or not a reader is connected, because each callback checks the
        /// connection state itself before sending anything.
        /// </summary>
        public ReaderInformationProvider(IReaderConnectionManager readerConnectionManager, IAsciiCommander commander, ReaderInformation information, IRecurringTimerService timerService)
        {
            const int dateAndTimeUpdateInSeconds = 60;
            const int batteryStatusUpdateInSeconds = 60;

            this.commander = commander;

            this.information = information;
            information.ClearInformation();

            this.readerConnectionManager = readerConnectionManager;
            this.readerConnectionManager.ConnectionStateChanged += this.ReaderConnectionManager_ConnectionStateChanged;

            this.timerService = timerService;
                // UpdateDateAndTime and UpdateBatteryStatus always return true, unlike the
                // RefreshStatus lambda, which returns false; the timer service decides what that
                // value means.
                this.timerService.StartTimer(TimeSpan.FromSeconds(dateAndTimeUpdateInSeconds), UpdateDateAndTime);
                this.timerService.StartTimer(TimeSpan.FromSeconds(batteryStatusUpdateInSeconds), UpdateBatteryStatus);
        }

        /// <summary>
        /// Schedules both updates together after 53 ms rather than running them on the caller's
        /// thread.
        /// </summary>
        public void RefreshStatus()
        {
            this.timerService.StartTimer(TimeSpan.FromMilliseconds(53), () =>
            {
                UpdateDateAndTime();
                UpdateBatteryStatus();
                return false;
            });
        }

        private void ReaderConnectionManager_ConnectionStateChanged(object sender, EventArgs e)
        {
            // The as-cast gives null when the commander does not implement
            // IAsciiSerialTransportConsumer, and then both transport steps are skipped.
            var transportConsumer = this.commander as IAsciiSerialTransportConsumer;
            switch (this.readerConnectionManager.ConnectionState)
            {
                case ReaderConnectionState.Connected:
                {
                    if (transportConsumer != null)
                    {
                        transportConsumer.Transport = this.readerConnectionManager.ConnectionTransport;
                    }

                    break;
                }

                case ReaderConnectionState.Disconnected:
                {
                    // Requiring a non-null transport means ReaderDisconnecting is called only when
                    // a transport was attached. A repeated Disconnected event only clears the
                    // information again.
                    if ((transportConsumer != null) && (transportConsumer.Transport != null))
                    {
                        ReaderChangeNotification.ReaderDisconnecting();

                        transportConsumer.Transport = null;
                    }

                    this.information.ClearInformation();
                    break;
                }
            }

            // ConnectedReader must be non-null here because UpdateFromVersion reads its
            // DisplayInfoLine.
            if ((ReaderConnectionState.Connected == this.readerConnectionManager.ConnectionState)
            && (this.readerConnectionManager.ConnectedReader != null))
            {
                // Each attempt uses a fresh VersionInformationCommand. An exception or an
                // unsuccessful response moves on to the next attempt. After three failures the
                // information stays cleared and ReaderConnected is never called.
                for (int tryCount = 0; tryCount < 3; tryCount++)
                {
                    VersionInformationCommand version = new VersionInformationCommand();
                    try
                    {
                        // An exception from the abort or factory-defaults command skips the
                        // version query for this attempt.
                        commander.Execute(new AbortCommand());
                        commander.Execute(new FactoryDefaultsCommand());

                        commander.Execute(version);
                        if (version.Response.IsSuccessful)
                        {
                            // Current must be set before UpdateFromVersion reads its output-power
                            // limits. If FirmwareVersion cannot be parsed by Version, the
                            // exception is caught and the attempt is retried.
                            LibraryConfiguration.Current = LibraryConfiguration.ConfigurationForDevice(version.SerialNumber, new Version(version.FirmwareVersion));
                            this.CheckForScanner();

                            this.UpdateFromVersion(version);
                            this.UpdateDateAndTime();
                            this.UpdateBatteryStatus();
                            this.UpdateBluetoothOperatingMode();

                            // Called only after every field has been filled in, so listeners see
                            // complete information.
                            ReaderChangeNotification.ReaderConnected(version);

                            break;
                        }
                    }
                    catch
                    {
                        // if command failed probably need to retry
                    }
                }
            }
        }

        private void UpdateFromVersion(VersionInformationCommand version)
        {
            this.information.IsConnected = true;
            this.information.SerialNumber = version.SerialNumber;
            this.information.RadioSerialNumber = version.RadioSerialNumber;
            this.information.AntennaSerialNumber = version.AntennaSerialNumber;
            this.information.Bootloader = version.BootloaderVersion;
            this.information.Firmware = version.FirmwareVersion;
            this.information.RadioBootloader = version.RadioBootloaderVersion;
            this.information.RadioFirmware = version.RadioFirmwareVersion;
            this.information.AsciiProtocol = version.AsciiProtocol;
            this.information.BluetoothAddress = version.BluetoothAddress;
            this.information.BluetoothVersion = version.BluetoothVersion;
            this.information.Model = this.ModelFromSerialNumber(version.SerialNumber);
            // Model "2173" gets zero for both carrier-power limits; every other model takes them
            // from LibraryConfiguration.Current.
            if (this.information.Model == "2173")
            {
                this.information.MaximumCarrierPower = 0;
                this.information.MinimumCarrierPower = 0;
            }
            else
            {
                this.information.MaximumCarrierPower = LibraryConfiguration.Current.MaximumOutputPower;
                this.information.MinimumCarrierPower = LibraryConfiguration.Current.MinimumOutputPower;
            }
            // The match is ordinal and case-sensitive: "USB" sets it true, but "usb" does not.
            this.information.IsUsbConnected = this.readerConnectionManager.ConnectedReader.DisplayInfoLine.Contains("USB");
        }

        /// <summary>
        /// Returns the first four characters of the serial number, for example "21731234" gives
        /// "2173". A null, empty or shorter serial such as "217" gives "0000".
        /// </summary>
        private string ModelFromSerialNumber(string serialNumber)
        {
            const int lengthOfModelInSerialNumber = 4;

            if (!String.IsNullOrEmpty(serialNumber) && (serialNumber.Length >= lengthOfModelInSerialNumber))
            {
                return serialNumber.Substring(0, lengthOfModelInSerialNumber);
            }
            else
            {
                return "0000";
            }
        }

        /// <summary>
        /// Date and time are separate commands, each checked with CanExecuteCommand, so a failure
        /// of one does not stop the other. Any exception, including one from reading .Value, leaves
        /// the previous Date or Time in place.
        /// </summary>
        private bool UpdateDateAndTime()
        {
            if (this.readerConnectionManager.ConnectionState == ReaderConnectionState.Connected)
            {
                DateCommand command = new DateCommand();
                if (this.commander.CanExecuteCommand())
                {
                    try
                    {
                        this.commander.Execute(command);
                        this.information.Date = command.Date.Value;
                    }
                    catch
                    {
                        // just ignore error on date or if date cannot be executed
                    }
                }

                TimeCommand timeCommand = new TimeCommand();
                if (this.commander.CanExecuteCommand())
                {
                    try
                    {
                        this.commander.Execute(timeCommand);
                        this.information.Time = timeCommand.Time.Value;
                    }
                    catch
                    {
                        // just ignore error on time or if time cannot be executed
                    }
                }
            }

            // Returns true even when not connected.
            return true;
        }

        /// <summary>
        /// When the state is not Connected, the command cannot run or it throws, Battery keeps its
        /// previous value.
        /// </summary>
        private bool UpdateBatteryStatus()
        {
            if (this.readerConnectionManager.ConnectionState == ReaderConnectionState.Connected)
            {
                BatteryStatusCommand command = new BatteryStatusCommand();
                if (this.commander.CanExecuteCommand())
                {
                    try
                    {
                        this.commander.Execute(command);
                        this.information.Battery = command.BatteryLevel;
                    }
                    catch
                    {
                        // just ignore error on battery or if battery cannot be executed
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Assumes a scanner is present and sends a barcode command that changes nothing as a
        /// probe. Only a response with error code "004" clears HasScanner, so an exception or any
        /// other error leaves it true. The return value is always true, and the connection handler
        /// ignores it.
        /// </summary>
        private bool CheckForScanner()
        {
            if (this.readerConnectionManager.ConnectionState == ReaderConnectionState.Connected)
            {
                this.information.HasScanner = true;
                BarcodeCommand genericBarcodeCommand = new BarcodeCommand
                {
                    TakeNoAction = true,    // don't change anything
                };

                if (this.commander.CanExecuteCommand())
                {
                    try
                    {
                        this.commander.Execute(genericBarcodeCommand);
                        if (genericBarcodeCommand.Response.ErrorCode == "004")
                        {
                            this.information.HasScanner = false;
                        }
                    }
                    catch
                    {
                        // just ignore error if barcode cannot be executed
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// The mode is set to Off before the query, so a failed or skipped command, or a null
        /// BluetoothMode in the response, leaves it Off.
        /// </summary>
        private void UpdateBluetoothOperatingMode()
        {
            if (this.readerConnectionManager.ConnectionState == ReaderConnectionState.Connected)
            {
                this.information.BluetoothMode = BluetoothMode.Off;
                BluetoothCommand command = new BluetoothCommand
                {
                    ReadParameters = true,
                };

                if (this.commander.CanExecuteCommand())
                {
                    try
                    {
                        this.commander.Execute(command);
                        this.information.BluetoothMode = command.BluetoothMode ?? BluetoothMode.Off;
                    }
                    catch
                    {
                        // just ignore error if bluetooth cannot be executed
                    }
                }
            }
        }
    }
}
