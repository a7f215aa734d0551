using System;
using Playable.Application.Audio;

namespace Playable.macOS.Audio
{
	/// <summary>
	/// Represents an error caused by an invalid player node.
	/// </summary>
	public class InvalidPlayerNodeException : AudioException
	{
		/// <summary>
		/// Initializes a node failure with the supplied message.
		/// </summary>
		/// <param name="message">The description of the node failure.</param>
		public InvalidPlayerNodeException(string message) : base(message)
		{
		}

		/// <summary>
		/// Initializes a node failure with the supplied message and inner exception.
		/// </summary>
		/// <param name="message">The description of the node failure.</param>
		/// <param name="innerException">The exception that triggered this failure.</param>
		public InvalidPlayerNodeException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
