using Mint.Client;

namespace Trellis;

/// <summary>
/// The app's view of its licence: the status the Mint client reports, kept here so every page
/// and the engine read the same one. Full is Status.CanRun.
/// </summary>
public static class Licensing
{
    private static SynchronizationContext? _ui;
    private static LicenceStatus _status = new();

    /// <summary>Raised on the UI thread after the status is set.</summary>
    public static event Action? Changed;

    public static MintClient Client { get; private set; } = null!;

    // The store's own addresses are not part of this source: placeholders until they are.
    public const string StoreUrl = "https://example.com/trellis/buy";
    public const string ManageUrl = "https://example.com/trellis/licence";

    public static string Version { get; } = typeof(Licensing).Assembly.GetName().Version?.ToString(3) ?? "";

    /// <summary>An update found by the last check this session, not yet installed.</summary>
    public static UpdateInfo? PendingUpdate { get; set; }

    public static LicenceStatus Status => _status;

    public static bool Full => _status.CanRun;

    /// <summary>Reads the status through the client. Changed is raised on the calling thread's context.</summary>
    public static void Start(MintClient client)
    {
        Client = client;
        _ui = SynchronizationContext.Current;
        Reload();
    }

    /// <summary>Reads the status again from the client, raising Changed when it is a new one.</summary>
    public static void Reload() => Set(Client.Status);

    /// <summary>
    /// Keeps the status and raises Changed when it differs from the one held, so applying an
    /// unchanged status (a refused key) does not redraw the pages and wipe their answers.
    /// </summary>
    public static void Set(LicenceStatus status)
    {
        if (Equals(status, _status)) return;
        _status = status;
        if (_ui is null || SynchronizationContext.Current == _ui) Changed?.Invoke();
        else _ui.Post(_ => Changed?.Invoke(), null);
    }

    public static string ShortLabel(LicenceStatus status) => status.State switch
    {
        LicenceState.Trial => "Trial",
        LicenceState.TrialEnded => "Trial ended",
        LicenceState.Expired => "Licence expired",
        LicenceState.Licensed => "Licensed",
        _ => "No licence",
    };
}
