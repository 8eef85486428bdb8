/*
 * Snapshots the state of each screen overlay toggle for the front end. isChecked comes from the
 * player controller, mostly through OverlayIsEnable with one OverlayFlag per item. isEnabled comes
 * from the matching CanExecute check on the ScreenOverlay commands object. Only the name dropper
 * item sets isHidden, based on the license flag.
 */
using CommonControls.Code.MainPlayer.Applications;
using CommonControls.Code.MainPlayer.Commands;
using CommonControls.Code.MainPlayer.Data;

using AXPlayerWrapper = CommonControls.Code.MainPlayer.Data.AXPlayerWrapper;

namespace CommonControls.Code.MainPlayer.WebSocket.Data
{
	public class ScreenOverlayState
	{
		public ScreenOverlayItemState enabled;
		public ScreenOverlayItemState sdiEnabled;
		public ScreenOverlayItemState time;
		public ScreenOverlayItemState audioLevels;
		public ScreenOverlayItemState fileInfo;
		public ScreenOverlayItemState subtitles;
		public ScreenOverlayItemState captionGrid;
		public ScreenOverlayItemState graticules;
		public ScreenOverlayItemState customImage;
		public ScreenOverlayItemState customText;
		public ScreenOverlayItemState nameDropper;
		public ScreenOverlayItemState hdrLineRange;
		public ScreenOverlayItemState hdrHistogram;

		public static ScreenOverlayState Create(AXPlayerController axPlayerController, ScreenOverlay commandsScreenOverlay)
		{
			ScreenOverlayState state = new ScreenOverlayState();
			// The master overlay switch reports isEnabled as true unconditionally; only its
			// checked state depends on the controller.
			state.enabled = new ScreenOverlayItemState() { isChecked = axPlayerController.OverlayIsEnable(AXPlayerWrapper.OverlayFlag.Enable), isEnabled = true };
			// The SDI overlay takes its checked state from SDIOverlayEnabled rather than from an
			// overlay flag.
			state.sdiEnabled = new ScreenOverlayItemState() { isChecked = axPlayerController.SDIOverlayEnabled, isEnabled = commandsScreenOverlay.ToggleSDIOverlay_CanExecute() };
			// The time item reads isOverlayPositionEnabled, and its availability comes from
			// TogglePositionDisplay.
			state.time = new ScreenOverlayItemState() { isChecked = axPlayerController.isOverlayPositionEnabled, isEnabled = commandsScreenOverlay.TogglePositionDisplay_CanExecute() };
			state.audioLevels = new ScreenOverlayItemState() { isChecked = axPlayerController.OverlayIsEnable(AXPlayerWrapper.OverlayFlag.AudioLevels), isEnabled = commandsScreenOverlay.ToggleAudioLevels_CanExecute() };
			state.fileInfo = new ScreenOverlayItemState() { isChecked = axPlayerController.OverlayIsEnable(AXPlayerWrapper.OverlayFlag.FileInfo), isEnabled = commandsScreenOverlay.ToggleVideoProperties_CanExecute() };
			state.subtitles = new ScreenOverlayItemState() { isChecked = axPlayerController.OverlayIsEnable(AXPlayerWrapper.OverlayFlag.Subtitles), isEnabled = commandsScreenOverlay.ToggleClosedCaptions_CanExecute() };
			state.captionGrid = new ScreenOverlayItemState() { isChecked = axPlayerController.OverlayIsEnable(AXPlayerWrapper.OverlayFlag.CaptionGrid), isEnabled = commandsScreenOverlay.ToggleCaptionGrid_CanExecute() };
			state.graticules = new ScreenOverlayItemState() { isChecked = axPlayerController.OverlayIsEnable(AXPlayerWrapper.OverlayFlag.Graticules), isEnabled = commandsScreenOverlay.ToggleGraticules_CanExecute() };
			// Custom image reports checked whenever IsImageOrTextOverlayDisabledByPermission is
			// true, whatever its overlay flag. The same rule applies to custom text below.
			state.customImage = new ScreenOverlayItemState() { isChecked = axPlayerController.IsImageOrTextOverlayDisabledByPermission || axPlayerController.OverlayIsEnable(AXPlayerWrapper.OverlayFlag.CustomImage), isEnabled = commandsScreenOverlay.ToggleCustomImage_CanExecute() };
			state.customText = new ScreenOverlayItemState() { isChecked = axPlayerController.IsImageOrTextOverlayDisabledByPermission || axPlayerController.OverlayIsEnable(AXPlayerWrapper.OverlayFlag.CustomText), isEnabled = commandsScreenOverlay.ToggleCustomText_CanExecute() };
			// isHidden is true when the license lacks the NAMEDROPPER flag and false when it has
			// it. The checked and enabled values are filled either way.
			state.nameDropper = new ScreenOverlayItemState() { isChecked = axPlayerController.OverlayIsEnable(AXPlayerWrapper.OverlayFlag.NameDropper), isEnabled = commandsScreenOverlay.ToggleNameDropper_CanExecute(), isHidden = !LicenseMgr.instance.HasFlag(CommonClass.Applications.LicenseFlag.NAMEDROPPER) };
			state.hdrLineRange = new ScreenOverlayItemState() { isChecked = axPlayerController.OverlayIsEnable(AXPlayerWrapper.OverlayFlag.HDRLineRange), isEnabled = commandsScreenOverlay.ToggleHDRLineRange_CanExecute() };
			state.hdrHistogram = new ScreenOverlayItemState() { isChecked = axPlayerController.OverlayIsEnable(AXPlayerWrapper.OverlayFlag.HDRHistogram), isEnabled = commandsScreenOverlay.ToggleHDRHistogram_CanExecute() };
			return state;
		}

	}

	/// <summary>
	/// State of one toggle: whether it is on, whether it can be changed, and optionally whether it
	/// should be hidden.
	/// </summary>
	public class ScreenOverlayItemState
	{
		public bool isChecked = false;
		public bool isEnabled = false;
		/// <summary>
		/// Left null unless an item sets it explicitly, which Create does only for the name
		/// dropper.
		/// </summary>
		public bool? isHidden = null;
	}
}
