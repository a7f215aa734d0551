namespace Playable.Application.Licensing.Trial
{
    /// <summary>
    /// NotChecked is the default, so an unevaluated trial is never treated as Active or Inactive.
    /// </summary>
    public enum TrialState
    {
        /// <summary>
        /// Value is returned when the trial has not yet been evaluated.
        /// </summary>
        NotChecked,

        /// <summary>
        /// Value is returned when the trial is active and has remaining time.
        /// </summary>
        Active,

        /// <summary>
        /// Value is returned when the trial is expired and has no remaining time.
        /// </summary>
        Inactive
    }
}
