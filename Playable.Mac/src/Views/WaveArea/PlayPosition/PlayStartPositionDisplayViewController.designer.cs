using Foundation;

namespace Playable.Mac.Views.WaveArea.PlayPosition
{
	[Register ("PlayStartPositionDisplayViewController")]
	partial class PlayStartPositionDisplayViewController
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
