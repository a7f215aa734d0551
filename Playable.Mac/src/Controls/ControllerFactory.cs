/*
 * Builds controllers from the storyboard named Main, using the requested type's name as the
 * storyboard identifier and doing the instantiation on the main thread.
 */
using AppKit;
using Foundation;
using Playable.Common.DependencyInjection;
using Playable.Common.Tasks;

namespace Playable.Mac.Controls
{
    public static class ControllerFactory
    {
        public static T GetController<T>() where T: NSObject
        {
            return GetController<T>(typeof(T).Name);
        }
        
        private static T GetController<T>(string controllerIdentifier) where T : NSObject
        {
            var taskRunner = DependencyContainer.Instance.Resolve<ITaskRunner>();

            T controller = null;

            // The result is read after InvokeOnMain returns, so it is only set if the callback has
            // run by then; a controller not of type T makes the cast throw.
            taskRunner.InvokeOnMain(() =>
            {
                var storyboard = NSStoryboard.FromName("Main", null);
                controller = (T) storyboard.InstantiateControllerWithIdentifier(controllerIdentifier);
            });

            return controller;
        }
    }
}
