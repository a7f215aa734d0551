/*
 * Presents one project to the UI and can be activated and deactivated. It reports unsaved changes
 * and a display file name, saves the project or asks the user to save, and hands out the tracks
 * view model.
 */
using Playable.Application.Activation;
using Playable.Application.Tracks;
using Playable.Domain;

namespace Playable.Application.Projects
{
    public interface IProjectViewModel : IActivatable, IDeactivatable
    {
        Project Project { get; }

        void SaveProject();

        bool ProjectChanged { get; }

        string GetDisplayFileName();

        bool AskUserToSave();

        ITracksViewModel GetTracksViewModel();
    }
}
