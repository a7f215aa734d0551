namespace Playable.Application.About
{
    /// <summary>
    /// Data for the About window, including licence and project links for each third-party item.
    /// </summary>
    public interface IAboutViewModel
    {
        string AppName { get; }
        string VersionString { get; }
        string CopyrightNotice { get; }
        ThirdPartyItem[] ThirdPartyItems { get; }
        void ShowLicence(ThirdPartyItem thirdPartyItem);
        void ShowProject(ThirdPartyItem thirdPartyItem);
    }
}
