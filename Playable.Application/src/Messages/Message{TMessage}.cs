/*
 * Wraps a string-named channel for messages without arguments, keyed by the TMessage type's simple
 * name, with Send, Subscribe and Unsubscribe forwarded to a message service. A shared static
 * Instance bound to the global MessageService is kept per TMessage.
 */
using System;
using Playable.Messaging;

namespace Playable.Application.Messages;

public class Message<TMessage> : Message
{
    public static readonly string Name = typeof(TMessage).Name;
    /// <summary>
    /// Bound to the global service, so subscriptions made through it go there and not to any
    /// injected service.
    /// </summary>
    public static readonly Message<TMessage> Instance = new(Playable.Messaging.MessageService.Instance);

    protected Message(IMessageService messageService)
        : base(messageService)
    {
    }

    public void Send()
    {
        MessageService.Send(Name);
    }

    public void Subscribe(object receiver, Action action)
    {
        MessageService.Subscribe(receiver, Name, action);
    }

    public void Unsubscribe(object receiver)
    {
        MessageService.Unsubscribe(receiver, Name);
    }
}
