/*
 * Expresses toPath relative to fromPath through System.Uri, then unescapes the result so that, for
 * example, %20 becomes a space again.
 */
using System;
using Playable.Common;

namespace Playable.Application.Files
{
    internal static class PathConverter
    {
        public static string GetRelativePath(string fromPath, string toPath) =>
            PathUtils.ReplaceDirectorySeparatorChars(Uri.UnescapeDataString(
                new Uri(PathUtils.ReplaceDirectorySeparatorChars(fromPath)).MakeRelativeUri(new Uri(PathUtils.ReplaceDirectorySeparatorChars(toPath))).OriginalString));
    }
}
