using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

// The tests share the READER_ADDRESS setting and the one App of the process, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the reader stand-in on a port of this test process and keeps what it prints.</summary>
public sealed class StandIn : IDisposable
{
    public readonly Process Process;
    public readonly ConcurrentQueue<string> Output = new ConcurrentQueue<string>();
    public readonly int Port;
    public readonly string Serial;

    /// <param name="portAfterConfigured">0 for the configured reader's port, or how far after it this one listens</param>
    public StandIn(int portAfterConfigured = 0, string serial = "1128000471", string firmware = "4.3.0")
    {
        int configured = 20000 + Environment.ProcessId % 10000;
        Port = configured + portAfterConfigured;
        Serial = serial;
        Environment.SetEnvironmentVariable("READER_ADDRESS", "localhost:" + configured);
        string dll = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/ReaderStandIn/bin"), "ReaderStandIn.dll", SearchOption.AllDirectories).First();
        var start = new ProcessStartInfo("dotnet", "\"" + dll + "\"") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
        start.Environment["READER_ADDRESS"] = "localhost:" + Port;
        start.Environment["READER_SERIAL"] = serial;
        start.Environment["READER_FIRMWARE"] = firmware;
        var ready = new ManualResetEventSlim();
        Process = Process.Start(start);
        Process.OutputDataReceived += (sender, e) => { if (e.Data != null) Output.Enqueue(e.Data); ready.Set(); };
        Process.BeginOutputReadLine();
        ready.Wait(10000);
    }

    /// <summary>Waits up to five seconds for the stand-in to print a matching line.</summary>
    public bool Received(Func<string, bool> match)
    {
        return SpinWait.SpinUntil(() => Output.Any(match), 5000);
    }

    public void Dispose()
    {
        Process.Kill();
        Process.WaitForExit();
    }
}
