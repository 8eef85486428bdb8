/*
 * Defines shared routed UI commands in three static holders: one for the window, one for list
 * editing and one for general actions. Each command is a single static instance created once for
 * its type. A CommandBinding registered for that instance on an ancestor element therefore matches
 * what controls reference through x:Static. The commands have no handlers of their own: running
 * one routes it up the element tree until a CommandBinding for that instance handles it, and
 * CanExecute follows the same route.
 */
using System.Windows.Input;

namespace IXVELIO.WPF.Commands
{
	/// <summary>
	/// Holds one command for a left click on a window's icon, exposed through a read-only property
	/// over a private static field.
	/// </summary>
	public class WindowRoutedUICommands
	{
		/// <summary>
		/// Like every command in this file, it names GeneralRoutedUICommands as its owner type
		/// rather than the class that holds it, so all three groups record the same owner.
		/// </summary>
		static private RoutedUICommand _WindowIconLeftClick = new RoutedUICommand("WindowIconLeftClick", "WindowIconLeftClick", typeof(GeneralRoutedUICommands));
		static public RoutedUICommand WindowIconLeftClick { get { return _WindowIconLeftClick; } }

	}
	/// <summary>
	/// Remove and RemoveSingle are separate instances, so a CommandBinding for one never handles
	/// the other.
	/// </summary>
	public class ListRoutedUICommands
	{
		static private RoutedUICommand _Add = new RoutedUICommand("Add", "Add", typeof(GeneralRoutedUICommands));
		static public RoutedUICommand Add { get { return _Add; } }
		static private RoutedUICommand _Remove = new RoutedUICommand("Remove", "Remove", typeof(GeneralRoutedUICommands));
		static public RoutedUICommand Remove { get { return _Remove; } }
		static private RoutedUICommand _RemoveSingle = new RoutedUICommand("RemoveSingle", "RemoveSingle", typeof(GeneralRoutedUICommands));
		static public RoutedUICommand RemoveSingle { get { return _RemoveSingle; } }
		/// <summary>
		/// The first argument is the display text and the second the command name, so MoveUp shows
		/// "Move Up" as its Text while its Name stays "MoveUp"; code that finds a command by name
		/// must use the second value.
		/// </summary>
		static private RoutedUICommand _MoveUp = new RoutedUICommand("Move Up", "MoveUp", typeof(GeneralRoutedUICommands));
		static public RoutedUICommand MoveUp { get { return _MoveUp; } }
		static private RoutedUICommand _MoveDown = new RoutedUICommand("Move Down", "MoveDown", typeof(GeneralRoutedUICommands));
		static public RoutedUICommand MoveDown { get { return _MoveDown; } }
	}
	/// <summary>
	/// Uses getter-only auto-properties set once when the type is first used, which gives the same
	/// one-instance-per-command behavior as the field-and-getter pattern in the classes above.
	/// </summary>
	public class GeneralRoutedUICommands
	{
		/// <summary>
		/// None of these commands is created with input gestures, so no keyboard shortcut comes
		/// with them; any key mapping has to be added through InputBindings where the command is
		/// used.
		/// </summary>
		static public RoutedUICommand OK { get; } = new RoutedUICommand("OK", "OK", typeof(GeneralRoutedUICommands));
		static public RoutedUICommand Cancel { get; } = new RoutedUICommand("Cancel", "Cancel", typeof(GeneralRoutedUICommands));
		static public RoutedUICommand Import { get; } = new RoutedUICommand("Import", "Import", typeof(GeneralRoutedUICommands));
		static public RoutedUICommand Export { get; } = new RoutedUICommand("Export", "Export", typeof(GeneralRoutedUICommands));
		static public RoutedUICommand Browse { get; } = new RoutedUICommand("Browse", "Browse", typeof(GeneralRoutedUICommands));
		static public RoutedUICommand Save { get; } = new RoutedUICommand("Save", "Save", typeof(GeneralRoutedUICommands));
		static public RoutedUICommand Load { get; } = new RoutedUICommand("Load", "Load", typeof(GeneralRoutedUICommands));
		/// <summary>
		/// Copy, Cut and Paste here are different objects from ApplicationCommands.Copy, Cut and
		/// Paste, so bindings for the built-in commands do not react to these, nor the other way
		/// round.
		/// </summary>
		static public RoutedUICommand Copy { get; } = new RoutedUICommand("Copy", "Copy", typeof(GeneralRoutedUICommands));
		static public RoutedUICommand Search { get; } = new RoutedUICommand("Search", "Search", typeof(GeneralRoutedUICommands));
		static public RoutedUICommand Apply { get; } = new RoutedUICommand("Apply", "Apply", typeof(GeneralRoutedUICommands));
		static public RoutedUICommand Close { get; } = new RoutedUICommand("Close", "Close", typeof(GeneralRoutedUICommands));
		static public RoutedUICommand Navigate { get; } = new RoutedUICommand("Navigate", "Navigate", typeof(GeneralRoutedUICommands));
		static public RoutedUICommand Delete { get; } = new RoutedUICommand("Delete", "Delete", typeof(GeneralRoutedUICommands));
		static public RoutedUICommand Reset { get; } = new RoutedUICommand("Reset", "Reset", typeof(GeneralRoutedUICommands));
		/// <summary>
		/// ZoomIn, ZoomOut and ResetZoom put a space in their display text, while SaveAs, SignIn,
		/// ExpandAll and CollapseAll keep text equal to the name, so their Text shows the joined
		/// word.
		/// </summary>
		static public RoutedUICommand ZoomIn { get; } = new RoutedUICommand("Zoom In", "ZoomIn", typeof(GeneralRoutedUICommands));
		static public RoutedUICommand ZoomOut { get; } = new RoutedUICommand("Zoom Out", "ZoomOut", typeof(GeneralRoutedUICommands));
		static public RoutedUICommand ResetZoom { get; } = new RoutedUICommand("Reset Zoom", "ResetZoom", typeof(GeneralRoutedUICommands));
		static public RoutedUICommand Start { get; } = new RoutedUICommand("Start", "Start", typeof(GeneralRoutedUICommands));
		static public RoutedUICommand Stop { get; } = new RoutedUICommand("Stop", "Stop", typeof(GeneralRoutedUICommands));
		static public RoutedUICommand Restart { get; } = new RoutedUICommand("Restart", "Restart", typeof(GeneralRoutedUICommands));
		static public RoutedUICommand Refresh { get; } = new RoutedUICommand("Refresh", "Refresh", typeof(GeneralRoutedUICommands));
		static public RoutedUICommand Rename { get; } = new RoutedUICommand("Rename", "Rename", typeof(GeneralRoutedUICommands));
		static public RoutedUICommand Settings { get; } = new RoutedUICommand("Settings", "Settings", typeof(GeneralRoutedUICommands));
		static public RoutedUICommand Next { get; } = new RoutedUICommand("Next", "Next", typeof(GeneralRoutedUICommands));
		static public RoutedUICommand Previous { get; } = new RoutedUICommand("Previous", "Previous", typeof(GeneralRoutedUICommands));
		static public RoutedUICommand First { get; } = new RoutedUICommand("First", "First", typeof(GeneralRoutedUICommands));
		static public RoutedUICommand Last { get; } = new RoutedUICommand("Last", "Last", typeof(GeneralRoutedUICommands));
		static public RoutedUICommand Cut { get; } = new RoutedUICommand("Cut", "Cut", typeof(GeneralRoutedUICommands));
		static public RoutedUICommand Paste { get; } = new RoutedUICommand("Paste", "Paste", typeof(GeneralRoutedUICommands));
		static public RoutedUICommand SaveAs { get; } = new RoutedUICommand("SaveAs", "SaveAs", typeof(GeneralRoutedUICommands));
		static public RoutedUICommand Ignore { get; } = new RoutedUICommand("Ignore", "Ignore", typeof(GeneralRoutedUICommands));
		static public RoutedUICommand SignIn { get; } = new RoutedUICommand("SignIn", "SignIn", typeof(GeneralRoutedUICommands));
		static public RoutedUICommand Edit { get; } = new RoutedUICommand("Edit", "Edit", typeof(GeneralRoutedUICommands));
		static public RoutedUICommand ExpandAll { get; } = new RoutedUICommand("ExpandAll", "ExpandAll", typeof(GeneralRoutedUICommands));
		static public RoutedUICommand CollapseAll { get; } = new RoutedUICommand("CollapseAll", "CollapseAll", typeof(GeneralRoutedUICommands));
	}
}
