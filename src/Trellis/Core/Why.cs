namespace Trellis.Core;

/// <summary>
/// Check returns the first reason found in its own test order; only Ok means manage.
/// </summary>
public enum Why
{
    Ok,
    NotAWindow,  // no hwnd, not visible, a child control
    System,      // shell, our own process
    Popup,       // tooltip, menu, drop-down
    FullScreen,  // covers its monitor: a game or presentation
    Excluded,    // named in the config
    Elevated,    // needs to be admin to move it and we are not
    NotListed,   // not in the sandbox's list
    TooSmall,    // too small to be a window a person works in
}
