/*
 * Contract for objects that can be told to activate themselves.
 */
namespace Playable.Application.Activation
{
    public interface IActivatable
    {
        void Activate();
    }
}
