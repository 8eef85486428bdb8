using System.Collections.Generic;

namespace CommonControls.Code.MainPlayer.Data
{
	public partial class AXPlayerWrapper
	{
		/// <summary><a href="https://json2csharp.com/json-to-csharp">Json To C#</a></summary>
		/// <remarks>
		/// Field names are not directly used as the name in json field must be in non-camelCase.
		/// </remarks>
		public partial class AudioWaveformLoudnessLevelsJsonResult
		{
			/// <summary>
			/// Null when the JSON holds no tracks array.
			/// </summary>
			public List<Track> tracks { get; set; }

			public partial class Track
			{
				/// <summary>Index of the source or track (video, mixed, audio). Not unique amongst all tracks, need to add together with track type to get the source unique id.</summary>
				public int index;

				/// <summary>Unique id of the source or track (video, mixed, audio). Also equivalent to mp4 boxes, but int store in case mp4 is <see cref="int.MaxValue"/>.</summary>
				public ulong unique_id;

				/// <summary>
				/// Apply to all fields: Loudness, <see cref="truepeaks"/>, <see cref="samplepeaks"/>, <see cref="integrated_speech_gating"/>.
				/// </summary>
				public string measurement_mode;
				/// <summary>
				/// Speaker layout as text, as sent in the JSON.
				/// </summary>
				public string speaker_config;

				/// <summary>The total number of channels in the analysis.</summary>
				public int channels;

				/// <summary>
				/// How much of the track has been analysed so far. The loudness values below can be
				/// partial until this completes.
				/// </summary>
				public int percentage_analysed;
				public double integrated_loudness;
				public double momentary_loudness;
				public double max_momentary_loudness;
				public double short_term_loudness;
				public double max_short_term_loudness;
				public double loudness_range;
				public double integrated_speech_gating;
				/// <summary>
				/// One entry per peak reading, left null when absent from the JSON.
				/// </summary>
				public List<PeakValue> truepeaks;
				public List<PeakValue> samplepeaks;
			}
		}
	}
}
