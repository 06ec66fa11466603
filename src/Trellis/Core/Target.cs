namespace Trellis.Core;

/// <summary>
/// Where a window should end up. Used by the workspace item and the rules: somewhere to put it,
/// and on which display.
/// <para>
/// One or more zones, by index into the display's layout. <b>Rect</b> stores an exact pixel
/// rectangle relative to the display, and <b>Frac</b> the same rectangle as fractions. Empty with
/// <see cref="Maximised"/> off means the window keeps the position it arrived with, which is the
/// zone editor's "exact position" choice.
/// </para>
/// </summary>
public sealed class Target
{
    /// <summary>Which display, by its display key.</summary>
    public string Monitor { get; set; } = "";
    public List<int> Zones { get; set; } = new();

    /// <summary>
    /// The rectangle as left, top, width, height, in physical pixels, relative to the display's
    /// own top-left corner.
    /// </summary>
    public int[]? Rect { get; set; }

    /// <summary>
    /// The rectangle again, as <b>Rect</b> gives it, but as fractions: left, top, width and
    /// height over the display's width and height.
    /// </summary>
    public double[]? Frac { get; set; }

    /// <summary>Fill the work area of the target display.</summary>
    public bool Maximised { get; set; }

    /// <summary>
    /// Copies the lists and arrays, so a rule or item can edit its copy without touching the
    /// original.
    /// </summary>
    public Target Clone() => new()
    {
        Monitor = Monitor,
        Zones = new List<int>(Zones),
        Rect = Rect?.ToArray(),
        Frac = Frac?.ToArray(),
        Maximised = Maximised
    };

    /// <summary>
    /// Zone numbers are shown 1-based, so indexes 0 and 1 read "1+2". Zones take precedence over
    /// Maximised.
    /// </summary>
    public string ZoneText => Zones.Count > 0
        ? string.Join("+", Zones.Select(z => z + 1))
        : Maximised ? "maximised"
        : "exact position";
}
