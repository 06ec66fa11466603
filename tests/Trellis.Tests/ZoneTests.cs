/*
 * Checks ZoneMath and its helpers. Rects turns a layout's zones into pixel rectangles on a
 * display. Hit, Grow, Nearest and Union then work on such rectangles, and most tests use the
 * shared 2 × 2 Grid in pixels. Zone sizes are given on a fixed scale: Grid(3,1) widths add up to
 * 10000, and a full zone runs from 0 to 10000.
 */
using Trellis.Core;
using Xunit;

namespace Trellis.Tests;

public class ZoneTests
{
    // A 2 × 2 grid with a 10 px gap: 0 top left, 1 top right, 2 bottom left, 3 bottom right.
    static readonly Rect[] Grid =
    [
        new(0, 0, 495, 495), new(505, 0, 1000, 495),
        new(0, 505, 495, 1000), new(505, 505, 1000, 1000),
    ];

    [Fact]
    public void Rects_take_the_scaled_gap_between_zones_and_the_margin_at_the_edges()
    {
        // A second display at 150 %: gap 8 and margin 10 become 12 and 15 pixels.
        var mon = new Mon(1, "b", "B", new Rect(1920, 0, 3840, 1080), new Rect(1920, 0, 3840, 1040), 144, false, 2);
        var layout = new ZoneLayout { Zones = Templates.Grid(2, 1), Gap = 8, Margin = 10 };

        // 144 against 96 is the 1.5 scale. The work area runs from 1920 to 3840 across and 0 to
        // 1040 down. With the margin it becomes 1935..3825 by 15..1025. The 1890 px width, less
        // the 12 px gap, splits into 939 for each zone, giving 1935..2874 and 2886..3825.
        var rects = ZoneMath.Rects(layout, mon);

        Assert.Equal([new Rect(1935, 15, 2874, 1025), new Rect(2886, 15, 3825, 1025)], rects);
    }

    [Fact]
    public void Rects_keep_a_zone_one_pixel_wide_when_the_margins_meet()
    {
        var mon = new Mon(1, "a", "A", new Rect(0, 0, 100, 100), new Rect(0, 0, 100, 100), 96, true, 1);
        var layout = new ZoneLayout { Zones = [new Zone(0, 0, 10000, 10000)], Margin = 60 };

        // The 60 px margins on a 100 px area leave no room. The zone keeps its left and top edges
        // at the margin and is one pixel wide.
        Assert.Equal(new Rect(60, 60, 61, 61), ZoneMath.Rects(layout, mon)[0]);
    }

    /// <summary>
    /// With a reach of 30: at (490, 200) the point is 15 px from zone 1's edge. At (500, 200) it is
    /// 5 px from zones 0 and 1, and it gets zone 1 alone. At (1100, 200) it is 100 px beyond zone
    /// 1.
    /// </summary>
    [Theory]
    [InlineData(200, 200, new[] { 0 })]          // well inside a zone
    [InlineData(490, 200, new[] { 0, 1 })]       // inside, near the gap: spans the neighbour
    [InlineData(490, 490, new[] { 0, 1, 2, 3 })] // inside, near the corner: all four
    [InlineData(500, 200, new[] { 1 })]          // in the gap: the nearest zone alone
    [InlineData(1100, 200, new int[0])]          // out of reach of every zone
    public void Hit_picks_the_zone_under_the_point_and_those_within_reach(int x, int y, int[] zones)
        => Assert.Equal(zones, ZoneMath.Hit(Grid, x, y, 30));

    [Fact]
    public void Hit_prefers_the_smallest_zone_containing_the_point()
    {
        Rect[] nested = [new(0, 0, 1000, 1000), new(400, 400, 600, 600)];
        // With a reach of 0 the point lies inside both zones, and the smaller zone 1 wins.
        Assert.Equal([1], ZoneMath.Hit(nested, 500, 500, 0));
    }

