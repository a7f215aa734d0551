using System;

namespace Playable.Common.Tasks
{
    public interface ITaskRunner
    {
        /// <summary>
        /// Runs the action on the main thread and returns when it is done.
        /// </summary>
        void InvokeOnMain(Action action);

        void StartInvokeOnBackground(Action action);
        void StartInvokeOnMain(Action action);
    }
}
