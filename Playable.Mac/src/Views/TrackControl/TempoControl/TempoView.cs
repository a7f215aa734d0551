/*
 * A designer-backed view groups a tempo field, an auto-increment checkbox, increment-step and
 * loop-count fields, a loops label and a progress bar. AwakeFromNib hooks each NumericTextField's
 * ValueChanged and applies its limits and default from ApplicationSettings. Each field's change is
 * re-raised as this view's own event with EventArgs.Empty, so listeners read the value back
 * through the matching property. The steppers are reset to 0 after every click. Their value is the
 * direction of one step, by 1 or, with Shift held, through the coarse step. The bar's maximum
 * follows the loop count, and its value is set separately.
 */
using System;
using AppKit;
using Foundation;
using Playable.Application.Settings;
using Playable.Common;
using Playable.Mac.Controls;
using Playable.Mac.Events;
using Playable.Mac.Extensions;

namespace Playable.Mac.Views.TrackControl.TempoControl
{
    #region Generated from visual designer

    [Register("TempoView")]
    public partial class TempoView : NSView
    {
        #region private

        [Outlet]
        NSProgressIndicator IncrementBar { get; set; }

        [Outlet]
        NSButton IncrementEnabledCheckbox { get; set; }

        [Outlet]
        NumericTextField IncrementField { get; set; }

        [Outlet]
        NumericTextField LoopCountField { get; set; }

        [Outlet]
        NSTextField LoopsLabel { get; set; }

        [Outlet]
        NumericTextField TempoField { get; set; }

        private void ReleaseDesignerOutlets()
        {
            if (IncrementBar != null)
            {
                IncrementBar.Dispose();
                IncrementBar = null;
            }

            if (IncrementEnabledCheckbox != null)
            {
                IncrementEnabledCheckbox.Dispose();
                IncrementEnabledCheckbox = null;
            }

            if (IncrementField != null)
            {
                IncrementField.Dispose();
                IncrementField = null;
            }

            if (LoopCountField != null)
            {
                LoopCountField.Dispose();
                LoopCountField = null;
            }

            if (LoopsLabel != null)
            {
                LoopsLabel.Dispose();
                LoopsLabel = null;
            }

            if (TempoField != null)
            {
                TempoField.Dispose();
                TempoField = null;
            }
        }

        #endregion private
    }

    #endregion Generated from visual designer

    public partial class TempoView
    {
        private const int _fineIncrement = 1;

        /// <summary>
        /// Stepper step used with Shift held.
        /// </summary>
        private const int _coarseIncrement = 10;

        /// <summary>
        /// Mirrors the checkbox. It starts false until AwakeFromNib reads the checkbox's state from
        /// the nib.
        /// </summary>
        private bool _incrementEnabled;

        /// <summary>
        /// Stored so that IncrementBarMaxValue can reapply it after the maximum changes.
        /// </summary>
        private int _incrementBarValue;

        public TempoView(IntPtr handle)
            : base(handle)
        {
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            TempoField.ValueChanged += TempoField_ValueChanged;
            TempoField.MinValue = ApplicationSettings.MinTempoPercentage;
            TempoField.MaxValue = ApplicationSettings.MaxTempoPercentage;
            TempoField.DefaultValue = ApplicationSettings.DefaultTempoPercentage;

            IncrementField.ValueChanged += IncrementFieldOnValueChanged;
            IncrementField.MinValue = ApplicationSettings.MinTempoIncrementPercentage;
            IncrementField.MaxValue = ApplicationSettings.MaxTempoIncrementPercentage;
            IncrementField.DefaultValue = ApplicationSettings.DefaultTempoIncrementPercentage;

            LoopCountField.ValueChanged += LoopCountFieldOnValueChanged;
            LoopCountField.MinValue = ApplicationSettings.MinTempoIncrementLoopCount;
            LoopCountField.MaxValue = ApplicationSettings.MaxTempoIncrementLoopCount;
            LoopCountField.DefaultValue = ApplicationSettings.DefaultTempoIncrementLoopCount;

            // If the nib leaves the checkbox on, this flips the flag from false and raises
            // IncrementEnabledChanged.
            UpdateIncrementEnabled();
        }

        public int TempoPercentage
        {
            // Reads the field's value rounded to an int; the setter writes the int straight into
            // the field.
            get => TempoField.RoundedIntValue;
            set => TempoField.Value = value;
        }

