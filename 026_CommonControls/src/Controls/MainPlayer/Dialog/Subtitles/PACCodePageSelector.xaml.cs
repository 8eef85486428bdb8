/*
 * Lets the user pick two PAC subtitle code pages from lists built from the PACSubtitleCodePage
 * enum. The constructor fills pacCodes by reflection and starts both selections on the first
 * entry. Callers can then disable a selector with EnablePacCodeSelectors, preset the selections
 * with SetDefaultCodePages, show the dialog and read the result through GetPacCode. The setters
 * raise PropertyChanged so that bound controls follow the selections.
 */
using static CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.Subtitle;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

#nullable enable

namespace CommonControls.Controls.MainPlayer.Dialog.Subtitles
{
	/// <summary>
	/// Interaction logic for PACCodePageSelector.xaml
	/// </summary>
	public partial class PACCodePageSelector : IXVELIO.WPF.Windows.RWindow.RWindow, INotifyPropertyChanged
	{
		#region Variables
		/// <summary>
		/// Each entry's ID is the position of its name in Enum.GetNames, not a value read from the
		/// enum member.
		/// </summary>
		private List<pacCodeData> _pacCodes;
		#endregion
		#region Public Variables
		public List<pacCodeData> pacCodes {
			           get {
				return _pacCodes;
			}
			set {
				// Neither List nor pacCodeData overrides Equals, so this compares references, and
				// assigning the same instance again raises no notification.
				if (object.Equals(_pacCodes, value)) {
					return;
				}
				_pacCodes = value;
				OnPropertyChanged("pacCodes");
			}
		}
		#endregion
		#region New Public Variables
		// Needs to be private, ({} set don't work)
		private pacCodeData _selectedPacCode;
		public pacCodeData selectedPacCode {
			           get {
				return _selectedPacCode;
			}
			set {
				if (object.Equals(_selectedPacCode, value)) {
					return;
				}
				_selectedPacCode = value;
				OnPropertyChanged("selectedPacCode");
			}
		}
		#endregion
		#region Public Variables
		private pacCodeData _selectedPacCode2;
		public pacCodeData selectedPacCode2 {
			           get {
				return _selectedPacCode2;
			}
			set {
				if (object.Equals(_selectedPacCode2, value)) {
					return;
				}
				_selectedPacCode2 = value;
				OnPropertyChanged("selectedPacCode2");
			}
		}
		#pragma warning disable 1591
		#endregion
		public PACCodePageSelector()
		{
			this.InitializeComponent();
			this.pacCodes = new List<pacCodeData>();
			var pacCodeValues = typeof(PACSubtitleCodePage);
			string[] names = System.Enum.GetNames(pacCodeValues);
			if (names != null)
			{
				int index = 0;
				foreach (string name in names)
				{
					var fis = pacCodeValues.GetField(name);
					// A DescriptionAttribute supplies the display text, and a member without one
					// is shown by its enum name.
					object[] attrs = fis.GetCustomAttributes(typeof(DescriptionAttribute), true);

					if (attrs != null && attrs.Length > 0)
					{
						foreach (DescriptionAttribute attr in attrs)
						{
							this.pacCodes.Add(new pacCodeData { pacCode = attr.Description, ID = index});
						}
					}
					else
					{
						this.pacCodes.Add(new pacCodeData { pacCode = name, ID = index });
					}
					// The index advances once per name, so the first name gets ID 0, the second ID
					// 1, and so on.
					index += 1;
				}
			}
			if (pacCodes.Count > 0)
			{
				// The last enum entry is dropped and never offered, and both selections then start
				// on the first remaining entry.
				pacCodes.RemoveAt(pacCodes.Count - 1);
				this.selectedPacCode = pacCodes[0];
				this.selectedPacCode2 = pacCodes[0];
			}
			CommandBindings.Add(new CommandBinding(IXVELIO.WPF.Commands.GeneralRoutedUICommands.OK, OK_Executed, OK_CanExecute));
		}

		public CaptionsDecoderLibrary.CaptionsDecoderLibrary.cPACCodePages? GetPacCode()
		{
			// Returns null while either selection is unset; otherwise it packs the two IDs as code
			// pages 1 and 2.
			if( selectedPacCode != null && selectedPacCode2 != null)
			{
				CaptionsDecoderLibrary.CaptionsDecoderLibrary.cPACCodePages? returnValue = new CaptionsDecoderLibrary.CaptionsDecoderLibrary.cPACCodePages();
				returnValue.CodePage1 = selectedPacCode.ID;
				returnValue.CodePage2 = selectedPacCode2.ID;
				return returnValue;
			}
			return null;
		}

		public void EnablePacCodeSelectors(bool bEnablePrimaryPACCodeSelector, bool bEnableSecondaryPACCodeSelector)
		{
			// This only disables, so passing true leaves a selector disabled by an earlier call
			// still disabled.
			if (!bEnablePrimaryPACCodeSelector)
			{
				this.PACCodeSelector1.IsEnabled = false;
			}
			if (!bEnableSecondaryPACCodeSelector)
			{
				this.PACCodeSelector2.IsEnabled = false;
			}
		}

		public void SetDefaultCodePages(PACSubtitleCodePage codePage1, PACSubtitleCodePage codePage2)
		{
			// OnDemand keeps the current selection. Any other value is matched against entry IDs
			// by its integer value, and First throws InvalidOperationException when no entry
			// carries that ID.
			if (codePage1 != PACSubtitleCodePage.OnDemand)
			{
				selectedPacCode = pacCodes.First(x => x.ID == (int)codePage1);
			}
			if (codePage2 != PACSubtitleCodePage.OnDemand)
			{
				selectedPacCode2 = pacCodes.First(x => x.ID == (int)codePage2);
			}
		}

		public void SetFilename(string sFilename)
		{
			tbMessage.Text = string.Format(CommonControls.resources.Strings.PACCodePage, sFilename);
		}

		private void OK_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			// Setting DialogResult closes a dialog shown with ShowDialog, which then returns true.
			this.DialogResult = true;
		}

		private void OK_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		#region INotifyPropertyChanged
		public event PropertyChangedEventHandler? PropertyChanged;

		public virtual void OnPropertyChanged(string propertyName)
		{
			// The handler is copied to a local so that a subscriber removed between the check and
			// the call cannot leave it null.
			PropertyChangedEventHandler? handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		#endregion

		#region Public Classes
		public class pacCodeData 
		{
			public int ID { get; set; }
			public string? pacCode { get; set; }
		}
		#endregion
	}
}
