using Playable.Application.Audio;

namespace Playable.macOS.Audio
{
	/// <summary>
	/// Represents an access to an audio file before it has been loaded.
	/// </summary>
	public class AudioFileNotProcessedException : AudioException
	{
		public AudioFileNotProcessedException(string message) : base(message)
		{
		}
	}
}
