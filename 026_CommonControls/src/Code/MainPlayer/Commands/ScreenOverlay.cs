/*
 * Provides the player's screen-overlay toggle commands for WPF. Thirteen static RoutedUICommand
 * templates are each passed through CmdCopy in the constructor, and the results are held in
 * per-instance properties that raise PropertyChanged. InitCommandBinding attaches Executed and
 * CanExecute handlers to those instances. Most Executed handlers flip one flag on the
 * AXPlayerController through ScreenOverlayToggle, while the two HDR commands build a flag
 * dictionary for OverlaySet so that only one HDR overlay is on. Most CanExecute handlers require
 * the master overlay or the SDI overlay to be on and no HDR overlay to be showing; HDR and
 * NameDropper also depend on FeaturesMgr feature switches.
 */
using System.ComponentModel;
using CommonClass.Applications;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.resources;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using IXVELIO.ProgramPattern;

namespace CommonControls.Code.MainPlayer.Commands
{
	public class ScreenOverlay : CommandBase, INotifyPropertyChanged
	{
		/// <summary>
		/// Set once in the constructor. Every Executed handler and most CanExecute checks read
		/// overlay state through this field.
		/// </summary>
		private AXPlayerController axPlayerController;

		/// <summary>
		/// Static templates shared by all instances. Only ToggleAll carries a default gesture
		/// (Ctrl+Y). The first argument is the localized display text and the second is the command
		/// name. Bindings use the per-instance properties, not these fields.
		/// </summary>
		public static readonly RoutedUICommand cmd_ToggleAll = new RoutedUICommand(Strings.EnableOverlay, "ToggleAll", typeof(ScreenOverlay), new InputGestureCollection(new List<InputGesture>() { new KeyGesture(Key.Y, ModifierKeys.Control) }));
		public static readonly RoutedUICommand cmd_ToggleSDIOverlay = new RoutedUICommand(Strings.EnableSDIOverlay, "ToggleSDIOverlay", typeof(ScreenOverlay));
		public static readonly RoutedUICommand cmd_TogglePositionDisplay = new RoutedUICommand(Strings.TimeDisplay, "TogglePositionDisplay", typeof(ScreenOverlay));
		public static readonly RoutedUICommand cmd_ToggleAudioLevels = new RoutedUICommand(Strings.AudioLevels, "ToggleAudioLevels", typeof(ScreenOverlay));
		public static readonly RoutedUICommand cmd_ToggleFileInfo = new RoutedUICommand(Strings.VideoProperties, "ToggleFileInfo", typeof(ScreenOverlay));
		public static readonly RoutedUICommand cmd_ToggleClosedCaptions = new RoutedUICommand(Strings.ClosedCaptions, "ToggleClosedCaptions", typeof(ScreenOverlay));
		public static readonly RoutedUICommand cmd_ToggleGraticules = new RoutedUICommand(Strings.Graticules, "ToggleGraticules", typeof(ScreenOverlay));
		public static readonly RoutedUICommand cmd_ToggleCaptionGrid = new RoutedUICommand(Strings.CaptionGrid, "ToggleCaptionGrid", typeof(ScreenOverlay) );
		public static readonly RoutedUICommand cmd_ToggleCustomImage = new RoutedUICommand(Strings.CustomImageOverlay, "CustomImageOverlay", typeof(ScreenOverlay));
		public static readonly RoutedUICommand cmd_ToggleCustomText = new RoutedUICommand(Strings.CustomTextOverlay, "CustomTextOverlay", typeof(ScreenOverlay));
		public static readonly RoutedUICommand cmd_ToggleHDRLineRange = new RoutedUICommand(Strings.HDRLineRange, "HDRLineRange", typeof(ScreenOverlay));
		public static readonly RoutedUICommand cmd_ToggleHDRHistogram = new RoutedUICommand(Strings.HDRHistogram, "HDRHistogram", typeof(ScreenOverlay));
		public static readonly RoutedUICommand cmd_ToggleNameDropper = new RoutedUICommand(Strings.NameDropper, "NameDropper", typeof(ScreenOverlay));


