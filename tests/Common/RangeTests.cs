/*
 * Covers the numeric helpers: DoubleRange membership, length and equality, Constrain.InRange
 * clamping for int, long and decimal, and Increment.NextValue stepping to multiples of 5.
 */
using Playable.Common;
using Xunit;

namespace Playable.Tests.Common
{
    public class RangeTests
    {
        [Theory]
        [InlineData(1.0, true)]
        [InlineData(3.0, true)]
        [InlineData(2.0, true)]
        [InlineData(0.999, false)]
        [InlineData(3.001, false)]
        public void DoubleRange_contains_both_ends(double value, bool contains)
        {
            // With ends 1 and 3, both ends count as inside, 0.999 and 3.001 fall outside, and
            // Length is 3 − 1 = 2.
            var range = new DoubleRange(1, 3);

            Assert.Equal(contains, range.Contains(value));
            Assert.Equal(2, range.Length);
        }

        [Fact]
        public void DoubleRanges_with_the_same_ends_are_equal()
        {
            DoubleRange? range = new DoubleRange(1, 3);

            Assert.True(range.Equals(new DoubleRange(1, 3)));
            Assert.False(range.Equals(new DoubleRange(1, 4)));
            Assert.False(range.Equals(null));
        }

        [Theory]
        [InlineData(-1, 0)]
        [InlineData(0, 0)]
        [InlineData(5, 5)]
        [InlineData(9, 9)]
        [InlineData(10, 9)]
        public void InRange_clamps_to_the_bounds(int value, int expected)
        {
            // The same clamp is checked for each type: −1 becomes 0, 10 becomes 9, and values from
            // 0 to 9 stay as they are.
            Assert.Equal(expected, Constrain.InRange(value, 0, 9));
            Assert.Equal(expected, Constrain.InRange<long>(value, 0, 9L));
            Assert.Equal(expected, ((decimal)value).InRange(0m, 9m));
        }

        [Theory]
        [InlineData(12, 1, 15)]
        [InlineData(12, -1, 10)]
        [InlineData(10, 1, 15)]
        [InlineData(10, -1, 5)]
        [InlineData(12, 2, 20)]
        [InlineData(-2.5, 1, 0)]
        public void Increment_moves_to_the_next_multiple_of_the_step(decimal value, int direction, decimal expected)
        {
            // From 12 a step up gives 15 and a step down gives 10; from 10, already a multiple, it
            // moves a whole step to 15 or 5; a direction of 2 from 12 gives 20; −2.5 up gives 0.
            Assert.Equal(expected, Increment.NextValue(value, 5, direction));
        }
    }
}
