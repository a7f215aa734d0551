/*
 * Converts file types into a platform-specific value, typed only as object.
 */
namespace Playable.Application.Files
{
    public interface IFileTypeConverter
    {
        object Convert(FileType[] fileTypes);
    }
}
