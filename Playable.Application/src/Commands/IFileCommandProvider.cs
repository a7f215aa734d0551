/*
 * Supplies the open, save and save-as commands as command objects.
 */
namespace Playable.Application.Commands
{
	public interface IFileCommandProvider
	{
		ICommand Open { get; }
		ICommand Save { get; }
		ICommand SaveAs { get; }
	}
}
