using System.Runtime.InteropServices;

namespace Trellis.Core;

/// <summary>
/// Sequential int fields in Win32 RECT order, so it can be passed directly to calls such as
/// GetWindowRect.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public readonly record struct Rect(int L, int T, int R, int B)
{
    public int W => R - L;
    public int H => B - T;
    /// <summary>
    /// Integer division rounds the centre toward zero.
    /// </summary>
    public int Cx => (L + R) / 2;
    public int Cy => (T + B) / 2;

    public static Rect Sized(int x, int y, int w, int h) => new(x, y, x + w, y + h);

    /// <summary>Insets on all four sides; positive shrinks.</summary>
    public Rect Inset(int d) => new(L + d, T + d, R - d, B - d);
    public Rect Outset(int d) => new(L - d, T - d, R + d, B + d);

    /// <summary>
    /// Right and bottom edges are exclusive.
    /// </summary>
    public bool Contains(int x, int y) => x >= L && x < R && y >= T && y < B;
    public bool Overlaps(Rect o) => L < o.R && R > o.L && T < o.B && B > o.T;
    public bool Inside(Rect o) => L >= o.L && T >= o.T && R <= o.R && B <= o.B;

    /// <summary>Move this rectangle (of size W×H) so it lies wholly within <paramref name="area"/>.</summary>
    public Rect ClampInto(Rect area)
    {
        // When the rectangle is wider or taller than the area, the left or top edge wins.
        int x = Math.Max(area.L, Math.Min(L, area.R - W));
        int y = Math.Max(area.T, Math.Min(T, area.B - H));
        return Sized(x, y, W, H);
    }
}
