/*
 * Keeps one shared set of controllers and creates each requested type on first use. GetController
 * returns a stored controller when one matches, or builds it with ControllerFactory and stores it.
 * CloseAllWindows closes the window controllers but leaves them in the set, so a later
 * GetController hands back the same instance.
 */
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Foundation;

namespace Playable.Mac.Controls
{
    class ControllerRegistry
    {
        private readonly HashSet<NSObject> _controllers = new HashSet<NSObject>();
        public static ControllerRegistry Instance { get; } = new ControllerRegistry();

        public void CloseAllWindows()
        {
            foreach (NSWindowController controller in _controllers.OfType<NSWindowController>())
            {
                controller.Close();
            }
        }

        public T GetController<T>()
            where T : NSObject
        {
            // The "is T" test also matches subclasses, so a stored subclass instance answers a
            // request for its base type.
            T controller = _controllers.FirstOrDefault(x => x is T) as T;

            if (controller != null)
            {
                return controller;
            }

            controller = ControllerFactory.GetController<T>();
            Add(controller);
            return controller;
        }

        public void Add(NSObject controller)
        {
            // HashSet ignores a second Add of the same reference.
            _controllers.Add(controller);
        }
    }
}
