/*
 * Gathers one file's path, raw XML text and parsed XDocument with values read from it: the content
 * mapping version, ValidateByMetafierResult, MaxFALL and MaxCLL, the color encoding, target
 * displays, shots and frame-rate settings. Each setter skips equal values and otherwise raises
 * PropertyChanged. The setters for Shots and TargetDisplays also announce the computed properties
 * that read them. The nested TargetDisplay class follows the same pattern for one display's flags,
 * ID, name and color encoding.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using IXVELIO.DataTypeHandle;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CommonControls.Code.MainPlayer.DolbyVision.Data
{
	public class DolbyVisionEachData : INotifyPropertyChanged
	{
		#region Private Variable

		private string mFilePath;
		private string mRawXml;
		private XDocument mXmlDoc;
		private Version mContentMappingVersion;
		private string mValidateByMetafierResult;
		private double mMaxFALL;
		private double mMaxCLL;
		private ColorEncoding mColorEncoding;
		private List<TargetDisplay> mTargetDisplays;
		private List<Shot> mShots;
		private double mFrameRate;
		private bool mbConvertForNotMatchFrameRate;

		#endregion


		#region Public Variable and Property

		public string FilePath
		{
			get { return mFilePath; }
			set
			{
				if(String.Equals(mFilePath, value, StringComparison.Ordinal))
					return;

				mFilePath = value;
				OnPropertyChanged(nameof(FilePath));
			}
		}

		public string RawXml
		{
			get { return mRawXml; }
			set
			{
				if(String.Equals(mRawXml, value, StringComparison.Ordinal))
					return;

				mRawXml = value;
				OnPropertyChanged(nameof(RawXml));
			}
		}

		/// <summary>
		/// Kept out of XML and JSON output, so only RawXml carries the document text when this
		/// object is serialized. After deserialization XmlDoc stays null until it is assigned
		/// again.
		/// </summary>
		[XmlIgnore]
		[JsonIgnore]
		public XDocument XmlDoc
		{
			get { return mXmlDoc; }
			set
			{
				if(Object.Equals(mXmlDoc, value))
					return;

				mXmlDoc = value;
				OnPropertyChanged(nameof(XmlDoc));
			}
		}

		/// <summary>
		/// VersionConverter writes the Version as a dotted string and parses it back, instead of
		/// the default object form with separate component fields.
		/// </summary>
		[JsonConverter(typeof(VersionConverter))]
		public Version ContentMappingVersion
		{
			get { return mContentMappingVersion; }
			set
			{
				if(Object.Equals(mContentMappingVersion, value))
					return;

				mContentMappingVersion = value;
				OnPropertyChanged(nameof(ContentMappingVersion));
			}
		}

		public string ValidateByMetafierResult
		{
			get { return mValidateByMetafierResult; }
			set
			{
				if(String.Equals(mValidateByMetafierResult, value, StringComparison.Ordinal))
					return;

				mValidateByMetafierResult = value;
				OnPropertyChanged(nameof(ValidateByMetafierResult));
			}
		}

		/// <summary>
		/// Derived from Shots: the In value of the first shot's Record. It is null when Shots fails
		/// the IsNullOrEmpty check, when the first entry is null, or when that entry has no Record.
		/// </summary>
		public long? FirstShotFrameOffset
		{
			get
			{
				if(this.Shots.IsNullOrEmpty())
					return null;

				var firstShot = this.Shots.FirstOrDefault();
				if(firstShot == null)
					return null;

				var record = firstShot.Record;
				if(record == null)
					return null;

				return record.In;
			}
		}

		public double MaxFALL
		{
			get { return mMaxFALL; }
			set
			{
				if(mMaxFALL == value)
					return;

				mMaxFALL = value;
				OnPropertyChanged(nameof(MaxFALL));
			}
		}

		public double MaxCLL
		{
			get { return mMaxCLL; }
			set
			{
				if(mMaxCLL == value)
					return;

				mMaxCLL = value;
				OnPropertyChanged(nameof(MaxCLL));
			}
		}

		public ColorEncoding ColorEncoding
		{
			get { return mColorEncoding; }
			set
			{
				// Compared by reference, since ColorEncoding has no Equals override; changes
				// inside the current ColorEncoding are raised by that object, not by this one.
				if(Object.Equals(mColorEncoding, value))
					return;

				mColorEncoding = value;
				OnPropertyChanged(nameof(ColorEncoding));
			}
		}

		/// <summary>
		/// 除了 To Be Processed Content 和 To Be Displayed Content 以外的目標顯示器
		/// </summary>
		public List<TargetDisplay> TargetDisplays
		{
			get { return mTargetDisplays; }
			set
			{
				if(Object.Equals(mTargetDisplays, value))
					return;

				mTargetDisplays = value;
				// MasteringDisplay is computed from this list, so it is announced too. Adding,
				// removing or editing items in the existing list raises neither notice.
				OnPropertyChanged(nameof(MasteringDisplay));
				OnPropertyChanged(nameof(TargetDisplays));
			}
		}

		public TargetDisplay MasteringDisplay
		{
			get
			{
				if(this.TargetDisplays.IsNullOrEmpty())
					return null;

				// Picks the first display flagged IsMastering and returns null if none is flagged;
				// when several are flagged, only the earliest in list order counts.
				return this.TargetDisplays.FirstOrDefault(td => td.IsMastering);
			}
		}

		/// <summary>
		/// 除了 1 個 To Be Processed Content 和 1 個 To Be Displayed Content 以外的 Shots
		/// </summary>
		public List<Shot> Shots
		{
			get { return mShots; }
			set
			{
				if(Object.Equals(mShots, value))
					return;

				mShots = value;
				// FirstShotFrameOffset reads the first shot, so replacing the list announces it as
				// well; in-place list changes do not.
				OnPropertyChanged(nameof(FirstShotFrameOffset));
				OnPropertyChanged(nameof(Shots));
			}
		}

		public double FrameRate
		{
			get { return mFrameRate; }
			set
			{
				if(mFrameRate == value)
					return;

				mFrameRate = value;
				OnPropertyChanged(nameof(FrameRate));
			}
		}

		public bool ConvertForNotMatchFrameRate
		{
			get { return mbConvertForNotMatchFrameRate; }
			set
			{
				if(mbConvertForNotMatchFrameRate == value)
					return;

				mbConvertForNotMatchFrameRate = value;
				OnPropertyChanged(nameof(ConvertForNotMatchFrameRate));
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


		public class TargetDisplay : INotifyPropertyChanged
		{
			/// <summary>
			/// Nullable so a display can have no preset type. Object.Equals in the setter compares
			/// the boxed values, so null to null and equal enum values both count as no change.
			/// </summary>
			private PredefinedTargetDisplayType? mPredefinedTargetDisplayType;
			private bool mbIsNotFromXML;
			private bool mbIsMastering;
			private int mID;
			private string mName;
			private ColorEncoding mColorEncoding;

			public PredefinedTargetDisplayType? PredefinedTargetDisplayType
			{
				get { return mPredefinedTargetDisplayType; }
				set
				{
					if(Object.Equals(mPredefinedTargetDisplayType, value))
						return;

					mPredefinedTargetDisplayType = value;
					OnPropertyChanged(nameof(PredefinedTargetDisplayType));
				}
			}

			public bool IsNotFromXML
			{
				get { return mbIsNotFromXML; }
				set
				{
					if(mbIsNotFromXML == value)
						return;

					mbIsNotFromXML = value;
					OnPropertyChanged(nameof(IsNotFromXML));
				}
			}

			/// <summary>
			/// Changing this raises only this item's PropertyChanged; the parent's MasteringDisplay
			/// is not announced again.
			/// </summary>
			public bool IsMastering
			{
				get { return mbIsMastering; }
				set
				{
					if(mbIsMastering == value)
						return;

					mbIsMastering = value;
					OnPropertyChanged(nameof(IsMastering));
				}
			}

			/// <summary>
			/// 實際出現在 XML 的 TargetDisplayID 要 +1
			/// </summary>
			public int ID
			{
				get { return mID; }
				set
				{
					if(mID == value)
						return;

					mID = value;
					OnPropertyChanged(nameof(ID));
				}
			}

			public string Name
			{
				get { return mName; }
				set
				{
					if(String.Equals(mName, value, StringComparison.Ordinal))
						return;

					mName = value;
					OnPropertyChanged(nameof(Name));
				}
			}

			public ColorEncoding ColorEncoding
			{
				get { return mColorEncoding; }
				set
				{
					// Reference comparison, as with the parent's ColorEncoding property.
					if(Object.Equals(mColorEncoding, value))
						return;

					mColorEncoding = value;
					OnPropertyChanged(nameof(ColorEncoding));
				}
			}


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
		}
	}
}
