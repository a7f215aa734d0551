/*
 * Wraps a string-named channel on a message service with typed Send, Subscribe and Unsubscribe
 * calls for messages that carry an argument object. The channel name comes from the TMessage type,
 * and every call forwards that name with the caller's arguments to the service.
 */
using System;
using Playable.Messaging;

namespace Playable.Application.Messages;

public class Message<TMessage, TArgs> : Message where TArgs : MessageArgs
{
    /// <summary>
    /// The simple type name without its namespace, so two TMessage types with the same class name
    /// share a channel.
    /// </summary>
    public static readonly string Name = typeof(TMessage).Name;
    /// <summary>
    /// One instance exists per closed generic type, always bound to the global MessageService
    /// rather than an injected one. A subclass's Instance is this inherited field, so its own
    /// constructor is not used.
    /// </summary>
    public static readonly Message<TMessage, TArgs> Instance = new(Playable.Messaging.MessageService.Instance);

    protected Message(IMessageService messageService)
        : base(messageService)
    {
    }

    public void Send(TArgs args)
    {
        MessageService.Send(Name, args);
    }

    public void Subscribe(object receiver, Action<TArgs> action)
    {
        MessageService.Subscribe(receiver, Name, action);
    }

    public void Unsubscribe(object receiver)
    {
        // Passes TArgs so that the call mirrors the typed Subscribe registration.
        MessageService.Unsubscribe<TArgs>(receiver, Name);
    }
}
