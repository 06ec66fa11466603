/*
 * Checks the two ways a window rectangle is carried onto a display area. Rect takes left, top,
 * right, bottom, and Rect.Sized takes a position and a size.
 */
using Trellis.Core;
using Xunit;

namespace Trellis.Tests;

public class PlacementTests
{
    [Fact]
    public void Relative_keeps_a_windows_share_of_the_area_on_another_display()
    {
        var from = new Rect(0, 0, 1000, 500);
        var to = new Rect(1000, 0, 3000, 1000);

        // The window covers 25–65 % of the source's width and 20–60 % of its height. On the 2000 ×
        // 1000 destination this gives 1000+500=1500 to 1000+1300=2300 across, and 200 to 600 down.
        Assert.Equal(new Rect(1500, 200, 2300, 600), Placer.Relative(new Rect(250, 100, 650, 300), from, to));
        // A source with no width or height maps to the destination's edge, at its full size.
        Assert.Equal(new Rect(1000, 0, 3000, 1000), Placer.Relative(new Rect(500, 0, 900, 400), new Rect(0, 0, 0, 0), to));
    }

    [Fact]
    public void ClampInto_moves_a_rect_inside_and_pins_one_too_large_to_the_top_left()
    {
        var work = new Rect(0, 0, 1000, 800);
        Assert.Equal(new Rect(700, 600, 1000, 800), new Rect(900, 700, 1200, 900).ClampInto(work));
        Assert.Equal(new Rect(0, 0, 1200, 900), Rect.Sized(-50, 30, 1200, 900).ClampInto(work));
    }
}
