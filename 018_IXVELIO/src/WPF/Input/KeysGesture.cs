using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Input;

namespace IXVELIO.WPF.Input
{
    /// <summary>
    /// A key gesture of several keys held together with modifiers, for example Ctrl+A+B, or a
    /// single key with no modifier (L), which KeyGesture does not accept.
    /// </summary>
    [TypeConverter(typeof(KeysGestureConverter))]
    public class KeysGesture : InputGesture
    {
        public List<Key> Keys { get; private set; }

        public ModifierKeys Modifiers { get; private set; }

        public string DisplayString { get; private set; }

        public KeysGesture(List<Key> keys, ModifierKeys modifiers, string displayString)
        {
            this.Keys = keys == null ? new List<Key>() : new List<Key>(keys);
            this.Modifiers = modifiers;
            this.DisplayString = displayString ?? string.Empty;
        }

        /// <summary>
        /// Matches a key press of one of the gesture's keys while every other key of the gesture
        /// is held and exactly the gesture's modifiers are down.
        /// </summary>
        public override bool Matches(object targetElement, InputEventArgs inputEventArgs)
        {
            if (!(inputEventArgs is KeyEventArgs keyEventArgs) || this.Keys.Count == 0)
            {
                return false;
            }

            Key pressed = keyEventArgs.Key == Key.System ? keyEventArgs.SystemKey : keyEventArgs.Key;
            if (!this.Keys.Contains(pressed))
            {
                return false;
            }
            if (Keyboard.Modifiers != this.Modifiers)
            {
                return false;
            }
            return this.Keys.All(k => k == pressed || Keyboard.IsKeyDown(k));
        }
    }

    /// <summary>
    /// Converts a KeysGesture to and from text such as "Ctrl+Shift+A+B": the modifiers first, then
    /// the keys, joined by '+'.
    /// </summary>
    public class KeysGestureConverter : TypeConverter
    {
        private static readonly KeyConverter keyConverter = new KeyConverter();

        private static readonly Dictionary<string, ModifierKeys> modifierNames = new Dictionary<string, ModifierKeys>(StringComparer.OrdinalIgnoreCase)
        {
            { "Ctrl", ModifierKeys.Control },
            { "Control", ModifierKeys.Control },
            { "Alt", ModifierKeys.Alt },
            { "Shift", ModifierKeys.Shift },
            { "Windows", ModifierKeys.Windows },
            { "Win", ModifierKeys.Windows },
        };

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string);

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) => destinationType == typeof(string);

        /// <summary>
        /// Throws NotSupportedException for null, for an empty gesture and for any part that is
        /// neither a modifier nor a key name.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object source)
        {
            if (!(source is string text) || string.IsNullOrWhiteSpace(text))
            {
                throw new NotSupportedException("Cannot convert '" + source + "' to KeysGesture.");
            }

            var keys = new List<Key>();
            ModifierKeys modifiers = ModifierKeys.None;
            foreach (string part in text.Split('+'))
            {
                string token = part.Trim();
                if (token.Length == 0)
                {
                    throw new NotSupportedException("Cannot convert '" + text + "' to KeysGesture.");
                }
                if (modifierNames.TryGetValue(token, out ModifierKeys modifier))
                {
                    modifiers |= modifier;
                    continue;
                }
                Key key;
                try
                {
                    key = (Key)keyConverter.ConvertFromInvariantString(token);
                }
                catch (Exception ex)
                {
                    throw new NotSupportedException("Cannot convert '" + text + "' to KeysGesture.", ex);
                }
                if (key == Key.None)
                {
                    throw new NotSupportedException("Cannot convert '" + text + "' to KeysGesture.");
                }
                if (!keys.Contains(key))
                {
                    keys.Add(key);
                }
            }

            return new KeysGesture(keys, modifiers, string.Empty);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType != typeof(string))
            {
                throw new NotSupportedException();
            }
            if (value == null)
            {
                return string.Empty;
            }
            if (!(value is KeysGesture gesture))
            {
                throw new NotSupportedException();
            }

            var parts = new List<string>();
            if (gesture.Modifiers.HasFlag(ModifierKeys.Control)) { parts.Add("Ctrl"); }
            if (gesture.Modifiers.HasFlag(ModifierKeys.Alt)) { parts.Add("Alt"); }
            if (gesture.Modifiers.HasFlag(ModifierKeys.Shift)) { parts.Add("Shift"); }
            if (gesture.Modifiers.HasFlag(ModifierKeys.Windows)) { parts.Add("Windows"); }
            foreach (Key key in gesture.Keys)
            {
                parts.Add(keyConverter.ConvertToInvariantString(key));
            }
            return string.Join("+", parts);
        }
    }
}