		[CommandFullName("CommandFullName_ScreenOverlay_ToggleAll", typeof(Strings))]
		public RoutedUICommand ToggleAll
		{
			get
			{
				return _ToggleAll;
			}
			set
			{
				// Returning early when Object.Equals reports the same command means
				// PropertyChanged fires only on a real change. All thirteen command properties
				// repeat this setter pattern.
				if (Object.Equals(_ToggleAll, value))
				{
					return;
				}
				_ToggleAll = value;
				OnPropertyChanged("ToggleAll");
			}
		}
		private RoutedUICommand _ToggleAll;

		[CommandFullName("CommandFullName_ScreenOverlay_ToggleSDIOverlay", typeof(Strings))]
		public RoutedUICommand ToggleSDIOverlay
		{
			get
			{
				return _ToggleSDIOverlay;
			}
			set
			{
				if (Object.Equals(_ToggleSDIOverlay, value))
				{
					return;
				}
				_ToggleSDIOverlay = value;
				OnPropertyChanged("ToggleSDIOverlay");
			}
		}
		private RoutedUICommand _ToggleSDIOverlay;

		[CommandFullName("CommandFullName_ScreenOverlay_TogglePositionDisplay", typeof(Strings))]
		public RoutedUICommand TogglePositionDisplay
		{
			get
			{
				return _TogglePositionDisplay;
			}
			set
			{
				if (Object.Equals(_TogglePositionDisplay, value))
				{
					return;
				}
				_TogglePositionDisplay = value;
				OnPropertyChanged("TogglePositionDisplay");
			}
		}
		private RoutedUICommand _TogglePositionDisplay;
		
        [CommandFullName("CommandFullName_ScreenOverlay_ToggleAudioLevels", typeof(Strings))]
		public RoutedUICommand ToggleAudioLevels
		{
			get
			{
				return _ToggleAudioLevels;
			}
			set
			{
				if (Object.Equals(_ToggleAudioLevels, value))
				{
					return;
				}
				_ToggleAudioLevels = value;
				OnPropertyChanged("ToggleAudioLevels");
			}
		}
		private RoutedUICommand _ToggleAudioLevels;
        
        [CommandFullName("CommandFullName_ScreenOverlay_ToggleFileInfo", typeof(Strings))]
		public RoutedUICommand ToggleFileInfo
		{
			get
			{
				return _ToggleFileInfo;
			}
			set
			{
				if (Object.Equals(_ToggleFileInfo, value))
				{
					return;
				}
				_ToggleFileInfo = value;
				OnPropertyChanged("ToggleFileInfo");
			}
		}
		private RoutedUICommand _ToggleFileInfo;
        
        [CommandFullName("CommandFullName_ScreenOverlay_ToggleClosedCaptions", typeof(Strings))]
		public RoutedUICommand ToggleClosedCaptions
		{
			get
			{
				return _ToggleClosedCaptions;
			}
			set
			{
				if (Object.Equals(_ToggleClosedCaptions, value))
				{
					return;
				}
				_ToggleClosedCaptions = value;
				OnPropertyChanged("ToggleClosedCaptions");
			}
		}
		private RoutedUICommand _ToggleClosedCaptions;

        [CommandFullName("CommandFullName_ScreenOverlay_ToggleGraticules", typeof(Strings))]
		public RoutedUICommand ToggleGraticules
		{
			get
			{
				return _ToggleGraticules;
			}
			set
			{
				if (Object.Equals(_ToggleGraticules, value))
				{
					return;
				}
				_ToggleGraticules = value;
				OnPropertyChanged("ToggleGraticules");
			}
		}
		private RoutedUICommand _ToggleGraticules;

        [CommandFullName("CommandFullName_ScreenOverlay_ToggleCaptionGrid", typeof(Strings))]
		public RoutedUICommand ToggleCaptionGrid
		{
			get
			{
				return _ToggleCaptionGrid;
			}
			set
			{
				if (Object.Equals(_ToggleCaptionGrid, value))
				{
					return;
				}
				_ToggleCaptionGrid = value;
				OnPropertyChanged("ToggleCaptionGrid");
			}
		}
		private RoutedUICommand _ToggleCaptionGrid;

        [CommandFullName("CommandFullName_ScreenOverlay_ToggleCustomImage", typeof(Strings))]
		public RoutedUICommand ToggleCustomImage
		{
			get
			{
				return _ToggleCustomImage;
			}
			set
			{
				if (Object.Equals(_ToggleCustomImage, value))
				{
					return;
				}
				_ToggleCustomImage = value;
				OnPropertyChanged("ToggleCustomImage");
			}
		}
		private RoutedUICommand _ToggleCustomImage;

