/*
 * Holds a name and an event string; Execute raises Executed to any subscribers.
 */
using System;

namespace Playable.Infrastructure
{
    public class UserAction
    {

        public event EventHandler Executed;

        public UserAction(string name, string @event) {
          Name = name;
          Event = @event;
        }

        public string Name { get; }
        public string Event { get; }

        public void Execute() {
          // With no handlers attached, nothing is raised.
          Executed?.Invoke(this, EventArgs.Empty);
        }

    }
}
