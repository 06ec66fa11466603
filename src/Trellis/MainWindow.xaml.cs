/*
 * Builds the main window: a sidebar with one navigation radio button per page, a title header and
 * a scrolling area that hosts the selected page. Checking a radio button calls Show, which moves
 * that page into the scroll viewer, and Go reaches pages through those buttons. Licence and engine
 * Changed events go through Refresh, which posts a single ShowState to redraw the status footer,
 * licence label and navigation. Without a full licence, Go and Show send the user to the Licence
 * page. Closing the window hides it unless Quitting is set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Mint.Client;
using Trellis.Ui;

namespace Trellis;

public sealed class MainWindow : Window
{
    /// <summary>
    /// Uses the same keys as _nav, and Show indexes it directly, so a key must be added through
    /// AddPage before it is shown.
    /// </summary>
    readonly Dictionary<string, PageBase> _pages = new();
    readonly Dictionary<string, RadioButton> _nav = new();
    readonly ScrollViewer _scroll;
    readonly TextBlock _title, _status, _licence, _pause;
    readonly System.Windows.Shapes.Ellipse _statusDot;
    PageBase _current;
    /// <summary>
    /// True while a refresh is queued on the dispatcher, so a burst of Changed events leads to only
    /// one ShowState.
    /// </summary>
    bool _refreshing;
    /// <summary>
    /// The Closing handler lets the window close only when this is true; otherwise closing just
    /// hides it.
    /// </summary>
    public bool Quitting;

    public MainWindow()
    {
        _scroll = new ScrollViewer
        {
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
            HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
            Padding = new(26, 0, 14, 0),
        };
        _title = Kit.T("", 22, bold: true);
        _status = Kit.T("Starting…", 12, Kit.Dim, wrap: true);
        _licence = Kit.T("", 12, Kit.Dim, bold: true);
        // Flips the engine's paused flag; ShowState then sets this link's label from Cfg.Paused.
        _pause = Kit.Link("Pause", () => App.Engine.SetPaused(!App.Engine.Cfg.Paused));
        _statusDot = Kit.Dot(Kit.Grey, 9);

        Title = "Trellis";
        Width = 1180;
        Height = 820;
        MinWidth = 980;
        MinHeight = 600;
        Background = Kit.Bg;
        FontFamily = new("Segoe UI");
        WindowStartupLocation = WindowStartupLocation.CenterScreen;
        UseLayoutRounding = true;
        TextOptions.SetTextFormattingMode(this, TextFormattingMode.Display);

        AddPage("Zones", "\uE8A9", new ZonesPage());
        AddPage("Workspaces", "\uE7C4", new WorkspacesPage());
        AddPage("Rules", "\uE8FD", new RulesPage());
        AddPage("Shortcuts", "\uE765", new ShortcutsPage());
        AddPage("Settings", "\uE713", new SettingsPage());
        AddPage("Licence", "\uE8D7", new LicencePage());

        // Lets other UI code move between pages through the same licence checks that Go applies.
        Kit.Navigate = Go;

        var logo = new StackPanel { Orientation = Orientation.Horizontal, Margin = new(22, 22, 0, 22) };
        logo.Children.Add(Logo());
        var word = Kit.T("Trellis", 19, bold: true);
        word.Margin = new(11, 0, 0, 0);
        word.VerticalAlignment = VerticalAlignment.Center;
        logo.Children.Add(word);

        var nav = new StackPanel();
        foreach (var rb in _nav.Values)
            nav.Children.Add(rb);

        var footer = new DockPanel { Margin = new(22, 12, 14, 18) };
        _statusDot.VerticalAlignment = VerticalAlignment.Top;
        _statusDot.Margin = new(0, 4, 9, 0);
        DockPanel.SetDock(_statusDot, Dock.Left);
        footer.Children.Add(_statusDot);
        _pause.FontSize = 12;
        DockPanel.SetDock(_pause, Dock.Right);
        footer.Children.Add(_pause);
        // Added last, so the DockPanel gives the status text the space between the dot and the
        // Pause link.
        footer.Children.Add(_status);

        _licence.Margin = new(22, 0, 14, 0);
        _licence.Cursor = System.Windows.Input.Cursors.Hand;
        _licence.MouseLeftButtonUp += (_, _) => Go("Licence");

        var side = new DockPanel { Background = Kit.Side };
        DockPanel.SetDock(logo, Dock.Top);
        DockPanel.SetDock(footer, Dock.Bottom);
        DockPanel.SetDock(_licence, Dock.Bottom);
        side.Children.Add(logo);
        side.Children.Add(footer);
        side.Children.Add(_licence);
        // Added last, so the navigation list fills the height left between the logo at the top and
        // the licence label and footer at the bottom.
        side.Children.Add(nav);

        var head = new DockPanel { Margin = new(26, 22, 26, 16) };
        head.Children.Add(_title);
        var right = new DockPanel();
        DockPanel.SetDock(head, Dock.Top);
        right.Children.Add(head);
        right.Children.Add(_scroll);

        var grid = new Grid { Background = Kit.Bg };
        grid.ColumnDefinitions.Add(new() { Width = new(212) });
        grid.ColumnDefinitions.Add(new());

        var divider = new Border { Width = 1, Background = Kit.Line, HorizontalAlignment = HorizontalAlignment.Right };
        grid.Children.Add(side);
        grid.Children.Add(divider);
        Grid.SetColumn(right, 1);
        grid.Children.Add(right);
        Content = grid;

        Licensing.Changed += Refresh;
        App.Engine.Changed += Refresh;
        // A hidden window skips page refreshes, so becoming visible triggers one to catch up.
        IsVisibleChanged += (_, _) => Refresh();

        ShowState();
        // Checking the button raises Checked, which calls Show and sets the first page. Without a
        // full licence, this first page is Licence.
        _nav[Licensing.Full ? "Zones" : "Licence"].IsChecked = true;

        SourceInitialized += (_, _) => Ux.DarkTitle(this);
        Kit.ThemeChanged += () => Ux.DarkTitle(this);

        Closing += (_, e) =>
        {
            if (Quitting) return;
            // Cancelling keeps the window object alive so it can be shown again later.
            e.Cancel = true;
            Hide();
        };

        try
        {
            // Failures are ignored and the window keeps its default icon.
            using var ico = System.Drawing.Icon.ExtractAssociatedIcon(Environment.ProcessPath!);
            if (ico != null)
                Icon = Imaging.CreateBitmapSourceFromHIcon(ico.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }
        catch { }
    }

    static UIElement Logo()
    {
        var mark = new Image
        {
            Width = 26,
            Height = 26,
            Source = new BitmapImage(new Uri("pack://application:,,,/Assets/logo.png")),
        };
        RenderOptions.SetBitmapScalingMode(mark, BitmapScalingMode.Fant);
        return mark;
    }

    void Refresh()
    {
        // For example, if three Changed events arrive before the dispatcher runs, only the first
        // posts work, and ShowState runs once.
        if (_refreshing)
            return;
        _refreshing = true;
        Dispatcher.BeginInvoke(new Action(() =>
        {
            // Cleared before ShowState runs, so events raised during that call queue a fresh
            // refresh.
            _refreshing = false;
            ShowState();
            if (IsVisible)
                _current?.Shown();
        }));
    }

    void ShowState()
    {
        var status = Licensing.Status;
        // The footer checks these conditions in order: no licence, then paused, then not yet
        // running, then active. A licensed but paused engine shows "Paused" even when it is not
        // running.
        var eng = App.Engine;

        _licence.Text = Licensing.ShortLabel(status) + (status.CanRun ? "" : "  ›");
        _licence.Foreground = status.State == LicenceState.NotStarted ? Kit.Dim
            : status.CanRun ? Kit.Accent : Kit.Watch;

        (_statusDot.Fill, _status.Text) = !status.CanRun ? (Kit.Watch, "Stopped: needs a licence")
            : eng.Cfg.Paused ? (Kit.Grey, "Paused")
            : !eng.Running && !App.Rendering ? (Kit.Grey, "Starting…")
            : (Kit.Good, "Active");
        _pause.Text = eng.Cfg.Paused ? "Resume" : "Pause";
        _pause.Visibility = status.CanRun ? Visibility.Visible : Visibility.Collapsed;

        foreach (var (key, rb) in _nav)
            if (key != "Licence")
                rb.Visibility = status.CanRun ? Visibility.Visible : Visibility.Collapsed;

        // Runs only once a page is shown. During construction _current is still null, and the nav
        // selection picks the first page.
        if (!status.CanRun && _current != null && _current != _pages["Licence"])
            Go("Licence");

        if (_current != null)
            _title.Text = TitleFor(_current);
    }

    /// <summary>
    /// Shows "Trial ended" only when the licence is not full and its state is Expired.
    /// </summary>
    static string TitleFor(PageBase page) =>
        Licensing.Full || Licensing.Status.State != LicenceState.Expired ? page.Title : "Trial ended";

    public IEnumerable<string> PageKeys =>
        Licensing.Full ? _pages.Keys : new[] { "Licence" };

    public void Go(string key)
    {
        if (!Licensing.Full)
            key = "Licence";
        if (!_nav.TryGetValue(key, out var rb))
            return;
        // A button that is already checked does not raise Checked again, so Show is called
        // directly to re-show the page.
        if (rb.IsChecked == true)
            Show(key);
        else
            rb.IsChecked = true;
    }

    void Show(string key)
    {
        // Checked can fire for any button, so this guard redirects to Licence when there is no
        // full licence.
        if (!Licensing.Full && key != "Licence")
        {
            _nav["Licence"].IsChecked = true;
            return;
        }
        _current = _pages[key];
        _title.Text = TitleFor(_current);
        // A WPF element can have only one parent, so the page is detached from its previous Border
        // before it is placed in a new one.
        if (_current.Parent is Border old)
            old.Child = null;
        _scroll.Content = new Border { Child = _current, Padding = new(0, 0, 12, 26) };
        _scroll.ScrollToTop();
        _current.Shown();
    }

    void AddPage(string key, string glyph, PageBase page)
    {
        _pages[key] = page;
        var rb = new RadioButton
        {
            Content = page.Title,
            Tag = glyph,
            Style = (Style)Application.Current.FindResource("Nav"),
            GroupName = "Nav",
        };
        // Checked is how every page gets shown, whether by a click, by Go or by the constructor.
        rb.Checked += (_, _) => Show(key);
        _nav[key] = rb;
    }
}