        [CommandFullName("CommandFullName_ScreenOverlay_ToggleCustomText", typeof(Strings))]
		public RoutedUICommand ToggleCustomText
		{
			get
			{
				return _ToggleCustomText;
			}
			set
			{
				if (Object.Equals(_ToggleCustomText, value))
				{
					return;
				}
				_ToggleCustomText = value;
				OnPropertyChanged("ToggleCustomText");
			}
		}
		private RoutedUICommand _ToggleCustomText;
		
		
        /// <summary>
        /// Always bound, but listed for shortcut editing only when the HDR feature is enabled.
        /// </summary>
        [CommandFullName("CommandFullName_ScreenOverlay_ToggleHDRLineRange", typeof(Strings))]
        public RoutedUICommand ToggleHDRLineRange
        {
            get
            {
                return _ToggleHDRLineRange;
            }
            set
            {
                if (Object.Equals(_ToggleHDRLineRange, value))
                {
                    return;
                }
                _ToggleHDRLineRange = value;
                OnPropertyChanged("ToggleHDRLineRange");
            }
        }
        private RoutedUICommand _ToggleHDRLineRange;
		
		
        [CommandFullName("CommandFullName_ScreenOverlay_ToggleHDRHistogram", typeof(Strings))]
        public RoutedUICommand ToggleHDRHistogram
        {
            get
            {
                return _ToggleHDRHistogram;
            }
            set
            {
                if (Object.Equals(_ToggleHDRHistogram, value))
                {
                    return;
                }
                _ToggleHDRHistogram = value;
                OnPropertyChanged("ToggleHDRHistogram");
            }
        }
        private RoutedUICommand _ToggleHDRHistogram;



        /// <summary>
        /// Always bound, but listed for shortcut editing only when the NameDropper feature is
        /// enabled.
        /// </summary>
        [CommandFullName("CommandFullName_ScreenOverlay_ToggleNameDropper", typeof(Strings))]
        public RoutedUICommand ToggleNameDropper
        {
            get
            {
                return _ToggleNameDropper;
            }
            set
            {
                if (Object.Equals(_ToggleNameDropper, value))
                {
                    return;
                }
                _ToggleNameDropper = value;
                OnPropertyChanged("ToggleNameDropper");
            }
        }
        private RoutedUICommand _ToggleNameDropper;
		
		
		
		
		/// <summary>
		/// The controller is stored before the commands are created, because the handlers bound
		/// later depend on it.
		/// </summary>
		public ScreenOverlay(AXPlayerController inAXPlayerController)
		{
			axPlayerController = inAXPlayerController;

			// InitCommandBinding reads these properties when it builds its bindings. Assigning a
			// new command to a property afterwards does not update a binding that already holds
			// the old instance.
			ToggleAll = CmdCopy(cmd_ToggleAll);
			ToggleSDIOverlay = CmdCopy(cmd_ToggleSDIOverlay);
			TogglePositionDisplay = CmdCopy(cmd_TogglePositionDisplay);
			ToggleAudioLevels = CmdCopy(cmd_ToggleAudioLevels);
			ToggleFileInfo = CmdCopy(cmd_ToggleFileInfo);
			ToggleClosedCaptions = CmdCopy(cmd_ToggleClosedCaptions);
			ToggleGraticules = CmdCopy(cmd_ToggleGraticules);
			ToggleCaptionGrid = CmdCopy(cmd_ToggleCaptionGrid);
			ToggleCustomImage = CmdCopy(cmd_ToggleCustomImage);
			ToggleCustomText = CmdCopy(cmd_ToggleCustomText);
			
			ToggleHDRLineRange = CmdCopy(cmd_ToggleHDRLineRange);
			ToggleHDRHistogram = CmdCopy(cmd_ToggleHDRHistogram);
			
			ToggleNameDropper = CmdCopy(cmd_ToggleNameDropper);
		}

