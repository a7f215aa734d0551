/*
 * Carries one bool for an event; Value is fixed at construction.
 */
namespace Playable.ViewModels.Events {
    public class BooleanEventArgs {
        public bool Value { get; }

        public BooleanEventArgs(bool value) {
            Value = value;
        }
    }
}
