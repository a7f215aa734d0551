/*
 * Supplies the update-available view for the Mac app: each call wraps the given view model in a
 * new overlay and returns it.
 */
using Playable.Application.ApplicationUpdates;
using Playable.Mac.Views.Updates;

namespace Playable.Mac.ApplicationUpdates
{
    class ApplicationUpdateAvailableViewProvider : IApplicationUpdateAvailableViewProvider
    {
        public IApplicationUpdateAvailableView GetUpdateAvailableView(IApplicationUpdateAvailableViewModel viewModel)
        {
            return new ApplicationUpdateAvailableOverlay(viewModel);
        }
    }
}
