/*
 * Exception carrying only a message, with no inner exception or extra fields.
 */
using System;

namespace Playable.Infrastructure
{
    public class FileReadAccessException : Exception
    {
        public FileReadAccessException(string message)
            : base(message)
        {
        }
    }
}
