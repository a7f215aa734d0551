/*
 * Declares an argument-less message type keyed on its class name.
 */
using Playable.Messaging;

namespace Playable.Application.Messages;

public class ToggleSoakTestMessage : Message<ToggleSoakTestMessage>
{
    public ToggleSoakTestMessage(IMessageService messageService)
        : base(messageService)
    {
    }
}
