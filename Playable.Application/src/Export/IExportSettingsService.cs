/*
 * Gathers export settings for a source track, delivering the result through a callback rather than
 * a return value.
 */
using System;

namespace Playable.Application.Export
{
    internal interface IExportSettingsService
    {
        void GetExportSettings(string sourceTrackFilePath, bool hasSelection, Action<ExportSettingsResponse> onExportSettingsResponse);
    }
}
