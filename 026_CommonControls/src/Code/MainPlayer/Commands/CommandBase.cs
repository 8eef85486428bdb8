using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using CommonControls.Controls.MainPlayer.WrapperControlForCommands;
using Xceed.Wpf.AvalonDock.Controls;

namespace CommonControls.Code.MainPlayer.Commands
{
    /// <summary>
    /// Base of every command group. A group copies its static command definitions per instance
    /// (CmdCopy), binds them as class command bindings on the player's types
    /// (RegisterCommandBinding) and names the commands whose shortcuts the user may edit.
    /// </summary>
    public abstract class CommandBase
    {
        /// <summary>
        /// The types the bindings are registered on by default: the player control and the
        /// wrappers that carry commands outside its visual tree (context menus).
        /// </summary>
        public static IEnumerable<Type> DefaultTypes
        {
            get
            {
                yield return typeof(Controls.MainPlayer.MainPlayer);
                yield return typeof(WControl);
                yield return typeof(WContextMenu);
            }
        }

        /// <summary>
        /// The default types plus the floating docking window, so shortcuts also work in a
        /// floated panel.
        /// </summary>
        public static IEnumerable<Type> DefaultTypesWithFloatingWindow
        {
            get { return DefaultTypes.Concat(new[] { typeof(LayoutAnchorableFloatingWindowControl) }); }
        }

        /// <summary>
        /// The commands whose shortcut keys the user may change.
        /// </summary>
        public abstract IEnumerable<RoutedUICommand> GetShortcutKeysEditableCommands();

        /// <summary>
        /// Registers the group's command bindings.
        /// </summary>
        public abstract void InitCommandBinding();

        /// <summary>
        /// A new command with the template's text, name, owner and a copy of its gestures, so a
        /// shortcut changed on the copy leaves the template alone.
        /// </summary>
        public static RoutedUICommand CmdCopy(RoutedUICommand targetCmd)
        {
            return new RoutedUICommand(targetCmd.Text, targetCmd.Name, targetCmd.OwnerType, new InputGestureCollection(targetCmd.InputGestures.OfType<InputGesture>().ToList()));
        }

        /// <summary>
        /// Registers every binding as a class command binding on each type (DefaultTypes when
        /// none are given).
        /// </summary>
        public void RegisterCommandBinding(List<CommandBinding> cmdBindings, IEnumerable<Type> types = null)
        {
            if (types == null)
                types = DefaultTypes;

            foreach (var type in types)
            {
                foreach (var cmdBinding in cmdBindings)
                {
                    CommandManager.RegisterClassCommandBinding(type, cmdBinding);
                }
            }
        }

        /// <summary>
        /// The executed handler for a binding made with the two-argument CommandBinding
        /// constructor: when a can-execute handler is given, the command runs only if that
        /// handler allows it for the same command and parameter.
        /// </summary>
        public static ExecutedRoutedEventHandler HandlerOf(ExecutedRoutedEventHandler executed, CanExecuteRoutedEventHandler canExecute = null)
        {
            if (canExecute == null)
                return executed;

            return (sender, e) =>
            {
                // CanExecuteRoutedEventArgs has no public constructor.
                var args = (CanExecuteRoutedEventArgs)Activator.CreateInstance(typeof(CanExecuteRoutedEventArgs), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { e.Command, e.Parameter }, null);
                args.RoutedEvent = CommandManager.CanExecuteEvent;
                canExecute(sender, args);
                if (args.CanExecute)
                    executed(sender, e);
            };
        }

        /// <summary>
        /// Names the resource that holds a command's full (descriptive) name.
        /// </summary>
        [AttributeUsage(AttributeTargets.Property)]
        public class CommandFullNameAttribute : Attribute
        {
            public string ResourceKey { get; private set; }
            public Type ResourceType { get; private set; }

            public CommandFullNameAttribute(string resourceKey, Type resourceType)
            {
                ResourceKey = resourceKey;
                ResourceType = resourceType;
            }

            /// <summary>
            /// The resource text for the current culture, or the key when the type holds no such
            /// resource.
            /// </summary>
            public string Description
            {
                get
                {
                    var prop = ResourceType?.GetProperty(ResourceKey, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                    return (prop?.GetValue(null, null) as string) ?? ResourceKey;
                }
            }
        }
    }
}
