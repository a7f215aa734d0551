using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using CoreGraphics;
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
    /// The wave area and the marker labels used with the mouse and keys, as events sent to the main window.
    /// </summary>
    public class WaveAreaTests
    {
        private static NSWindow Window => NSApplication.SharedApplication.MainWindow;

        /// <summary>The window point of a point in the view, at a fraction of its width and height.</summary>
        private static CGPoint At(NSView view, double x, double y) => InWindow(view, new CGPoint(view.Bounds.Width * x, view.Bounds.Height * y));

        private static CGPoint InWaves(double x)
        {
            var point = CGPoint.Empty;
            Program.OnMain(() => point = At(Find<PlayPositionView>(Window.ContentView), x, 0.5));
            return point;
        }

        private static void Send(NSEvent theEvent) => Program.OnMain(() => Window.SendEvent(theEvent));

        private static void Click(CGPoint point)
        {
            foreach (var type in new[] { NSEventType.LeftMouseDown, NSEventType.LeftMouseUp })
            {
                Send(NSEvent.MouseEvent(type, point, 0, 0, Window.WindowNumber, null, 0, 1, 1));
            }
        }

        private static void Type(ushort keyCode, string characters) =>
            Send(NSEvent.KeyEvent(NSEventType.KeyDown, CGPoint.Empty, 0, 0, Window.WindowNumber, null, characters, characters, false, keyCode));

        /// <summary>Marks the track at each position (Mark at the play position); its markers in order.</summary>
        private static ITimePointViewModel[] Mark(ITrackViewModel track, params double[] positions)
        {
            foreach (var position in positions)
            {
                Program.OnMain(() => track.PlayPosition = position);
                Program.Execute(Program.App.MarkCommand);
            }
            return track.TimePointsViewModel.TimePointViewModels.ToArray();
        }

        private static IEnumerable<NSView> All(NSView view) => view.Subviews.SelectMany(All).Prepend(view);

        /// <summary>How many labels and how many marker lines the main window shows for the marker.</summary>
        private static (int Labels, int Lines) Shown(ITimePointViewModel marker)
        {
            var shown = (0, 0);
            Program.OnMain(() =>
            {
                var views = All(Window.ContentView).ToArray();
                shown = (views.OfType<TimePointTextView>().Count(label => label.AssociatedObject == marker),
                    views.OfType<LineView>().Count(line => line.AssociatedObject == marker));
            });
            return shown;
        }

        [Fact]
        public void Scrolling_up_over_the_waves_zooms_in_around_the_pointer_and_down_zooms_back_out()
        {
            var track = OpenWav(20);
            var quarter = InWaves(0.25);

            Send(NSEvent.ScrollWheelEvent(quarter, 0, Window.WindowNumber, 0, 1));

            WaitUntil(() => track.ViewTimeRange.Length < 20, "the view has zoomed in");
            Assert.Equal(0.25, (5 - track.ViewTimeRange.Start) / track.ViewTimeRange.Length, 3);

            Send(NSEvent.ScrollWheelEvent(quarter, 0, Window.WindowNumber, 0, -1));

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
            foreach (var character in "Verse") Type(0, character.ToString());
            Type(36, "\r");

            Assert.Equal("Verse", marker.Text);
        }

        [Fact]
        public void A_click_in_the_waves_moves_the_play_position_there()
        {
            var track = OpenWav(20);

            Click(InWaves(0.5));

            WaitUntil(() => Math.Abs(track.PlayPosition - 10) < 0.05, "the play position is at 10 s");
        }

        [Fact]
        public void Markers_moved_cleared_and_added_again_in_their_collection_each_keep_one_label_and_one_line()
        {
            var track = OpenWav(20);
            var markers = Mark(track, 5, 10);
            var collection = track.TimePointsViewModel.TimePointViewModels;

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
            track.FileLoadAttemptComplete += (s, e) => reloaded = track.IsLoaded;
            // Track ▸ Reload: the markers come back with the loaded track.
            Program.Execute(Program.App.ReloadSelectedTrackCommand);
            WaitUntil(() => reloaded, "the track is reloaded");
            WaitUntilLoaded(track.FilePath);
            TimePointTextView label = null;
            NSView labels = null;
            CGRect strip = default, frame = default;
            var moved = true;
            Program.OnMain(() =>
            {
                label = Find<TimePointTextView>(Window.ContentView, view => view.AssociatedObject == markers[0]);
                labels = label.Superview;
                (strip, frame) = (labels.Frame, label.Frame);
            });

            Program.OnMain(() => track.TimePointsViewModel.TimePointViewModels.Remove(markers[0]));
            // What still holds the deleted marker selects and moves it; the label strip narrows.
            Program.OnMain(() =>
            {
                markers[0].IsSelected = true;
                markers[0].SetPosition(15, false);
                labels.Frame = new CGRect(strip.X, strip.Y, strip.Width / 2, strip.Height);
            });
            // The labels' frame updates posted by the narrowing have run before this.
            Program.OnMain(() => moved = label.Frame != frame);
            Program.OnMain(() => labels.Frame = strip);

            Assert.False(moved);
            Assert.Equal((0, 0), Shown(markers[0]));
            Assert.Equal((1, 1), Shown(markers[1]));
        }
    }
}
