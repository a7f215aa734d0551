/*
 * Pairs the user's dialog response with export arguments, which the export settings service leaves
 * null unless the response was Ok.
 */
using Playable.Application.Users;
using Playable.Domain.Export;

namespace Playable.Application.Export
{
    internal class ExportSettingsResponse
    {
        public ExportSettingsResponse(UserDialogResponse userResponse, ExportArguments exportArguments)
        {
            UserResponse = userResponse;
            ExportArguments = exportArguments;
        }

        public UserDialogResponse UserResponse { get; }
        public ExportArguments ExportArguments { get; }
    }
}
