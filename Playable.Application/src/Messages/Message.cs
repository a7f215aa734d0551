/*
 * Base for the typed message wrappers, holding the service that they send through.
 */
using Playable.Messaging;

namespace Playable.Application.Messages;

public abstract class Message
{
    protected Message(IMessageService messageService)
    {
        MessageService = messageService;
    }

    protected IMessageService MessageService { get; }
}
