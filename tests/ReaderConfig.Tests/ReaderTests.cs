using System;
using System.Linq;
using System.Threading;
using Common.Models;
using Common.Services;
using ObleMex.BarcodeConfiguration;
using ObleMex.Rfid.AsciiProtocol;
using ObleMex.Rfid.AsciiProtocol.Extensions;
using Xunit;

public sealed class ReaderTests : IDisposable
{
    private readonly StandIn standIn = new StandIn();
    private readonly TcpReaderConnectionManager manager = new TcpReaderConnectionManager();
    private readonly AsciiCommander commander = new AsciiCommander();

    private class ImmediateTimer : IRecurringTimerService
    {
        /// <summary>
        /// The callback is never called, so no recurring work runs during a test.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback) { }
    }

    /// <summary>Fails its first abort as a link that drops for a moment does.</summary>
    private class FirstAbortFails : AsciiCommander, IAsciiCommander
    {
        /// <summary>
        /// Set on the first abort, so every later abort goes through.
        /// </summary>
        private bool failed;

        /// <summary>
        /// An explicit interface method: only calls made through IAsciiCommander reach it, while
        /// calls on the class type go straight to AsciiCommander.
        /// </summary>
        void IAsciiCommander.Execute(AsciiCommandBase command)
        {
            if (command is ObleMex.Rfid.AsciiProtocol.Commands.AbortCommand && !failed)
            {
                failed = true;
                throw new System.IO.IOException("link lost");
            }
            // Every other command, and each abort after the first, is passed to the inherited
            // Execute.
            Execute(command);
        }
    }

    public ReaderTests()
    {
        // Lets Execute return only once the reader's reply has been handled, so properties read
        // right after a command see it.
        commander.AddSynchronousResponder();
    }

    public void Dispose()
    {
        manager.Disconnect();
        standIn.Dispose();
    }

    private ReaderInformation Connect(AsciiCommander through = null)
    {
        var information = new ReaderInformation();
        // The provider is not stored; the test relies on it acting on the connection made below.
        new ReaderInformationProvider(manager, through ?? commander, information, new ImmediateTimer());
        var reader = manager.ListAvailableReadersAsync().Result.Single();
        manager.ConnectAsync(reader).Wait();
        return information;
    }

    [Fact]
    public void ConnectingFillsTheReaderInformation()
    {
        var information = Connect();
        Assert.True(information.IsConnected);
        Assert.Equal("1128000471", information.SerialNumber);
        Assert.Equal("1128", information.Model);
        Assert.Equal("4.3.0", information.Firmware);
        Assert.Equal(87, information.Battery);
        // Only the date part is compared, so the reader's clock time does not matter.
        Assert.Equal(DateTime.Now.Date, information.Date.Date);
        Assert.Equal(BluetoothMode.RFCOMM, information.BluetoothMode);
    }

    [Fact]
    public void ConnectingTriesAgainWhenACommandFails()
    {
        var failing = new FirstAbortFails();
        failing.AddSynchronousResponder();
        // The first abort throws IOException; connecting is still expected to finish with the
        // reader's details filled in.
        var information = Connect(failing);
        Assert.True(information.IsConnected);
        Assert.Equal("1128000471", information.SerialNumber);
    }

    [Fact]
    public void SymbologySettingWrittenTemporarilyIsLostOnResetUntilMadePermanent()
    {
        Connect();
        var symbology = new Code128Symbology(commander);
        bool initial = symbology.Code128.IsEnabled;
        if (initial) symbology.Code128.Disable(); else symbology.Code128.Enable();
        Assert.True(symbology.Code128.SaveRequired);

        commander.Execute(new ObleMex.Rfid.AsciiProtocol.Commands.FactoryDefaultsCommand());
        // ClearCache makes IsEnabled ask the reader again instead of returning the value read
        // before the reset.
        symbology.Code128.ClearCache();
        Assert.Equal(initial, symbology.Code128.IsEnabled);

        if (initial) symbology.Code128.Disable(); else symbology.Code128.Enable();
        // After MakePermanent, the flipped value is expected to survive the next reset.
        symbology.Code128.MakePermanent();
        Assert.False(symbology.Code128.SaveRequired);
        commander.Execute(new ObleMex.Rfid.AsciiProtocol.Commands.FactoryDefaultsCommand());
        symbology.Code128.ClearCache();
        Assert.Equal(!initial, symbology.Code128.IsEnabled);
    }

    [Fact]
    public void ScannedBarcodeReachesTheBarcodeMonitor()
    {
        var monitor = new ReaderConfig.Core.Services.BarcodeMonitor();
        // The monitor is added as a responder before connecting, so it sees the scan written
        // below.
        commander.AddResponder(monitor);
        Connect();
        string received = null;
        var done = new ManualResetEventSlim();
        monitor.BarcodeScanned += (sender, e) => { received = e.Barcode; done.Set(); };
        standIn.Process.StandardInput.WriteLine("4006381333931");
        Assert.True(done.Wait(5000));
        Assert.Equal("4006381333931", received);
    }
}
