// Stand-in for the reader maker's SDK (namespace ObleMex.Rfid.AsciiProtocol), which no registry
// serves. Written from the calls in 002 and 003 alone: a commander that writes a command line to a
// transport and hands each reply line to the responder of the running command, or else to the
// asynchronous responders. A reply starts with "CS: <command line>" and ends with "OK:" or
// "ER: <code>"; every other line is "<header>: <value>".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using ObleMex.Rfid.AsciiProtocol.Parameters;

namespace ObleMex.Rfid.AsciiProtocol
{
    public static class Constants
    {
        public static readonly IFormatProvider CommandFormatProvider = CultureInfo.InvariantCulture;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class EnumExtensionAttribute : Attribute
    {
        public EnumExtensionAttribute(string code, string description) { Code = code; Description = description; }
        public string Code { get; private set; }
        public string Description { get; private set; }

        public static string CodeOf(object value)
        {
            var field = value.GetType().GetTypeInfo().GetDeclaredField(value.ToString());
            var attribute = field == null ? null : field.GetCustomAttribute<EnumExtensionAttribute>();
            return attribute == null ? value.ToString() : attribute.Code;
        }
    }

    public enum TriState
    {
        [EnumExtension("on", "On")] True,
        [EnumExtension("off", "Off")] False,
    }

    public enum BluetoothMode
    {
        [EnumExtension("off", "Off")] Off,
        [EnumExtension("rfc", "RFCOMM")] RFCOMM,
    }

    public interface IAsciiResponseLine
    {
        string Header { get; }
        string Value { get; }
        string FullLine { get; }
    }

    public class AsciiResponseLine : IAsciiResponseLine
    {
        public AsciiResponseLine(string line)
        {
            FullLine = line;
            int colon = line.IndexOf(':');
            Header = colon > 0 ? line.Substring(0, colon) : string.Empty;
            Value = colon > 0 ? line.Substring(colon + 1).Trim() : line;
        }

        public string Header { get; private set; }
        public string Value { get; private set; }
        public string FullLine { get; private set; }
    }

    public static class AsciiResponseLineExtensions
    {
        public static bool IsCommandStarted(this IAsciiResponseLine line) { return line.HasHeader("CS"); }
        public static bool HasHeader(this IAsciiResponseLine line, string header) { return line.Header == header; }
    }

    public class AsciiLineEventArgs : EventArgs
    {
        public AsciiLineEventArgs(IAsciiResponseLine line) { Line = line; }
        public IAsciiResponseLine Line { get; private set; }
    }

    public class BarcodeEventArgs : EventArgs
    {
        public BarcodeEventArgs(string barcode) { Barcode = barcode; }
        public string Barcode { get; private set; }
    }

    public interface IAsciiCommandResponder
    {
        bool ProcessReceivedLine(IAsciiResponseLine line, bool moreLinesAvailable);
    }

    /// <summary>Collects the reply to one command; with an UnsolicitedHeader it also takes lines that come outside a reply.</summary>
    public class AsciiResponder : IAsciiCommandResponder
    {
        private readonly HashSet<string> headers = new HashSet<string>();
        private readonly ManualResetEventSlim completed = new ManualResetEventSlim(true);
        private bool started;

        public event EventHandler<AsciiLineEventArgs> ReceivedLine;
        public string MatchCommandLine { get; set; }
        public string UnsolicitedHeader { get; set; }
        public bool IsSuccessful { get; private set; }
        public string ErrorCode { get; private set; }
        public List<string> Messages { get; } = new List<string>();
        internal Exception Error { get; private set; }
        internal ManualResetEventSlim Completed { get { return completed; } }

        public void AddHeaders(string headerList)
        {
            foreach (var header in headerList.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                headers.Add(header.TrimEnd(':'));
            }
        }

        internal void Reset()
        {
            started = false;
            IsSuccessful = false;
            ErrorCode = null;
            Error = null;
            Messages.Clear();
            completed.Reset();
        }

