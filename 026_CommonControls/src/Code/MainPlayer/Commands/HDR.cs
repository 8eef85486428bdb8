/*
 * Defines one routed command that sets the HDR simulation mode. The static DoSetHDRSimulateionMode
 * does the work so that it can also be called without a command instance. It checks a feature
 * flag, writes the mode into the app settings, saves them, and then has the controller apply the
 * HDR settings. The executed handler only unwraps the nullable enum parameter and calls it.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.EnvironmentManager;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.resources;
using IXVELIO;
using IXVELIO.ProgramPattern;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Xceed.Wpf.Toolkit;

namespace CommonControls.Code.MainPlayer.Commands
{
	[global::System.Serializable]
    public class HDR : CommandBase, INotifyPropertyChanged
	{
		private AXPlayerController axPlayerController;

		/// <summary>
		/// The display text comes from the localized Strings.HDRSimulation resource, unlike the
		/// fixed English text of the other command sets.
		/// </summary>
		public static readonly RoutedUICommand cmd_SetHDRSimulationMode
									= new RoutedUICommand(Strings.HDRSimulation, "HDRSimulation", typeof(HDR));
		private RoutedUICommand _SetHDRSimulationMode;
		public RoutedUICommand SetHDRSimulationMode { get { return this._SetHDRSimulationMode; } set { if (object.Equals(this._SetHDRSimulationMode, value)) { return; } this._SetHDRSimulationMode = value; this.OnPropertyChanged("SetHDRSimulationMode"); } }

		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		public virtual void OnPropertyChanged(string propertyName)
		{
			var handler = this.PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

                                   
		public HDR(AXPlayerController inAXPlayerController)
		{
			axPlayerController = inAXPlayerController;

			// Must be assigned before InitCommandBinding, which binds this instance property.
			SetHDRSimulationMode = CmdCopy(cmd_SetHDRSimulationMode);
        }
                           
        public override IEnumerable<RoutedUICommand> GetShortcutKeysEditableCommands()
        {
            // An empty sequence, so the HDR command is not offered for shortcut editing.
            yield break;
        }

                                                           
        public override void InitCommandBinding()
        {
			RegisterCommandBinding
				(
					new List<CommandBinding>
					{
						new CommandBinding(SetHDRSimulationMode,       				HandlerOf(SetHDRSimulationMode_Executed)),
					}
				);
        }                                 


		public static void DoSetHDRSimulateionMode(AXPlayerWrapper.HDRMode? hdrMode)
        {
			// When the Additional_HightlightMonitoring feature is disabled, nothing is written,
			// saved or applied.
			if (false == Singleton<CommonClass.Applications.FeaturesMgr>.Instance.IsEnable(CommonClass.Applications.FeaturesMgr.Feature.Additional_HightlightMonitoring))
                return;

            var settings = AppSettingsManager.Instance.data;
			// The order matters: store the mode, persist it with Save, then apply it. This way the
			// applied settings are the ones that were saved.
			settings.hdr.applyMode = hdrMode.Value;
			settings.Save();
            // Static method, so it obtains the controller through
            // AXPlayerController.Instance(null) instead of an instance field.
            var axPlayerController = AXPlayerController.Instance(null);
            axPlayerController.ApplyAppSettings_HDR (settings);				
        }

		internal void SetHDRSimulationMode_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			//e.Parameter는 AXPlayerWrapper.HDRMode? (enum) 입니다...
			var hdrMode = e.Parameter as AXPlayerWrapper.HDRMode?;

            // The as cast gives no value for a missing parameter or one of another type, so the
            // event is left unhandled.
            if (!hdrMode.HasValue)
                return;

            DoSetHDRSimulateionMode(hdrMode);

            // Set even when DoSetHDRSimulateionMode returned early because the feature is
            // disabled.
            e.Handled = true;
        }
	}
}
