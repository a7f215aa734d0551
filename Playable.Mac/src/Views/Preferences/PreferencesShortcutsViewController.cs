/*
 * Fills the preferences shortcuts table each time the view is about to appear. Each command from
 * the resolved application view model that has any key gestures becomes one row, holding its
 * phrase, its description and a text form of those gestures that pass the availability filter. A
 * new data source, and a delegate that shares that same data source, are built and attached on
 * every appearance, so the rows are rebuilt from the current command list rather than kept from an
 * earlier visit.
 */
using System;
using System.Linq;

using AppKit;

using Foundation;

using Playable.Application;
using Playable.Application.Input;
using Playable.Common.DependencyInjection;
using Playable.Mac.Events;

namespace Playable.Mac.Views.Preferences
{
    [Register("PreferencesShortcutsViewController")]
    public class PreferencesShortcutsViewController
        : NSViewController
    {
        private readonly IApplicationViewModel _applicationViewModel;

        public PreferencesShortcutsViewController(IntPtr handle) : base(handle)
        {
            _applicationViewModel = DependencyContainer.Instance.Resolve<IApplicationViewModel>();
        }

        public override void ViewWillAppear()
        {
            base.ViewWillAppear();

            var dataSource = new ShortcutsTableDataSource();
            foreach (var command in _applicationViewModel.AllCommands)
            {
                // Only commands with no gestures at all are skipped. A command whose gestures all
                // fail the availability filter still gets a row, with the text GetDescription
                // gives for an empty sequence.
                if (!command.KeyGestures.Any())
                {
                    continue;
                }

                var name = command.Phrase;
                var description = command.Description;
                var shortcutsDescription = command.KeyGestures
                                                  .Where(KeyGestureAvailability.IsAvailableForUse)
                                                  .GetDescription();

                var shortcutsItem = new ShortcutsItem(name, description, shortcutsDescription);
                dataSource.ShortcutsItems.Add(shortcutsItem);
            }

            ShortcutsTable.DataSource = dataSource;
            // The delegate is handed the same data source instance, so both read the one list of
            // rows built above.
            ShortcutsTable.Delegate = new ShortcutsTableDelegate(dataSource);
        }

        [Outlet]
        private NSTableView ShortcutsTable { get; set; }

        /// <summary>
        /// Disposes the outlet if it is set and clears it, so a second call finds null and does
        /// nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (ShortcutsTable != null)
            {
                ShortcutsTable.Dispose();
                ShortcutsTable = null;
            }
        }
    }
}
