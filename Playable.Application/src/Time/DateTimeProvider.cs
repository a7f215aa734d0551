/*
 * Supplies the system clock's current UTC time to code that reads IDateTimeProvider.
 */
using System;

namespace Playable.Application.Time
{
    public class DateTimeProvider : IDateTimeProvider
    {
        public DateTime UtcNow => DateTime.UtcNow;
    }
}
