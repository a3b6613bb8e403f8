/*
 * Drives the app end to end through its pages in a text host, where Print renders the current page
 * as lines and Choose takes a line number plus typed text, or "b" to go back. One host is shared
 * by every test in the process, while each test instance gets its own StandIn reader process,
 * whose port and serial it uses. Find polls the rendered page, Tap finds a line and chooses it,
 * and Dispose disconnects the app's reader and pops back to the root page, so the next test starts
 * on the main page disconnected. Reader state is checked from a second TCP client, often after a
 * factory reset so only permanent settings remain.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using GalaSoft.MvvmLight.Ioc;
using ObleMex.BarcodeConfiguration;
using ObleMex.Rfid.AsciiProtocol;
using ObleMex.Rfid.AsciiProtocol.Commands;
using ObleMex.Rfid.AsciiProtocol.Extensions;
using Xamarin.Forms;
using Xunit;

/// <summary>Runs each job the way a user does: through App's pages, in the platform stand-in.</summary>
public sealed class AppTests : IDisposable
{
    /// <summary>
    /// Lazy, so the host and App are built once, on first use, and outlive each test instance; the
    /// assembly attribute in StandIn.cs keeps tests from running in parallel.
    /// </summary>
    private static readonly Lazy<Host> host = new Lazy<Host>(() => new Host());
    /// <summary>
    /// Not readonly: two tests replace it with a reader that has another serial or firmware.
    /// </summary>
    private StandIn standIn = new StandIn();

    public void Dispose()
    {
        // App state is touched only through host.Value.Invoke.
        host.Value.Invoke(() =>
        {
            SimpleIoc.Default.GetInstance<IReaderConnectionManager>().Disconnect();
            ((NavigationPage)host.Value.App.MainPage).PopToRootAsync();
        });
        // The reader process is killed only after the app has disconnected from it.
        standIn.Dispose();
    }

    /// <summary>Waits for a line of the current page that contains the text, and gives its number.</summary>
    private static int Find(string text)
    {
        // 100 tries, 100 ms apart, give about ten seconds.
        for (int tries = 0; tries < 100; tries++)
        {
            int number = 0;
            // The page is printed again on each try, so text changed by reader replies appears;
            // FindIndex gives -1 when the text is missing, so number is 0 then and otherwise the
            // 1-based line number that Choose expects.
            host.Value.Invoke(() => { host.Value.Print(); number = host.Value.Lines.FindIndex(line => line.Contains(text)) + 1; });
            if (number > 0) return number;
            Thread.Sleep(100);
        }
        // The message carries the last rendered page.
        throw new Exception("not shown: " + text + "\n" + string.Join("\n", host.Value.Lines));
    }

    private static void Tap(string text, string typed = "")
    {
        int number = Find(text);
        host.Value.Invoke(() => host.Value.Choose(number + " " + typed));
    }

    private void Connect()
    {
        Tap("[Reader]");
        Tap("<Connect>");
        Tap("localhost:" + standIn.Port);
        // The serial appears only once the connection has completed.
        Find("SerialNumber: " + standIn.Serial);
    }

    /// <summary>Connects the listed reader without the Connect page, as the reader's own reconnect does.</summary>
    private static void Reconnect()
    {
        var manager = SimpleIoc.Default.GetInstance<IReaderConnectionManager>();
        // Single throws unless exactly one reader is listed, the one at READER_ADDRESS; Result
        // blocks until the list is ready.
        var reader = manager.ListAvailableReadersAsync().Result.Single();
        // ConnectAsync is started on the host thread and not awaited, so callers use Find to wait
        // for its effect.
        host.Value.Invoke(() => manager.ConnectAsync(reader));
    }

    /// <summary>A second client of the reader, beside the app.</summary>
    private static AsciiCommander SecondClient()
    {
        // A manager and commander of its own, apart from the ones in SimpleIoc, so the app's
        // connection is left alone.
        var manager = new TcpReaderConnectionManager();
        var commander = new AsciiCommander();
        // The synchronous responder lets Execute return with the reply that the symbology objects
        // read.
        commander.AddSynchronousResponder();
        manager.ConnectAsync(manager.ListAvailableReadersAsync().Result.Single()).Wait();
        commander.Transport = manager.ConnectionTransport;
        return commander;
    }

    /// <summary>The reader's settings as a second client reads them after a factory reset, which drops temporary ones.</summary>
    private Code128Symbology PermanentCode128()
    {
        var commander = SecondClient();
        // A factory reset drops settings that were not made permanent, so only permanent writes
        // show in what is read next.
        commander.Execute(new FactoryDefaultsCommand());
        return new Code128Symbology(commander);
    }

    [Fact]
    public void ConnectPageConnectsTheListedReaderAndTheMainPageShowsIt()
    {
        Connect();
        Find("Model: 1128");
        Find("Firmware: 4.3.0");
        Find("Battery: 87");
        Find("Date: " + DateTime.Now.Date);
        Find("Time: " + DateTime.Now.ToString("d"));
    }

    [Fact]
    public void SymbologySettingsChangedOnTheirPageReachTheReaderAndAreMadePermanent()
    {
        Connect();
        Tap("[Barcode]");
        Tap("Code 128");
        Find("SerialNumber: 1128000471");
        Find("EnCode128 [ ]");
        Tap("EnCode128 [");
        Tap("<ISBTConcat>");
        Tap("<Autodiscriminate ISBT Concatenation>");
        Tap("<GetLengths>");
        Tap("<Two Discrete Lengths>");
        // 12 and 20 are typed here; the checks below expect them back as Length1 20 and Length2
        // 12.
        Tap("Length1: [", "12");
        Tap("Length2: [", "20");
        Tap("<OK>");
        Find("LengthType: Two Discrete Lengths");
        // A mode chosen and then left with Back does not change how the stored lengths are shown.
        Tap("<GetLengths>");
        Tap("<Length Within Range>");
        // "b" leaves the page without OK.
        host.Value.Invoke(() => host.Value.Choose("b"));
        Tap("<GetLengths>");
        Find("<Two Discrete Lengths> *");
        Find("Length1: [20]");
        host.Value.Invoke(() => host.Value.Choose("b"));
        Tap("<SetPerm>");
        Find("<SetPerm> (disabled)");

        var symbology = PermanentCode128();
        Assert.True(symbology.Code128.IsEnabled);
        Assert.Equal(2, symbology.ISBTConcatenation.GetValue);
        Assert.Equal(20, symbology.Code128Lengths.GetLength1);
        Assert.Equal(12, symbology.Code128Lengths.GetLength2);

        standIn.Process.StandardInput.WriteLine("4006381333931");
        Find("TestCode: 4006381333931");
    }

    [Fact]
    public void SetFactoryDefaultsResetsTheReadersSymbologies()
    {
        // No Connect: the test starts with no reader connected.
        Tap("[Barcode]");
        Tap("Set Factory Defaults");
        // The host refuses a tap on a disabled control: Default waits for the user's consent, which each reset takes back.
        Find("<Default> (disabled)");
        Tap("IsAllowed [ ]");
        // With no reader connected Default resets nothing and shows no dialog.
        Tap("<Default>");
        // Gives the unconnected Default tap time to act, or not, before Reconnect.
        Thread.Sleep(1000);
        Reconnect();
        Find("SerialNumber: 1128000471");
        Tap("<Default>");
        Find("Has been reset");
        Tap("<OK>");
        Find("IsAllowed [ ]");
        Find("<Default> (disabled)");
        Assert.True(PermanentCode128().Code128.IsEnabled);
    }

    [Fact]
    public void SymbologyPagesShownWhenTheReaderConnectsShowItsSettings()
    {
        var commander = SecondClient();
        // These are written permanently before the pages open, so the page shows a change only
        // when the reader connects.
        new Code11Symbology(commander).Code11.Enable(ReaderMemory.Permanent);
        new Inverse1DSymbology(commander).Inverse1D.SetValue(1, ReaderMemory.Permanent);
        Tap("[Barcode]");
        Tap("Code 11");
        Find("EnCode11 [ ]");
        Reconnect();
        Find("EnCode11 [x]");
        host.Value.Invoke(() => host.Value.Choose("b"));
        Tap("Inverse 1D");
        Find("StInverse1D: Inverse Only");
        // After disconnecting, the page is expected to show Regular again.
        host.Value.Invoke(() => SimpleIoc.Default.GetInstance<IReaderConnectionManager>().Disconnect());
        Find("StInverse1D: Regular");
        Reconnect();
        Find("StInverse1D: Inverse Only");
    }

    [Fact]
    public void FirmwareAboveTheMinimumInATwoDigitPartAsksForNoUpdate()
    {
        standIn.Dispose();
        // As text, "4.10.0" sorts below "4.3.0"; compared part by part, 10 is above 3, and the
        // test expects no update request.
        standIn = new StandIn(firmware: "4.10.0");
        Connect();
        Tap("[Barcode]");
        Find("UpdateFirmware: False");
        Find("HasScanner: True");
        Tap("[Bluetooth]");
        Find("UpdateFirmware: False");
        Find("AutoReconn [x]");
    }

    [Fact]
    public void BluetoothPageCommandsReachTheReader()
    {
        // A model whose ePop-Loq mode can be changed.
        standIn.Dispose();
        standIn = new StandIn(serial: "2128000123");
        Connect();
        Tap("[Bluetooth]");
        // The mode is sent from a worker thread and skipped while another command runs, so each tap waits for its command.
        foreach (var (tap, typed, command) in new[] { ("AutoReconn [x]", "", ".sl -n -ar off"), ("ChargeData [x]", "", ".fd -n -p -ep co"),
            ("BluetoothModeValue", "0", ".bt -bm off"), ("<Forget>", "", ".sl -n -cm off"), ("<SetTime>", "", ".tm -t ") })
        {
            Tap(tap, typed);
            Assert.True(standIn.Received(line => line.StartsWith("> " + command)), command + " not in\n" + string.Join("\n", standIn.Output));
            Find("IsBluetoothModeChangeEnabled: True");
        }
        // Date and time commands are expected among the received lines after the loop.
        Assert.True(standIn.Received(line => line.StartsWith("> .da -d ")));
    }

    [Fact]
    public void AboutPageShowsItsTextAndOpensItsLinks()
    {
        // The host opens links by printing "open <uri>" to the console, so output is captured here
        // and restored in finally before the asserts.
        var console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            Tap("[About]");
            Find("AboutInfo: Reader Config");
            Tap("<WWW>");
            Tap("<Email>");
        }
        finally { Console.SetOut(console); }
        Assert.Contains("open https://", output.ToString());
        Assert.Contains("open mailto:", output.ToString());
    }

    [Fact]
    public void AddNewOnTheConnectPageListsAReaderStartedAfterTheApp()
    {
        Tap("[Reader]");
        Tap("<Connect>");
        Find("localhost:" + standIn.Port);
        // StandIn(1) listens one port past the configured address, so only AddNew can list it.
        using (var another = new StandIn(1))
        {
            Tap("<AddNew>");
            Tap("localhost:" + another.Port);
            Find("SerialNumber: " + another.Serial);
            // Disconnects before the second reader is killed at the end of the using block.
            host.Value.Invoke(() => SimpleIoc.Default.GetInstance<IReaderConnectionManager>().Disconnect());
        }
    }

    [Fact]
    public void ConnectPageDisconnectsTheConnectedReader()
    {
        Connect();
        Tap("<Connect>");
        Tap("localhost:" + standIn.Port);
        Tap("<Yes>");
        host.Value.Invoke(() => host.Value.Choose("b"));
        Find("IsConnected: False");
        // A bare ".sl" with no options is expected on disconnect.
        Assert.True(standIn.Received(line => line == "> .sl"));
    }
}
