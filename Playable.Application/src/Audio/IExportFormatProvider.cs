/*
 * Lists the file types and their extensions available for audio export.
 */
using Playable.Application.Files;

namespace Playable.Application.Audio
{
	public interface IExportFormatProvider
	{
		FileType[] FileTypes { get; }
		string[] FileTypeExtensions { get; }
	}
}
