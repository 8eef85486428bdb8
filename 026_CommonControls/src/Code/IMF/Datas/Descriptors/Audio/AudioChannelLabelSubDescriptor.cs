using Newtonsoft.Json;
using IXVELIO.DataTypeHandle;
using System;

namespace CommonControls.Code.IMF.Datas.Descriptors.Audio
{
	/// <summary>
	/// Audio-metadata-registry-derived subdescriptor that has one audio channel properties.
	/// </summary>
	public class AudioChannelLabelSubDescriptor : SubDescriptor
	{
		#region Private fields
		private string mcaTagSymbol;
		private string mcaTagName;
		private int? mcaChannelID;
		#endregion

		#region Public properties

		/// <summary>
		/// The tag symbol of this audio channel. For example: left-channel-tag -> 'chL'.
		/// <para>
		/// Typically this tag consists of one letter and one or two additional letters or digits that
		/// represents the channel positioning, for example: 'chTbR'=Top back right.
		/// </para>
		/// </summary>
		public string MCATagSymbol
		{
			get
			{
				return this.mcaTagSymbol;
			}
			set
			{
				if (String.Equals(this.mcaTagSymbol, value, StringComparison.Ordinal) == true)
				{
					return;
				}

				this.mcaTagSymbol = value;
				// The derived property has no field of its own, so its notification is raised
				// here; otherwise views bound to it would keep the old value.
				OnPropertyChanged(nameof(MCATagSymbol_WithoutGroupName));
				OnPropertyChanged(nameof(MCATagSymbol));
			}
		}


		/// <summary>
		/// The tag symbol of this audio channel without group name.
		/// </summary>
		[JsonIgnore]
		public string MCATagSymbol_WithoutGroupName
		{
			get
			{
				// Guards the trims below, which would otherwise run on a null symbol.
				if (this.MCATagSymbol.IsNullOrEmpty(false) == true)
				{
					return null;
				}
				// The prefixes are removed in this order, so "chL" becomes "L", while "gg" is also
				// removed even if it follows "ch" or "sg"; whether repeated prefixes are all
				// removed depends on TrimStart.
				var withoutGroup = this.MCATagSymbol.TrimStart("ch").TrimStart("sg").TrimStart("gg");
				return withoutGroup;
			}
		}

		/// <summary>
		/// The tag name of an audio channel. For example: 'Front left'.
		/// </summary>
		public string MCATagName
		{
			get
			{
				return this.mcaTagName;
			}
			set
			{
				if (String.Equals(this.mcaTagName, value, StringComparison.Ordinal) == true)
				{
					return;
				}

				this.mcaTagName = value;
				OnPropertyChanged(nameof(MCATagName));
			}
		}

		///<summary>
		/// The channel id of an audio channel. Ranges form 1..64.
		/// </summary>
		public int? MCAChannelID
		{
			get
			{
				return this.mcaChannelID;
			}
			set
			{
				// Nullable.Equals treats two nulls as equal, and a null versus a number as
				// different, so clearing the ID notifies once.
				if (Nullable.Equals(this.mcaChannelID, value) == true)
				{
					return;
				}

				this.mcaChannelID = value;
				OnPropertyChanged(nameof(MCAChannelID));
			}
		}

		#endregion

		#region Constructor(s)
		/// <summary>
		/// Initializes a new instance of the <see cref="AudioChannelLabelSubDescriptor"/>-class.
		/// </summary>
		public AudioChannelLabelSubDescriptor()
		{
		}
		#endregion
	}
}
