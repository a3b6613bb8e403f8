/*
 * Tests the Form1 configuration window against a card reader program that socat serves on a
 * pseudo-terminal linked at a fixed path. Each test instance starts that device and the serial
 * event pump, then runs Form1 with Application.Run on its own STA thread and waits for Shown
 * before any test touches the form. All control access goes through On, which marshals onto the UI
 * thread, and controls are reached by reflection on their private field names. Because the reader
 * answers asynchronously, tests poll the log text or combo selections with WaitFor. Dispose closes
 * the form, joins the UI thread and kills the device.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ReaderConfig;
using Xunit;

// Each test serves a fresh card reader stand-in at a pseudo-terminal that GetPortNames lists, then
// runs ReaderConfig's Form1 on its own UI thread with the serial event pump, and drives its controls.
public sealed class Form1Tests : IDisposable
{
    /// <summary>
    /// Path of the link that socat creates for the pty; StartDevice deletes any old one and waits
    /// for the new one, and Open types it into the port combo.
    /// </summary>
    private const string Port = "/dev/ttyUSB9";
    /// <summary>
    /// Not readonly, because the Theory replaces the device with one started with a split setting.
    /// </summary>
    private Process device;
    private readonly Form1 form;
    private readonly Thread ui;

    public Form1Tests()
    {
        // The device starts before the form, so the port path already exists when Form1 is
        // created; PortIsListedOpensAndCloses expects it among the combo items.
        StartDevice(null);
        SerialEventPump.Pump.Start();
        var shown = new ManualResetEvent(false);
        Form1 created = null;
        ui = new Thread(() =>
        {
            created = new Form1();
            // The test waits for Shown rather than for the constructor, so the window handle
            // exists before Invoke is used on it.
            created.Shown += (sender, e) => shown.Set();
            Application.Run(created);
        });
        ui.SetApartmentState(ApartmentState.STA);
        ui.Start();
        // A 20 s ceiling; if it is hit, the constructor throws and the test fails before it runs.
        Assert.True(shown.WaitOne(20000), "Form1 did not show");
        form = created;
    }

    public void Dispose()
    {
        // Closing the main form ends Application.Run, which lets the UI thread exit so that Join
        // can return.
        On(() => { form.Close(); return 0; });
        // The wait is bounded, so a stuck UI thread cannot stop the device from being killed.
        ui.Join(5000);
        StopDevice();
    }

    /// <param name="split">null, or how many bytes of each reply the stand-in sends before a pause</param>
    private void StartDevice(string split)
    {
        // raw and echo=0 pass bytes unchanged and keep writes from coming back as replies; link
        // gives the pty a stable name; EXEC joins the cardreader program's stdio to it.
        var start = new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + Port + " EXEC:" + Path.Combine(AppContext.BaseDirectory, "cardreader")) { UseShellExecute = false };
        start.EnvironmentVariables.Remove("LD_PRELOAD");
        if (split != null) start.EnvironmentVariables["CARD_READER_SPLIT"] = split;
        // Removing the old link means the wait below only sees the link made by this process.
        File.Delete(Port);
        device = Process.Start(start);
        // Waits at most 100 × 50 ms = 5 s and does not fail on timeout; a missing port would then
        // show up as a failed Open.
        for (int i = 0; i < 100 && !File.Exists(Port); i++) Thread.Sleep(50);
    }

    private void StopDevice()
    {
        device.Kill();
        // Waiting for exit releases the pty before a restart makes the link again.
        device.WaitForExit();
    }

    /// <summary>
    /// Invoke runs the delegate on the UI thread, blocks until it finishes and returns its result
    /// as object, hence the cast; calls with no result return 0 to fit Func&lt;T&gt;.
    /// </summary>
    private T On<T>(Func<T> action) => (T)form.Invoke(action);

    /// <summary>
    /// An unknown name makes GetField return null, so the call fails with a NullReferenceException.
    /// </summary>
    private T Control<T>(string name) => (T)typeof(Form1).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);

    /// <summary>
    /// PerformClick runs the handler synchronously inside Invoke, so a handler that shows a modal
    /// dialog would block this call.
    /// </summary>
    private void Click(string button) => On(() => { Control<Button>(button).PerformClick(); return 0; });

    private string Log => On(() => Control<TextBoxBase>("logTxt").Text);

    private int Selected(string comboBox) => On(() => Control<ComboBox>(comboBox).SelectedIndex);

    private void Select(string comboBox, int index) => On(() => Control<ComboBox>(comboBox).SelectedIndex = index);

    /// <summary>
    /// Polls every 50 ms and fails with an assertion naming what was awaited once 5 s have passed.
    /// </summary>
    private static void WaitFor(Func<bool> condition, string what)
    {
        var clock = Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(clock.ElapsedMilliseconds < 5000, "timed out waiting for " + what);
            Thread.Sleep(50);
        }
    }

    private void Open()
    {
        // Setting Text picks the port by name, whatever its position in the list.
        On(() => Control<ComboBox>("m_cobComPort").Text = Port);
        Click("openBtn");
        WaitFor(() => Log.Contains("Open Success"), "Open Success");
    }

    [Fact]
    public void PortIsListedOpensAndCloses()
    {
        Assert.Contains(Port, On(() => Control<ComboBox>("m_cobComPort").Items.Cast<object>().ToArray()));
        Open();
        Assert.True(On(() => Control<Button>("getConfigBtn").Enabled));
        Click("closeBtn");
        WaitFor(() => Log.Contains("Serial Close"), "Serial Close");
        Assert.True(On(() => Control<Button>("openBtn").Enabled && !Control<Button>("saveBtn").Enabled));
    }

    [Fact]
    public void GetConfigFillsTheControlsFromTheReader()
    {
        Open();
        // These starting values differ from what the reader is expected to report (suffix 1,
        // format 0), so the later checks show that GetConfig changed them.
        Select("outSuffixTxt", 0);
        Select("outFormatTxt", 5);
        Click("getConfigBtn");
        // Only the suffix is polled; once it has changed, format and order are expected to be set
        // already.
        WaitFor(() => Selected("outSuffixTxt") == 1, "the reader's suffix");
        Assert.Equal(0, Selected("outFormatTxt"));
        Assert.Equal(0, Selected("outOrderTxt"));
    }

    [Theory]
    [InlineData("2")]
    [InlineData("10")]
    public void GetConfigReadsAReplyThatArrivesInPieces(string split)
    {
        // Replaces the constructor's device: with split "2" each reply arrives two bytes at a
        // time, with "10" ten bytes at a time, so the form must join the reply across several
        // reads.
        StopDevice();
        StartDevice(split);
        Open();
        Select("outSuffixTxt", 0);
        // "X" is distinct from the reader's empty prefix; trailing NULs are trimmed below because
        // the box can hold a padded field.
        On(() => Control<TextBoxBase>("sohTxt").Text = "X");
        Click("getConfigBtn");
        WaitFor(() => On(() => Control<TextBoxBase>("sohTxt").Text).TrimEnd('\0') == "", "the reader's prefix");
        Assert.Equal(1, Selected("outSuffixTxt"));
    }

    [Fact]
    public void OpenWithNoPortListedFails()
    {
        On(() => { Control<ComboBox>("m_cobComPort").Items.Clear(); return 0; });
        // BeginInvoke, because the click raises a modal message box that would keep Invoke from
        // returning until it is closed.
        form.BeginInvoke((Action)(() => Control<Button>("openBtn").PerformClick()));
        // A second open form is taken to be the dialog; the last one is closed so the click
        // handler can go on and log.
        WaitFor(() => On(() => Application.OpenForms.Count) > 1, "the message box");
        On(() => { Application.OpenForms.Cast<Form>().Last().Close(); return 0; });
        WaitFor(() => Log.Contains("Open Fail"), "Open Fail");
        Assert.True(On(() => Control<Button>("openBtn").Enabled));
    }

    [Fact]
    public void SavedConfigIsReportedBackByGetConfig()
    {
        Open();
        Select("outFormatTxt", 3);
        Select("outOrderTxt", 1);
        Select("outSuffixTxt", 0);
        On(() => Control<TextBoxBase>("sohTxt").Text = "AB");
        On(() => Control<TextBoxBase>("eofTxt").Text = "Z");
        Click("saveBtn");
        WaitFor(() => Log.Contains("Operate Success"), "Operate Success");
        // Format and order are moved away from the saved values, and the prefix is emptied, so
        // GetConfig must bring them back.
        Select("outFormatTxt", 0);
        Select("outOrderTxt", 0);
        On(() => Control<TextBoxBase>("sohTxt").Text = "");
        Click("getConfigBtn");
        WaitFor(() => Selected("outFormatTxt") == 3, "the saved format");
        Assert.Equal(1, Selected("outOrderTxt"));
        Assert.Equal(0, Selected("outSuffixTxt"));
        Assert.Equal("AB", On(() => Control<TextBoxBase>("sohTxt").Text).TrimEnd('\0'));
        Assert.Equal("Z", On(() => Control<TextBoxBase>("eofTxt").Text).TrimEnd('\0'));
    }

    [Fact]
    public void LanguageSwitchKeepsTheSelections()
    {
        Select("outFormatTxt", 4);
        Select("outOrderTxt", 1);
        Select("outSuffixTxt", 1);
        On(() => Control<RadioButton>("cnRABtn").Checked = true);
        // Switching to Chinese relabels the controls; the indexes are checked in each language so
        // rebuilt combo items do not lose the selections.
        Assert.Equal("打开", On(() => Control<Button>("openBtn").Text));
        Assert.Equal(new[] { 4, 1, 1 }, new[] { Selected("outFormatTxt"), Selected("outOrderTxt"), Selected("outSuffixTxt") });
        On(() => Control<RadioButton>("enRABtn").Checked = true);
        Assert.Equal("Open", On(() => Control<Button>("openBtn").Text));
        Assert.Equal(new[] { 4, 1, 1 }, new[] { Selected("outFormatTxt"), Selected("outOrderTxt"), Selected("outSuffixTxt") });
    }

    [Fact]
    public void ClearEmptiesTheLog()
    {
        Open();
        // Open first, so the log holds text before the clear button is clicked.
        Click("button3");
        // No wait is needed, because PerformClick has already finished inside Invoke.
        Assert.Equal("", Log);
    }
}
