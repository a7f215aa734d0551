/*
 * Contract for messaging by string name: receivers subscribe with or without a typed argument,
 * senders publish by name, and a name can be suppressed and later allowed.
 */
using System;

namespace Playable.Messaging
{
    public interface IMessageService
    {
        void Subscribe(object receiver, string message, Action action);
        void Subscribe<T>(object receiver, string message, Action<T> action);

        void Unsubscribe(object receiver, string message);
        void Unsubscribe<TArguments>(object receiver, string message);

        void Send(string message);
        void Send<TArguments>(string message, TArguments arguments);

        void Suppress(string message);
        void Allow(string message);
    }
}