        public virtual bool ProcessReceivedLine(IAsciiResponseLine line, bool moreLinesAvailable)
        {
            if (!started)
            {
                if (UnsolicitedHeader != null && line.HasHeader(UnsolicitedHeader))
                {
                    Raise(line);
                    return true;
                }
                if (completed.IsSet || !line.IsCommandStarted() || MatchCommandLine == null || !line.Value.StartsWith(MatchCommandLine, StringComparison.Ordinal))
                {
                    return false;
                }
                started = true;
                Raise(line);
                return true;
            }
            bool ends = line.HasHeader("OK") || line.HasHeader("ER");
            if (!ends && headers.Count > 0 && !headers.Contains(line.Header))
            {
                return false;
            }
            if (line.HasHeader("ME")) Messages.Add(line.Value);
            if (line.HasHeader("ER")) ErrorCode = line.Value;
            IsSuccessful = line.HasHeader("OK");
            Raise(line);
            if (ends)
            {
                started = false;
                completed.Set();
            }
            return true;
        }

        private void Raise(IAsciiResponseLine line)
        {
            try
            {
                ReceivedLine?.Invoke(this, new AsciiLineEventArgs(line));
            }
            catch (Exception exception)
            {
                // Kept for Execute, which throws it on the caller's thread once the reply ends.
                Error = Error ?? exception;
            }
        }
    }

    /// <summary>Takes the switch lines ("SW: ...") that the reader sends when its trigger is pressed or released.</summary>
    public class SwitchAsynchronousResponder : AsciiResponder
    {
        public SwitchAsynchronousResponder() { UnsolicitedHeader = "SW"; }
    }

    public class AsciiCommandBase
    {
        private readonly string command;

        public AsciiCommandBase(string command)
        {
            this.command = command;
            Parameters = new ParameterCollection();
            Response = new AsciiResponder();
        }

        public ParameterCollection Parameters { get; private set; }
        public AsciiResponder Response { get; private set; }
        public IAsciiCommandResponder Responder { get { return Response; } }
        public string LastCommandLine { get; protected set; }

        protected void BuildCommandLine(StringBuilder builder) { builder.Append(command); }

        public virtual string CommandLine()
        {
            var builder = new StringBuilder();
            BuildCommandLine(builder);
            Response.MatchCommandLine = builder.ToString();
            Parameters.AppendToCommandLine(builder);
            LastCommandLine = builder.ToString();
            return LastCommandLine;
        }
    }

    /// <summary>A command with the -x (reset parameters), -n (take no action) and -p (read parameters) switches; the reader reports its parameters on a "PR:" line.</summary>
    public class ActionCommandBase : AsciiCommandBase
    {
        private readonly ParameterBool resetParameters = new ParameterBool("x");
        private readonly ParameterBool takeNoAction = new ParameterBool("n");
        private readonly ParameterBool readParameters = new ParameterBool("p");

        public ActionCommandBase(string command) : base(command)
        {
            Parameters.Add(resetParameters);
            Parameters.Add(takeNoAction);
            Parameters.Add(readParameters);
            Response.ReceivedLine += (sender, e) =>
            {
                if (e.Line.HasHeader("PR"))
                {
                    IEnumerable<string> parameters;
                    var errors = ValidateAndParseParameters(e.Line.Value, out parameters);
                    if (errors.Count > 0)
                    {
                        throw new FormatException(string.Join("; ", errors));
                    }
                }
            };
        }

        public bool ResetParameters { get { return resetParameters.Value; } set { resetParameters.Value = value; } }
        public bool TakeNoAction { get { return takeNoAction.Value; } set { takeNoAction.Value = value; } }
        public bool ReadParameters { get { return readParameters.Value; } set { readParameters.Value = value; } }

        protected virtual ICollection<string> ValidateAndParseParameters(string parameterLine, out IEnumerable<string> parameters)
        {
            var errors = new List<string>();
            var list = (" " + parameterLine).Split(new[] { " -" }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).Where(x => x.Length > 0).ToList();
            foreach (var item in list)
            {
                int space = item.IndexOf(' ');
                string name = space < 0 ? item : item.Substring(0, space);
                var parameter = Parameters.FirstOrDefault(x => x.Name == name);
                if (parameter == null || !parameter.Parse(space < 0 ? string.Empty : item.Substring(space + 1).Trim()))
                {
                    errors.Add("Unexpected parameter: -" + item);
                }
            }
            parameters = list;
            return errors;
        }
    }

