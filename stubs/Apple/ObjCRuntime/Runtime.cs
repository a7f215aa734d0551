// Stands in for Xamarin.Mac's ObjCRuntime: selectors, the Objective-C exception hook, and the
// message send that the Objective-C runtime would do, here a call of the managed method carrying
// the selector in its [Export] (or [Action]) attribute.
using System;
using System.Linq;
using System.Reflection;
using Foundation;

namespace ObjCRuntime
{
    public interface INativeObject { IntPtr Handle { get; } }

    public partial class Selector
    {
        public Selector(string name) { Name = name; }
        public string Name { get; }
        public static bool operator ==(Selector a, Selector b) => a?.Name == b?.Name;
        public static bool operator !=(Selector a, Selector b) => !(a == b);
        public override bool Equals(object obj) => obj is Selector other && other.Name == Name;
        public override int GetHashCode() => Name?.GetHashCode() ?? 0;
        public override string ToString() => Name;
    }

    public enum MarshalObjectiveCExceptionMode { Default, UnwindManagedCode, ThrowManagedException, Abort, Disable }

    public partial class MarshalObjectiveCExceptionEventArgs : EventArgs
    {
        public NSException Exception { get; set; }
        public MarshalObjectiveCExceptionMode ExceptionMode { get; set; }
    }

    public delegate void MarshalObjectiveCExceptionHandler(object sender, MarshalObjectiveCExceptionEventArgs args);

    public static partial class Runtime
    {
        public static event MarshalObjectiveCExceptionHandler MarshalObjectiveCException;

        /// <summary>The public or non-public instance method of the target's class exported with this selector, or null.</summary>
        public static MethodInfo FindExport(object target, string selector)
        {
            for (var type = target?.GetType(); type != null; type = type.BaseType)
            {
                var method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.GetCustomAttributes<ExportAttribute>(true).Any(a => a.Selector == selector));
                if (method != null) return method;
            }
            return null;
        }

        /// <summary>
        /// Sends the selector to the target: calls its exported method with the arguments (missing
        /// trailing arguments are passed as null). Returns false when the target has no such method.
        /// </summary>
        public static bool TrySend(object target, string selector, out object result, params object[] args)
        {
            result = null;
            var method = FindExport(target, selector);
            if (method == null) return false;
            var parameters = method.GetParameters();
            var values = new object[parameters.Length];
            for (var i = 0; i < values.Length; i++) values[i] = i < args.Length ? args[i] : null;
            try { result = method.Invoke(target, values); }
            catch (TargetInvocationException e) when (e.InnerException != null) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            return true;
        }
    }
}