		/// <summary>
		/// The iterator is lazy, so the feature checks below run each time a caller enumerates, not
		/// once at construction.
		/// </summary>
		public override IEnumerable<RoutedUICommand> GetShortcutKeysEditableCommands()
		{
			yield return ToggleAll;
			yield return ToggleSDIOverlay;
			yield return TogglePositionDisplay;
			yield return ToggleAudioLevels;
			yield return ToggleFileInfo;
			yield return ToggleClosedCaptions;
			yield return ToggleGraticules;
            yield return ToggleCaptionGrid;
			yield return ToggleCustomImage;
			yield return ToggleCustomText;
            
            // Example: with HDR enabled and NameDropper disabled, the sequence holds the ten
            // unconditional commands plus the two HDR commands, twelve in total.
            FeaturesMgr mgr = Singleton<FeaturesMgr>.Instance;
			if( mgr.IsEnable(FeaturesMgr.Feature.HDR))
			{
				yield return ToggleHDRLineRange;
				yield return ToggleHDRHistogram;
			}
        
			if( mgr.IsEnable(FeaturesMgr.Feature.NameDropper) )
				yield return ToggleNameDropper;
			
		}
		
		/// <summary>
		/// ToggleAll has no CanExecute handler. WPF then treats a binding that has an Executed
		/// handler as always executable. The HDR and NameDropper bindings are registered whatever
		/// the feature state; their CanExecute handlers apply the feature checks instead.
		/// </summary>
		public override void InitCommandBinding()
		{
			RegisterCommandBinding( new List<CommandBinding>() 
			{ 
				new CommandBinding(ToggleAll, ToggleAll_Executed),
				new CommandBinding(ToggleSDIOverlay, ToggleSDIOverlay_Executed, ToggleSDIOverlay_CanExecute),
				new CommandBinding(TogglePositionDisplay, TogglePositionDisplay_Executed, TogglePositionDisplay_CanExecute),
				new CommandBinding(ToggleAudioLevels, ToggleAudioLevels_Executed, ToggleAudioLevels_CanExecute),
				new CommandBinding(ToggleFileInfo, ToggleVideoProperties_Executed, ToggleVideoProperties_CanExecute),
				new CommandBinding(ToggleClosedCaptions, ToggleClosedCaptions_Executed, ToggleClosedCaptions_CanExecute),
				new CommandBinding(ToggleGraticules, ToggleGraticules_Executed, ToggleGraticules_CanExecute),
				new CommandBinding(ToggleCaptionGrid, ToggleCaptionGrid_Executed, ToggleCaptionGrid_CanExecute),
				new CommandBinding(ToggleCustomImage, ToggleCustomImage_Executed, ToggleCustomImage_CanExecute),
				new CommandBinding(ToggleCustomText, ToggleCustomText_Executed, ToggleCustomText_CanExecute),
				new CommandBinding(ToggleHDRLineRange, ToggleHDRLineRange_Executed, ToggleHDRLineRange_CanExecute),
				new CommandBinding(ToggleHDRHistogram, ToggleHDRHistogram_Executed, ToggleHDRHistogram_CanExecute),
				new CommandBinding(ToggleNameDropper, ToggleNameDropper_Executed, ToggleNameDropper_CanExecute)
			} );
		}
		
