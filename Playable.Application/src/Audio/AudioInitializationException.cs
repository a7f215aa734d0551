/*
 * Exception that carries only a message and adds no other members.
 */
using System;

namespace Playable.Application.Audio
{
  public class AudioInitializationException : Exception
  {
    public AudioInitializationException(string message)
      : base(message)
    {
    }
  }
}
