/*
 * Defines the routed commands of a media player window and sends each one to a player controller:
 * the main player, the comparison source player or the comparison result player. Static cmd_
 * templates hold the display text and any default key gestures. The constructor passes each
 * template through CmdCopy and stores the result in an instance property that raises
 * PropertyChanged. InitCommandBinding then pairs every instance command with an Executed handler,
 * and usually a CanExecute handler, and GetShortcutKeysEditableCommands hands a subset to code
 * that edits key assignments. The CanExecute handlers read the controllers' state on every query,
 * so apart from the controller reference the class holds no playback state.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using AXPType = CommonControls.Code.MainPlayer.Data.AXPlayerWrapper;
using CommonControls.Code.MainPlayer.Applications;
using System.Windows;
using CommonControls.Code.MainPlayer.Data;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using CommonControls.Code.MainPlayer.Playlist;
using CommonControls.resources;
using IXVELIO.DataTypeHandle;

namespace CommonControls.Code.MainPlayer.Commands
{
    /// <summary>
    /// Holds the command set for one main player. The unsuffixed commands act on the main
    /// controller. The _Source1 commands do the same actions on the main controller but are blocked
    /// while comparison sync is on. The _CompareSource commands act on csPlayerController and the
    /// _Compar commands act on crPlayerController. INotifyPropertyChanged lets bindings see it when
    /// a command property is given a new value.
    /// </summary>
    public class VideoControls : CommandBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Main player controller, assigned once in the constructor. The unsuffixed and _Source1
        /// handlers dereference it with no null check, and both comparison controllers are reached
        /// through it, so the constructor argument must not be null.
        /// </summary>
        private AXPlayerController axPlayerController;

        /// <summary>
        /// Backing fields for the instance command properties. Each stays null until the
        /// constructor assigns it from the matching static cmd_ template.
        /// </summary>
        private RoutedUICommand pause;
        private RoutedUICommand play;
        private RoutedUICommand stop;
        private RoutedUICommand playPause;
        private RoutedUICommand rewindOrStepRewind;
        private RoutedUICommand forwardOrStepForward;
        private RoutedUICommand rewind;
        private RoutedUICommand forward;
        private RoutedUICommand stepRewind;
        private RoutedUICommand stepForward;
        /// <summary>
        /// Custom1 to Custom3 map one-to-one onto the controller's StepRewind_CustomN and
        /// StepForward_CustomN calls in the handlers below.
        /// </summary>
        private RoutedUICommand stepRewind_Custom1;
        private RoutedUICommand stepRewind_Custom2;
        private RoutedUICommand stepRewind_Custom3;
        private RoutedUICommand stepForward_Custom1;
        private RoutedUICommand stepForward_Custom2;
        private RoutedUICommand stepForward_Custom3;
        private RoutedUICommand jumpToStart;
        private RoutedUICommand jumpToEnd;
        private RoutedUICommand previous;
        private RoutedUICommand next;
        private RoutedUICommand setMarkIn;
        private RoutedUICommand setMarkOut;
        /// <summary>
        /// The _CompareSource set: its handlers act on csPlayerController, and every CanExecute in
        /// the set returns false while the result player's MediaMatch_SyncEnable is true.
        /// </summary>
        private RoutedUICommand setMarkIn_CompareSource;
        private RoutedUICommand setMarkOut_CompareSource;
        private RoutedUICommand resetMarkers_CompareSource;
        private RoutedUICommand goToMarker_OnPrevPosition_CompareSource;
        private RoutedUICommand goToMarker_OnNextPosition_CompareSource;
        private RoutedUICommand pause_CompareSource;
        private RoutedUICommand play_CompareSource;
        private RoutedUICommand stop_CompareSource;
        private RoutedUICommand playPause_CompareSource;
        private RoutedUICommand rewindOrStepRewind_CompareSource;
        private RoutedUICommand forwardOrStepForward_CompareSource;
        private RoutedUICommand stepRewind_CompareSource;
        private RoutedUICommand stepForward_CompareSource;
        private RoutedUICommand stepRewind_Custom1_CompareSource;
        private RoutedUICommand stepRewind_Custom2_CompareSource;
        private RoutedUICommand stepRewind_Custom3_CompareSource;
        private RoutedUICommand stepForward_Custom1_CompareSource;
        private RoutedUICommand stepForward_Custom2_CompareSource;
        private RoutedUICommand stepForward_Custom3_CompareSource;
        private RoutedUICommand jumpToStart_CompareSource;
        private RoutedUICommand jumpToEnd_CompareSource;
        private RoutedUICommand seekToTimecode_CompareSource;
        /// <summary>
        /// The _Compar set is a smaller group aimed at crPlayerController. Only its mark-in and
        /// mark-out gates read the sync flag, and they require the flag to be on.
        /// </summary>
        private RoutedUICommand setMarkIn_Compar;
        private RoutedUICommand setMarkOut_Compar;
        private RoutedUICommand playPause_Compar;
        private RoutedUICommand stop_Compar;
        private RoutedUICommand rewindOrStepRewind_Compar;
        private RoutedUICommand forwardOrStepForward_Compar;
        private RoutedUICommand seekToTimecode_Compar;
        /// <summary>
        /// The _Source1 set: the same main-controller actions as the unsuffixed commands, with each
        /// CanExecute refusing while comparison sync is on.
        /// </summary>
        private RoutedUICommand pause_Source1;
        private RoutedUICommand play_Source1;
        private RoutedUICommand stop_Source1;
        private RoutedUICommand playPause_Source1;
        private RoutedUICommand rewindOrStepRewind_Source1;
        private RoutedUICommand forwardOrStepForward_Source1;
        private RoutedUICommand stepRewind_Source1;
        private RoutedUICommand stepForward_Source1;
        /// <summary>
        /// Declared in the order Custom1, Custom3, Custom2. This has no effect, because each field
        /// is assigned and bound by name.
        /// </summary>
        private RoutedUICommand stepRewind_Custom1_Source1;
        private RoutedUICommand stepRewind_Custom3_Source1;
        private RoutedUICommand stepRewind_Custom2_Source1;
        private RoutedUICommand stepForward_Custom1_Source1;
        private RoutedUICommand stepForward_Custom2_Source1;
        private RoutedUICommand stepForward_Custom3_Source1;
        private RoutedUICommand jumpToStart_Source1;
        private RoutedUICommand jumpToEnd_Source1;
        private RoutedUICommand togglePlaylistMode;
        private RoutedUICommand setPlaylistMode;
        private RoutedUICommand resetMarkers;
        private RoutedUICommand seekToTimecode;
        private RoutedUICommand enableRemoteControl;
        private RoutedUICommand toggleSlowMode;
        private RoutedUICommand setTimecodeTrackNo;
        private RoutedUICommand videoScaling;
        private RoutedUICommand toggleInterlaceJogMode;
        private RoutedUICommand goToMarker_OnPrevPosition;
        private RoutedUICommand goToMarker_OnNextPosition;
        private RoutedUICommand screenGrabExactSize;
        private RoutedUICommand screenGrabFullSize;
        private RoutedUICommand copyCurrentPositionDisplayToClipboard;
        private RoutedUICommand setVideoActiveLineStart;
        private RoutedUICommand setVideoActiveLineEnd;
        private RoutedUICommand clearVideoActiveLineStart;
        private RoutedUICommand clearVideoActiveLineEnd;
        private RoutedUICommand exportTranscodeVideo;

        /// <summary>
        /// Comparison source player, or null when the main controller's
        /// Comparison_CompareSource_OCX is null. Every use must tolerate null, and the handlers do
        /// so through ?. calls and '== true' comparisons.
        /// </summary>
        private AXPlayerController csPlayerController
        {
            // A getter, so it is evaluated on every access. A comparison player that appears or
            // goes away after construction is seen on the next CanExecute query without any
            // rebinding.
            get => axPlayerController.Comparison_CompareSource_OCX?.Value;
        }

        /// <summary>
        /// Comparison result player, or null when Comparison_CompareResult_OCX is null. It drives
        /// the _Compar commands, and its MediaMatch_SyncEnable flag also gates the _Source1 and
        /// _CompareSource commands.
        /// </summary>
        private AXPlayerController crPlayerController
        {
            get => axPlayerController.Comparison_CompareResult_OCX?.Value;
        }

        /// <summary>
        /// Ctrl+Space pauses, while plain Space (cmd_PlayPause) toggles. The modifier is the only
        /// thing that tells the two gestures apart.
        /// </summary>
        public static readonly RoutedUICommand cmd_Pause = new RoutedUICommand("Pause", "Pause", typeof(VideoControls), new InputGestureCollection(new List<InputGesture> { new KeyGesture(System.Windows.Input.Key.Space, ModifierKeys.Control) }));
        public static readonly RoutedUICommand cmd_Play = new RoutedUICommand("Play", "Play", typeof(VideoControls), new InputGestureCollection(new List<InputGesture> { new KeyGesture(System.Windows.Input.Key.P, ModifierKeys.Control) }));
        public static readonly RoutedUICommand cmd_Stop = new RoutedUICommand("Stop", "Stop", typeof(VideoControls), new InputGestureCollection(new List<InputGesture> { new KeyGesture(System.Windows.Input.Key.S, ModifierKeys.Control) }));
        /// <summary>
        /// The second constructor argument is the command name. The first is the text a menu or
        /// tooltip shows.
        /// </summary>
        public static readonly RoutedUICommand cmd_PlayPause = new RoutedUICommand("Play / Pause", "PlayPause", typeof(VideoControls), new InputGestureCollection(new List<InputGesture> { new KeyGesture(System.Windows.Input.Key.Space) }));
        /// <summary>
        /// Created without an InputGestureCollection, so no key triggers this combined command by
        /// default. The same holds for cmd_ForwardOrStepForward on the next line.
        /// </summary>
        public static readonly RoutedUICommand cmd_RewindOrStepRewind = new RoutedUICommand("Rewind / Step Backward", "RewindOrStepRewind", typeof(VideoControls));
        public static readonly RoutedUICommand cmd_ForwardOrStepForward = new RoutedUICommand("Forward / Step Forward", "cmd_ForwardOrStepForward", typeof(VideoControls));
        /// <summary>
        /// Left and Right arrows are layered. Plain arrow steps (cmd_StepRewind/StepForward),
        /// Ctrl+arrow rewinds or forwards, Ctrl+Shift+arrow moves through the playlist and
        /// Ctrl+Alt+arrow jumps between markers. A new default gesture on one of these combinations
        /// would clash with an existing command.
        /// </summary>
        public static readonly RoutedUICommand cmd_Rewind = new RoutedUICommand("Rewind", "Rewind", typeof(VideoControls), new InputGestureCollection(new List<InputGesture> { new KeyGesture(System.Windows.Input.Key.Left, ModifierKeys.Control) }));
        public static readonly RoutedUICommand cmd_Forward = new RoutedUICommand("Forward", "Forward", typeof(VideoControls), new InputGestureCollection(new List<InputGesture> { new KeyGesture(System.Windows.Input.Key.Right, ModifierKeys.Control) }));
        public static readonly RoutedUICommand cmd_StepRewind = new RoutedUICommand("Step Backward", "StepRewind", typeof(VideoControls), new InputGestureCollection(new List<InputGesture> { new KeyGesture(System.Windows.Input.Key.Left) }));
        public static readonly RoutedUICommand cmd_StepForward = new RoutedUICommand("Step Forward", "StepForward", typeof(VideoControls), new InputGestureCollection(new List<InputGesture> { new KeyGesture(System.Windows.Input.Key.Right) }));
        /// <summary>
        /// The custom step templates get no default gesture. The main-player ones are listed in
        /// GetShortcutKeysEditableCommands, so keys can be assigned to them there.
        /// </summary>
        public static readonly RoutedUICommand cmd_StepRewind_Custom1 = new RoutedUICommand("Step Backward - Custom Step 1", "StepRewind_Custom1", typeof(VideoControls));
        public static readonly RoutedUICommand cmd_StepRewind_Custom3 = new RoutedUICommand("Step Backward - Custom Step 3", "StepRewind_Custom3", typeof(VideoControls));
        public static readonly RoutedUICommand cmd_StepRewind_Custom2 = new RoutedUICommand("Step Backward - Custom Step 2", "StepRewind_Custom2", typeof(VideoControls));
        public static readonly RoutedUICommand cmd_StepForward_Custom1 = new RoutedUICommand("Step Forward - Custom Step 1", "StepForward_Custom1", typeof(VideoControls));
        public static readonly RoutedUICommand cmd_StepForward_Custom2 = new RoutedUICommand("Step Forward - Custom Step 2", "StepForward_Custom2", typeof(VideoControls));
        public static readonly RoutedUICommand cmd_StepForward_Custom3 = new RoutedUICommand("Step Forward - Custom Step 3", "StepForward_Custom3", typeof(VideoControls));
        /// <summary>
        /// Home and End jump to the start and end. Their CanExecute needs loaded media that is not
        /// stopped.
        /// </summary>
        public static readonly RoutedUICommand cmd_JumpToStart = new RoutedUICommand("Jump To Start", "JumpToStart", typeof(VideoControls), new InputGestureCollection(new List<InputGesture> { new KeyGesture(System.Windows.Input.Key.Home) }));
        public static readonly RoutedUICommand cmd_JumpToEnd = new RoutedUICommand("Jump To End", "JumpToEnd", typeof(VideoControls), new InputGestureCollection(new List<InputGesture> { new KeyGesture(System.Windows.Input.Key.End) }));
        /// <summary>
        /// Ctrl+Shift+Left and Ctrl+Shift+Right go to PlaylistManager rather than the player
        /// controller. See Previous_Executed and Next_Executed.
        /// </summary>
        public static readonly RoutedUICommand cmd_Previous = new RoutedUICommand("Previous", "Previous", typeof(VideoControls), new InputGestureCollection(new List<InputGesture> { new KeyGesture(System.Windows.Input.Key.Left, ModifierKeys.Control | ModifierKeys.Shift) }));
        public static readonly RoutedUICommand cmd_Next = new RoutedUICommand("Next", "Next", typeof(VideoControls), new InputGestureCollection(new List<InputGesture> { new KeyGesture(System.Windows.Input.Key.Right, ModifierKeys.Control | ModifierKeys.Shift) }));
        public static readonly RoutedUICommand cmd_SetMarkIn = new RoutedUICommand("Set Mark-In", "SetMarkIn", typeof(VideoControls), new InputGestureCollection(new List<InputGesture> { new KeyGesture(System.Windows.Input.Key.I, ModifierKeys.Control) }));
        public static readonly RoutedUICommand cmd_SetMarkOut = new RoutedUICommand("Set Mark-Out", "SetMarkOut", typeof(VideoControls), new InputGestureCollection(new List<InputGesture> { new KeyGesture(System.Windows.Input.Key.U, ModifierKeys.Control) }));
        /// <summary>
        /// Ctrl+L toggles the playlist mode.
        /// </summary>
        public static readonly RoutedUICommand cmd_TogglePlaylistMode = new RoutedUICommand("Playlist Mode", "TogglePlaylistMode", typeof(VideoControls), new InputGestureCollection(new List<InputGesture> { new KeyGesture(System.Windows.Input.Key.L, ModifierKeys.Control) }));
        /// <summary>
        /// Same display text as the toggle, but no gesture. The mode to set arrives as the command
        /// parameter; see SetPlaylistMode_Executed.
        /// </summary>
        public static readonly RoutedUICommand cmd_SetPlaylistMode = new RoutedUICommand("Playlist Mode", "SetPlaylistMode", typeof(VideoControls));

        /// <summary>
        /// The _Source1 templates reuse the main display texts with no gestures, so a menu shows
        /// the same label while the command identity, and therefore the CanExecute rule, differs.
        /// </summary>
        public static readonly RoutedUICommand cmd_Pause_Source1 = new RoutedUICommand("Pause", "Pause_Source1", typeof(VideoControls));
        public static readonly RoutedUICommand cmd_Play_Source1 = new RoutedUICommand("Play", "Play_Source1", typeof(VideoControls));
        public static readonly RoutedUICommand cmd_Stop_Source1 = new RoutedUICommand("Stop", "Stop_Source1", typeof(VideoControls));
        public static readonly RoutedUICommand cmd_PlayPause_Source1 = new RoutedUICommand("Play / Pause", "PlayPause1", typeof(VideoControls));
        public static readonly RoutedUICommand cmd_RewindOrStepRewind_Source1 = new RoutedUICommand("Rewind / Step Backward", "RewindOrStepRewind_Source1", typeof(VideoControls));
        public static readonly RoutedUICommand cmd_ForwardOrStepForward_Source1 = new RoutedUICommand("Forward / Step Forward", "cmd_ForwardOrStepForward_Source1", typeof(VideoControls));
        public static readonly RoutedUICommand cmd_StepRewind_Source1 = new RoutedUICommand("Step Backward", "StepRewind_Source1", typeof(VideoControls));
        public static readonly RoutedUICommand cmd_StepForward_Source1 = new RoutedUICommand("Step Forward", "StepForward_Source1", typeof(VideoControls));
        public static readonly RoutedUICommand cmd_StepRewind_Custom1_Source1 = new RoutedUICommand("Step Backward - Custom Step 1", "StepRewind_Custom1_Source1", typeof(VideoControls));
        public static readonly RoutedUICommand cmd_StepRewind_Custom3_Source1 = new RoutedUICommand("Step Backward - Custom Step 3", "StepRewind_Custom3_Source1", typeof(VideoControls));
        public static readonly RoutedUICommand cmd_StepRewind_Custom2_Source1 = new RoutedUICommand("Step Backward - Custom Step 2", "StepRewind_Custom2_Source1", typeof(VideoControls));
        public static readonly RoutedUICommand cmd_StepForward_Custom1_Source1 = new RoutedUICommand("Step Forward - Custom Step 1", "StepForward_Custom1_Source1", typeof(VideoControls));
        public static readonly RoutedUICommand cmd_StepForward_Custom2_Source1 = new RoutedUICommand("Step Forward - Custom Step 2", "StepForward_Custom2_Source1", typeof(VideoControls));
        public static readonly RoutedUICommand cmd_StepForward_Custom3_Source1 = new RoutedUICommand("Step Forward - Custom Step 3", "StepForward_Custom3_Source1", typeof(VideoControls));
        public static readonly RoutedUICommand cmd_JumpToStart_Source1 = new RoutedUICommand("Jump To Start", "JumpToStart_Source1", typeof(VideoControls));
        public static readonly RoutedUICommand cmd_JumpToEnd_Source1 = new RoutedUICommand("Jump To End", "JumpToEnd_Source1", typeof(VideoControls));

        /// <summary>
        /// The comparison source templates carry no gestures. A control in the comparison view has
        /// to name these commands explicitly for them to fire.
        /// </summary>
        public static readonly RoutedUICommand cmd_Pause_CompareSource = new RoutedUICommand("Pause", "Pause_CompareSource", typeof(VideoControls));
        public static readonly RoutedUICommand cmd_Play_CompareSource = new RoutedUICommand("Play", "Play_CompareSource", typeof(VideoControls));
        public static readonly RoutedUICommand cmd_Stop_CompareSource = new RoutedUICommand("Stop", "Stop_CompareSource", typeof(VideoControls));
        public static readonly RoutedUICommand cmd_PlayPause_CompareSource = new RoutedUICommand("Play / Pause", "PlayPause_CompareSource", typeof(VideoControls));
        public static readonly RoutedUICommand cmd_RewindOrStepRewind_CompareSource = new RoutedUICommand("Rewind / Step Backward", "RewindOrStepRewind_CompareSource", typeof(VideoControls));
        public static readonly RoutedUICommand cmd_ForwardOrStepForward_CompareSource = new RoutedUICommand("Forward / Step Forward", "ForwardOrStepForward_CompareSource", typeof(VideoControls));
        public static readonly RoutedUICommand cmd_StepRewind_CompareSource = new RoutedUICommand("Step Backward", "StepRewind_CompareSource", typeof(VideoControls));
        public static readonly RoutedUICommand cmd_StepForward_CompareSource = new RoutedUICommand("Step Forward", "StepForward_CompareSource", typeof(VideoControls));
        public static readonly RoutedUICommand cmd_StepRewind_Custom1_CompareSource = new RoutedUICommand("Step Backward - Custom Step 1", "StepRewind_Custom1_CompareSource", typeof(VideoControls));
        public static readonly RoutedUICommand cmd_StepRewind_Custom2_CompareSource = new RoutedUICommand("Step Backward - Custom Step 2", "StepRewind_Custom2_CompareSource", typeof(VideoControls));
        public static readonly RoutedUICommand cmd_StepRewind_Custom3_CompareSource = new RoutedUICommand("Step Backward - Custom Step 3", "StepRewind_Custom3_CompareSource", typeof(VideoControls));
        public static readonly RoutedUICommand cmd_StepForward_Custom1_CompareSource = new RoutedUICommand("Step Forward - Custom Step 1", "StepForward_Custom1_CompareSource", typeof(VideoControls));
        public static readonly RoutedUICommand cmd_StepForward_Custom2_CompareSource = new RoutedUICommand("Step Forward - Custom Step 2", "StepForward_Custom2_CompareSource", typeof(VideoControls));
        public static readonly RoutedUICommand cmd_StepForward_Custom3_CompareSource = new RoutedUICommand("Step Forward - Custom Step 3", "StepForward_Custom3_CompareSource", typeof(VideoControls));
        public static readonly RoutedUICommand cmd_JumpToStart_CompareSource = new RoutedUICommand("Jump To Start", "JumpToStart_CompareSource", typeof(VideoControls));
        public static readonly RoutedUICommand cmd_JumpToEnd_CompareSource = new RoutedUICommand("Jump To End", "JumpToEnd_CompareSource", typeof(VideoControls));
        public static readonly RoutedUICommand cmd_SetMarkIn_CompareSource = new RoutedUICommand("Set Mark-In", "SetMarkIn_CompareSource", typeof(VideoControls));
        public static readonly RoutedUICommand cmd_SetMarkOut_CompareSource = new RoutedUICommand("Set Mark-Out", "SetMarkOut_CompareSource", typeof(VideoControls));
        public static readonly RoutedUICommand cmd_ResetMarkers_CompareSource = new RoutedUICommand("Reset Mark-In/Out", "ResetMarkers_CompareSource", typeof(VideoControls));
        /// <summary>
        /// Text from the Strings resources is read when the static fields are initialized, which
        /// happens once. The template text therefore reflects the culture current at that moment.
        /// </summary>
        public static readonly RoutedUICommand cmd_GoToMarker_OnPrevPosition_CompareSource = new RoutedUICommand(Strings.CommandFullName_VideoControls_GoToMarker_OnPrevPosition, "GoToMarker_OnPrevPosition_CompareSource", typeof(VideoControls));
        public static readonly RoutedUICommand cmd_GoToMarker_OnNextPosition_CompareSource = new RoutedUICommand(Strings.CommandFullName_VideoControls_GoToMarker_OnNextPosition, "GoToMarker_OnNextPosition_CompareSource", typeof(VideoControls));
        public static readonly RoutedUICommand cmd_SeekToTimecode_CompareSource = new RoutedUICommand("Seek to Timecode", "SeekToTimecode_CompareSource", typeof(VideoControls));

        /// <summary>
        /// The _Compar templates cover seven actions. This class defines no Pause, Play, step or
        /// jump command for the comparison result player.
        /// </summary>
        public static readonly RoutedUICommand cmd_PlayPause_Compar = new RoutedUICommand("Play / Pause", "PlayPause_Compar", typeof(VideoControls));
        public static readonly RoutedUICommand cmd_Stop_Compar = new RoutedUICommand("Stop", "Stop_Compar", typeof(VideoControls));
        public static readonly RoutedUICommand cmd_SetMarkIn_Compar = new RoutedUICommand("Set Mark-In", "SetMarkIn_Compar", typeof(VideoControls));
        public static readonly RoutedUICommand cmd_SetMarkOut_Compar = new RoutedUICommand("Set Mark-Out", "SetMarkOut_Compar", typeof(VideoControls));
        public static readonly RoutedUICommand cmd_RewindOrStepRewind_Compar = new RoutedUICommand("Rewind / Step Backward", "RewindOrStepRewind_Compar", typeof(VideoControls));
        public static readonly RoutedUICommand cmd_ForwardOrStepForward_Compar = new RoutedUICommand("Forward / Step Forward", "ForwardOrStepForward_Compar", typeof(VideoControls));
        public static readonly RoutedUICommand cmd_SeekToTimecode_Compar = new RoutedUICommand("Seek to Timecode", "SeekToTimecode_Compar", typeof(VideoControls));

        /// <summary>
        /// Ctrl+R. Its CanExecute only needs loaded media, so markers can be cleared while stopped.
        /// </summary>
        public static readonly RoutedUICommand cmd_ResetMarkers = new RoutedUICommand("Reset Mark-In/Out", "ResetMarkers", typeof(VideoControls), new InputGestureCollection(new List<InputGesture> { new KeyGesture(System.Windows.Input.Key.R, ModifierKeys.Control) }));

        /// <summary>
        /// F10 opens the position search dialog (see SeekToTimecode_Executed). F4 on the next line
        /// is given to cmd_EnableRemoteControl.
        /// </summary>
        public static readonly RoutedUICommand cmd_SeekToTimecode = new RoutedUICommand("Seek to Timecode", "SeekToTimecode", typeof(VideoControls), new InputGestureCollection(new List<InputGesture> { new KeyGesture(System.Windows.Input.Key.F10) }));
        public static readonly RoutedUICommand cmd_EnableRemoteControl = new RoutedUICommand("Enable Remote Control", "EnableRemoteControl", typeof(VideoControls), new InputGestureCollection(new List<InputGesture> { new KeyGesture(System.Windows.Input.Key.F4) }));

        /// <summary>
        /// No default gesture, but the main-player instance is listed as shortcut-editable.
        /// </summary>
        public static readonly RoutedUICommand cmd_ToggleSlowMode = new RoutedUICommand("Slow Mode", "ToggleSlowMode", typeof(VideoControls));

        /// <summary>
        /// Expects a boxed int track number as the command parameter; see
        /// SetTimecodeTrackNo_Executed.
        /// </summary>
        public static readonly RoutedUICommand cmd_SetTimecodeTrackNo = new RoutedUICommand("Set Timecode Track No", "SetTimecodeTrackNo", typeof(VideoControls));

        /// <summary>
        /// Expects an AXPlayerController.Scaling.ScalingOption as the command parameter; see
        /// VideoScaling_Executed.
        /// </summary>
        public static readonly RoutedUICommand cmd_VideoScaling = new RoutedUICommand("Video scaling", "VideoScaling", typeof(VideoControls));

        public static readonly RoutedUICommand cmd_ToggleInterlaceJogMode = new RoutedUICommand("Toggle Interlace Jog Mode", "ToggleInterlaceJogMode", typeof(VideoControls));



        /// <summary>
        /// Ctrl+Alt+Left and Ctrl+Alt+Right move between markers. The resource text is shared with
        /// the _CompareSource marker templates above.
        /// </summary>
        public static readonly RoutedUICommand cmd_GoToMarker_OnPrevPosition = new RoutedUICommand(Strings.CommandFullName_VideoControls_GoToMarker_OnPrevPosition, "GoToMarker_OnPrevPosition", typeof(VideoControls), new InputGestureCollection(new List<InputGesture> { new KeyGesture(System.Windows.Input.Key.Left, ModifierKeys.Alt | ModifierKeys.Control) }));

        public static readonly RoutedUICommand cmd_GoToMarker_OnNextPosition = new RoutedUICommand(Strings.CommandFullName_VideoControls_GoToMarker_OnNextPosition, "GoToMarker_OnNextPosition", typeof(VideoControls), new InputGestureCollection(new List<InputGesture> { new KeyGesture(System.Windows.Input.Key.Right, ModifierKeys.Alt | ModifierKeys.Control) }));

        /// <summary>
        /// The two screen-grab templates differ only in the eScreenGrabMode their handlers pass:
        /// DISPLAY_SIZE for exact size and ACTUAL_SIZE for full size.
        /// </summary>
        public static readonly RoutedUICommand cmd_ScreenGrabExactSize = new RoutedUICommand(Strings.CommandFullName_VideoControls_ScreenGrabExactSize, "ScreenGrabExactSize", typeof(VideoControls));

        public static readonly RoutedUICommand cmd_ScreenGrabFullSize = new RoutedUICommand(Strings.CommandFullName_VideoControls_ScreenGrabFullSize, "ScreenGrabFullSize", typeof(VideoControls));

        /// <summary>
        /// Copies the highlighted position display text; see
        /// CopyCurrentPositionDisplayToClipboard_Executed for how failures are handled.
        /// </summary>
        public static readonly RoutedUICommand cmd_CopyCurrentPositionDisplayToClipboard = new RoutedUICommand(Strings.CommandFullName_CopyCurrentPositionDisplayToClipboard, "CopyCurrentPositionDisplayToClipboard", typeof(VideoControls));

        /// <summary>
        /// The active-line set commands take their line numbers from application settings. The
        /// clear commands pass null to the same controller methods.
        /// </summary>
        public static readonly RoutedUICommand cmd_SetVideoActiveLineStart = new RoutedUICommand(Strings.CommandFullName_SetVideoActiveLineStart, "SetVideoActiveLineStart", typeof(VideoControls));

        public static readonly RoutedUICommand cmd_SetVideoActiveLineEnd = new RoutedUICommand(Strings.CommandFullName_SetVideoActiveLineEnd, "SetVideoActiveLineEnd", typeof(VideoControls));

        public static readonly RoutedUICommand cmd_ClearVideoActiveLineStart = new RoutedUICommand(Strings.CommandFullName_ClearVideoActiveLineStart, "ClearVideoActiveLineStart", typeof(VideoControls));

        public static readonly RoutedUICommand cmd_ClearVideoActiveLineEnd = new RoutedUICommand(Strings.CommandFullName_ClearVideoActiveLineEnd, "ClearVideoActiveLineEnd", typeof(VideoControls));


        /// <summary>
        /// Its handler is named ExportTranscodeVideo_Exeucted, and its CanExecute reads the export
        /// manager rather than isLoaded.
        /// </summary>
        public static readonly RoutedUICommand cmd_ExportTranscodeVideo = new RoutedUICommand(Strings.CommandFullName_ExportTranscodeVideo, "ExportTranscodeVideo", typeof(VideoControls));

        /// <summary>
        /// Every command property has this shape. If the new value is Equals-equal to the current
        /// one, the setter returns without an event. Otherwise it stores the value and raises
        /// PropertyChanged with the name supplied by CallerMemberName. Assigning null is allowed
        /// and notifies like any other change.
        /// </summary>
        public RoutedUICommand Pause { get => pause; set { if (Equals(pause, value)) { return; } pause = value; OnPropertyChanged(); } }

        public RoutedUICommand Play { get => play; set { if (Equals(play, value)) { return; } play = value; OnPropertyChanged(); } }

        public RoutedUICommand Stop { get => stop; set { if (Equals(stop, value)) { return; } stop = value; OnPropertyChanged(); } }

        public RoutedUICommand PlayPause { get => playPause; set { if (Equals(playPause, value)) { return; } playPause = value; OnPropertyChanged(); } }

        public RoutedUICommand RewindOrStepRewind { get => rewindOrStepRewind; set { if (Equals(rewindOrStepRewind, value)) { return; } rewindOrStepRewind = value; OnPropertyChanged(); } }

        public RoutedUICommand ForwardOrStepForward { get => forwardOrStepForward; set { if (Equals(forwardOrStepForward, value)) { return; } forwardOrStepForward = value; OnPropertyChanged(); } }

        public RoutedUICommand Rewind { get => rewind; set { if (Equals(rewind, value)) { return; } rewind = value; OnPropertyChanged(); } }

        public RoutedUICommand Forward { get => forward; set { if (Equals(forward, value)) { return; } forward = value; OnPropertyChanged(); } }

        public RoutedUICommand StepRewind { get => stepRewind; set { if (Equals(stepRewind, value)) { return; } stepRewind = value; OnPropertyChanged(); } }

        public RoutedUICommand StepForward { get => stepForward; set { if (Equals(stepForward, value)) { return; } stepForward = value; OnPropertyChanged(); } }

        public RoutedUICommand StepRewind_Custom1 { get => stepRewind_Custom1; set { if (Equals(stepRewind_Custom1, value)) { return; } stepRewind_Custom1 = value; OnPropertyChanged(); } }

        public RoutedUICommand StepRewind_Custom2 { get => stepRewind_Custom2; set { if (Equals(stepRewind_Custom2, value)) { return; } stepRewind_Custom2 = value; OnPropertyChanged(); } }

        public RoutedUICommand StepRewind_Custom3 { get => stepRewind_Custom3; set { if (Equals(stepRewind_Custom3, value)) { return; } stepRewind_Custom3 = value; OnPropertyChanged(); } }

        public RoutedUICommand StepForward_Custom1 { get => stepForward_Custom1; set { if (Equals(stepForward_Custom1, value)) { return; } stepForward_Custom1 = value; OnPropertyChanged(); } }

        public RoutedUICommand StepForward_Custom2 { get => stepForward_Custom2; set { if (Equals(stepForward_Custom2, value)) { return; } stepForward_Custom2 = value; OnPropertyChanged(); } }

        public RoutedUICommand StepForward_Custom3 { get => stepForward_Custom3; set { if (Equals(stepForward_Custom3, value)) { return; } stepForward_Custom3 = value; OnPropertyChanged(); } }

        public RoutedUICommand JumpToStart { get => jumpToStart; set { if (Equals(jumpToStart, value)) { return; } jumpToStart = value; OnPropertyChanged(); } }

        public RoutedUICommand JumpToEnd { get => jumpToEnd; set { if (Equals(jumpToEnd, value)) { return; } jumpToEnd = value; OnPropertyChanged(); } }

        /// <summary>
        /// Previous and Next are the only main commands whose handlers call
        /// PlaylistManager.Instance instead of the controller.
        /// </summary>
        public RoutedUICommand Previous { get => previous; set { if (Equals(previous, value)) { return; } previous = value; OnPropertyChanged(); } }

        public RoutedUICommand Next { get => next; set { if (Equals(next, value)) { return; } next = value; OnPropertyChanged(); } }

        public RoutedUICommand SetMarkIn { get => setMarkIn; set { if (Equals(setMarkIn, value)) { return; } setMarkIn = value; OnPropertyChanged(); } }

        public RoutedUICommand SetMarkOut { get => setMarkOut; set { if (Equals(setMarkOut, value)) { return; } setMarkOut = value; OnPropertyChanged(); } }


        /// <summary>
        /// The _CompareSource properties follow the same notify-on-change pattern. Their handlers
        /// look up csPlayerController afresh on every call.
        /// </summary>
        public RoutedUICommand SetMarkIn_CompareSource { get => setMarkIn_CompareSource; set { if (Equals(setMarkIn_CompareSource, value)) { return; } setMarkIn_CompareSource = value; OnPropertyChanged(); } }

        public RoutedUICommand SetMarkOut_CompareSource { get => setMarkOut_CompareSource; set { if (Equals(setMarkOut_CompareSource, value)) { return; } setMarkOut_CompareSource = value; OnPropertyChanged(); } }

        public RoutedUICommand ResetMarkers_CompareSource { get => resetMarkers_CompareSource; set { if (Equals(resetMarkers_CompareSource, value)) { return; } resetMarkers_CompareSource = value; OnPropertyChanged(); } }

        public RoutedUICommand GoToMarker_OnPrevPosition_CompareSource { get => goToMarker_OnPrevPosition_CompareSource; set { if (Equals(goToMarker_OnPrevPosition_CompareSource, value)) { return; } goToMarker_OnPrevPosition_CompareSource = value; OnPropertyChanged(); } }

        public RoutedUICommand GoToMarker_OnNextPosition_CompareSource { get => goToMarker_OnNextPosition_CompareSource; set { if (Equals(goToMarker_OnNextPosition_CompareSource, value)) { return; } goToMarker_OnNextPosition_CompareSource = value; OnPropertyChanged(); } }

        public RoutedUICommand Pause_CompareSource { get => pause_CompareSource; set { if (Equals(pause_CompareSource, value)) { return; } pause_CompareSource = value; OnPropertyChanged(); } }

        public RoutedUICommand Play_CompareSource { get => play_CompareSource; set { if (Equals(play_CompareSource, value)) { return; } play_CompareSource = value; OnPropertyChanged(); } }

        public RoutedUICommand Stop_CompareSource { get => stop_CompareSource; set { if (Equals(stop_CompareSource, value)) { return; } stop_CompareSource = value; OnPropertyChanged(); } }

        public RoutedUICommand PlayPause_CompareSource { get => playPause_CompareSource; set { if (Equals(playPause_CompareSource, value)) { return; } playPause_CompareSource = value; OnPropertyChanged(); } }

        public RoutedUICommand RewindOrStepRewind_CompareSource { get => rewindOrStepRewind_CompareSource; set { if (Equals(rewindOrStepRewind_CompareSource, value)) { return; } rewindOrStepRewind_CompareSource = value; OnPropertyChanged(); } }

        public RoutedUICommand ForwardOrStepForward_CompareSource { get => forwardOrStepForward_CompareSource; set { if (Equals(forwardOrStepForward_CompareSource, value)) { return; } forwardOrStepForward_CompareSource = value; OnPropertyChanged(); } }

        public RoutedUICommand StepRewind_CompareSource { get => stepRewind_CompareSource; set { if (Equals(stepRewind_CompareSource, value)) { return; } stepRewind_CompareSource = value; OnPropertyChanged(); } }

        public RoutedUICommand StepForward_CompareSource { get => stepForward_CompareSource; set { if (Equals(stepForward_CompareSource, value)) { return; } stepForward_CompareSource = value; OnPropertyChanged(); } }

        public RoutedUICommand StepRewind_Custom1_CompareSource { get => stepRewind_Custom1_CompareSource; set { if (Equals(stepRewind_Custom1_CompareSource, value)) { return; } stepRewind_Custom1_CompareSource = value; OnPropertyChanged(); } }

        public RoutedUICommand StepRewind_Custom2_CompareSource { get => stepRewind_Custom2_CompareSource; set { if (Equals(stepRewind_Custom2_CompareSource, value)) { return; } stepRewind_Custom2_CompareSource = value; OnPropertyChanged(); } }

        public RoutedUICommand StepRewind_Custom3_CompareSource { get => stepRewind_Custom3_CompareSource; set { if (Equals(stepRewind_Custom3_CompareSource, value)) { return; } stepRewind_Custom3_CompareSource = value; OnPropertyChanged(); } }

        public RoutedUICommand StepForward_Custom1_CompareSource { get => stepForward_Custom1_CompareSource; set { if (Equals(stepForward_Custom1_CompareSource, value)) { return; } stepForward_Custom1_CompareSource = value; OnPropertyChanged(); } }

        public RoutedUICommand StepForward_Custom2_CompareSource { get => stepForward_Custom2_CompareSource; set { if (Equals(stepForward_Custom2_CompareSource, value)) { return; } stepForward_Custom2_CompareSource = value; OnPropertyChanged(); } }

        public RoutedUICommand StepForward_Custom3_CompareSource { get => stepForward_Custom3_CompareSource; set { if (Equals(stepForward_Custom3_CompareSource, value)) { return; } stepForward_Custom3_CompareSource = value; OnPropertyChanged(); } }

        public RoutedUICommand JumpToStart_CompareSource { get => jumpToStart_CompareSource; set { if (Equals(jumpToStart_CompareSource, value)) { return; } jumpToStart_CompareSource = value; OnPropertyChanged(); } }

        public RoutedUICommand JumpToEnd_CompareSource { get => jumpToEnd_CompareSource; set { if (Equals(jumpToEnd_CompareSource, value)) { return; } jumpToEnd_CompareSource = value; OnPropertyChanged(); } }

        public RoutedUICommand SeekToTimecode_CompareSource { get => seekToTimecode_CompareSource; set { if (Equals(seekToTimecode_CompareSource, value)) { return; } seekToTimecode_CompareSource = value; OnPropertyChanged(); } }



        /// <summary>
        /// The _Compar properties. Their handlers tolerate a missing result player through ?.
        /// calls.
        /// </summary>
        public RoutedUICommand SetMarkIn_Compar { get => setMarkIn_Compar; set { if (Equals(setMarkIn_Compar, value)) { return; } setMarkIn_Compar = value; OnPropertyChanged(); } }

        public RoutedUICommand SetMarkOut_Compar { get => setMarkOut_Compar; set { if (Equals(setMarkOut_Compar, value)) { return; } setMarkOut_Compar = value; OnPropertyChanged(); } }

        public RoutedUICommand PlayPause_Compar { get => playPause_Compar; set { if (Equals(playPause_Compar, value)) { return; } playPause_Compar = value; OnPropertyChanged(); } }

        public RoutedUICommand Stop_Compar { get => stop_Compar; set { if (Equals(stop_Compar, value)) { return; } stop_Compar = value; OnPropertyChanged(); } }

        public RoutedUICommand RewindOrStepRewind_Compar { get => rewindOrStepRewind_Compar; set { if (Equals(rewindOrStepRewind_Compar, value)) { return; } rewindOrStepRewind_Compar = value; OnPropertyChanged(); } }

        public RoutedUICommand ForwardOrStepForward_Compar { get => forwardOrStepForward_Compar; set { if (Equals(forwardOrStepForward_Compar, value)) { return; } forwardOrStepForward_Compar = value; OnPropertyChanged(); } }

        public RoutedUICommand SeekToTimecode_Compar { get => seekToTimecode_Compar; set { if (Equals(seekToTimecode_Compar, value)) { return; } seekToTimecode_Compar = value; OnPropertyChanged(); } }







        /// <summary>
        /// The _Source1 properties. Their Executed handlers match the unsuffixed ones; only their
        /// CanExecute gates differ.
        /// </summary>
        public RoutedUICommand Pause_Source1 { get => pause_Source1; set { if (Equals(pause_Source1, value)) { return; } pause_Source1 = value; OnPropertyChanged(); } }

        public RoutedUICommand Play_Source1 { get => play_Source1; set { if (Equals(play_Source1, value)) { return; } play_Source1 = value; OnPropertyChanged(); } }

        public RoutedUICommand Stop_Source1 { get => stop_Source1; set { if (Equals(stop_Source1, value)) { return; } stop_Source1 = value; OnPropertyChanged(); } }

        public RoutedUICommand PlayPause_Source1 { get => playPause_Source1; set { if (Equals(playPause_Source1, value)) { return; } playPause_Source1 = value; OnPropertyChanged(); } }

        public RoutedUICommand RewindOrStepRewind_Source1 { get => rewindOrStepRewind_Source1; set { if (Equals(rewindOrStepRewind_Source1, value)) { return; } rewindOrStepRewind_Source1 = value; OnPropertyChanged(); } }

        public RoutedUICommand ForwardOrStepForward_Source1 { get => forwardOrStepForward_Source1; set { if (Equals(forwardOrStepForward_Source1, value)) { return; } forwardOrStepForward_Source1 = value; OnPropertyChanged(); } }

        public RoutedUICommand StepRewind_Source1 { get => stepRewind_Source1; set { if (Equals(stepRewind_Source1, value)) { return; } stepRewind_Source1 = value; OnPropertyChanged(); } }

        public RoutedUICommand StepForward_Source1 { get => stepForward_Source1; set { if (Equals(stepForward_Source1, value)) { return; } stepForward_Source1 = value; OnPropertyChanged(); } }

        public RoutedUICommand StepRewind_Custom1_Source1 { get => stepRewind_Custom1_Source1; set { if (Equals(stepRewind_Custom1_Source1, value)) { return; } stepRewind_Custom1_Source1 = value; OnPropertyChanged(); } }

        public RoutedUICommand StepRewind_Custom3_Source1 { get => stepRewind_Custom3_Source1; set { if (Equals(stepRewind_Custom3_Source1, value)) { return; } stepRewind_Custom3_Source1 = value; OnPropertyChanged(); } }

        public RoutedUICommand StepRewind_Custom2_Source1 { get => stepRewind_Custom2_Source1; set { if (Equals(stepRewind_Custom2_Source1, value)) { return; } stepRewind_Custom2_Source1 = value; OnPropertyChanged(); } }

        public RoutedUICommand StepForward_Custom1_Source1 { get => stepForward_Custom1_Source1; set { if (Equals(stepForward_Custom1_Source1, value)) { return; } stepForward_Custom1_Source1 = value; OnPropertyChanged(); } }

        public RoutedUICommand StepForward_Custom2_Source1 { get => stepForward_Custom2_Source1; set { if (Equals(stepForward_Custom2_Source1, value)) { return; } stepForward_Custom2_Source1 = value; OnPropertyChanged(); } }

        public RoutedUICommand StepForward_Custom3_Source1 { get => stepForward_Custom3_Source1; set { if (Equals(stepForward_Custom3_Source1, value)) { return; } stepForward_Custom3_Source1 = value; OnPropertyChanged(); } }

        public RoutedUICommand JumpToStart_Source1 { get => jumpToStart_Source1; set { if (Equals(jumpToStart_Source1, value)) { return; } jumpToStart_Source1 = value; OnPropertyChanged(); } }

        public RoutedUICommand JumpToEnd_Source1 { get => jumpToEnd_Source1; set { if (Equals(jumpToEnd_Source1, value)) { return; } jumpToEnd_Source1 = value; OnPropertyChanged(); } }





        /// <summary>
        /// The CommandFullName attribute pairs the property with a resource key in Strings. Only
        /// some properties carry it.
        /// </summary>
        [CommandFullName("CommandFullName_VideoControls_TogglePlaylistMode", typeof(CommonControls.resources.Strings))]
        public RoutedUICommand TogglePlaylistMode { get => togglePlaylistMode; set { if (Equals(togglePlaylistMode, value)) { return; } togglePlaylistMode = value; OnPropertyChanged(); } }

        /// <summary>
        /// Has no static-template gesture and no CommandFullName attribute, and it is not offered
        /// as shortcut-editable.
        /// </summary>
        public RoutedUICommand SetPlaylistMode { get => setPlaylistMode; set { if (Equals(setPlaylistMode, value)) { return; } setPlaylistMode = value; OnPropertyChanged(); } }

        public RoutedUICommand ResetMarkers { get => resetMarkers; set { if (Equals(resetMarkers, value)) { return; } resetMarkers = value; OnPropertyChanged(); } }

        public RoutedUICommand SeekToTimecode { get => seekToTimecode; set { if (Equals(seekToTimecode, value)) { return; } seekToTimecode = value; OnPropertyChanged(); } }

        /// <summary>
        /// Bound to handlers that report it always executable.
        /// </summary>
        public RoutedUICommand EnableRemoteControl { get => enableRemoteControl; set { if (Equals(enableRemoteControl, value)) { return; } enableRemoteControl = value; OnPropertyChanged(); } }
        [CommandFullName("CommandFullName_VideoControls_ToggleSlowMode", typeof(CommonControls.resources.Strings))]
        public RoutedUICommand ToggleSlowMode { get => toggleSlowMode; set { if (Equals(toggleSlowMode, value)) { return; } toggleSlowMode = value; OnPropertyChanged(); } }

        /// <summary>
        /// Has no CanExecute handler in InitCommandBinding, so WPF treats it as always enabled.
        /// </summary>
        public RoutedUICommand SetTimecodeTrackNo { get => setTimecodeTrackNo; set { if (Equals(setTimecodeTrackNo, value)) { return; } setTimecodeTrackNo = value; OnPropertyChanged(); } }

        /// <summary>
        /// Enabled only with the SCALING license flag and loaded media; see
        /// VideoScaling_CanExecute.
        /// </summary>
        public RoutedUICommand VideoScaling { get => videoScaling; set { if (Equals(videoScaling, value)) { return; } videoScaling = value; OnPropertyChanged(); } }

        public RoutedUICommand ToggleInterlaceJogMode { get => toggleInterlaceJogMode; set { if (Equals(toggleInterlaceJogMode, value)) { return; } toggleInterlaceJogMode = value; OnPropertyChanged(); } }

        [CommandFullName("CommandFullName_VideoControls_GoToMarker_OnPrevPosition", typeof(CommonControls.resources.Strings))]
        public RoutedUICommand GoToMarker_OnPrevPosition { get => goToMarker_OnPrevPosition; set { if (Equals(goToMarker_OnPrevPosition, value)) { return; } goToMarker_OnPrevPosition = value; OnPropertyChanged(); } }

        [CommandFullName("CommandFullName_VideoControls_GoToMarker_OnNextPosition", typeof(CommonControls.resources.Strings))]
        public RoutedUICommand GoToMarker_OnNextPosition { get => goToMarker_OnNextPosition; set { if (Equals(goToMarker_OnNextPosition, value)) { return; } goToMarker_OnNextPosition = value; OnPropertyChanged(); } }

        [CommandFullName("CommandFullName_VideoControls_ScreenGrabExactSize", typeof(CommonControls.resources.Strings))]
        public RoutedUICommand ScreenGrabExactSize { get => screenGrabExactSize; set { if (Equals(screenGrabExactSize, value)) { return; } screenGrabExactSize = value; OnPropertyChanged(); } }

        [CommandFullName("CommandFullName_VideoControls_ScreenGrabFullSize", typeof(CommonControls.resources.Strings))]
        public RoutedUICommand ScreenGrabFullSize { get => screenGrabFullSize; set { if (Equals(screenGrabFullSize, value)) { return; } screenGrabFullSize = value; OnPropertyChanged(); } }

        [CommandFullName("CommandFullName_CopyCurrentPositionDisplayToClipboard", typeof(CommonControls.resources.Strings))]
        public RoutedUICommand CopyCurrentPositionDisplayToClipboard { get => copyCurrentPositionDisplayToClipboard; set { if (Equals(copyCurrentPositionDisplayToClipboard, value)) { return; } copyCurrentPositionDisplayToClipboard = value; OnPropertyChanged(); } }

        [CommandFullName("CommandFullName_SetVideoActiveLineStart", typeof(CommonControls.resources.Strings))]
        public RoutedUICommand SetVideoActiveLineStart { get => setVideoActiveLineStart; set { if (Equals(setVideoActiveLineStart, value)) { return; } setVideoActiveLineStart = value; OnPropertyChanged(); } }

        [CommandFullName("CommandFullName_SetVideoActiveLineEnd", typeof(CommonControls.resources.Strings))]
        public RoutedUICommand SetVideoActiveLineEnd { get => setVideoActiveLineEnd; set { if (Equals(setVideoActiveLineEnd, value)) { return; } setVideoActiveLineEnd = value; OnPropertyChanged(); } }

        [CommandFullName("CommandFullName_ClearVideoActiveLineStart", typeof(CommonControls.resources.Strings))]
        public RoutedUICommand ClearVideoActiveLineStart { get => clearVideoActiveLineStart; set { if (Equals(clearVideoActiveLineStart, value)) { return; } clearVideoActiveLineStart = value; OnPropertyChanged(); } }

        [CommandFullName("CommandFullName_ClearVideoActiveLineEnd", typeof(CommonControls.resources.Strings))]
        public RoutedUICommand ClearVideoActiveLineEnd { get => clearVideoActiveLineEnd; set { if (Equals(clearVideoActiveLineEnd, value)) { return; } clearVideoActiveLineEnd = value; OnPropertyChanged(); } }


        [CommandFullName("CommandFullName_ExportTranscodeVideo", typeof(CommonControls.resources.Strings))]
        public RoutedUICommand ExportTranscodeVideo { get => exportTranscodeVideo; set { if (Equals(exportTranscodeVideo, value)) { return; } exportTranscodeVideo = value; OnPropertyChanged(); } }




        /// <summary>
        /// Stores the controller, then builds each instance command from its static template
        /// through CmdCopy. Every assignment goes through the property setter rather than the
        /// field, so the Equals check and PropertyChanged apply here too. InitCommandBinding binds
        /// whatever the properties hold when it runs, and they are all null before this body
        /// executes.
        /// </summary>
        public VideoControls(AXPlayerController inAXPlayerController) : base()
        {
            axPlayerController = inAXPlayerController;
            // CmdCopy receives the shared static template. The property keeps whatever CmdCopy
            // returns, and that object is the one InitCommandBinding binds and
            // GetShortcutKeysEditableCommands yields.
            Pause = CmdCopy(cmd_Pause);
            Play = CmdCopy(cmd_Play);
            Stop = CmdCopy(cmd_Stop);
            PlayPause = CmdCopy(cmd_PlayPause);
            RewindOrStepRewind = CmdCopy(cmd_RewindOrStepRewind);
            ForwardOrStepForward = CmdCopy(cmd_ForwardOrStepForward);
            Rewind = CmdCopy(cmd_Rewind);
            Forward = CmdCopy(cmd_Forward);
            StepRewind = CmdCopy(cmd_StepRewind);
            StepForward = CmdCopy(cmd_StepForward);
            StepRewind_Custom1 = CmdCopy(cmd_StepRewind_Custom1);
            StepRewind_Custom2 = CmdCopy(cmd_StepRewind_Custom2);
            StepRewind_Custom3 = CmdCopy(cmd_StepRewind_Custom3);
            StepForward_Custom1 = CmdCopy(cmd_StepForward_Custom1);
            StepForward_Custom2 = CmdCopy(cmd_StepForward_Custom2);
            StepForward_Custom3 = CmdCopy(cmd_StepForward_Custom3);
            JumpToStart = CmdCopy(cmd_JumpToStart);
            JumpToEnd = CmdCopy(cmd_JumpToEnd);
            Previous = CmdCopy(cmd_Previous);
            Next = CmdCopy(cmd_Next);
            SetMarkIn = CmdCopy(cmd_SetMarkIn);
            SetMarkOut = CmdCopy(cmd_SetMarkOut);
            ResetMarkers = CmdCopy(cmd_ResetMarkers);



            // Comparison source commands. Their presence does not depend on a comparison player
            // existing, because the handlers resolve csPlayerController only when invoked.
            SetMarkIn_CompareSource = CmdCopy(cmd_SetMarkIn_CompareSource);
            SetMarkOut_CompareSource = CmdCopy(cmd_SetMarkOut_CompareSource);
            ResetMarkers_CompareSource = CmdCopy(cmd_ResetMarkers_CompareSource);
            GoToMarker_OnPrevPosition_CompareSource = CmdCopy(cmd_GoToMarker_OnPrevPosition_CompareSource);
            GoToMarker_OnNextPosition_CompareSource = CmdCopy(cmd_GoToMarker_OnNextPosition_CompareSource);
            Pause_CompareSource = CmdCopy(cmd_Pause_CompareSource);
            Play_CompareSource = CmdCopy(cmd_Play_CompareSource);
            Stop_CompareSource = CmdCopy(cmd_Stop_CompareSource);
            PlayPause_CompareSource = CmdCopy(cmd_PlayPause_CompareSource);
            RewindOrStepRewind_CompareSource = CmdCopy(cmd_RewindOrStepRewind_CompareSource);
            ForwardOrStepForward_CompareSource = CmdCopy(cmd_ForwardOrStepForward_CompareSource);
            StepRewind_CompareSource = CmdCopy(cmd_StepRewind_CompareSource);
            StepForward_CompareSource = CmdCopy(cmd_StepForward_CompareSource);
            StepRewind_Custom1_CompareSource = CmdCopy(cmd_StepRewind_Custom1_CompareSource);
            StepRewind_Custom2_CompareSource = CmdCopy(cmd_StepRewind_Custom2_CompareSource);
            StepRewind_Custom3_CompareSource = CmdCopy(cmd_StepRewind_Custom3_CompareSource);
            StepForward_Custom1_CompareSource = CmdCopy(cmd_StepForward_Custom1_CompareSource);
            StepForward_Custom2_CompareSource = CmdCopy(cmd_StepForward_Custom2_CompareSource);
            StepForward_Custom3_CompareSource = CmdCopy(cmd_StepForward_Custom3_CompareSource);
            JumpToStart_CompareSource = CmdCopy(cmd_JumpToStart_CompareSource);
            JumpToEnd_CompareSource = CmdCopy(cmd_JumpToEnd_CompareSource);
            SeekToTimecode_CompareSource = CmdCopy(cmd_SeekToTimecode_CompareSource);



            // Comparison result commands, resolved through crPlayerController at call time.
            SetMarkIn_Compar = CmdCopy(cmd_SetMarkIn_Compar);
            SetMarkOut_Compar = CmdCopy(cmd_SetMarkOut_Compar);
            PlayPause_Compar = CmdCopy(cmd_PlayPause_Compar);
            Stop_Compar = CmdCopy(cmd_Stop_Compar);
            RewindOrStepRewind_Compar = CmdCopy(cmd_RewindOrStepRewind_Compar);
            ForwardOrStepForward_Compar = CmdCopy(cmd_ForwardOrStepForward_Compar);
            SeekToTimecode_Compar = CmdCopy(cmd_SeekToTimecode_Compar);



            // Main-player commands that defer to comparison sync.
            Pause_Source1 = CmdCopy(cmd_Pause_Source1);
            Play_Source1 = CmdCopy(cmd_Play_Source1);
            Stop_Source1 = CmdCopy(cmd_Stop_Source1);
            PlayPause_Source1 = CmdCopy(cmd_PlayPause_Source1);
            RewindOrStepRewind_Source1 = CmdCopy(cmd_RewindOrStepRewind_Source1);
            ForwardOrStepForward_Source1 = CmdCopy(cmd_ForwardOrStepForward_Source1);
            StepRewind_Source1 = CmdCopy(cmd_StepRewind_Source1);
            StepForward_Source1 = CmdCopy(cmd_StepForward_Source1);
            // Assigned in the order Custom1, Custom3, Custom2, matching the declarations. Since
            // each is assigned by name, the order changes nothing.
            StepRewind_Custom1_Source1 = CmdCopy(cmd_StepRewind_Custom1_Source1);
            StepRewind_Custom3_Source1 = CmdCopy(cmd_StepRewind_Custom3_Source1);
            StepRewind_Custom2_Source1 = CmdCopy(cmd_StepRewind_Custom2_Source1);
            StepForward_Custom1_Source1 = CmdCopy(cmd_StepForward_Custom1_Source1);
            StepForward_Custom2_Source1 = CmdCopy(cmd_StepForward_Custom2_Source1);
            StepForward_Custom3_Source1 = CmdCopy(cmd_StepForward_Custom3_Source1);
            JumpToStart_Source1 = CmdCopy(cmd_JumpToStart_Source1);
            JumpToEnd_Source1 = CmdCopy(cmd_JumpToEnd_Source1);



            // Playlist, seek and video-tool commands. ResetMarkers was already assigned with the
            // main transport commands.
            TogglePlaylistMode = CmdCopy(cmd_TogglePlaylistMode);
            SetPlaylistMode = CmdCopy(cmd_SetPlaylistMode);
            SeekToTimecode = CmdCopy(cmd_SeekToTimecode);

            EnableRemoteControl = CmdCopy(cmd_EnableRemoteControl);
            ToggleSlowMode = CmdCopy(cmd_ToggleSlowMode);
            SetTimecodeTrackNo = CmdCopy(cmd_SetTimecodeTrackNo);
            VideoScaling = CmdCopy(cmd_VideoScaling);
            ToggleInterlaceJogMode = CmdCopy(cmd_ToggleInterlaceJogMode);
            GoToMarker_OnPrevPosition = CmdCopy(cmd_GoToMarker_OnPrevPosition);
            GoToMarker_OnNextPosition = CmdCopy(cmd_GoToMarker_OnNextPosition);
            ScreenGrabExactSize = CmdCopy(cmd_ScreenGrabExactSize);
            ScreenGrabFullSize = CmdCopy(cmd_ScreenGrabFullSize);
            CopyCurrentPositionDisplayToClipboard = CmdCopy(cmd_CopyCurrentPositionDisplayToClipboard);
            SetVideoActiveLineStart = CmdCopy(cmd_SetVideoActiveLineStart);
            SetVideoActiveLineEnd = CmdCopy(cmd_SetVideoActiveLineEnd);
            ClearVideoActiveLineStart = CmdCopy(cmd_ClearVideoActiveLineStart);
            ClearVideoActiveLineEnd = CmdCopy(cmd_ClearVideoActiveLineEnd);
            ExportTranscodeVideo = CmdCopy(cmd_ExportTranscodeVideo);
        }


        /// <summary>
        /// Yields 30 main-player commands. Because the method uses yield, the properties are read
        /// when the sequence is enumerated, not when it is called. It does not yield the combined
        /// RewindOrStepRewind/ForwardOrStepForward, SetPlaylistMode, EnableRemoteControl,
        /// SetTimecodeTrackNo, VideoScaling, the active-line and export commands, or any _Source1,
        /// _CompareSource or _Compar command.
        /// </summary>
        public override IEnumerable<RoutedUICommand> GetShortcutKeysEditableCommands()
        {
            // Consumers receive this order, which interleaves Pause, Rewind, Play, Forward and
            // Stop rather than following the declaration order.
            yield return Pause;
            yield return Rewind;
            yield return Play;
            yield return Forward;
            yield return Stop;
            yield return PlayPause;
            yield return StepRewind;
            yield return StepForward;
            // Custom steps alternate direction for each step size: rewind 1, forward 1, rewind 2,
            // forward 2, rewind 3, forward 3.
            yield return StepRewind_Custom1;
            yield return StepForward_Custom1;
            yield return StepRewind_Custom2;
            yield return StepForward_Custom2;
            yield return StepRewind_Custom3;
            yield return StepForward_Custom3;
            yield return JumpToStart;
            yield return JumpToEnd;
            yield return Previous;
            yield return Next;
            yield return SetMarkIn;
            yield return SetMarkOut;
            yield return ResetMarkers;
            yield return TogglePlaylistMode;
            yield return SeekToTimecode;
            yield return ToggleSlowMode;
            yield return ToggleInterlaceJogMode;
            yield return GoToMarker_OnPrevPosition;
            yield return GoToMarker_OnNextPosition;
            yield return ScreenGrabExactSize;
            yield return ScreenGrabFullSize;
            yield return CopyCurrentPositionDisplayToClipboard;
        }


        /// <summary>
        /// Builds one CommandBinding per instance command and passes the list to
        /// RegisterCommandBinding. Each binding captures the property value at this moment, so
        /// reassigning a command property later does not rebind it here. SetTimecodeTrackNo and
        /// ToggleInterlaceJogMode have no CanExecute handler, and WPF then reports a binding with
        /// an Executed handler as executable. The export binding uses the handler spelled
        /// ExportTranscodeVideo_Exeucted.
        /// </summary>
        public override void InitCommandBinding()
        {
            // A command without an entry in this list has no handler from this class. A new
            // command needs a field, a template, a property, a constructor assignment and a
            // binding here.
            RegisterCommandBinding(new List<CommandBinding>{

                        new CommandBinding(Pause, Pause_Executed, Pause_CanExecute) ,
                        new CommandBinding(Rewind, Rewind_Executed, Rewind_CanExecute) ,
                        new CommandBinding(Play, Play_Executed, Play_CanExecute) ,
                        new CommandBinding(Forward, Forward_Executed, Forward_CanExecute) ,
                        new CommandBinding(Stop, Stop_Executed, Stop_CanExecute) ,
                        new CommandBinding(PlayPause, PlayPause_Executed, PlayPause_CanExecute) ,
                        new CommandBinding(RewindOrStepRewind, RewindOrStepRewind_Executed, RewindOrStepRewind_CanExecute) ,
                        new CommandBinding(ForwardOrStepForward, ForwardOrStepForward_Executed, ForwardOrStepForward_CanExecute) ,
                        new CommandBinding(StepRewind, StepRewind_Executed, StepRewind_CanExecute) ,
                        new CommandBinding(StepForward, StepForward_Executed, StepForward_CanExecute) ,
                        new CommandBinding(StepRewind_Custom1, StepRewind_Custom1_Executed, StepRewind_Custom1_CanExecute) ,
                        new CommandBinding(StepForward_Custom1, StepForward_Custom1_Executed, StepForward_Custom1_CanExecute) ,
                        new CommandBinding(StepRewind_Custom2, StepRewind_Custom2_Executed, StepRewind_Custom2_CanExecute) ,
                        new CommandBinding(StepForward_Custom2, StepForward_Custom2_Executed, StepForward_Custom2_CanExecute) ,
                        new CommandBinding(StepRewind_Custom3, StepRewind_Custom3_Executed, StepRewind_Custom3_CanExecute) ,
                        new CommandBinding(StepForward_Custom3, StepForward_Custom3_Executed, StepForward_Custom3_CanExecute) ,
                        new CommandBinding(JumpToStart, JumpToStart_Executed, JumpToStart_CanExecute) ,
                        new CommandBinding(JumpToEnd, JumpToEnd_Executed, JumpToEnd_CanExecute) ,
                        new CommandBinding(Previous, Previous_Executed, Previous_CanExecute) ,
                        new CommandBinding(Next, Next_Executed, Next_CanExecute) ,
                        new CommandBinding(SetMarkIn, SetMarkIn_Executed, SetMarkIn_CanExecute) ,
                        new CommandBinding(SetMarkOut, SetMarkOut_Executed, SetMarkOut_CanExecute) ,
                        new CommandBinding(TogglePlaylistMode, TogglePlaylistMode_Executed, TogglePlaylistMode_CanExecute) ,
                        new CommandBinding(SetPlaylistMode, SetPlaylistMode_Executed, SetPlaylistMode_CanExecute) ,
                        new CommandBinding(ResetMarkers, ResetMarkers_Executed, ResetMarkers_CanExecute) ,



                        new CommandBinding(SetMarkIn_CompareSource, SetMarkIn_CompareSource_Executed, SetMarkIn_CompareSource_CanExecute) ,
                        new CommandBinding(SetMarkOut_CompareSource, SetMarkOut_CompareSource_Executed, SetMarkOut_CompareSource_CanExecute) ,
                        new CommandBinding(ResetMarkers_CompareSource, ResetMarkers_CompareSource_Executed, ResetMarkers_CompareSource_CanExecute) ,
                        new CommandBinding(GoToMarker_OnPrevPosition_CompareSource, GoToMarker_OnPrevPosition_CompareSource_Executed, GoToMarker_OnPrevPosition_CompareSource_CanExecute) ,
                        new CommandBinding(GoToMarker_OnNextPosition_CompareSource, GoToMarker_OnNextPosition_CompareSource_Executed, GoToMarker_OnNextPosition_CompareSource_CanExecute) ,
                        new CommandBinding(Pause_CompareSource, Pause_CompareSource_Executed, Pause_CompareSource_CanExecute) ,
                        new CommandBinding(Play_CompareSource, Play_CompareSource_Executed, Play_CompareSource_CanExecute) ,
                        new CommandBinding(Stop_CompareSource, Stop_CompareSource_Executed, Stop_CompareSource_CanExecute) ,
                        new CommandBinding(PlayPause_CompareSource, PlayPause_CompareSource_Executed, PlayPause_CompareSource_CanExecute) ,
                        new CommandBinding(RewindOrStepRewind_CompareSource, RewindOrStepRewind_CompareSource_Executed, RewindOrStepRewind_CompareSource_CanExecute) ,
                        new CommandBinding(ForwardOrStepForward_CompareSource, ForwardOrStepForward_CompareSource_Executed, ForwardOrStepForward_CompareSource_CanExecute) ,
                        new CommandBinding(StepRewind_CompareSource, StepRewind_CompareSource_Executed, StepRewind_CompareSource_CanExecute) ,
                        new CommandBinding(StepForward_CompareSource, StepForward_CompareSource_Executed, StepForward_CompareSource_CanExecute) ,
                        new CommandBinding(StepRewind_Custom1_CompareSource, StepRewind_Custom1_CompareSource_Executed, StepRewind_Custom1_CompareSource_CanExecute) ,
                        new CommandBinding(StepRewind_Custom2_CompareSource, StepRewind_Custom2_CompareSource_Executed, StepRewind_Custom2_CompareSource_CanExecute) ,
                        new CommandBinding(StepRewind_Custom3_CompareSource, StepRewind_Custom3_CompareSource_Executed, StepRewind_Custom3_CompareSource_CanExecute) ,
                        new CommandBinding(StepForward_Custom1_CompareSource, StepForward_Custom1_CompareSource_Executed, StepForward_Custom1_CompareSource_CanExecute) ,
                        new CommandBinding(StepForward_Custom2_CompareSource, StepForward_Custom2_CompareSource_Executed, StepForward_Custom2_CompareSource_CanExecute) ,
                        new CommandBinding(StepForward_Custom3_CompareSource, StepForward_Custom3_CompareSource_Executed, StepForward_Custom3_CompareSource_CanExecute) ,
                        new CommandBinding(JumpToStart_CompareSource, JumpToStart_CompareSource_Executed, JumpToStart_CompareSource_CanExecute) ,
                        new CommandBinding(JumpToEnd_CompareSource, JumpToEnd_CompareSource_Executed, JumpToEnd_CompareSource_CanExecute) ,
                        new CommandBinding(SeekToTimecode_CompareSource, SeekToTimecode_CompareSource_Executed, SeekToTimecode_CompareSource_CanExecute) ,



                        new CommandBinding(SetMarkIn_Compar, SetMarkIn_Compar_Executed, SetMarkIn_Compar_CanExecute) ,
                        new CommandBinding(SetMarkOut_Compar, SetMarkOut_Compar_Executed, SetMarkOut_Compar_CanExecute) ,
                        new CommandBinding(PlayPause_Compar, PlayPause_Compar_Executed, PlayPause_Compar_CanExecute) ,
                        new CommandBinding(Stop_Compar, Stop_Compar_Executed, Stop_Compar_CanExecute) ,
                        new CommandBinding(RewindOrStepRewind_Compar, RewindOrStepRewind_Compar_Executed, RewindOrStepRewind_Compar_CanExecute) ,
                        new CommandBinding(ForwardOrStepForward_Compar, ForwardOrStepForward_Compar_Executed, ForwardOrStepForward_Compar_CanExecute) ,
                        new CommandBinding(SeekToTimecode_Compar, SeekToTimecode_Compar_Executed, SeekToTimecode_Compar_CanExecute) ,




                        new CommandBinding(Pause_Source1, Pause_Source1_Executed, Pause_Source1_CanExecute) ,
                        new CommandBinding(Play_Source1, Play_Source1_Executed, Play_Source1_CanExecute) ,
                        new CommandBinding(Stop_Source1, Stop_Source1_Executed, Stop_Source1_CanExecute) ,
                        new CommandBinding(PlayPause_Source1, PlayPause_Source1_Executed, PlayPause_Source1_CanExecute) ,
                        new CommandBinding(RewindOrStepRewind_Source1, RewindOrStepRewind_Source1_Executed, RewindOrStepRewind_Source1_CanExecute) ,
                        new CommandBinding(ForwardOrStepForward_Source1, ForwardOrStepForward_Source1_Executed, ForwardOrStepForward_Source1_CanExecute) ,
                        new CommandBinding(StepRewind_Source1, StepRewind_Source1_Executed, StepRewind_Source1_CanExecute) ,
                        new CommandBinding(StepForward_Source1, StepForward_Source1_Executed, StepForward_Source1_CanExecute) ,
                        new CommandBinding(StepRewind_Custom1_Source1, StepRewind_Custom1_Source1_Executed, StepRewind_Custom1_Source1_CanExecute) ,
                        new CommandBinding(StepRewind_Custom3_Source1, StepRewind_Custom3_Source1_Executed, StepRewind_Custom3_Source1_CanExecute) ,
                        new CommandBinding(StepRewind_Custom2_Source1, StepRewind_Custom2_Source1_Executed, StepRewind_Custom2_Source1_CanExecute) ,
                        new CommandBinding(StepForward_Custom1_Source1, StepForward_Custom1_Source1_Executed, StepForward_Custom1_Source1_CanExecute) ,
                        new CommandBinding(StepForward_Custom2_Source1, StepForward_Custom2_Source1_Executed, StepForward_Custom2_Source1_CanExecute) ,
                        new CommandBinding(StepForward_Custom3_Source1, StepForward_Custom3_Source1_Executed, StepForward_Custom3_Source1_CanExecute) ,
                        new CommandBinding(JumpToStart_Source1, JumpToStart_Source1_Executed, JumpToStart_Source1_CanExecute) ,
                        new CommandBinding(JumpToEnd_Source1, JumpToEnd_Source1_Executed, JumpToEnd_Source1_CanExecute) ,



                        new CommandBinding(SeekToTimecode, SeekToTimecode_Executed, SeekToTimecode_CanExecute) ,
                        new CommandBinding(EnableRemoteControl, EnableRemoteControl_Executed, EnableRemoteControl_CanExecute) ,
                        new CommandBinding(ToggleSlowMode, ToggleSlowMode_Executed, ToggleSlowMode_CanExecute) ,
                        new CommandBinding(SetTimecodeTrackNo, SetTimecodeTrackNo_Executed) ,
                        new CommandBinding(VideoScaling, VideoScaling_Executed, VideoScaling_CanExecute) ,
                        new CommandBinding(ToggleInterlaceJogMode, ToggleInterlaceJogMode_Executed) ,
                        new CommandBinding(GoToMarker_OnPrevPosition, GoToMarker_OnPrevPosition_Executed, GoToMarker_OnPrevPosition_CanExecute) ,
                        new CommandBinding(GoToMarker_OnNextPosition, GoToMarker_OnNextPosition_Executed, GoToMarker_OnNextPosition_CanExecute) ,
                        new CommandBinding(ScreenGrabExactSize, ScreenGrabExactSize_Executed, ScreenGrabExactSize_CanExecute) ,
                        new CommandBinding(ScreenGrabFullSize, ScreenGrabFullSize_Executed, ScreenGrabFullSize_CanExecute) ,
                        new CommandBinding(CopyCurrentPositionDisplayToClipboard, CopyCurrentPositionDisplayToClipboard_Executed, CopyCurrentPositionDisplayToClipboard_CanExecute) ,
                        new CommandBinding(SetVideoActiveLineStart, SetVideoActiveLineStart_Executed, SetVideoActiveLineStart_CanExecute) ,
                        new CommandBinding(SetVideoActiveLineEnd, SetVideoActiveLineEnd_Executed, SetVideoActiveLineEnd_CanExecute) ,
                        new CommandBinding(ClearVideoActiveLineStart, ClearVideoActiveLineStart_Executed, ClearVideoActiveLineStart_CanExecute) ,
                        new CommandBinding(ClearVideoActiveLineEnd, ClearVideoActiveLineEnd_Executed, ClearVideoActiveLineEnd_CanExecute) ,
                        new CommandBinding(ExportTranscodeVideo, ExportTranscodeVideo_Exeucted, ExportTranscodeVideo_CanExecute) ,
            });
        }




        /// <summary>
        /// Calls Pause with no state check of its own. Pause_CanExecute (loaded and playing) is
        /// what keeps the command disabled otherwise. Setting Handled stops the Executed event from
        /// routing further.
        /// </summary>
        internal void Pause_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.Pause();
            e.Handled = true;
        }

        /// <summary>
        /// With media loaded it calls Play(1, 1, false). Otherwise it asks PlaylistManager to play
        /// the current entry. Play_CanExecute mirrors this split, so the fallback only runs when
        /// the player is ready and the playlist has entries.
        /// </summary>
        internal void Play_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Example: isLoaded false, isReady true, and a playlist of 3 items gives CanExecute
            // true, and this branch calls PlayCurrent instead of Play.
            if(axPlayerController.isLoaded)
                axPlayerController.Play(1, 1, false);
            else
                PlaylistManager.Instance.PlayCurrent();

            e.Handled = true;
        }

        /// <summary>
        /// Stop_CanExecute needs isLoadedAndNotStopped, so this handler is not offered on stopped
        /// media.
        /// </summary>
        internal void Stop_Executed(object sender, ExecutedRoutedEventArgs e)
        {

            axPlayerController.Stop();
            e.Handled = true;
        }

        /// <summary>
        /// Same split as Play_Executed. On loaded media it toggles; with nothing loaded it starts
        /// the current playlist entry and never pauses.
        /// </summary>
        internal void PlayPause_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (axPlayerController.isLoaded)
                axPlayerController.PlayPause();
            else
                PlaylistManager.Instance.PlayCurrent();

            e.Handled = true;
        }

        /// <summary>
        /// Whether this rewinds or steps backward is decided inside the controller's
        /// RewindOrStepRewind. The main command only needs loaded, not-stopped media, while the
        /// _Source1 and comparison variants also require isLoadedAndNotPlaying.
        /// </summary>
        internal void RewindOrStepRewind_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.RewindOrStepRewind();
            e.Handled = true;
        }

        /// <summary>
        /// Forward counterpart of RewindOrStepRewind_Executed. The controller picks forward or
        /// step.
        /// </summary>
        internal void ForwardOrStepForward_Executed(object sender, ExecutedRoutedEventArgs e)
        {

            axPlayerController.ForwardOrStepForward();
            e.Handled = true;
        }

        /// <summary>
        /// Rewind_CanExecute only needs isLoaded, so, unlike the step commands, rewind is available
        /// on stopped media.
        /// </summary>
        internal void Rewind_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.Rewind();
            e.Handled = true;
        }

        internal void Forward_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.Forward();
            e.Handled = true;
        }

        /// <summary>
        /// StepRewindAuto leaves the step size to the controller. The Custom1 to Custom3 handlers
        /// call fixed controller methods instead.
        /// </summary>
        internal void StepRewind_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.StepRewindAuto();
            e.Handled = true;
        }

        internal void StepForward_Executed(object sender, ExecutedRoutedEventArgs e)
        {

            axPlayerController.StepForwardAuto();
            e.Handled = true;
        }

        /// <summary>
        /// Custom step 1 backward. Custom steps 2 and 3 and the forward versions follow the same
        /// pattern with their own controller methods.
        /// </summary>
        internal void StepRewind_Custom1_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.StepRewind_Custom1();
            e.Handled = true;
        }

        internal void StepRewind_Custom2_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.StepRewind_Custom2();
            e.Handled = true;
        }

        internal void StepRewind_Custom3_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.StepRewind_Custom3();
            e.Handled = true;
        }

        internal void StepForward_Custom1_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.StepForward_Custom1();
            e.Handled = true;
        }

        internal void StepForward_Custom2_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.StepForward_Custom2();
            e.Handled = true;
        }

        internal void StepForward_Custom3_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.StepForward_Custom3();
            e.Handled = true;
        }

        /// <summary>
        /// Home by default. It is disabled on stopped media because JumpToStart_CanExecute needs
        /// isLoadedAndNotStopped.
        /// </summary>
        internal void JumpToStart_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.JumpToStart();
            e.Handled = true;
        }

        internal void JumpToEnd_Executed(object sender, ExecutedRoutedEventArgs e)
        {

            axPlayerController.JumpToEnd();
            e.Handled = true;
        }

        /// <summary>
        /// Goes to the PlaylistManager singleton, not to this instance's controller, so the
        /// playlist position is shared by every caller of that singleton.
        /// </summary>
        internal void Previous_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            PlaylistManager.Instance.PlayPrevious();
            e.Handled = true;
        }

        internal void Next_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            PlaylistManager.Instance.PlayNext();
            e.Handled = true;
        }

        /// <summary>
        /// Marks the current position on the main controller. The gate needs loaded, not-stopped
        /// media, while clearing markers only needs isLoaded.
        /// </summary>
        internal void SetMarkIn_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.SetMarkIn();
            e.Handled = true;
        }

        internal void SetMarkOut_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.SetMarkOut();
            e.Handled = true;
        }

        /// <summary>
        /// The ?. call makes this a no-op when there is no comparison result player. Handled is
        /// still set, so the command counts as processed either way.
        /// </summary>
        internal void SetMarkIn_Compar_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            crPlayerController?.SetMarkIn();
            e.Handled = true;
        }

        internal void SetMarkOut_Compar_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            crPlayerController?.SetMarkOut();
            e.Handled = true;
        }

        /// <summary>
        /// Unlike PlayPause_Executed, there is no playlist fallback. Without a loaded result player
        /// this only marks the event handled.
        /// </summary>
        internal void PlayPause_Compar_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A null controller yields null, and null == true is false, so the call is skipped.
            // The property is read again on the next line rather than reused.
            if (crPlayerController?.isLoaded == true)
                crPlayerController.PlayPause();

            e.Handled = true;
        }

        /// <summary>
        /// Stops the result player when one exists; otherwise nothing happens.
        /// </summary>
        internal void Stop_Compar_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            crPlayerController?.Stop();
            e.Handled = true;
        }

        /// <summary>
        /// The combined rewind/step on the result player. Its CanExecute also requires that player
        /// to be loaded and not playing.
        /// </summary>
        internal void RewindOrStepRewind_Compar_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            crPlayerController?.RewindOrStepRewind();
            e.Handled = true;
        }

        /// <summary>
        /// Forward counterpart, again on the result player only.
        /// </summary>
        internal void ForwardOrStepForward_Compar_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            crPlayerController?.ForwardOrStepForward();
            e.Handled = true;
        }

        /// <summary>
        /// Opens the result player's position search dialog, not the main player's.
        /// </summary>
        internal void SeekToTimecode_Compar_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            crPlayerController?.OpenPositionSearchDialog();
            e.Handled = true;
        }

        /// <summary>
        /// Always executable; TogglePlaylistMode_CanExecute makes no license or load check.
        /// </summary>
        internal void TogglePlaylistMode_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.TogglePlaylistMode();
            e.Handled = true;
        }

        /// <summary>
        /// A mode is applied only when the parameter is an AXPType.PlaylistMode. Null or any other
        /// type leaves the mode unchanged but still marks the event handled. For example, a plain
        /// string given as CommandParameter in XAML does not match the pattern.
        /// </summary>
        internal void SetPlaylistMode_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is AXPType.PlaylistMode mode)
            {
                axPlayerController.playlistMode = mode;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Clears the main player's markers. The gate only needs isLoaded, so this also works on
        /// stopped media.
        /// </summary>
        internal void ResetMarkers_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.ResetMarkers();
            e.Handled = true;
        }

        /// <summary>
        /// Opens the controller's position search dialog; the seek itself is done from there. The
        /// gate needs loaded, not-stopped media.
        /// </summary>
        internal void SeekToTimecode_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.OpenPositionSearchDialog();
            e.Handled = true;
        }

        internal void EnableRemoteControl_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Enabled whenever media is loaded, stopped or not.
        /// </summary>
        internal void ToggleSlowMode_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.ToggleSlowMode();
            e.Handled = true;
        }

        /// <summary>
        /// The parameter is unboxed straight to int. A boxed 2 sets timeCodeTrack to 2, while null
        /// or any other type, including the string "2", throws before Handled is set. With no
        /// CanExecute handler, the command is enabled even with nothing loaded.
        /// </summary>
        internal void SetTimecodeTrackNo_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.timeCodeTrack = (int)e.Parameter;
            e.Handled = true;
        }

        /// <summary>
        /// For the CUSTOM option type, the user chooses a size in the ScalingCustom dialog and the
        /// chosen width and height are written into option before SetScaling. Any other type goes
        /// to SetScaling unchanged.
        /// </summary>
        internal void VideoScaling_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // An explicit cast rather than a pattern test, so a CommandParameter of the wrong type
            // raises an exception here.
            AXPlayerController.Scaling.ScalingOption option = (AXPlayerController.Scaling.ScalingOption)e.Parameter;
            if (option.type == AXPlayerController.Scaling.ScalingOption.OptionType.CUSTOM)
            {
                // The dialog receives the unscaled source size (UnScaledWidth/Height) and the
                // current frame size (FrameWidth/Height). Example: a 1920x1080 source shown at
                // 960x540 passes both pairs in.
                Controls.MainPlayer.Dialog.ScalingCustom.ScalingCustom dlg =
                    new Controls.MainPlayer.Dialog.ScalingCustom.ScalingCustom(
                        new Controls.MainPlayer.Dialog.ScalingCustom.ScalingCustom.VideoSize { width = axPlayerController.UnScaledWidth, height = axPlayerController.UnScaledHeight },
                        new Controls.MainPlayer.Dialog.ScalingCustom.ScalingCustom.ScalingVideoSize { width = axPlayerController.FrameWidth, height = axPlayerController.FrameHeight });
                // With the main window as owner, the dialog stays above that window while
                // ShowDialog blocks.
                dlg.Owner = axPlayerController.mainWindowAsOwner;
                // ShowDialog returns a bool? once the dialog closes.
                bool? res = dlg.ShowDialog();
                // Only an explicit false cancels; true and null both go on to apply the dialog's
                // size. The early return also skips e.Handled = true, so a cancelled custom
                // scaling leaves the event unhandled.
                if (res == false)
                    return;
                // Example: if the user enters 1280x720 and confirms, option.width becomes 1280 and
                // option.height becomes 720 before SetScaling.
                option.width = dlg.scalingVideoSize.width;
                option.height = dlg.scalingVideoSize.height;
            }
            // Reached for every non-custom option and for every custom option that was not
            // cancelled.
            axPlayerController.SetScaling(option);
            e.Handled = true;
        }

        /// <summary>
        /// This binding has no CanExecute, so the toggle is available even with nothing loaded, and
        /// the controller method must handle that state.
        /// </summary>
        internal void ToggleInterlaceJogMode_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.ToggleInterlaceJogMode();
            e.Handled = true;
        }

        /// <summary>
        /// The gate requires loaded, not-stopped media and a markers collection that IsNullOrEmpty
        /// does not report as empty. Whether a marker lies before the current position is left to
        /// the controller.
        /// </summary>
        internal void GoToMarker_OnPrevPosition_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.GoToMarker_OnPrevPosition();
            e.Handled = true;
        }

        internal void GoToMarker_OnNextPosition_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.GoToMarker_OnNextPosition();
            e.Handled = true;
        }

        /// <summary>
        /// The exact-size grab passes DISPLAY_SIZE, and the full-size grab below passes
        /// ACTUAL_SIZE.
        /// </summary>
        internal void ScreenGrabExactSize_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.ScreenGrab(AXPlayerController.eScreenGrabMode.DISPLAY_SIZE);
            e.Handled = true;
        }

        /// <summary>
        /// Both screen grabs need only isLoaded, so a frame can be grabbed while stopped.
        /// </summary>
        internal void ScreenGrabExactSize_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = axPlayerController.isLoaded;
        }

        internal void ScreenGrabFullSize_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.ScreenGrab(AXPlayerController.eScreenGrabMode.ACTUAL_SIZE);
            e.Handled = true;
        }

        internal void ScreenGrabFullSize_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = axPlayerController.isLoaded;
        }

        /// <summary>
        /// Takes the controller's positionInfo and puts its highlightDisplay text on the clipboard.
        /// </summary>
        internal void CopyCurrentPositionDisplayToClipboard_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            AXPlayerController.PositionInfo positionInfo = axPlayerController.positionInfo;
            // Clipboard.SetText throws on null text and when the system clipboard cannot be
            // opened. The empty catch discards every such exception, so a failed copy gives no
            // feedback but the event is still marked handled.
            try
            {
                Clipboard.SetText(positionInfo.highlightDisplay);
            }
            catch (Exception)
            {
            }
            e.Handled = true;
        }

        internal void CopyCurrentPositionDisplayToClipboard_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = axPlayerController.isLoaded;
        }

        /// <summary>
        /// Reads lineRangeStart from the settings Instance each time the command runs, so a changed
        /// setting applies on the next execution without rebinding.
        /// </summary>
        internal void SetVideoActiveLineStart_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.SetVideoActiveLineNumberStart(ApplicationSettings.SettingsManagerBase<ApplicationSettings.AppSettingsManager, ApplicationSettings.AppSettings>.Instance.data.general.videoTools_CommonSettings.lineRangeStart);
            e.Handled = true;
        }

        internal void SetVideoActiveLineStart_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = axPlayerController.isLoaded;
        }

        /// <summary>
        /// Same as the start handler, using lineRangeEnd and SetVideoActiveLineNumberEnd.
        /// </summary>
        internal void SetVideoActiveLineEnd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.SetVideoActiveLineNumberEnd(ApplicationSettings.SettingsManagerBase<ApplicationSettings.AppSettingsManager, ApplicationSettings.AppSettings>.Instance.data.general.videoTools_CommonSettings.lineRangeEnd);
            e.Handled = true;
        }

        internal void SetVideoActiveLineEnd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = axPlayerController.isLoaded;
        }

        /// <summary>
        /// Passing null clears the start line through the same method the Set handler calls with
        /// the configured value.
        /// </summary>
        internal void ClearVideoActiveLineStart_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.SetVideoActiveLineNumberStart(null);
            e.Handled = true;
        }

        internal void ClearVideoActiveLineStart_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = axPlayerController.isLoaded;
        }

        internal void ClearVideoActiveLineEnd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.SetVideoActiveLineNumberEnd(null);
            e.Handled = true;
        }

        internal void ClearVideoActiveLineEnd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = axPlayerController.isLoaded;
        }

        /// <summary>
        /// Delegates to the export manager held by the controller, which opens its own dialog.
        /// </summary>
        internal void ExportTranscodeVideo_Exeucted(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.transcodeVideoExportManager.openTranscodeVideoExportDialog();
            e.Handled = true;
        }

        /// <summary>
        /// Unlike the other video tools, availability comes from the export manager's
        /// canExportTranscodeVideo rather than from isLoaded.
        /// </summary>
        internal void ExportTranscodeVideo_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = axPlayerController.transcodeVideoExportManager.canExportTranscodeVideo;
        }


        #region CanExecute: 参照元
        /// <summary>
        /// Needs both isLoaded and isPlaying, so Pause is disabled whenever isPlaying is false.
        /// PlayPause stays enabled on any loaded media.
        /// </summary>
        internal void Pause_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = axPlayerController.isLoaded && axPlayerController.isPlaying;
        }

        /// <summary>
        /// Worked cases: loaded gives true. Not loaded, ready, empty playlist gives false. Not
        /// loaded, not ready, three playlist entries also gives false, because isReady gates the
        /// playlist fallback.
        /// </summary>
        internal void Play_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (axPlayerController.isLoaded || (axPlayerController.isReady && !PlaylistManager.Instance.CurrentPlaylistIsEmpty()));
        }

        /// <summary>
        /// isLoadedAndNotStopped: stopping media that is already stopped is not offered.
        /// </summary>
        internal void Stop_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = axPlayerController.isLoadedAndNotStopped;
        }

        /// <summary>
        /// Same expression as Play_CanExecute. Keep the two identical, because both Executed
        /// handlers share the PlayCurrent fallback.
        /// </summary>
        internal void PlayPause_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (axPlayerController.isLoaded || (axPlayerController.isReady && !PlaylistManager.Instance.CurrentPlaylistIsEmpty()));
        }

        /// <summary>
        /// The main combined rewind/step only needs loaded, not-stopped media, so it is also
        /// enabled while playing.
        /// </summary>
        internal void RewindOrStepRewind_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = axPlayerController.isLoadedAndNotStopped;
        }

        internal void ForwardOrStepForward_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = axPlayerController.isLoadedAndNotStopped;
        }

        /// <summary>
        /// isLoaded alone; see Rewind_Executed for how this differs from stepping.
        /// </summary>
        internal void Rewind_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = axPlayerController.isLoaded;
        }

        internal void Forward_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = axPlayerController.isLoaded;
        }

        /// <summary>
        /// All main step and custom-step gates use isLoadedAndNotStopped, so stepping is offered
        /// whether or not isPlaying is set.
        /// </summary>
        internal void StepRewind_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = axPlayerController.isLoadedAndNotStopped;
        }

        internal void StepForward_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = axPlayerController.isLoadedAndNotStopped;
        }

        /// <summary>
        /// Same rule as StepRewind_CanExecute. All six custom-step gates are identical.
        /// </summary>
        internal void StepRewind_Custom1_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = axPlayerController.isLoadedAndNotStopped;
        }

        internal void StepRewind_Custom2_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = axPlayerController.isLoadedAndNotStopped;
        }

        internal void StepRewind_Custom3_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = axPlayerController.isLoadedAndNotStopped;
        }


        internal void StepForward_Custom1_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = axPlayerController.isLoadedAndNotStopped;
        }

        internal void StepForward_Custom2_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = axPlayerController.isLoadedAndNotStopped;
        }

        internal void StepForward_Custom3_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = axPlayerController.isLoadedAndNotStopped;
        }

        /// <summary>
        /// Jump to start and end use the not-stopped rule, unlike Rewind and Forward, which accept
        /// stopped media.
        /// </summary>
        internal void JumpToStart_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = axPlayerController.isLoadedAndNotStopped;
        }

        internal void JumpToEnd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = axPlayerController.isLoadedAndNotStopped;
        }

        internal void Previous_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Playlist navigation requires the PLAYLIST license flag and a ready player, but no
            // loaded media.
            e.CanExecute = LicenseMgr.Instance().HasFlag(CommonClass.Applications.LicenseFlag.PLAYLIST) && axPlayerController.isReady;
        }

        /// <summary>
        /// Same rule as Previous_CanExecute.
        /// </summary>
        internal void Next_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = LicenseMgr.Instance().HasFlag(CommonClass.Applications.LicenseFlag.PLAYLIST) && axPlayerController.isReady;
        }

        /// <summary>
        /// Setting a marker needs loaded, not-stopped media.
        /// </summary>
        internal void SetMarkIn_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = axPlayerController.isLoadedAndNotStopped;
        }

        internal void SetMarkOut_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = axPlayerController.isLoadedAndNotStopped;
        }

        /// <summary>
        /// The reverse of the _Source1 and _CompareSource gates: this command is enabled only while
        /// the result player's MediaMatch_SyncEnable is true. With no result player, null != true
        /// holds, so it is disabled.
        /// </summary>
        internal void SetMarkIn_Compar_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (crPlayerController?.MediaMatch_SyncEnable != true)
            {
                e.CanExecute = false;
                return;
            }
            // Reached only with sync on. The result player must then also be loaded and not
            // stopped; for example sync on, loaded and stopped gives false.
            e.CanExecute = crPlayerController?.isLoadedAndNotStopped == true;
        }

        internal void SetMarkOut_Compar_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Same rule as SetMarkIn_Compar: this command is enabled only while sync is on.
            if (crPlayerController?.MediaMatch_SyncEnable != true)
            {
                e.CanExecute = false;
                return;
            }
            // For a bool?, 'is true' and '== true' give the same result. Both treat null as false.
            e.CanExecute = crPlayerController?.isLoadedAndNotStopped is true;
        }

        /// <summary>
        /// No sync check: play/pause on the result player is available whenever it is loaded,
        /// whatever MediaMatch_SyncEnable says.
        /// </summary>
        internal void PlayPause_Compar_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = crPlayerController?.isLoaded == true;
        }

        /// <summary>
        /// Needs a result player that is loaded and not stopped; with no player the comparison
        /// yields false.
        /// </summary>
        internal void Stop_Compar_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = crPlayerController?.isLoadedAndNotStopped == true;
        }

        /// <summary>
        /// Needs both isLoadedAndNotStopped and isLoadedAndNotPlaying, so the combined rewind/step
        /// is offered on the result player only when it is not playing.
        /// </summary>
        internal void RewindOrStepRewind_Compar_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = crPlayerController?.isLoadedAndNotStopped == true && crPlayerController?.isLoadedAndNotPlaying is true;
        }

        internal void ForwardOrStepForward_Compar_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = crPlayerController?.isLoadedAndNotStopped == true && crPlayerController?.isLoadedAndNotPlaying is true;
        }

        /// <summary>
        /// Same condition as Stop_Compar_CanExecute.
        /// </summary>
        internal void SeekToTimecode_Compar_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = crPlayerController?.isLoadedAndNotStopped == true;
        }

        /// <summary>
        /// Always enabled, with no license or load check. Previous and Next are the playlist
        /// commands that check the PLAYLIST flag.
        /// </summary>
        internal void TogglePlaylistMode_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        internal void SetPlaylistMode_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// isLoaded alone, matching ResetMarkers_Executed.
        /// </summary>
        internal void ResetMarkers_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = axPlayerController.isLoaded;
        }

        /// <summary>
        /// The seek dialog is offered only on loaded, not-stopped media.
        /// </summary>
        internal void SeekToTimecode_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = axPlayerController.isLoadedAndNotStopped;
        }

        internal void EnableRemoteControl_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Slow mode can be toggled whenever media is loaded.
        /// </summary>
        internal void ToggleSlowMode_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = axPlayerController.isLoaded;
        }

        /// <summary>
        /// Needs the SCALING license flag and loaded media. &amp;&amp; short-circuits, so isLoaded
        /// is not read when the flag is missing.
        /// </summary>
        internal void VideoScaling_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CommonControls.Code.MainPlayer.Applications.LicenseMgr.Instance().HasFlag(CommonClass.Applications.LicenseFlag.SCALING)
                 && axPlayerController.isLoaded;
        }

        /// <summary>
        /// Disabled when IsNullOrEmpty reports the marker collection empty, or when the media is
        /// stopped or not loaded.
        /// </summary>
        internal void GoToMarker_OnPrevPosition_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = axPlayerController.isLoadedAndNotStopped && !axPlayerController.markers.IsNullOrEmpty();
        }

        internal void GoToMarker_OnNextPosition_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = axPlayerController.isLoadedAndNotStopped && !axPlayerController.markers.IsNullOrEmpty();
        }



        /// <summary>
        /// Every _Source1 gate starts this way. If the result player exists with
        /// MediaMatch_SyncEnable true, the command is disabled; otherwise the unsuffixed rule
        /// applies. With no result player, null is true evaluates false, so the gate never blocks.
        /// </summary>
        internal void Pause_Source1_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Example: sync on disables this even while the main player is playing. With a null
            // result player the check falls through to the loaded-and-playing test.
            if (crPlayerController?.MediaMatch_SyncEnable is true)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = axPlayerController.isLoaded && axPlayerController.isPlaying;
        }

        /// <summary>
        /// Same call as Pause_Executed; only the CanExecute gate differs.
        /// </summary>
        internal void Pause_Source1_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.Pause();
            e.Handled = true;
        }

        /// <summary>
        /// isLoaded only. There is no playlist fallback for this variant, so it stays disabled with
        /// nothing loaded even when the playlist has entries.
        /// </summary>
        internal void Play_Source1_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (crPlayerController?.MediaMatch_SyncEnable is true)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = axPlayerController.isLoaded;
        }

        /// <summary>
        /// Unlike Play_Executed, nothing is played when media is not loaded.
        /// </summary>
        internal void Play_Source1_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (axPlayerController.isLoaded)
                axPlayerController.Play(1, 1, false);
            e.Handled = true;
        }

        /// <summary>
        /// Not synced, then loaded and not stopped.
        /// </summary>
        internal void Stop_Source1_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (crPlayerController?.MediaMatch_SyncEnable is true)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = axPlayerController.isLoadedAndNotStopped;
        }

        internal void Stop_Source1_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.Stop();
            e.Handled = true;
        }

        /// <summary>
        /// Not synced, then isLoaded. The handler below toggles only when loaded and never falls
        /// back to the playlist.
        /// </summary>
        internal void PlayPause_Source1_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (crPlayerController?.MediaMatch_SyncEnable is true)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = axPlayerController.isLoaded;
        }

        /// <summary>
        /// With no media loaded this only marks the event handled.
        /// </summary>
        internal void PlayPause_Source1_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (axPlayerController.isLoaded)
                axPlayerController.PlayPause();

            e.Handled = true;
        }


        /// <summary>
        /// Adds isLoadedAndNotPlaying to the main rule, so while playing this variant is disabled
        /// although the unsuffixed command is not.
        /// </summary>
        internal void RewindOrStepRewind_Source1_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (crPlayerController?.MediaMatch_SyncEnable is true)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = axPlayerController.isLoadedAndNotStopped && axPlayerController.isLoadedAndNotPlaying;
        }

        /// <summary>
        /// Same controller call as RewindOrStepRewind_Executed.
        /// </summary>
        internal void RewindOrStepRewind_Source1_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.RewindOrStepRewind();
            e.Handled = true;
        }

        internal void ForwardOrStepForward_Source1_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (crPlayerController?.MediaMatch_SyncEnable is true)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = axPlayerController.isLoadedAndNotStopped && axPlayerController.isLoadedAndNotPlaying;
        }

        internal void ForwardOrStepForward_Source1_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.ForwardOrStepForward();
            e.Handled = true;
        }

        /// <summary>
        /// Step gates in this set all reduce to: not synced, then loaded and not stopped.
        /// </summary>
        internal void StepRewind_Source1_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (crPlayerController?.MediaMatch_SyncEnable is true)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = axPlayerController.isLoadedAndNotStopped;
        }

        internal void StepRewind_Source1_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.StepRewindAuto();
            e.Handled = true;
        }

        internal void StepForward_Source1_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (crPlayerController?.MediaMatch_SyncEnable is true)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = axPlayerController.isLoadedAndNotStopped;
        }

        internal void StepForward_Source1_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.StepForwardAuto();
            e.Handled = true;
        }


        /// <summary>
        /// The custom-step _Source1 gates repeat the same two checks for steps 1 to 3 in both
        /// directions.
        /// </summary>
        internal void StepRewind_Custom1_Source1_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (crPlayerController?.MediaMatch_SyncEnable is true)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = axPlayerController.isLoadedAndNotStopped;
        }

        internal void StepRewind_Custom1_Source1_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.StepRewind_Custom1();
            e.Handled = true;
        }

        internal void StepRewind_Custom2_Source1_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (crPlayerController?.MediaMatch_SyncEnable is true)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = axPlayerController.isLoadedAndNotStopped;
        }

        internal void StepRewind_Custom2_Source1_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.StepRewind_Custom2();
            e.Handled = true;
        }

        internal void StepRewind_Custom3_Source1_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (crPlayerController?.MediaMatch_SyncEnable is true)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = axPlayerController.isLoadedAndNotStopped;
        }

        internal void StepRewind_Custom3_Source1_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.StepRewind_Custom3();
            e.Handled = true;
        }

        internal void StepForward_Custom1_Source1_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (crPlayerController?.MediaMatch_SyncEnable is true)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = axPlayerController.isLoadedAndNotStopped;
        }

        internal void StepForward_Custom1_Source1_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.StepForward_Custom1();
            e.Handled = true;
        }

        internal void StepForward_Custom2_Source1_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (crPlayerController?.MediaMatch_SyncEnable is true)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = axPlayerController.isLoadedAndNotStopped;
        }

        internal void StepForward_Custom2_Source1_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.StepForward_Custom2();
            e.Handled = true;
        }

        internal void StepForward_Custom3_Source1_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (crPlayerController?.MediaMatch_SyncEnable is true)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = axPlayerController.isLoadedAndNotStopped;
        }

        internal void StepForward_Custom3_Source1_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.StepForward_Custom3();
            e.Handled = true;
        }

        /// <summary>
        /// The jump gates follow the same pattern; the Executed handlers call the same controller
        /// methods as the unsuffixed jumps.
        /// </summary>
        internal void JumpToStart_Source1_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (crPlayerController?.MediaMatch_SyncEnable is true)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = axPlayerController.isLoadedAndNotStopped;
        }

        internal void JumpToStart_Source1_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.JumpToStart();
            e.Handled = true;
        }

        internal void JumpToEnd_Source1_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (crPlayerController?.MediaMatch_SyncEnable is true)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = axPlayerController.isLoadedAndNotStopped;
        }

        internal void JumpToEnd_Source1_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.JumpToEnd();
            e.Handled = true;
        }


        /// <summary>
        /// The sync gate is read from the result player while the state check uses the source
        /// player, both through ?.. Example: no result player, source loaded and not stopped gives
        /// true; no source player gives null == true, which is false.
        /// </summary>
        internal void SetMarkIn_CompareSource_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (crPlayerController?.MediaMatch_SyncEnable is true)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = csPlayerController?.isLoadedAndNotStopped == true;
        }

        /// <summary>
        /// No-op when there is no source player; Handled is set regardless.
        /// </summary>
        internal void SetMarkIn_CompareSource_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            csPlayerController?.SetMarkIn();
            e.Handled = true;
        }

        internal void SetMarkOut_CompareSource_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (crPlayerController?.MediaMatch_SyncEnable is true)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = csPlayerController?.isLoadedAndNotStopped == true;
        }

        internal void SetMarkOut_CompareSource_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            csPlayerController?.SetMarkOut();
            e.Handled = true;
        }

        /// <summary>
        /// Needs only a loaded source player, so its markers can be cleared while stopped.
        /// </summary>
        internal void ResetMarkers_CompareSource_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (crPlayerController?.MediaMatch_SyncEnable is true)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = csPlayerController?.isLoaded == true;
        }

        internal void ResetMarkers_CompareSource_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            csPlayerController?.ResetMarkers();
            e.Handled = true;
        }

        /// <summary>
        /// With a null source player the ?. chain yields null before IsNullOrEmpty is called, and
        /// null is false evaluates false, so the command is disabled.
        /// </summary>
        internal void GoToMarker_OnPrevPosition_CompareSource_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (crPlayerController?.MediaMatch_SyncEnable is true)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = csPlayerController?.isLoadedAndNotStopped == true && csPlayerController?.markers.IsNullOrEmpty() is false;
        }

        internal void GoToMarker_OnPrevPosition_CompareSource_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            csPlayerController?.GoToMarker_OnPrevPosition();
            e.Handled = true;
        }

        /// <summary>
        /// Written with '== false' instead of 'is false'; for a bool? the result is the same.
        /// </summary>
        internal void GoToMarker_OnNextPosition_CompareSource_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (crPlayerController?.MediaMatch_SyncEnable is true)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = csPlayerController?.isLoadedAndNotStopped == true && csPlayerController?.markers.IsNullOrEmpty() == false;
        }

        internal void GoToMarker_OnNextPosition_CompareSource_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            csPlayerController?.GoToMarker_OnNextPosition();
            e.Handled = true;
        }

        /// <summary>
        /// Not synced, then the source player must be loaded and isPlaying must be true.
        /// </summary>
        internal void Pause_CompareSource_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (crPlayerController?.MediaMatch_SyncEnable is true)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = csPlayerController?.isLoaded == true && csPlayerController?.isPlaying == true;
        }

        /// <summary>
        /// Rechecks isLoaded before calling Pause, reading csPlayerController twice; the main
        /// Pause_Executed has no such check.
        /// </summary>
        internal void Pause_CompareSource_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (csPlayerController?.isLoaded == true)
                csPlayerController.Pause();
            e.Handled = true;
        }

        internal void Play_CompareSource_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (crPlayerController?.MediaMatch_SyncEnable is true)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = csPlayerController?.isLoaded == true;
        }

        /// <summary>
        /// Plays the source player with the same arguments as the main Play, and has no playlist
        /// fallback.
        /// </summary>
        internal void Play_CompareSource_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (csPlayerController?.isLoaded == true)
                csPlayerController.Play(1, 1, false);
            e.Handled = true;
        }

        /// <summary>
        /// isLoaded only, matching the guard in the handler below.
        /// </summary>
        internal void PlayPause_CompareSource_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (crPlayerController?.MediaMatch_SyncEnable is true)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = csPlayerController?.isLoaded == true;
        }

        internal void PlayPause_CompareSource_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (csPlayerController?.isLoaded == true)
                csPlayerController.PlayPause();

            e.Handled = true;
        }

        /// <summary>
        /// Not synced, then loaded and not stopped.
        /// </summary>
        internal void Stop_CompareSource_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (crPlayerController?.MediaMatch_SyncEnable is true)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = csPlayerController?.isLoadedAndNotStopped == true;
        }

        internal void Stop_CompareSource_Executed(object sender, ExecutedRoutedEventArgs e)
        {

            csPlayerController?.Stop();
            e.Handled = true;
        }

        /// <summary>
        /// As for the other combined variants, the source player must also not be playing.
        /// </summary>
        internal void RewindOrStepRewind_CompareSource_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (crPlayerController?.MediaMatch_SyncEnable is true)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = csPlayerController?.isLoadedAndNotStopped == true && csPlayerController?.isLoadedAndNotPlaying == true;
        }

        internal void RewindOrStepRewind_CompareSource_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            csPlayerController?.RewindOrStepRewind();
            e.Handled = true;
        }

        internal void ForwardOrStepForward_CompareSource_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (crPlayerController?.MediaMatch_SyncEnable is true)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = csPlayerController?.isLoadedAndNotStopped == true && csPlayerController?.isLoadedAndNotPlaying == true;
        }

        internal void ForwardOrStepForward_CompareSource_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            csPlayerController?.ForwardOrStepForward();

            e.Handled = true;
        }

        /// <summary>
        /// The remaining source-player step, custom-step and jump gates all use the not-synced,
        /// loaded-and-not-stopped rule.
        /// </summary>
        internal void StepRewind_CompareSource_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (crPlayerController?.MediaMatch_SyncEnable is true)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = csPlayerController?.isLoadedAndNotStopped == true;
        }


        internal void StepRewind_CompareSource_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            csPlayerController?.StepRewindAuto();
            e.Handled = true;
        }

        internal void StepForward_CompareSource_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (crPlayerController?.MediaMatch_SyncEnable is true)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = csPlayerController?.isLoadedAndNotStopped == true;
        }

        internal void StepForward_CompareSource_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            csPlayerController?.StepForwardAuto();
            e.Handled = true;
        }

        /// <summary>
        /// Custom steps 1 to 3 on the source player call the source controller's own
        /// StepRewind_CustomN and StepForward_CustomN.
        /// </summary>
        internal void StepRewind_Custom1_CompareSource_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (crPlayerController?.MediaMatch_SyncEnable is true)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = csPlayerController?.isLoadedAndNotStopped == true;
        }

        internal void StepRewind_Custom1_CompareSource_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            csPlayerController?.StepRewind_Custom1();
            e.Handled = true;
        }

        internal void StepRewind_Custom2_CompareSource_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (crPlayerController?.MediaMatch_SyncEnable is true)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = csPlayerController?.isLoadedAndNotStopped == true;
        }

        internal void StepRewind_Custom2_CompareSource_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            csPlayerController?.StepRewind_Custom2();
            e.Handled = true;
        }

        internal void StepRewind_Custom3_CompareSource_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (crPlayerController?.MediaMatch_SyncEnable is true)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = csPlayerController?.isLoadedAndNotStopped == true;
        }

        internal void StepRewind_Custom3_CompareSource_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            csPlayerController?.StepRewind_Custom3();
            e.Handled = true;
        }

        internal void StepForward_Custom1_CompareSource_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (crPlayerController?.MediaMatch_SyncEnable is true)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = csPlayerController?.isLoadedAndNotStopped == true;
        }

        internal void StepForward_Custom1_CompareSource_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            csPlayerController?.StepForward_Custom1();
            e.Handled = true;
        }

        internal void StepForward_Custom2_CompareSource_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (crPlayerController?.MediaMatch_SyncEnable is true)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = csPlayerController?.isLoadedAndNotStopped == true;
        }

        internal void StepForward_Custom2_CompareSource_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            csPlayerController?.StepForward_Custom2();
            e.Handled = true;
        }

        internal void StepForward_Custom3_CompareSource_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (crPlayerController?.MediaMatch_SyncEnable is true)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = csPlayerController?.isLoadedAndNotStopped == true;
        }

        internal void StepForward_Custom3_CompareSource_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            csPlayerController?.StepForward_Custom3();
            e.Handled = true;
        }

        /// <summary>
        /// Jumps on the source player; each is a no-op if the player has gone by the time it
        /// executes.
        /// </summary>
        internal void JumpToStart_CompareSource_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (crPlayerController?.MediaMatch_SyncEnable is true)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = csPlayerController?.isLoadedAndNotStopped == true;
        }

        internal void JumpToStart_CompareSource_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            csPlayerController?.JumpToStart();
            e.Handled = true;
        }

        internal void JumpToEnd_CompareSource_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (crPlayerController?.MediaMatch_SyncEnable is true)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = csPlayerController?.isLoadedAndNotStopped == true;
        }

        internal void JumpToEnd_CompareSource_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            csPlayerController?.JumpToEnd();
            e.Handled = true;
        }

        /// <summary>
        /// Same gate as the step commands in this set.
        /// </summary>
        internal void SeekToTimecode_CompareSource_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (crPlayerController?.MediaMatch_SyncEnable is true)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = csPlayerController?.isLoadedAndNotStopped == true;
        }

        /// <summary>
        /// Opens the source player's position search dialog.
        /// </summary>
        internal void SeekToTimecode_CompareSource_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            csPlayerController?.OpenPositionSearchDialog();
            e.Handled = true;
        }
        #endregion

        #region PropertyChanged
        /// <summary>
        /// The field: target puts NonSerialized on the compiler-generated backing field of the
        /// event, so binary serialization skips the subscribers.
        /// </summary>
        [field:NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The property setters call this with the name supplied by CallerMemberName. Being
        /// virtual, it can be overridden by a subclass.
        /// </summary>
        public virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The delegate is copied to a local before the null check, so an unsubscribe between
            // the check and the call cannot lead to invoking null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion//PropertyChanged
    }
}
