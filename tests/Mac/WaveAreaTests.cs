/*
 * Drives the main window with mouse, scroll and key events built here and sent through the
 * window's SendEvent on the main thread, then checks the track and marker view models. The tests
 * cover zoom around the pointer, naming a marker through its label, click-to-seek, one label and
 * one line per marker through collection changes and a reload, autoscroll during a drag,
 * shift-clicks on the increment stepper, and the up arrow in the pitch field under a comma-decimal
 * culture. At and AtView turn fractions of a view's size into window points so the events land on
 * the intended view.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AppKit;
using CoreGraphics;
using Foundation;
using Playable.Application.TimePoint;
using Playable.Application.Track;
using Playable.Mac.Controls;
using Playable.Mac.Views.TimePoints.TimePointLabels;
using Playable.Mac.Views.WaveArea.PlayPosition;
using Xunit;
using static Playable.Tests.TestInput;

namespace Playable.Tests.Mac
{
    /// <summary>
    /// The wave area, the marker labels and the track controls below them used with the mouse and keys,
    /// as events sent to the main window.
    /// </summary>
    public class WaveAreaTests
    {
        /// <summary>
        /// Read on each use rather than cached.
        /// </summary>
        private static NSWindow Window => NSApplication.SharedApplication.MainWindow;

        /// <summary>The window point of a point in the view, at a fraction of its width and height.</summary>
        private static CGPoint At(NSView view, double x, double y) => InWindow(view, new CGPoint(view.Bounds.Width * x, view.Bounds.Height * y));

        /// <summary>
        /// A point halfway up the wave view, at fraction x of its width; on an unzoomed 20-unit
        /// view, 0.5 is time 10, as the click test expects.
        /// </summary>
        private static CGPoint InWaves(double x) => AtView<PlayPositionView>(x, 0.5);

        /// <summary>
        /// The window dispatches each event itself on the main thread, so it reaches whatever view
        /// lies under the point.
        /// </summary>
        private static void Send(NSEvent theEvent) => Program.OnMain(() => Window.SendEvent(theEvent));

        /// <summary>
        /// The window number ties the event to the main window; timestamp and event number are 0,
        /// click count and pressure are 1.
        /// </summary>
        private static NSEvent Mouse(NSEventType type, CGPoint point, NSEventModifierMask modifiers = 0) =>
            NSEvent.MouseEvent(type, point, modifiers, 0, Window.WindowNumber, null, 0, 1, 1);

        /// <summary>
        /// Sends a down and then an up at the same point, each as its own event.
        /// </summary>
        private static void Click(CGPoint point, NSEventModifierMask modifiers = 0)
        {
            foreach (var type in new[] { NSEventType.LeftMouseDown, NSEventType.LeftMouseUp })
            {
                Send(Mouse(type, point, modifiers));
            }
        }

        /// <summary>
        /// The same text is given as the characters both with and without modifiers, and no
        /// modifier flags are set.
        /// </summary>
        private static void Type(ushort keyCode, string characters) =>
            Send(NSEvent.KeyEvent(NSEventType.KeyDown, CGPoint.Empty, 0, 0, Window.WindowNumber, null, characters, characters, false, keyCode));

        /// <summary>Marks the track at each position (Mark at the play position); its markers in order.</summary>
        private static ITimePointViewModel[] Mark(ITrackViewModel track, params double[] positions)
        {
            // For each position, the play position is set first and Mark then places the marker
            // there.
            foreach (var position in positions)
            {
                Program.OnMain(() => track.PlayPosition = position);
                Program.Execute(Program.App.MarkCommand);
            }
            return track.TimePointsViewModel.TimePointViewModels.ToArray();
        }

        /// <summary>
        /// Depth-first, listing each view before its subviews.
        /// </summary>
        private static IEnumerable<NSView> All(NSView view) => view.Subviews.SelectMany(All).Prepend(view);

        /// <summary>How many labels and how many marker lines the main window shows for the marker.</summary>
        private static (int Labels, int Lines) Shown(ITimePointViewModel marker)
        {
            // The tuple is filled inside OnMain and read after it.
            var shown = (0, 0);
            Program.OnMain(() =>
            {
                var views = All(Window.ContentView).ToArray();
                // Counts the labels and lines whose AssociatedObject is this marker; one of each
                // gives (1, 1).
                shown = (views.OfType<TimePointTextView>().Count(label => label.AssociatedObject == marker),
                    views.OfType<LineView>().Count(line => line.AssociatedObject == marker));
            });
            return shown;
        }

        /// <summary>The window point at a fraction of the width and height of the first view of that class (that matches).</summary>
        private static CGPoint AtView<T>(double x, double y, Func<T, bool> match = null) where T : NSView
        {
            var point = CGPoint.Empty;
            // With no match given, Find takes the first view of type T.
            Program.OnMain(() => point = At(Find(Window.ContentView, match), x, y));
            return point;
        }

        [Fact]
        public void Scrolling_up_over_the_waves_zooms_in_around_the_pointer_and_down_zooms_back_out()
        {
            // The test treats the track as 20 long: an unzoomed view range has length 20.
            var track = OpenWav(20);
            var quarter = InWaves(0.25);

            Send(NSEvent.ScrollWheelEvent(quarter, 0, Window.WindowNumber, 0, 1));

            WaitUntil(() => track.ViewTimeRange.Length < 20, "the view has zoomed in");
            // The pointer sat a quarter of the way along 0–20, at time 5, and after zooming time 5
            // must still be a quarter of the way along, e.g. Start 2.5 and Length 10 give (5 −
            // 2.5) / 10 = 0.25.
            Assert.Equal(0.25, (5 - track.ViewTimeRange.Start) / track.ViewTimeRange.Length, 3);

            Send(NSEvent.ScrollWheelEvent(quarter, 0, Window.WindowNumber, 0, -1));

            // Scrolling back down must restore the length exactly, not approximately.
            WaitUntil(() => track.ViewTimeRange.Length == 20, "the view has zoomed back out");
        }

        [Fact]
        public void A_marker_is_named_by_clicking_its_label_and_typing()
        {
            var track = OpenWav(20);
            var marker = Mark(track, 10).Single();
            var label = CGPoint.Empty;
            Program.OnMain(() => label = At(Find<TimePointTextView>(Window.ContentView), 0.5, 0.5));

            Click(label);
            // Key code 0 is sent for every letter, and the characters carry the text; key code 36
            // with a carriage return is Return.
            foreach (var character in "Verse") Type(0, character.ToString());
            Type(36, "\r");

            Assert.Equal("Verse", marker.Text);
        }

        [Fact]
        public void A_click_in_the_waves_moves_the_play_position_there()
        {
            var track = OpenWav(20);

            Click(InWaves(0.5));

            // Allows 0.05 of slack between the clicked pixel and the time it maps to.
            WaitUntil(() => Math.Abs(track.PlayPosition - 10) < 0.05, "the play position is at 10 s");
        }

        [Fact]
        public void Markers_moved_cleared_and_added_again_in_their_collection_each_keep_one_label_and_one_line()
        {
            var track = OpenWav(20);
            var markers = Mark(track, 5, 10);
            var collection = track.TimePointsViewModel.TimePointViewModels;

            // After Move, Clear and re-adding, each marker must have exactly one label and one
            // line, with none duplicated or left behind.
            Program.OnMain(() => collection.Move(0, 1));
            Assert.All(markers, marker => Assert.Equal((1, 1), Shown(marker)));

            Program.OnMain(collection.Clear);
            Assert.All(markers, marker => Assert.Equal((0, 0), Shown(marker)));

            Program.OnMain(() => Array.ForEach(markers, collection.Add));
            Assert.All(markers, marker => Assert.Equal((1, 1), Shown(marker)));
        }

        [Fact]
        public void A_marker_deleted_after_its_track_was_reloaded_has_no_line_or_label_left_to_follow_it()
        {
            var track = OpenWav(20);
            var markers = Mark(track, 5, 10);
            var reloaded = false;
            // Records, after each load attempt, whether the track ended up loaded, so the wait
            // below passes only on a successful reload.
            track.FileLoadAttemptComplete += (s, e) => reloaded = track.IsLoaded;
            // Track ▸ Reload: the markers come back with the loaded track.
            Program.Execute(Program.App.ReloadSelectedTrackCommand);
            WaitUntil(() => reloaded, "the track is reloaded");
            WaitUntilLoaded(track.FilePath);
            TimePointTextView label = null;
            LineView line = null;
            NSView labels = null, lines = null;
            // These frames are captured so the narrowing can be undone and the label and line
            // checked for movement.
            CGRect strip = default, frame = default, area = default, lineFrame = default;
            var moved = true;
            Program.OnMain(() =>
            {
                // The first marker's views are found while it is still in the collection, so they
                // can be watched after it is removed.
                label = Find<TimePointTextView>(Window.ContentView, view => view.AssociatedObject == markers[0]);
                line = Find<LineView>(Window.ContentView, view => view.AssociatedObject == markers[0]);
                (labels, lines) = (label.Superview, line.Superview);
                (strip, frame, area, lineFrame) = (labels.Frame, label.Frame, lines.Frame, line.Frame);
            });

            Program.OnMain(() => track.TimePointsViewModel.TimePointViewModels.Remove(markers[0]));
            // What still holds the deleted marker selects and moves it; the label strip and the marker area narrow.
            Program.OnMain(() =>
            {
                // The deleted marker is selected and moved to 15; any view still following it
                // would move as well.
                markers[0].IsSelected = true;
                markers[0].SetPosition(15, false);
                // Halving both containers' widths prompts the frame updates that would reposition
                // views still tied to the marker.
                labels.Frame = new CGRect(strip.X, strip.Y, strip.Width / 2, strip.Height);
                lines.Frame = new CGRect(area.X, area.Y, area.Width / 2, area.Height);
            });
            // The frame updates posted by the narrowing have run before this.
            Program.OnMain(() => moved = label.Frame != frame || line.Frame != lineFrame);
            // The containers get their full frames back before the checks, whatever their outcome.
            Program.OnMain(() => (labels.Frame, lines.Frame) = (strip, area));

            Assert.False(moved);
            Assert.Equal((0, 0), Shown(markers[0]));
            // The remaining marker keeps its own label and line.
            Assert.Equal((1, 1), Shown(markers[1]));
        }

        [Fact]
        public void Dragging_past_the_right_edge_of_the_waves_slides_the_view_on_the_main_thread()
        {
            var track = OpenWav(20);
            Send(NSEvent.ScrollWheelEvent(InWaves(0.25), 0, Window.WindowNumber, 0, 1));
            WaitUntil(() => track.ViewTimeRange.Length < 20, "the view has zoomed in");
            // A concurrent queue is used because the handler may run on any thread; each entry
            // records whether that change was raised on the main thread.
            var onMainThread = new ConcurrentQueue<bool>();
            EventHandler<Playable.Application.Events.EventArgs<Playable.Common.DoubleRange>> onSlide = (s, e) => onMainThread.Enqueue(MainQueue.IsMainThread);
            track.ViewTimeRangeChanged += onSlide;
            // 1.1 of the width lies past the right edge of the waves.
            var pastTheEdge = InWaves(1.1);
            try
            {
                // One down and a single drag event are all that is sent, so any further slides
                // come from the view itself.
                Send(Mouse(NSEventType.LeftMouseDown, InWaves(0.5)));
                Send(Mouse(NSEventType.LeftMouseDragged, pastTheEdge));

                // While the pointer stays past the edge, the drag goes on by itself and the view keeps sliding.
                WaitUntil(() => onMainThread.Count >= 3, "the view has slid on three times");
            }
            finally
            {
                // The mouse-up is sent in finally so the drag ends even if the wait times out.
                Send(Mouse(NSEventType.LeftMouseUp, pastTheEdge));
                track.ViewTimeRangeChanged -= onSlide;
            }

            // Every slide must have been raised on the main thread.
            Assert.All(onMainThread, Assert.True);
        }

        [Fact]
        public void A_shift_click_on_the_increment_stepper_goes_down_to_the_next_ten_below_zero()
        {
            var track = OpenWav(2);
            // The stepper is found by its action selector; a quarter of its height from the bottom
            // of its unflipped bounds is the down arrow.
            var down = AtView<NSStepper>(0.5, 0.25, stepper => stepper.Action?.Name == "incrementStepperAction:");

            // From the increment of 1: down to 0, then (Caps Lock on makes no difference) to -10.
            Click(down, NSEventModifierMask.ShiftKeyMask);
            // AlphaShiftKeyMask is the Caps Lock flag, added here on top of Shift.
            Click(down, NSEventModifierMask.ShiftKeyMask | NSEventModifierMask.AlphaShiftKeyMask);

            Assert.Equal(-10m, track.TempoIncrement.Percentage);
        }

        [Fact]
        public void The_up_arrow_in_the_pitch_field_adds_a_hundredth_of_a_semitone_where_the_decimal_separator_is_a_comma()
        {
            var track = OpenWav(2);
            CultureInfo culture = null;
            Program.OnMain(() =>
            {
                // The culture is saved and swapped on the main thread, where the field reads its
                // text.
                culture = CultureInfo.CurrentCulture;
                CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
            });
            try
            {
                // The pitch field is the NumericTextField with two decimal places.
                Click(AtView<NumericTextField>(0.5, 0.5, field => field.DecimalPlaces == 2));
                // Key code 126 is the up arrow, sent with no characters.
                Type(126, "");
                Type(126, "");

                // Two presses of 0.01 each add up to 0.02.
                Assert.Equal(0.02m, track.Pitch);
            }
            finally
            {
                Program.OnMain(() =>
                {
                    // Giving up first responder ends editing in the field before Pitch is reset
                    // and the culture is restored.
                    Window.MakeFirstResponder(null);
                    track.Pitch = 0;
                    CultureInfo.CurrentCulture = culture;
                });
            }
        }
    }
}
