/*
 * Support periods that AddAppSupportDuration accepts; OneYear is the only member.
 */
namespace BrivoTro.Licensing {
    public enum AppSupportDuration {
        OneYear
    }
}
