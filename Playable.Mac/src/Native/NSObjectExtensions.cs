/*
 * Gets the Objective-C runtime class name of the object behind an NSObject's handle.
 */
using System.Runtime.InteropServices;
using Foundation;

namespace Playable.Mac.Native
{
    public static class NSObjectExtensions
    {
        public static string GetNativeClassName(this NSObject obj)
        {
            return Marshal.PtrToStringAuto(NativeMethods.class_getName(NativeMethods.object_getClass(obj.Handle)));
        }
    }
}
