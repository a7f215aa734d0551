using Playable.Common;

namespace Playable.Mac.Views.PlayPosition
{
  /// <summary>
  /// A time selection expressed in absolute view time i.e. seconds.
  /// </summary>
  public struct ViewedTimeSelection
  {
    /// <summary>
    /// Selected span within the track, in seconds.
    /// </summary>
    public DoubleRange TimeSelection { get; set; }
    /// <summary>
    /// Span of the track shown in the view, in seconds.
    /// </summary>
    public DoubleRange ViewTimeRange { get; set; }
  }
}
