/*
 * An executable command whose availability is refreshed by UpdateCanExecute and announced through
 * CanExecuteChanged.
 */
using Playable.Application.Events;
using System;

namespace Playable.Application.Commands
{
	public interface ICommand
	{
		bool CanExecute { get; }
		void UpdateCanExecute();
		event EventHandler<EventArgs<bool>> CanExecuteChanged;
		void Execute();
	}
}
