/*
 * Holds the NSUserDefaults key names the macOS layer reads or writes, including system and AppKit
 * keys.
 */
namespace Playable.macOS.Services
{
	public class UserDefaultKeys
	{
		public const string AppleInterfaceStyle = "AppleInterfaceStyle";
		public const string ConstraintBasedLayoutVisualizeMutuallyExclusiveConstraints = "NSConstraintBasedLayoutVisualizeMutuallyExclusiveConstraints";
		public const string InitialToolTipDelay = "NSInitialToolTipDelay";
		public const string AutomaticPeriodSubstitutionEnabled = "NSAutomaticPeriodSubstitutionEnabled";
		public const string IsDeveloper = "IsDeveloper";
	}
}
