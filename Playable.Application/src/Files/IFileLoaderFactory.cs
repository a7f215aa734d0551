/*
 * Creates a loader for one file path that runs the given cancellable processing function; the name
 * is optional.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Playable.Application.Files
{
    public interface IFileLoaderFactory
    {
        IFileLoader NewFileLoader(string filePath, Func<CancellationToken, Task<FileProcessingResult>> processFile, string name = null);
    }
}
