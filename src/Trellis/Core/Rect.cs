using System;
using System.Diagnostics.CodeAnalysis;

namespace Trellis.Core;

/// <summary>Pixel rectangle, half-open [L,R)·[T,B). Right/Bottom are exclusive —
/// the gap model is explicit midpoint-half margins, not subtract-one arithmetic.</summary>
public readonly partial struct Rect(int l, int t, int r, int b) : IEquatable<Rect>
{
    public readonly int L = l, T = t, R = r, B = b;
    public int W => R - L;
    public int H => B - T;
    /// <summary>
    /// Inverted rects from Intersect count as empty, so their Area is 0.
    /// </summary>
    public bool Empty => R <= L || B <= T;
    public int Cx => L + W / 2;
    public int Cy => T + H / 2;
    /// <summary>
    /// The widening to long avoids overflow for large rects, since W*H can exceed int.
    /// </summary>
    public long Area => Empty ? 0 : (long)W * H;

    public static Rect Sized(int l, int t, int w, int h) => new(l, t, l + w, t + h);

    public bool Contains(int x, int y) => x >= L && x < R && y >= T && y < B;
    public bool Inside(Rect outer) => L >= outer.L && T >= outer.T && R <= outer.R && B <= outer.B;
    public Rect Intersect(Rect o) => new(Math.Max(L, o.L), Math.Max(T, o.T), Math.Min(R, o.R), Math.Min(B, o.B));
    /// <summary>
    /// Empty operands are ignored so that a default rect can seed a running union.
    /// </summary>
    public Rect Union(Rect o) => Empty ? o : o.Empty ? this
        : new(Math.Min(L, o.L), Math.Min(T, o.T), Math.Max(R, o.R), Math.Max(B, o.B));

    /// <summary>Chebyshev distance from a point to this rect (0 if inside).</summary>
    public int Distance(int x, int y) =>
        Math.Max(Math.Max(L - x, x - (R - 1)), Math.Max(Math.Max(T - y, y - (B - 1)), 0));

    /// <summary>Shift the minimum amount to fit inside outer, keeping the size; a rect larger
    /// than outer is pinned to its top-left corner.</summary>
    public Rect ClampInto(Rect outer)
    {
        int l = L, t = T;
        // The far edges are clamped first and the near edges second. When the rect is larger than
        // outer, the near-edge clamp wins and pins it at L,T.
        if (l + W > outer.R) l = outer.R - W;
        if (t + H > outer.B) t = outer.B - H;
        if (l < outer.L) l = outer.L;
        if (t < outer.T) t = outer.T;
        return Sized(l, t, W, H);
    }

    public bool Equals(Rect o) => L == o.L && T == o.T && R == o.R && B == o.B;
    public override bool Equals([NotNullWhen(true)] object? o) => o is Rect r && Equals(r);
    public override int GetHashCode() => HashCode.Combine(L, T, R, B);
    public static bool operator ==(Rect a, Rect b) => a.Equals(b);
    public static bool operator !=(Rect a, Rect b) => !a.Equals(b);
    public override string ToString() => $"{L},{T} {W}x{H}";
}
