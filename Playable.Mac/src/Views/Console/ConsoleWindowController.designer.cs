using Foundation;

namespace Playable.Mac.Views.Console
{
    partial class ConsoleWindowController
    {
        void ReleaseDesignerOutlets()
        {
        }
    }
}
