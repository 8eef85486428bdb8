/*
 * Builds a per-track JSON view of an asset's audio extra metadata, together with field
 * descriptions of the ExtraMetadata type. Create combines two helpers.
 * CreateExtraMetadataForEachTracks walks the asset's audio list, skips tracks without extra
 * metadata and turns each remaining one into a JObject through CreateExtraMetadata. That method
 * serializes with Newtonsoft.Json and then replaces some Dolby SampleRate and DataRate values with
 * formatted display values. Both CreateExtraMetadata and the field-description builder catch every
 * exception and return null, so callers must expect null in place of an error.
 */
using static CommonControls.Code.MainPlayer.WebSocket.AssetMetadataForIrisCloudHelper;

using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Code.MainPlayer.Data.AssetMetadata;
using static CommonControls.Code.MainPlayer.Data.AssetMetadata.Audio;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using IXVELIO.Attributes;
using IXVELIO.DataTypeHandle;
using IXVELIO.Video;

using System;
using System.Collections.Generic;

using AXPlayerWrapper = CommonControls.Code.MainPlayer.Data.AXPlayerWrapper;

namespace CommonControls.Code.MainPlayer.WebSocket.Data
{
	public class AssetMetadata_Audio_ExtraMetadata
	{
		public List<ExtraMetadataForEachAudioTrack> datas;

		public IEnumerable<AssetMetadataExtendedData.FieldDescription> fieldDescriptions;

		public static IEnumerable<AssetMetadataExtendedData.FieldDescription> CreateAudioExtraMetadatasFieldDescriptions()
		{
			// The description list is derived from typeof(ExtraMetadata) alone. Any exception
			// during the lookup becomes a null return.
			try
			{
				ExtraMetadata d = new ExtraMetadata();
				d.dolbyDigitalPlusEvolutionStatus = new AXPlayerWrapper.DolbyDigitalPlusEvolutionStatus();
				d.dolbyDigitalPlusMetadata = new AXPlayerWrapper.DolbyDigitalPlusMetadata();
				d.dolbyAtmosMetadata = new AXPlayerWrapper.DolbyAtmosMetadata();
				d.dolbyAtmosMasterMetadata = new AXPlayerWrapper.DolbyAtmosMasterMetadata();
				d.dolbyEMetadata = new AXPlayerWrapper.DolbyEMetadata();

				var r = AssetMetadataExtendedData.GetFieldDescriptionForType(typeof(ExtraMetadata));
				// An empty result is returned as null rather than as an empty sequence, so
				// consumers see the same value for "nothing" and for failure.
				if (r.IsNullOrEmpty())
					return null;

				return r;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Either field of the result can be null: datas when the asset or its audio list is
		/// missing or empty, fieldDescriptions when the lookup fails or finds nothing.
		/// </summary>
		public static AssetMetadata_Audio_ExtraMetadata Create(AssetMetadata assetMetadata)
		{
			AssetMetadata_Audio_ExtraMetadata d = new AssetMetadata_Audio_ExtraMetadata();
			d.datas = CreateExtraMetadataForEachTracks(assetMetadata);
			d.fieldDescriptions = CreateAudioExtraMetadatasFieldDescriptions();
			return d;
		}

		public static List<ExtraMetadataForEachAudioTrack> CreateExtraMetadataForEachTracks(AssetMetadata assetMetadata)
		{
			if (assetMetadata == null)
				return null;

			var audios = assetMetadata.audios;
			if (audios.IsNullOrEmpty())
				return null;

			var datas = new List<ExtraMetadataForEachAudioTrack>();
			// trackNo keeps the index in the asset's audio list, not the position in datas. If
			// only tracks 0 and 2 carry extra metadata, datas holds two entries with trackNo 0 and
			// 2. An entry's extraMetadata can still be null if its conversion threw.
			for (int i = 0; i < audios.Count; i++)
			{
				var exMd = audios[i].extraMetadata;
				if (exMd == null)
					continue;
				datas.Add(new ExtraMetadataForEachAudioTrack() { trackNo = i, extraMetadata = CreateExtraMetadata(exMd) });
			}

			return datas;
		}

		public static JObject CreateExtraMetadata(ExtraMetadata extraMetadata)
		{
			try
			{
				// Round-tripping through a JSON string yields a mutable JObject whose keys match
				// the serialized member names, so the values below can be overwritten in place.
				var jObj = JObject.Parse(JsonConvert.SerializeObject(extraMetadata));

				// A section is rewritten only when the source object has it. For a null section
				// there is no nested object whose SampleRate could be replaced.
				if (extraMetadata.dolbyDigitalPlusMetadata != null)
				{
					var ddpMd = jObj["dolbyDigitalPlusMetadata"];
					// The raw value is formatted with the DisplayWithFormatInUnitsAttribute found
					// on the same-named property of the source metadata object.
					ddpMd["SampleRate"] = AssetMetadataForIrisCloudHelper.DisplayWithFormatInUnits(ddpMd.Value<object>("SampleRate"), extraMetadata.dolbyDigitalPlusMetadata.GetCustomAttrbuteByPropertyName<DisplayWithFormatInUnitsAttribute>("SampleRate"));
					ddpMd["DataRate"] = AssetMetadataForIrisCloudHelper.DisplayWithFormatInUnits(ddpMd.Value<object>("DataRate"), extraMetadata.dolbyDigitalPlusMetadata.GetCustomAttrbuteByPropertyName<DisplayWithFormatInUnitsAttribute>("DataRate"));
				}

				if (extraMetadata.dolbyAtmosMetadata != null)
				{
					var atmosMd = jObj["dolbyAtmosMetadata"];
					atmosMd["SampleRate"] = AssetMetadataForIrisCloudHelper.DisplayWithFormatInUnits(atmosMd.Value<object>("SampleRate"), extraMetadata.dolbyAtmosMetadata.GetCustomAttrbuteByPropertyName<DisplayWithFormatInUnitsAttribute>("SampleRate"));
					atmosMd["DataRate"] = AssetMetadataForIrisCloudHelper.DisplayWithFormatInUnits(atmosMd.Value<object>("DataRate"), extraMetadata.dolbyAtmosMetadata.GetCustomAttrbuteByPropertyName<DisplayWithFormatInUnitsAttribute>("DataRate"));
				}

				// Dolby E rewrites only SampleRate; its other values stay as serialized.
				if (extraMetadata.dolbyEMetadata != null)
				{
					var dolbyEMetadata = jObj["dolbyEMetadata"];
					dolbyEMetadata["SampleRate"] = AssetMetadataForIrisCloudHelper.DisplayWithFormatInUnits(dolbyEMetadata.Value<object>("SampleRate"), extraMetadata.dolbyEMetadata.GetCustomAttrbuteByPropertyName<DisplayWithFormatInUnitsAttribute>("SampleRate"));
				}

				return jObj;
			}
			catch (Exception)
			{
				// A failure anywhere, in serialization or in any rewrite, discards the whole
				// object for this track rather than returning a partly formatted one.
				return null;
			}
		}

		public class ExtraMetadataForEachAudioTrack
		{
			public int trackNo;
			public JObject extraMetadata;
		}
	}
}
