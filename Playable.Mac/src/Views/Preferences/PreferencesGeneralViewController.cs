/*
 * A preferences pane that edits application settings through the view model resolved from the
 * container: a checkbox for saving changes automatically, a numeric field for latency, a colour
 * well for the default wave colour, and buttons that reset the colour and the help messages. Each
 * control writes to the view model as soon as it changes, and ViewWillAppear reads the values
 * back. IApplicationViewModel must be registered before the storyboard creates this controller, or
 * the constructor throws.
 */
using System;

using AppKit;

using Foundation;

using Playable.Application;
using Playable.Application.Settings;
using Playable.Common.DependencyInjection;
using Playable.Mac.Controls;
using Playable.Mac.Drawing;

namespace Playable.Mac.Views.Preferences
{
    [Register("PreferencesGeneralViewController")]
    public class PreferencesGeneralViewController
        : NSViewController
    {
        private readonly IApplicationViewModel _applicationViewModel;

        public PreferencesGeneralViewController(IntPtr handle) : base(handle)
        {
            _applicationViewModel = DependencyContainer.Instance.Resolve<IApplicationViewModel>();
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();

            // The maximum is set once here, before the handler is attached.
            LatencyField.MaxValue = ApplicationSettings.MaxLatencyMilliseconds;
            LatencyField.ValueChanged += LatencyFieldOnValueChanged;
        }

        public override void ViewWillAppear()
        {
            base.ViewWillAppear();

            // The controls are set each time the page appears, so they show the current settings.
            AutomaticallySaveChangesCheckbox.State = _applicationViewModel.AutomaticallySaveChanges ? NSCellStateValue.On : NSCellStateValue.Off;
            LatencyField.Value = _applicationViewModel.LatencyMilliseconds;
            WaveColorWell.Color = _applicationViewModel.DefaultWaveColor.ToNsColor();
        }

        private void LatencyFieldOnValueChanged(object sender, EventArgs e)
        {
            // Every change of the field goes straight to the view model, with no separate apply
            // step.
            _applicationViewModel.LatencyMilliseconds = LatencyField.RoundedIntValue;
        }

        [Action("automaticallySaveChangesAction:")]
        private void AutomaticallySaveChangesAction(NSButton sender)
        {
            _applicationViewModel.AutomaticallySaveChanges = sender.State == NSCellStateValue.On;
        }

        [Action("waveColorAction:")]
        private void WaveColorAction(NSColorWell sender)
        {
            _applicationViewModel.DefaultWaveColor = sender.Color.ToColor();
        }

        [Action("resetWaveColorAction:")]
        private void ResetWaveColorAction(NSButton sender)
        {
            _applicationViewModel.ResetDefaultWaveColor();
            // The reset changes the setting but not the control, so the well is refreshed from the
            // view model.
            WaveColorWell.Color = _applicationViewModel.DefaultWaveColor.ToNsColor();
        }

        [Action("resetHelpMessagesAction:")]
        private void ResetHelpMessagesAction(NSButton sender)
        {
            // No control on this page shows the help messages, so nothing here needs refreshing.
            _applicationViewModel.ResetHelpMessages();
        }

        /// <summary>
        /// Outlets are set from the storyboard when the view loads; the methods above use them only
        /// after ViewDidLoad.
        /// </summary>
        [Outlet]
        private NSButton AutomaticallySaveChangesCheckbox { get; set; }

        [Outlet]
        private NumericTextField LatencyField { get; set; }

        [Outlet]
        private ColorWell WaveColorWell { get; set; }

        /// <summary>
        /// Disposes and clears each outlet that is set, so a second call does nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (AutomaticallySaveChangesCheckbox != null)
            {
                AutomaticallySaveChangesCheckbox.Dispose();
                AutomaticallySaveChangesCheckbox = null;
            }

            if (LatencyField != null)
            {
                LatencyField.Dispose();
                LatencyField = null;
            }

            if (WaveColorWell != null)
            {
                WaveColorWell.Dispose();
                WaveColorWell = null;
            }
        }
    }
}
