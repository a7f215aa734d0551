/*
 * Shows warnings either non-modally or modally and critical messages modally. It also asks
 * questions, with the allowed answers passed as a params array and the chosen UserDialogResponse
 * returned.
 */
namespace Playable.Application.Users
{
    public interface IUserDialogService
    {
        // Methods.

        void WarnNonModal(string message);

        void WarnModal(string message);

        void CriticalModal(string message);

        UserDialogResponse Question(string message, params UserDialogResponse[] possibleResponses);
    }
}
