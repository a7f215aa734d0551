/*
 * Generic message argument that carries a single new value of any type.
 */
namespace Playable.Application.Messages;

public class NewValueMessageArgs<T> : MessageArgs
{
    public T NewValue { get; }

    public NewValueMessageArgs(T newValue)
    {
        NewValue = newValue;
    }
}
