using System.IO;

namespace Playable.Common
{
    public static class StringExtensions
    {
        /// <summary>
        /// Replaces or adds the extension: "/m/a.txt" with "wav" gives "/m/a.wav".
        /// </summary>
        public static string WithExtension(this string path, string nonDottedExtension) =>
            Path.ChangeExtension(path, nonDottedExtension);

        /// <summary>
        /// Adds a trailing separator unless there is one already; an empty path stays empty.
        /// </summary>
        public static string EndingWithDirectorySeparator(this string path) =>
            path.Length == 0 || path.EndsWith(Path.DirectorySeparatorChar) ? path : path + Path.DirectorySeparatorChar;
    }
}
