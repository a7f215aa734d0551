/*
 * A toolbar item that takes its icon, command and highlight state from the registry and then
 * follows the command. Changes in the command's CanExecute set the enabled state. Changes in its
 * state pick a registered image and set IsActive. The shown image is redrawn from an untinted
 * source image, tinted with the default wave colour and boxed when active. A redraw follows each
 * appearance message, wave-colour change and activity change. Image loading, command-driven
 * updates and validation go through InvokeOnMainThread.
 */
using System;
using System.Collections.Generic;
using AppKit;
using CoreGraphics;
using Playable.Application;
using Playable.Application.Commands;
using Playable.Application.Input;
using Playable.Common.DependencyInjection;
using Playable.Domain;
using Playable.Mac.Drawing;
using Playable.Mac.Styling;
using Playable.Mac.Toolbars;
using Playable.Messaging;
using Foundation;

namespace Playable.Mac.Controls
{
	[Register ("ToolbarItem")]
	public class ToolbarItem : NSToolbarItem
    {
        /// <summary>
        /// Maps a command state name to an image name. Adding a state name twice throws, because
        /// Dictionary.Add rejects duplicate keys.
        /// </summary>
        private readonly Dictionary<string, string> _stateImages = new Dictionary<string, string>();
        /// <summary>
        /// The name most recently given to ImageName. It is used when the command reports no state.
        /// </summary>
        private string _defaultImageName;
        /// <summary>
        /// The untinted image loaded by name; every shown Image is drawn from it.
        /// </summary>
        private NSImage _sourceImage;
        private bool _isEnabled = true;
        private ApplicationCommand _command;
        /// <summary>
        /// The first image ever registered for a state. It is the fallback when there is no default
        /// name.
        /// </summary>
        private string _firstStateImageName;
        /// <summary>
        /// The command state in which the item is highlighted; null means the item is never
        /// highlighted.
        /// </summary>
        private string _activeState;
        private bool _isActive;
        private IApplicationViewModel _applicationViewModel;
        private IToolbarConfigurationRegistry _toolbarConfigurationRegistry;

        public ToolbarItem()
        {
            // Every creation path runs the same setup.
            Initialize();
        }

        public ToolbarItem(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        public ToolbarItem(NSObjectFlag flag) : base(flag)
        {
            Initialize();
        }

        public ToolbarItem(string itemIdentifier) : base(itemIdentifier)
        {
            Initialize();
        }

        private void Initialize()
        {
            // Subscriptions made here are removed in Dispose.
            MessageService.Instance.Subscribe(this, "WindowAppearanceChanged", UpdateImage);

            _applicationViewModel = DependencyContainer.Instance.Resolve<IApplicationViewModel>();
            _applicationViewModel.DefaultWaveColorChanged += ApplicationViewModelOnDefaultWaveColorChanged;

            _toolbarConfigurationRegistry = DependencyContainer.Instance.Resolve<IToolbarConfigurationRegistry>();

            // Runs last because it relies on the view model and the registry resolved above.
            Configure();
        }

        private void ApplicationViewModelOnDefaultWaveColorChanged(object sender, Application.Events.EventArgs<Color> e)
        {
            UpdateImage();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            MessageService.Instance.Unsubscribe(this, "WindowAppearanceChanged");
            _applicationViewModel.DefaultWaveColorChanged -= ApplicationViewModelOnDefaultWaveColorChanged;
        }

        private void Configure()
        {
            ToolbarItemConfiguration configuration = _toolbarConfigurationRegistry.GetConfigurationOrNull(this);

            if (configuration == null)
            {
                // Without a configuration the item keeps no image and no command.
                return;
            }

            // The icon is set before the command, so the command's state image, if it has one, is
            // applied after it.
            ImageName = configuration.IconName;
            Command = configuration.Command;
            // IsActive follows the command's current state at once, and again each time the command
            // raises StateChanged.
            SetActiveState(configuration.ActiveState);
            InvokeOnMainThread(UpdateIsActive);
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }

            set
            {
                // Unchanged values skip validation.
                if (_isEnabled == value)
                {
                    return;
                }

                _isEnabled = value;
                Validate();
            }
        }

        public string ImageName
        {
            get { return _sourceImage.Name; }
            set
            {
                // Skips reloading when the loaded image already has this name. Every assignment,
                // including those made by UpdateStateImage, replaces _defaultImageName.
                if (_sourceImage?.Name == value)
                {
                    return;
                }

                _defaultImageName = value;

                InvokeOnMainThread(() =>
                {
                    // Loading happens on the main thread, and the shown image is redrawn from the
                    // new source.
                    _sourceImage = NSImage.ImageNamed(value);
                    UpdateImage();
                });
            }
        }

