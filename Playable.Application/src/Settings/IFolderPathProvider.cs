/*
 * Supplies folder paths as strings for the user profile, the library, application support and
 * logs.
 */
namespace Playable.Application.Settings
{
    public interface IFolderPathProvider
    {
        // Properties.

        string UserProfileFolder { get; }

        string LibraryFolder { get; }

        string ApplicationSupportAppFolder { get; }

        string LogsAppFolder { get; }
    }
}