		#region //event driven handlers (internal)
		#region //command "ToggleAll"
		internal void ToggleAll_Executed(object sender, ExecutedRoutedEventArgs e)
		{
            // Toggles the master Enable flag. OverlayOrSDIOverlayIsEnabled reads this same flag,
            // so this one command changes whether most other overlay commands are available.
            this.axPlayerController.ScreenOverlayToggle( AXPlayerWrapper.OverlayFlag.Enable );
            e.Handled = true;
        }
		#endregion
		#region //command "ToggleSDIOverlay"
		internal void ToggleSDIOverlay_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			// SDI output is a controller boolean rather than an overlay flag, so it is inverted
			// directly. This also affects the availability test in OverlayOrSDIOverlayIsEnabled.
			axPlayerController.SDIOverlayEnabled = ! axPlayerController.SDIOverlayEnabled; 
            e.Handled = true;
        }
		#endregion
        #region //command "TogglePositionDisplay"
        internal void TogglePositionDisplay_Executed(object sender, ExecutedRoutedEventArgs e)
		{
            // The position display has its own controller method instead of passing a flag to
            // ScreenOverlayToggle.
            this.axPlayerController.ScreenOverlayPositionToggle();
            e.Handled = true;
        }
        #endregion
        #region //command "ToggleAudioLevels"
        internal void ToggleAudioLevels_Executed(object sender, ExecutedRoutedEventArgs e)
		{
            this.axPlayerController.ScreenOverlayToggle(AXPlayerWrapper.OverlayFlag.AudioLevels);
            e.Handled = true;
        }
        #endregion
        #region //command "ToggleFileInfo"
        /// <summary>
        /// Bound to the ToggleFileInfo command, whose display text is Strings.VideoProperties. It
        /// toggles the FileInfo flag.
        /// </summary>
        internal void ToggleVideoProperties_Executed(object sender, ExecutedRoutedEventArgs e)
		{
            this.axPlayerController.ScreenOverlayToggle(AXPlayerWrapper.OverlayFlag.FileInfo);
            e.Handled = true;
        }
        #endregion
        #region //command "ToggleClosedCaptions"
        internal void ToggleClosedCaptions_Executed(object sender, ExecutedRoutedEventArgs e)
		{
            this.axPlayerController.ScreenOverlayToggle(AXPlayerWrapper.OverlayFlag.Subtitles);
            e.Handled = true;
        }
        #endregion
        #region //command "ToggleGraticules"
        internal void ToggleGraticules_Executed(object sender, ExecutedRoutedEventArgs e)
		{
            this.axPlayerController.ScreenOverlayToggle(AXPlayerWrapper.OverlayFlag.Graticules);
            e.Handled = true;
        }
        #endregion
        #region //command "ToggleCaptionGrid"
        internal void ToggleCaptionGrid_Executed(object sender, ExecutedRoutedEventArgs e)
		{
            this.axPlayerController.ScreenOverlayToggle(AXPlayerWrapper.OverlayFlag.CaptionGrid);
            e.Handled = true;
        }
        #endregion
        #region //command "ToggleCustomImage"
        internal void ToggleCustomImage_Executed(object sender, ExecutedRoutedEventArgs e)
		{
            this.axPlayerController.ScreenOverlayToggle(AXPlayerWrapper.OverlayFlag.CustomImage);
            e.Handled = true;
        }
        #endregion
        #region //command "ToggleCustomText"
        internal void ToggleCustomText_Executed(object sender, ExecutedRoutedEventArgs e)
		{
            this.axPlayerController.ScreenOverlayToggle(AXPlayerWrapper.OverlayFlag.CustomText);
            e.Handled = true;
        }
        #endregion

