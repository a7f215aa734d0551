/*
 * Constant names identifying the open and save file commands.
 */
namespace Playable.Application.Commands
{
	internal static class FileCommandNames
	{
		public const string Open = "Open";
		public const string Save = "Save";
	}
}
