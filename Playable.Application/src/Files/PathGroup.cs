/*
 * Sorts paths by extension into project, audio and unknown groups, with each path landing in
 * exactly one group and the project check coming first; order within each group follows the input.
 */
using System.Collections.Generic;
using System.Linq;

namespace Playable.Application.Files
{
    public class PathGroup
    {
        public PathGroup(string[] paths)
        {
            var projectPaths = new List<string>();
            var audioPaths = new List<string>();
            var unknownPaths = new List<string>();

            foreach (var path in paths)
            {
                if (FileTypes.ProjectFileType.PathHasExtension(path))
                {
                    projectPaths.Add(path);
                }
                else if (FileTypes.AudioFileTypes.Any(x => x.PathHasExtension(path)))
                {
                    audioPaths.Add(path);
                }
                else
                {
                    unknownPaths.Add(path);
                }
            }

            ProjectPaths = projectPaths.ToArray();
            AudioPaths = audioPaths.ToArray();
            UnknownPaths = unknownPaths.ToArray();
        }

        public string[] ProjectPaths { get; }
        public string[] AudioPaths { get; }
        public string[] UnknownPaths { get; }
        /// <summary>
        /// An empty input satisfies neither check; IsOnlyAudioPaths needs at least one audio path
        /// and no other paths.
        /// </summary>
        public bool IsOnlySingleProjectPath => ProjectPaths.Length == 1 && AudioPaths.Length == 0 && UnknownPaths.Length == 0;
        public bool IsOnlyAudioPaths => ProjectPaths.Length == 0 && AudioPaths.Length > 0 && UnknownPaths.Length == 0;
    }
}
