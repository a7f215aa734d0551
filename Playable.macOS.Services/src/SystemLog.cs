/*
 * Routes the app's log lines to the macOS system log through a direct call into Foundation's
 * NSLog.
 */
using System.Runtime.InteropServices;
using Foundation;
using Playable.Common.Logging;

namespace Playable.macOS.Services;

public class SystemLog : ISystemLog
{
	public void WriteLine(object obj)
	{
		NSLogHelper.NSLog(obj);
	}

	public void WriteLine()
	{
		NSLogHelper.NSLog();
	}

	/// <summary>
	/// Both overloads sit at the same call depth below WriteLine, so they pass the same
	/// stackTraceOffset.
	/// </summary>
	private static class NSLogHelper
	{
		// https://developer.apple.com/documentation/foundation/1395275-nslog (Not quite right, this is description for Swift)

		[DllImport("/System/Library/Frameworks/Foundation.framework/Foundation", EntryPoint = "NSLog")]
		static extern void NSLog(nint format, [MarshalAs(UnmanagedType.LPStr)] string s);

		/// <summary>
		/// The message goes in as a "%s" argument, so percent signs in it are printed as text; the
		/// native format string is released after each call.
		/// </summary>
		public static void NSLog()
		{
			string message = Log.GetMessage(stackTraceOffset: 2, omitNamespaceInformation: true);
			nint format = NSString.CreateNative("%s");
			NSLog(format, message);
			NSString.ReleaseNative(format);
		}

		public static void NSLog(object obj)
		{
			string message = Log.GetMessage(obj, stackTraceOffset: 2, omitNamespaceInformation: true);
			nint format = NSString.CreateNative("%s");
			NSLog(format, message);
			NSString.ReleaseNative(format);
		}
	}
}
