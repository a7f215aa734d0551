/*
 * Builds FileLoader instances that share one set of services, so callers supply only the path, the
 * processing delegate and an optional log name. Each call returns a new loader with its own state
 * machine starting in Initial, and nothing is cached per path.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Playable.Application.Settings;
using Playable.Common.Tasks;

namespace Playable.Application.Files
{
    internal class FileLoaderFactory : IFileLoaderFactory
    {
        private readonly IFileService _fileService;
        private readonly IPlatformFileService _platformFileService;
        private readonly ITaskRunner _taskRunner;
        private readonly IApplicationSettings _applicationSettings;

        public FileLoaderFactory(IFileService fileService, IPlatformFileService platformFileService, ITaskRunner taskRunner, IApplicationSettings applicationSettings)
        {
            _fileService = fileService;
            _platformFileService = platformFileService;
            _taskRunner = taskRunner;
            _applicationSettings = applicationSettings;
        }

        public IFileLoader NewFileLoader(string filePath, Func<CancellationToken, Task<FileProcessingResult>> processFileAsync, string name = null)
        {
            return new FileLoader(filePath, processFileAsync, _fileService, _platformFileService, _taskRunner, _applicationSettings, name);
        }
    }
}
