/*
 * Event handlers for the asset metadata resource dictionary templates. Picking an entry in the
 * template combo box sets the validation manager's current template, and the NullItem placeholder
 * clears it. When the user is logged in with a current workspace and picks a non-online template,
 * a dispatcher-queued step offers to save it as an online template: the saved template becomes
 * current on OK, and the combo box is always reset to whatever template is then current. The
 * handler does nothing while the AssetMetadataValidations feature reports enabled. A separate
 * button handler opens the audio waveforms docking panel.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace CommonControls.Controls.MainPlayer.AssetMetadata
{
  public partial class Generic : ResourceDictionary
  {
    private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if(IXVELIO.ProgramPattern.Singleton<CommonClass.Applications.FeaturesMgr>.Instance.IsEnable(CommonClass.Applications.FeaturesMgr.Feature.AssetMetadataValidations))
      {
        return;
      }
      // The sender is cast directly, so this handler must be attached only to a ComboBox.
      ComboBox comboBox = (ComboBox)sender;
      var vm = IXVELIO.ProgramPattern.Singleton<Code.MainPlayer.AssetMetadataValidations.ValidationManager>.Instance;
      object newValue = comboBox.SelectedItem;
      // Both the NullItem placeholder and an empty selection clear the current template.
      if(newValue is IXVELIO.WPF.Controls.CollectionControl.NullItem || newValue == null)
      {
        vm.currentTemplate = null;
      }
      else
      {
        Code.MainPlayer.AssetMetadataValidations.Template selectedTemplate = newValue as Code.MainPlayer.AssetMetadataValidations.Template;
        var apm = IXVELIO.ProgramPattern.Singleton<Code.MainPlayer.AnnotationProject.AnnotationProjectManager>.Instance;
        var ws = apm.workspaceManager;
        // Without a login or a current workspace, any template, online or not, is accepted as is.
        if(!apm.IsLogin || ws.currentWorkspace == null)
        {
          vm.currentTemplate = selectedTemplate;
        }
        else
        {
          if(selectedTemplate is Code.MainPlayer.AssetMetadataValidations.OnlineTemplate)
          {
            vm.currentTemplate = selectedTemplate;
          }
          else
          {
            // Queued on the dispatcher so the dialog and the reset of SelectedItem run after this
            // SelectionChanged handler returns, not inside it.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
              if(Code.MainPlayer.Data.AXPlayerController.Instance().isGUIMode())
              {
                // The dialog is owned by the floating layout window holding the combo box, or by
                // the main window when there is none.
                Window window = Controls.MainPlayer.Util.UI.WindowHelper.GetLayoutFloatingWindowOrWindow(comboBox);
                if(window == null)
                {
                  window = Code.MainPlayer.Data.AXPlayerController.Instance().mainWindowAsOwner;
                }
                AssetMetadataValidationsManage.SaveAsOnlineTemplate.SaveResult saveResult = vm.OpenSaveAsOnlineTemplateDialog(window, selectedTemplate);
                if(saveResult.result == IXVELIO.ProgramPattern.LogicState.OK)
                {
                  vm.currentTemplate = saveResult.savedTemplate;
                }
              }
              // Runs whether or not the save succeeded or GUI mode was on, so a cancelled save
              // leaves the combo box on the template that is still current.
              comboBox.SelectedItem = vm.currentTemplate;
            }));
          }
        }
      }
    }

    private void B_showAudioWaveforms_Click(object sender, RoutedEventArgs e)
    {
      // Instance() is null-conditional, so the click does nothing when no docking manager instance
      // is available.
      Code.MainPlayer.ApplicationSettings.MainDockingManager.Instance()?.ShowPanel(Code.MainPlayer.ApplicationSettings.MainDockingManager.AppDockPanel.PanelID.AudioWaveforms);
    }
  }
}
