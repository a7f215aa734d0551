/*
 * Reports, as a single flag, whether the running operating system supports theming.
 */
namespace Playable.Application.Platform
{
    public interface IOperatingSystem
    {
        bool SupportsTheming { get; }
    }
}
