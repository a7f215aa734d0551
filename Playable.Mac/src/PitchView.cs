/*
 * Presents a pitch value in semitones through a numeric text field outlet, forwarding its limits,
 * default and value and re-raising its change event as ValueChanged. AwakeFromNib configures the
 * field (two decimal places, default 0, fine step 0.01, coarse step 1, value 0) and hooks its
 * change event, so the properties rely on the nib having loaded. Stepper clicks become value
 * changes whose size depends on the modifier keys held, and Focus enables the controls and puts
 * keyboard focus in the field.
 */
using System;
using AppKit;
using Foundation;
using Playable.Common;
using Playable.Mac.Events;
using Playable.Mac.Extensions;

namespace Playable.Mac
{
    [Register("PitchView")]
    public partial class PitchView : NSView
    {
        private static readonly decimal _pitchFineIncrement = 0.01m;
        private static readonly decimal _pitchCoarseIncrement = 1m;

        public event EventHandler<EventArgs> ValueChanged;

        #region Constructors
        public PitchView(IntPtr handle) : base(handle) { }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            PitchField.DecimalPlaces = 2;
            PitchField.DefaultValue = 0m;
            PitchField.FineIncrement = _pitchFineIncrement;
            PitchField.CoarseIncrement = _pitchCoarseIncrement;
            PitchField.Value = 0;
            PitchField.ValueChanged += PitchField_ValueChanged;
        }
        #endregion

        #region Properties
        public decimal MinValue
        {
            get { return PitchField.MinValue; }
            set { PitchField.MinValue = value; }
        }

        public decimal MaxValue
        {
            get { return PitchField.MaxValue; }
            set { PitchField.MaxValue = value; }
        }

        public decimal DefaultValue
        {
            get { return PitchField.DefaultValue; }
            set { PitchField.DefaultValue = value; }
        }

        public decimal PitchSemitones
        {
            get { return PitchField.Value; }
            set { PitchField.Value = value; }
        }
        #endregion

        #region Event Handlers
        private void PitchField_ValueChanged(object sender, EventArgs e)
        {
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }
        #endregion

        #region Actions
        [Export("stepperAction:")]
        private void StepperAction(NSObject sender)
        {
            // The stepper's value is read as a signed step count and reset to zero, so each action
            // sees only the steps of this click rather than a running total.
            var control = (NSStepper)sender;
            int increments = control.IntValue;
            control.IntValue = 0;

            // With no modifier keys each step adds 0.01: for example 3 steps from 1.00 give 1.03,
            // and -2 steps from 1.00 give 0.98.
            if (CurrentKeyModifiers.IsNone)
            {
                PitchSemitones += _pitchFineIncrement * increments;
                return;
            }

            // Shift alone moves by coarse steps of 1 through Increment.NextValue; any other
            // modifier combination leaves the value unchanged.
            if (CurrentKeyModifiers.IsShiftOnly)
            {
                PitchSemitones = Increment.NextValue(PitchSemitones, _pitchCoarseIncrement, increments);
            }
        }

        internal void Focus()
        {
            Enabled = true;
            Window.MakeFirstResponder(PitchField);
        }
        #endregion

        #region NSUserInterfaceValidation
        /// <summary>
        /// Write-only: enabling or disabling goes through the SetControlsEnabled extension.
        /// </summary>
        public bool Enabled
        {
            set { this.SetControlsEnabled(value); }
        }
        #endregion
    }
}