        #region //command "ToggleHDRLineRange"
        /// <summary>
        /// Public so the toggle can be triggered outside command routing. The state is read and
        /// written through OverlayIsEnable and OverlaySet, so the change is applied in one
        /// OverlaySet call.
        /// </summary>
        public void DoToggleHDRLineRange()
        {
            AXPlayerWrapper.OverlayFlag flagHL = AXPlayerWrapper.OverlayFlag.HDRLineRange;
            bool ishllEnabled = this.axPlayerController.OverlayIsEnable(flagHL);
            Dictionary<AXPlayerWrapper.OverlayFlag, bool> flags = new Dictionary<AXPlayerWrapper.OverlayFlag,bool>() {
                { flagHL, (! ishllEnabled) }};

			// The two HDR overlays are kept exclusive when one is switched on. Example: if line
			// range is off and the histogram is on, the dictionary becomes {HDRLineRange: true,
			// HDRHistogram: false}. If line range is already on, only {HDRLineRange: false} is
			// sent, and the histogram entry is left out.
			if( !ishllEnabled )
			{
				flags.Add( AXPlayerWrapper.OverlayFlag.HDRHistogram, false );
			}
			
            this.axPlayerController.OverlaySet( flags );
        }
        internal void ToggleHDRLineRange_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			DoToggleHDRLineRange();
            e.Handled = true;
        }
        #endregion

        #region //command "ToggleHDRHistogram"
        /// <summary>
        /// Mirror of DoToggleHDRLineRange with the roles of the two HDR flags swapped.
        /// </summary>
        public void DoToggleHDRHistogram()
        {
            AXPlayerWrapper.OverlayFlag flagHH = AXPlayerWrapper.OverlayFlag.HDRHistogram;
            bool ishhlEnabled = this.axPlayerController.OverlayIsEnable(flagHH);
            Dictionary<AXPlayerWrapper.OverlayFlag, bool> flags = new Dictionary<AXPlayerWrapper.OverlayFlag,bool>() {
                { flagHH, (! ishhlEnabled) }};
			
			// Turning the histogram on also adds HDRLineRange: false, so the two HDR overlays
			// never end up enabled together through these commands.
			if( !ishhlEnabled )
			{
				flags.Add( AXPlayerWrapper.OverlayFlag.HDRLineRange, false );
			}

            this.axPlayerController.OverlaySet( flags );
        }
        internal void ToggleHDRHistogram_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			DoToggleHDRHistogram();
            e.Handled = true;
        }
        #endregion
		
        #region //command "ToggleNameDropper"
        internal void ToggleNameDropper_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.axPlayerController.ScreenOverlayToggle(AXPlayerWrapper.OverlayFlag.NameDropper);
            e.Handled = true;
        }
		#endregion
		
		#endregion

		#region

		/// <summary>
		/// True when either the master overlay flag or SDI output is on. Either one is enough to
		/// make the overlay sub-commands available.
		/// </summary>
		private bool OverlayOrSDIOverlayIsEnabled()
		{
			return
				axPlayerController.SDIOverlayEnabled ||
				axPlayerController.OverlayIsEnable(AXPlayerWrapper.OverlayFlag.Enable);
		}
        /// <summary>
        /// Combines the overlay-or-SDI test with a check that no HDR overlay is showing. Example:
        /// with the overlay enabled, HDR enabled and the histogram on, hdrOverlayIsNotEnabled
        /// becomes false and the method returns false.
        /// </summary>
        private bool OverlayOrSDIOverlayIsEnabled_And_HDROverlayIsNotEnabled()
        {
			bool hdrOverlayIsNotEnabled = true;
			
			// The HDR flags are read from AXPlayerController.Instance(), not from the
			// axPlayerController field.
			var mgr = IXVELIO.ProgramPattern.Singleton<CommonClass.Applications.FeaturesMgr>.Instance;
			var cntrl = AXPlayerController.Instance();
			
            // When the HDR feature is disabled, the HDR flags are not consulted at all, so
            // hdrOverlayIsNotEnabled stays true.
            if( mgr.IsEnable(FeaturesMgr.Feature.HDR) )
			{
				if(
					cntrl.OverlayIsEnable(AXPlayerWrapper.OverlayFlag.HDRLineRange) || 
					cntrl.OverlayIsEnable(AXPlayerWrapper.OverlayFlag.HDRHistogram) )
				{
					hdrOverlayIsNotEnabled = false;
				}
			}
			
			return OverlayOrSDIOverlayIsEnabled() && hdrOverlayIsNotEnabled;
        }

		#region //command "TogglePositionDisplay"
		/// <summary>
		/// Each command has a public bool method paired with an internal routed handler. The bool
		/// form lets other code ask the same availability question without event arguments.
		/// </summary>
		public bool TogglePositionDisplay_CanExecute()
		{
			return OverlayOrSDIOverlayIsEnabled_And_HDROverlayIsNotEnabled();
		}
		internal void TogglePositionDisplay_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = TogglePositionDisplay_CanExecute();
		}
		#endregion

		#region //command "ToggleAudioLevels"
		/// <summary>
		/// Same availability rule as the other non-HDR overlays: overlay or SDI on, and no HDR
		/// overlay showing.
		/// </summary>
		public bool ToggleAudioLevels_CanExecute()
		{
			return OverlayOrSDIOverlayIsEnabled_And_HDROverlayIsNotEnabled();
		}
		internal void ToggleAudioLevels_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = ToggleAudioLevels_CanExecute();
		}
		#endregion

		#region //command "ToggleFileInfo"
		public bool ToggleVideoProperties_CanExecute()
		{
			return OverlayOrSDIOverlayIsEnabled_And_HDROverlayIsNotEnabled();
		}
		internal void ToggleVideoProperties_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = ToggleVideoProperties_CanExecute();
		}
		#endregion

		#region //command "ToggleClosedCaptions"
		/// <summary>
		/// The routed handler below calls the shared helper directly. It gets the same result this
		/// method would return.
		/// </summary>
		public bool ToggleClosedCaptions_CanExecute()
		{
			return OverlayOrSDIOverlayIsEnabled_And_HDROverlayIsNotEnabled();
		}
		internal void ToggleClosedCaptions_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = OverlayOrSDIOverlayIsEnabled_And_HDROverlayIsNotEnabled();
		}
		#endregion

        #region //command "ToggleGraticules"
        public bool ToggleGraticules_CanExecute()
		{
			return OverlayOrSDIOverlayIsEnabled_And_HDROverlayIsNotEnabled();
		}
		internal void ToggleGraticules_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = ToggleGraticules_CanExecute();
		}
		#endregion

        #region //command "ToggleCaptionGrid"
        public bool ToggleCaptionGrid_CanExecute()
		{
			return OverlayOrSDIOverlayIsEnabled_And_HDROverlayIsNotEnabled();
		}
		internal void ToggleCaptionGrid_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = ToggleClosedCaptions_CanExecute();
		}
		#endregion
		
		#region //command "ToggleSDIOverlay"
		/// <summary>
		/// Always true, so SDI output can be switched even when every overlay is off. Turning SDI
		/// on is one way to make the gated commands available.
		/// </summary>
		public bool ToggleSDIOverlay_CanExecute()
		{
			return true;
		}
		internal void ToggleSDIOverlay_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = ToggleSDIOverlay_CanExecute();
		}
		#endregion

        #region //command "ToggleCustomImage"
        public bool ToggleCustomImage_CanExecute()
		{
            // The permission check runs first and short-circuits, so a permission block wins over
            // any overlay state.
            if (this.axPlayerController.IsImageOrTextOverlayDisabledByPermission)
            {
                return false;
            }
            return OverlayOrSDIOverlayIsEnabled_And_HDROverlayIsNotEnabled();
		}
		internal void ToggleCustomImage_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = ToggleCustomImage_CanExecute();
		}
		#endregion

        #region //command "ToggleCustomText"
        /// <summary>
        /// Same rule as the custom image command: a permission block first, then the shared overlay
        /// and HDR gating.
        /// </summary>
        public bool ToggleCustomText_CanExecute()
		{
            if (this.axPlayerController.IsImageOrTextOverlayDisabledByPermission)
            {
                return false;
            }
			return OverlayOrSDIOverlayIsEnabled_And_HDROverlayIsNotEnabled();
		}
		internal void ToggleCustomText_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = ToggleCustomText_CanExecute();
		}
		#endregion
		
        #region //command "ToggleHDRLineRange"
        /// <summary>
        /// Unlike the other overlay commands, the HDR commands do not require the HDR overlays to
        /// be off. This keeps them usable while an HDR overlay is showing, so it can be turned off
        /// or swapped for the other.
        /// </summary>
        public bool ToggleHDRLineRange_CanExecute()
		{
			return
				IXVELIO.ProgramPattern.Singleton<CommonClass.Applications.FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.HDR)
				&&
				OverlayOrSDIOverlayIsEnabled();
		}
		internal void ToggleHDRLineRange_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = ToggleHDRLineRange_CanExecute();
		}
		#endregion
		
        #region //command "ToggleHDRHistogram"
        /// <summary>
        /// Same condition as ToggleHDRLineRange_CanExecute: the HDR feature is on and the overlay
        /// or SDI output is on.
        /// </summary>
        public bool ToggleHDRHistogram_CanExecute()
		{
			return
				IXVELIO.ProgramPattern.Singleton<CommonClass.Applications.FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.HDR)
				&&
				OverlayOrSDIOverlayIsEnabled();
		}
		internal void ToggleHDRHistogram_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = ToggleHDRHistogram_CanExecute();
		}
		#endregion

        #region //command "ToggleNameDropper"
        /// <summary>
        /// Both the NameDropper feature switch and the shared gating must hold. With the feature
        /// off, the command is unavailable even though its binding exists.
        /// </summary>
        public bool ToggleNameDropper_CanExecute()
		{
			return
				IXVELIO.ProgramPattern.Singleton<CommonClass.Applications.FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.NameDropper)
				&&
				OverlayOrSDIOverlayIsEnabled_And_HDROverlayIsNotEnabled();
		}
		internal void ToggleNameDropper_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = ToggleNameDropper_CanExecute();
		}
		#endregion
		#endregion

		#region //INotifyPropertyChanged Members

		/// <summary>
		/// The attribute targets the compiler-generated event field, so subscribers are excluded
		/// when the object is binary-serialized.
		/// </summary>
		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		//notifies client that property has changed
		public virtual void OnPropertyChanged(string propertyName)
		{
			// The delegate is copied to a local first, so a subscriber removed after the null
			// check cannot cause a null invocation. Each command property setter calls this with
			// its own property name.
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion
	}
}
