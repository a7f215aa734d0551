/*
 * Declares a single entry point that starts the record-session interaction.
 */
namespace Playable.Application.RecordSession
{
    public interface IRecordSessionService
    {
        void StartInteraction();
    }
}
