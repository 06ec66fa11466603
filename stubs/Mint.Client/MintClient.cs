// Stand-in for the client of the licence server, which can't be had. It always refuses: there is
// no licence on a fresh PC and none can be activated, a check is rejected, the update server is
// out of reach and a deactivation does not go through. No key, option or date changes that.

using System.Diagnostics;

namespace Mint.Client;

public sealed class MintClient
{
    /// <summary>The licence state on this PC: never started, so Trellis may not run.</summary>
    public LicenceStatus Status { get; } = new()
    {
        State = LicenceState.NotStarted,
        CanRun = false,
        Message = "There is no licence on this PC.",
    };

    public Task<ActivationResult> ActivateAsync(string key, CancellationToken token)
        => Task.FromResult(new ActivationResult(false, Status, "This licence key could not be activated."));

    public Task<CheckResult> RefreshAsync(bool force, CancellationToken token)
        => Task.FromResult(new CheckResult(Status, CheckOutcome.Rejected));

    public Task<bool> DeactivateAsync(CancellationToken token) => Task.FromResult(false);

    public Task<UpdateCheck> CheckForUpdateAsync(CancellationToken token)
        => Task.FromException<UpdateCheck>(new MintUnreachableException("The update server could not be reached."));

    public Task<string> DownloadUpdateAsync(UpdateInfo update, IProgress<double> progress, CancellationToken token)
        => Task.FromException<string>(new MintUnreachableException("The update server could not be reached."));

    /// <summary>Starts a downloaded installer with the given arguments, waiting for it if asked.</summary>
    public void LaunchInstaller(string path, UpdateInfo update, string args, bool wait)
    {
        using var installer = Process.Start(new ProcessStartInfo(path, args) { UseShellExecute = true });
        if (wait) installer?.WaitForExit();
    }
}