    public interface IAsciiSerialTransport
    {
        event EventHandler<string> LineReceived;
        bool IsConnected { get; }
        void WriteLine(string line);
    }

    public interface IAsciiSerialTransportConsumer
    {
        IAsciiSerialTransport Transport { get; set; }
    }

    public interface IAsciiCommander
    {
        bool CanExecuteCommand();
        void Execute(AsciiCommandBase command);
    }

    public class AsciiCommander : IAsciiCommander, IAsciiSerialTransportConsumer
    {
        private static readonly TimeSpan ReplyTimeout = TimeSpan.FromSeconds(5);
        private readonly List<IAsciiCommandResponder> responders = new List<IAsciiCommandResponder>();
        private readonly object executeLock = new object();
        private IAsciiSerialTransport transport;
        private volatile AsciiResponder current;

        public IAsciiSerialTransport Transport
        {
            get { return transport; }
            set
            {
                if (transport != null) transport.LineReceived -= OnLineReceived;
                transport = value;
                if (transport != null) transport.LineReceived += OnLineReceived;
            }
        }

        public void AddResponder(IAsciiCommandResponder responder) { lock (responders) responders.Add(responder); }

        /// <summary>Adds the responder that hands reply lines to the command being executed.</summary>
        public void AddSynchronousResponder() { AddResponder(new SynchronousResponder(this)); }

        public bool CanExecuteCommand()
        {
            return transport != null && transport.IsConnected && current == null;
        }

        public void Execute(AsciiCommandBase command)
        {
            lock (executeLock)
            {
                if (transport == null || !transport.IsConnected)
                {
                    throw new InvalidOperationException("No reader is connected");
                }
                string line = command.CommandLine();
                command.Response.Reset();
                current = command.Response;
                try
                {
                    transport.WriteLine(line);
                    if (!command.Response.Completed.Wait(ReplyTimeout))
                    {
                        throw new TimeoutException("No reply to " + line);
                    }
                }
                finally
                {
                    current = null;
                }
                if (command.Response.Error != null)
                {
                    throw command.Response.Error;
                }
            }
        }

        private void OnLineReceived(object sender, string text)
        {
            var line = new AsciiResponseLine(text);
            IAsciiCommandResponder[] all;
            lock (responders) all = responders.ToArray();
            foreach (var responder in all)
            {
                if (responder.ProcessReceivedLine(line, false)) break;
            }
        }

        private class SynchronousResponder : IAsciiCommandResponder
        {
            private readonly AsciiCommander owner;
            public SynchronousResponder(AsciiCommander owner) { this.owner = owner; }

            public bool ProcessReceivedLine(IAsciiResponseLine line, bool moreLinesAvailable)
            {
                var responder = owner.current;
                return responder != null && responder.ProcessReceivedLine(line, moreLinesAvailable);
            }
        }
    }

    public class LibraryConfiguration
    {
        public static LibraryConfiguration Current { get; set; } = new LibraryConfiguration();

        public int MaximumOutputPower { get; private set; } = 29;
        public int MinimumOutputPower { get; private set; } = 10;

        /// <summary>The readers served here all take the same output power range.</summary>
        public static LibraryConfiguration ConfigurationForDevice(string serialNumber, Version firmwareVersion)
        {
            return new LibraryConfiguration();
        }
    }
}

namespace ObleMex.Rfid.AsciiProtocol.Portability
{
    [AttributeUsage(AttributeTargets.All)]
    public class DescriptionAttribute : Attribute
    {
        public DescriptionAttribute(string description) { Description = description; }
        public string Description { get; private set; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class CategoryAttribute : Attribute
    {
        public CategoryAttribute(string category) { Category = category; }
        public string Category { get; private set; }
    }
}
