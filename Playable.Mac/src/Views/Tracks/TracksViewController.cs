using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

using AppKit;

using Foundation;

using Playable.Application;
using Playable.Application.Commands;
using Playable.Application.Events;
using Playable.Application.Input;
using Playable.Application.Track;
using Playable.Application.Tracks;
using Playable.Common.DependencyInjection;
using Playable.Messaging;

namespace Playable.Mac.Views.Tracks
{
    /// <summary>
    /// Lists the project's tracks by file name. Clicking a row selects its track; Up and Down
    /// select the previous and next track, Delete removes the selected track from the project, and
    /// dragging a row moves its track.
    /// </summary>
    [Register("TracksViewController")]
    public class TracksViewController : NSViewController
    {
        private const string TrackRowType = "com.brivotro.playable.track-row";

        private readonly IApplicationViewModel _applicationViewModel;
        private readonly IProjectCommandProvider _projectCommandProvider;
        private readonly List<TrackViewObject> _trackViewObjects = new List<TrackViewObject>();
        private ITracksViewModel _tracksViewModel;

        public TracksViewController(IntPtr handle)
            : base(handle)
        {
            _applicationViewModel = DependencyContainer.Instance.Resolve<IApplicationViewModel>();
            _projectCommandProvider = DependencyContainer.Instance.Resolve<IProjectCommandProvider>();

            // The subscription is made in the constructor and is never removed.
            _applicationViewModel.TracksViewModelChanged += HandleTracksViewModelChanged;
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();

            TrackTable.DataSource = new TracksTableDataSource(this);
            TrackTable.Delegate = new TracksTableDelegate(this);
            TrackTable.RegisterForDraggedTypes(new[] { TrackRowType });

            TrackTable.KeyActionMapper.AddKeyMapping(new KeyGesture(Key.UpArrow), () => MessageService.Instance.Send("TrackSelectPreviousTrack"));
            TrackTable.KeyActionMapper.AddKeyMapping(new KeyGesture(Key.DownArrow), () => MessageService.Instance.Send("TrackSelectNextTrack"));
            TrackTable.KeyActionMapper.AddKeyMapping(new KeyGesture(Key.Delete), () => _projectCommandProvider.DeleteSelectedProjectItem.Execute());

            TracksViewModel = _applicationViewModel.TracksViewModel;
        }

        private void HandleTracksViewModelChanged(object sender, EventArgs<ITracksViewModel> e)
        {
            InvokeOnMainThread(() => { TracksViewModel = e.Value; });
        }

        private ITracksViewModel TracksViewModel
        {
            get { return _tracksViewModel; }
            set
            {
                // An unchanged model returns early, so its handlers are never duplicated.
                if (_tracksViewModel == value)
                {
                    return;
                }

                RemoveEventHandlers(_tracksViewModel);

                _tracksViewModel = value;

                AddEventHandlers(_tracksViewModel);

                UpdateRows();
            }
        }

        private void RemoveEventHandlers(ITracksViewModel tracksViewModel)
        {
            if (tracksViewModel == null)
            {
                return;
            }

            tracksViewModel.TrackViewModels.CollectionChanged -= HandleTrackViewModelsCollectionChanged;
            tracksViewModel.SelectedTrackViewModelChanged -= HandleSelectedTrackViewModelChanged;
        }

        private void AddEventHandlers(ITracksViewModel tracksViewModel)
        {
            if (tracksViewModel == null)
            {
                return;
            }

            tracksViewModel.TrackViewModels.CollectionChanged += HandleTrackViewModelsCollectionChanged;
            tracksViewModel.SelectedTrackViewModelChanged += HandleSelectedTrackViewModelChanged;
        }

        private void HandleTrackViewModelsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            InvokeOnMainThread(UpdateRows);
        }

        private void HandleSelectedTrackViewModelChanged(object sender, EventArgs<ITrackViewModel> e)
        {
            InvokeOnMainThread(UpdateSelectedRow);
        }

