// Stand-in for Mono.Android's Android.Graphics.Color, written only for what the app calls.
namespace Android.Graphics;

public struct Color
{
    public Color(int argb) : this((argb >> 16) & 0xFF, (argb >> 8) & 0xFF, argb & 0xFF, (argb >> 24) & 0xFF) { }
    public Color(int r, int g, int b, int a) => (R, G, B, A) = ((byte)r, (byte)g, (byte)b, (byte)a);

    public byte A { get; }
    public byte R { get; }
    public byte G { get; }
    public byte B { get; }

    public int ToArgb() => A << 24 | R << 16 | G << 8 | B;
    public override string ToString() => "#" + ToArgb().ToString("X8");
}
