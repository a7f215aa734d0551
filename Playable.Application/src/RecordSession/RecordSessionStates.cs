/*
 * Names the record-session states as string constants, each equal to its own identifier. A state
 * can therefore be compared or shown as plain text, and the constants are listed in the order of
 * the session's dialogs and overlays.
 */
namespace Playable.Application.RecordSession
{
    public static class RecordSessionStates
    {
        public const string Idle = "Idle";
        public const string ShowingIntro = "ShowingIntro";
        public const string GettingFormat = "GettingFormat";
        public const string AwaitingCapture = "AwaitingCapture";
        public const string Capturing = "Capturing";
        public const string Saving = "Saving";
    }
}
