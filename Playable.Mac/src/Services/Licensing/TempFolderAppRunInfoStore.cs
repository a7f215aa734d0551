using System.IO;
using Playable.Application.Files;

namespace Playable.Mac.Services.Licensing
{
    /// <summary>
    /// Keeps the first-run date in a file in the temporary folder.
    /// </summary>
    internal class TempFolderAppRunInfoStore : FileAppRunInfoStore
    {
        public TempFolderAppRunInfoStore(IFileService fileService)
            : base(fileService, Path.Combine(Path.GetTempPath(), "Playable.FirstRun"))
        {
        }
    }
}
