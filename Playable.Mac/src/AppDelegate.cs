/*
 * Starts the app, wires its windows and menus, and handles quitting. The constructor first
 * registers dependencies and sets up logging, then hooks Objective-C exception logging. It
 * resolves services from the container, subscribes to messages and view-model events, and applies
 * the theme. After launch, four outlet menus are filled from view-model commands, the initial
 * project loads and the build expiry is checked. The first activation runs startup. Menu selectors
 * forward to the view model, the file command provider and the project service. On termination,
 * user settings are saved before the log is flushed.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Threading.Tasks;
using Foundation;
using AppKit;
using Playable.Application;
using Playable.Application.Messages;
using Playable.Mac.Events;

namespace Playable.Mac
{
    using Application.Licensing;
    using Application.Commands;
    using Application.AppInfo;
    using Application.Projects;
    using Application.Users;
    using Application.Settings;

    using Common.DependencyInjection;
    using Common.Logging;

    using Controls;

    using Events;

    using macOS.Services;

    using Messaging;

    using Native;

    using Playable.Application.Input;

    using ThemeKit;

    using Toolbars;

    using Views;
    using Views.About;
    using Views.Console;
    using Views.Export;
    using Views.Preferences;

    /// <summary>
    /// Register exposes the class to the Objective-C runtime under this name, so the app's
    /// interface files can refer to it.
    /// </summary>
    [Register("AppDelegate")]
    public class AppDelegate : NSApplicationDelegate
    {
        /// <summary>
        /// These services are resolved once in the constructor and never reassigned.
        /// </summary>
        private readonly IApplicationViewModel _applicationViewModel;
        private readonly ILicensingStatusProvider _licensingStatusProvider;
        private readonly IAppInfoProvider _appInfoProvider;
        private readonly IFileCommandProvider _fileCommandProvider;
        private readonly IProjectService _projectService;
        private readonly IUserDialogService _userDialogService;
        private readonly IUserSettingsProvider _userSettingsProvider;
        private readonly IApplicationSettings _applicationSettings;
        /// <summary>
        /// Set by the first DidBecomeActive so that PerformStartup runs only once.
        /// </summary>
        private bool _doneApplicationStartup;

        /// <summary>
        /// Read and written only by ToggleSoakTest. It is true from the moment a loop starts until
        /// a later toggle stops it.
        /// </summary>
        private bool _soakTestRunning;
        /// <summary>
        /// Holds the source of the current loop so a later toggle can cancel it. The loop's using
        /// block disposes it, but the field keeps the reference.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Upper bound of the soak-test delay, in seconds.
        /// </summary>
        private const double _maxSeconds = 3.0;
        /// <summary>
        /// Exponent applied to the random factor. A larger value pushes more delays toward zero.
        /// </summary>
        private const double _lowEndSkew = 20.0;
        /// <summary>
        /// The 20th root of 3. Raising _root * d to the 20th power gives at most 3 seconds when d
        /// approaches 1.
        /// </summary>
        private readonly double _root = Math.Pow(_maxSeconds, 1.0 / _lowEndSkew);

        /// <summary>
        /// Menu outlets are not touched here. They are filled later, in DidFinishLaunching.
        /// </summary>
        public AppDelegate()
        {
            // Registration must come first, since logging and every Resolve below read from the
            // container.
            DependencyRegistrar.RegisterDependencies();
            // Logging is set up before the exception hook, so the hook always has a log to write
            // to.
            InitializeLogging();
            // Hooked early so Objective-C exceptions raised during startup are logged too.
            ObjCRuntime.Runtime.MarshalObjectiveCException += Runtime_MarshalObjectiveCException;

            _applicationViewModel = DependencyContainer.Instance.Resolve<IApplicationViewModel>();
            _licensingStatusProvider = DependencyContainer.Instance.Resolve<ILicensingStatusProvider>();
            _appInfoProvider = DependencyContainer.Instance.Resolve<IAppInfoProvider>();
            _fileCommandProvider = DependencyContainer.Instance.Resolve<IFileCommandProvider>();
            _projectService = DependencyContainer.Instance.Resolve<IProjectService>();
            _userDialogService = DependencyContainer.Instance.Resolve<IUserDialogService>();
            _userSettingsProvider = DependencyContainer.Instance.Resolve<IUserSettingsProvider>();
            _applicationSettings = DependencyContainer.Instance.Resolve<IApplicationSettings>();

            // Used only for the two subscriptions. One opens preferences on the shortcuts tab, and
            // the other attaches the console window.
            var messageService = DependencyContainer.Instance.Resolve<IMessageService>();
            messageService.Subscribe(this, "WorkspaceShowShortcuts", HandleWorkspaceShowShortcutsMessage);
            messageService.Subscribe(this, "WorkspaceShowConsole", HandleWorkspaceShowConsoleMessage);

            // Console and exit requests are handled here because they act on windows and on the
            // shared application.
            _applicationViewModel.ViewConsoleRequested += HandleViewConsoleRequested;
            _applicationViewModel.ExitApplicationRequested += HandleExitApplicationRequested;
            // Soak test messages only toggle the loop. Execution of the command happens on a
            // background thread.
            Message<ToggleSoakTestMessage>.Instance.Subscribe(this, async () => await ToggleSoakTest());
            // Theming comes last. With legacy theming, a missing theme shows an alert and
            // terminates the app from inside the constructor.
            SetDebugSettings();
            MakeAppActive();
            ConfigureTheme();
            // Turns off the automatic period substitution text setting for this app.
            UserDefaults.SetBool("NSAutomaticPeriodSubstitutionEnabled", false);
        }

        /// <summary>
        /// Clears the stored value of this layout-debugging default for the app.
        /// </summary>
        private void SetDebugSettings()
        {
            UserDefaults.Clear("NSConstraintBasedLayoutVisualizeMutuallyExclusiveConstraints");
        }

        /// <summary>
        /// Logs the native exception and its stacks, then asks the runtime to rethrow it as a
        /// managed exception. Logging failures are caught so the mode is still set.
        /// </summary>
        private static void Runtime_MarshalObjectiveCException(object sender, ObjCRuntime.MarshalObjectiveCExceptionEventArgs args)
        {
            // The try lets the exception mode below be set even if writing to the log throws.
            try
            {
                Log.Instance.Information("Runtime_MarshalObjectiveCException called.");
                Log.Instance.Error(args.Exception);
                // Joins the native call stack symbols with a carriage return and tab, so each
                // frame sits on its own indented line.
                Log.Instance.Error("Exception call symbols: \r\t" + string.Join("\r\t", args.Exception.CallStackSymbols));
                // Records the managed stack at the point of marshalling, which the native symbols
                // above do not show.
                Log.Instance.Error("Current stack trace: " + new StackTrace()?.ToString());
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }

            // Set outside the try, so the native exception is always rethrown as a managed one.
            args.ExceptionMode = ObjCRuntime.MarshalObjectiveCExceptionMode.ThrowManagedException;
        }

        private static void InitializeLogging()
        {
            // The logs folder comes from the container, so this must run after
            // RegisterDependencies.
            var folderPathProvider = DependencyContainer.Instance.Resolve<IFolderPathProvider>();
            Log.Initialize(folderPathProvider.LogsAppFolder);
            Log.Instance.Information("Started");
        }

        private static void MakeAppActive()
        {
            // Brings the app to the front even when another app is active.
            NSApplication.SharedApplication.ActivateIgnoringOtherApps(true);
        }

        /// <summary>
        /// A second call cancels the running loop. The first call's await then completes and
        /// disposes its token source.
        /// </summary>
        private async Task ToggleSoakTest()
        {
            if (_soakTestRunning)
            {
                // Cancel only signals the token. The loop stops at its next check or during its
                // pending delay, and the first call's using block then disposes the source.
                _cancellationTokenSource?.Cancel();
                _soakTestRunning = false;
            }
            else
            {
                // The source is disposed only after the loop ends, so Cancel on a later toggle
                // reaches a live source.
                using (var cts = new CancellationTokenSource())
                {
                    // Stored before the await, so a toggle arriving while the loop runs finds this
                    // source.
                    _cancellationTokenSource = cts;
                    _soakTestRunning = true;
                    await StartSoakTest(cts.Token);
                }
            }
        }

        /// <summary>
        /// Picks a random track, then waits a random delay, until the token is cancelled. A
        /// cancelled delay ends the loop instead of propagating.
        /// </summary>
        private async Task StartSoakTest(CancellationToken token)
        {
            // Because the token is passed to Task.Run, a token cancelled before the work starts
            // cancels the task without running the loop.
            await Task.Run(async () =>
            {
                // One generator for the whole loop, created on the worker thread.
                var r = new Random();

                while(true)
                {
                    // Checked at the top of each pass, so a cancel that lands between the delay
                    // and the next pick stops the loop before another track is selected.
                    if (token.IsCancellationRequested)
                    {
                        break;
                    }

                    // The command runs on the worker thread, not on the main thread.
                    _applicationViewModel.SelectRandomTrackCommand.Execute();

                    var d = r.NextDouble();
                    // Equals 3 * d^20 seconds, in ms, so delays fall between 0 and 3000 and
                    // cluster near zero. For d = 0.5 it truncates to 0 ms, and for d = 0.97 it is
                    // about 1631 ms.
                    var t = (int)(Math.Pow(_root * d, _lowEndSkew) * 1000);

                    try
                    {
                        // A cancel during the wait throws TaskCanceledException, and the catch
                        // below turns that into the end of the loop.
                        await Task.Delay(t, token);
                    }
                    catch (TaskCanceledException)
                    {
                        break;
                    }
                }
            }, token);
        }

        /// <summary>
        /// Fetches the console controller from the registry, attaches its window above the main
        /// window, then makes it key.
        /// </summary>
        void HandleViewConsoleRequested(object sender, EventArgs e)
        {
            var controller = ControllerRegistry.Instance.GetController<ConsoleWindowController>();
            // With no main window, the console is shown on its own without being attached.
            MainWindow?.AddChildWindow(controller.Window, NSWindowOrderingMode.Above);
            controller.Window.MakeKeyAndOrderFront(this);
        }

        void HandleExitApplicationRequested(object sender, EventArgs e)
        {
            NSApplication.SharedApplication.Terminate(this);
        }

        /// <summary>
        /// Settings are saved before the log is flushed and closed, so logging during the save is
        /// kept.
        /// </summary>
        public override void WillTerminate(NSNotification notification)
        {
            _userSettingsProvider.Save();

            Log.Instance.CloseAndFlush();
        }

        // This method is invoked when the application has loaded and is ready to run.
        public override void DidFinishLaunching(NSNotification notification)
        {
            // Menus are built here because the outlets are only connected after launch.
            ConfigureMenus(_applicationViewModel);

            // Runs after the menus are built, so their items already exist when the project loads.
            _applicationViewModel.LoadInitialProject();

            // A build past its expiry refuses to run: the alert is shown and the app terminates.
            CheckExpiry();
        }

        private void ShowSaveAsDialog()
        {
            var panel = new NSSavePanel
            {
                Title = "Save Text File",
                AllowedFileTypes = new[] { "txt", "html", "md", "css" }
            };

            panel.RunModal();
        }

        /// <summary>
        /// Closing the last window quits the app, which then passes through
        /// ApplicationShouldTerminate.
        /// </summary>
        public override bool ApplicationShouldTerminateAfterLastWindowClosed(NSApplication sender) => true;


        // This method is invoked when the application is about to quit
        public override NSApplicationTerminateReply ApplicationShouldTerminate(NSApplication sender)
        {
            // Asks the user to save before deciding whether quitting may proceed.
            var shouldTerminate = _applicationViewModel.ProjectViewModel.AskUserToSave();

            if (_licensingStatusProvider.GetLicensedState() == LicensedState.Licensed)
            {
                return NSApplicationTerminateReply.Now;
            }
            else if (!shouldTerminate)
            {
                return NSApplicationTerminateReply.Cancel;
            }

            return NSApplicationTerminateReply.Now;
        }

        /// <summary>
        /// The single file is wrapped in an array so both open paths use the same view-model call.
        /// The method always reports success.
        /// </summary>
        public override bool OpenFile(NSApplication sender, string filename)
        {
            _applicationViewModel.OpenFiles(new[] { filename });
            return true;
        }

        public override void OpenFiles(NSApplication sender, string[] filenames)
        {
            _applicationViewModel.OpenFiles(filenames);
        }

        /// <summary>
        /// Runs startup once. Later activations return early.
        /// </summary>
        public override void DidBecomeActive(NSNotification notification)
        {
            if (_doneApplicationStartup)
            {
                return;
            }

            _doneApplicationStartup = true;

            _applicationViewModel.PerformStartup();
        }

        void ConfigureTheme()
        {
            // The application setting chooses between a bundled theme and the system dark
            // appearance.
            if(_applicationSettings.UseLegacyTheming)
            {
                UseLegacyTheming();
            }
            else
            {
                UseSystemTheming();
            }
        }

        private void UseLegacyTheming()
        {
            Log.Instance.Debug("Using legacy theming."); 
            // The bundle's resource folder is used as the themes folder, so themes packed in the
            // bundle are found.
            var path = NSBundle.MainBundle.ResourcePath;
            var nsUrl = NSUrl.FromFilename(path);

            ThemeManager.Shared.UserThemesFolderNSUrl = nsUrl;

            // Looks up one fixed theme by its identifier. The result is null when that folder does
            // not hold it.
            var theme = ThemeManager.Shared.GetTheme("com.brivotro.theme.DefaultDark");

            // Without a theme the app cannot run. The diagnostic detail is logged, the user is
            // told, and the app terminates.
            if (theme == null)
            {
                var directoryExists = new System.IO.DirectoryInfo(path).Exists;
                // Entries are listed only when the folder exists, because enumerating a missing
                // folder would throw.
                var contents = directoryExists ? string.Join(", ", System.IO.Directory.EnumerateFileSystemEntries(path)) : "";
                Log.Instance.Error($"No theme found at {path}{System.Environment.NewLine}{System.Environment.NewLine}Directory exists: {directoryExists}{System.Environment.NewLine}{System.Environment.NewLine}Executing assembly location is {System.Reflection.Assembly.GetExecutingAssembly().Location}{System.Environment.NewLine}{System.Environment.NewLine}Resource path contents are: {contents}.");
                // The modal blocks until the user dismisses it, so the message is seen before
                // termination.
                _userDialogService.CriticalModal($"Playable can't access some app files needed to run. {System.Environment.NewLine}{System.Environment.NewLine}Try copying the Playable.app file to the Applications folder.");
                NSApplication.SharedApplication.Terminate(this);
            }

            // Checked again because the null branch above does not return.
            if (theme != null)
            {
                ThemeManager.Shared.ActiveTheme = theme;
            }
        }

        private void UseSystemTheming()
        {
            Log.Instance.Debug("Using system theming.");
            // Forces the dark Aqua appearance for the whole app, whatever the system setting is.
            NSApplication.SharedApplication.Appearance = NSAppearance.GetAppearance(NSAppearance.NameDarkAqua);
        }

        /// <summary>
        /// Items are appended after whatever the menu already holds, so call order sets their
        /// position.
        /// </summary>
        private void ConfigureMenus(IApplicationViewModel applicationViewModel)
        {
            // The order is File, Tracks, Transport, then View. Each call adds to a different
            // outlet menu.
            ConfigureFileMenu(applicationViewModel);
            ConfigureTracksMenu(applicationViewModel);
            ConfigureTransportMenu(applicationViewModel);
            ConfigureViewMenu(applicationViewModel);
        }

        private void ConfigureFileMenu(IApplicationViewModel applicationViewModel)
        {
            // The leading separator sets the added items apart from the items already in the File
            // menu.
            this.AddSeparator(FileMenu);
            this.AddMenu(FileMenu, applicationViewModel.RecordSessionCommand);
            this.AddMenu(FileMenu, applicationViewModel.ExportCommand);
        }

        private void ConfigureTransportMenu(IApplicationViewModel applicationViewModel)
        {
            this.AddMenu(TransportMenu, applicationViewModel.PlayCommand);
            this.AddMenu(TransportMenu, applicationViewModel.PauseCommand);
            this.AddMenu(TransportMenu, applicationViewModel.StopCommand);
            this.AddMenu(TransportMenu, applicationViewModel.ReplayCommand);
            this.AddMenu(TransportMenu, applicationViewModel.ResetCommand);
            this.AddSeparator(TransportMenu);
            this.AddMenu(TransportMenu, applicationViewModel.MarkCommand);
            this.AddMenu(TransportMenu, applicationViewModel.NextPointCommand);
            this.AddMenu(TransportMenu, applicationViewModel.PreviousPointCommand);
            this.AddSeparator(TransportMenu);
            this.AddMenu(TransportMenu, applicationViewModel.SelectToNextPointCommand);
            this.AddMenu(TransportMenu, applicationViewModel.SelectToPreviousPointCommand);
        }

        private void ConfigureTracksMenu(IApplicationViewModel applicationViewModel)
        {
            this.AddMenu(TrackMenu, applicationViewModel.AddTracksCommand);
            this.AddSeparator(TrackMenu);
            this.AddMenu(TrackMenu, applicationViewModel.ShowSelectedTrackInFinderCommand);
            this.AddMenu(TrackMenu, applicationViewModel.ReloadSelectedTrackCommand);
            this.AddSeparator(TrackMenu);
            this.AddMenu(TrackMenu, applicationViewModel.SelectRandomTrackCommand);
        }

        private void ConfigureViewMenu(IApplicationViewModel applicationViewModel)
        {
            // Separators sit on both sides, so the zoom items form their own group within the
            // existing View menu.
            this.AddSeparator(ViewMenu);
            this.AddMenu(ViewMenu, applicationViewModel.ViewZoomInCommand);
            this.AddMenu(ViewMenu, applicationViewModel.ViewZoomOutCommand);
            this.AddMenu(ViewMenu, applicationViewModel.ViewZoomToSelectionCommand);
            this.AddMenu(ViewMenu, applicationViewModel.ViewZoomToAllCommand);
            this.AddSeparator(ViewMenu);
        }

        /// <summary>
        /// Builds an item bound to the command, then appends it.
        /// </summary>
        private void AddMenu(NSMenuItem parentMenuItem, ApplicationCommand command)
        {
            AddMenu(parentMenuItem, GetMenuItem(command));
        }

        private void AddSeparator(NSMenuItem parentMenuItem)
        {
            AddMenu(parentMenuItem, NSMenuItem.SeparatorItem);
        }

        private void AddMenu(NSMenuItem parentMenuItem, NSMenuItem menuItem)
        {
            // The outlet must already have a submenu. Items are added to its end.
            parentMenuItem.Submenu.AddItem(menuItem);
        }

        private NSMenuItem GetMenuItem(ApplicationCommand command)
        {
            var menuItem = new NSMenuItem(command.Title);
            // Only the first gesture becomes the shortcut. Commands without one get none.
            var gesture = command.KeyGestures.FirstOrDefault();
            // When the command has no gestures, FirstOrDefault yields the default value, which
            // AddKeyGesture treats as no shortcut.
            AddKeyGesture(gesture, menuItem);
            menuItem.ToolTip = command.Description;
            // The handler captures the command, logs its title, then executes it.
            menuItem.Activated += (s, e) =>
            {
                Log.Instance.Information($"Executing command {command.Title}.");
                command.Execute();
            };
            // Validation and the CanExecuteChanged handler keep the item's enabled state tracking
            // the command.
            menuItem.ValidateMenuItem = (item) => command.CanExecute;
            command.CanExecuteChanged += (s, e) => menuItem.Enabled = command.CanExecute;
            // Set directly because CanExecuteChanged reports only later changes.
            menuItem.Enabled = command.CanExecute;

            return menuItem;
        }

        private void AddKeyGesture(KeyGesture keyGesture, NSMenuItem menuItem)
        {
            // A default gesture means no shortcut was given.
            if (keyGesture.Equals(default(KeyGesture)))
            {
                return;
            }

            // The key and the modifiers are converted separately: one becomes the key-equivalent
            // string and the other the modifier mask.
            var keyEquivalent = KeyGestureExtensions.GetKeyEquivalent(keyGesture);
            menuItem.KeyEquivalent = keyEquivalent;
            menuItem.KeyEquivalentModifierMask = KeyModifiers.GetModifierMask(keyGesture.ModifierKeys);
        }

        /// <summary>
        /// The Export name is the Objective-C selector that a menu action sends to this delegate.
        /// </summary>
        [Export("orderFrontCustomAboutPanel:")]
        public void OrderFrontCustomAboutPanel(NSObject sender)
        {
            // The About window is attached and shown the same way as the console window.
            var controller = ControllerRegistry.Instance.GetController<AboutWindowController>();
            MainWindow?.AddChildWindow(controller.Window, NSWindowOrderingMode.Above);
            controller.Window.MakeKeyAndOrderFront(this);
        }

        [Export("showPreferences:")]
        public void ShowPreferences(NSObject sender)
        {
            // No tab is chosen here, unlike the shortcuts message handler.
            var controller = ControllerRegistry.Instance.GetController<PreferencesWindowController>();
            MainWindow?.AddChildWindow(controller.Window, NSWindowOrderingMode.Above);
            controller.Window.MakeKeyAndOrderFront(this);
        }

        [Export("showLicenseDetails:")]
        public void ShowLicenseDetails(NSObject sender)
        {
            _applicationViewModel.ShowLicenseDetails();
        }

        [Export("contactSupport:")]
        public void ContactSupport(NSObject sender)
        {
            _applicationViewModel.ContactSupport();
        }

        [Export("checkForUpdates:")]
        public void CheckForUpdates(NSObject sender)
        {
            _applicationViewModel.CheckForUpdates();
        }

        private void HandleWorkspaceShowShortcutsMessage()
        {
            var controller = ControllerRegistry.Instance.GetController<PreferencesWindowController>();
            // The tab is chosen before the window is shown, so it opens on the shortcuts tab.
            controller.SelectedTab = PreferencesWindowTab.Shortcuts;
            NSApplication.SharedApplication.MainWindow?.AddChildWindow(controller.Window, NSWindowOrderingMode.Above);
            controller.Window.MakeKeyAndOrderFront(this);
        }

        private void HandleWorkspaceShowConsoleMessage()
        {
            var controller = ControllerRegistry.Instance.GetController<ConsoleWindowController>();
            MainWindow?.AddChildWindow(controller.Window, NSWindowOrderingMode.Above);
        }

        /// <summary>
        /// Builds expire 60 days after the build date. A warning shows in the last 14 days. The day
        /// count rounds up, so 0.3 days left shows "1 day".
        /// </summary>
        private void CheckExpiry()
        {
            var beta = TimeSpan.FromDays(60);
            var expiryWarning = TimeSpan.FromDays(14);
            // The expiry date is the build time plus 60 days. For example, a build made 50 days
            // ago has 10 days left and gets the warning.
            var expiryDate = _appInfoProvider.BuildDateTime + beta;
            var timeToExpiry = expiryDate - DateTime.Now;

            // Zero or less time left counts as expired.
            if (timeToExpiry <= TimeSpan.Zero)
            {
                using (var alert = new NSAlert())
                {
                    alert.MessageText = "This beta release of Playable has expired." + Environment.NewLine +
                        Environment.NewLine +
                        "Please contact Brightline Studio for the latest version. Thank you.";
                    alert.RunModal();
                }

                // Runs after the modal alert returns, so the app quits once the user dismisses it.
                NSApplication.SharedApplication.Terminate(this);
            }
            else if (timeToExpiry < expiryWarning)
            {
                // Truncating and then adding one rounds up. For example, 9.4 days left gives 9 + 1
                // = 10, and 13.8 days gives 14.
                var days = (int)timeToExpiry.TotalDays + 1;
                // The plural suffix is dropped only when the count is exactly 1.
                var extra = days == 1 ? "" : "s";
                using (var alert = new NSAlert())
                {
                    alert.MessageText = $"This beta release of Playable will expire in less than {days} day{extra}." + Environment.NewLine +
                       Environment.NewLine +
                       "Please contact Brightline Studio for the latest version. Thank you.";
                    alert.RunModal();
                }
            }
        }

        /// <summary>
        /// Can be null when no window is main; the child-window calls below are then skipped.
        /// </summary>
        NSWindow MainWindow => NSApplication.SharedApplication.MainWindow;


        /// <summary>
        /// These standard document selectors come from the menus. Open goes through the file
        /// command provider, and save and new go through the project service.
        /// </summary>
        [Export("openDocument:")]
        private void OpenFile(NSObject sender)
        {
            _fileCommandProvider.Open.Execute();
        }

        [Export("saveDocument:")]
        private void SaveProject(NSObject sender)
        {
            _projectService.SaveCurrentProject();
        }

        [Export("saveDocumentAs:")]
        private void SaveProjectAs(NSObject sender)
        {
            _projectService.SaveCurrentProjectAs();
        }

        [Export("newDocument:")]
        private void NewProject(NSObject sender)
        {
            _projectService.NewProject();
        }

        /// <summary>
        /// Connected from the interface file after launch. ConfigureMenus fills these outlets and
        /// ReleaseDesignerOutlets disposes them.
        /// </summary>
        [Outlet]
        private NSMenuItem FileMenu { get; set; }

        [Outlet]
        private NSMenuItem TrackMenu { get; set; }

        [Outlet]
        private NSMenuItem TransportMenu { get; set; }

        [Outlet]
        private NSMenuItem ViewMenu { get; set; }

        /// <summary>
        /// Disposes and clears each connected menu outlet.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            // Outlets that were never connected stay null and are skipped.
            if (FileMenu != null)
            {
                FileMenu.Dispose();
                FileMenu = null;
            }

            if (TrackMenu != null)
            {
                TrackMenu.Dispose();
                TrackMenu = null;
            }

            if (TransportMenu != null)
            {
                TransportMenu.Dispose();
                TransportMenu = null;
            }

            if (ViewMenu != null)
            {
                ViewMenu.Dispose();
                ViewMenu = null;
            }
        }
    }
}
