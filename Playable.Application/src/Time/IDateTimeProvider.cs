/*
 * Supplies the current UTC time through one property, keeping clock reads behind an interface.
 */
using System;

namespace Playable.Application.Time
{
    public interface IDateTimeProvider
    {
        DateTime UtcNow { get; }
    }
}
