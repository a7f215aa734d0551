// Stands in for CoreText's string attributes, kept as plain values.
namespace CoreText
{
    public enum CTUnderlineStyle { None = 0, Single = 1, Thick = 2, Double = 9 }

    public partial class CTStringAttributes
    {
        public bool ForegroundColorFromContext { get; set; }
        public CTUnderlineStyle? UnderlineStyle { get; set; }
    }
}
