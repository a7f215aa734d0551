namespace Playable.Common
{
    public static class DecimalExtensions
    {
        /// <summary>
        /// 100 percent is a factor of 1.
        /// </summary>
        public static decimal PercentageToFactor(this decimal percentage) => percentage / 100m;

        public static decimal FactorToPercentage(this decimal factor) => factor * 100m;
    }
}
