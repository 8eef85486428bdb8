using System;
using System.ComponentModel;

namespace CommonControls.Code.IMF.Datas.Descriptors
{
	/// <summary>
	/// Base class for classes that describe a single aspect of a <see cref="ContentDescriptor"/> derived class.
	/// <para>Examples:</para>
	/// <para>- Audio channel assignments.</para>
	/// <para>- Video frame layout.</para>
	/// </summary>
	public class SubDescriptor : INotifyPropertyChanged
	{
		#region Private fields
		private string instanceID;
		#endregion

		#region Public properties

		/// <summary>
		/// Gets or sets alpha-numeric ID for this particular descriptor/parameter instance.
		/// </summary>
		public string InstanceID
		{
			get
			{
				return this.instanceID;
			}
			set
			{
				// Case-sensitive ordinal comparison; only a real change raises PropertyChanged, so
				// bound views are not refreshed needlessly.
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
		/// Initializes a new instance of the <see cref="SubDescriptor"/>-class.
		/// </summary>
		public SubDescriptor()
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
			// Reading the event into a local prevents a race where the last handler unsubscribes
			// after the null check.
			var PropertyChangedHandlers = this.PropertyChanged;
			if (PropertyChangedHandlers != null)
			{
				PropertyChangedHandlers(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		#endregion
	}
}
