/*
 * Supplies the zone editor's named starting layouts in the 10 000-unit space. Each entry holds a
 * factory, so every call returns new Zone objects that can be edited freely. Most of the layouts
 * are equal grids built by Grid.
 */
namespace Trellis.Core;

/// <summary>
/// Starting points for the zone editor, in the same 10 000 by 10 000 space as every layout.
/// </summary>
public static class Templates
{
    public static readonly (string Name, Func<List<Zone>> Make)[] All =
    {
        ("Halves",       () => Grid(2, 1)),
        ("Thirds",       () => Grid(3, 1)),
        ("Quarters",     () => Grid(2, 2)),
        ("Wide centre",  () => new List<Zone> { new(0, 0, 2500, F), new(2500, 0, 5000, F), new(7500, 0, 2500, F) }),
        ("Main and stack", () => new List<Zone> { new(0, 0, 6500, F), new(6500, 0, 3500, 3333), new(6500, 3333, 3500, 3334), new(6500, 6667, 3500, 3333) }),
        ("Two rows",     () => Grid(1, 2)),
        ("Grid 3 × 2",   () => Grid(3, 2)),
    };

    private const int F = ZoneLayout.Full;

    public static List<Zone> Grid(int columns, int rows)
    {
        var zones = new List<Zone>();
        // Edges are F times index over count, and sizes are the differences between edges, so the
        // cells tile exactly: three columns give edges 0, 3333, 6666 and 10000, and widths 3333,
        // 3333 and 3334.
        for (var r = 0; r < rows; r++)
        for (var c = 0; c < columns; c++)
            zones.Add(new Zone(F * c / columns, F * r / rows,
                F * (c + 1) / columns - F * c / columns,
                F * (r + 1) / rows - F * r / rows));
        return zones;
    }

    public static List<Zone> ByName(string name)
        => All.First(t => t.Name == name).Make();
}
