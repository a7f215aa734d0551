/*
 * String names for two selection states: awaiting the start and awaiting the stop.
 */
namespace Playable.Application.Commands.States
{
    public static class StateNames
    {
        public const string AwaitingStartSelection = "AwaitingStartSelection";
        public const string AwaitingStopSelection = "AwaitingStopSelection";
    }
}
