using Foundation;

namespace Playable.Mac.Views.WaveArea.WaveOverlay
{
	[Register ("WaveOverlayViewController")]
	partial class WaveOverlayViewController
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
