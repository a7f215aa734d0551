using System;
using System.Collections.Generic;
using AppKit;
using CoreGraphics;
using Foundation;
using Playable.Application;
using Playable.Application.About;
using Playable.Common.DependencyInjection;

namespace Playable.Mac.Views.About
{
    [Register("AboutViewController")]
    public class AboutViewController : NSViewController
    {
        public AboutViewController(IntPtr handle) : base(handle)
        {
            // The view model comes from the global dependency container because this controller is
            // created from the storyboard through its handle constructor, not by code that could
            // pass it in.
            var applicationViewModel = DependencyContainer.Instance.Resolve<IApplicationViewModel>();
            _viewModel = applicationViewModel.AboutViewModel;
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
            // The observer watches only this controller's View and calls UpdateTableRowHeights
            // when that view's frame changes.
            _containerFrameChangedObserver = NSNotificationCenter.DefaultCenter.AddObserver(NSView.FrameChangedNotification, UpdateTableRowHeights, View);
            UpdateFromViewModel();
        }

        public override void ViewWillAppear()
        {
            base.ViewWillAppear();

            // A new data source is built on each appearance from the view model's current items,
            // so the table reflects whatever the view model holds at that moment.
            var dataSource = new OpenSourceTableDataSource();
            foreach (var thirdPartyItem in _viewModel.ThirdPartyItems)
            {
                dataSource.ThirdPartyItems.Add(thirdPartyItem);
            }

            OpenSourceTable.DataSource = dataSource;
            // The delegate gets the same _buttonData dictionary instance, so buttons it registers
            // are visible to the click handlers here.
            OpenSourceTable.Delegate = new OpenSourceTableDelegate(dataSource, _buttonData);

            View.Window.Title = $"About {_viewModel.AppName}";
            // Each appearance starts collapsed, which also resets the window to its narrow width.
            HideOpenSourceContainer();
        }

        [Outlet]
        private NSTextField AppNameLabel { get; set; }

        [Outlet]
        private NSTextField CopyrightLabel { get; set; }

        [Outlet]
        private NSStackView MainStackView { get; set; }

        [Outlet]
        private NSScrollView OpenSourceContainer { get; set; }

        [Outlet]
        private NSButton OpenSourceDisclosureButton { get; set; }

        [Outlet]
        private NSTableView OpenSourceTable { get; set; }

        [Outlet]
        private NSTextField VersionLabel { get; set; }

        [Export("toggleOpenSourceTableVisible:")]
        private void ToggleOpenSourceTableVisible(NSButton sender)
        {
            // The disclosure button has already toggled its own state when this runs, so On means
            // the user has just asked to expand.
            if (sender.State == NSCellStateValue.On)
            {
                ShowOpenSourceContainer();
                return;
            }

            HideOpenSourceContainer();
        }

        [Export("licenceButtonClicked:")]
        private void LicenceButtonClicked(NSButton button)
        {
            // The dictionary indexer throws if the button was never registered by the delegate.
            var thirdPartyItem = _buttonData[button];
            _viewModel.ShowLicence(thirdPartyItem);
        }

        [Export("projectButtonClicked:")]
        private void ProjectButtonClicked(NSButton button)
        {
            var thirdPartyItem = _buttonData[button];
            _viewModel.ShowProject(thirdPartyItem);
        }

        private void UpdateTableRowHeights(NSNotification obj)
        {
            // Only the rows currently visible in the scroll view's content bounds are re-measured.
            var visibleRows = OpenSourceTable.RowsInRect(OpenSourceContainer.ContentView.Bounds);
            NSAnimationContext.BeginGrouping();
            {
                // A zero duration makes the row height change apply at once instead of animating
                // while the window resizes.
                NSAnimationContext.CurrentContext.Duration = 0.0;
                OpenSourceTable.NoteHeightOfRowsWithIndexesChanged(NSIndexSet.FromNSRange(visibleRows));
            }
            NSAnimationContext.EndGrouping();
        }

        private void UpdateFromViewModel()
        {
            AppNameLabel.StringValue = _viewModel.AppName;
            VersionLabel.StringValue = _viewModel.VersionString;
            CopyrightLabel.StringValue = _viewModel.CopyrightNotice;
            HideOpenSourceContainer();
        }

        private void ShowOpenSourceContainer()
        {
            OpenSourceDisclosureButton.State = NSCellStateValue.On;
            OpenSourceDisclosureButton.ToolTip = "Hide details";
            OpenSourceContainer.Hidden = false;
            // The table needs the wider window, 810 points, to fit its columns.
            SetWidth(810);
        }

        private void HideOpenSourceContainer()
        {
            OpenSourceDisclosureButton.State = NSCellStateValue.Off;
            OpenSourceDisclosureButton.ToolTip = "Show details";
            OpenSourceContainer.Hidden = true;
            SetWidth(300);
        }

        private void SetWidth(int width)
        {
            var window = View.Window;
            // The view may not be in a window yet, for example during ViewDidLoad. In that case
            // nothing is resized and only the button and container state change.
            if (window == null)
                return;
            
            var frame = window.Frame;

            // Stay in the same place horizontally - adjust our frame about the horizontal center.
            var deltaWidth = width - frame.Width;
            // Example: going from 300 to 810 gives deltaWidth 510, so X moves left by 255 and the
            // window grows equally on both sides.
            var newX = frame.X - deltaWidth / 2;

            frame.X = newX;
            frame.Width = width;

            window.SetFrame(frame, true, animate: true);
        }

