/*
 * A text field that holds a decimal kept between MinValue and MaxValue. The user can change it by
 * typing, vertical dragging, the scroll wheel, the arrow keys and shift-arrow keys. Committed text
 * becomes the last accepted string, which is the value restored when input is empty or invalid.
 * ValueChanged fires whenever that accepted string changes. An app-wide key monitor, active only
 * while the field has focus, passes shortcuts such as replay or pause to the application command,
 * except a plain space.
 */
using System;
using System.Globalization;
using AppKit;
using CoreGraphics;
using Foundation;
using ObjCRuntime;
using Playable.Application;
using Playable.Application.Commands;
using Playable.Application.Input;
using Playable.Common;
using Playable.Common.DependencyInjection;
using Playable.Mac.Events;

namespace Playable.Mac.Controls
{
	[Register ("NumericTextField")]
	public class NumericTextField : NSTextField, INSTextFieldDelegate
    {
        /// <summary>
        /// Raised by the StringValue override whenever the text really changes, and when an edit is
        /// committed with new text.
        /// </summary>
        public event EventHandler<EventArgs> ValueChanged;
        private readonly IApplicationViewModel _applicationViewModel;
        private NSObject _keyDownMonitor;
        private KeyActionMapper _keyActionMapper;
        /// <summary>
        /// The accepted text. Every StringValue assignment sets it, and so does a committed edit.
        /// It stays null until the first of these.
        /// </summary>
        private string _lastStringValue;
        /// <summary>
        /// Falls back to DefaultValue as current-culture text when nothing has been accepted yet.
        /// </summary>
        private string LastStringValue => _lastStringValue ?? DefaultValue.ToString(CultureInfo.CurrentCulture);
        private CGPoint _mouseDownPoint;
        /// <summary>
        /// The drag origin and the value at the press; dragging measures from these, not from the
        /// previous drag event.
        /// </summary>
        private decimal _mouseDownValue;
        /// <summary>
        /// Set once a drag has actually changed the value. MouseUp then ends editing.
        /// </summary>
        private bool _hasIncrementedOnDrag;

        /// <summary>
        /// By default the range is 0 to 100, arrows and vertical scrolling step by 1, and
        /// shift-arrows and horizontal scrolling step by 10.
        /// </summary>
        public decimal MaxValue { get; set; } = 100;
        public decimal MinValue { get; set; }
        public decimal FineIncrement { get; set; } = 1;
        public decimal CoarseIncrement { get; set; } = 10;
        public decimal DefaultValue { get; set; }
        public int DecimalPlaces { get; set; }

        public decimal Value
        {
            get
            {
                // Parsing uses the current culture, as the setter writes and the user types.
                if (decimal.TryParse(StringValue, out decimal value))
                {
                    return value;
                }

                // While the user is typing, the field editor's text counts only if it parses and
                // lies in range. Otherwise the last accepted text is used.
                if (CurrentEditor != null && IsValid(CurrentEditor.Value))
                {
                    return decimal.Parse(CurrentEditor.Value);
                }

                return decimal.Parse(LastStringValue);
            }
            set
            {
                // The value goes through InRange with MinValue and MaxValue before it is written
                // as current-culture text. The StringValue override then records that text and
                // raises ValueChanged.
                string text = value
                    .InRange(MinValue, MaxValue)
                    .ToString(CultureInfo.CurrentCulture);
                StringValue = text;
            }
        }

        public int RoundedIntValue => Common.Round.RoundToInt(Value);

        public NumericTextField(IntPtr handle) : base(handle)
        {
            // Resolved before Initialize, which needs it to register the command's keys.
            _applicationViewModel = DependencyContainer.Instance.Resolve<IApplicationViewModel>();
            Initialize();
        }

        private void Initialize()
        {
            // Making the field its own delegate routes the exported editing callbacks below to
            // this class.
            Delegate = this;
            // At this point DefaultValue is still 0, so the field starts from 0 as passed through
            // InRange.
            Value = DefaultValue;
            DecimalPlaces = 0;

            _keyActionMapper = new KeyActionMapper();
            _keyActionMapper.AddKeyMappings(
                _applicationViewModel.ReplayOrPauseCommand);

            AddKeyMonitor();
        }

