using CommonControls.Code.IMF.Datas.Descriptors.Audio;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CommonControls.Code.IMF.Datas.Descriptors
{
	/// <summary>
	/// Provides additional information required for how to read a WAVE PCM audio siampe container.
	/// </summary>
	public class WAVEPCMDescriptor : ContentDescriptor
	{
		#region Private fields
		private List<SubDescriptor> subDescriptors;
		#endregion

		#region Public properties
		/// <summary>
		/// Gets or sets a set of sub-descriptors that are carried by this descriptor.
		/// <para>Examples:</para>
		/// <para>- Audio channel assignments</para>
		/// <para>- Gain</para>
		/// </summary>
		public List<SubDescriptor> SubDescriptors
		{
			get
			{
				return this.subDescriptors;
			}
			set
			{
				// Object.Equals on a list compares references, so assigning a different list with
				// the same items still notifies, while adding to the current list never does.
				if (Object.Equals(this.subDescriptors, value) == true)
				{
					return;
				}

				this.subDescriptors = value;
				OnPropertyChanged(nameof(SubDescriptors));
			}
		}
		#endregion

		#region Contructor(s)
		/// <summary>
		/// Initializes a new instance of the <see cref="WAVEPCMDescriptor"/>-class.
		/// </summary>
		public WAVEPCMDescriptor() : base()
		{
			// Starting with an empty list lets callers add items without a null check; the list
			// can still be set to null later.
			this.SubDescriptors = new List<SubDescriptor>();
		}
		#endregion

		#region Public functions
		/// <summary>
		/// Returns a collection containing a specific type of sub-descriptor(s) that were found in
		/// the <see cref="SubDescriptors"/>-collection.
		/// </summary>
		public IEnumerable<T> GetSubDescriptors<T>() where T : SubDescriptor
		{
			// Returns null rather than an empty sequence when the list was set to null, so callers
			// must check for null before enumerating.
			if (this.SubDescriptors == null)
			{
				return null;
			}

			// OfType filters lazily, so the result reflects the list as it is at enumeration time,
			// not at this call, and skips null entries.
			return this.SubDescriptors.OfType<T>();
		}
		#endregion
	}
}
