/*
 * Keeps the first-run time as a UTC date-time under one user-defaults key, reading and writing it
 * through the UserDefaults helper.
 */
using System;
using Playable.Application.Licensing.Trial;
using Playable.macOS.Services;

namespace Playable.Mac.Services.Licensing
{
    internal class UserDefaultsAppRunInfoStore : IAppRunInfoStore
    {
        private const string _userDefaultsKey = "FirstRun";

        public DateTime? GetFirstRunDateTime()
        {
            return UserDefaults.GetUtcDateTime(_userDefaultsKey);
        }

        public void SetFirstRunDateTime(DateTime value)
        {
            UserDefaults.SetUtcDateTime(_userDefaultsKey, value);
        }
    }
}
