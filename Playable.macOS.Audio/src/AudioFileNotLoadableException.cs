using System;
using Playable.Application.Audio;

namespace Playable.macOS.Audio
{
	/// <summary>
	/// Represents an audio file that cannot be opened, for example one of an unsupported format.
	/// </summary>
	public class AudioFileNotLoadableException : AudioException
	{
		public AudioFileNotLoadableException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
