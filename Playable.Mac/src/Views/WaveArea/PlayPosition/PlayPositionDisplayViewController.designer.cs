using Foundation;

namespace Playable.Mac.Views.WaveArea.PlayPosition
{
	[Register ("PlayPositionDisplayViewController")]
	partial class PlayPositionDisplayViewController
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
