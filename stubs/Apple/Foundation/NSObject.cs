// Stands in for Foundation's NSObject as Xamarin.Mac binds it, with the binding attributes
// (Register, Export, Outlet, Action) and key-value observing. Objects live only in managed memory.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using ObjCRuntime;

namespace Foundation
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
    public sealed class RegisterAttribute : Attribute { public RegisterAttribute() { } public RegisterAttribute(string name) { Name = name; } public string Name { get; set; } }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor)]
    public class ExportAttribute : Attribute { public ExportAttribute() { } public ExportAttribute(string selector) { Selector = selector; } public string Selector { get; set; } }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class OutletAttribute : ExportAttribute { public OutletAttribute() { } public OutletAttribute(string name) : base(name) { } }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ActionAttribute : ExportAttribute { public ActionAttribute() { } public ActionAttribute(string selector) : base(selector) { } }

    public sealed class NSObjectFlag { public static readonly NSObjectFlag Empty = null; }

    [Flags] public enum NSKeyValueObservingOptions : ulong { New = 1, Old = 2, OldNew = 3, Initial = 4, Prior = 8 }

    public partial class NSObservedChange
    {
        public NSObservedChange(NSObject newValue = null, NSObject oldValue = null) { NewValue = newValue; OldValue = oldValue; }
        public NSObject NewValue { get; }
        public NSObject OldValue { get; }
    }

    public partial class NSCoder : NSObject { }

    public partial class NSObject : INativeObject, IDisposable
    {
        static readonly ConcurrentDictionary<Type, IntPtr> ClassNames = new ConcurrentDictionary<Type, IntPtr>();
        IntPtr _handle;
        readonly Dictionary<string, List<Action<NSObservedChange>>> _observers = new Dictionary<string, List<Action<NSObservedChange>>>();

        public NSObject() { }
        protected internal NSObject(IntPtr handle)
        {
            _handle = handle;
            var pending = _pendingState;
            if (pending.Type != GetType()) return;
            _pendingState = default;
            pending.Apply(this);
        }

        [ThreadStatic] static (Type Type, Action<NSObject> Apply) _pendingState;

        /// <summary>
        /// Makes an object as a nib does: through its (IntPtr) constructor, with the state applied
        /// in the NSObject constructor, before the type's own constructor bodies run; a type
        /// without one is made with its parameterless constructor and the state applied after.
        /// </summary>
        internal static NSObject Create(Type type, Action<NSObject> state)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var withHandle = type.GetConstructor(flags, null, new[] { typeof(IntPtr) }, null);
            try
            {
                if (withHandle == null) { var made = (NSObject)Activator.CreateInstance(type, true); state(made); return made; }
                _pendingState = (type, state);
                return (NSObject)withHandle.Invoke(new object[] { IntPtr.Zero });
            }
            catch (TargetInvocationException e) when (e.InnerException != null) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
            finally { _pendingState = default; }
        }
        protected NSObject(NSObjectFlag x) { }

        /// <summary>
        /// The handle the native side knows this object by. Here it is a small native block whose
        /// first word points to the UTF-8 class name (the [Register] name, else the type name), so
        /// that the stand-in's object_getClass returns that word and class_getName returns it as a
        /// C string. A handle given to the (IntPtr) constructor is kept as it is.
        /// </summary>
        public virtual IntPtr Handle
        {
            get
            {
                if (_handle == IntPtr.Zero)
                {
                    _handle = Marshal.AllocHGlobal(IntPtr.Size);
                    Marshal.WriteIntPtr(_handle, ClassNames.GetOrAdd(GetType(), t => Marshal.StringToCoTaskMemUTF8(NativeClassName(t))));
                }
                return _handle;
            }
        }

        /// <summary>The Objective-C class name of a managed type: its [Register] name, else its name.</summary>
        public static string NativeClassName(Type type)
        {
            var register = type.GetCustomAttribute<RegisterAttribute>(false);
            return string.IsNullOrEmpty(register?.Name) ? type.Name : register.Name;
        }

        /// <summary>Runs the action on the main thread and returns when it has run.</summary>
        public void InvokeOnMainThread(Action action) => MainQueue.Invoke(action);

        /// <summary>Posts the action to the main queue and returns at once.</summary>
        public void BeginInvokeOnMainThread(Action action) => MainQueue.Post(action);

        public IDisposable AddObserver(string key, NSKeyValueObservingOptions options, Action<NSObservedChange> observer)
        {
            lock (_observers)
            {
                if (!_observers.TryGetValue(key, out var list)) _observers[key] = list = new List<Action<NSObservedChange>>();
                list.Add(observer);
            }
            if (options.HasFlag(NSKeyValueObservingOptions.Initial)) observer(new NSObservedChange());
            return new Disposer(() => { lock (_observers) if (_observers.TryGetValue(key, out var l)) l.Remove(observer); });
        }

        /// <summary>Tells the key-value observers of <paramref name="key"/> that its value changed.</summary>
        public virtual void DidChangeValue(string key)
        {
            Action<NSObservedChange>[] observers;
            lock (_observers) observers = _observers.TryGetValue(key, out var list) ? list.ToArray() : Array.Empty<Action<NSObservedChange>>();
            foreach (var observer in observers) observer(new NSObservedChange());
        }

        public virtual void AwakeFromNib() { }

        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        protected virtual void Dispose(bool disposing) { }

        sealed class Disposer : IDisposable
        {
            Action _dispose;
            public Disposer(Action dispose) { _dispose = dispose; }
            public void Dispose() { _dispose?.Invoke(); _dispose = null; }
        }
    }
}
