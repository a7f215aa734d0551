using System;

namespace Playable.Application.Audio
{
  /// <summary>
  /// A failure of the audio system, such as a file that cannot be played.
  /// </summary>
  public class AudioException : Exception
  {
    public AudioException(string message) : base(message)
    {
    }

    public AudioException(string message, Exception innerException) : base(message, innerException)
    {
    }
  }
}
