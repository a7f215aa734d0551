/*
 * Declares a single call that opens the given URL string; how it is opened is left to the
 * implementer.
 */
namespace Playable.Application.Licensing
{
    public interface IUrlLauncher
    {
        void Launch(string url);
    }
}
