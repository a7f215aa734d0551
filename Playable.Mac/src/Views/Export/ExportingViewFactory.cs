/*
 * Supplies the export progress dialog, creating a new ExportingAudioDialog on every call.
 */
using Playable.Application.Export;

namespace Playable.Mac.Views.Export
{
    internal class ExportingViewFactory : IExportingViewFactory
    {
        public IExportingAudioDialog CreateNewExportingAudioDialog()
        {
            return new ExportingAudioDialog();
        }
    }
}