    [Fact]
    public void Grow_adds_the_nearest_zones_beyond_the_union_on_that_side()
    {
        // Grow gives only the zones it adds, never the ones already selected. It returns nothing
        // when no zone lies beyond the selection on that side.
        Assert.Equal([1], ZoneMath.Grow(Grid, [0], 1, 0));
        Assert.Equal([2], ZoneMath.Grow(Grid, [0], 0, 1));
        Assert.Equal([2, 3], ZoneMath.Grow(Grid, [0, 1], 0, 1));
        Assert.Empty(ZoneMath.Grow(Grid, [1], 1, 0));
        Assert.Empty(ZoneMath.Grow(Grid, [0], -1, 0));
    }

    [Fact]
    public void Grow_takes_a_ragged_row_within_four_pixels_together()
    {
        Rect[] ragged = [new(0, 0, 500, 500), new(510, 0, 1000, 250), new(513, 250, 1000, 500), new(520, 0, 600, 500)];
        // Zone 2 starts 3 px after zone 1, so it joins zone 1. Zone 3 starts 10 px after zone 1,
        // so it is left out.
        Assert.Equal([1, 2], ZoneMath.Grow(ragged, [0], 1, 0));
    }

    [Fact]
    public void Nearest_is_the_largest_overlap_else_the_closest_zone()
    {
        // This overlaps zone 0 by 395 × 300 and zone 1 by only 95 × 300.
        Assert.Equal(0, ZoneMath.Nearest(Grid, new Rect(100, 100, 600, 400)));
        Assert.Equal(1, ZoneMath.Nearest(Grid, new Rect(2000, 100, 2100, 200)));
        // Equal overlaps go to the earlier zone.
        Assert.Equal(0, ZoneMath.Nearest(Grid, new Rect(395, 0, 605, 100)));
        // With no zones, Nearest returns -1.
        Assert.Equal(-1, ZoneMath.Nearest([], new Rect(0, 0, 10, 10)));
    }

    [Fact]
    public void Union_bounds_the_zones_and_skips_indexes_out_of_range()
    {
        Assert.Equal(new Rect(0, 0, 1000, 1000), ZoneMath.Union(Grid, [0, 3]));
        // The indexes 7 and -1 are ignored, so the union is zone 1 alone.
        Assert.Equal(Grid[1], ZoneMath.Union(Grid, [1, 7, -1]));
        Assert.True(ZoneMath.Union(Grid, []).Empty);
    }

    [Fact]
    public void Grid_fills_the_space_row_by_row_without_gaps_or_overlaps()
    {
        var thirds = Templates.Grid(3, 1);
        Assert.Equal([0, 3333, 6666], thirds.Select(z => z.X));
        // 10000 / 3 rounds down to 3333, and the last column takes the remainder, 3334, so the
        // widths add up to 10000.
        Assert.Equal([3333, 3333, 3334], thirds.Select(z => z.W));
        Assert.All(thirds, z => Assert.Equal((0, ZoneLayout.Full), (z.Y, z.H)));

        var quarters = Templates.Grid(2, 2);
        Assert.Equal([(0, 0), (5000, 0), (0, 5000), (5000, 5000)], quarters.Select(z => (z.X, z.Y)));
    }

    [Fact]
    public void HotkeyFor_gives_a_stored_override_before_the_default()
    {
        var s = new Settings();
        Assert.Equal("Win+Alt+C", s.HotkeyFor(Act.Centre));
        // Layout1 has no default shortcut.
        Assert.Equal("", s.HotkeyFor(Act.Layout1));

        s.Hotkeys["Centre"] = "Ctrl+Alt+C";
        s.Hotkeys["NextZone"] = "";
        Assert.Equal("Ctrl+Alt+C", s.HotkeyFor(Act.Centre));
        // A cleared shortcut stays cleared rather than falling back to its default.
        Assert.Equal("", s.HotkeyFor(Act.NextZone));
    }
}
