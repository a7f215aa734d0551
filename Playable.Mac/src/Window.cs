/*
 * The main window resolves the application view model, turns its key presses into that model's
 * commands, announces appearance changes through the message service, and hands dropped files to
 * the model.
 */
using Foundation;
using AppKit;
using Playable.Application;
using Playable.Mac.Events;
using Playable.Messaging;
using Playable.Common.DependencyInjection;
using Playable.Common.Logging;
using Playable.Application.Messages;

namespace Playable.Mac
{
    using Native;
    using System.Linq;

    [Register("Window")]
    public class Window : NSWindow, INSDraggingDestination
    {
        private readonly KeyActionMapper _keyActionMapper;
        private readonly IApplicationViewModel _applicationViewModel;
        private readonly object _effectiveAppearanceObserver;

        public Window(System.IntPtr handle) : base(handle)
        {
            _applicationViewModel = DependencyContainer.Instance.Resolve<IApplicationViewModel>();
            _keyActionMapper = new KeyActionMapper();
            // Every command the application exposes is registered, so its shortcut works while
            // this window receives key events.
            _keyActionMapper.AddKeyMappings(_applicationViewModel.AllCommands);

            // The observation token is kept in a field for the window's lifetime; any change to
            // light or dark appearance sends the "WindowAppearanceChanged" message.
            _effectiveAppearanceObserver = AddObserver("effectiveAppearance", NSKeyValueObservingOptions.New, EffectiveAppearanceChanged);
        }

        public override void KeyDown(NSEvent theEvent)
        {
            // This only logs; the key is still processed below.
            if (!IsKeyWindow)
            {
                Log.Instance.Warning("KeyDown received when IsKeyWindow is false.");
            }

            var result = _keyActionMapper.ProcessKeyEvent(theEvent);

            // Keys the mapper does not handle fall back to the default AppKit handling.
            if (!result)
            {
                base.KeyDown(theEvent);
            }
        }

        public override void MouseDown(NSEvent theEvent)
        {
            base.MouseDown(theEvent);
            // Passing null makes the window itself first responder, taking focus away from
            // controls so that later keys reach KeyDown here.
            MakeFirstResponder(null);
        }

        private void EffectiveAppearanceChanged(NSObservedChange change)
        {
            MessageService.Instance.Send("WindowAppearanceChanged");
        }

        [Export("draggingEntered:")]
        public NSDragOperation DraggingEntered(NSDraggingInfo sender)
        {
            // Any drag is accepted at first; unsupported content is rejected later in
            // PerformDragOperation.
            return NSDragOperation.Generic;
        }

        [Export("performDragOperation:")]
        public bool PerformDragOperation(NSDraggingInfo draggingInfo)
        {
            var pasteboard = draggingInfo.DraggingPasteboard;

            var types = pasteboard.Types;

            // Only drags that carry file names are opened; any other drag returns false.
            var canOpenType = types.Contains(NSPasteboard.NSFilenamesType);

            if (!canOpenType)
            {
                return false;
            }

            var nsFilenames = pasteboard.GetPropertyListForType(NSPasteboard.NSFilenamesType);

            if (nsFilenames == null)
            {
                return false;
            }

            // Converts the native NSString array into managed path strings for OpenFiles.
            var filenames = ((NSArray)nsFilenames).FromNativeToManaged((NSString x) => x.ToString());

            _applicationViewModel.OpenFiles(filenames);

            return true;
        }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
