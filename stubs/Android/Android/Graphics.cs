// Stand-in for the Android host (not on this machine): only the members this app calls.
namespace Android.Graphics;

public readonly struct Color(int r, int g, int b, int a = 255)
{
    public byte R { get; } = (byte)r;
    public byte G { get; } = (byte)g;
    public byte B { get; } = (byte)b;
    public byte A { get; } = (byte)a;

    public static Color White => new(255, 255, 255);

    public int ToArgb() => A << 24 | R << 16 | G << 8 | B;

    public static implicit operator int(Color color) => color.ToArgb();

    public override string ToString() => $"#{ToArgb():X8}";
}

public class PorterDuff
{
    public sealed class Mode
    {
        public static Mode SrcAtop { get; } = new();
        public static Mode SrcIn { get; } = new();
    }
}

public class ColorFilter
{
}

public class PorterDuffColorFilter(Color color, PorterDuff.Mode mode) : ColorFilter
{
    public Color Color { get; } = color;
    public PorterDuff.Mode Mode { get; } = mode;
}

// The stand-in has no image codec: a bitmap keeps the picture it was decoded from and its size.
public sealed class Bitmap : IDisposable
{
    readonly byte[] _data;

    internal Bitmap(byte[] data, int width, int height) => (_data, Width, Height) = (data, width, height);

    public int Width { get; }
    public int Height { get; }

    public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) => new(src._data, dstWidth, dstHeight);

    public bool Compress(CompressFormat format, int quality, Stream stream)
    {
        stream.Write(_data);
        return true;
    }

    public void Dispose()
    {
    }

    public sealed class CompressFormat
    {
        public static CompressFormat Jpeg { get; } = new();
    }
}

public static class BitmapFactory
{
    // Reads the size from a PNG or JPEG header; anything else does not decode (null), as on Android.
    public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
    {
        var b = data.AsSpan(offset, length).ToArray();
        int At(int i) => b[i] << 8 | b[i + 1];
        if (b.Length > 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
            return new Bitmap(b, At(16) << 16 | At(18), At(20) << 16 | At(22));
        for (var i = 2; b.Length > 3 && b[0] == 0xFF && b[1] == 0xD8 && i + 9 < b.Length && b[i] == 0xFF; i += 2 + At(i + 2))
        {
            if (b[i + 1] is >= 0xC0 and <= 0xCF and not 0xC4 and not 0xC8 and not 0xCC)
                return new Bitmap(b, At(i + 7), At(i + 5));
        }
        return null;
    }
}
