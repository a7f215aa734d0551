/*
 * Immutable description of one bundled third-party component, all fixed at construction: display
 * name, short description, licence file path relative to the bundle contents, and project web
 * address.
 */
namespace Playable.Application.About
{
    public class ThirdPartyItem
    {
        public ThirdPartyItem(string name, string description, string licenceBundlePath, string projectUrl)
        {
            Name = name;
            Description = description;
            LicenceBundlePath = licenceBundlePath;
            ProjectUrl = projectUrl;
        }

        public string Name { get; }
        public string Description { get; }
        public string LicenceBundlePath { get; }
        public string ProjectUrl { get; }
    }
}
