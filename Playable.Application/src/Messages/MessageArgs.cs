namespace Playable.Application.Messages;

/// <summary>
/// The base of the arguments a Message carries.
/// </summary>
public abstract class MessageArgs
{
}
