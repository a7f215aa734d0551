// Stands in for CoreGraphics' geometry structs (CGPoint, CGSize, CGRect) and CGColor.
using System;

namespace CoreGraphics
{
    public partial struct CGPoint : IEquatable<CGPoint>
    {
        public CGPoint(nfloat x, nfloat y) { X = x; Y = y; }
        public CGPoint(double x, double y) { X = (nfloat)x; Y = (nfloat)y; }
        public nfloat X { get; set; }
        public nfloat Y { get; set; }
        public static readonly CGPoint Empty;
        public bool Equals(CGPoint other) => X == other.X && Y == other.Y;
        public override bool Equals(object obj) => obj is CGPoint other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(X, Y);
        public static bool operator ==(CGPoint a, CGPoint b) => a.Equals(b);
        public static bool operator !=(CGPoint a, CGPoint b) => !a.Equals(b);
        public override string ToString() => $"{{X={X}, Y={Y}}}";
    }

    public partial struct CGSize : IEquatable<CGSize>
    {
        public CGSize(nfloat width, nfloat height) { Width = width; Height = height; }
        public CGSize(double width, double height) { Width = (nfloat)width; Height = (nfloat)height; }
        public nfloat Width { get; set; }
        public nfloat Height { get; set; }
        public static readonly CGSize Empty;
        public bool Equals(CGSize other) => Width == other.Width && Height == other.Height;
        public override bool Equals(object obj) => obj is CGSize other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(Width, Height);
        public static bool operator ==(CGSize a, CGSize b) => a.Equals(b);
        public static bool operator !=(CGSize a, CGSize b) => !a.Equals(b);
        public override string ToString() => $"{{Width={Width}, Height={Height}}}";
    }

    public partial struct CGRect : IEquatable<CGRect>
    {
        public CGRect(nfloat x, nfloat y, nfloat width, nfloat height) { X = x; Y = y; Width = width; Height = height; }
        public CGRect(double x, double y, double width, double height) : this((nfloat)x, (nfloat)y, (nfloat)width, (nfloat)height) { }
        public CGRect(CGPoint location, CGSize size) : this(location.X, location.Y, size.Width, size.Height) { }
        public nfloat X { get; set; }
        public nfloat Y { get; set; }
        public nfloat Width { get; set; }
        public nfloat Height { get; set; }
        /// <summary>
        /// Location and Size are read-only here, whereas Xamarin's CGRect lets both be set; set X,
        /// Y, Width and Height instead.
        /// </summary>
        public CGPoint Location => new CGPoint(X, Y);
        public CGSize Size => new CGSize(Width, Height);
        public nfloat Left => X;
        public nfloat Right => X + Width;
        public nfloat Top => Y;
        public nfloat Bottom => Y + Height;
        public bool Contains(CGPoint point) => point.X >= X && point.X < X + Width && point.Y >= Y && point.Y < Y + Height;
        public static readonly CGRect Empty;
        public bool Equals(CGRect other) => X == other.X && Y == other.Y && Width == other.Width && Height == other.Height;
        public override bool Equals(object obj) => obj is CGRect other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(X, Y, Width, Height);
        public static bool operator ==(CGRect a, CGRect b) => a.Equals(b);
        public static bool operator !=(CGRect a, CGRect b) => !a.Equals(b);
        public override string ToString() => $"{{X={X}, Y={Y}, Width={Width}, Height={Height}}}";
    }

    public partial class CGColor
    {
        public CGColor(nfloat red, nfloat green, nfloat blue) : this(red, green, blue, 1) { }
        public CGColor(nfloat red, nfloat green, nfloat blue, nfloat alpha) { Components = new[] { red, green, blue, alpha }; }
        public nfloat[] Components { get; }
        public nfloat Alpha => Components[3];
    }
}
