/*
 * Constant name identifying the delete-project-item command.
 */
namespace Playable.Application.Commands
{
	internal static class ProjectCommandNames
	{
		public const string DeleteProjectItem = "DeleteProjectItem";
	}
}
