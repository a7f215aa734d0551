using Playable.Application.Files;
using Playable.Application.Licensing;
using Playable.Application.Versioning;
using Playable.Common.Logging;

namespace Playable.Application.About
{
    internal class AboutViewModel : IAboutViewModel
    {
        private readonly IVersionProvider _versionProvider;
        private readonly IBundleInfoProvider _bundleInfoProvider;
        private readonly IUrlLauncher _urlLauncher;
        private readonly IPlatformFileService _platformFileService;

        /// <summary>
        /// One static array serves every instance, and ThirdPartyItems hands out this same array
        /// rather than a copy. Each licence path is relative to the bundle's content and is
        /// resolved only when ShowLicence runs.
        /// </summary>
        private static readonly ThirdPartyItem[] _thirdPartyItems = {
            new ThirdPartyItem(name: "Autofac", description: "Autofac is an IoC container for Microsoft .NET.", licenceBundlePath: "Licenses/Autofac/LICENSE.txt", projectUrl: "https://github.com/autofac/Autofac"),
            new ThirdPartyItem(name: "Bouncy Castle", description: "Bouncy Castle is a cryptography API.", licenceBundlePath: "Licenses/Bouncy Castle/LICENSE.txt", projectUrl: "http://www.bouncycastle.org/"),
            new ThirdPartyItem(name: "Flurl", description: "Flurl is a modern, fluent URL builder and HTTP client library.", licenceBundlePath: "Licenses/Flurl/LICENSE.txt", projectUrl: "https://github.com/tmenier/Flurl"),
            new ThirdPartyItem(name: "Json.NET", description: "Json.NET is a popular high-performance JSON framework for .NET.", licenceBundlePath: "Licenses/Json.NET/LICENSE.txt", projectUrl: "https://github.com/JamesNK/Newtonsoft.Json"),
            new ThirdPartyItem(name: "Lame", description: "LAME is a high quality MPEG Audio Layer III (MP3) encoder.", licenceBundlePath: "Licenses/Lame/LICENSE.txt", projectUrl: "http://www.mp3dev.org/"),
            new ThirdPartyItem(name: "Prism", description: "Prism is a framework for building loosely coupled applications.", licenceBundlePath: "Licenses/Prism/LICENSE.txt", projectUrl: "https://github.com/PrismLibrary/Prism"),
            new ThirdPartyItem(name: "ThemeKit", description: "ThemeKit is a lightweight theming library.", licenceBundlePath: "Licenses/ThemeKit/LICENSE.txt", projectUrl: "https://github.com/luckymarmot/ThemeKit"),
            new ThirdPartyItem(name: "Xamarin", description: "Bridges the worlds of .NET with the native APIs of macOS, iOS, tvOS, and watchOS.", licenceBundlePath: "Licenses/Xamarin/LICENSE.txt", projectUrl: "https://github.com/xamarin/xamarin-macios"),
            new ThirdPartyItem(name: "Xamarin.Forms", description: "An open-source framework for building iOS, Android, and Windows apps.", licenceBundlePath: "Licenses/Xamarin.Forms/LICENSE.txt", projectUrl: "https://github.com/xamarin/Xamarin.Forms")
        };

        public AboutViewModel(IVersionProvider versionProvider, IBundleInfoProvider bundleInfoProvider, IUrlLauncher urlLauncher,
            IPlatformFileService platformFileService)
        {
            _versionProvider = versionProvider;
            _bundleInfoProvider = bundleInfoProvider;
            _urlLauncher = urlLauncher;
            _platformFileService = platformFileService;
        }

        public string AppName => _bundleInfoProvider.BundleName;

        /// <summary>
        /// Prefixes the provider's combined version and build text, so version 2.1.0 with build 345
        /// displays as Version 2.1.0 (345).
        /// </summary>
        public string VersionString => "Version " + _versionProvider.VersionAndBuildString;

        public string CopyrightNotice => _bundleInfoProvider.HumanReadableCopyright;

        public ThirdPartyItem[] ThirdPartyItems => _thirdPartyItems;

        public void ShowLicence(ThirdPartyItem thirdPartyItem)
        {
            // The item's relative licence path is turned into a full path inside the bundle before
            // opening. The result goes to OpenFile without checking that the file exists.
            var path = _bundleInfoProvider.GetBundleContentFilePath(thirdPartyItem.LicenceBundlePath);
            _platformFileService.OpenFile(path);
        }

        public void ShowProject(ThirdPartyItem thirdPartyItem)
        {
            // The project URL goes straight to the launcher with no validation or rewriting.
            _urlLauncher.Launch(thirdPartyItem.ProjectUrl);
        }
    }
}
