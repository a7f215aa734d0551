using System;

namespace Playable.Domain
{
    /// <summary>
    /// An RGBA colour with components from 0 to 1. Colours with equal components are equal. Json.NET
    /// reads it back through the constructor, whose parameters match the properties.
    /// </summary>
    public class Color : IEquatable<Color>
    {
        public Color(float r, float g, float b, float a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public float R { get; }
        public float G { get; }
        public float B { get; }
        public float A { get; }

        public bool Equals(Color other) =>
            other != null && R.Equals(other.R) && G.Equals(other.G) && B.Equals(other.B) && A.Equals(other.A);

        public override bool Equals(object obj) => Equals(obj as Color);

        public override int GetHashCode() => HashCode.Combine(R, G, B, A);

        public override string ToString() => $"R = {R}, G = {G}, B = {B}, A = {A}";
    }
}
