using Foundation;

namespace Playable.Mac
{
    partial class SliderStackViewContainer
    {
        void ReleaseDesignerOutlets()
        {
        }
    }
}