        /// <summary>
        /// Disposes each outlet and clears its reference, skipping any that is already null.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (AppNameLabel != null)
            {
                AppNameLabel.Dispose();
                AppNameLabel = null;
            }

            if (CopyrightLabel != null)
            {
                CopyrightLabel.Dispose();
                CopyrightLabel = null;
            }

            if (MainStackView != null)
            {
                MainStackView.Dispose();
                MainStackView = null;
            }

            if (OpenSourceContainer != null)
            {
                OpenSourceContainer.Dispose();
                OpenSourceContainer = null;
            }

            if (OpenSourceDisclosureButton != null)
            {
                OpenSourceDisclosureButton.Dispose();
                OpenSourceDisclosureButton = null;
            }

            if (OpenSourceTable != null)
            {
                OpenSourceTable.Dispose();
                OpenSourceTable = null;
            }

            if (VersionLabel != null)
            {
                VersionLabel.Dispose();
                VersionLabel = null;
            }
        }

        /// <summary>
        /// Keeps the token returned by the notification centre for the frame-change observer.
        /// </summary>
        private NSObject _containerFrameChangedObserver;

        private readonly IAboutViewModel _viewModel;

        /// <summary>
        /// Maps each Licence or Project button to the item in its row. Because the table reuses
        /// cell views, a reused button's entry is overwritten with its new row's item.
        /// </summary>
        private readonly Dictionary<NSButton, ThirdPartyItem> _buttonData = new Dictionary<NSButton, ThirdPartyItem>();

        public class OpenSourceTableDataSource : NSTableViewDataSource
        {
            public override nint GetRowCount(NSTableView tableView)
            {
                // The row count is the number of items copied in ViewWillAppear, and is zero if
                // the view model has none.
                return ThirdPartyItems.Count;
            }

            public List<ThirdPartyItem> ThirdPartyItems { get; } = new List<ThirdPartyItem>();
        }

        public class OpenSourceTableDelegate : NSTableViewDelegate
        {
            private readonly Dictionary<NSButton, ThirdPartyItem> _buttonData;
            private readonly OpenSourceTableDataSource _dataSource;

            public OpenSourceTableDelegate(OpenSourceTableDataSource datasource, Dictionary<NSButton, ThirdPartyItem> buttonData)
            {
                _dataSource = datasource;
                _buttonData = buttonData;
            }

            public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
            {
                var identifier = tableColumn.Identifier;
                // The row index is used directly as an index into the data source list, so it must
                // be within the row count given above.
                var thirdPartyItem = _dataSource.ThirdPartyItems[(int) row];

                NSView view;
                // The column identifier picks the cell kind: the two text columns take a string,
                // and the two button columns register the button against the row's item.
                switch (identifier)
                {
                    case "Name":
                        view = GetTextField(tableView, identifier, thirdPartyItem.Name);
                        break;

                    case "Description":
                        view = GetTextField(tableView, identifier, thirdPartyItem.Description);
                        break;

                    case "Licence":
                        view = GetLicenceButton(tableView, identifier, thirdPartyItem);
                        break;

                    case "Project":
                        view = GetProjectButton(tableView, identifier, thirdPartyItem);
                        break;

                    default:
                        // Any column identifier other than the four handled here throws.
                        throw new Exception("Unknown identifier " + identifier);
                }

                return view;
            }

            private NSView GetTextField(NSTableView tableView, string cellIdentifier, string stringValue)
            {
                // The table's reusable view for this identifier is used when it has one. Otherwise
                // a plain text field without border, selection or editing is created, and that new
                // field carries the identifier so it can be reused later.
                var cell = (NSTextField) tableView.MakeView(cellIdentifier, this);
                if (cell == null)
                {
                    cell = new NSTextField
                    {
                        Identifier = cellIdentifier,
                        BackgroundColor = NSColor.Clear,
                        Bordered = false,
                        Selectable = false,
                        Editable = false,
                    };
                }

                cell.StringValue = stringValue;
                return cell;
            }

            private NSView GetLicenceButton(NSTableView tableView, string cellIdentifier, ThirdPartyItem thirdPartyItem)
            {
                // The button comes from the table's own view for this identifier. Recording it in
                // _buttonData is what lets LicenceButtonClicked find the item.
                var cell = (NSButton) tableView.MakeView(cellIdentifier, this);
                _buttonData[cell] = thirdPartyItem;
                cell.ToolTip = $"View {thirdPartyItem.Name} license";
                return cell;
            }

            private NSView GetProjectButton(NSTableView tableView, string cellIdentifier, ThirdPartyItem thirdPartyItem)
            {
                // Registered the same way as the licence button, so that ProjectButtonClicked can
                // find the item for this row.
                var cell = (NSButton) tableView.MakeView(cellIdentifier, this);
                _buttonData[cell] = thirdPartyItem;
                cell.ToolTip = $"Visit {thirdPartyItem.Name} project web page";
                return cell;
            }
        }
    }
}
