// Stand-in for the handheld reader that 002 configures (a device, not rebuilt). It listens on
// TCP at the port of the READER_ADDRESS setting (default 5151), keeps the reader's state in
// memory and answers each command line from that state: "CS: <line>", the reply lines, then
// "OK:" or "ER: <code>". A line typed on its console is sent to the app as a scanned barcode.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

class ReaderStandIn
{
    // The READER_SERIAL and READER_FIRMWARE settings make it act as another model or firmware.
    static readonly string SerialNumber = Environment.GetEnvironmentVariable("READER_SERIAL") ?? "1128000471";
    static readonly string Firmware = Environment.GetEnvironmentVariable("READER_FIRMWARE") ?? "4.3.0";
    readonly object gate = new object();
    readonly List<StreamWriter> clients = new List<StreamWriter>();
    // A fresh reader holds zero in each barcode setting but these two, whose range starts at 2.
    readonly Dictionary<int, int> permanent = new Dictionary<int, int> { [0xDF] = 10, [80] = 10 };
    readonly Dictionary<int, int> temporary = new Dictionary<int, int>();
    TimeSpan clockOffset = TimeSpan.Zero;
    string bluetoothMode = "rfc", autoReconnect = "on", connectionMode = "rfc", macAddress = "00:11:22:33:44:55", epoploqMode = "cd";

    static void Main(string[] args)
    {
        string setting = Environment.GetEnvironmentVariable("READER_ADDRESS");
        int port = string.IsNullOrWhiteSpace(setting) ? 5151 : int.Parse(setting.Split(';')[0].Split(':').Last());
        var reader = new ReaderStandIn();
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("Reader stand-in " + SerialNumber + " listening on port " + port + "; type a barcode and Enter to scan it.");
        new Thread(() => { while (true) { var client = listener.AcceptTcpClient(); new Thread(() => reader.Serve(client)) { IsBackground = true }.Start(); } }) { IsBackground = true }.Start();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Length > 0) reader.Send(new[] { "BC: " + line });
        }
        Thread.Sleep(Timeout.Infinite);
    }

    void Serve(TcpClient client)
    {
        var stream = client.GetStream();
        var writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\r\n" };
        lock (gate) clients.Add(writer);
        try
        {
            var input = new StreamReader(stream, Encoding.UTF8);
            string line;
            while ((line = input.ReadLine()) != null)
            {
                if (line.Trim().Length == 0) continue;
                Console.WriteLine("> " + line);
                List<string> reply;
                lock (gate) reply = Answer(line.Trim());
                lock (writer) foreach (var text in reply) writer.WriteLine(text);
            }
        }
        catch (IOException) { }
        finally
        {
            lock (gate) clients.Remove(writer);
            client.Close();
        }
    }

    void Send(IEnumerable<string> lines)
    {
        StreamWriter[] all;
        lock (gate) all = clients.ToArray();
        foreach (var writer in all)
        {
            try { lock (writer) foreach (var text in lines) writer.WriteLine(text); } catch (IOException) { }
        }
    }

    /// <summary>Answers one command line: the command, then options " -name value" or " -namevalue".</summary>
    public List<string> Answer(string line)
    {
        var reply = new List<string> { "CS: " + line };
        var parts = (" " + line).Split(new[] { " -" }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).ToList();
        string command = parts[0];
        var options = parts.Skip(1).ToDictionary(x => x.Split(' ')[0], x => x.Contains(' ') ? x.Substring(x.IndexOf(' ') + 1) : "");
        bool act = !options.ContainsKey("n"), report = options.ContainsKey("p");
        DateTime now = DateTime.Now + clockOffset;
        string error = null;
        switch (command)
        {
            case ".vr":
                reply.AddRange(new[] { "US: " + SerialNumber, "RS: R" + SerialNumber, "AS: A" + SerialNumber, "BV: 1.0.2", "FV: " + Firmware,
                    "RB: 1.1.0", "RV: 3.4.1", "PV: 2.6.0", "BA: 00:11:22:33:44:55", "BT: 4.2" });
                break;
            case ".ab":
            case ".sl" when options.Count == 0:
                break;
            case ".fd":
                if (options.TryGetValue("ep", out var ep)) epoploqMode = ep;
                // A factory reset drops the barcode settings not made permanent.
                else if (act) temporary.Clear();
                if (report) reply.Add("PR: -ep " + epoploqMode);
                break;
            case ".sl":
                if (options.TryGetValue("ar", out var ar)) autoReconnect = ar;
                if (options.TryGetValue("cm", out var cm)) connectionMode = cm;
                if (options.TryGetValue("ma", out var ma) || options.ContainsKey("cm") && connectionMode == "off") macAddress = ma ?? "";
                if (report) reply.Add("PR: -ar " + autoReconnect + " -cm " + connectionMode + (macAddress.Length > 0 ? " -ma " + macAddress : ""));
                break;
            case ".bt":
                if (options.TryGetValue("bm", out var bm)) bluetoothMode = bm;
                if (report) reply.Add("PR: -bm " + bluetoothMode);
                break;
            case ".bc":
                break;
            case ".da":
                if (options.TryGetValue("d", out var date)) clockOffset += DateTime.ParseExact(date, "yyyy-MM-dd", CultureInfo.InvariantCulture) - now.Date;
                reply.Add("DA: " + (DateTime.Now + clockOffset).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                break;
            case ".tm":
                if (options.TryGetValue("t", out var time)) clockOffset += TimeSpan.ParseExact(time, "hh\\:mm\\:ss", CultureInfo.InvariantCulture) - now.TimeOfDay;
                reply.Add("TM: " + (DateTime.Now + clockOffset).ToString("HH:mm:ss", CultureInfo.InvariantCulture));
                break;
            case ".bl":
                reply.Add("BP: 87%");
                break;
            case ".xb":
                error = Configure(options, reply);
                break;
            default:
                error = "005";
                break;
        }
        reply.Add(error == null ? "OK:" : "ER: " + error);
        return reply;
    }

    /// <summary>-rAA reads, -wtAAVV writes the active value, -wpAAVV stores it permanently too (addresses of 2 or 4 hex digits).</summary>
    string Configure(Dictionary<string, string> options, List<string> reply)
    {
        foreach (var option in options.Keys)
        {
            string mode = option.StartsWith("w") && option.Length > 2 ? option.Substring(0, 2) : option.Substring(0, 1);
            string digits = option.Substring(mode.Length);
            if (mode == "r" && (digits.Length == 2 || digits.Length == 4))
            {
                int address = int.Parse(digits, NumberStyles.HexNumber);
                int value = temporary.TryGetValue(address, out var active) ? active : permanent.GetValueOrDefault(address);
                reply.Add("XB: 0x" + value.ToString("X2"));
                return null;
            }
            if ((mode == "wt" || mode == "wp") && (digits.Length == 4 || digits.Length == 6))
            {
                int address = int.Parse(digits.Substring(0, digits.Length - 2), NumberStyles.HexNumber);
                int value = int.Parse(digits.Substring(digits.Length - 2), NumberStyles.HexNumber);
                temporary[address] = value;
                if (mode == "wp") permanent[address] = value;
                Console.WriteLine(string.Format("  barcode setting 0x{0:X2} = 0x{1:X2} ({2})", address, value, mode == "wp" ? "permanent" : "temporary"));
                return null;
            }
        }
        return "002";
    }
}
