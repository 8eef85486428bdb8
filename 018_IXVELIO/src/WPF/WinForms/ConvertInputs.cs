/*
 * Converts WPF keyboard input descriptions into lists of WinForms Keys values. ModifierKeysToKeys
 * splits a ModifierKeys flag set into separate entries. The two gesture converters put the
 * translated key or keys first and append those modifier entries after them. IsModifierKeys tests
 * a Keys value against the shared modifierKeys list and reads it on every call, so entries added
 * to that public list change its answers.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;

namespace IXVELIO.WPF.WinForms
{
	public class ConvertInputs
	{
		/// <summary>
		/// Reference list for IsModifierKeys. Control, Alt and Shift carry bits of Keys.Modifiers,
		/// while LWin is a plain key code with none of those bits.
		/// </summary>
		public static List<System.Windows.Forms.Keys>  modifierKeys = new List<System.Windows.Forms.Keys> {
			System.Windows.Forms.Keys.Control,
			System.Windows.Forms.Keys.Alt,
			System.Windows.Forms.Keys.Shift,
			System.Windows.Forms.Keys.LWin
		};


		/// <summary>
		/// Flags are tested in a fixed order, so the list comes out as Control, Alt, Shift, then
		/// LWin for whichever are set. ModifierKeys.None gives an empty list.
		/// </summary>
		private static List<System.Windows.Forms.Keys> ModifierKeysToKeys( System.Windows.Input.ModifierKeys modifiers )
		{
			List<System.Windows.Forms.Keys>  modifierKeysList = new List<System.Windows.Forms.Keys>();

			if ( modifiers.HasFlag( System.Windows.Input.ModifierKeys.Control ) ) { modifierKeysList.Add( System.Windows.Forms.Keys.Control ); }
			if ( modifiers.HasFlag( System.Windows.Input.ModifierKeys.Alt ) ) { modifierKeysList.Add( System.Windows.Forms.Keys.Alt ); }
			if ( modifiers.HasFlag( System.Windows.Input.ModifierKeys.Shift ) ) { modifierKeysList.Add( System.Windows.Forms.Keys.Shift ); }

			// The Windows flag maps to LWin only, never to RWin.
			if ( modifiers.HasFlag( System.Windows.Input.ModifierKeys.Windows ) ) { modifierKeysList.Add( System.Windows.Forms.Keys.LWin ); }

			return modifierKeysList;
		}

		public static bool IsModifierKeys( System.Windows.Forms.Keys key )
		{
			var IsEqual = modifierKeys.Contains( key );

			if ( !IsEqual ) {
				foreach ( var item in modifierKeys ) {
					// The second pass catches combined values. Control | S is not in the list, but
					// Control has modifier bits and HasFlag(Control) holds, so the result is true.
					// LWin has no modifier bits and is skipped here, so it only matches exactly.
					if ( ( item & System.Windows.Forms.Keys.Modifiers ) != 0 && key.HasFlag( item ) ) {
						return true;
					}
				}
			}
		
			return IsEqual;
		}

		public static List<System.Windows.Forms.Keys>  KeyGestureToKeys( System.Windows.Input.KeyGesture kg )
		{
			// KeyInterop gives the Win32 virtual-key code of the WPF Key, and the cast reads that
			// code as a Keys value. The main key stays at index 0, ahead of the modifiers.
			List<System.Windows.Forms.Keys>  keysList = new List<System.Windows.Forms.Keys>() {
				(System.Windows.Forms.Keys)System.Windows.Input.KeyInterop.VirtualKeyFromKey( kg.Key )
			};

			keysList.AddRange( ModifierKeysToKeys( kg.Modifiers ) );
		
			return keysList;
		}

		public static List<System.Windows.Forms.Keys>  KeysGestureToKeys( IXVELIO.WPF.Input.KeysGesture kg )
		{
			List<System.Windows.Forms.Keys>  keysList = new List<System.Windows.Forms.Keys>();

			// Keys keep the gesture's own order, and all modifier entries follow the last of them.
			foreach ( var key in kg.Keys )
				keysList.Add( (System.Windows.Forms.Keys)System.Windows.Input.KeyInterop.VirtualKeyFromKey( key ) );
		
			keysList.AddRange( ModifierKeysToKeys( kg.Modifiers ) );
		
			return keysList;
		}
	}
}
