using Playable.Application.Files;
using Playable.Application.Settings;
using Playable.Application.Tracks;
using Playable.Domain;
using Playable.Messaging;

namespace Playable.Application.Projects;

/// <summary>
/// Builds ProjectViewModel instances, passing along the shared services it was given plus the
/// caller's application view model. The overload without a project wraps a new empty Project. Every
/// call constructs a separate view model that is already subscribed to project messages, because
/// its constructor calls Activate.
/// </summary>
public class ProjectViewModelFactory : IProjectViewModelFactory
{
    private readonly IProjectService _projectService;
    private readonly IFileService _fileService;
    private readonly IMessageService _messageService;
    private readonly IUserSettingsProvider _userSettingsProvider;
    private readonly ITracksViewModelFactory _tracksViewModelFactory;

    public ProjectViewModelFactory(IProjectService projectService, IFileService fileService, IMessageService messageService, IUserSettingsProvider userSettingsProvider,
        ITracksViewModelFactory tracksViewModelFactory)
    {
        _projectService = projectService;
        _fileService = fileService;
        _messageService = messageService;
        _userSettingsProvider = userSettingsProvider;
        _tracksViewModelFactory = tracksViewModelFactory;
    }

    public IProjectViewModel GetProjectViewModel(IApplicationViewModel applicationViewModel)
    {
        return GetProjectViewModel(new Project(), applicationViewModel);
    }

    public IProjectViewModel GetProjectViewModel(Project project, IApplicationViewModel applicationViewModel)
    {
        // Each call yields a new, independently subscribed instance; nothing is cached or reused.
        return new ProjectViewModel(project, _projectService, _fileService, _messageService, _userSettingsProvider, _tracksViewModelFactory, applicationViewModel);
    }
}
