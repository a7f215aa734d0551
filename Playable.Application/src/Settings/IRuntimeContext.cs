/*
 * Reports, as a single flag, whether the app runs in a developer context.
 */
namespace Playable.Application.Settings
{
    public interface IRuntimeContext
    {
        bool IsDeveloper { get; }
    }
}
