/*
 * Creates the view that presents a given update-available view model to the user.
 */
namespace Playable.Application.ApplicationUpdates
{
    public interface IApplicationUpdateAvailableViewProvider
    {
        IApplicationUpdateAvailableView GetUpdateAvailableView(IApplicationUpdateAvailableViewModel viewModel);
    }
}
