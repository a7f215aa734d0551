/*
 * An immutable pair of double coordinates, set once through the constructor.
 */
namespace Playable.Common
{
    public readonly struct Point
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }
        public double Y { get; }
    }
}
