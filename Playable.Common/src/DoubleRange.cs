namespace Playable.Common
{
    /// <summary>
    /// An immutable range of doubles, such as a time selection in seconds. Equal start and end
    /// values make equal ranges.
    /// </summary>
    public readonly struct DoubleRange
    {
        public DoubleRange(double start, double end)
        {
            Start = start;
            End = end;
        }

        public double Start { get; }
        public double End { get; }
        public double Length => End - Start;

        /// <summary>
        /// Both ends are inside the range.
        /// </summary>
        public bool Contains(double value) => value >= Start && value <= End;

        public override string ToString() => $"{Start} - {End}";
    }
}
