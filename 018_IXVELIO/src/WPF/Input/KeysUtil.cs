using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace IXVELIO.WPF.Input
{
    public static class KeysUtil
    {
        /// <summary>
        /// The keys held down, without the modifier keys, and the modifiers held with them.
        /// </summary>
        public class KeysData
        {
            public List<Key> keys = new List<Key>();
            public ModifierKeys modifiers = ModifierKeys.None;
        }

        private static readonly HashSet<Key> modifierKeys = new HashSet<Key>
        {
            Key.LeftCtrl, Key.RightCtrl, Key.LeftAlt, Key.RightAlt,
            Key.LeftShift, Key.RightShift, Key.LWin, Key.RWin, Key.System
        };

        public static bool IsModifierKey(Key key) => modifierKeys.Contains(key);

        /// <summary>
        /// Reads the keyboard state now: every non-modifier key that is down, and the modifiers.
        /// </summary>
        public static KeysData KeysModifiersDown()
        {
            var data = new KeysData { modifiers = Keyboard.Modifiers };
            foreach (Key key in Enum.GetValues(typeof(Key)))
            {
                if (key == Key.None || IsModifierKey(key) || data.keys.Contains(key))
                {
                    continue;
                }
                if (Keyboard.IsKeyDown(key))
                {
                    data.keys.Add(key);
                }
            }
            return data;
        }

        /// <summary>
        /// 0 to 9 for the digit keys of the main keyboard and of the number pad, null otherwise.
        /// </summary>
        public static int? GetNumericValueFromKey(Key key)
        {
            if (key >= Key.D0 && key <= Key.D9)
            {
                return key - Key.D0;
            }
            if (key >= Key.NumPad0 && key <= Key.NumPad9)
            {
                return key - Key.NumPad0;
            }
            return null;
        }
    }
}
