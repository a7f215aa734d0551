/*
 * Supplies the stores that record the first-run time: user defaults, a user folder and a temp
 * folder, in that order.
 */
using System.Collections.Generic;
using Playable.Application.Files;
using Playable.Application.Licensing.Trial;
using Playable.macOS.Services;

namespace Playable.Mac.Services.Licensing
{
    public class AppRunInfoStoreProvider : IAppRunInfoStoreProvider
    {
        public AppRunInfoStoreProvider(IFileService fileService)
        {
            // The set is fixed per provider; the two folder stores share the file service passed
            // in.
            InfoStores = new IAppRunInfoStore[]
            {
                new UserDefaultsAppRunInfoStore(),
                new UserFolderAppRunInfoStore(fileService),
                new TempFolderAppRunInfoStore(fileService)
            };
        }

        public IEnumerable<IAppRunInfoStore> InfoStores { get; }
    }
}
