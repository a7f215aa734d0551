/*
 * Record session intro dialog that exposes its controller's SkipIntro flag and sets it to false on
 * construction.
 */
using Playable.Application.RecordSession;
using Playable.Mac.Controls.Dialogs;

namespace Playable.Mac.Views.RecordSession
{
    internal class RecordSessionIntroDialog : Dialog<RecordSessionInfoViewController>, IRecordSessionIntroDialog
    {
        public RecordSessionIntroDialog()
        {
            SkipIntro = false;
        }

        public bool SkipIntro
        {
            get { return ViewController.SkipIntro; }
            set { ViewController.SkipIntro = value; }
        }
    }
}