        public override void MouseDown(NSEvent theEvent)
        {
            // Base is not called, so the press is not handed to NSTextField's own handling; the
            // method only records the drag origin.
            _mouseDownPoint = ConvertPointFromView(theEvent.LocationInWindow, null);
            _mouseDownValue = Value;
        }

        public override void MouseDragged(NSEvent theEvent)
        {
            base.MouseDragged(theEvent);

            if (!Enabled)
            {
                return;
            }

            CGPoint mouseDragPoint = ConvertPointFromView(theEvent.LocationInWindow, null);
            SetValueFromDragPoint(mouseDragPoint);
        }

        public override void MouseUp(NSEvent theEvent)
        {
            base.MouseUp(theEvent);

            if (_hasIncrementedOnDrag)
            {
                Window.MakeFirstResponder(null);
            }

            _hasIncrementedOnDrag = false;
        }

        public override void ScrollWheel(NSEvent theEvent)
        {
            base.ScrollWheel(theEvent);

            if (!Enabled)
            {
                return;
            }

            // Each scroll event moves by exactly one step in the delta's sign, whatever the
            // delta's size. One event can apply both a vertical step and a horizontal step.
            var yDelta = theEvent.DeltaY;

            if (yDelta != 0)
            {
                FineIncrementValue(Math.Sign(yDelta));
            }

            var xDelta = theEvent.DeltaX;

            if (xDelta != 0)
            {
                CoarseIncrementValue(Math.Sign(xDelta));
            }
        }

        private void SetValueFromDragPoint(CGPoint mouseDragPoint)
        {
            // The distance is truncated to whole points, and each point is one FineIncrement with
            // its sign reversed. For example, with a start value of 50 and Y going from 10 to 30,
            // the new value is 50 - 20 = 30.
            var verticalDelta = (int)(mouseDragPoint.Y - _mouseDownPoint.Y);
            decimal incrementAmount = -FineIncrement * verticalDelta;
            decimal newValue = _mouseDownValue + incrementAmount;
            decimal oldValue = Value;

            Value = newValue;
            // Stays true once any event changes the value; a drag that only pushes against a range
            // limit leaves it false.
            _hasIncrementedOnDrag = _hasIncrementedOnDrag || !oldValue.Equals(Value);
        }

        [Export("controlTextDidBeginEditing:")]
        private void TextDidBeginEditing(NSNotification notification)
        {
            // A new formatter is built on each edit, so it picks up the current DecimalPlaces and
            // range.
            CreateFormatter();
        }

        [Export("controlTextDidEndEditing:")]
        private void TextDidEndEditing(NSNotification notification)
        {
            // Committed text is handled in order: unchanged text is ignored, empty text becomes
            // the default value, invalid text reverts, and anything else becomes the new accepted
            // value.
            if (StringValue == LastStringValue)
            {
                return;
            }

            ReinstateDefaultValueIfEmpty();

            if (!IsValid(StringValue))
            {
                StringValue = LastStringValue;
                return;
            }

            if (StringValue != LastStringValue)
            {
                _lastStringValue = StringValue;
                ValueChanged?.Invoke(this, System.EventArgs.Empty);
            }
        }

        [Export("textView:menu:forEvent:atIndex:")]
        public NSMenu MenuForEvent(NSTextView view, NSMenu menu, NSEvent theEvent, nuint charIndex)
        {
            // Returning null means editing this field shows no context menu.
            return null;
        }

        [Export("control:textView:doCommandBySelector:")]
        public bool DoCommandBySelector(NSControl control, NSTextView textView, Selector commandSelector)
        {
            // Returning true marks the command as handled. Arrow keys step by the fine amount and
            // shift-arrows by the coarse amount. Enter tidies the text and ends editing, and
            // Escape reverts and ends editing.
            if (commandSelector == new Selector("moveUp:"))
            {
                FineIncrementValue(1);
                return true;
            }
            if (commandSelector == new Selector("moveUpAndModifySelection:"))
            {
                CoarseIncrementValue(1);
                return true;
            }
            if (commandSelector == new Selector("moveDown:"))
            {
                FineIncrementValue(-1);
                return true;
            }
            if (commandSelector == new Selector("moveDownAndModifySelection:"))
            {
                CoarseIncrementValue(-1);
                return true;
            }
            if (commandSelector == new Selector("insertNewline:"))
            {
                CancelEnteredValueIfNotValid();
                Window.MakeFirstResponder(null);
                return true;
            }
            if (commandSelector == new Selector("insertTab:"))
            {
                CancelEnteredValueIfNotValid();
                // Returning false lets the normal Tab handling move focus once the text has been
                // tidied.
                return false;
            }
            if (commandSelector == new Selector("cancelOperation:"))
            {
                CancelEnteredValue();
                Window.MakeFirstResponder(null);
                return true;
            }

            return false;
        }

