/*
 * Models a display color encoding as objects that raise change notices: primaries, white point,
 * brightness range, encoding, signal range, diagonal size and application type. Each setter
 * returns early when the new value equals the stored one and otherwise raises PropertyChanged, so
 * listeners see only real changes. A derived class tests a given encoding against a preset and
 * treats alternate spellings of full signal range and of the bt1886 encoding as equal. Two
 * attribute classes carry integer identifiers and version lists as metadata.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CommonControls.Code.MainPlayer.DolbyVision.Data
{
	/// <summary>
	/// Lets XmlSerializer write and read PredefinedColorEncoding instances wherever a ColorEncoding
	/// is declared, emitting a type marker for the derived class.
	/// </summary>
	[XmlInclude(typeof(PredefinedColorEncoding))]
	public class ColorEncoding : INotifyPropertyChanged
	{
		/// <summary>
		/// Has no Equals override, so it is compared by reference everywhere except in IsMatched,
		/// which checks the six coordinates one by one.
		/// </summary>
		public class ColorPrimaries : INotifyPropertyChanged
		{
			#region Private Variable

			private double mRedX;
			private double mRedY;
			private double mGreenX;
			private double mGreenY;
			private double mBlueX;
			private double mBlueY;

			#endregion


			#region Public Variable and Property

			public double RedX
			{
				get { return mRedX; }
				set
				{
					// Uses exact double equality, so assigning the same value again raises
					// nothing. NaN never equals itself, so assigning NaN raises the event every
					// time; the other numeric setters behave the same way.
					if(mRedX == value)
						return;

					mRedX = value;
					OnPropertyChanged(nameof(RedX));
				}
			}

			public double RedY
			{
				get { return mRedY; }
				set
				{
					if(mRedY == value)
						return;

					mRedY = value;
					OnPropertyChanged(nameof(RedY));
				}
			}

			public double GreenX
			{
				get { return mGreenX; }
				set
				{
					if(mGreenX == value)
						return;

					mGreenX = value;
					OnPropertyChanged(nameof(GreenX));
				}
			}

			public double GreenY
			{
				get { return mGreenY; }
				set
				{
					if(mGreenY == value)
						return;

					mGreenY = value;
					OnPropertyChanged(nameof(GreenY));
				}
			}

			public double BlueX
			{
				get { return mBlueX; }
				set
				{
					if(mBlueX == value)
						return;

					mBlueX = value;
					OnPropertyChanged(nameof(BlueX));
				}
			}

			public double BlueY
			{
				get { return mBlueY; }
				set
				{
					if(mBlueY == value)
						return;

					mBlueY = value;
					OnPropertyChanged(nameof(BlueY));
				}
			}

			#endregion


			#region Public Function

			#region INotifyPropertyChanged implement

			[field: NonSerialized]
			public event PropertyChangedEventHandler PropertyChanged;

			public virtual void OnPropertyChanged(string propertyName)
			{
				PropertyChangedEventHandler localOnPropertyChanged = PropertyChanged;
				if(localOnPropertyChanged != null)
					localOnPropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
			#endregion

			#endregion
		}


		#region Private Variable

		private ColorPrimaries mPrimaries;
		private double mWhitePointX;
		private double mWhitePointY;
		private double mMinimumBrightness;
		private double mPeakBrightness;
		private string mEncoding;
		private string mSignalRange;
		private double mDiagonalSize;
		/// <summary>
		/// Defaults to ALL, so an encoding whose ApplicationType is never assigned matches only
		/// presets whose ApplicationType is ALL, ignoring case.
		/// </summary>
		private string mApplicationType = "ALL";

		#endregion


		#region Public Variable and Property

		public ColorPrimaries Primaries
		{
			get { return mPrimaries; }
			set
			{
				// Object.Equals falls back to reference equality here. Assigning a new
				// ColorPrimaries with identical coordinates still raises the event, while editing
				// coordinates inside the current instance raises nothing on this object.
				if (Object.Equals(mPrimaries, value))
					return;

				mPrimaries = value;
				OnPropertyChanged(nameof(Primaries));
			}
		}

		public double WhitePointX
		{
			get { return mWhitePointX; }
			set
			{
				if(mWhitePointX == value)
					return;

				mWhitePointX = value;
				OnPropertyChanged(nameof(WhitePointX));
			}
		}

		public double WhitePointY
		{
			get { return mWhitePointY; }
			set
			{
				if(mWhitePointY == value)
					return;

				mWhitePointY = value;
				OnPropertyChanged(nameof(WhitePointY));
			}
		}

		public double MinimumBrightness
		{
			get { return mMinimumBrightness; }
			set
			{
				if(mMinimumBrightness == value)
					return;

				mMinimumBrightness = value;
				OnPropertyChanged(nameof(MinimumBrightness));
			}
		}

		public double PeakBrightness
		{
			get { return mPeakBrightness; }
			set
			{
				if(mPeakBrightness == value)
					return;

				mPeakBrightness = value;
				OnPropertyChanged(nameof(PeakBrightness));
			}
		}

		public string Encoding
		{
			get { return mEncoding; }
			set
			{
				if (String.Equals(mEncoding, value, StringComparison.Ordinal))
					return;

				mEncoding = value;
				// IsEncoding_BT1886 is computed from Encoding, so its change notice is raised
				// before Encoding's own.
				OnPropertyChanged(nameof(IsEncoding_BT1886));
				OnPropertyChanged(nameof(Encoding));
			}
		}

		public string SignalRange
		{
			get { return mSignalRange; }
			set
			{
				if(String.Equals(mSignalRange, value, StringComparison.Ordinal))
					return;

				mSignalRange = value;
				OnPropertyChanged(nameof(IsFullSignalRange));
				OnPropertyChanged(nameof(SignalRange));
			}
		}

		public double DiagonalSize
		{
			get { return mDiagonalSize; }
			set
			{
				if(mDiagonalSize == value)
					return;

				mDiagonalSize = value;
				OnPropertyChanged(nameof(DiagonalSize));
			}
		}

		public string ApplicationType
		{
			get { return mApplicationType; }
			set
			{
				if(String.Equals(mApplicationType, value, StringComparison.Ordinal))
					return;

				mApplicationType = value;
				OnPropertyChanged(nameof(ApplicationType));
			}
		}

		public bool IsFullSignalRange
		{
			// Requires a non-null SignalRange. Either "computer" or "signal" in any letter case
			// counts as full range, so "Computer" gives true and "video" gives false.
			get { return this.SignalRange.Equals("computer", StringComparison.OrdinalIgnoreCase) || this.SignalRange.Equals("signal", StringComparison.OrdinalIgnoreCase); }
		}

		public bool IsEncoding_BT1886
		{
			// Requires a non-null Encoding; "gamma_bt1886" and "bt1886" count as the same encoding
			// regardless of case.
			get { return this.Encoding.Equals("gamma_bt1886", StringComparison.OrdinalIgnoreCase) || this.Encoding.Equals("bt1886", StringComparison.OrdinalIgnoreCase); }
		}

		#endregion


		#region Constructor and Destructor

		#endregion



		#region Public Function

		#region INotifyPropertyChanged implement

		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		public virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler localOnPropertyChanged = PropertyChanged;
			if(localOnPropertyChanged != null)
				localOnPropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion

		#endregion
	}


	public class PredefinedColorEncoding : ColorEncoding
	{
		/// <summary>
		/// Returns true only when both objects have Primaries and the following all match: the six
		/// primary coordinates, the white point and the peak brightness as exact doubles, and
		/// ApplicationType ignoring case. MinimumBrightness and DiagonalSize are not compared.
		/// Signal range and encoding are then checked with the equivalence rules below.
		/// </summary>
		public bool IsMatched(ColorEncoding colorEncoding)
		{
			if(colorEncoding.Primaries != null && this.Primaries != null)
			{
				if(colorEncoding.Primaries.RedX == this.Primaries.RedX && 
					colorEncoding.Primaries.RedY == this.Primaries.RedY && 
					colorEncoding.Primaries.GreenX == this.Primaries.GreenX && 
					colorEncoding.Primaries.GreenY == this.Primaries.GreenY && 
					colorEncoding.Primaries.BlueX == this.Primaries.BlueX &&
					colorEncoding.Primaries.BlueY == this.Primaries.BlueY &&
					colorEncoding.WhitePointX == this.WhitePointX &&
					colorEncoding.WhitePointY == this.WhitePointY &&
					colorEncoding.PeakBrightness == this.PeakBrightness &&
					String.Equals(colorEncoding.ApplicationType, this.ApplicationType, StringComparison.OrdinalIgnoreCase))
				{
					// A full-range preset accepts any full-range spelling, so a preset of "signal"
					// accepts "COMPUTER". Any other preset needs a case-insensitive exact match.
					if(this.IsFullSignalRange)
					{
						if(!colorEncoding.IsFullSignalRange)
							return false;
					}
					else
					{
						if(!colorEncoding.SignalRange.Equals(this.SignalRange, StringComparison.OrdinalIgnoreCase))
							return false;
					}

					// The same scheme applies to encoding: a preset of "bt1886" accepts
					// "gamma_bt1886", while any other preset encoding needs a case-insensitive
					// exact match.
					if(this.IsEncoding_BT1886)
					{
						if(!colorEncoding.IsEncoding_BT1886)
							return false;
					}
					else
					{
						if(!colorEncoding.Encoding.Equals(this.Encoding, StringComparison.OrdinalIgnoreCase))
							return false;
					}

					return true;
				}
			}

			return false;
		}
	}


	public class PredefinedTargetDisplayIDAttribute : Attribute
	{
		public int ID;
		public int dolbyVisionTargetDisplayID;

		public PredefinedTargetDisplayIDAttribute(int inID, int inDolbyVisionTargetDisplayID)
		{
			ID = inID;
			dolbyVisionTargetDisplayID = inDolbyVisionTargetDisplayID;
		}
	}


	public class SupportedDolbyVisionVersionAttribute : Attribute
	{
		public int[] versions;

		/// <summary>
		/// Because of params, the attribute can list any number of versions; listing none gives an
		/// empty array rather than null.
		/// </summary>
		public SupportedDolbyVisionVersionAttribute(params int[] inVersions)
		{
			versions = inVersions;
		}
	}
}
