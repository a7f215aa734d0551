namespace Playable.Mac.Views.WaveArea.PlayPosition
{
	partial class PlayPositionView
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
