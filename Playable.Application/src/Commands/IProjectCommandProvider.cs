/*
 * Supplies the command that deletes the currently selected project item.
 */
namespace Playable.Application.Commands
{
	public interface IProjectCommandProvider
	{
		ICommand DeleteSelectedProjectItem { get; }
	}
}
