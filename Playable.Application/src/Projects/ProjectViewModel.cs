/*
 * Wraps one Project for the UI and reacts to project messages: saving, change tracking, adding,
 * inserting and deleting tracks. It subscribes at construction, through Activate, and stays
 * subscribed until Deactivate. Change and save messages drive the ProjectChanged flag, which
 * AskUserToSave uses to avoid needless prompts. Save calls also store the project path as the last
 * accessed one in user settings.
 */
using System;
using System.IO;
using System.Linq;
using Playable.Application.Activation;
using Playable.Application.Files;
using Playable.Application.Messages;
using Playable.Application.Settings;
using Playable.Application.Track;
using Playable.Application.Tracks;
using Playable.Domain;
using Playable.Messaging;

namespace Playable.Application.Projects;

public class ProjectViewModel : IProjectViewModel, IActivatable, IDeactivatable
{
    private readonly IProjectService _projectService;
    private readonly IFileService _fileService;
    private readonly IMessageService _messageService;
    private readonly IUserSettingsProvider _userSettingsProvider;
    private readonly IApplicationViewModel _applicationViewModel;
    private readonly ITracksViewModelFactory _tracksViewModelFactory;
    private bool _projectChanged;
    /// <summary>
    /// Remembers an accepted save prompt, and is cleared whenever a new change is flagged.
    /// </summary>
    private bool _askedToSave;

    public ProjectViewModel(Project project, IProjectService projectService, IFileService fileService, IMessageService messageService, IUserSettingsProvider userSettingsProvider,
        ITracksViewModelFactory tracksViewModelFactory, IApplicationViewModel applicationViewModel)
    {
        Project = project;
        _projectService = projectService;
        _fileService = fileService;
        _messageService = messageService;
        _userSettingsProvider = userSettingsProvider;
        _tracksViewModelFactory = tracksViewModelFactory;
        _applicationViewModel = applicationViewModel;

        // The instance receives messages as soon as it is built, so a caller that drops it must
        // call Deactivate.
        Activate();
    }

    /// <summary>
    /// Each name and generic type here must be matched by the same pair in Unsubscribe, or the
    /// handler stays registered.
    /// </summary>
    private void Subscribe()
    {
        _messageService.Subscribe(this, "ProjectSave", ProjectSaveMessageReceived);
        _messageService.Subscribe(this, "ProjectSaveAs", ProjectSaveAsMessageReceived);
        _messageService.Subscribe(this, "ProjectAddTracks", ProjectAddTracksMessageReceived);
        _messageService.Subscribe<Project>(this, "ProjectOpened", ProjectOpenedMessageReceived);
        _messageService.Subscribe(this, "ProjectChanged", ProjectChangedMessageReceived);
        _messageService.Subscribe<Project>(this, "ProjectSaved", ProjectSavedMessageReceived);
        _messageService.Subscribe<string[]>(this, "AddFilesToProject", AddFilesToProjectMessageReceived);
        _messageService.Subscribe<ITrackViewModel>(this, "ProjectItemDelete", ProjectItemDeleteMessageReceived);
        // Goes through the static Instance, which uses the global MessageService rather than
        // _messageService.
        InsertFilesInProjectMessage.Instance.Subscribe(this, InsertFilesInProjectMessageReceived);
    }

    private void Unsubscribe()
    {
        _messageService.Unsubscribe(this, "ProjectSave");
        _messageService.Unsubscribe(this, "ProjectSaveAs");
        _messageService.Unsubscribe(this, "ProjectAddTracks");
        _messageService.Unsubscribe<Project>(this, "ProjectOpened");
        _messageService.Unsubscribe(this, "ProjectChanged");
        _messageService.Unsubscribe<Project>(this, "ProjectSaved");
        _messageService.Unsubscribe<string[]>(this, "AddFilesToProject");
        _messageService.Unsubscribe<ITrackViewModel>(this, "ProjectItemDelete");
        InsertFilesInProjectMessage.Instance.Unsubscribe(this);
    }

    public Project Project { get; }

    private void ProjectSaveMessageReceived()
    {
        SaveProject();
    }

    private void ProjectSaveAsMessageReceived()
    {
        _projectService.SaveProjectAs(Project);
        
        // The path is read after the call, so whatever path the save leaves on Project is the one
        // stored.
        UpdateLastAccessedProjectFilePath(Project.FilePath);
    }

    private void ProjectAddTracksMessageReceived()
    {
        _fileService.OpenAudioFiles();
    }

