namespace Playable.Application.Versioning
{
    public interface IBundleInfoProvider
    {
        string BundleName { get; }

        string BundleShortVersionString { get; }

        string BundleVersion { get; }

        string HumanReadableCopyright { get; }

        /// <summary>
        /// Resolves a path relative to the bundle's contents.
        /// </summary>
        string GetBundleContentFilePath(string bundlePath);
    }
}