        public ApplicationCommand Command
        {
            get
            {
                return _command;
            }

            set
            {
                if (_command == value)
                {
                    return;
                }

                if (_command != null)
                {
                    // Detaching the old command's handlers stops it from still driving this item.
                    _command.CanExecuteChanged -= _command_CanExecuteChanged;
                    _command.StateChanged -= _command_StateChanged;
                }

                _command = value;
                _command.CanExecuteChanged += _command_CanExecuteChanged;
                _command.StateChanged += _command_StateChanged;

                InvokeOnMainThread(() =>
                {
                    UpdateIsEnabled();
                    UpdateStateImage();
                    UpdateTooltip();
                });
            }
        }

        internal void SetImageForState(string stateName, string imageName)
        {
            // Only the first registration sets the fallback; later ones keep it.
            _firstStateImageName = _firstStateImageName ?? imageName;
            _stateImages.Add(stateName, imageName);
            UpdateStateImage();
        }

        public void SetActiveState(string stateName)
        {
            // This only records the state; IsActive is recomputed on the next StateChanged or in
            // Configure.
            _activeState = stateName;
        }

        public bool IsActive
        {
            get { return _isActive; }

            set
            {
                if (_isActive == value)
                {
                    return;
                }

                _isActive = value;
                UpdateImage();
            }
        }

        private void UpdateImage()
        {
            // Until the source image has loaded there is nothing to draw; loading it updates the
            // image.
            if (_sourceImage == null)
            {
                return;
            }

            // Redrawn as a new image on each change so the highlight and tint reflect current
            // values.
            Image = NSImage.ImageWithSize(_sourceImage.Size, false, DrawImage);
        }

        private bool DrawImage(CGRect rect)
        {
            // The highlight is filled and stroked before the icon is drawn, so it sits underneath
            // it.
            if (IsActive)
            {
                CGContext context = NSGraphicsContext.CurrentContext?.CGContext;
                context.SetFillColor(ApplicationColors.ToolbarIconHighlightFillColor);
                context.FillRect(rect);
                context.SetStrokeColor(ApplicationColors.ToolbarIconHighlightStrokeColor);
                context.StrokeRect(rect);
            }

            _sourceImage.DrawInRect(rect, CGRect.Empty, NSCompositingOperation.SourceOver, 1.0f);
            _applicationViewModel.DefaultWaveColor.ToNsColor().Set();
            // SourceAtop paints the wave colour only where this image already has pixels, and
            // keeps their alpha, so transparent areas stay clear.
            NSGraphics.RectFill(rect, NSCompositingOperation.SourceAtop);

            // Returning true reports that the drawing succeeded.
            return true;
        }

        private void _command_CanExecuteChanged(object sender, System.EventArgs e)
        {
            InvokeOnMainThread(UpdateIsEnabled);
        }

        private void _command_StateChanged(object sender, System.EventArgs e)
        {
            InvokeOnMainThread(() =>
            {
                UpdateStateImage();
                UpdateIsActive();
            });
        }

        private void UpdateIsActive()
        {
            // For example, with an active state of "Playing", the item is active only while
            // Command.CurrentState is "Playing". A null active state always gives false.
            IsActive = _activeState != null && Command.CurrentState == _activeState;
        }

        private void UpdateStateImage()
        {
            if (Command == null)
            {
                return;
            }

            string state = Command.CurrentState;

            // With no state, the default image name wins over the first state image. A state with
            // no registered image leaves the current image unchanged.
            if (state == null)
            {
                if (_defaultImageName != null)
                {
                    ImageName = _defaultImageName;
                }
                else if (_firstStateImageName != null)
                {
                    ImageName = _firstStateImageName;
                }

                return;
            }

            if (_stateImages.TryGetValue(state, out string value))
            {
                ImageName = value;
            }
        }

        private void UpdateIsEnabled()
        {
            IsEnabled = Command.CanExecute;
        }

        private void UpdateTooltip()
        {
            // For example, a description "Play" with gestures gives "Play (description of the
            // gestures)", and with none it gives plain "Play".
            string gestureDescription = Command.KeyGestures.Length == 0
                ? ""
                : " (" + Command.KeyGestures.GetDescription() + ")";

            ToolTip = Command.Description + gestureDescription;
        }

        public override void Validate()
        {
            // AppKit also calls Validate, so every validation pass reapplies IsEnabled, which
            // follows the command.
            InvokeOnMainThread(() =>
            {
                base.Validate();
                Enabled = IsEnabled;
            });
        }
    }
}
