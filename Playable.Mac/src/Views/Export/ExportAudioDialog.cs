/*
 * Wraps the export view controller in a dialog, handing it the export view model at construction.
 * The factory returns a new dialog on each call, so every export request gets its own dialog.
 */
using Foundation;
using Playable.Application.Export;
using Playable.Mac.Controls;
using Playable.Mac.Controls.Dialogs;

namespace Playable.Mac.Views.Export
{
    public class ExportAudioDialog : Dialog<ExportAudioViewController>, IExportAudioDialog
    {
        public ExportAudioDialog(IExportAudioViewModel exportAudioViewModel)
        {
            ViewController.ViewModel = exportAudioViewModel;
        }
    }
    
    internal class ExportAudioDialogFactory : IExportAudioDialogFactory
    {
        public IExportAudioDialog CreateNewExportAudioDialog(IExportAudioViewModel exportAudioViewModel)
        {
            return new ExportAudioDialog(exportAudioViewModel);
        }
    }
}
