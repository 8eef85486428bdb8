using System;
using System.ComponentModel;

namespace CommonControls.Code.IMF.Datas.Descriptors
{
	/// <summary>
	/// Base class for <see cref="EssenceDescriptor"/>-related classes.
	/// </summary>
	public class ContentDescriptor : INotifyPropertyChanged
	{
		#region Private fields
		private string instanceID;
		#endregion

		#region Public properties

		/// <summary>
		/// An alpha-numeric identifier for this audio sample container instance, unique within
		/// the package or context where it is used.
		/// </summary>
		public string InstanceID
		{
			get
			{
				return this.instanceID;
			}
			set
			{
				// Ordinal, case-sensitive comparison: "ab" and "AB" are different IDs, and an
				// unchanged value raises no notification.
				if (String.Equals(this.instanceID, value, StringComparison.Ordinal) == true)
				{
					return;
				}

				this.instanceID = value;
				OnPropertyChanged(nameof(InstanceID));
			}
		}

		#endregion

		#region Constructor(s)
		/// <summary>
		/// Initializes a new instance of the <see cref="ContentDescriptor"/>-class.
		/// </summary>
		public ContentDescriptor()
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
			// Copying the delegate into a local first means a handler removed on another thread
			// between the null check and the call cannot turn the call into a null dereference.
			var PropertyChangedHandlers = this.PropertyChanged;
			if (PropertyChangedHandlers != null)
			{
				PropertyChangedHandlers(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		#endregion
	}
}
