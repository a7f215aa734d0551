/*
 * SKU codes stored in the 16-bit payload field; with no zero member, SkuMin is 1.
 */
namespace BrivoTro.Licensing {
    public enum Sku : ushort {
        PlayablePersonal = 1,
        PlayableCommercial = 2
    }
}
