/*
 * Builds project view models for the application view model, either without a project argument or
 * for a supplied project.
 */
using Playable.Domain;

namespace Playable.Application.Projects
{
    public interface IProjectViewModelFactory
    {
        IProjectViewModel GetProjectViewModel(IApplicationViewModel applicationViewModel);

        IProjectViewModel GetProjectViewModel(Project project, IApplicationViewModel applicationViewModel);
    }
}
