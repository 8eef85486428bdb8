/*
 * Asks the user for the frame rate of a Scenarist closed-caption file, chosen from a fixed list of
 * eleven entries. The constructor sets the message, registers the OK and Cancel commands and
 * builds the list. When a rate is passed in, it also preselects the first matching entry through
 * frameRateIndex. After the dialog closes, GetSelectedFrameRate maps the combo box's SelectedIndex
 * back into the same list, so the list order and the combo contents must stay aligned.
 */
using static Captions_Decoder.ScenaristClosedCaption;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;

#nullable enable

namespace CommonControls.Controls.MainPlayer.Dialog.Subtitles
{
	/// <summary>
	/// Interaction logic for SCCFrameRateSelector.xaml
	/// </summary>
	public partial class SCCFrameRateSelector : IXVELIO.WPF.Windows.RWindow.RWindow, INotifyPropertyChanged
	{
		#region Variables
		private string? _displayMessage;
		#endregion
		#region Public Variables
		public string? displayMessage {
			           get {
				return _displayMessage;
			}
			set {
				if (string.Equals(_displayMessage, value)) {
					return;
				}
				_displayMessage = value;
				OnPropertyChanged("displayMessage");
			}
		}
		#endregion
		#region New Public Variables
		// Needs to be private, ({} set don't work)
		private int _frameRateIndex;
		/// <summary>
		/// Indexes availableSCCFrameRates and stays 0, the first entry, when no rate is passed or
		/// none matches; setting it to 0 therefore raises no notification.
		/// </summary>
		public int frameRateIndex {
			           get {
				return _frameRateIndex;
			}
			set {
				if (_frameRateIndex == value) {
					return;
				}
				_frameRateIndex = value;
				OnPropertyChanged("frameRateIndex");
			}
		}

		private bool _allowFrameRateOverride;
		/// <summary>
		/// This value is stored from the constructor argument and announced for binding, and
		/// nothing in this class reads it back.
		/// </summary>
		public bool allowFrameRateOverride {
			           get {
				return _allowFrameRateOverride;
			}
			set {
				if (_allowFrameRateOverride == value) {
					return;
				}
				_allowFrameRateOverride = value;
				OnPropertyChanged("allowFrameRateOverride");
			}
		}
		#pragma warning disable 1591
		#endregion
		private List<SCCFrameRateData> availableSCCFrameRates = new List<SCCFrameRateData>();
		public SCCFrameRateSelector(string? sMessage, double? dbFrameRate = null, bool? bDropFrame = null, bool bAllowFrameRateOverride = true)
		{
			this.InitializeComponent();

			this.allowFrameRateOverride = bAllowFrameRateOverride;

			// A null message falls back to the default prompt from the resource strings.
			if (sMessage == null)
			{
				this.displayMessage = CommonControls.resources.Strings.SelectSCCFrameRate;
			}
			else
			{
				this.displayMessage = sMessage;
			}

			CommandBindings.Add(new CommandBinding(IXVELIO.WPF.Commands.GeneralRoutedUICommands.OK, OK_Executed, OK_CanExecute));
			CommandBindings.Add(new CommandBinding(IXVELIO.WPF.Commands.GeneralRoutedUICommands.Cancel, Cancel_Executed));

			// Order matters here, because the preselection loop takes the first match and
			// GetSelectedFrameRate indexes this list directly by position.
			availableSCCFrameRates.Add(new SCCFrameRateData { SCCFrameRate = IXVELIO.Util.VideoMaths.NTSC24 });
			availableSCCFrameRates.Add(new SCCFrameRateData { SCCFrameRate = 24 });
			availableSCCFrameRates.Add(new SCCFrameRateData { SCCFrameRate = 25 });
			availableSCCFrameRates.Add(new SCCFrameRateData { SCCFrameRate = IXVELIO.Util.VideoMaths.NTSC30 });
			// Three entries share the NTSC30 rate and differ only in dropFrame (left at its
			// default, true, and false), so each possible bDropFrame value has an entry to match.
			availableSCCFrameRates.Add(new SCCFrameRateData { SCCFrameRate = IXVELIO.Util.VideoMaths.NTSC30, dropFrame = true});
			availableSCCFrameRates.Add(new SCCFrameRateData { SCCFrameRate = IXVELIO.Util.VideoMaths.NTSC30, dropFrame = false });
			availableSCCFrameRates.Add(new SCCFrameRateData { SCCFrameRate = 30 });
			availableSCCFrameRates.Add(new SCCFrameRateData { SCCFrameRate = 48 });
			availableSCCFrameRates.Add(new SCCFrameRateData { SCCFrameRate = 50 });
			availableSCCFrameRates.Add(new SCCFrameRateData { SCCFrameRate = IXVELIO.Util.VideoMaths.NTSC60 });
			availableSCCFrameRates.Add(new SCCFrameRateData { SCCFrameRate = 60 });

			if (dbFrameRate != null)
			{
				bool bDone = false;
				// The bDone flag ends the loop at the first entry that matches.
				for (int i = 0; i < availableSCCFrameRates.Count && !bDone; i++)
				{
					SCCFrameRateData ad = availableSCCFrameRates[i];
					// Rates are compared by truncating to hundredths, so 29.97002 and 29.97 both
					// give 2997. For a 29.97 input the 29.97 entries are matched on dropFrame
					// alone, and the first whose dropFrame equals
					// bDropFrame (null, true or false) wins.
					if ((int)(IXVELIO.Util.VideoMaths.NTSC30 * 100.0) == (int)((dbFrameRate ?? 0) * 100.0)
						&& (int)(IXVELIO.Util.VideoMaths.NTSC30 * 100.0) == (int)(ad.SCCFrameRate * 100.0))
					{
						if (ad.dropFrame == bDropFrame)
						{
							this.frameRateIndex = i;
							bDone = true;
						}
					}
					else if ((int)((dbFrameRate ?? 0) * 100.0) == (int)(ad.SCCFrameRate * 100.0))
					{
						this.frameRateIndex = i;
						bDone = true;
					}
				}
			}
		}

		public void SetFilename(string sFilename)
		{
			tbMessage.Text = string.Format(CommonControls.resources.Strings.SCCFileIssue, sFilename);
		}

		public SCCFrameRateData GetSelectedFrameRate()
		{
			// SelectedIndex is -1 when nothing is selected, and the indexer then throws
			// ArgumentOutOfRangeException.
			return availableSCCFrameRates[cmbFrameRate.SelectedIndex];
		}

		private void Cancel_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			// A false DialogResult closes the dialog and makes ShowDialog return false.
			DialogResult = false;
		}
		private void OK_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			this.DialogResult = true;
		}

		private void OK_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		private void SCCFrameRateSelectorDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{

		}

		#region INotifyPropertyChanged
		public event PropertyChangedEventHandler? PropertyChanged;

		public virtual void OnPropertyChanged(string propertyName)
		{
			// The handler is copied first so that a subscriber removed between the check and the
			// call cannot leave it null.
			PropertyChangedEventHandler? handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		#endregion
	}
}
