/*
 * Declares project file operations. They save the current project or a given one, optionally under
 * a new name, and open a project from a file path. They also create a new project, announce a
 * created one, and ask whether to save a project named by string.
 */
using Playable.Domain;

namespace Playable.Application.Projects
{
    public interface IProjectService
    {
        void SaveCurrentProject();

        void SaveCurrentProjectAs();

        void SaveProject(Project project);

        void SaveProjectAs(Project project);

        Project OpenProjectOrNull(string filePath);

        void NewProject();

        void NotifyProjectCreated(Project project);

        bool AskToSaveProject(string projectName);
    }
}