        public bool IncrementEnabled
        {
            get => _incrementEnabled;
            set
            {
                // The equality check stops echoes: when the controller writes this value to the
                // model and the model reports it back, the second set returns here.
                if (_incrementEnabled == value)
                {
                    return;
                }

                _incrementEnabled = value;
                // Setting the checkbox here makes programmatic changes visible. The event is
                // raised for both user and programmatic changes.
                IncrementEnabledCheckbox.State = _incrementEnabled ? NSCellStateValue.On : NSCellStateValue.Off;
                IncrementEnabledChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public int IncrementPercentage
        {
            get => IncrementField.RoundedIntValue;
            set => IncrementField.Value = value;
        }

        public int IncrementLoopCount
        {
            get => LoopCountField.RoundedIntValue;
            // Typing in the loop-count field only raises IncrementLoopCountChanged. The bar
            // maximum and the loops label change only when this setter runs.
            set
            {
                LoopCountField.Value = value;
                IncrementBarMaxValue = value;
                UpdateLoopsLabel();
            }
        }

        /// <summary>
        /// Singular only for exactly 1; 0 and every other count show "loops".
        /// </summary>
        private void UpdateLoopsLabel() => LoopsLabel.StringValue = IncrementLoopCount == 1 ? "loop" : "loops";

        /// <summary>
        /// Write-only. Re-setting the bar's value after its maximum keeps the stored value applied
        /// against the new limit.
        /// </summary>
        private int IncrementBarMaxValue
        {
            set
            {
                IncrementBar.MaxValue = value;
                IncrementBar.DoubleValue = IncrementBarValue;
            }
        }

        public int IncrementBarValue
        {
            get => _incrementBarValue;
            set
            {
                _incrementBarValue = value;
                IncrementBar.DoubleValue = _incrementBarValue;
            }
        }

        /// <summary>
        /// Write-only. Hides the bar when false.
        /// </summary>
        public bool IncrementBarIsVisible { set => IncrementBar.Hidden = !value; }

        /// <summary>
        /// These events carry no data; handlers read TempoPercentage, IncrementEnabled,
        /// IncrementPercentage or IncrementLoopCount.
        /// </summary>
        public event EventHandler ValueChanged;

        public event EventHandler IncrementEnabledChanged;

        public event EventHandler IncrementValueChanged;

        public event EventHandler IncrementLoopCountChanged;

        #region User interaction

        private void TempoField_ValueChanged(object sender, EventArgs e) => ValueChanged?.Invoke(this, EventArgs.Empty);

        private void IncrementFieldOnValueChanged(object sender, EventArgs e) => IncrementValueChanged?.Invoke(this, EventArgs.Empty);

        private void LoopCountFieldOnValueChanged(object sender, EventArgs e) => IncrementLoopCountChanged?.Invoke(this, EventArgs.Empty);

        [Export("tempoStepperAction:")]
        private void TempoStepperAction(NSObject sender)
            => UpdateValueFromStepper((NSStepper)sender, TempoPercentage,
                value => TempoPercentage = value);

        [Export("incrementStepperAction:")]
        private void IncrementStepperAction(NSObject sender)
            => UpdateValueFromStepper((NSStepper)sender, IncrementPercentage,
                value => IncrementPercentage = value);

        [Export("loopCountStepperAction:")]
        private void LoopCountStepperAction(NSObject sender)
            => UpdateValueFromStepper((NSStepper)sender, IncrementLoopCount,
                value => IncrementLoopCount = value);

        /// <summary>
        /// The stepper's value after a click is the signed step, because it is put back to 0 each
        /// time. With no modifier, 97 and a direction of 1 give 98. With Shift alone, the coarse
        /// rule applies. With any other modifier, the value stays as it was.
        /// </summary>
        private static void UpdateValueFromStepper(NSStepper stepper, int currentValue, Action<int> valueSetter)
        {
            var direction = stepper.IntValue;
            var newValue = currentValue;

            if (CurrentKeyModifiers.IsNone)
            {
                newValue = GetNextFineValue(currentValue, direction);
            }
            else if (CurrentKeyModifiers.IsShiftOnly)
            {
                newValue = GetNextCoarseValue(currentValue, direction);
            }

            // The setter runs even when the value is unchanged, so for the loop count the bar
            // maximum and the label are reapplied.
            valueSetter(newValue);

            // Reset the stepper to a neutral position, so we don't have to work out which was
            // previously clicked and we will just always have to go 'up' or 'down' to get a new value.
            stepper.IntValue = 0;
        }

        private static int GetNextFineValue(int currentValue, int direction) => currentValue + direction;

        /// <summary>
        /// Moves to the next multiple of the coarse step in the given direction via
        /// Increment.NextValue, rounded to the nearest integer (halves away from zero), so -10
        /// stays -10.
        /// </summary>
        private static int GetNextCoarseValue(int currentValue, int direction)
        {
            return Increment.NextValue(currentValue, _coarseIncrement, direction).RoundToInt();
        }

        /// <summary>
        /// Enables the controls before making the tempo field the window's first responder, so the
        /// field can take focus even after the view was disabled for a missing model.
        /// </summary>
        internal void Focus()
        {
            Enabled = true;
            Window.MakeFirstResponder(TempoField);
        }

        #endregion User interaction

        #region Setting UI state

        /// <summary>
        /// Write-only. Passes the flag to the SetControlsEnabled extension for this view.
        /// </summary>
        public bool Enabled { set => this.SetControlsEnabled(value); }

        private void UpdateIncrementEnabled() => IncrementEnabled = IncrementEnabledCheckbox.State == NSCellStateValue.On;

        /// <summary>
        /// Checkbox action path. The setter keeps _incrementEnabled and the checkbox in step and
        /// raises IncrementEnabledChanged.
        /// </summary>
        [Export("incrementEnabledCheckboxChanged:")]
        private void IncrementEnabledCheckboxChanged(NSObject sender)
        {
            var enabled = ((NSButton)sender).State == NSCellStateValue.On;
            IncrementEnabled = enabled;
        }

        #endregion Setting UI state

    }
}
