/*
 * Types every command's key gesture on a new Window whose next responder records what reaches it.
 * Each gesture must produce the log line for invoking its action and must not pass on, while a
 * gesture that no command has must pass on. A second test opens the shortcuts window and compares
 * its table, row by row, with the commands that have gestures. Changes the gestures cause are
 * undone in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using CoreGraphics;
using Playable.Application;
using Playable.Application.Input;
using Playable.Application.Projects;
using Playable.Common.Logging;
using Playable.Mac;
using Playable.Mac.Events;
using Xunit;

namespace Playable.Tests.Mac
{
    /// <summary>
    /// The Mac layer's keyboard and shortcut list, with the program's own registrations.
    /// </summary>
    public class MacKeyAndShortcutsTests
    {
        private static IApplicationViewModel ApplicationViewModel => Program.App;

        /// <summary>
        /// Collects the key events that the window passes on instead of handling.
        /// </summary>
        private class RecordingResponder : NSResponder
        {
            public readonly List<NSEvent> Received = new List<NSEvent>();
            public override void KeyDown(NSEvent theEvent) => Received.Add(theEvent);
        }

        /// <summary>
        /// Builds a key-down event from the key code and the mask for the modifiers, with no
        /// characters and window number 0.
        /// </summary>
        private static NSEvent KeyEvent(ushort keyCode, ModifierKeys modifiers) =>
            NSEvent.KeyEvent(NSEventType.KeyDown, CGPoint.Empty, modifiers.GetModifierMask(), 0, 0, null, "", "", false, keyCode);

        [Fact]
        public void Every_command_gesture_typed_on_the_main_window_is_taken_by_that_gesture()
        {
            // A new, empty project: the gestures reach their commands, and no track is played or changed.
            Program.OnMain(Program.Resolve<IProjectService>().NewProject);
            // Volume is saved so the finally block can restore it after gestures that may change
            // it.
            var volume = ApplicationViewModel.Volume;
            var commands = ApplicationViewModel.AllCommands;
            var window = new Window(IntPtr.Zero);
            var nextResponder = new RecordingResponder();
            window.NextResponder = nextResponder;
            // Reverses KeyMap over codes 0–127: codes are grouped by the key they give, and the
            // first code of each group, the lowest, is kept.
            var keyCodes = Enumerable.Range(0, 128).Select(code => (ushort)code)
                .Where(code => KeyMap.GetKeyOrNull(code).HasValue)
                .GroupBy(code => KeyMap.GetKeyOrNull(code).Value)
                .ToDictionary(group => group.Key, group => group.First());
            var log = new List<string>();
            // The list is locked because LogWritten may be raised on another thread; the check
            // below reads the list under the same lock.
            EventHandler<LogWrittenEventArgs> onLog = (sender, e) => { lock (log) log.Add(e.Value); };
            Log.Instance.LogWritten += onLog;
            try
            {
                foreach (var gesture in commands.SelectMany(command => command.KeyGestures ?? new KeyGesture[0]))
                {
                    // A gesture whose key no code gives fails here with that key in the message.
                    Assert.True(keyCodes.TryGetValue(gesture.Key, out var keyCode), $"No macOS key code gives {gesture.Key}.");

                    Program.OnMain(() => window.KeyDown(KeyEvent(keyCode, gesture.ModifierKeys)));

                    // The log must contain a line ending with this gesture's description.
                    lock (log) Assert.Contains(log, line => line.EndsWith("Invoking action for key gesture " + gesture.GetDescription()));
                }

                // No command gesture fell through to the next responder.
                Assert.Empty(nextResponder.Received);

                // A gesture no command has goes on to the next responder.
                var unused = new KeyGesture(Key.A, ModifierKeys.Command | ModifierKeys.Control | ModifierKeys.Alt | ModifierKeys.Shift);
                // The all-modifiers A is confirmed unused before it is relied on.
                Assert.DoesNotContain(unused, commands.SelectMany(command => command.KeyGestures ?? new KeyGesture[0]));
                Program.OnMain(() => window.KeyDown(KeyEvent(keyCodes[Key.A], unused.ModifierKeys)));
                Assert.Single(nextResponder.Received);
            }
            finally
            {
                Log.Instance.LogWritten -= onLog;
                // The person closes the windows the gestures opened (console, shortcuts), so the main window is key again.
                Program.OnMain(() =>
                {
                    ApplicationViewModel.Volume = volume;
                    // Closes each visible window that is not the main Window type.
                    foreach (var opened in NSApplication.SharedApplication.Windows.Where(w => w.IsVisible && !(w is Window))) opened.PerformClose(null);
                });
            }
        }

        [Fact]
        public void The_shortcuts_window_lists_every_command_that_has_a_shortcut()
        {
            // The commands keep AllCommands order, which the table rows must follow.
            var commands = ApplicationViewModel.AllCommands.Where(command => command.KeyGestures.Any()).ToArray();

            Program.Execute(ApplicationViewModel.ShowShortcutsCommand);

            Program.OnMain(() =>
            {
                var window = NSApplication.SharedApplication.KeyWindow;
                // The shortcuts window must be key and must not be the main Window type.
                Assert.IsNotType<Window>(window);
                try
                {
                    var table = TestInput.Find<NSTableView>(window.ContentView);
                    // Passing true to GetView builds cells for rows that are not yet drawn.
                    string Cell(int column, int row) => ((NSTextField)table.GetView(column, row, true)).StringValue;
                    Assert.Equal(commands.Length, (int)table.RowCount);
                    for (var row = 0; row < commands.Length; row++)
                    {
                        Assert.Equal(commands[row].Phrase, Cell(0, row));
                        Assert.Equal(commands[row].Description, Cell(1, row));
                        // The third column shows the description of all the command's gestures
                        // together.
                        Assert.Equal(commands[row].KeyGestures.GetDescription(), Cell(2, row));
                    }
                }
                finally
                {
                    // Closed in finally so a failed check does not leave it key for later tests.
                    window.PerformClose(null);
                }
            });
        }
    }
}
