/*
 * Fills the wave transport's backing box with the current theme's wave background color when the
 * view loads, and disposes and clears that outlet when designer outlets are released.
 */
using System;
using AppKit;
using Foundation;
using Playable.Mac.Styling;

namespace Playable.Mac.Views.WaveTransport
{
  [Register("WaveTransportViewController")]
  public class WaveTransportViewController : NSViewController
  {
    public WaveTransportViewController(IntPtr handle) : base(handle)
    {
    }

    [Outlet]
    NSBox BackPanel { get; set; }

    public override void ViewDidLoad()
    {
      base.ViewDidLoad();

      BackPanel.FillColor = CurrentTheme.WaveBackgroundColor;
    }

    void ReleaseDesignerOutlets()
    {
      if (BackPanel != null)
      {
        BackPanel.Dispose();
        BackPanel = null;
      }
    }
  }
}
