/*
 * Lists the export formats in the fixed order M4a, Wav, Mp3, with a matching extension array built
 * once from them. Both properties return the same shared arrays on every call.
 */
using System.Linq;
using Playable.Application.Files;

namespace Playable.Application.Audio
{
    internal class ExportFormatProvider : IExportFormatProvider
    {
        private static readonly FileType[] _fileTypes =
        {
            Playable.Application.Files.FileTypes.M4a, Playable.Application.Files.FileTypes.Wav,
            Playable.Application.Files.FileTypes.Mp3
        };

        private static readonly string[] _filenameExtensions = _fileTypes.Select(x => x.Extension).ToArray();

        public FileType[] FileTypes => _fileTypes;
        public string[] FileTypeExtensions => _filenameExtensions;
    }
}
