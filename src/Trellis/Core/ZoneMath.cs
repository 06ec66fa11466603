using System;
using System.Collections.Generic;
using System.Linq;

namespace Trellis.Core;

public static class ZoneMath
{
    /// <summary>Absolute pixel rects from fractional entries (ten-thousandths of the work area),
    /// inset by half the gap toward neighbouring zones and by the margin at the work-area edges.</summary>
    public static Rect[] Rects(ZoneLayout layout, Mon m)
    {
        int gap = m.Px(layout.Gap), margin = m.Px(layout.Margin);
        Rect w = m.Work;
        return layout.Zones.Select(z =>
        {
            // Entries at or below 0 touch the work-area edge and take the margin. Interior edges
            // take half the gap, rounded up on the leading side, so that neighbours end up exactly
            // gap apart. For example, gap 5 gives +3 here and -2 on the facing edge.
            int l = z.X <= 0 ? w.L + margin : w.L + (int)Math.Round((double)z.X * w.W / ZoneLayout.Full) + (gap + 1) / 2;
            int t = z.Y <= 0 ? w.T + margin : w.T + (int)Math.Round((double)z.Y * w.H / ZoneLayout.Full) + (gap + 1) / 2;
            int r = z.Right >= ZoneLayout.Full ? w.R - margin : w.L + (int)Math.Round((double)z.Right * w.W / ZoneLayout.Full) - gap / 2;
            int b = z.Bottom >= ZoneLayout.Full ? w.B - margin : w.T + (int)Math.Round((double)z.Bottom * w.H / ZoneLayout.Full) - gap / 2;
            // Forcing at least 1px of width and height keeps a zone non-empty when gaps or margins
            // exceed its span. Without it, Union and Area would treat the zone as absent.
            return new Rect(l, t, Math.Max(r, l + 1), Math.Max(b, t + 1));
        }).ToArray();
    }

    /// <summary>Bounding union of the looked-up rects.</summary>
    public static Rect Union(Rect[] rects, IEnumerable<int> zones)
    {
        // The default rect is empty, so the first valid zone replaces it. Out-of-range indices are
        // skipped, and an empty set yields an empty rect.
        Rect u = default;
        foreach (int i in zones)
            if (i >= 0 && i < rects.Length) u = u.Union(rects[i]);
        return u;
    }

    /// <summary>The zone a window belongs to: the first zone with the largest intersection area;
    /// with no overlap at all, the zone closest to the window's center (-1 only for an empty list).</summary>
    public static int Nearest(Rect[] rects, Rect window)
    {
        int best = -1;
        long bestArea = 0;
        for (int i = 0; i < rects.Length; i++)
        {
            long area = rects[i].Intersect(window).Area;
            // The strict > keeps the earlier zone on ties and ignores zero-area touches. Best
            // therefore stays -1 unless some zone truly overlaps.
            if (area > bestArea) { bestArea = area; best = i; }
        }
        if (best >= 0) return best;

        int dist = int.MaxValue;
        for (int i = 0; i < rects.Length; i++)
        {
            int d = rects[i].Distance(window.Cx, window.Cy);
            if (d < dist) { dist = d; best = i; }
        }
        return best;
    }

    /// <summary>
    /// Zones picked by a point. Outside every zone: the nearest zone within reach, or none.
    /// Inside a zone (the smallest one containing the point): that zone, together with every
    /// other zone within reach that does not contain the point, sorted by index.
    /// </summary>
    public static List<int> Hit(Rect[] rects, int x, int y, int reach)
    {
        var hits = new List<int>();
        int inside = -1;
        for (int i = 0; i < rects.Length; i++)
        {
            int d = rects[i].Distance(x, y);
            // Among nested or overlapping zones, the smallest one containing the point wins. Ties
            // go to the lower index.
            if (d == 0 && (inside < 0 || rects[i].Area < rects[inside].Area)) inside = i;
            if (d <= reach) hits.Add(i);
        }
        if (inside < 0)
            return hits.Count > 0
                ? new() { hits.OrderBy(i => rects[i].Distance(x, y)).First() }
                : new();

        // Zones that also contain the point are excluded. Only zones merely within reach, such as
        // across a gap or at a corner, join the inside zone.
        var corners = hits.Where(i => i != inside && rects[i].Distance(x, y) > 0).ToList();
        if (corners.Count == 0) return new() { inside };
        corners.Add(inside);
        corners.Sort();
        return corners;
    }

    /// <summary>
    /// Push outward from a merged zone: the zones outside the set that share a span with the
    /// union across the push axis (horizontal when dx is nonzero, vertical otherwise) and lie
    /// beyond it on that side, keeping all of those at the nearest distance (4px tolerance).
    /// </summary>
    public static List<int> Grow(Rect[] rects, List<int> have, int dx, int dy)
    {
        Rect u = Union(rects, have);
        var gaps = new List<(int i, int gap)>();
        for (int i = 0; i < rects.Length; i++)
        {
            if (have.Contains(i)) continue;
            Rect z = rects[i];
            // Spans are compared on half-open edges, so rects that only touch do not share.
            bool shareY = Math.Min(z.B, u.B) > Math.Max(z.T, u.T);
            bool shareX = Math.Min(z.R, u.R) > Math.Max(z.L, u.L);
            if (dx != 0 ? !shareY : !shareX) continue;

            int gap = dx > 0 ? z.L - u.R : dx < 0 ? u.L - z.R : dy > 0 ? z.T - u.B : u.T - z.B;
            // Zones overlapping the union by more than 4px lie on it, not beyond it.
            if (gap < -4) continue;           // genuine overlap
            gaps.Add((i, gap));
        }
        // Zones within 4px of the nearest distance are added, whatever their order, so a ragged
        // row of neighbours is added together.
        int best = gaps.Count > 0 ? gaps.Min(g => g.gap) : 0;
        return gaps.Where(g => g.gap - best <= 4).Select(g => g.i).ToList();
    }
}
