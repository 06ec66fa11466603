namespace Trellis.Core;

/// <summary>
/// A layout is one tiling arrangement for a monitor.
/// </summary>
public sealed class ZoneLayout
{
    public long Id { get; set; }
    public string Name { get; set; } = "";

    /// <summary>Tiles fill the whole screen, in user units out of 10 000, so it is not pixels.</summary>
    public List<Zone> Zones { get; set; } = new();

    /// <summary>Gaps between tiles.</summary>
    public int Gap { get; set; }

    public int Margin { get; set; }

    /// <summary>Full coordinate space for the tiles above.</summary>
    public const int Full = 10000;

    /// <summary>
    /// Copies each zone, so editing the clone's zones leaves this layout's zones unchanged.
    /// </summary>
    public ZoneLayout Clone() => new()
    {
        Id = Id,
        Name = Name,
        Zones = Zones.Select(z => z.Clone()).ToList(),
        Gap = Gap,
        Margin = Margin
    };
}

public sealed class Zone
{
    public int X { get; set; }
    public int Y { get; set; }
    public int W { get; set; }
    public int H { get; set; }

    public Zone()
    {
    }

    /// <summary>
    /// Values are in the 0..Full space of the layout, not pixels.
    /// </summary>
    public Zone(int x, int y, int w, int h)
        => (X, Y, W, H) = (x, y, w, h);

    public Zone Clone() => new(X, Y, W, H);

    /// <summary>
    /// Exclusive edges. A zone at X 0 with W 5000 has Right 5000, which is where its neighbour's X
    /// starts.
    /// </summary>
    public int Right => X + W;
    public int Bottom => Y + H;
}
