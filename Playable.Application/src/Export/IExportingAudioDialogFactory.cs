/*
 * Creates a new dialog that shows export progress.
 */
namespace Playable.Application.Export
{
    public interface IExportingAudioDialogFactory
    {
        IExportingAudioDialog CreateNewExportingAudioDialog();
    }
}
