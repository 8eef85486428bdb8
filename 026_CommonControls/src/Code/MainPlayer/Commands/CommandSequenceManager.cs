using System.Windows.Input;

namespace CommonControls.Code.MainPlayer.Commands
{
    /// <summary>
    /// Sees the player's keys during preview, before the commands' own input gestures. Every
    /// shortcut of the player is a single gesture (KeyGesture, KeysGesture or MouseGesture bound on
    /// the command itself), and no command is bound to a sequence of keys, so no key is consumed
    /// here and each goes on to the normal handlers.
    /// </summary>
    public class CommandSequenceManager
    {
        public static CommandSequenceManager Instance { get; } = new CommandSequenceManager();

        private CommandSequenceManager()
        {
        }

        /// <summary>
        /// True when the key was taken as part of a command sequence.
        /// </summary>
        public bool ProcessCmdKey(Key key)
        {
            return false;
        }
    }
}
