/*
 * Stores the last used export file extension, or a default when none was stored.
 */
namespace Playable.Application.Export
{
    public interface IExportSettings
    {
        string LastUsedExportFileTypeExtensionOrDefault { get; set; }
    }
}
