/*
 * Reads and writes a stored first-run time; the read is nullable, so a store can report that it
 * holds no value.
 */
using System;

namespace Playable.Application.Licensing.Trial
{
    public interface IAppRunInfoStore
    {
        DateTime? GetFirstRunDateTime();

        void SetFirstRunDateTime(DateTime value);
    }
}
