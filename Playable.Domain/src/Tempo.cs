/*
 * An immutable tempo stored as a multiplying factor. Percentage and FromPercentage convert through
 * DecimalExtensions, and Add returns a new tempo whose factor is the sum of both factors.
 */
using Playable.Common;

namespace Playable.Domain
{
    public struct Tempo
    {
        public static Tempo FromPercentage(decimal percentage) =>  FromFactor(DecimalExtensions.PercentageToFactor(percentage));

        public static Tempo FromFactor(decimal factor) => new Tempo(factor);

        private Tempo(decimal factor)
        {
            Factor = factor;
        }

        public decimal Factor { get; }
        public decimal Percentage => DecimalExtensions.FactorToPercentage(Factor);

        public Tempo Add(Tempo tempo) => new Tempo(Factor + tempo.Factor);

        public override string ToString() => $"Factor = {Factor}, Percentage = {Percentage}";
    }
}
