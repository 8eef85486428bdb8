/*
 * Bindable model of one preprocessed track. Each setter raises PropertyChanged only when the value
 * actually changes, and strings are compared ordinally.
 */
using IXVELIO;

namespace CommonControls.Code.MainPlayer.Data {
	public class PreProcessedTracks : System.ComponentModel.INotifyPropertyChanged {
		private string trackName;
		private bool selected;
		private string userDefinedMetadata;

		public string TrackName {
			get { return trackName; }
			set {
				if (string.Equals(trackName, value, System.StringComparison.Ordinal)) {
					return;
				}
				trackName = value;
				OnPropertyChanged("TrackName");
			}
		}
		public bool Selected {
			get { return selected; }
			set {
				if (selected == value) {
					return;
				}
				selected = value;
				OnPropertyChanged("Selected");
			}
		}
		public string UserDefinedMetadata {
			get { return userDefinedMetadata; }
			set {
				if (string.Equals(userDefinedMetadata, value, System.StringComparison.Ordinal)) {
					return;
				}
				userDefinedMetadata = value;
				OnPropertyChanged("UserDefinedMetadata");
			}
		}
		/// <summary>
		/// The field target keeps the compiler-generated delegate out of serialization, so
		/// subscribers are not serialized with the track.
		/// </summary>
		[field: System.NonSerialized]
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		public virtual void OnPropertyChanged(string propertyName) {
			// Copying to a local first means an unsubscribe between the null check and the call
			// cannot turn the invoke into a null call.
			System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null) {
				handler.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
