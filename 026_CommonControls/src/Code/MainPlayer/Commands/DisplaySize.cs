/*
 * Builds the display-size commands of the main player as WPF routed UI commands: aspect-ratio
 * choices, zoom levels, full screen on the default, a chosen or a numbered monitor, and a
 * full-screen-window toggle. Static templates carry each command's text, name and any default key
 * gesture (F7, F9, Ctrl+Shift+1 to 8, F11). The constructor runs every template through CmdCopy
 * and stores the result in an instance property that raises PropertyChanged. InitCommandBinding
 * then pairs those instance commands with handlers that call the shared AXPlayerController, so the
 * constructor must have filled the properties first. GetShortcutKeysEditableCommands lists the
 * commands whose keys may be edited.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;
using CommonControls.Code.MainPlayer.Data;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using CommonControls.resources;

namespace CommonControls.Code.MainPlayer.Commands
{
    public class DisplaySize : CommandBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Player controller that every Executed handler and FullScreen_CanExecute calls into; it
        /// is set once in the constructor and never replaced.
        /// </summary>
        AXPlayerController axPlayerController;

        /// <summary>
        /// Backing fields for the instance commands below; they stay null until the constructor
        /// assigns them through the property setters.
        /// </summary>
        private RoutedUICommand RoutedUICommand_Auto;
        private RoutedUICommand RoutedUICommand_AspectRatio_FileHeader;
        private RoutedUICommand RoutedUICommand_AspectRatio_Actual;
        private RoutedUICommand RoutedUICommand_AspectRatio_4_3;
        private RoutedUICommand RoutedUICommand_AspectRatio_14_9;
        private RoutedUICommand RoutedUICommand_AspectRatio_16_9;
        private RoutedUICommand RoutedUICommand_AspectRatio_21_9;
        private RoutedUICommand RoutedUICommand_Zoom_Fit;
        private RoutedUICommand RoutedUICommand_Zoom_25;
        private RoutedUICommand RoutedUICommand_Zoom_50;
        private RoutedUICommand RoutedUICommand_Zoom_75;
        private RoutedUICommand RoutedUICommand_Zoom_100;
        private RoutedUICommand RoutedUICommand_Zoom_150;
        private RoutedUICommand RoutedUICommand_Zoom_200;
        private RoutedUICommand RoutedUICommand_Zoom_300;
        private RoutedUICommand RoutedUICommand_Zoom_400;
        private RoutedUICommand RoutedUICommand_FullScreenOnDefaultMonitor;
        private RoutedUICommand RoutedUICommand_FullScreenOnSpecificMonitor;
        private RoutedUICommand RoutedUICommand_FullScreenOnMonitor1;
        private RoutedUICommand RoutedUICommand_FullScreenOnMonitor2;
        private RoutedUICommand RoutedUICommand_FullScreenOnMonitor3;
        private RoutedUICommand RoutedUICommand_FullScreenOnMonitor4;
        private RoutedUICommand RoutedUICommand_FullScreenOnMonitor5;
        private RoutedUICommand RoutedUICommand_FullScreenOnMonitor6;
        private RoutedUICommand RoutedUICommand_FullScreenOnMonitor7;
        private RoutedUICommand RoutedUICommand_FullScreenOnMonitor8;
        private RoutedUICommand RoutedUICommand_ToggleFullScreenWindowMode;

        #region Commands
        // ==============================
        // Properties
        // ==============================
        #region Properties
        public static readonly RoutedUICommand cmd_Auto = new RoutedUICommand(Strings.AutoSize, "SizeAuto", typeof(DisplaySize), new InputGestureCollection(new List<InputGesture>()
                {
                    new KeyGesture(Key.F7)
                }));
        /// <summary>
        /// Passing the resource key through nameof together with typeof(Strings) means renaming the
        /// Strings entry breaks the build instead of silently breaking the lookup.
        /// </summary>
        [CommandBase.CommandFullNameAttribute(nameof(Strings.CommandFullName_DisplaySize_Auto), typeof(Strings))]
        public RoutedUICommand Auto
        {
            // Returns the per-instance command, not the static cmd_Auto template; bindings and
            // shortcut editing work on this instance.
            get { return RoutedUICommand_Auto; }
            set
            {
                // RoutedUICommand has no == overload, so this is a reference check: assigning the
                // same object again raises no PropertyChanged.
                if (RoutedUICommand_Auto == value) return;
                RoutedUICommand_Auto = value;
                // The name is a literal, so renaming the property also needs this string changed
                // or bound views will not refresh.
                OnPropertyChanged("Auto");
            }
        }

        /// <summary>
        /// A static initializer runs once per type, so Strings.FileAspect is read when the type is
        /// first used and the text keeps that culture. This template has no gesture collection, so
        /// it starts without a default key.
        /// </summary>
        public static readonly RoutedUICommand cmd_AspectRatio_FileHeader = new RoutedUICommand(Strings.FileAspect, "AspectRatio_FileHeader", typeof(DisplaySize));
        [CommandBase.CommandFullNameAttribute(nameof(Strings.CommandFullName_DisplaySize_FileHeader), typeof(Strings))]
        public RoutedUICommand AspectRatio_FileHeader
        {
            get { return RoutedUICommand_AspectRatio_FileHeader; }
            set
            {
                if (RoutedUICommand_AspectRatio_FileHeader == value) return;
                RoutedUICommand_AspectRatio_FileHeader = value;
                OnPropertyChanged("AspectRatio_FileHeader");
            }
        }

        /// <summary>
        /// Template for the actual aspect ratio; like the other aspect and zoom templates it has no
        /// default key gesture.
        /// </summary>
        public static readonly RoutedUICommand cmd_AspectRatio_Actual = new RoutedUICommand(Strings.AspectRatio_Actual, "AspectRatio_Actual", typeof(DisplaySize));
        [CommandBase.CommandFullNameAttribute(nameof(Strings.CommandFullName_DisplaySize_Actual), typeof(Strings))]
        public RoutedUICommand AspectRatio_Actual
        {
            get { return RoutedUICommand_AspectRatio_Actual; }
            set
            {
                if (RoutedUICommand_AspectRatio_Actual == value) return;
                RoutedUICommand_AspectRatio_Actual = value;
                OnPropertyChanged("AspectRatio_Actual");
            }
        }

        /// <summary>
        /// The 4:3 template's handler passes DisplaySize.R4_3 to the controller; the 14:9, 16:9 and
        /// 21:9 entries follow the same pattern with their own enum values.
        /// </summary>
        public static readonly RoutedUICommand cmd_AspectRatio_4_3 = new RoutedUICommand(Strings.Ratio_4_3, "AspectRatio_4_3", typeof(DisplaySize));
        [CommandBase.CommandFullNameAttribute(nameof(Strings.CommandFullName_DisplaySize_4_3), typeof(Strings))]
        public RoutedUICommand AspectRatio_4_3
        {
            get { return RoutedUICommand_AspectRatio_4_3; }
            set
            {
                if (RoutedUICommand_AspectRatio_4_3 == value) return;
                RoutedUICommand_AspectRatio_4_3 = value;
                OnPropertyChanged("AspectRatio_4_3");
            }
        }

        public static readonly RoutedUICommand cmd_AspectRatio_14_9 = new RoutedUICommand(Strings.Ratio_14_9, "AspectRatio_14_9", typeof(DisplaySize));
        [CommandBase.CommandFullNameAttribute(nameof(Strings.CommandFullName_DisplaySize_14_9), typeof(Strings))]
        public RoutedUICommand AspectRatio_14_9
        {
            get { return RoutedUICommand_AspectRatio_14_9; }
            set
            {
                if (RoutedUICommand_AspectRatio_14_9 == value) return;
                RoutedUICommand_AspectRatio_14_9 = value;
                OnPropertyChanged("AspectRatio_14_9");
            }
        }

        public static readonly RoutedUICommand cmd_AspectRatio_16_9 = new RoutedUICommand(Strings.Ratio_16_9, "AspectRatio_16_9", typeof(DisplaySize));
        [CommandBase.CommandFullNameAttribute(nameof(Strings.CommandFullName_DisplaySize_16_9), typeof(Strings))]
        public RoutedUICommand AspectRatio_16_9
        {
            get { return RoutedUICommand_AspectRatio_16_9; }
            set
            {
                if (RoutedUICommand_AspectRatio_16_9 == value) return;
                RoutedUICommand_AspectRatio_16_9 = value;
                OnPropertyChanged("AspectRatio_16_9");
            }
        }

        public static readonly RoutedUICommand cmd_AspectRatio_21_9 = new RoutedUICommand(Strings.Ratio_21_9, "AspectRatio_21_9", typeof(DisplaySize));
        [CommandBase.CommandFullNameAttribute(nameof(Strings.CommandFullName_DisplaySize_21_9), typeof(Strings))]
        public RoutedUICommand AspectRatio_21_9
        {
            get { return RoutedUICommand_AspectRatio_21_9; }
            set
            {
                if (RoutedUICommand_AspectRatio_21_9 == value) return;
                RoutedUICommand_AspectRatio_21_9 = value;
                OnPropertyChanged("AspectRatio_21_9");
            }
        }

        /// <summary>
        /// Fit-to-window is the one zoom entry not tied to a percentage; its handler sends
        /// DisplaySizeZoom.FIT.
        /// </summary>
        public static readonly RoutedUICommand cmd_Zoom_Fit = new RoutedUICommand(Strings.FitToWindow, "Zoom_Fit", typeof(DisplaySize));
        [CommandBase.CommandFullNameAttribute(nameof(Strings.CommandFullName_DisplaySize_Zoom_Fit), typeof(Strings))]
        public RoutedUICommand Zoom_Fit
        {
            get { return RoutedUICommand_Zoom_Fit; }
            set
            {
                if (RoutedUICommand_Zoom_Fit == value) return;
                RoutedUICommand_Zoom_Fit = value;
                OnPropertyChanged("Zoom_Fit");
            }
        }

        /// <summary>
        /// The percentage zoom templates (25 to 400) map one to one onto the P25 to P400 values in
        /// the Executed handlers further down.
        /// </summary>
        public static readonly RoutedUICommand cmd_Zoom_25 = new RoutedUICommand(Strings.Percent25, "Zoom_25", typeof(DisplaySize));
        [CommandBase.CommandFullNameAttribute(nameof(Strings.CommandFullName_DisplaySize_Zoom_25), typeof(Strings))]
        public RoutedUICommand Zoom_25
        {
            get { return RoutedUICommand_Zoom_25; }
            set
            {
                if (RoutedUICommand_Zoom_25 == value) return;
                RoutedUICommand_Zoom_25 = value;
                OnPropertyChanged("Zoom_25");
            }
        }

        public static readonly RoutedUICommand cmd_Zoom_50 = new RoutedUICommand(Strings.Percent50, "Zoom_50", typeof(DisplaySize));
        [CommandBase.CommandFullNameAttribute(nameof(Strings.CommandFullName_DisplaySize_Zoom_50), typeof(Strings))]
        public RoutedUICommand Zoom_50
        {
            get { return RoutedUICommand_Zoom_50; }
            set
            {
                if (RoutedUICommand_Zoom_50 == value) return;
                RoutedUICommand_Zoom_50 = value;
                OnPropertyChanged("Zoom_50");
            }
        }

        public static readonly RoutedUICommand cmd_Zoom_75 = new RoutedUICommand(Strings.Percent75, "Zoom_75", typeof(DisplaySize));
        [CommandBase.CommandFullNameAttribute(nameof(Strings.CommandFullName_DisplaySize_Zoom_75), typeof(Strings))]
        public RoutedUICommand Zoom_75
        {
            get { return RoutedUICommand_Zoom_75; }
            set
            {
                if (RoutedUICommand_Zoom_75 == value) return;
                RoutedUICommand_Zoom_75 = value;
                OnPropertyChanged("Zoom_75");
            }
        }

        public static readonly RoutedUICommand cmd_Zoom_100 = new RoutedUICommand(Strings.Percent100, "Zoom_100", typeof(DisplaySize));
        [CommandBase.CommandFullNameAttribute(nameof(Strings.CommandFullName_DisplaySize_Zoom_100), typeof(Strings))]
        public RoutedUICommand Zoom_100
        {
            get { return RoutedUICommand_Zoom_100; }
            set
            {
                if (RoutedUICommand_Zoom_100 == value) return;
                RoutedUICommand_Zoom_100 = value;
                OnPropertyChanged("Zoom_100");
            }
        }

        public static readonly RoutedUICommand cmd_Zoom_150 = new RoutedUICommand(Strings.Percent150, "Zoom_150", typeof(DisplaySize));
        [CommandBase.CommandFullNameAttribute(nameof(Strings.CommandFullName_DisplaySize_Zoom_150), typeof(Strings))]
        public RoutedUICommand Zoom_150
        {
            get { return RoutedUICommand_Zoom_150; }
            set
            {
                if (RoutedUICommand_Zoom_150 == value) return;
                RoutedUICommand_Zoom_150 = value;
                OnPropertyChanged("Zoom_150");
            }
        }

        public static readonly RoutedUICommand cmd_Zoom_200 = new RoutedUICommand(Strings.Percent200, "Zoom_200", typeof(DisplaySize));
        [CommandBase.CommandFullNameAttribute(nameof(Strings.CommandFullName_DisplaySize_Zoom_200), typeof(Strings))]
        public RoutedUICommand Zoom_200
        {
            get { return RoutedUICommand_Zoom_200; }
            set
            {
                if (RoutedUICommand_Zoom_200 == value) return;
                RoutedUICommand_Zoom_200 = value;
                OnPropertyChanged("Zoom_200");
            }
        }

        public static readonly RoutedUICommand cmd_Zoom_300 = new RoutedUICommand(Strings.Percent300, "Zoom_300", typeof(DisplaySize));
        [CommandBase.CommandFullNameAttribute(nameof(Strings.CommandFullName_DisplaySize_Zoom_300), typeof(Strings))]
        public RoutedUICommand Zoom_300
        {
            get { return RoutedUICommand_Zoom_300; }
            set
            {
                if (RoutedUICommand_Zoom_300 == value) return;
                RoutedUICommand_Zoom_300 = value;
                OnPropertyChanged("Zoom_300");
            }
        }

        public static readonly RoutedUICommand cmd_Zoom_400 = new RoutedUICommand(Strings.Percent400, "Zoom_400", typeof(DisplaySize));
        [CommandBase.CommandFullNameAttribute(nameof(Strings.CommandFullName_DisplaySize_Zoom_400), typeof(Strings))]
        public RoutedUICommand Zoom_400
        {
            get { return RoutedUICommand_Zoom_400; }
            set
            {
                if (RoutedUICommand_Zoom_400 == value) return;
                RoutedUICommand_Zoom_400 = value;
                OnPropertyChanged("Zoom_400");
            }
        }

        /// <summary>
        /// F9 is the default key for full screen on the default monitor. Its binding uses
        /// FullScreen_CanExecute, so the key does nothing while no media is loaded or playback is
        /// stopped.
        /// </summary>
        public static readonly RoutedUICommand cmd_FullScreenOnDefaultMonitor = new RoutedUICommand(Strings.DefaultMonitor, "FullScreenOnDefaultMonitor", typeof(DisplaySize), new InputGestureCollection(new List<InputGesture>()
                {
                    new KeyGesture(Key.F9)
                }));
        [CommandBase.CommandFullNameAttribute(nameof(Strings.CommandFullName_DisplaySize_FullScreen_DefaultMonitor), typeof(Strings))]
        public RoutedUICommand FullScreenOnDefaultMonitor
        {
            get { return RoutedUICommand_FullScreenOnDefaultMonitor; }
            set
            {
                if (RoutedUICommand_FullScreenOnDefaultMonitor == value) return;
                RoutedUICommand_FullScreenOnDefaultMonitor = value;
                OnPropertyChanged("FullScreenOnDefaultMonitor");
            }
        }

        /// <summary>
        /// Unlike its neighbours, this command has no CommandFullNameAttribute and is not yielded
        /// by GetShortcutKeysEditableCommands. It needs an int CommandParameter naming the screen
        /// adapter.
        /// </summary>
        public static readonly RoutedUICommand cmd_FullScreenOnSpecificMonitor = new RoutedUICommand(Strings.FullScreen, "FullScreenOnSpecificMonitor", typeof(DisplaySize));
        public RoutedUICommand FullScreenOnSpecificMonitor
        {
            get { return RoutedUICommand_FullScreenOnSpecificMonitor; }
            set
            {
                if (RoutedUICommand_FullScreenOnSpecificMonitor == value) return;
                RoutedUICommand_FullScreenOnSpecificMonitor = value;
                OnPropertyChanged("FullScreenOnSpecificMonitor");
            }
        }

        /// <summary>
        /// The text is MonitorOnNumber formatted with 1. Key.D1 is the top-row digit key, not the
        /// numeric keypad, so the default is Ctrl+Shift+1 on the main keys. Monitors 2 to 8 repeat
        /// this with their own digit.
        /// </summary>
        public static readonly RoutedUICommand cmd_FullScreenOnMonitor1 = new RoutedUICommand(string.Format(Strings.MonitorOnNumber, 1), "FullScreenOnMonitor1", typeof(DisplaySize), new InputGestureCollection(new List<InputGesture>()
                {
                    new KeyGesture(Key.D1, ModifierKeys.Control | ModifierKeys.Shift)
                }));
        [CommandBase.CommandFullNameAttribute(nameof(Strings.CommandFullName_DisplaySize_FullScreen_Monitor1), typeof(Strings))]
        public RoutedUICommand FullScreenOnMonitor1
        {
            get { return RoutedUICommand_FullScreenOnMonitor1; }
            set
            {
                if (RoutedUICommand_FullScreenOnMonitor1 == value) return;
                RoutedUICommand_FullScreenOnMonitor1 = value;
                OnPropertyChanged("FullScreenOnMonitor1");
            }
        }

        public static readonly RoutedUICommand cmd_FullScreenOnMonitor2 = new RoutedUICommand(string.Format(Strings.MonitorOnNumber, 2), "FullScreenOnMonitor2", typeof(DisplaySize), new InputGestureCollection(new List<InputGesture>()
                {
                    new KeyGesture(Key.D2, ModifierKeys.Control | ModifierKeys.Shift)
                }));
        [CommandBase.CommandFullNameAttribute(nameof(Strings.CommandFullName_DisplaySize_FullScreen_Monitor2), typeof(Strings))]
        public RoutedUICommand FullScreenOnMonitor2
        {
            get { return RoutedUICommand_FullScreenOnMonitor2; }
            set
            {
                if (RoutedUICommand_FullScreenOnMonitor2 == value) return;
                RoutedUICommand_FullScreenOnMonitor2 = value;
                OnPropertyChanged("FullScreenOnMonitor2");
            }
        }

        public static readonly RoutedUICommand cmd_FullScreenOnMonitor3 = new RoutedUICommand(string.Format(Strings.MonitorOnNumber, 3), "FullScreenOnMonitor3", typeof(DisplaySize), new InputGestureCollection(new List<InputGesture>()
                {
                    new KeyGesture(Key.D3, ModifierKeys.Control | ModifierKeys.Shift)
                }));
        [CommandBase.CommandFullNameAttribute(nameof(Strings.CommandFullName_DisplaySize_FullScreen_Monitor3), typeof(Strings))]
        public RoutedUICommand FullScreenOnMonitor3
        {
            get { return RoutedUICommand_FullScreenOnMonitor3; }
            set
            {
                if (RoutedUICommand_FullScreenOnMonitor3 == value) return;
                RoutedUICommand_FullScreenOnMonitor3 = value;
                OnPropertyChanged("FullScreenOnMonitor3");
            }
        }

        public static readonly RoutedUICommand cmd_FullScreenOnMonitor4 = new RoutedUICommand(string.Format(Strings.MonitorOnNumber, 4), "FullScreenOnMonitor4", typeof(DisplaySize), new InputGestureCollection(new List<InputGesture>()
                {
                    new KeyGesture(Key.D4, ModifierKeys.Control | ModifierKeys.Shift)
                }));
        [CommandBase.CommandFullNameAttribute(nameof(Strings.CommandFullName_DisplaySize_FullScreen_Monitor4), typeof(Strings))]
        public RoutedUICommand FullScreenOnMonitor4
        {
            get { return RoutedUICommand_FullScreenOnMonitor4; }
            set
            {
                if (RoutedUICommand_FullScreenOnMonitor4 == value) return;
                RoutedUICommand_FullScreenOnMonitor4 = value;
                OnPropertyChanged("FullScreenOnMonitor4");
            }
        }

        public static readonly RoutedUICommand cmd_FullScreenOnMonitor5 = new RoutedUICommand(string.Format(Strings.MonitorOnNumber, 5), "FullScreenOnMonitor5", typeof(DisplaySize), new InputGestureCollection(new List<InputGesture>()
                {
                    new KeyGesture(Key.D5, ModifierKeys.Control | ModifierKeys.Shift)
                }));
        [CommandBase.CommandFullNameAttribute(nameof(Strings.CommandFullName_DisplaySize_FullScreen_Monitor5), typeof(Strings))]
        public RoutedUICommand FullScreenOnMonitor5
        {
            get { return RoutedUICommand_FullScreenOnMonitor5; }
            set
            {
                if (RoutedUICommand_FullScreenOnMonitor5 == value) return;
                RoutedUICommand_FullScreenOnMonitor5 = value;
                OnPropertyChanged("FullScreenOnMonitor5");
            }
        }

        public static readonly RoutedUICommand cmd_FullScreenOnMonitor6 = new RoutedUICommand(string.Format(Strings.MonitorOnNumber, 6), "FullScreenOnMonitor6", typeof(DisplaySize), new InputGestureCollection(new List<InputGesture>()
                {
                    new KeyGesture(Key.D6, ModifierKeys.Control | ModifierKeys.Shift)
                }));
        [CommandBase.CommandFullNameAttribute(nameof(Strings.CommandFullName_DisplaySize_FullScreen_Monitor6), typeof(Strings))]
        public RoutedUICommand FullScreenOnMonitor6
        {
            get { return RoutedUICommand_FullScreenOnMonitor6; }
            set
            {
                if (RoutedUICommand_FullScreenOnMonitor6 == value) return;
                RoutedUICommand_FullScreenOnMonitor6 = value;
                OnPropertyChanged("FullScreenOnMonitor6");
            }
        }

        public static readonly RoutedUICommand cmd_FullScreenOnMonitor7 = new RoutedUICommand(string.Format(Strings.MonitorOnNumber, 7), "FullScreenOnMonitor7", typeof(DisplaySize), new InputGestureCollection(new List<InputGesture>()
                {
                    new KeyGesture(Key.D7, ModifierKeys.Control | ModifierKeys.Shift)
                }));
        [CommandBase.CommandFullNameAttribute(nameof(Strings.CommandFullName_DisplaySize_FullScreen_Monitor7), typeof(Strings))]
        public RoutedUICommand FullScreenOnMonitor7
        {
            get { return RoutedUICommand_FullScreenOnMonitor7; }
            set
            {
                if (RoutedUICommand_FullScreenOnMonitor7 == value) return;
                RoutedUICommand_FullScreenOnMonitor7 = value;
                OnPropertyChanged("FullScreenOnMonitor7");
            }
        }

        public static readonly RoutedUICommand cmd_FullScreenOnMonitor8 = new RoutedUICommand(string.Format(Strings.MonitorOnNumber, 8), "FullScreenOnMonitor8", typeof(DisplaySize), new InputGestureCollection(new List<InputGesture>()
                {
                    new KeyGesture(Key.D8, ModifierKeys.Control | ModifierKeys.Shift)
                }));
        [CommandBase.CommandFullNameAttribute(nameof(Strings.CommandFullName_DisplaySize_FullScreen_Monitor8), typeof(Strings))]
        public RoutedUICommand FullScreenOnMonitor8
        {
            get { return RoutedUICommand_FullScreenOnMonitor8; }
            set
            {
                if (RoutedUICommand_FullScreenOnMonitor8 == value) return;
                RoutedUICommand_FullScreenOnMonitor8 = value;
                OnPropertyChanged("FullScreenOnMonitor8");
            }
        }
        /// <summary>
        /// The order here sets the adapter index: InitCommandBinding counts from 0 while it walks
        /// this sequence, so Monitor1 maps to adapter 0 and Monitor8 to adapter 7. The iterator
        /// reads the properties each time it is enumerated, so it reflects their current values.
        /// </summary>
        public IEnumerable<RoutedUICommand> FullScreenOnMonitorList
        {
            get
            {
                yield return FullScreenOnMonitor1;
                yield return FullScreenOnMonitor2;
                yield return FullScreenOnMonitor3;
                yield return FullScreenOnMonitor4;
                yield return FullScreenOnMonitor5;
                yield return FullScreenOnMonitor6;
                yield return FullScreenOnMonitor7;
                yield return FullScreenOnMonitor8;
            }
        }
        
        /// <summary>
        /// F11 is the default key. Its binding has no CanExecute handler, so unlike the monitor
        /// full-screen commands it is not gated on playback state.
        /// </summary>
        public static readonly RoutedUICommand cmd_ToggleFullScreenWindowMode = new RoutedUICommand(Strings.FullScreenWindowMode, "ToggleFullScreenWindowMode", typeof(DisplaySize), new InputGestureCollection(new List<InputGesture>()
                {
                    new KeyGesture(Key.F11)
                }));
        [CommandBase.CommandFullNameAttribute(nameof(Strings.CommandFullName_DisplaySize_ToggleFullScreenWindowMode), typeof(Strings))]
        public RoutedUICommand ToggleFullScreenWindowMode
        {
            get { return RoutedUICommand_ToggleFullScreenWindowMode; }
            set
            {
                if (RoutedUICommand_ToggleFullScreenWindowMode == value) return;
                RoutedUICommand_ToggleFullScreenWindowMode = value;
                OnPropertyChanged("ToggleFullScreenWindowMode");
            }
        }

        #endregion //Properties
        #endregion //Commands

        #region Event members
        /// <summary>
        /// The field: target puts NonSerialized on the compiler-generated delegate field behind the
        /// event, so subscribers are not serialized with the object.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copying the delegate into a local before the null check means a subscriber removed
        /// between the check and the call cannot cause a null invocation.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion //Event members

        #region Constructors
        /// <summary>
        /// Fills every command property from its static template via CmdCopy. The setters call the
        /// virtual OnPropertyChanged, so an override in a derived class runs here before that
        /// class's own constructor body. No subscriber can be attached yet, so the base
        /// implementation raises nothing.
        /// </summary>
        public DisplaySize(AXPlayerController inAXPlayerController)
        {
            // Stored before any binding exists; every handler assumes this is non-null once
            // InitCommandBinding has run.
            axPlayerController = inAXPlayerController;

            // コマンド作成
            this.Auto = CmdCopy(cmd_Auto);
            // Each aspect-ratio property gets its own CmdCopy result; the order of these
            // assignments is free because each one is independent.
            this.AspectRatio_FileHeader = CmdCopy(cmd_AspectRatio_FileHeader);
            this.AspectRatio_Actual = CmdCopy(cmd_AspectRatio_Actual);
            this.AspectRatio_4_3 = CmdCopy(cmd_AspectRatio_4_3);
            this.AspectRatio_14_9 = CmdCopy(cmd_AspectRatio_14_9);
            this.AspectRatio_16_9 = CmdCopy(cmd_AspectRatio_16_9);
            this.AspectRatio_21_9 = CmdCopy(cmd_AspectRatio_21_9);

            // Zoom commands are filled the same way; all nine must be set before
            // InitCommandBinding builds bindings from them.
            this.Zoom_Fit = CmdCopy(cmd_Zoom_Fit);
            this.Zoom_25 = CmdCopy(cmd_Zoom_25);
            this.Zoom_50 = CmdCopy(cmd_Zoom_50);
            this.Zoom_75 = CmdCopy(cmd_Zoom_75);
            this.Zoom_100 = CmdCopy(cmd_Zoom_100);
            this.Zoom_150 = CmdCopy(cmd_Zoom_150);
            this.Zoom_200 = CmdCopy(cmd_Zoom_200);
            this.Zoom_300 = CmdCopy(cmd_Zoom_300);
            this.Zoom_400 = CmdCopy(cmd_Zoom_400);

            // FullScreenOnSpecificMonitor is created even though it is not in the
            // shortcut-editable list, because InitCommandBinding binds it.
            this.FullScreenOnSpecificMonitor = CmdCopy(cmd_FullScreenOnSpecificMonitor);
            this.FullScreenOnDefaultMonitor = CmdCopy(cmd_FullScreenOnDefaultMonitor);
            // These eight assignments feed FullScreenOnMonitorList; a null left here would be
            // yielded by that list and bound as a null command.
            this.FullScreenOnMonitor1 = CmdCopy(cmd_FullScreenOnMonitor1);
            this.FullScreenOnMonitor2 = CmdCopy(cmd_FullScreenOnMonitor2);
            this.FullScreenOnMonitor3 = CmdCopy(cmd_FullScreenOnMonitor3);
            this.FullScreenOnMonitor4 = CmdCopy(cmd_FullScreenOnMonitor4);
            this.FullScreenOnMonitor5 = CmdCopy(cmd_FullScreenOnMonitor5);
            this.FullScreenOnMonitor6 = CmdCopy(cmd_FullScreenOnMonitor6);
            this.FullScreenOnMonitor7 = CmdCopy(cmd_FullScreenOnMonitor7);
            this.FullScreenOnMonitor8 = CmdCopy(cmd_FullScreenOnMonitor8);

            // Last command created; after this line every backing field holds a command.
            this.ToggleFullScreenWindowMode = CmdCopy(cmd_ToggleFullScreenWindowMode);
        }
        #endregion //Constructors

        #region Command methods
        /// <summary>
        /// Yields 26 commands in a fixed order: Auto, the six aspect ratios, the nine zoom entries,
        /// then the window toggle, default monitor and monitors 1 to 8. FullScreenOnSpecificMonitor
        /// is the only instance command left out. The iterator is lazy, so it returns the
        /// properties' values at enumeration time.
        /// </summary>
        public override IEnumerable<RoutedUICommand> GetShortcutKeysEditableCommands()
        {
            yield return Auto;
            yield return AspectRatio_FileHeader;
            yield return AspectRatio_Actual;
            yield return AspectRatio_4_3;
            yield return AspectRatio_14_9;
            yield return AspectRatio_16_9;
            yield return AspectRatio_21_9;

            yield return Zoom_Fit;
            yield return Zoom_25;
            yield return Zoom_50;
            yield return Zoom_75;
            yield return Zoom_100;
            yield return Zoom_150;
            yield return Zoom_200;
            yield return Zoom_300;
            yield return Zoom_400;

            yield return ToggleFullScreenWindowMode;
            yield return FullScreenOnDefaultMonitor;
            yield return FullScreenOnMonitor1;
            yield return FullScreenOnMonitor2;
            yield return FullScreenOnMonitor3;
            yield return FullScreenOnMonitor4;
            yield return FullScreenOnMonitor5;
            yield return FullScreenOnMonitor6;
            yield return FullScreenOnMonitor7;
            yield return FullScreenOnMonitor8;
            yield break;
        }

        /// <summary>
        /// Builds 27 bindings: 19 fixed entries plus one per monitor command. Each binding captures
        /// the command object present now, so replacing a property afterwards does not move its
        /// binding to the new object.
        /// </summary>
        public override void InitCommandBinding()
        {
            // Only the two full-screen entries here supply a CanExecute handler. For the others,
            // WPF treats a binding that has an Executed handler but no CanExecute handler as
            // always executable.
            List<CommandBinding> lst = new List<CommandBinding>
            {
                new CommandBinding(Auto, Auto_Executed),
                new CommandBinding(AspectRatio_FileHeader, AspectRatio_FileHeader_Executed),
                new CommandBinding(AspectRatio_Actual, AspectRatio_Actual_Executed),
                new CommandBinding(AspectRatio_4_3, AspectRatio_4_3_Executed),
                new CommandBinding(AspectRatio_14_9, AspectRatio_14_9_Executed),
                new CommandBinding(AspectRatio_16_9, AspectRatio_16_9_Executed),
                new CommandBinding(AspectRatio_21_9, AspectRatio_21_9_Executed),

                new CommandBinding(FullScreenOnDefaultMonitor, FullScreenOnDefaultMonitor_Executed, FullScreen_CanExecute),
                new CommandBinding(FullScreenOnSpecificMonitor, FullScreenOnSpecificMonitor_Executed, FullScreen_CanExecute),

                new CommandBinding(Zoom_Fit, Zoom_Fit_Executed),

                new CommandBinding(Zoom_25, Zoom_25_Executed),
                new CommandBinding(Zoom_50, Zoom_50_Executed),
                new CommandBinding(Zoom_75, Zoom_75_Executed),
                new CommandBinding(Zoom_100, Zoom_100_Executed),
                new CommandBinding(Zoom_150, Zoom_150_Executed),
                new CommandBinding(Zoom_200, Zoom_200_Executed),
                new CommandBinding(Zoom_300, Zoom_300_Executed),
                new CommandBinding(Zoom_400, Zoom_400_Executed),

                new CommandBinding(ToggleFullScreenWindowMode, ToggleFullScreenWindowMode_Executed)
            };

            // Zero-based index handed to ToggleFullScreen; it goes up by one for each monitor
            // command, in the order FullScreenOnMonitorList yields them.
            int screenAdapterNo = 0;
            foreach(var cmd in FullScreenOnMonitorList)
            {
                // The copy is needed because the lambda would otherwise capture the single loop
                // variable. That variable ends at 8, so without the copy all eight bindings would
                // toggle adapter 8. With it, Monitor3 keeps closureNo 2.
                int closureNo = screenAdapterNo;
                // Per-monitor bindings share FullScreen_CanExecute with the default and
                // chosen-monitor commands, so all ten full-screen commands are enabled or disabled
                // together.
                lst.Add(new CommandBinding(cmd, new ExecutedRoutedEventHandler((sender, e) => { axPlayerController.ToggleFullScreen(closureNo); }), FullScreen_CanExecute));
                screenAdapterNo++;
            }

            // Hands the finished list of 27 bindings to the base class in one call.
            RegisterCommandBinding(lst);
        }

        /// <summary>
        /// Each Executed handler forwards one fixed enum value to the controller and marks the
        /// event handled, so the routed command does not go on to an outer element.
        /// </summary>
        internal void Auto_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // AUTO is sent through the same SetDisplaySize call as the explicit ratios, so
            // choosing it replaces whatever ratio was last set.
            axPlayerController.SetDisplaySize(AXPlayerWrapper.DisplaySize.AUTO);
            e.Handled = true;
        }
        internal void AspectRatio_FileHeader_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // FILE_HEADER asks the controller to take the ratio from the media file's header
            // instead of a fixed ratio.
            axPlayerController.SetDisplaySize(AXPlayerWrapper.DisplaySize.FILE_HEADER);
            e.Handled = true;
        }
        internal void AspectRatio_Actual_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.SetDisplaySize(AXPlayerWrapper.DisplaySize.ACTUAL);
            e.Handled = true;
        }
        internal void AspectRatio_4_3_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.SetDisplaySize(AXPlayerWrapper.DisplaySize.R4_3);
            e.Handled = true;
        }
        internal void AspectRatio_14_9_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.SetDisplaySize(AXPlayerWrapper.DisplaySize.R14_9);
            e.Handled = true;
        }
        internal void AspectRatio_16_9_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.SetDisplaySize(AXPlayerWrapper.DisplaySize.R16_9);
            e.Handled = true;
        }
        internal void AspectRatio_21_9_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.SetDisplaySize(AXPlayerWrapper.DisplaySize.R21_9);
            e.Handled = true;
        }
        /// <summary>
        /// Toggles rather than enters full screen, so pressing F9 a second time goes through the
        /// same call.
        /// </summary>
        internal void FullScreenOnDefaultMonitor_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.ToggleFullScreenOnDefaultMonitor();
            e.Handled = true;
        }
        /// <summary>
        /// Precondition: CommandParameter must be a boxed int. Unboxing null throws
        /// NullReferenceException, and any other type throws InvalidCastException. The index is
        /// passed straight to the same ToggleFullScreen the per-monitor bindings call with 0 to 7.
        /// </summary>
        internal void FullScreenOnSpecificMonitor_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            int screenAdapterNo = (int)e.Parameter;
            axPlayerController.ToggleFullScreen(screenAdapterNo);
            e.Handled = true;
        }
        /// <summary>
        /// Shared gate for every full-screen binding: enabled only while the controller's
        /// isLoadedAndNotStopped is true. WPF queries this again as it re-evaluates commands, so
        /// the menu items and keys follow playback state.
        /// </summary>
        internal void FullScreen_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = axPlayerController.isLoadedAndNotStopped;
        }
        /// <summary>
        /// Zoom handlers use SetDisplaySizeZoom, a call separate from SetDisplaySize. Zoom and
        /// aspect ratio are therefore set independently of each other.
        /// </summary>
        internal void Zoom_Fit_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.SetDisplaySizeZoom(AXPlayerWrapper.DisplaySizeZoom.FIT);
            e.Handled = true;
        }
        /// <summary>
        /// Each percentage handler differs only in the enum value it sends, P25 here up to P400
        /// below.
        /// </summary>
        internal void Zoom_25_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.SetDisplaySizeZoom(AXPlayerWrapper.DisplaySizeZoom.P25);
            e.Handled = true;
        }
        internal void Zoom_50_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.SetDisplaySizeZoom(AXPlayerWrapper.DisplaySizeZoom.P50);
            e.Handled = true;
        }
        internal void Zoom_75_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.SetDisplaySizeZoom(AXPlayerWrapper.DisplaySizeZoom.P75);
            e.Handled = true;
        }
        internal void Zoom_100_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.SetDisplaySizeZoom(AXPlayerWrapper.DisplaySizeZoom.P100);
            e.Handled = true;
        }
        internal void Zoom_150_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.SetDisplaySizeZoom(AXPlayerWrapper.DisplaySizeZoom.P150);
            e.Handled = true;
        }
        internal void Zoom_200_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.SetDisplaySizeZoom(AXPlayerWrapper.DisplaySizeZoom.P200);
            e.Handled = true;
        }
        internal void Zoom_300_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.SetDisplaySizeZoom(AXPlayerWrapper.DisplaySizeZoom.P300);
            e.Handled = true;
        }
        internal void Zoom_400_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.SetDisplaySizeZoom(AXPlayerWrapper.DisplaySizeZoom.P400);
            e.Handled = true;
        }
        /// <summary>
        /// Bound without a CanExecute handler, so it is always enabled; when fullscreenHelper is
        /// null the call is skipped but the event is still marked handled.
        /// </summary>
        internal void ToggleFullScreenWindowMode_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.fullscreenHelper?.ToggleFullscreen();
            e.Handled = true;
        }
        #endregion //Command methods
    }
}
