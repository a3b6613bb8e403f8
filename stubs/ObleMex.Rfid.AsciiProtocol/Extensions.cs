// Stand-in for the reader connection part of the reader maker's SDK (namespace
// ObleMex.Rfid.AsciiProtocol.Extensions). The real readers connect over Bluetooth or USB; this
// one reaches a reader over TCP at the address in the READER_ADDRESS setting ("host:port", or
// several separated by ';'), by default localhost:5151, and lists each address that answers.
// Adding a reader, the stand-in for pairing one nearby, looks for one on this machine on the 10
// ports after the configured ones.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace ObleMex.Rfid.AsciiProtocol.Extensions
{
    public enum ReaderConnectionState
    {
        Disconnected,
        Connecting,
        Connected,
    }

    public interface INamedReader
    {
        string DisplayName { get; }
        string DisplayInfoLine { get; }
    }

    public interface IReaderConnectionManager
    {
        event EventHandler ConnectionStateChanged;
        ReaderConnectionState ConnectionState { get; }
        IAsciiSerialTransport ConnectionTransport { get; }
        INamedReader ConnectedReader { get; }
        void AddNewReader();
        Task ConnectAsync(INamedReader reader);
        void Disconnect();
        Task<IEnumerable<INamedReader>> ListAvailableReadersAsync();
    }

    public class TcpNamedReader : INamedReader
    {
        public TcpNamedReader(string host, int port) { Host = host; Port = port; }
        public string Host { get; private set; }
        public int Port { get; private set; }
        public string DisplayName { get { return Host + ":" + Port; } }
        public string DisplayInfoLine { get { return "TCP " + DisplayName; } }
    }

    /// <summary>Sends command lines over a TCP connection and raises LineReceived for each reply line.</summary>
    public class TcpAsciiTransport : IAsciiSerialTransport, IDisposable
    {
        private readonly TcpClient client;
        private readonly StreamWriter writer;

        public TcpAsciiTransport(TcpClient client)
        {
            this.client = client;
            var stream = client.GetStream();
            writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\r\n" };
            var reader = new StreamReader(stream, Encoding.UTF8);
            new Thread(() =>
            {
                try
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        LineReceived?.Invoke(this, line);
                    }
                }
                catch (IOException) { }
                catch (ObjectDisposedException) { }
                IsConnected = false;
                Closed?.Invoke(this, EventArgs.Empty);
            }) { IsBackground = true, Name = "reader transport" }.Start();
            IsConnected = true;
        }

        public event EventHandler<string> LineReceived;
        public event EventHandler Closed;
        public bool IsConnected { get; private set; }

        public void WriteLine(string line)
        {
            lock (writer) writer.WriteLine(line);
        }

        public void Dispose()
        {
            IsConnected = false;
            client.Close();
        }
    }

    public class TcpReaderConnectionManager : IReaderConnectionManager
    {
        private TcpAsciiTransport transport;
        private readonly List<TcpNamedReader> addedReaders = new List<TcpNamedReader>();

        public event EventHandler ConnectionStateChanged;
        public ReaderConnectionState ConnectionState { get; private set; }
        public IAsciiSerialTransport ConnectionTransport { get { return transport; } }
        public INamedReader ConnectedReader { get; private set; }

        public static IEnumerable<TcpNamedReader> ConfiguredReaders()
        {
            string setting = Environment.GetEnvironmentVariable("READER_ADDRESS");
            foreach (var address in (string.IsNullOrWhiteSpace(setting) ? "localhost:5151" : setting).Split(';'))
            {
                int colon = address.LastIndexOf(':');
                yield return new TcpNamedReader(address.Substring(0, colon).Trim(), int.Parse(address.Substring(colon + 1)));
            }
        }

        /// <summary>Remembers the first reader found listening on this machine on one of the 10 ports after the configured ones that is not listed yet.</summary>
        public void AddNewReader()
        {
            foreach (int port in Enumerable.Range(ConfiguredReaders().Max(x => x.Port) + 1, 10))
            {
                if (addedReaders.Any(x => x.Port == port)) continue;
                using (var probe = new TcpClient())
                {
                    try
                    {
                        probe.Connect("localhost", port);
                        addedReaders.Add(new TcpNamedReader("localhost", port));
                        return;
                    }
                    catch (SocketException) { }
                }
            }
        }

        public async Task<IEnumerable<INamedReader>> ListAvailableReadersAsync()
        {
            var available = new List<INamedReader>();
            foreach (var reader in ConfiguredReaders().Concat(addedReaders.ToList()))
            {
                if (ConnectedReader != null && ConnectedReader.DisplayName == reader.DisplayName)
                {
                    available.Add(ConnectedReader);
                    continue;
                }
                using (var probe = new TcpClient())
                {
                    try
                    {
                        await probe.ConnectAsync(reader.Host, reader.Port);
                        available.Add(reader);
                    }
                    catch (SocketException) { }
                }
            }
            return available;
        }

        public async Task ConnectAsync(INamedReader reader)
        {
            var target = (TcpNamedReader)reader;
            Disconnect();
            SetState(ReaderConnectionState.Connecting, null);
            var client = new TcpClient();
            try
            {
                await client.ConnectAsync(target.Host, target.Port);
            }
            catch
            {
                client.Close();
                SetState(ReaderConnectionState.Disconnected, null);
                throw;
            }
            transport = new TcpAsciiTransport(client);
            transport.Closed += (sender, e) => { if (sender == transport) Disconnect(); };
            SetState(ReaderConnectionState.Connected, reader);
        }

        public void Disconnect()
        {
            var old = transport;
            if (old == null) return;
            transport = null;
            old.Dispose();
            SetState(ReaderConnectionState.Disconnected, null);
        }

        private void SetState(ReaderConnectionState state, INamedReader reader)
        {
            ConnectionState = state;
            ConnectedReader = reader;
            ConnectionStateChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
