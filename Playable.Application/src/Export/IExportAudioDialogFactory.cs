/*
 * Creates an export audio dialog bound to the given export view model.
 */
namespace Playable.Application.Export
{
    public interface IExportAudioDialogFactory
    {
        IExportAudioDialog CreateNewExportAudioDialog(IExportAudioViewModel exportAudioViewModel);
    }
}
