using System;
using System.Threading.Tasks;
using Foundation;
using Playable.Common;
using Playable.Common.Logging;
using Playable.Common.Tasks;

namespace Playable.macOS.Services;

public class TaskRunner : NSObject, ITaskRunner
{
	/// <summary>
	/// Shared instance; the container registers its own separate singleton.
	/// </summary>
	public static readonly TaskRunner Instance = new();

	public void Invoke(Action action)
	{
		var task = new Task(action);
		// Runs the action on the calling thread; an exception captured in the task is rethrown here.
		task.RunSynchronously();
		task.GetAwaiter().GetResult();
	}

	public void InvokeOnMain(Action action)
	{
		InvokeOnMainThread(action);
	}

	public void StartInvokeOnBackground(Action action)
	{
		// Exceptions from the background work are logged instead of being lost.
		Task.Run(action).FireAndForget(exception => Log.Instance.Error(exception));
	}

	public void StartInvokeOnMain(Action action)
	{
		BeginInvokeOnMainThread(action);
	}
}
