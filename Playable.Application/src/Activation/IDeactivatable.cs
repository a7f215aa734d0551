/*
 * Contract for objects that can be told to deactivate themselves.
 */
namespace Playable.Application.Activation
{
    public interface IDeactivatable
    {
        void Deactivate();
    }
}
