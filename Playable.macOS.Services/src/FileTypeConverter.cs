/*
 * Maps each file type to its extension string, returning a string array typed as object.
 */
using System.Linq;
using Playable.Application.Files;

namespace Playable.macOS.Services;

public class FileTypeConverter : IFileTypeConverter
{
	public object Convert(FileType[] fileTypes)
	{
		return fileTypes.Select(fileType => fileType.Extension).ToArray();
	}
}
