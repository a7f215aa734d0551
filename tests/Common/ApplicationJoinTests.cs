using System.Collections.Generic;
using Playable.Application.Input;
using Xunit;

namespace Playable.Tests.Common
{
    /// <summary>
    /// The common types as the application layer (005) uses them.
    /// </summary>
    public class ApplicationJoinTests
    {
        /// <summary>
        /// The Mac key map decodes keys by their macOS names; the command table declares the same
        /// keys by their Windows names.
        /// </summary>
        [Theory]
        [InlineData(Key.Num0, Key.D0, "0")]
        [InlineData(Key.Num9, Key.D9, "9")]
        [InlineData(Key.Return, Key.Enter, "\r")]
        [InlineData(Key.LeftArrow, Key.Left, "\uF702")]
        [InlineData(Key.RightArrow, Key.Right, "\uF703")]
        [InlineData(Key.Period, Key.OemPeriod, ".")]
        [InlineData(Key.Comma, Key.OemComma, ",")]
        [InlineData(Key.Plus, Key.OemPlus, "=")]
        [InlineData(Key.Minus, Key.OemMinus, "-")]
        [InlineData(Key.Backslash, Key.Oem102, "\\")]
        public void A_decoded_key_finds_the_command_gesture_and_its_menu_character(Key decoded, Key declared, string keyName)
        {
            var commandGestures = new Dictionary<KeyGesture, string> { { new KeyGesture(declared, ModifierKeys.Command), "command" } };

            var gesture = new KeyGesture(decoded, ModifierKeys.Command);

            Assert.True(commandGestures.ContainsKey(gesture));
            Assert.Equal(keyName, gesture.GetKeyName());
        }

        [Fact]
        public void Descriptions_show_modifiers_in_macOS_order()
        {
            var gestures = new[] { new KeyGesture(Key.S, ModifierKeys.Command | ModifierKeys.Shift), new KeyGesture(Key.Space) };

            Assert.Equal("⇧⌘S, Space", gestures.GetDescription());
            Assert.NotEqual(default, new KeyGesture(Key.A));
        }
    }
}
