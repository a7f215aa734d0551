/*
 * Turns NSError results from AVFoundation calls into log entries or AudioException; a null error
 * means success, and both methods then do nothing. Throw logs the error before throwing its
 * description.
 */
using Foundation;
using Playable.Application.Audio;
using Playable.Common.Logging;
using System;
using System.Diagnostics;

namespace Playable.macOS.Audio
{
    internal static class AudioError
    {
        public static void Throw(NSError error)
        {
            if (error != null)
            {
                Log(error);
                throw new AudioException(error.Description);
            }
        }

        public static void Log(NSError error)
        {
            if (error != null)
            {
                Playable.Common.Logging.Log.Instance.Error($"{error}{Environment.NewLine}{new StackTrace()}");
            }
        }
    }
}
