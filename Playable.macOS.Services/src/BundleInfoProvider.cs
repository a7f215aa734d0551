/*
 * Reads the app's identity from the main bundle's Info.plist and finds paths of files shipped
 * inside the bundle. Each property looks up its key on every access, and GetBundleContentFilePath
 * turns a file name into a bundle resource path.
 */
using System;
using Foundation;
using Playable.Application.Versioning;

namespace Playable.macOS.Services;

internal class BundleInfoProvider : IBundleInfoProvider
{
	#region IBundleInfoProvider Implementation

	/// <summary>
	/// The null-forgiving operator assumes the key is present in Info.plist; a missing key would
	/// make ToString fail on null.
	/// </summary>
	public string BundleName => NSBundle.MainBundle.ObjectForInfoDictionary("CFBundleName")!.ToString();
	public string BundleShortVersionString => NSBundle.MainBundle.ObjectForInfoDictionary("CFBundleShortVersionString")!.ToString();
	public string BundleVersion => NSBundle.MainBundle.ObjectForInfoDictionary("CFBundleVersion")!.ToString();
	public string HumanReadableCopyright => NSBundle.MainBundle.ObjectForInfoDictionary("NSHumanReadableCopyright")!.ToString();

	/// <summary>
	/// Splits at the last period, so "Sounds/click.wav" becomes name "Sounds/click" and extension
	/// "wav", and "a.b.txt" becomes "a.b" and "txt"; the input is expected to contain a period.
	/// </summary>
	public string GetBundleContentFilePath(string bundlePath)
	{
		bundlePath = bundlePath.Trim(); // Don't want any hidden spaces at the start or end of the trimmed section

		int periodIndex = bundlePath.LastIndexOf('.');
		string resourceName = bundlePath.Substring(0, periodIndex);
		string resourceExtension = bundlePath.Substring(periodIndex + 1, bundlePath.Length - periodIndex - 1);
		string? path = NSBundle.MainBundle.PathForResource(resourceName, resourceExtension);

		// PathForResource yields null when the bundle has no such resource, and that null is
		// returned as is.
		return path!;
	}
	#endregion
}
