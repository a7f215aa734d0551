using Foundation;

namespace Playable.Mac.Views.WaveArea.PlayPosition
{
	[Register ("PlayPositionViewController")]
	partial class PlayPositionViewController
	{
		[Outlet]
		PlayPositionView PlayPositionView { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (PlayPositionView != null) {
				PlayPositionView.Dispose ();
				PlayPositionView = null;
			}
		}
	}
}
