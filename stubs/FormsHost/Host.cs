// Stand-in for the Xamarin.Forms platform (the phone's renderers, UI thread and dialogs), which does
// not run on these machines. It sets Device.PlatformServices and an ISystemResourcesProvider, registers
// the SDK replacement's TCP IReaderConnectionManager as a platform project would, creates 002's App and
// runs it on one UI thread. The console lists the current page's visible elements as numbered lines:
// "N" taps a button or list item, toggles a switch or answers a dialog, "N text" types into an entry,
// "N i" picks item i of a picker, "b" goes back and an empty line lists the page again.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Ioc;
using ObleMex.Rfid.AsciiProtocol.Extensions;
using ReaderConfig;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

public class Host : SynchronizationContext, IPlatformServices, ISystemResourcesProvider
{
    public static void Main()
    {
        var host = new Host();
        host.Invoke(host.Print);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            host.Invoke(() => host.Choose(line));
            Thread.Sleep(500);
            host.Invoke(host.Print);
        }
    }

    public Host()
    {
        uiThread = new Thread(() =>
        {
            SetSynchronizationContext(this);
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                    Page current = CurrentPage();
                    if (current != shown)
                    {
                        shown?.SendDisappearing();
                        shown = current;
                        current.SendAppearing();
                    }
                }
                catch (Exception e) { Console.WriteLine("error: " + e.GetBaseException().Message); }
            }
        }) { IsBackground = true };
        uiThread.Start();
        Invoke(() =>
        {
            Device.PlatformServices = this;
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(this);
            SimpleIoc.Default.Register<IReaderConnectionManager, TcpReaderConnectionManager>();
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) => { dialog = alert; Print(); });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, sheet) => { dialog = sheet; Print(); });
            App = new App();
            App.MainPage.IsPlatformEnabled = true;
        });
    }

    public App App { get; private set; }

    /// <summary>The elements listed last, numbered from 1.</summary>
    public List<string> Lines { get { return lines.Select(line => line.Text).ToList(); } }

    public void Invoke(Action action)
    {
        var done = new ManualResetEventSlim();
        queue.Add(() => { try { action(); } finally { done.Set(); } });
        done.Wait();
    }

    public void Print()
    {
        lines.Clear();
        if (dialog is AlertArguments alert)
        {
            Add(alert.Title + ": " + alert.Message);
            if (alert.Accept != null) Add("<" + alert.Accept + ">", _ => Answer(() => alert.SetResult(true)));
            Add("<" + alert.Cancel + ">", _ => Answer(() => alert.SetResult(false)));
        }
        else if (dialog is ActionSheetArguments sheet)
        {
            Add(sheet.Title);
            foreach (var button in sheet.Buttons.Concat(new[] { sheet.Destruction, sheet.Cancel }).Where(button => button != null))
                Add("<" + button + ">", _ => Answer(() => sheet.SetResult(button)));
        }
        else
        {
            if (((NavigationPage)App.MainPage).CurrentPage is TabbedPage tabs)
                foreach (var tab in tabs.Children)
                    Add("[" + tab.Title + "]" + (tab == tabs.CurrentPage ? " *" : ""), _ => tabs.CurrentPage = tab);
            Walk(CurrentPage());
        }
        Console.WriteLine("----- " + CurrentPage().Title);
        for (int i = 0; i < lines.Count; i++)
            Console.WriteLine((i + 1) + ". " + lines[i].Text);
    }

    public void Choose(string line)
    {
        var parts = line.Trim().Split(new[] { ' ' }, 2);
        if (parts[0] == "b" && dialog == null)
            App.MainPage.SendBackButtonPressed();
        else if (int.TryParse(parts[0], out int number) && number >= 1 && number <= lines.Count)
            lines[number - 1].Act?.Invoke(parts.Length > 1 ? parts[1] : "");
    }

    Page CurrentPage()
    {
        var page = ((NavigationPage)App.MainPage).CurrentPage;
        return page is TabbedPage tabs ? tabs.CurrentPage : page;
    }

    void Answer(Action setResult)
    {
        dialog = null;
        setResult();
    }

    void Walk(Element element)
    {
        if (element is VisualElement visual && !visual.IsVisible)
            return;
        if (element is StackLayout row && row.Orientation == StackOrientation.Horizontal)
        {
            var parts = row.Children.Select(Describe).ToList();
            Add(string.Join(" ", parts.Select(part => part.Text)), parts.Select(part => part.Act).LastOrDefault(act => act != null));
            return;
        }
        var (text, act) = Describe(element);
        if (text != null)
            Add(text, act);
        if (element is ListView list)
        {
            int index = 0;
            foreach (Cell cell in list.TemplatedItems)
            {
                int item = index++;
                Add("  " + ((TextCell)cell).Text + (Equals(cell.BindingContext, list.SelectedItem) ? " *" : ""), _ => list.NotifyRowTapped(item, cell));
            }
            return;
        }
        foreach (var child in ((IElementController)element).LogicalChildren)
            Walk(child);
    }

    static (string Text, Action<string> Act) Describe(Element element)
    {
        string disabled = element is VisualElement visual && !visual.IsEnabled ? " (disabled)" : "";
        switch (element)
        {
            case Label label:
                return (label.Text, null);
            case Switch toggle:
                return ("[" + (toggle.IsToggled ? "x" : " ") + "]" + disabled, _ => { if (toggle.IsEnabled) toggle.IsToggled = !toggle.IsToggled; });
            case Button button:
                return ("<" + button.Text + ">" + (button.FontAttributes == FontAttributes.Bold ? " *" : "") + disabled, _ => { if (button.IsEnabled) ((IButtonController)button).SendClicked(); });
            case Entry entry:
                return (entry.Placeholder + ": [" + entry.Text + "]" + disabled, text => { if (entry.IsEnabled) entry.Text = text; });
            case Picker picker:
                return (picker.Title + ": " + picker.SelectedItem + "  (" + string.Join(", ", picker.Items.Select((item, i) => i + "=" + item)) + ")" + disabled,
                    choice => { if (picker.IsEnabled) picker.SelectedIndex = int.Parse(choice); });
            default:
                return (null, null);
        }
    }

    void Add(string text, Action<string> act = null)
    {
        lines.Add((text, act));
    }

    public override void Post(SendOrPostCallback callback, object state)
    {
        queue.Add(() => callback(state));
    }

    public bool IsInvokeRequired { get { return Thread.CurrentThread != uiThread; } }

    public void BeginInvokeOnMainThread(Action action)
    {
        queue.Add(action);
    }

    public void StartTimer(TimeSpan interval, Func<bool> callback)
    {
        Timer timer = null;
        // Ticks are queued every interval whatever the callback's pace, unlike Android, which
        // schedules the next tick only after the callback returns true.
        timer = new Timer(_ => queue.Add(() => { if (!callback()) timer.Dispose(); }), null, interval, interval);
    }

    public void OpenUriAction(Uri uri)
    {
        // Only prints the URI; a real platform opens it in another app.
        Console.WriteLine("open " + uri);
    }

    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
    {
        // Every named size is 14 here, whereas a real platform gives a size that depends on the
        // NamedSize.
        return 14;
    }

    public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
    {
        // Every view measures 100 by 20 here, whatever its content or constraints, unlike a real
        // platform, which measures the native control.
        return new SizeRequest(new Size(100, 20));
    }

    public System.Reflection.Assembly[] GetAssemblies() { return AppDomain.CurrentDomain.GetAssemblies(); }
    public string RuntimePlatform { get { return "Console"; } }
    public OSAppTheme RequestedTheme { get { return OSAppTheme.Unspecified; } }
    /// <summary>
    /// Any color name gives Color.Default here, unlike a real platform, which looks up its own
    /// named colors.
    /// </summary>
    public Color GetNamedColor(string name) { return Color.Default; }
    public void QuitApplication() { Environment.Exit(0); }
    public IResourceDictionary GetSystemResources() { return new ResourceDictionary(); }
    /// <summary>
    /// Throws here, whereas a real platform returns a ticker that drives animations, so any
    /// animation fails in this host.
    /// </summary>
    public Ticker CreateTicker() { throw new NotSupportedException(); }
    public string GetHash(string input) { throw new NotSupportedException(); }
    public string GetMD5Hash(string input) { throw new NotSupportedException(); }
    public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) { throw new NotSupportedException(); }
    public IIsolatedStorageFile GetUserStoreForApplication() { throw new NotSupportedException(); }

    readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
    readonly List<(string Text, Action<string> Act)> lines = new List<(string Text, Action<string> Act)>();
    readonly Thread uiThread;
    object dialog;
    Page shown;
}
