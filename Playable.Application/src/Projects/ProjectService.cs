/*
 * Loads and saves projects as JSON files and announces each step over the message service. Opening
 * reads the text and deserializes it while ProjectChanged messages are held back. It then stamps
 * the file path, resolves each track's audio path against the project folder and sends
 * ProjectOpened. Saving writes to the project's own path or, when it has none, to a path the user
 * picks, after recomputing each track's relative path against the target folder. The other public
 * methods only ask the user or send request messages for other handlers to act on.
 */
using System.Collections.Generic;
using Playable.Application.Files;
using Playable.Application.Users;
using Playable.Common.Serialization;
using Playable.Domain;
using Playable.Messaging;
using Newtonsoft.Json;
using System.IO;

namespace Playable.Application.Projects
{
    using Common.Logging;

    internal class ProjectService : IProjectService
    {
        private readonly IFileService _fileService;
        private readonly IUserDialogService _userDialogService;
        private readonly IMessageService _messageService;
        private readonly IJsonSerializer _jsonSerializer;

        public ProjectService(
            IFileService fileService,
            IUserDialogService userDialogService,
            IMessageService messageService,
            IJsonSerializer jsonSerializer
            )
        {
            _fileService = fileService;
            _userDialogService = userDialogService;
            _messageService = messageService;
            _jsonSerializer = jsonSerializer;
        }

        public Project OpenProjectOrNull(string filePath)
        {
            var text = _fileService.ReadAllText(filePath);
            // A null read ends the open here, before ProjectChanged is suppressed, so no Allow is
            // needed on this path.
            if (text == null)
            {
                return null;
            }

            // ProjectChanged is held back while the loaded project gets its file path and track
            // paths. The finally re-allows it on every exit, including the return after a failed
            // deserialization.
            MessageService.Instance.Suppress(MessageNames.ProjectChanged);
            try
            {
                Project project;
                try
                {
                    project = _jsonSerializer.Deserialize<Project>(text);
                }
                catch (DeserializationException e)
                {
                    Log.Instance.Error("Cannot deserialize " + filePath + ". " + e);
                    _userDialogService.WarnNonModal($"The project {filePath} has an unexpected format and cannot not be opened.");
                    return null;
                }
                // Must be set before the path update, which resolves relative track paths against
                // this file's directory.
                project.FilePath = filePath;

                UpdateAudioItemPathsOnRead(project);

                NotifyProjectOpened(project);
                return project;
            }
            finally
            {
                MessageService.Instance.Allow(MessageNames.ProjectChanged);
            }
        }

        public void SaveProject(Project project)
        {
            // A project with no file path yet goes through Save As, so the user is asked where to
            // write it.
            if (string.IsNullOrEmpty(project.FilePath))
            {
                SaveProjectAs(project);
                return;
            }
            WriteProject(project, project.FilePath);
            NotifyProjectSaved(project);
        }

        public void SaveProjectAs(Project project)
        {
            var filePath = _fileService.GetSaveAsFilePathOrNull(FileTypes.ProjectFileType, project.FilePath);
            if (filePath == null)
            {
                // A null path ends the call with nothing written, FilePath unchanged and no
                // ProjectSaved message.
                return;
            }

            WriteProject(project, filePath);

            // Assigned only after the write, so a write that throws leaves the project pointing at
            // its previous file.
            project.FilePath = filePath;

            NotifyProjectSaved(project);
        }

        private void WriteProject(Project project, string filePath)
        {
            // Relative paths are taken against the target file's directory, not project.FilePath,
            // because Save As may place the project in a new folder.
            FixUpPathsBeforeWrite(project, filePath);
            var text = JsonConvert.SerializeObject(project, Formatting.Indented);

            _fileService.WriteAllText(filePath, text);
        }

        private void FixUpPathsBeforeWrite(Project project, string projectFilePath)
        {
            // A trailing separator is appended to the folder; for a target of /music/set/p on a
            // system whose separator is a slash, the base is /music/set/.
            var basePath = $"{Path.GetDirectoryName(projectFilePath)}{Path.DirectorySeparatorChar}";
            foreach (var track in project.Tracks)
            {
                track.RelativePath = PathConverter.GetRelativePath(basePath, track.AbsolutePath);
            }
        }

        /// <summary>
        /// Each track's relative path is tried first, and if it points at an existing file that
        /// becomes the absolute path. Otherwise an existing absolute path is kept and its relative
        /// path refreshed. A track found by neither keeps both stored paths.
        /// </summary>
        private void UpdateAudioItemPathsOnRead(Project project)
        {
            var projectDirectory = Path.GetDirectoryName(project.FilePath);

            var audioItemsWithNotFoundRelativePaths = new List<Domain.Track>();
            foreach (var track in project.Tracks)
            {
                if (track.RelativePath != null)
                {
                    // GetFullPath folds .. segments: folder /music/set with relative
                    // ../audio/x.wav gives /music/audio/x.wav.
                    var audioItemAbsolutePath = Path.GetFullPath(Path.Combine(projectDirectory, track.RelativePath));
                    if (_fileService.FileExists(audioItemAbsolutePath))
                    {
                        track.AbsolutePath = audioItemAbsolutePath;
                        continue;
                    }
                }
                if (_fileService.FileExists(track.AbsolutePath))
                {
                    track.RelativePath = PathConverter.GetRelativePath($"{projectDirectory}{Path.DirectorySeparatorChar}", track.AbsolutePath);
                }
                else
                {
                    audioItemsWithNotFoundRelativePaths.Add(track);
                }
            }
        }

        private void NotifyProjectOpened(Project project)
        {
            _messageService.Send(MessageNames.ProjectOpened, project);
        }

        private void NotifyProjectSaved(Project project)
        {
            _messageService.Send(MessageNames.ProjectSaved, project);
        }
        /// <summary>
        /// New projects are announced with the same ProjectOpened message as opened ones.
        /// </summary>
        public void NotifyProjectCreated(Project project)
        {
            _messageService.Send(MessageNames.ProjectOpened, project);
        }

        public bool AskToSaveProject(string projectName)
        {
            // Save sends a ProjectSave request carrying no project and returns true, and DontSave
            // returns true. Cancel or any other answer returns false, telling the caller not to go
            // on.
            var response = _userDialogService.Question($"Would you like to save {projectName}?", 
                UserDialogResponses.Save, UserDialogResponses.DontSave, UserDialogResponses.Cancel);
            bool proceed = false;
            if (response == UserDialogResponses.Save)
            {
                MessageService.Instance.Send(MessageNames.ProjectSave);
                proceed = true;
            }
            if (response == UserDialogResponses.DontSave)
            {
                proceed = true;
            }
            return proceed;
        }

        public void NewProject()
        {
            _messageService.Send(MessageNames.ProjectNew);
        }

        public void SaveCurrentProjectAs()
        {
            _messageService.Send(MessageNames.ProjectSaveAs);
        }

        public void SaveCurrentProject()
        {
            _messageService.Send(MessageNames.ProjectSave);
        }
    }
}
