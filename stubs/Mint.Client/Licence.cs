// Stand-in for the Mint.Client licence library, which can't be had: the types that Trellis reads,
// with only the members it calls. Nothing here ever grants a licence.

namespace Mint.Client;

public enum LicenceState { NotStarted, Trial, TrialEnded, Expired, Licensed }

/// <summary>A licence held on this PC.</summary>
public sealed record Licence
{
    /// <summary>Versions released up to this date are covered.</summary>
    public DateTime UpdatesUntil { get; init; }

    /// <summary>How long it works without reaching the licence server; null for always.</summary>
    public DateTimeOffset? OfflineUntil { get; init; }
}

/// <summary>What the licence allows now, and why; two are the same status when their values are.</summary>
public sealed record LicenceStatus
{
    public LicenceState State { get; init; }
    public bool CanRun { get; init; }
    public string Message { get; init; } = "";
    /// <summary>A licence file was found on this PC and was not genuine.</summary>
    public bool LicenceFileRejected { get; init; }
    public Licence? Licence { get; init; }
}

public sealed record ActivationResult(bool Success, LicenceStatus Status, string Message);

public enum CheckOutcome { Confirmed, Unreachable, Rejected }

public sealed record CheckResult(LicenceStatus Status, CheckOutcome Outcome);

/// <summary>A newer version; Size is in bytes.</summary>
public sealed record UpdateInfo(string Version, long Size, string Notes);

public sealed record UpdateCheck(UpdateInfo? Update, bool Entitled, string LatestVersion, string RenewUrl);

/// <summary>A downloaded update did not pass verification.</summary>
public sealed class UpdateVerificationException(string message) : Exception(message);

/// <summary>The licence or update server could not be reached.</summary>
public sealed class MintUnreachableException(string message) : Exception(message);
