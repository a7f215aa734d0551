using System.IO;
using Playable.Application.Files;

namespace Playable.Mac.Services.Licensing
{
    /// <summary>
    /// Keeps the first-run date in a file in the user's application folder.
    /// </summary>
    internal class UserFolderAppRunInfoStore : FileAppRunInfoStore
    {
        public UserFolderAppRunInfoStore(IFileService fileService)
            : base(fileService, Path.Combine(fileService.DefaultUserApplicationDirectory, ".FirstRun"))
        {
        }
    }
}
