using System.IO;

namespace Playable.Common
{
    public static class PathUtils
    {
        /// <summary>
        /// "a.WAV" gives "WAV"; a path without an extension gives "".
        /// </summary>
        public static string GetNonDottedExtension(string path) => Path.GetExtension(path).TrimStart('.');

        public static bool IsValidFilename(string filename) =>
            !string.IsNullOrWhiteSpace(filename) && filename.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;

        public static bool IsValidFilePath(string path) =>
            !string.IsNullOrWhiteSpace(path) && path.IndexOfAny(Path.GetInvalidPathChars()) < 0;

        /// <summary>
        /// Turns alternative separators into the platform's separator.
        /// </summary>
        public static string ReplaceDirectorySeparatorChars(string path) =>
            path.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
    }
}
