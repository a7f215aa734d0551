using Foundation;

namespace Playable.Mac
{
    partial class PitchView
    {
        [Outlet]
        Playable.Mac.Controls.NumericTextField PitchField { get; set; }

        void ReleaseDesignerOutlets()
        {
            if (PitchField != null)
            {
                PitchField.Dispose();
                PitchField = null;
            }
        }
    }
}