        private void ReinstateDefaultValueIfEmpty()
        {
            // Whitespace-only text counts as empty.
            if (string.IsNullOrWhiteSpace(StringValue))
            {
                Value = DefaultValue;
            }
        }

        private void CancelEnteredValueIfNotValid()
        {
            ReinstateDefaultValueIfEmpty();

            if (!IsValid())
            {
                CancelEnteredValue();
            }
        }

        private void CancelEnteredValue()
        {
            StringValue = LastStringValue;
        }

        private void AddKeyMonitor()
        {
            if (_keyDownMonitor == null)
            {
                // A local monitor sees key-downs for the whole app, which is why HandleKeyDown
                // checks focus first. The null check keeps the monitor from being added twice.
                _keyDownMonitor = NSEvent.AddLocalMonitorForEventsMatchingMask(NSEventMask.KeyDown, HandleKeyDown);
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Removing the app-wide monitor stops it from keeping this field alive.
            NSEvent.RemoveMonitor(_keyDownMonitor);
        }

        private NSEvent HandleKeyDown(NSEvent theEvent)
        {
            // Returning the event passes it on unchanged, and returning null consumes it.
            if (!HasFocus)
            {
                return theEvent;
            }

            KeyGesture? gestureOrNull = KeyActionMapper.GetKeyGestureOrNull(theEvent);

            if (gestureOrNull == null)
            {
                return theEvent;
            }

            KeyGesture gesture = gestureOrNull.Value;

            if (gesture.Key == Key.Space)
            {
                if (gesture.ModifierKeys == ModifierKeys.None)
                {
                    // A plain space goes to the field as typing, so it never triggers the mapped
                    // command.
                    return theEvent;
                }
            }

            if (_keyActionMapper.ProcessKeyEvent(theEvent))
            {
                return null;
            }

            return theEvent;
        }

        /// <summary>
        /// While the user is editing, the window's first responder is the field editor, not the
        /// field, so the check accepts either one.
        /// </summary>
        private bool HasFocus => Window != null && (Window.FirstResponder == this ||
            (CurrentEditor != null && Window.FirstResponder == CurrentEditor));

        private void FineIncrementValue(int direction)
        {
            if (!IsValid(StringValue))
            {
                // Invalid text falls back to the stored accepted text before the step is applied.
                StringValue = _lastStringValue;
            }

            // Selecting all the text lets the next keystroke replace the stepped value.
            SelectAllText();
            Value += FineIncrement * direction;
        }

        private void CoarseIncrementValue(int direction)
        {
            if (!IsValid(StringValue))
            {
                StringValue = _lastStringValue;
            }

            SelectAllText();
            Value = Increment.NextValue(Value, CoarseIncrement, direction);
        }

        private void SelectAllText()
        {
            SelectText(this);
        }

        public override string StringValue
        {
            get
            {
                return base.StringValue;
            }
            set
            {
                // Assigning identical text does nothing and raises nothing. Any other assignment,
                // including one made in code, becomes the accepted value.
                if (base.StringValue == value)
                {
                    return;
                }

                base.StringValue = value;
                _lastStringValue = value;
                ValueChanged?.Invoke(this, System.EventArgs.Empty);
            }
        }

        private bool IsValid()
        {
            return IsValid(StringValue);
        }

        private bool IsValid(string stringValue)
        {
            // Parses with the current culture and checks the range inclusively. For example, with
            // a range of 0 to 100, "100" passes while "100.5" and "abc" fail.
            return decimal.TryParse(stringValue, out decimal value) && value >= MinValue && value <= MaxValue;
        }

        private void CreateFormatter()
        {
            Formatter = new NSNumberFormatter
            {
                AllowsFloats = true,
                MaximumFractionDigits = DecimalPlaces,
                MinimumIntegerDigits = 1,
                Maximum = (double)MaxValue,
                Minimum = (double)MinValue
            };
        }

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
