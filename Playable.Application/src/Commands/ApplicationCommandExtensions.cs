/*
 * Fluent helpers that configure an ApplicationCommand and return the same instance, so setup can
 * be chained straight after construction.
 */
using System;
using Playable.Application.Commands.Conditions;
using Playable.Application.Events;
using Playable.Application.Input;

namespace Playable.Application.Commands
{
    public static class ApplicationCommandExtensions
    {
        public static ApplicationCommand WithMessage(this ApplicationCommand command, string message)
        {
            command.Message = message;
            return command;
        }

        public static ApplicationCommand WithHandler(this ApplicationCommand command,
            EventHandler<EventArgs> handler)
        {
            // Adds to Executed rather than replacing, so repeated calls attach several handlers.
            command.Executed += handler;
            return command;
        }

        public static ApplicationCommand WithCondition(this ApplicationCommand command, ICondition condition)
        {
            // Replaces the default main-window condition instead of combining with it.
            command.EnabledCondition = condition;
            return command;
        }

        public static ApplicationCommand WithState(this ApplicationCommand command, string stateName,
            ICondition condition)
        {
            command.AddState(stateName, condition);
            return command;
        }
    }
}
