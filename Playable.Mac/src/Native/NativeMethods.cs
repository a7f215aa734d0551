/*
 * Declares P/Invoke bindings into the Objective-C runtime library for getting an object's class
 * and a class's name.
 */
using System;
using System.Runtime.InteropServices;

namespace Playable.Mac.Native
{
    public class NativeMethods
    {
        [DllImport("/usr/lib/libobjc.dylib", EntryPoint = "object_getClass")]
        public static extern IntPtr object_getClass(IntPtr obj);

        [DllImport("/usr/lib/libobjc.dylib", EntryPoint = "class_getName")]
        internal static extern IntPtr class_getName(IntPtr cls);
    }
}
