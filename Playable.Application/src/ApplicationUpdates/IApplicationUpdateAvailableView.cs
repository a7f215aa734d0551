/*
 * A view for the update notice, displayed by calling Show.
 */
namespace Playable.Application.ApplicationUpdates
{
    public interface IApplicationUpdateAvailableView
    {
        void Show();
    }
}
