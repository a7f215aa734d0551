/*
 * Creates a new exporting dialog, with the same signature as the exporting dialog factory.
 */
namespace Playable.Application.Export
{
    public interface IExportingViewFactory
    {
        IExportingAudioDialog CreateNewExportingAudioDialog();
    }
}
