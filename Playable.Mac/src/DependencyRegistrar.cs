/*
 * Registers the macOS app's own implementations of dialog, view, toolbar, licensing, update and
 * URL-launching interfaces as singletons in the shared dependency container. It then calls the
 * shared application, macOS audio and macOS services registrars, so a single call at startup fills
 * the container for every layer. Call it before anything resolves these interfaces from
 * DependencyContainer.Instance.
 */
using Playable.Application;
using Playable.Application.RecordSession;
using Playable.Mac.Toolbars;
using Playable.Mac.Views.RecordSession;
using Playable.Application.Export;
using Playable.Common.DependencyInjection;
using Playable.Mac.ApplicationUpdates;
using Playable.Mac.Services.Licensing;
using Playable.Mac.Services.Web;
using Playable.Mac.Views.Export;
using Playable.Application.Licensing;
using Playable.Application.Licensing.Trial;
using Playable.Application.ApplicationUpdates;

namespace Playable.Mac
{
    using Playable.Application.Projects;
    using Playable.Application.Users;

    public static class DependencyRegistrar
    {
        public static void RegisterDependencies()
        {
            // Each pair maps an interface to the Mac class that the container creates for it, so
            // shared code can ask for the interface without knowing about AppKit types.
            DependencyContainer.Instance.RegisterSingleton<IAppRunInfoStoreProvider, AppRunInfoStoreProvider>();

            DependencyContainer.Instance.RegisterSingleton<IExportingViewFactory, ExportingViewFactory>();
            DependencyContainer.Instance.RegisterSingleton<IExportAudioDialogFactory, ExportAudioDialogFactory>();

            DependencyContainer.Instance.RegisterSingleton<ILicenseDetailsDialogProvider, LicenseDetailsDialogProvider>();
            DependencyContainer.Instance.RegisterSingleton<IRecordSessionViewFactory, RecordSessionViewFactory>();
            DependencyContainer.Instance.RegisterSingleton<IToolbarConfigurationRegistry, ToolbarConfigurationRegistry>();
            DependencyContainer.Instance.RegisterSingleton<ITrialDialogProvider, TrialDialogProvider>();

            DependencyContainer.Instance.RegisterSingleton<IApplicationUpdateAvailableViewProvider, ApplicationUpdateAvailableViewProvider>();

            DependencyContainer.Instance.RegisterSingleton<IUrlLauncher, UrlLauncher>();

            // The Mac-specific bindings above are added first; the other layers' registrars follow
            // in this fixed order.
            Application.DependencyRegistrar.RegisterDependencies();
            macOS.Audio.DependencyRegistrar.RegisterDependencies();
            macOS.Services.DependencyRegistrar.RegisterDependencies();
        }
    }
}
