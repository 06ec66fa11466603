/*
 * Edge arithmetic and an overlap test for Rect, laid out sequentially for native calls.
 */
using System.Runtime.InteropServices;

namespace Trellis.Core;

[StructLayout(LayoutKind.Sequential)]
public readonly partial struct Rect
{
    /// <summary>Insets on all four sides; positive shrinks.</summary>
    public Rect Inset(int d) => new(L + d, T + d, R - d, B - d);
    /// <summary>
    /// The mirror of Inset, so Outset(d) equals Inset(-d).
    /// </summary>
    public Rect Outset(int d) => new(L - d, T - d, R + d, B + d);

    /// <summary>
    /// Strict comparisons: rects sharing only an edge (R == o.L) do not overlap.
    /// </summary>
    public bool Overlaps(Rect o) => L < o.R && R > o.L && T < o.B && B > o.T;
}
