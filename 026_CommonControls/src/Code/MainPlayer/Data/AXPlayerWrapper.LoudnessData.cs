/*
 * Holds one set of loudness readings as doubles, and tags each plotted reading with a
 * LoudnessPlotConfig giving its description resource in Strings, a hex colour and a plot order.
 * The order values 0 to 7 each appear once but do not follow declaration order: momentary is 0,
 * the integrated reading 1 and truePeak 7.
 */
using CommonControls.Controls.MainPlayer.AudioLoudnessMeter;
using CommonControls.resources;

namespace CommonControls.Code.MainPlayer.Data
{
	public partial class AXPlayerWrapper
	{
		public class LoudnessData
		{
			/// <summary>
			/// The @ escapes the C# keyword, so the member's name is plain global.
			/// </summary>
			[LoudnessPlotConfig
			(
				descriptionParam: nameof(Strings.AudioLoudnessMeter_MeterValueDescription_Integrated),
				resourceType: typeof(Strings), colorHex: "#3366CC", order: 1
			)]
			public double @global { get; set; }

			[LoudnessPlotConfig
			(
				descriptionParam: nameof(Strings.AudioLoudnessMeter_MeterValueDescription_Momentary),
				resourceType: typeof(Strings), colorHex: "#A89F4D", order: 0
			)]
			public double momentary { get; set; }

			[LoudnessPlotConfig
			(
				descriptionParam: nameof(Strings.AudioLoudnessMeter_MeterValueDescription_MomentaryMax),
				resourceType: typeof(Strings), colorHex: "#C16F2D", order: 3
			)]
			public double maxMomentary { get; set; }

			[LoudnessPlotConfig
			(
				descriptionParam: nameof(Strings.AudioLoudnessMeter_MeterValueDescription_ShortTerm),
				resourceType: typeof(Strings), colorHex: "#68B86D", order: 2
			)]
			public double shortTerm { get; set; }

			[LoudnessPlotConfig
			(
				descriptionParam: nameof(Strings.AudioLoudnessMeter_MeterValueDescription_ShortTermMax),
				resourceType: typeof(Strings), colorHex: "#2B512E", order: 4
			)]
			public double maxShortTerm { get; set; }

			/// <summary>
			/// The only reading here with no LoudnessPlotConfig attribute.
			/// </summary>
			public double range { get; set; }

			[LoudnessPlotConfig
			(
				descriptionParam: nameof(Strings.AudioLoudnessMeter_MeterValueDescription_TruePeak),
				resourceType: typeof(Strings), colorHex: "#7D3E5E", order: 7
			)]
			public double truePeak { get; set; }

			[LoudnessPlotConfig
			(
				descriptionParam: nameof(Strings.AudioLoudnessMeter_MeterValueDescription_SamplePeak),
				resourceType: typeof(Strings), colorHex: "#826565", order: 6
			)]
			public double samplePeak { get; set; }

			/// <summary>
			/// Alone among these readings it also carries an attribute naming
			/// DolbyDialogueIntelligence as its only possible decoder type.
			/// </summary>
			[LoudnessPlotConfig
			(
				descriptionParam: nameof(Strings.AudioLoudnessMeter_MeterValueDescription_IntegratedSpeechGating),
				resourceType: typeof(Strings), colorHex: "#A81B36", order: 5
			)]
			[LoudnessPlotConfigPossibleLoudnessDecoderTypes
			(
				LoudnessDecoderType.DolbyDialogueIntelligence
			)]
			public double integratedSpeechGating { get; set; }
		}
	}
}
