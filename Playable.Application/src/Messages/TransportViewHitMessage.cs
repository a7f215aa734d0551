/*
 * Declares a message raised when the transport view is hit, carrying the hit position as a double.
 */
using Playable.Messaging;

namespace Playable.Application.Messages;

public class TransportViewHitMessage : Message<TransportViewHitMessage, TransportViewHitMessageArgs>
{
    public TransportViewHitMessage(IMessageService messageService)
        : base(messageService)
    {
    }
}

public class TransportViewHitMessageArgs : MessageArgs
{
    public double HitPosition { get; }

    public TransportViewHitMessageArgs(double hitPosition)
    {
        HitPosition = hitPosition;
    }
}
