using Foundation;

namespace Playable.Mac
{
    partial class WindowController
    {
        [Outlet]
        Playable.Mac.Controls.ToolbarItem AddTrackToolbarItem { get; set; }

        [Outlet]
        Playable.Mac.Controls.ToolbarItem MarkPlayStartToolbarItem { get; set; }

        [Outlet]
        Playable.Mac.Controls.ToolbarItem MarkSelectionEndToolbarItem { get; set; }

        [Outlet]
        Playable.Mac.Controls.ToolbarItem MarkSelectionStartToolbarItem { get; set; }

        [Outlet]
        Playable.Mac.Controls.ToolbarItem MarkSelectionToolbarItem { get; set; }

        [Outlet]
        Playable.Mac.Controls.ToolbarItem MarkToolbarItem { get; set; }

        [Outlet]
        Playable.Mac.Controls.ToolbarItem NewProjectToolbarItem { get; set; }

        [Outlet]
        Playable.Mac.Controls.ToolbarItem NextPointToolbarItem { get; set; }

        [Outlet]
        Playable.Mac.Controls.ToolbarItem OpenProjectToolbarItem { get; set; }

        [Outlet]
        Playable.Mac.Controls.ToolbarItem PauseToolbarItem { get; set; }

        [Outlet]
        Playable.Mac.Controls.ToolbarItem PlayToolbarItem { get; set; }

        [Outlet]
        Playable.Mac.Controls.ToolbarItem PreviousPointToolbarItem { get; set; }

        [Outlet]
        Playable.Mac.Controls.ToolbarItem ReplayToolbarItem { get; set; }

        [Outlet]
        Playable.Mac.Controls.ToolbarItem SelectInPlayToolbarItem { get; set; }

        [Outlet]
        Playable.Mac.Controls.ToolbarItem SelectToNextPointToolbarItem { get; set; }

        [Outlet]
        Playable.Mac.Controls.ToolbarItem SelectToPreviousPointToolbarItem { get; set; }

        [Outlet]
        Playable.Mac.Controls.ToolbarItem ShortcutsToolbarItem { get; set; }

        [Outlet]
        Playable.Mac.Controls.ToolbarItem StopToolbarItem { get; set; }

        [Outlet]
        Playable.Mac.Controls.ToolbarItem ZoomInToolbarItem { get; set; }

        [Outlet]
        Playable.Mac.Controls.ToolbarItem ZoomOutToolbarItem { get; set; }

        void ReleaseDesignerOutlets()
        {
            if (AddTrackToolbarItem != null)
            {
                AddTrackToolbarItem.Dispose();
                AddTrackToolbarItem = null;
            }

            if (MarkToolbarItem != null)
            {
                MarkToolbarItem.Dispose();
                MarkToolbarItem = null;
            }

            if (NewProjectToolbarItem != null)
            {
                NewProjectToolbarItem.Dispose();
                NewProjectToolbarItem = null;
            }

            if (NextPointToolbarItem != null)
            {
                NextPointToolbarItem.Dispose();
                NextPointToolbarItem = null;
            }

            if (OpenProjectToolbarItem != null)
            {
                OpenProjectToolbarItem.Dispose();
                OpenProjectToolbarItem = null;
            }

            if (PauseToolbarItem != null)
            {
                PauseToolbarItem.Dispose();
                PauseToolbarItem = null;
            }

            if (PlayToolbarItem != null)
            {
                PlayToolbarItem.Dispose();
                PlayToolbarItem = null;
            }

            if (PreviousPointToolbarItem != null)
            {
                PreviousPointToolbarItem.Dispose();
                PreviousPointToolbarItem = null;
            }

            if (ReplayToolbarItem != null)
            {
                ReplayToolbarItem.Dispose();
                ReplayToolbarItem = null;
            }

            if (SelectInPlayToolbarItem != null)
            {
                SelectInPlayToolbarItem.Dispose();
                SelectInPlayToolbarItem = null;
            }

            if (SelectToNextPointToolbarItem != null)
            {
                SelectToNextPointToolbarItem.Dispose();
                SelectToNextPointToolbarItem = null;
            }

            if (SelectToPreviousPointToolbarItem != null)
            {
                SelectToPreviousPointToolbarItem.Dispose();
                SelectToPreviousPointToolbarItem = null;
            }

            if (ShortcutsToolbarItem != null)
            {
                ShortcutsToolbarItem.Dispose();
                ShortcutsToolbarItem = null;
            }

            if (StopToolbarItem != null)
            {
                StopToolbarItem.Dispose();
                StopToolbarItem = null;
            }

            if (ZoomInToolbarItem != null)
            {
                ZoomInToolbarItem.Dispose();
                ZoomInToolbarItem = null;
            }

            if (ZoomOutToolbarItem != null)
            {
                ZoomOutToolbarItem.Dispose();
                ZoomOutToolbarItem = null;
            }

            if (MarkPlayStartToolbarItem != null)
            {
                MarkPlayStartToolbarItem.Dispose();
                MarkPlayStartToolbarItem = null;
            }

            if (MarkSelectionStartToolbarItem != null)
            {
                MarkSelectionStartToolbarItem.Dispose();
                MarkSelectionStartToolbarItem = null;
            }

            if (MarkSelectionEndToolbarItem != null)
            {
                MarkSelectionEndToolbarItem.Dispose();
                MarkSelectionEndToolbarItem = null;
            }

            if (MarkSelectionToolbarItem != null)
            {
                MarkSelectionToolbarItem.Dispose();
                MarkSelectionToolbarItem = null;
            }
        }
    }
}
