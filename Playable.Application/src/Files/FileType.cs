/*
 * Describes one file type by its extension without the dot, plus an optional dialog phrase and
 * title, and tests paths against it case-insensitively, e.g. a.WAV matches wav.
 */
using System;
using System.IO;

namespace Playable.Application.Files
{
    public class FileType
    {
        public string Extension { get; }
        
        // String phrase used in file dialogs. Must include the Extension if specified.
        public string PluralPhrase { get; }
        
        public string SingularTitle { get; }
        
        public FileType(string extension) : this(extension, null, null)
        {
        }

        public FileType(string extension, string pluralPhrase, string singularTitle)
        {
            Extension = extension;
            PluralPhrase = pluralPhrase;
            SingularTitle = singularTitle;
        }

        public string DottedExtension => "." + Extension;

        /// <summary>
        /// Path.GetExtension includes the dot, hence the comparison with DottedExtension; a path
        /// without an extension yields an empty string, which never matches.
        /// </summary>
        public bool PathHasExtension(string path)
        {
            return string.Equals(Path.GetExtension(path), DottedExtension, StringComparison.OrdinalIgnoreCase);
        }
    }
}
