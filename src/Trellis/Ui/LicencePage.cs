/*
 * Builds the licence page in code and keeps it in step with the shared Licensing state. The
 * constructor lays out the cards, wires each button, then subscribes Render to Licensing.Changed
 * so the status text and panel visibility follow every change. Activate, check, deactivate, update
 * check and install each run through Busy, which shares one flag, so only one of them runs at a
 * time and any unexpected exception becomes a red note. Each result's status is handed to
 * Licensing.Set, and short outcomes are shown through Say. An update found by a check waits in
 * Licensing.PendingUpdate until Install picks it up.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Mint.Client;
using Trellis.Core;

namespace Trellis.Ui;

/// <summary>The Licence page: status, activation, update, and the terms.</summary>
public sealed class LicencePage : PageBase
{
    public override string Title => "Licence";

    private readonly TextBlock _state;
    private readonly TextBlock _message;
    private readonly TextBlock _detail;
    /// <summary>
    /// Holds the outcome of the last action. Say writes it, Shown empties it, and Render only
    /// toggles its visibility, so a note survives status redraws.
    /// </summary>
    private readonly TextBlock _note;
    private readonly TextBox _key;
    private readonly Button _activate;
    private readonly Button _buy;
    private readonly Button _check;
    private readonly Button _deactivate;
    private readonly Button _manage;
    /// <summary>
    /// Holds the key entry and is shown only while the status carries no licence. _ownerPanel is
    /// shown in exactly the opposite case.
    /// </summary>
    private readonly StackPanel _keyPanel;
    private readonly StackPanel _ownerPanel;
    private readonly TextBlock _updateText;
    private readonly Button _updateCheck;
    private readonly Button _install;
    /// <summary>
    /// There is one flag for all five actions, so a click on any button while another action is
    /// running is dropped, not queued.
    /// </summary>
    private bool _busy;

    private static Button Btn(string text)
    {
        var button = new Button { Content = text };
        // The right margin spaces buttons apart when Line places them side by side.
        button.Margin = new Thickness(0, 0, 10, 0);
        return button;
    }

    private static StackPanel Line(params UIElement[] kids)
    {
        var line = new StackPanel { Orientation = Orientation.Horizontal };
        foreach (UIElement kid in kids)
        {
            // Only FrameworkElement exposes VerticalAlignment. Other UIElements are added
            // uncentred.
            if (kid is FrameworkElement element)
            {
                element.VerticalAlignment = VerticalAlignment.Center;
            }

            line.Children.Add(kid);
        }

        return line;
    }

    public LicencePage()
    {
        _state = Kit.T("", 24, bold: true);
        _message = Kit.T("", 13.5, wrap: true);
        _detail = Kit.T("", 12.5, Kit.Dim, wrap: true);
        _note = Kit.T("", 12.5, Kit.Dim, wrap: true);

        // Upper casing converts typed letters to capitals as they are entered.
        _key = new TextBox { Width = 330, TextAlignment = TextAlignment.Left, CharacterCasing = CharacterCasing.Upper };
        _activate = Btn("Activate");
        _buy = Btn("Buy a licence");
        _check = Btn("Check licence now");
        _deactivate = Btn("Deactivate this PC");
        _manage = Btn("Manage licence online");

        _key.Margin = new Thickness(0, 0, 10, 0);
        _keyPanel = Kit.Stack(12,
            Kit.T("Enter the licence key from your purchase email to use Trellis on this PC.", 13, Kit.Dim, wrap: true),
            Line(_key, _activate, _buy));
        // The label set here replaces the "Activate" text given by Btn, so the button shows "Enter
        // licence key".
        _activate.Content = "Enter licence key";
        _ownerPanel = Kit.Stack(0, Line(_check, _deactivate, _manage));

        _activate.Click += async (_, _) => await Activate();
        // Pressing Enter in the key box runs the same path as the button. If a click is already
        // running, the busy guard ignores the keypress.
        _key.KeyDown += async (_, e) =>
        {
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                await Activate();
            }
        };
        _buy.Click += (_, _) => Open(Licensing.StoreUrl);
        _manage.Click += (_, _) => Open(Licensing.ManageUrl);
        _check.Click += async (_, _) => await Check();
        _deactivate.Click += async (_, _) => await Deactivate();

        _updateText = Kit.T("", 13, wrap: true);
        _updateCheck = Btn("Check for updates");
        _install = Btn("Download and install");
        _updateCheck.Click += async (_, _) => await CheckUpdate();
        _install.Click += async (_, _) => await Install();

        _exportNote = Kit.T("", 12.5, Kit.Dim, wrap: true);
        var export = new Button
        {
            Content = "Export my layouts and workspaces",
            Style = (Style)Application.Current.FindResource("Ghost"),
            HorizontalAlignment = HorizontalAlignment.Left,
        };
        // SettingsPage.Export reports its result into _exportNote, which sits inside this card.
        export.Click += (_, _) => SettingsPage.Export(_exportNote);
        _exportCard = Kit.Titled("Your layouts and workspaces", Kit.Stack(10,
            Kit.T(
                "Everything you set up is still here. Save it to a file to keep a copy; it can be " +
                "imported again once Trellis has a licence.",
                12.5, Kit.Dim, wrap: true),
            export,
            _exportNote));

        Content = Kit.Stack(14,
            Kit.Card(Kit.Stack(8, _state, _message, _detail)),
            Kit.Card(Kit.Stack(12, _keyPanel, _ownerPanel, _note)),
            _exportCard,
            Kit.Titled("How the licence works", Kit.Stack(10,
                Kit.T(
                    "Trellis needs a licence. The 14-day trial has everything; when it ends without a " +
                    "licence, Trellis stops: its shortcuts and window hooks are removed, so Windows' own " +
                    "snapping behaves as normal, and only this page opens. Nothing is deleted and no window " +
                    "is moved: your zone layouts, workspaces and rules stay on this PC, can be exported at " +
                    "any time, and work again as soon as a licence is active.",
                    12.5, Kit.Dim, wrap: true),
                Kit.T(
                    "A licence is a one-time purchase for one PC and covers every version released in the " +
                    "following 12 months. The version you have keeps working after that.",
                    12.5, Kit.Dim, wrap: true))),
            Kit.Titled("Updates", Kit.Stack(12, _updateText, Line(_updateCheck, _install))));

        // This is the starting text. ShowPendingUpdate and CheckUpdate replace it later.
        _updateText.Text = $"You have version {Licensing.Version}.";
        _install.Visibility = Visibility.Collapsed;

        // Render runs again on every Licensing.Changed for as long as the page exists. The call
        // after it draws the first state.
        Licensing.Changed += Render;
        Render();
    }

    /// <summary>Each open starts clean, so a failure from a last visit does not read as a problem now.</summary>
    public override void Shown()
    {
        // The note is cleared before Render, so Render sees empty text and collapses the note.
        _note.Text = "";
        Render();
        ShowPendingUpdate();
    }

    private void Render()
    {
        LicenceStatus status = Licensing.Status;
        _state.Text = Licensing.ShortLabel(status);
        // The colour depends on the status. Licensed gives Good. A trial or any other state that
        // can still run gives Accent. A state that cannot run gives Watch.
        _state.Foreground = status.State == LicenceState.Licensed ? Kit.Good : status.CanRun ? Kit.Accent : Kit.Watch;

        // Only the trial states get fixed text. Licensed shows the server's message as is. Any
        // other state appends a stopped notice to that message.
        _message.Text = status.State switch
        {
            LicenceState.Trial => "Everything is unlocked during the trial. When it ends, Trellis stops and " +
                                  "opens only this page until a licence key is entered.",
            LicenceState.TrialEnded => "The trial has ended, so Trellis has stopped. Its shortcuts and " +
                                       "window hooks have been removed: zones, snapping, workspaces, " +
                                       "rules and position memory are off, and Windows' own snapping " +
                                       "works as usual. Your windows stay where they are. Enter a licence " +
                                       "key, or buy one, to start it again. Your layouts and workspaces " +
                                       "are kept, and you can export them below.",
            LicenceState.Licensed => status.Message,
            _ => $"{status.Message} Trellis has stopped until this is put right; your layouts and " +
                 "workspaces are kept.",
        };

        var parts = new List<string>();
        if (status.Licence is not null)
        {
            parts.Add($"Covers versions released until {status.Licence.UpdatesUntil:d MMM yyyy}.");
            // When OfflineUntil has a value, its local date is shown. When it is null, the licence
            // is described as never needing the server.
            parts.Add(status.Licence.OfflineUntil is { } off
                ? $"Works without reaching the licence server until {off.LocalDateTime:d MMM yyyy}; " +
                  "it re-checks by itself when it can."
                : "Works without reaching the licence server indefinitely.");
        }

        if (status.LicenceFileRejected)
        {
            parts.Add("A licence file on this PC was not genuine and was ignored.");
        }

        _detail.Text = string.Join(" ", parts);
        // With no licence and no rejected file, the list is empty and the detail line is hidden
        // instead of showing blank.
        _detail.Visibility = parts.Count == 0 ? Visibility.Collapsed : Visibility.Visible;

        // The export card appears only when the status says Trellis cannot run. This is when the
        // layouts are otherwise unreachable.
        _exportCard.Visibility = status.CanRun ? Visibility.Collapsed : Visibility.Visible;
        bool licensed = status.Licence is not null;
        _keyPanel.Visibility = licensed ? Visibility.Collapsed : Visibility.Visible;
        _ownerPanel.Visibility = licensed ? Visibility.Visible : Visibility.Collapsed;
        _note.Visibility = _note.Text == "" ? Visibility.Collapsed : Visibility.Visible;
    }

    private void Say(string text, bool problem = false)
    {
        _note.Text = text;
        _note.Foreground = problem ? Kit.Bad : Kit.Good;
        // Passing an empty string both clears the note and collapses it. Activate uses this before
        // calling the server.
        _note.Visibility = text == "" ? Visibility.Collapsed : Visibility.Visible;
    }

    /// <summary>Opens a link in the browser. Failure (no browser set up) is logged, not shown.</summary>
    private static void Open(string url)
    {
        try
        {
            // Shell execute lets Windows pick the default browser for the URL. Process.Start may
            // return null here, hence the null-conditional Dispose.
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true })?.Dispose();
        }
        catch (Exception ex)
        {
            Log.Write("Open link: " + ex.Message);
        }
    }

    /// <summary>Runs an action through the busy guard, so two clicks cannot race.</summary>
    private async Task Busy(Func<Task> action)
    {
        // A second call made while one is running returns at once with no message.
        if (_busy)
        {
            return;
        }

        _busy = true;
        try
        {
            await action();
        }
        catch (Exception ex)
        {
            // The full exception goes to the log, and only its message reaches the note.
            // Exceptions that the action itself catches never get here.
            Log.Write("Licence action: " + ex);
            Say("Something went wrong: " + ex.Message, true);
        }
        finally
        {
            // The flag is reset in finally, so a failed action does not lock every button.
            _busy = false;
        }
    }

    private Task Activate()
    {
        return Busy(async () =>
        {
            string key = _key.Text.Trim();
            // A blank or spaces-only key is refused locally without contacting the server.
            if (key == "")
            {
                Say("Enter your licence key first.", true);
                return;
            }

            Say("");
            // No cancellation is possible from this page, so the activation runs until the client
            // returns.
            CancellationToken token = CancellationToken.None;
            ActivationResult result = await Licensing.Client.ActivateAsync(key, token);
            if (result.Success)
            {
                // The key box is cleared only on success, so a mistyped key stays visible for
                // correction.
                _key.Clear();
            }

            // The returned status is applied whether or not activation succeeded, so a failure can
            // still change what Render shows.
            Licensing.Set(result.Status);
            Say(result.Success ? "Activated. Thank you." : result.Message, !result.Success);
        });
    }

    private Task Check()
    {
        return Busy(async () =>
        {
            CheckResult result = await Licensing.Client.RefreshAsync(true, CancellationToken.None);
            Licensing.Set(result.Status);
            // Outcomes other than these three call no Say, so the previous note stays as it was.
            switch (result.Outcome)
            {
                case CheckOutcome.Confirmed:
                    Say("Confirmed with the licence server just now.");
                    break;
                case CheckOutcome.Unreachable:
                    Say("The licence server could not be reached, so nothing changed.", true);
                    break;
                case CheckOutcome.Rejected:
                    Say(result.Status.Message, true);
                    break;
            }
        });
    }

    private Task Deactivate()
    {
        return Busy(async () =>
        {
            // The confirmation runs inside the busy guard, so nothing else can start while it is
            // open. Cancel returns without contacting the server.
            MessageBoxResult answer = MessageBox.Show(
                Window.GetWindow(this),
                "Deactivate this PC so the licence can be used on another one?",
                "Trellis",
                MessageBoxButton.OKCancel);
            if (answer != MessageBoxResult.OK)
            {
                return;
            }

            bool done = await Licensing.Client.DeactivateAsync(CancellationToken.None);
            // Licensing is reloaded and its status set again after the server call, whether or not
            // it succeeded. Only the note reflects the result.
            Licensing.Reload();
            Licensing.Set(Licensing.Status);
            Say(done
                ? "This PC is deactivated. The licence can now be used on another PC."
                : "The licence server could not be reached, so this PC is still activated.", !done);
        });
    }

    /// <summary>Shows an update already found this session without checking again.</summary>
    private void ShowPendingUpdate()
    {
        UpdateInfo? found = Licensing.PendingUpdate;
        if (found is null)
        {
            return;
        }

        // Size is in bytes, divided by 1,048,576 to give mebibytes. For example, 15,728,640 bytes
        // shows as "15.0".
        string size = (found.Size / 1048576.0).ToString("0.0");
        // TrimEnd drops the trailing line break when the notes are empty.
        _updateText.Text = $"Version {found.Version} is available ({size} MB). You have {Licensing.Version}.\n{found.Notes}".TrimEnd();
        _install.Visibility = Visibility.Visible;
    }

    private Task CheckUpdate()
    {
        return Busy(async () =>
        {
            // The install button and the stored update are cleared first, so a failed or empty
            // check never leaves an older update offered.
            _install.Visibility = Visibility.Collapsed;
            Licensing.PendingUpdate = null;
            try
            {
                UpdateCheck check = await Licensing.Client.CheckForUpdateAsync(CancellationToken.None);
                Licensing.PendingUpdate = check.Update;
                if (check.Update is not null)
                {
                    ShowPendingUpdate();
                }
                else if (!check.Entitled)
                {
                    _updateText.Text =
                        $"Version {check.LatestVersion} is out, but your licence's update period has ended. " +
                        $"Renew at {check.RenewUrl} to get it. Version {Licensing.Version} keeps working.";
                }
                else
                {
                    _updateText.Text = "You have the latest version (" + Licensing.Version + ").";
                }
            }
            catch (UpdateVerificationException ex)
            {
                _updateText.Text = ex.Message;
            }
            catch (MintUnreachableException)
            {
                _updateText.Text = "The update server could not be reached.";
            }
        });
    }

    private Task Install()
    {
        return Busy(async () =>
        {
            UpdateInfo? update = Licensing.PendingUpdate;
            if (update is null)
            {
                return;
            }

            try
            {
                // Progress was created on the UI thread, so its callback updates the text there.
                // The fraction p of 0.374 shows as "37%".
                var progress = new Progress<double>(p => _updateText.Text =
                    $"Downloading version {update.Version}… {p * 100:0}%");
                // The path returned is where the download was saved. LaunchInstaller receives it
                // along with the same UpdateInfo.
                string path = await Licensing.Client.DownloadUpdateAsync(update, progress, CancellationToken.None);
                _updateText.Text = "Verified. Installing…";
                Licensing.Client.LaunchInstaller(path, update, "/SILENT /SUPPRESSMSGBOXES /NORESTART", false);
                // The app quits only after the installer starts. A Win32Exception from the launch
                // skips this line and leaves the app running.
                App.QuitForUpdate();
            }
            catch (UpdateVerificationException ex)
            {
                _updateText.Text = ex.Message;
            }
            catch (MintUnreachableException)
            {
                _updateText.Text = "The update could not be downloaded. Nothing was installed.";
            }
            catch (System.ComponentModel.Win32Exception)
            {
                _updateText.Text = "The installer could not be started. Nothing was installed.";
            }
        });
    }

    /// <summary>
    /// These two fields are assigned in the constructor. Render uses _exportCard to show or hide
    /// the export card.
    /// </summary>
    private readonly TextBlock _exportNote;
    private readonly Border _exportCard;
}