        /// <summary>
        /// One row per track, in the collection's order; the selected track's row is selected.
        /// </summary>
        private void UpdateRows()
        {
            _trackViewObjects.Clear();
            _trackViewObjects.AddRange(TracksViewModel?.TrackViewModels.Select(x => new TrackViewObject(x)) ?? Enumerable.Empty<TrackViewObject>());

            TrackTable.ReloadData();

            UpdateSelectedRow();
        }

        private void UpdateSelectedRow()
        {
            var row = TracksViewModel?.IndexOf(TracksViewModel.SelectedTrackViewModel) ?? -1;
            if (row < 0)
            {
                TrackTable.DeselectAll(this);
                return;
            }

            TrackTable.SelectRow(row, false);
        }

        private void TrackTableSelectionDidChange()
        {
            // No selected row (a click below the rows, or the selected track removed) leaves the
            // selected track as it is. Selecting the row of the selected track again changes
            // nothing, as the setter returns early.
            var row = (int)TrackTable.SelectedRow;
            if (row < 0 || TracksViewModel == null)
            {
                return;
            }

            TracksViewModel.SelectedTrackViewModel = _trackViewObjects[row].TrackViewModel;
        }

        [Outlet]
        private TracksTableView TrackTable { get; set; }

        private void ReleaseDesignerOutlets()
        {
            if (TrackTable != null)
            {
                TrackTable.Dispose();
                TrackTable = null;
            }
        }

        /// <summary>
        /// The rows of the track list. A dragged row is written to the pasteboard as its index and
        /// may be dropped between rows; the drop moves its track there.
        /// </summary>
        private class TracksTableDataSource : NSTableViewDataSource
        {
            private readonly TracksViewController _controller;

            public TracksTableDataSource(TracksViewController controller)
            {
                _controller = controller;
            }

            public override nint GetRowCount(NSTableView tableView)
            {
                return _controller._trackViewObjects.Count;
            }

            public override bool WriteRows(NSTableView tableView, NSIndexSet rowIndexes, NSPasteboard pboard)
            {
                pboard.DeclareTypes(new[] { TrackRowType }, this);
                pboard.SetStringForType(rowIndexes.FirstIndex.ToString(), TrackRowType);
                return true;
            }

            public override NSDragOperation ValidateDrop(NSTableView tableView, NSDraggingInfo info, nint row, NSTableViewDropOperation dropOperation)
            {
                return dropOperation == NSTableViewDropOperation.Above ? NSDragOperation.Move : NSDragOperation.None;
            }

            public override bool AcceptDrop(NSTableView tableView, NSDraggingInfo info, nint row, NSTableViewDropOperation dropOperation)
            {
                var oldIndex = int.Parse(info.DraggingPasteboard.GetStringForType(TrackRowType));

                // The drop row counts the dragged row itself, which leaves its place when it
                // moves down.
                var newIndex = row > oldIndex ? (int)row - 1 : (int)row;
                if (newIndex == oldIndex)
                {
                    return false;
                }

                _controller.TracksViewModel.MoveTrack(oldIndex, newIndex);
                return true;
            }
        }

        /// <summary>
        /// Gives each row a text cell with its track's file name, and passes selection changes to
        /// the controller.
        /// </summary>
        private class TracksTableDelegate : NSTableViewDelegate
        {
            private readonly TracksViewController _controller;

            public TracksTableDelegate(TracksViewController controller)
            {
                _controller = controller;
            }

            public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
            {
                // The cell is a copy of the column's prototype text field in the storyboard.
                var cell = (NSTextField) tableView.MakeView(tableColumn.Identifier, this);
                cell.StringValue = _controller._trackViewObjects[(int) row].FileName;
                return cell;
            }

            public override void SelectionDidChange(NSNotification notification)
            {
                _controller.TrackTableSelectionDidChange();
            }
        }
    }
}
