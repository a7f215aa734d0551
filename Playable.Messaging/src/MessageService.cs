/*
 * Implements IMessageService on top of the Xamarin.Forms MessagingCenter, registering and sending
 * with a MessageService as sender, and filters outgoing messages through a per-instance set of
 * suppressed names.
 */
using System;
using System.Collections.Generic;
using Playable.Common.Logging;
using Xamarin.Forms;

namespace Playable.Messaging
{
    public class MessageService : IMessageService
    {
        public static readonly IMessageService Instance = new MessageService();

        /// <summary>
        /// Holds suppressed names for this instance only; being a set, repeated Suppress calls are
        /// undone by a single Allow.
        /// </summary>
        private readonly HashSet<string> _suppressions = new HashSet<string>();
        
        public void Subscribe(object receiver, string message, Action action)
        {
            // Removing first keeps at most one handler per receiver and name, so resubscribing
            // replaces the earlier action.
            Unsubscribe(receiver, message);
            MessagingCenter.Subscribe<MessageService>(receiver, message, (sender) => action());
        }

        public void Subscribe<T>(object receiver, string message, Action<T> action)
        {
            // MessagingCenter keys on the argument type too, so only an earlier subscription with
            // the same T is replaced.
            Unsubscribe<T>(receiver, message);
            MessagingCenter.Subscribe<MessageService, T>(receiver, message, (sender, args) => action(args));
        }

        public void Unsubscribe(object receiver, string message)
        {
            MessagingCenter.Unsubscribe<MessageService>(receiver, message);
        }

        public void Unsubscribe<TArguments>(object receiver, string message)
        {
            MessagingCenter.Unsubscribe<MessageService, TArguments>(receiver, message);
        }

        public void Send(string message)
        {
            // Logged before the suppression check, so it is recorded even while suppressed.
            if (message == MessageNames.WorkspaceRandomizeColors)
                Log.Instance.Information($"message = {MessageNames.WorkspaceRandomizeColors}");

            if (!_suppressions.Contains(message))
                MessagingCenter.Send(this, message);
        }

        public void Send<TArguments>(string message, TArguments arguments)
        {
            if (!_suppressions.Contains(message))
                MessagingCenter.Send(this, message, arguments);
        }

        public void Suppress(string message)
        {
            _suppressions.Add(message);
        }

        public void Allow(string message)
        {
            _suppressions.Remove(message);
        }
    }
}
