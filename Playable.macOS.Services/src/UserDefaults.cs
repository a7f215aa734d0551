using System;
using System.Globalization;
using Foundation;

namespace Playable.macOS.Services
{
	/// <summary>
	/// Wraps the standard NSUserDefaults store with typed helpers. Dates go through the round-trip
	/// "o" format so a value written by SetUtcDateTime reads back with UTC kind.
	/// </summary>
	public static class UserDefaults
	{
		/// <summary>
		/// The key is absent in light mode, so StringForKey returns null and the comparison yields
		/// false.
		/// </summary>
		public static bool IsDarkMode => NSUserDefaults.StandardUserDefaults.StringForKey(UserDefaultKeys.AppleInterfaceStyle) == "Dark";

		/// <summary>
		/// Only a stored string that bool.TryParse accepts as true, such as "True" or "true", gives
		/// true; missing or unparsable values give false.
		/// </summary>
		public static bool IsDeveloper
		{
			get
			{
				string? value = GetString(UserDefaultKeys.IsDeveloper);
				return (value != null && bool.TryParse(value, out bool result) && result);
			}
		}

		public static void Clear(string key)
		{
			NSUserDefaults.StandardUserDefaults.RemoveObject(key);
		}

		public static void SetBool(string key, bool value)
		{
			NSUserDefaults.StandardUserDefaults.SetBool(value, key);
		}

		public static void SetInt(string key, int value)
		{
			NSUserDefaults.StandardUserDefaults.SetInt(value, key);
		}

		public static string? GetString(string key)
		{
			return NSUserDefaults.StandardUserDefaults.StringForKey(key);
		}

		/// <summary>
		/// Returns null both for a missing key and for a string not in the exact "o" format;
		/// RoundtripKind keeps the trailing Z as DateTimeKind.Utc.
		/// </summary>
		public static DateTime? GetUtcDateTime(string key)
		{
			string? value = NSUserDefaults.StandardUserDefaults.StringForKey(key);
			if (value == null)
			{
				return null;
			}

			if (!DateTime.TryParseExact(value, "o", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTime dateTime))
			{
				return null;
			}

			return dateTime;
		}

		/// <summary>
		/// Rejects Local and Unspecified kinds so every stored value carries the Z suffix
		/// GetUtcDateTime expects.
		/// </summary>
		public static void SetUtcDateTime(string key, DateTime value)
		{
			if (value.Kind != DateTimeKind.Utc)
			{
				throw new ArgumentException("Value must be UTC.", nameof(value));
			}

			string stringValue = value.ToString("o", CultureInfo.InvariantCulture);
			NSUserDefaults.StandardUserDefaults.SetString(stringValue, key);
		}
	}
}
