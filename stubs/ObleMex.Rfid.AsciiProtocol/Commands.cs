// Stand-in for the command and parameter classes of the reader maker's SDK (namespaces
// ObleMex.Rfid.AsciiProtocol.Parameters and .Commands), written from the calls in 002 and 003.
// A parameter is written on the command line as " -<name>" or " -<name> <value>", and the
// reader reports parameters in the same form on its "PR:" line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace ObleMex.Rfid.AsciiProtocol.Parameters
{
    public interface ICommandParameter
    {
        string Name { get; }
        void Reset();
        void AppendToCommandLine(StringBuilder builder);
        bool Parse(string text);
    }

    public interface IParameterAndValue<T> : ICommandParameter
    {
        T Value { get; set; }
    }

    public class ParameterCollection : List<ICommandParameter>
    {
        public void Reset() { ForEach(x => x.Reset()); }
        public void AppendToCommandLine(StringBuilder builder) { ForEach(x => x.AppendToCommandLine(builder)); }
    }

    /// <summary>A switch: " -name" is written while the value is true.</summary>
    public class ParameterBool : IParameterAndValue<bool>
    {
        public ParameterBool(string name) { Name = name; }
        public string Name { get; private set; }
        public bool Value { get; set; }
        public void Reset() { Value = false; }
        public void AppendToCommandLine(StringBuilder builder) { if (Value) builder.Append(" -").Append(Name); }
        public bool Parse(string text) { Value = true; return text.Length == 0; }
    }

    /// <summary>An enumeration written by the code of its EnumExtension attribute; null writes nothing.</summary>
    public class ParameterEnum<T> : IParameterAndValue<T?> where T : struct, Enum
    {
        public ParameterEnum(string name) { Name = name; }
        public string Name { get; private set; }
        public T? Value { get; set; }
        public void Reset() { Value = null; }

        public void AppendToCommandLine(StringBuilder builder)
        {
            if (Value.HasValue) builder.Append(" -").Append(Name).Append(' ').Append(EnumExtensionAttribute.CodeOf(Value.Value));
        }

        public bool Parse(string text)
        {
            foreach (T value in Enum.GetValues(typeof(T)))
            {
                if (EnumExtensionAttribute.CodeOf(value) == text)
                {
                    Value = value;
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>A text of minimumLength to maximumLength characters; an empty text writes nothing.</summary>
    public class ParameterText : IParameterAndValue<string>
    {
        private readonly int minimumLength, maximumLength;

        public ParameterText(string name, int minimumLength, int maximumLength)
        {
            Name = name;
            this.minimumLength = minimumLength;
            this.maximumLength = maximumLength;
        }

        public string Name { get; private set; }
        public string Value { get; set; }
        public void Reset() { Value = string.Empty; }

        public void AppendToCommandLine(StringBuilder builder)
        {
            if (string.IsNullOrEmpty(Value)) return;
            if (Value.Length < minimumLength || Value.Length > maximumLength)
            {
                throw new ArgumentException(string.Format("-{0} takes {1} to {2} characters", Name, minimumLength, maximumLength));
            }
            builder.Append(" -").Append(Name).Append(' ').Append(Value);
        }

        public bool Parse(string text) { Value = text; return text.Length >= minimumLength && text.Length <= maximumLength; }
    }
}

namespace ObleMex.Rfid.AsciiProtocol.Commands
{
    using ObleMex.Rfid.AsciiProtocol.Parameters;

    public class AbortCommand : AsciiCommandBase
    {
        public AbortCommand() : base(".ab") { }
    }

    public class FactoryDefaultsCommand : AsciiCommandBase
    {
        public FactoryDefaultsCommand() : base(".fd") { }
    }

    public class VersionInformationCommand : AsciiCommandBase
    {
        public VersionInformationCommand() : base(".vr")
        {
            Response.ReceivedLine += (sender, e) =>
            {
                string value = e.Line.Value;
                switch (e.Line.Header)
                {
                    case "US": SerialNumber = value; break;
                    case "RS": RadioSerialNumber = value; break;
                    case "AS": AntennaSerialNumber = value; break;
                    case "BV": BootloaderVersion = value; break;
                    case "FV": FirmwareVersion = value; break;
                    case "RB": RadioBootloaderVersion = value; break;
                    case "RV": RadioFirmwareVersion = value; break;
                    case "PV": AsciiProtocol = value; break;
                    case "BA": BluetoothAddress = value; break;
                    case "BT": BluetoothVersion = value; break;
                }
            };
        }

        public string SerialNumber { get; private set; }
        public string RadioSerialNumber { get; private set; }
        public string AntennaSerialNumber { get; private set; }
        public string BootloaderVersion { get; private set; }
        public string FirmwareVersion { get; private set; }
        public string RadioBootloaderVersion { get; private set; }
        public string RadioFirmwareVersion { get; private set; }
        public string AsciiProtocol { get; private set; }
        public string BluetoothAddress { get; private set; }
        public string BluetoothVersion { get; private set; }
    }

    /// <summary>Reads a clock value ("<header>: <value>" in the given format), or sets it when Value is given.</summary>
    public abstract class ClockCommandBase : AsciiCommandBase
    {
        private readonly string option, format;

        protected ClockCommandBase(string command, string header, string option, string format) : base(command)
        {
            this.option = option;
            this.format = format;
            Response.ReceivedLine += (sender, e) =>
            {
                if (e.Line.HasHeader(header)) Value = DateTime.ParseExact(e.Line.Value, format, Constants.CommandFormatProvider);
            };
        }

        protected DateTime? Value { get; set; }

        public override string CommandLine()
        {
            LastCommandLine = base.CommandLine() + (Value.HasValue ? " -" + option + " " + Value.Value.ToString(format, Constants.CommandFormatProvider) : string.Empty);
            return LastCommandLine;
        }
    }

    /// <summary>The reader's date, "DA: yyyy-MM-dd".</summary>
    public class DateCommand : ClockCommandBase
    {
        public DateCommand() : base(".da", "DA", "d", "yyyy-MM-dd") { }
        public DateTime? Date { get { return Value; } set { Value = value; } }
    }

    /// <summary>The reader's time, "TM: HH:mm:ss".</summary>
    public class TimeCommand : ClockCommandBase
    {
        public TimeCommand() : base(".tm", "TM", "t", "HH:mm:ss") { }
        public DateTime? Time { get { return Value; } set { Value = value; } }
    }

    /// <summary>Reads the battery level in percent ("BP: 87%").</summary>
    public class BatteryStatusCommand : AsciiCommandBase
    {
        public BatteryStatusCommand() : base(".bl")
        {
            Response.ReceivedLine += (sender, e) =>
            {
                if (e.Line.HasHeader("BP")) BatteryLevel = int.Parse(e.Line.Value.TrimEnd('%'), Constants.CommandFormatProvider);
            };
        }

        public int BatteryLevel { get; private set; }
    }

    /// <summary>Starts a scan; each scanned barcode comes as a "BC: data" line, also outside a reply.</summary>
    public class BarcodeCommand : ActionCommandBase
    {
        public BarcodeCommand() : base(".bc")
        {
            Response.UnsolicitedHeader = "BC";
            Response.ReceivedLine += (sender, e) =>
            {
                if (e.Line.HasHeader("BC")) BarcodeReceived?.Invoke(this, new BarcodeEventArgs(e.Line.Value));
            };
        }

        public event EventHandler<BarcodeEventArgs> BarcodeReceived;
    }

    public class BluetoothCommand : ActionCommandBase
    {
        private readonly IParameterAndValue<BluetoothMode?> bluetoothMode = new ParameterEnum<BluetoothMode>("bm");

        public BluetoothCommand() : base(".bt")
        {
            Parameters.Add(bluetoothMode);
        }

        public BluetoothMode? BluetoothMode { get { return bluetoothMode.Value; } set { bluetoothMode.Value = value; } }
    }
}
