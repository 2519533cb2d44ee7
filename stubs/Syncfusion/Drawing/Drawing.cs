// Stand-in for Syncfusion.Drawing: the point, size, rectangle and colour values the PDF code passes around.
namespace Syncfusion.Drawing
{
    public struct PointF
    {
        public PointF(float x, float y) { X = x; Y = y; }
        public float X { get; set; }
        public float Y { get; set; }
    }

    public struct SizeF
    {
        public SizeF(float width, float height) { Width = width; Height = height; }
        public float Width { get; set; }
        public float Height { get; set; }
    }

    public struct RectangleF
    {
        public RectangleF(float x, float y, float width, float height) { X = x; Y = y; Width = width; Height = height; }
        public float X { get; set; }
        public float Y { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
        public float Left => X;
        public float Top => Y;
        public float Right => X + Width;
        public float Bottom => Y + Height;
    }

    public struct Color
    {
        public Color(byte a, byte r, byte g, byte b) { A = a; R = r; G = g; B = b; }
        public byte A { get; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }

        public static Color FromArgb(int alpha, int red, int green, int blue) => new((byte)alpha, (byte)red, (byte)green, (byte)blue);
        public static Color FromArgb(int red, int green, int blue) => FromArgb(255, red, green, blue);

        public static Color Transparent => new(0, 255, 255, 255);
        public static Color Black => new(255, 0, 0, 0);
        public static Color White => new(255, 255, 255, 255);
        public static Color DarkGray => new(255, 169, 169, 169);
        public static Color DarkRed => new(255, 139, 0, 0);
    }
}
