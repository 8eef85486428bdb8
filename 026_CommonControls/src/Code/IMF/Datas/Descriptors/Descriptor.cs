using System;
using System.ComponentModel;

namespace CommonControls.Code.IMF.Datas.Descriptors
{
	/// <summary>
	/// Descriptors in IMF play an important role to describe the essence contents, sample rates,
	/// resolutions and provides an essential information to each package in the IMP. The
	/// <see cref="Descriptor"/> objects, which themselves form a complex structure in their own right,
	/// convey the necessary information to process the associated media content correctly for a specific
	/// workflow.
	/// </summary>
	public class Descriptor : INotifyPropertyChanged
	{
		#region Private fields
		private string id;
		#endregion

		#region Public properties

		/// <summary>
		/// An alpha-numeric identifier for this sample container description
		/// </summary>
		public string Id
		{
			get
			{
				return this.id;
			}
			set
			{
				// Case-sensitive ordinal check; setting the same Id again raises no
				// PropertyChanged.
				if (String.Equals(this.id, value, StringComparison.Ordinal) == true)
				{
					return;
				}

				this.id = value;
				OnPropertyChanged(nameof(Id));
			}
		}
		#endregion

		#region Constructor(s)
		/// <summary>
		/// Initializes a new instance of the <see cref="Descriptor"/>-class.
		/// </summary>
		public Descriptor()
		{
		}
		#endregion

		#region INotifyPropertyChanged Members

		/// <summary>
		/// Occurs when a property value changes.
		/// </summary>
		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Called when the <see cref="INotifyPropertyChanged.PropertyChanged"/> event is invoked.
		/// </summary>
		public virtual void OnPropertyChanged(string propertyName)
		{
			// The local copy keeps the null check and the call working on the same handler list
			// even if subscribers change concurrently.
			var PropertyChangedHandlers = this.PropertyChanged;
			if (PropertyChangedHandlers != null)
			{
				PropertyChangedHandlers(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		#endregion
	}
}
