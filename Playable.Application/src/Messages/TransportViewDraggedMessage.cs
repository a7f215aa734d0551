/*
 * Declares a message raised while the transport view is dragged, carrying the drag position as a
 * double.
 */
using Playable.Messaging;

namespace Playable.Application.Messages;

public class TransportViewDraggedMessage : Message<TransportViewDraggedMessage, TransportViewDraggedMessageArgs>
{
    public TransportViewDraggedMessage(IMessageService messageService)
        : base(messageService)
    {
    }
}

public class TransportViewDraggedMessageArgs : MessageArgs
{
    public double DragPosition { get; }

    public TransportViewDraggedMessageArgs(double dragPosition)
    {
        DragPosition = dragPosition;
    }
}
