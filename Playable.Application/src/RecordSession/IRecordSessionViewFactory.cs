/*
 * Creates a fresh instance of each record-session view. These are an intro dialog, and an audio
 * format dialog seeded with the extension list and current choice. The last two are the
 * awaiting-capture and capturing overlays.
 */
namespace Playable.Application.RecordSession
{
    public interface IRecordSessionViewFactory
    {
        IRecordSessionIntroDialog CreateNewIntroDialog();

        IGetAudioFormatDialog CreateNewGetAudioFormatDialog(string[] filenameExtensions, string selectedFilenameExtension);

        IAwaitingCaptureOverlay CreateNewAwaitingCaptureOverlay();

        ICapturingOverlay CreateNewCapturingOverlay();
    }
}
