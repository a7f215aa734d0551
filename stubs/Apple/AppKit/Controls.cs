// Stands in for AppKit's controls and simple views (NSControl, NSTextField with its field editor,
// NSButton, NSPopUpButton, NSSlider, cells, NSStepper, NSColorWell, NSBox, NSImageView,
// NSProgressIndicator, NSScrollView, NSStackView, NSText/NSTextView). Controls keep their values;
// a click on a stepper's arrow steps its value and sends its action;
// editing a text field (when it becomes first responder, is clicked or right-clicked, or gets
// selectText:) goes through a field editor that sends the delegate's selectors
// (controlTextDidBeginEditing:, controlTextDidChange:, controlTextDidEndEditing:,
// control:textView:doCommandBySelector:) as AppKit does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace AppKit
{
    /// <summary>
    /// Imitates AppKit controls: values are kept as invariant-culture text, and a text field is
    /// edited through an NSTextView added as its subview, which appends typed characters and
    /// reports changes and commands to the field's delegate.
    /// </summary>
    public interface INSTextFieldDelegate { }
    public interface INSTextViewDelegate { }
    public interface INSDraggingDestination { }

    public partial class NSControl : NSView
    {
        private protected string _value = "";

        public NSControl() { }
        public NSControl(CGRect frameRect) : base(frameRect) { }
        public NSControl(IntPtr handle) : base(handle) { }
        public NSControl(NSCoder coder) : base(coder) { }

        public virtual bool Enabled { get; set; } = true;

        /// <summary>The value as text; while the control is being edited, the editor's text.</summary>
        public virtual string StringValue
        {
            get => CurrentEditor != null ? CurrentEditor.Value : _value;
            set { _value = value ?? ""; if (CurrentEditor != null) CurrentEditor.Value = _value; }
        }

        public NSAttributedString AttributedStringValue { get => new NSAttributedString(_value); set => _value = value?.Value ?? ""; }
        public double DoubleValue { get => double.TryParse(StringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0; set => SetNumber(value); }
        public float FloatValue { get => (float)DoubleValue; set => SetNumber(value); }
        public int IntValue { get => (int)DoubleValue; set => SetNumber(value); }
        public nint Tag { get; set; }
        public NSObject Target { get; set; }
        public Selector Action { get; set; }
        public NSText CurrentEditor { get; internal set; }
        public NSLineBreakMode LineBreakMode { get; set; }
        /// <summary>
        /// Kept but never applied in this stub: values are set and read as invariant-culture number
        /// text, where AppKit formats and parses a control's value with its formatter.
        /// </summary>
        public NSFormatter Formatter { get; set; }

        void SetNumber(double value) { _value = value.ToString(CultureInfo.InvariantCulture); if (CurrentEditor != null) CurrentEditor.Value = _value; }

        /// <summary>Sends the action to the target (or along the responder chain), as a control does when used.</summary>
        public bool SendAction(Selector theAction, NSObject theTarget) => theAction != null && NSApplication.SharedApplication.SendAction(theAction, theTarget, this);

        /// <summary>Ends editing and drops the editor's changes; true when the control was being edited.</summary>
        public virtual bool AbortEditing()
        {
            if (CurrentEditor == null) return false;
            var window = Window;
            CurrentEditor.RemoveFromSuperview();
            CurrentEditor = null;
            if (window != null && (window.FirstResponder is NSText || window.FirstResponder == this)) window.MakeFirstResponder(null);
            return true;
        }

        /// <summary>The natural size: the text's width at about 7 points a character, 17 points high.</summary>
        public CGSize SizeThatFits(CGSize size) => new CGSize(Math.Max(4, StringValue.Length * 7 + 4), 17);
        /// <summary>
        /// Always false here, whatever the event; in AppKit a view offers a key equivalent to its
        /// subviews, and a button whose key equivalent matches performs its click.
        /// </summary>
        public virtual bool PerformKeyEquivalent(NSEvent theEvent) => false;
    }

    public partial class NSTextField : NSControl
    {
        public NSTextField() { }
        public NSTextField(CGRect frameRect) : base(frameRect) { }
        public NSTextField(IntPtr handle) : base(handle) { }
        public NSTextField(NSCoder coder) : base(coder) { }

        public event EventHandler Changed;
        public event EventHandler EditingBegan;
        public event EventHandler EditingEnded;
        public NSObject Delegate { get; set; }
        public NSColor BackgroundColor { get; set; }
        public NSColor TextColor { get; set; }
        public bool Bordered { get; set; } = true;
        public bool Bezeled { get; set; } = true;
        public bool Selectable { get; set; } = true;
        public bool Editable { get; set; } = true;
        public virtual string PlaceholderString { get; set; }

        public override bool AcceptsFirstResponder() => Enabled && (Editable || Selectable);

        /// <summary>Starts editing: a field editor holding the text becomes the window's first responder.</summary>
        public override bool BecomeFirstResponder()
        {
            if (!Editable && !Selectable) return false;
            AddEditor();
            return true;
        }

        /// <summary>Makes the field first responder and edits its text in the field editor.</summary>
        public void SelectText(NSObject sender) { if (Window?.MakeFirstResponder(this) == true) Edit(); }

        /// <summary>A click on an editable or selectable field edits it and goes no further.</summary>
        public override void MouseDown(NSEvent theEvent) { if (Editable || Selectable) Edit(); else base.MouseDown(theEvent); }

        /// <summary>A right click edits the field too and shows the field editor's menu.</summary>
        public override void RightMouseDown(NSEvent theEvent) { if (Editable || Selectable) { Edit(); CurrentEditor?.RightMouseDown(theEvent); } else base.RightMouseDown(theEvent); }

        /// <summary>Unless the field is being edited, a field editor takes over as first responder (the field resigns, as in AppKit).</summary>
        void Edit() { if (CurrentEditor == null) Window?.MakeFirstResponder(AddEditor()); }

        NSTextView AddEditor()
        {
            var editor = new NSTextView { Value = StringValue, EditedControl = this, NextResponder = this };
            AddSubview(editor);
            CurrentEditor = editor;
            return editor;
        }

        /// <summary>The editor's first change is about to be made: editing begins while the text is still the old one, as in AppKit.</summary>
        internal void EditorBegan()
        {
            Runtime.TrySend(Delegate, "controlTextDidBeginEditing:", out _, new NSNotification("NSControlTextDidBeginEditingNotification", this));
            EditingBegan?.Invoke(this, EventArgs.Empty);
        }

        internal void EditorChanged()
        {
            Runtime.TrySend(Delegate, "controlTextDidChange:", out _, new NSNotification("NSControlTextDidChangeNotification", this));
            Changed?.Invoke(this, EventArgs.Empty);
        }

        internal bool EditorCommand(NSTextView editor, string selector)
        {
            return Runtime.TrySend(Delegate, "control:textView:doCommandBySelector:", out var handled, this, editor, new Selector(selector)) && handled is true;
        }

        /// <summary>Commits the editor's text and ends editing (the editor resigned first responder).</summary>
        internal void EndEditing(NSTextView editor)
        {
            if (CurrentEditor != editor) return;
            var text = editor.Value;
            editor.RemoveFromSuperview();
            CurrentEditor = null;
            // The cell takes the text, as validateEditing does; the control's StringValue setter is not called.
            _value = text;
            Runtime.TrySend(Delegate, "controlTextDidEndEditing:", out _, new NSNotification("NSControlTextDidEndEditingNotification", this));
            EditingEnded?.Invoke(this, EventArgs.Empty);
            if (Action != null) SendAction(Action, Target);
        }
    }

    public partial class NSText : NSView
    {
        internal readonly NSTextStorage Storage = new NSTextStorage();
        public NSText() { }
        public NSText(IntPtr handle) : base(handle) { }
        public virtual string Value { get => Storage.Value; set => Storage.SetString(value); }
        public NSObject Delegate { get; set; }
    }

    public partial class NSTextView : NSText
    {
        bool _changed;
        public NSTextView() { }
        public NSTextView(IntPtr handle) : base(handle) { }
        public NSTextStorage TextStorage => Storage;
        public string String => Value;
        /// <summary>
        /// Does nothing in this stub, unlike AppKit, which scrolls the text view so the range
        /// shows.
        /// </summary>
        public void ScrollRangeToVisible(NSRange range) { }
        internal NSTextField EditedControl { get; set; }

        public override bool AcceptsFirstResponder() => true;

        /// <summary>The editor's context menu, which the edited control's delegate may change (textView:menu:forEvent:atIndex:).</summary>
        public override void RightMouseDown(NSEvent theEvent)
        {
            // Holds only Cut, Copy and Paste, and the delegate gets the text's length as the
            // index; AppKit builds a fuller menu and passes the index of the character under the
            // click.
            var menu = new NSMenu();
            foreach (var title in new[] { "Cut", "Copy", "Paste" }) menu.AddItem(new NSMenuItem(title));
            if (EditedControl != null && Runtime.TrySend(EditedControl.Delegate, "textView:menu:forEvent:atIndex:", out var changed, this, menu, theEvent, (nuint)Value.Length)) menu = changed as NSMenu;
            if (menu != null) NSMenu.PopUpContextMenu(menu, theEvent, this);
        }

        public override bool ResignFirstResponder()
        {
            EditedControl?.EndEditing(this);
            return true;
        }

        /// <summary>
        /// Typing: printable characters are inserted; Return, Tab, Escape, Delete and the arrows become
        /// commands (insertNewline:, insertTab:, cancelOperation:, deleteBackward:, moveLeft: ...) that
        /// the edited control's delegate may take (control:textView:doCommandBySelector:).
        /// </summary>
        public override void KeyDown(NSEvent theEvent)
        {
            var command = CommandFor(theEvent);
            if (command != null)
            {
                if (EditedControl != null && EditedControl.EditorCommand(this, command)) return;
                switch (command)
                {
                    // Removes the last character: this stub has no insertion point or selection,
                    // so moveLeft: and the other moves do nothing, where AppKit deletes before the
                    // insertion point or the selection.
                    case "deleteBackward:": if (Value.Length > 0 && EditedControl?.Editable != false) Change(Value.Substring(0, Value.Length - 1)); break;
                    case "insertNewline:":
                    // Tab and Backtab end editing with no view left as first responder here;
                    // AppKit moves on to the next or previous key view.
                    case "insertTab:":
                    case "insertBacktab:": Window?.MakeFirstResponder(null); break;
                }
                return;
            }
            if (string.IsNullOrEmpty(theEvent.Characters) || (theEvent.ModifierFlags & (NSEventModifierMask.CommandKeyMask | NSEventModifierMask.ControlKeyMask)) != 0) { base.KeyDown(theEvent); return; }
            if (EditedControl != null && !EditedControl.Editable) return;
            // Typed text is appended, even after selectText:, where AppKit replaces the selected
            // text (all of it after selectText:).
            Change(Value + theEvent.Characters);
        }

        void Change(string value)
        {
            if (!_changed) EditedControl?.EditorBegan();
            _changed = true;
            Value = value;
            EditedControl?.EditorChanged();
        }

        static string CommandFor(NSEvent e)
        {
            var shift = (e.ModifierFlags & NSEventModifierMask.ShiftKeyMask) != 0;
            switch (e.KeyCode)
            {
                case 36: case 76: return "insertNewline:";
                case 48: return shift ? "insertBacktab:" : "insertTab:";
                case 53: return "cancelOperation:";
                case 51: return "deleteBackward:";
                case 123: return "moveLeft:";
                case 124: return "moveRight:";
                case 125: return "moveDown:";
                case 126: return "moveUp:";
                default: return null;
            }
        }
    }

    public partial class NSTextStorage : NSAttributedString
    {
        public NSTextStorage() : base("") { }
        public void Append(NSAttributedString attrString) => Value += attrString.Value;
        public void SetString(string value) => Value = value ?? "";
    }

    public enum NSButtonType : ulong { MomentaryLightButton = 0, PushOnPushOff = 1, Toggle = 2, Switch = 3, Radio = 4, MomentaryChange = 5, OnOff = 6, MomentaryPushIn = 7 }

    public partial class NSButton : NSControl
    {
        NSButtonType _type;
        public NSButton() { }
        public NSButton(CGRect frameRect) : base(frameRect) { }
        public NSButton(IntPtr handle) : base(handle) { }
        public string Title { get; set; } = "";
        public NSImage Image { get; set; }
        public NSCellStateValue State { get => (NSCellStateValue)IntValue; set => IntValue = (int)value; }
        public void SetButtonType(NSButtonType aType) => _type = aType;

        /// <summary>A click: switches and radio buttons change state, then the action is sent.</summary>
        public void PerformClick(NSObject sender)
        {
            if (!Enabled) return;
            if (_type == NSButtonType.Switch || _type == NSButtonType.PushOnPushOff || _type == NSButtonType.Toggle || _type == NSButtonType.OnOff) State = State == NSCellStateValue.On ? NSCellStateValue.Off : NSCellStateValue.On;
            // Only this button turns on; AppKit also turns off the other radio buttons with the
            // same action in the same superview.
            if (_type == NSButtonType.Radio) State = NSCellStateValue.On;
            SendAction(Action, Target);
        }
    }

    public partial class NSPopUpButton : NSButton
    {
        readonly List<NSMenuItem> _items = new List<NSMenuItem>();
        public NSPopUpButton() { }
        public NSPopUpButton(IntPtr handle) : base(handle) { }
        public NSMenuItem[] Items() => _items.ToArray();
        public NSMenuItem SelectedItem { get; private set; }
        public void RemoveAllItems() { _items.Clear(); SelectedItem = null; }
        public void AddItem(string title) => AddItems(new[] { title });
        /// <summary>
        /// A title already present is skipped and its item stays, where AppKit removes that item
        /// and adds the new one.
        /// </summary>
        public void AddItems(string[] itemTitles) { foreach (var title in itemTitles.Where(t => _items.All(i => i.Title != t))) _items.Add(new NSMenuItem(title)); SelectedItem ??= _items.FirstOrDefault(); }
        public void SelectItem(string title) => SelectedItem = _items.FirstOrDefault(i => i.Title == title);
        public void SelectItem(nint index) => SelectedItem = index >= 0 && index < _items.Count ? _items[(int)index] : null;
    }

    public partial class NSSlider : NSControl
    {
        public NSSlider() { }
        public NSSlider(IntPtr handle) : base(handle) { }
        public NSSlider(CGRect frameRect) : base(frameRect) { }
        public double MinValue { get; set; }
        public double MaxValue { get; set; } = 1;
        public nfloat KnobThickness => 21;
        public NSSliderCell Cell { get; set; }
    }

    public partial class NSCell : NSObject
    {
        double _value;
        public NSCell() { }
        public NSCell(IntPtr handle) : base(handle) { }
        public NSView ControlView { get; set; }
        public double DoubleValue { get => ControlView is NSControl control ? control.DoubleValue : _value; set { if (ControlView is NSControl control) control.DoubleValue = value; else _value = value; } }
    }

    public partial class NSActionCell : NSCell
    {
        public NSActionCell() { }
        public NSActionCell(IntPtr handle) : base(handle) { }
    }

    public partial class NSSliderCell : NSActionCell
    {
        double _min, _max = 1;
        public NSSliderCell() { }
        public NSSliderCell(IntPtr handle) : base(handle) { }
        public double MinValue { get => ControlView is NSSlider s ? s.MinValue : _min; set { if (ControlView is NSSlider s) s.MinValue = value; else _min = value; } }
        public double MaxValue { get => ControlView is NSSlider s ? s.MaxValue : _max; set { if (ControlView is NSSlider s) s.MaxValue = value; else _max = value; } }
        public virtual void DrawBar(CGRect aRect, bool flipped) { }
    }

    public partial class NSStepper : NSControl
    {
        public NSStepper() { }
        public NSStepper(IntPtr handle) : base(handle) { }
        public double MinValue { get; set; }
        public double MaxValue { get; set; } = 59;
        public double Increment { get; set; } = 1;

        /// <summary>A click on the upper arrow steps the value up by Increment, on the lower arrow down (within MinValue and MaxValue), then the action is sent.</summary>
        public override void MouseDown(NSEvent theEvent)
        {
            if (!Enabled) return;
            var up = ConvertPointFromView(theEvent.LocationInWindow, null).Y >= Bounds.Height / 2;
            // Clamped at the limits here; AppKit's stepper wraps by default (valueWraps), so
            // stepping up from MaxValue gives MinValue.
            DoubleValue = Math.Max(MinValue, Math.Min(MaxValue, DoubleValue + (up ? Increment : -Increment)));
            SendAction(Action, Target);
        }
    }

    public partial class NSColorWell : NSControl
    {
        public NSColorWell() { }
        public NSColorWell(IntPtr handle) : base(handle) { }
        public NSColor Color { get; set; }
        public virtual void Deactivate() { }
    }

    public partial class NSColorPanel : NSPanel
    {
        public static NSColorPanel SharedColorPanel { get; } = new NSColorPanel();
    }

    public partial class NSBox : NSView
    {
        public NSBox() { }
        public NSBox(IntPtr handle) : base(handle) { }
        public NSColor FillColor { get; set; }
    }

    public partial class NSImageView : NSControl
    {
        public NSImageView() { }
        public NSImageView(IntPtr handle) : base(handle) { }
        public NSImage Image { get; set; }
    }

    public partial class NSProgressIndicator : NSView
    {
        public NSProgressIndicator() { }
        public NSProgressIndicator(IntPtr handle) : base(handle) { }
        public double MinValue { get; set; }
        public double MaxValue { get; set; } = 100;
        public double DoubleValue { get; set; }
        public bool Indeterminate { get; set; } = true;
        public void StartAnimation(NSObject sender) { }
    }

    public partial class NSScrollView : NSView
    {
        public NSScrollView() { }
        public NSScrollView(IntPtr handle) : base(handle) { }
        public NSClipView ContentView { get; } = new NSClipView();
        public NSView DocumentView { get => ContentView.DocumentView; set => ContentView.DocumentView = value; }
        public override CGRect Frame { get => base.Frame; set { base.Frame = value; ContentView.Frame = new CGRect(0, 0, value.Width, value.Height); } }
    }

    public partial class NSClipView : NSView
    {
        NSView _documentView;
        public NSView DocumentView { get => _documentView; set { _documentView?.RemoveFromSuperview(); _documentView = value; if (value != null) AddSubview(value); } }
    }

    public partial class NSStackView : NSView
    {
        public NSStackView() { }
        public NSStackView(IntPtr handle) : base(handle) { }
        /// <summary>
        /// Only adds the subview, with no arranging or layout, unlike AppKit, which stacks arranged
        /// subviews along its orientation.
        /// </summary>
        public void AddArrangedSubview(NSView view) => AddSubview(view);
    }
}
