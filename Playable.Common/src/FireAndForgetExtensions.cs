using System;
using System.Threading.Tasks;
using Playable.Common.Logging;

namespace Playable.Common
{
    public static class FireAndForgetExtensions
    {
        /// <summary>
        /// Lets the task run on without waiting. Its exception goes to onException, or to the log
        /// when no handler is given.
        /// </summary>
        public static async void FireAndForget(this Task task, Action<Exception> onException = null)
        {
            try
            {
                await task.ConfigureAwait(false);
            }
            catch (Exception e)
            {
                (onException ?? Log.Instance.Error)(e);
            }
        }
    }
}
