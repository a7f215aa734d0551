// Stands in for AppKit's table and collection views. A table asks its data source for the rows and
// its delegate for each cell view (GetView, ReloadData); its rows are RowHeight high from the top
// (it is flipped). A click selects the row under the pointer (one row at a time) and tells the
// delegate (SelectionDidChange), as selecting a row in code does. Dragging the clicked row puts on
// a drag pasteboard what the data source writes of it (WriteRows); releasing it over a table
// registered for the pasteboard's type proposes a drop above the nearest row boundary, which the
// data source validates (ValidateDrop) and then accepts (AcceptDrop). A collection view makes one
// item per row of its data source and stacks the items' views in one column.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;

namespace AppKit
{
    public partial class NSTableView : NSControl
    {
        readonly List<NSTableColumn> _columns = new List<NSTableColumn>();
        readonly Dictionary<(nint, nint), NSView> _views = new Dictionary<(nint, nint), NSView>();
        readonly Dictionary<string, NSNib> _nibs = new Dictionary<string, NSNib>();
        NSTableViewDataSource _dataSource;
        NSTableViewDelegate _delegate;
        nint _selectedRow = -1;
        string[] _draggedTypes = new string[0];
        NSPasteboard _dragPasteboard;

        public NSTableView() { }
        public NSTableView(IntPtr handle) : base(handle) { }
        public NSTableViewDataSource DataSource { get => _dataSource; set { _dataSource = value; _views.Clear(); } }
        public NSTableViewDelegate Delegate { get => _delegate; set { _delegate = value; _views.Clear(); } }
        public nfloat RowHeight { get; set; } = 17;
        public nint RowCount => _dataSource?.GetRowCount(this) ?? 0;
        public void AddColumn(NSTableColumn tableColumn) { _columns.Add(tableColumn); tableColumn.TableView = this; }

        /// <summary>Forgets the cell views, so they are asked for again.</summary>
        public void ReloadData() => _views.Clear();

        /// <summary>The cell view of a column and row, made by the delegate when asked for the first time.</summary>
        public NSView GetView(nint column, nint row, bool makeIfNecessary)
        {
            if (_views.TryGetValue((column, row), out var view) || !makeIfNecessary || _delegate == null || row < 0 || row >= RowCount) return view;
            return _views[(column, row)] = _delegate.GetViewForItem(this, _columns[(int)column], row);
        }

        /// <summary>A new cell view from the nib registered for the identifier (a cell prototype in the storyboard), else null.</summary>
        public NSView MakeView(string identifier, NSObject owner)
        {
            if (identifier == null || !_nibs.TryGetValue(identifier, out var nib) || !nib.InstantiateNibWithOwner(owner, out var objects)) return null;
            var view = objects.OfType<NSView>().FirstOrDefault();
            if (view != null) view.Identifier = identifier;
            return view;
        }

        public void RegisterNib(NSNib nib, string identifier) => _nibs[identifier] = nib;

        /// <summary>The rows in the rectangle, with rows RowHeight high from the top.</summary>
        public NSRange RowsInRect(CGRect rect)
        {
            var first = (nint)Math.Max(0, Math.Floor((double)(rect.Y / RowHeight)));
            var last = (nint)Math.Min(RowCount, Math.Ceiling((double)((rect.Y + rect.Height) / RowHeight)));
            return new NSRange(first, Math.Max(0, last - first));
        }

        public void NoteHeightOfRowsWithIndexesChanged(NSIndexSet indexSet) { }

        public override bool IsFlipped => true;
        public override bool AcceptsFirstResponder() => true;
        public nint SelectedRow => _selectedRow;
        public void SelectRow(nint row, bool byExtendingSelection) => SetSelectedRow(row);
        public void DeselectAll(NSObject sender) => SetSelectedRow(-1);

        /// <summary>NSView's; the table is the only view here that takes drops.</summary>
        public void RegisterForDraggedTypes(string[] newTypes) => _draggedTypes = _draggedTypes.Union(newTypes).ToArray();

        void SetSelectedRow(nint row)
        {
            if (_selectedRow == row) return;
            _selectedRow = row;
            _delegate?.SelectionDidChange(new NSNotification("NSTableViewSelectionDidChangeNotification", this));
        }

        /// <summary>Selects the row under the pointer; below the last row, none.</summary>
        public override void MouseDown(NSEvent theEvent)
        {
            _dragPasteboard = null;
            var row = (nint)Math.Floor((double)(ConvertPointFromView(theEvent.LocationInWindow, null).Y / RowHeight));
            SetSelectedRow(row >= 0 && row < RowCount ? row : -1);
        }

        /// <summary>The first drag from a row starts a drag of what the data source writes of it.</summary>
        public override void MouseDragged(NSEvent theEvent)
        {
            if (_dragPasteboard != null || _selectedRow < 0 || _dataSource == null) return;
            var pasteboard = new NSPasteboard();
            if (_dataSource.WriteRows(this, new NSIndexSet(new[] { (nuint)_selectedRow }), pasteboard)) _dragPasteboard = pasteboard;
        }

