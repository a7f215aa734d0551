/*
 * Declares an argument-less message type, keyed on its class name, for reloading the selected
 * track.
 */
using Playable.Messaging;

namespace Playable.Application.Messages;

public class ReloadSelectedTrackMessage : Message<ReloadSelectedTrackMessage>
{
    public ReloadSelectedTrackMessage(IMessageService messageService)
        : base(messageService)
    {
    }
}
