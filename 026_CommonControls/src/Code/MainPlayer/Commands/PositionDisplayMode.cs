/*
 * Exposes the player's position display modes (TCR, FRAME, CTC, TIME and a toggle) as WPF routed
 * commands that forward to an AXPlayerController. The constructor copies each static command
 * template through CmdCopy and publishes the copies through change-notifying properties so
 * bindings can read them. InitCommandBinding must run before the commands do anything; it attaches
 * each copy to its handler through RegisterCommandBinding. Each handler passes one mode, or the
 * toggle request, to the controller and marks the event handled. Only the toggle command is
 * offered for shortcut key editing.
 */
using CommonControls.Code.MainPlayer.Data;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace CommonControls.Code.MainPlayer.Commands
{
    public class PositionDisplayMode : CommandBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Receives every mode change from the handlers below; it is set once in the constructor
        /// and never replaced.
        /// </summary>
        private readonly AXPlayerController axPlayerController;

        //----------------------------------------------------------------

        public static readonly RoutedUICommand cmd_TCR = new RoutedUICommand(resources.Strings.ShowTrackTimeCode, "TCR", typeof(PositionDisplayMode));
        public static readonly RoutedUICommand cmd_FRAME = new RoutedUICommand(resources.Strings.ShowFrameCount, "FRAME", typeof(PositionDisplayMode));
        public static readonly RoutedUICommand cmd_CTC = new RoutedUICommand(resources.Strings.ShowControlTimeCode, "CTC", typeof(PositionDisplayMode));
        public static readonly RoutedUICommand cmd_TIME = new RoutedUICommand(resources.Strings.ShowPlayTime, "TIME", typeof(PositionDisplayMode));
        /// <summary>
        /// The toggle template is the only one that carries a default key gesture (F6). Its text is
        /// a literal, while the other four use resource strings.
        /// </summary>
        public static readonly RoutedUICommand cmd_Toggle = new RoutedUICommand("Display Mode Toggle", "Toggle", typeof(PositionDisplayMode), new InputGestureCollection(new List<InputGesture>() { new KeyGesture(Key.F6) }));

        //------------------

        private RoutedUICommand tcr;
        /// <summary>
        /// Each setter returns early on an equal value, so PropertyChanged fires only when the
        /// command really changes.
        /// </summary>
        public RoutedUICommand TCR
        {
            get { return tcr; }
            set
            {
                // object.Equals accepts null on either side, so the first assignment from a null
                // field still raises the notification.
                if (object.Equals(tcr, value))
                {
                    return;
                }
                tcr = value;
                OnPropertyChanged();
            }
        }

        private RoutedUICommand frame;
        public RoutedUICommand FRAME
        {
            get { return frame; }
            set
            {
                if (object.Equals(frame, value))
                {
                    return;
                }
                frame = value;
                OnPropertyChanged();
            }
        }

        private RoutedUICommand ctc;
        public RoutedUICommand CTC
        {
            get { return ctc; }
            set
            {
                if (object.Equals(ctc, value))
                {
                    return;
                }
                ctc = value;
                OnPropertyChanged();
            }
        }

        private RoutedUICommand time;
        public RoutedUICommand TIME
        {
            get { return time; }
            set
            {
                if (object.Equals(time, value))
                {
                    return;
                }
                time = value;
                OnPropertyChanged();
            }
        }

        private RoutedUICommand toggle;
        public RoutedUICommand Toggle
        {
            get { return toggle; }
            set
            {
                if (object.Equals(toggle, value))
                {
                    return;
                }
                toggle = value;
                OnPropertyChanged();
            }
        }

        //----------------------------------------------------------------

        public PositionDisplayMode(AXPlayerController inAXPlayerController)
        {
            axPlayerController = inAXPlayerController;
            // The handlers bind to these per-instance copies, not to the static templates above.
            TCR = PositionDisplayMode.CmdCopy(cmd_TCR);
            FRAME = PositionDisplayMode.CmdCopy(cmd_FRAME);
            CTC = PositionDisplayMode.CmdCopy(cmd_CTC);
            TIME = PositionDisplayMode.CmdCopy(cmd_TIME);
            Toggle = PositionDisplayMode.CmdCopy(cmd_Toggle);
        }

        //----------------------------------------------------------------

        /// <inheritdoc />
        public override IEnumerable<RoutedUICommand> GetShortcutKeysEditableCommands()
        {
            // Only Toggle is yielded, so the four direct mode commands keep fixed shortcuts and
            // stay out of the shortcut editor.
            yield return Toggle;
        }

        //----------------------------------------------------------------

        /// <inheritdoc />
        public override void InitCommandBinding()
        {
            // These bindings hold the commands as they are when this method runs. Assigning a new
            // command to a property later does not rebind it, so the new command would have no
            // handler.
            RegisterCommandBinding(new List<CommandBinding>
            {
                new CommandBinding(TCR, TCR_Executed),
                new CommandBinding(FRAME, FRAME_Executed),
                new CommandBinding(CTC, CTC_Executed),
                new CommandBinding(TIME, TIME_Executed),
                new CommandBinding(Toggle, Toggle_Executed)
            });
        }

        //----------------------------------------------------------------

        internal void TCR_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Update the displayed timecode (TCR)
            axPlayerController.SetPositionDisplayMode(AXPlayerWrapper.PositionDisplayMode.TCR);

            // Marking the event handled stops it from routing further up the element tree once the
            // mode is set.
            e.Handled = true;
        }

        internal void FRAME_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Update the displayed timecode (FRAME)
			axPlayerController.SetPositionDisplayMode(AXPlayerWrapper.PositionDisplayMode.FRAME);

            e.Handled = true;
        }

        internal void CTC_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Update the displayed timecode (CTC)
			axPlayerController.SetPositionDisplayMode(AXPlayerWrapper.PositionDisplayMode.CTC);

            e.Handled = true;
        }

        internal void TIME_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Update the displayed timecode (TIME)
			axPlayerController.SetPositionDisplayMode(AXPlayerWrapper.PositionDisplayMode.TIME);

            e.Handled = true;
        }

        internal void Toggle_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The controller decides which mode comes next; this handler passes no mode.
            axPlayerController.TogglePositionDisplayMode();

            e.Handled = true;
        }

        //----------------------------------------------------------------

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the name of the calling property, so the TCR setter raises
        /// "TCR" without passing it explicitly.
        /// </summary>
        public virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The null-conditional makes this a no-op when nothing has subscribed.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