        /// <summary>Ends a drag: dropped over the table, above the row boundary nearest the pointer.</summary>
        public override void MouseUp(NSEvent theEvent)
        {
            var pasteboard = _dragPasteboard;
            _dragPasteboard = null;
            var point = ConvertPointFromView(theEvent.LocationInWindow, null);
            if (pasteboard == null || !Bounds.Contains(point) || !pasteboard.Types.Intersect(_draggedTypes).Any()) return;
            var row = (nint)Math.Min(RowCount, Math.Round((double)(point.Y / RowHeight)));
            var info = new NSDraggingInfo(pasteboard);
            if (_dataSource.ValidateDrop(this, info, row, NSTableViewDropOperation.Above) != NSDragOperation.None) _dataSource.AcceptDrop(this, info, row, NSTableViewDropOperation.Above);
        }
    }

    public enum NSTableViewDropOperation : ulong { On = 0, Above = 1 }

    public partial class NSTableColumn : NSObject
    {
        public NSTableColumn() { }
        public NSTableColumn(string identifier) { Identifier = identifier; }
        public string Identifier { get; set; }
        public string Title { get; set; }
        public NSTableView TableView { get; internal set; }
    }

    public partial class NSTableViewDataSource : NSObject
    {
        public virtual nint GetRowCount(NSTableView tableView) => 0;
        public virtual bool WriteRows(NSTableView tableView, NSIndexSet rowIndexes, NSPasteboard pboard) => false;
        public virtual NSDragOperation ValidateDrop(NSTableView tableView, NSDraggingInfo info, nint row, NSTableViewDropOperation dropOperation) => NSDragOperation.None;
        public virtual bool AcceptDrop(NSTableView tableView, NSDraggingInfo info, nint row, NSTableViewDropOperation dropOperation) => false;
    }

    public partial class NSTableViewDelegate : NSObject
    {
        public virtual NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row) => null;
        public virtual void SelectionDidChange(NSNotification notification) { }
    }

    public partial class NSCollectionView : NSView
    {
        readonly Dictionary<string, Type> _itemClasses = new Dictionary<string, Type>();
        readonly List<NSCollectionViewItem> _items = new List<NSCollectionViewItem>();

        public NSCollectionView() { }
        public NSCollectionView(IntPtr handle) : base(handle) { }
        public NSCollectionViewDataSource DataSource { get; set; }
        public NSCollectionViewLayout CollectionViewLayout { get; set; }
        public void RegisterClassForItem(Type itemClass, string identifier) => _itemClasses[identifier] = itemClass;

        /// <summary>A new item of the class registered for the identifier (its parameterless constructor).</summary>
        public NSCollectionViewItem MakeItem(string identifier, NSIndexPath indexPath)
        {
            if (!_itemClasses.TryGetValue(identifier, out var type)) throw new InvalidOperationException($"No item class is registered for {identifier}.");
            return (NSCollectionViewItem)Activator.CreateInstance(type);
        }

        /// <summary>Asks the data source for every item again and lays their views out top to bottom, each the full width.</summary>
        public virtual void ReloadData()
        {
            foreach (var item in _items) item.View.RemoveFromSuperview();
            _items.Clear();
            if (DataSource == null) return;
            for (nint section = 0; section < DataSource.GetNumberOfSections(this); section++)
            {
                for (nint i = 0; i < DataSource.GetNumberofItems(this, section); i++) _items.Add(DataSource.GetItem(this, new NSIndexPath(section, i)));
            }
            var height = _items.Count == 0 ? 0 : Bounds.Height / _items.Count;
            for (var i = 0; i < _items.Count; i++)
            {
                _items[i].View.Frame = new CGRect(0, IsFlipped ? i * height : Bounds.Height - (i + 1) * height, Bounds.Width, height);
                AddSubview(_items[i].View);
            }
        }
    }

    public partial class NSCollectionViewLayout : NSObject { }

    public partial class NSCollectionViewGridLayout : NSCollectionViewLayout
    {
        public nuint MaximumNumberOfColumns { get; set; }
    }

    public partial class NSCollectionViewDataSource : NSObject
    {
        public virtual nint GetNumberOfSections(NSCollectionView collectionView) => 1;
        public virtual nint GetNumberofItems(NSCollectionView collectionView, nint section) => 0;
        public virtual NSCollectionViewItem GetItem(NSCollectionView collectionView, NSIndexPath indexPath) => null;
    }

    public partial class NSCollectionViewItem : NSViewController
    {
        public NSCollectionViewItem() { }
        public NSCollectionViewItem(IntPtr handle) : base(handle) { }
        public NSCollectionViewItem(NSCoder coder) : base(coder) { }
        public NSCollectionViewItem(string nibNameOrNull, NSBundle nibBundleOrNull) : base(nibNameOrNull, nibBundleOrNull) { }
        public bool Selected { get; set; }
    }
}
