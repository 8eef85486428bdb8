using System;

namespace CommonControls.Code.IMF.Datas
{
	/// <summary>
	/// A class to manage/sotree all essential information about a video.
	/// </summary>
	public class Video : CommonControls.Code.PackageReader.Datas.Video, IMediaAsset
	{
		#region Private fields
		private string sourceEncoding;
		#endregion

		#region Public properties

		/// <summary>
		/// Defines the encoding of subtitles.
		/// </summary>
		public string SourceEncoding
		{
			get
			{
				return this.sourceEncoding;
			}
			set
			{
				// Ordinal comparison means a value differing only in case still counts as a change
				// and raises a notification; assigning the same text twice raises nothing.
				if (String.Equals(this.sourceEncoding, value, StringComparison.Ordinal) == true)
				{
					return;
				}

				this.sourceEncoding = value;
				OnPropertyChanged(nameof(SourceEncoding));
			}
		}

		#endregion

		#region Contructor(s)

		/// <summary>
		/// Initializes a new instance of the <see cref="Video"/>-class.
		/// </summary>
		public Video() : base()
		{
		}
		#endregion
	}
}
