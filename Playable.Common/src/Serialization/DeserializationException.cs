/*
 * Thrown for text that is not the expected JSON, optionally wrapping the parser's exception.
 */
using System;

namespace Playable.Common.Serialization
{
    public class DeserializationException : Exception
    {
        public DeserializationException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}
