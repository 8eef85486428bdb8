/*
 * Defines the main player's Dolby Vision routed commands and passes them on to the player
 * controller's Dolby Vision managers. The constructor stores the controller and fills each
 * instance command property from its static command through CmdCopy. InitCommandBinding then binds
 * those instance properties, so it depends on the constructor having run first. Each executed
 * handler unwraps e.Parameter and calls dolbyVisionMgr or dolbyVisionStreamMgr. It marks the event
 * handled only when that call was made.
 */
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.DolbyVision.Data;
using CommonControls.Code.MainPlayer.Data;
using IXVELIO.ProgramPattern;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;

namespace CommonControls.Code.MainPlayer.Commands
{
	[global::System.Serializable]
	public class Dolby : CommandBase, INotifyPropertyChanged
	{
		/// <summary>
		/// Set once in the constructor; both executed handlers reach the Dolby Vision managers
		/// through it.
		/// </summary>
		private AXPlayerController axPlayerController;

		/// <summary>
		/// Static command template holding display text, name and owner type. Bindings use the
		/// instance property filled from it, not this field.
		/// </summary>
		public static readonly RoutedUICommand cmd_DolbyVision_SetTargetDisplay
									= new RoutedUICommand("Dolby Vision Target Display", "DolbyVision_SetTargetDisplay", typeof(Dolby));
		private RoutedUICommand _DolbyVision_SetTargetDisplay;
		/// <summary>
		/// The setter returns early on an equal value, so PropertyChanged fires only on a real
		/// change.
		/// </summary>
		public RoutedUICommand DolbyVision_SetTargetDisplay { get { return this._DolbyVision_SetTargetDisplay; } set { if (object.Equals(this._DolbyVision_SetTargetDisplay, value)) { return; } this._DolbyVision_SetTargetDisplay = value; this.OnPropertyChanged("DolbyVision_SetTargetDisplay"); } }

		public static readonly RoutedUICommand cmd_DolbyVisionStream_SetOutputMode
									= new RoutedUICommand("Dolby Vision Stream Set Output Mode", "DolbyVisionStream_SetOutputMode", typeof(Dolby));
		private RoutedUICommand _DolbyVisionStream_SetOutputMode;
		public RoutedUICommand DolbyVisionStream_SetOutputMode { get { return this._DolbyVisionStream_SetOutputMode; } set { if (object.Equals(this._DolbyVisionStream_SetOutputMode, value)) { return; } this._DolbyVisionStream_SetOutputMode = value; this.OnPropertyChanged("DolbyVisionStream_SetOutputMode"); } }

		/// <summary>
		/// Keeps subscriber delegates out of serialization of this Serializable class.
		/// </summary>
		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		public virtual void OnPropertyChanged(string propertyName)
		{
			// The local copy keeps an unsubscribe between the null check and the call from causing
			// a null reference.
			var handler = this.PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

                                   
		public Dolby(AXPlayerController inAXPlayerController)
		{
			axPlayerController = inAXPlayerController;

			// These assignments must come before InitCommandBinding, which binds the instance
			// properties rather than the static fields.
			DolbyVision_SetTargetDisplay = CmdCopy(cmd_DolbyVision_SetTargetDisplay);
			DolbyVisionStream_SetOutputMode = CmdCopy(cmd_DolbyVisionStream_SetOutputMode);
        }
                           
		public override IEnumerable<RoutedUICommand> GetShortcutKeysEditableCommands()
        {
			// Returns an empty sequence, so neither Dolby Vision command is reported here as
			// having editable shortcut keys.
			yield break;
		}

		public override void InitCommandBinding()
        {
			RegisterCommandBinding
				(
					new List<CommandBinding>
					{           
						new CommandBinding(DolbyVision_SetTargetDisplay,                HandlerOf(DolbyVision_SetTargetDisplay_Executed)),
        				new CommandBinding(DolbyVisionStream_SetOutputMode,				HandlerOf(DolbyVisionStream_SetOutputMode_Executed)),
					}
				);
		}                                 
                                 
		internal void DolbyVision_SetTargetDisplay_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			//e.Parameter우 DolbyVisionEachData.TargetDisplay입니다...
			var targetDisplayMode = e.Parameter as DolbyVisionEachData.TargetDisplay;

			// The as cast gives null for a missing parameter or one of another type. The event is
			// then left unhandled.
			if (targetDisplayMode == null)
				return;

			// While the DolbyVision feature is disabled, the target display is not changed and
			// Handled stays false.
			if (false == Singleton<CommonClass.Applications.FeaturesMgr>.Instance.IsEnable(CommonClass.Applications.FeaturesMgr.Feature.DolbyVision))
				return;

			axPlayerController.dolbyVisionMgr.SetTargetDisplay(targetDisplayMode);

			e.Handled = true;
		}

                                            
		internal void DolbyVisionStream_SetOutputMode_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			//e.Parameter우 AXPlayerWrapper.DolbyVisionStreamOutputMode? (enum) 입니다...
			var outputMode = e.Parameter as AXPlayerWrapper.DolbyVisionStreamOutputMode?;

			// This handler has no feature check. Only a parameter that fails the nullable-enum
			// cast stops the call to dolbyVisionStreamMgr.
			if (!outputMode.HasValue)
				return;

			axPlayerController.dolbyVisionStreamMgr.SetOutputMode(outputMode.Value);

			e.Handled = true;
		}
	}
}
