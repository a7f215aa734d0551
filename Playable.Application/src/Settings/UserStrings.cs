/*
 * Holds user-facing message text; UnableToLoadFileSentence is a format string whose {0} is filled
 * with what failed to load.
 */
using Playable.Domain;

namespace Playable.Application.Settings
{
    public static class UserStrings
    {
        public static readonly string FileLocationAccessAdviceSentence = "Please check your System Preferences to make sure Playable is allowed access to this location.";
        public static readonly string UnableToLoadFileSentence = "{0} could not be loaded. It may have an incompatible format.";
    }
}
