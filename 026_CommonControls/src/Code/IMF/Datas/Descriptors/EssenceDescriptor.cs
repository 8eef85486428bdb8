using System;

namespace CommonControls.Code.IMF.Datas.Descriptors
{
	/// <summary>
	/// Descriptor for a media essence file.
	/// </summary>
	public class EssenceDescriptor : Descriptor
	{
		#region Private fields
		private ContentDescriptor contentDescriptor;
		#endregion

		#region Public properties
		/// <summary>
		/// Gets or sets a content-descriptor instance that contains information of essence content.
		/// </summary>
		public ContentDescriptor ContentDescriptor
		{
			get
			{
				return this.contentDescriptor;
			}
			set
			{
				// Compares by Object.Equals, which for this type is reference equality unless a
				// subclass overrides Equals; only a different instance notifies.
				if (Object.Equals(this.contentDescriptor, value) == true)
				{
					return;
				}

				this.contentDescriptor = value;
				OnPropertyChanged(nameof(ContentDescriptor));
			}
		}
		#endregion

		#region Public functions
		/// <summary>
		/// Returns the <see cref="ContentDescriptor"/> value as a specified type
		/// (for example <see cref="WAVEPCMDescriptor"/>).
		/// </summary>
		public T GetContentDescriptor<T>() where T : ContentDescriptor
		{
			// Yields null both when no descriptor is set and when it is of another type, so a null
			// result does not tell the two cases apart.
			return this.ContentDescriptor as T;
		}
		#endregion

		#region Contructor(s)
		/// <summary>
		/// Initializes a new instance of the <see cref="EssenceDescriptor"/>-class.
		/// </summary>
		public EssenceDescriptor() : base()
		{
		}
		#endregion
	}
}
