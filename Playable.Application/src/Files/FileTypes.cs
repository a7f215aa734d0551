/*
 * Fixed catalogue of the project type and the audio types the application opens, used by dialogs
 * and by path sorting. Static initializers run in declaration order, so the named types exist
 * before the audio array is built, and the array exists before the extension set built from it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Playable.Application.Files
{
    public static class FileTypes
    {
        public static FileType ProjectFileType { get; } = new FileType("playable",
            "Playable projects",
            "Playable Project");

        public static FileType Wav { get; } = new FileType("wav");
        public static FileType Mp3 { get; } = new FileType("mp3");
        public static FileType M4a { get; } = new FileType("m4a");

        public static FileType[] AudioFileTypes { get; } = 
        {
            Wav, // Most common first so they appear first in dialogs as this first is the default
            new FileType("wave"), // Also a Windows-type wav
            new FileType("bwf"), // Also a Windows-type wav
            Mp3, // Next most common
            new FileType("aiff"),
            new FileType("aif"),
            new FileType("aifc"),
            new FileType("ac3"),
            new FileType("amr"),
            new FileType("flac"),
            M4a,
            new FileType("mp2")
        };

        /// <summary>
        /// Union compares by reference because FileType has no equality override; the project type
        /// comes first.
        /// </summary>
        public static FileType[] AllFileTypes { get; } = new [] {ProjectFileType}.Union(AudioFileTypes).ToArray();

        private static readonly HashSet<string> _audioFileTypeDottedExtensions = new HashSet<string>(
            AudioFileTypes.Select(x => x.DottedExtension), StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Case-insensitive set lookup; a path without an extension gives an empty string, which is
        /// not in the set.
        /// </summary>
        public static bool IsAudioFileType(string filePath)
        {
            var extension = Path.GetExtension(filePath);

            return _audioFileTypeDottedExtensions.Contains(extension);
        }
    }
}