    private void ProjectOpenedMessageReceived(Project project)
    {
        ProjectChanged = false;
    }

    private void ProjectChangedMessageReceived()
    {
        // Only the ProjectOpened and ProjectSaved messages clear this flag again; the automatic
        // save below does not clear it directly.
        ProjectChanged = true;

        if (_userSettingsProvider.Settings.AutomaticallySaveChanges && Project.HasFile)
        {
            SaveProject();
        }
    }

    private void ProjectSavedMessageReceived(Project project)
    {
        ProjectChanged = false;
    }

    public bool ProjectChanged
    {
        get => _projectChanged;
        private set
        {
            _projectChanged = value;

            // Setting false keeps _askedToSave, while setting true resets it so the next
            // AskUserToSave prompts again.
            if (_projectChanged)
            {
                _askedToSave = false;
            }
        }
    }

    public void SaveProject()
    {
        _projectService.SaveProject(Project);
        UpdateLastAccessedProjectFilePath(Project.FilePath);
    }

    private void UpdateLastAccessedProjectFilePath(string? projectFilePath)
    {
        _userSettingsProvider.Settings.LastAccessedProjectFilePath = projectFilePath;
        _userSettingsProvider.Save();
    }

    private void InsertFilesInProjectMessageReceived(InsertFilesInProjectMessageArgs args)
    {
        // Non-audio paths are dropped before any track is created.
        var filePaths = args.FilePaths.Where(FileTypes.IsAudioFileType);

        // Advances only for newly created tracks, so they stay contiguous. With Index 2 and paths
        // a, b (already present) and c, a goes to 2 and c to 3.
        var trackIndexOffset = 0;

        foreach (var absoluteFilePath in filePaths)
        {
            // A path already in the project is skipped, so duplicates never create a second track.
            var track = Project.Tracks.FirstOrDefault(x => x.AbsolutePath == absoluteFilePath);
            if (track is not null)
            {
                continue;
            }

            track = new Playable.Domain.Track
            {
                AbsolutePath = absoluteFilePath
            };
                        
            Project.Tracks.Insert(args.Index + trackIndexOffset++, track);
        }
    }
    
    private void AddFilesToProjectMessageReceived(string[] absoluteFilePaths)
    {
        // After the loop this holds the track for the last path, whether it was found or created,
        // so that one is selected. With an empty array nothing is sent.
        Playable.Domain.Track? track = null;
        
        foreach (var absoluteFilePath in absoluteFilePaths)
        {
            track = Project.Tracks.FirstOrDefault(x => x.AbsolutePath == absoluteFilePath);
            if (track is not null)
            {
                continue;
            }

            track = new Playable.Domain.Track
            {
                AbsolutePath = absoluteFilePath
            };
            
            Project.Tracks.Add(track);
        }
        
        if (track is not null)
        {
            _messageService.Send("TrackSelectTrack", track);
        }
    }
    
    private void ProjectItemDeleteMessageReceived(ITrackViewModel? trackViewModel)
    {
        if (trackViewModel is null)
        {
            return;
        }

        // The index is taken before removal, so afterward it points at the track that followed the
        // removed one.
        var removedIndex = _applicationViewModel.TracksViewModel.IndexOf(trackViewModel);
        
        Project.Tracks.Remove(trackViewModel.Track);

        // When the removed track was last, or the index was not found, the fallback picks the new
        // last track. For tracks A, B and C, deleting C selects B. For an emptied project null is
        // sent.
        var nextTrack = Project.Tracks.ElementAtOrDefault(removedIndex) ?? Project.Tracks.LastOrDefault();
        
        _messageService.Send("TrackSelectTrack", nextTrack);
    }
    
    public string GetDisplayFileName()
    {
        if (Project.FilePath is not null)
        {
            return Path.GetFileName(Project.FilePath);
        }

        return "Untitled";
    }

    /// <summary>
    /// Returns true without prompting when nothing changed or a prompt already returned true. A
    /// false result is not remembered, so the user is asked again next time.
    /// </summary>
    public bool AskUserToSave()
    {
        if (!ProjectChanged || _askedToSave)
        {
            return true;
        }

        var result = _projectService.AskToSaveProject(GetDisplayFileName());

        _askedToSave = result;

        return result;
    }

    public ITracksViewModel GetTracksViewModel()
    {
        return _tracksViewModelFactory.GetTracksViewModel(Project.Tracks, _applicationViewModel);
    }

    public void Activate()
    {
        Subscribe();
    }

    public void Deactivate()
    {
        Unsubscribe();
    }
}
