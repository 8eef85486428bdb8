/*
 * Builds a sample AssetPackage for exercising per-file-sequence properties. It first deserializes
 * a fixed JSON package that holds one video, one audio channel with one audio, and one subtitle,
 * with fileSequencesProperties set to null. It then replaces that null with a
 * FileSequencesProperties holding three entries. Each entry is keyed by a string that
 * getFileSequenceIdentifier returns for one of the deserialized entries and its FileSequenceType.
 * This is why the properties can only be built after Deserialize has returned. Each entry attaches
 * a "languageCode" user-defined metadata field to its audio or subtitle tracks, and the video
 * entry also sets metadata on two 608 caption channels.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using System;
using System.Collections.Generic;
using System.IO;

namespace CommonControls.Code.MainPlayer.Data
{

    /// <summary>
    /// This class serves to provide test functions that help us running
    /// tests during the development lifetime.
    /// </summary>
    public class TestFunctionsForDevelpment
    {
        /// <summary>
        /// Returns the asset package serialized with file sequence properties
        /// </summary>
        /// <returns></returns>
        public static AssetPackage GetTestAssetPackageForFileSequenceProperties()
        {
            // The JSON file is similar to the one used by the operator when he saved his property settings into the asset file
            AssetPackage apk = AssetPackage.Deserialize(
@"{
        ""fileSequencesProperties"": null,
        ""audioChannels"": [{
                ""audios"": [{
                        ""enabled"": true,
                        ""subtitleProperties"": null,
                        ""path"": ""Z:\\Samples\\Cyvatix\\PelmeTor_Nature_of_War_QTCC.mov"",
                        ""unc_path"": null,
                        ""compositionData"": null,
                        ""dcpData"": null,
                        ""FileDoesNotExist"": false,
                        ""forceSubtitleDeepScan"": false,
                        ""lang"": null,
                        ""m3u8Data"": null,
                        ""fileSequenceIdentifier"": null
                    }
                ]
            }
        ],
        ""subtitles"": [{
                ""enabled"": true,
                ""subtitleProperties"": null,
                ""path"": ""G:\\V\\New folder\\SYTAVIA_0000197788AC_01_SUB_KO-KR.pac"",
                ""unc_path"": null,
                ""compositionData"": null,
                ""dcpData"": null,
                ""FileDoesNotExist"": false,
                ""forceSubtitleDeepScan"": false,
                ""lang"": null,
                ""m3u8Data"": null,
                ""fileSequenceIdentifier"": null
            }
        ],
        ""imageSequences"": null,
        ""trackLength"": 0,
        ""markIn"": null,
        ""markOut"": null,
        ""volume"": null,
        ""scalingData"": null,
        ""enableEmbeddedAudio"": true,
        ""enableEmbeddedSubtitle"": true,
        ""enableSubtitlePreProcessing"": true,
        ""enableSubtitlePreProcessingForVideoSourceFile"": true,
        ""enableSubtitlesDeepScan"": false,
        ""audioDelay"": null,
        ""subtitleDelay"": null,
        ""isImageSequence"": false,
        ""isOpenedFromPackage"": false,
        ""type"": 2,
        ""type_extData"": null,
        ""openFilePath"": ""Z:\\Samples\\Cyvatix\\PelmeTor_Nature_of_War_QTCC.mov"",
        ""videos"": [{
                ""enabled"": true,
                ""subtitleProperties"": null,
                ""path"": ""Z:\\Samples\\Cyvatix\\PelmeTor_Nature_of_War_QTCC.mov"",
                ""unc_path"": null,
                ""compositionData"": null,
                ""dcpData"": null,
                ""FileDoesNotExist"": false,
                ""forceSubtitleDeepScan"": false,
                ""lang"": null,
                ""m3u8Data"": null,
                ""fileSequenceIdentifier"": null
            }
        ]
    }
    "
                );

            // String identifier for the respective file sequence we want to assinge the file sequence properties
            String fileSequenceIdentifier = apk.getFileSequenceIdentifier(apk.videos[0], AssetPackage.FileSequenceType.Video);

            // Test File Sequence Properties for audio, video and subtitle tracks
            apk.fileSequencesProperties = new AssetPackage.FileSequencesProperties()
            {
                fileSequences = new List<AssetPackage.FileSequencesProperties.FileSequenceProperties>()
                {
                    new AssetPackage.FileSequencesProperties.FileSequenceProperties()
                    {
                        // Uses the identifier computed above from videos[0] with
                        // FileSequenceType.Video, so this first entry carries the properties for
                        // the video file's own tracks.
                        fileSequenceIdentifier = fileSequenceIdentifier,
                        audioTracks = new List<AssetPackage.AudioTrack>{
                            new AssetPackage.AudioTrack{
                                // The video entry's audio track uses trackIdx 0, while the
                                // audio-file entry below uses trackIdx 1. Together the two entries
                                // exercise both index values.
                                trackIdx = 0,
                                userDefinedMetadata = new AssetPackage.UserDefinedMetadata
                                {
                                    fields = new List<AssetPackage.UserDefinedMetadata.UserDefinedMetadataField>()
                                    {
                                        new AssetPackage.UserDefinedMetadata.UserDefinedMetadataField()
                                        {
                                            // In each metadata field, id is the key, description
                                            // is the label, and value holds the data. Every field
                                            // in this sample uses the same id with a different
                                            // value.
                                            id = "languageCode", description = "Language Code",  value = "en-US"
                                        }
                                    }
                                }
                            }
                        },
                        subtitleTracks = new List<AssetPackage.SubtitleTrack>{
                            new AssetPackage.SubtitleTrack{
                                // The subtitle track inside the video entry also uses trackIdx 0.
                                // It is a separate list from audioTracks, so it does not clash
                                // with the audio track that has the same index.
                                trackIdx = 0,
                                userDefinedMetadata = new AssetPackage.UserDefinedMetadata
                                {
                                    fields = new List<AssetPackage.UserDefinedMetadata.UserDefinedMetadataField>()
                                    {
                                        new AssetPackage.UserDefinedMetadata.UserDefinedMetadataField()
                                        {
                                            // The values are prefixed "subtitle", "subtitle cc1"
                                            // and "subtitle cc2". This keeps the track-level value
                                            // and each caption channel's value apart when the
                                            // resulting package is inspected.
                                            id = "languageCode", description = "Language Code",  value = "subtitle en-US"
                                        }
                                    }
                                },
                                CC_608 = new AssetPackage.SubtitleTrack.CC_608_Data{
                                    CC1 = new AssetPackage.SubtitleTrack.CC_608_Data.Channel()
                                    {
                                        userDefinedMetadata = new AssetPackage.UserDefinedMetadata
                                        {
                                            fields = new List<AssetPackage.UserDefinedMetadata.UserDefinedMetadataField>()
                                            {
                                                new AssetPackage.UserDefinedMetadata.UserDefinedMetadataField()
                                                {
                                                    // Each CC_608_Data channel has its own
                                                    // UserDefinedMetadata, separate from the one on the
                                                    // enclosing subtitle track.
                                                    id = "languageCode", description = "Language Code",  value = "subtitle cc1 en-US"
                                                }
                                            }
                                        }
                                    },
                                    CC2 = new AssetPackage.SubtitleTrack.CC_608_Data.Channel()
                                    {
                                        userDefinedMetadata = new AssetPackage.UserDefinedMetadata
                                        {
                                            fields = new List<AssetPackage.UserDefinedMetadata.UserDefinedMetadataField>()
                                            {
                                                new AssetPackage.UserDefinedMetadata.UserDefinedMetadataField()
                                                {
                                                    // CC2 is given en-GB while CC1 has en-US. A swap
                                                    // between the two channels therefore shows up as a
                                                    // wrong value.
                                                    id = "languageCode", description = "Language Code",  value = "subtitle cc2 en-GB"
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    },
                    new AssetPackage.FileSequencesProperties.FileSequenceProperties()
                    {
                        fileSequenceIdentifier = apk.getFileSequenceIdentifier(apk.audioChannels[0].audios[0], AssetPackage.FileSequenceType.Audio),
                        audioTracks = new List<AssetPackage.AudioTrack>{
                            new AssetPackage.AudioTrack{
                                // This entry's key comes from audioChannels[0].audios[0] with
                                // FileSequenceType.Audio. The JSON gives that audio the same path
                                // as the video, so only the type argument separates the two calls.
                                // It describes trackIdx 1 of that audio sequence.
                                trackIdx = 1,
                                userDefinedMetadata = new AssetPackage.UserDefinedMetadata
                                {
                                    fields = new List<AssetPackage.UserDefinedMetadata.UserDefinedMetadataField>()
                                    {
                                        new AssetPackage.UserDefinedMetadata.UserDefinedMetadataField()
                                        {
                                            // The audio entry reuses the "languageCode" id with
                                            // value zh-HK, different from the en-US set on the
                                            // video entry's audio track.
                                            id = "languageCode", description = "Language Code",  value = "zh-HK"
                                        }
                                    }
                                }
                            }
                        }
                    },
                    new AssetPackage.FileSequencesProperties.FileSequenceProperties()
                    {
                        fileSequenceIdentifier = apk.getFileSequenceIdentifier(apk.subtitles[0], AssetPackage.FileSequenceType.Subtitle),
                        subtitleTracks = new List<AssetPackage.SubtitleTrack>{
                            new AssetPackage.SubtitleTrack{
                                // The third entry is keyed from subtitles[0] with
                                // FileSequenceType.Subtitle. It sets only subtitleTracks, so
                                // audioTracks stays at its default.
                                trackIdx = 0,
                                userDefinedMetadata = new AssetPackage.UserDefinedMetadata
                                {
                                    fields = new List<AssetPackage.UserDefinedMetadata.UserDefinedMetadataField>()
                                    {
                                        new AssetPackage.UserDefinedMetadata.UserDefinedMetadataField()
                                        {
                                            // The standalone subtitle file gets zh-HK, matching
                                            // the audio entry but differing from the video's
                                            // embedded subtitle track.
                                            id = "languageCode", description = "Language Code",  value = "zh-HK"
                                        }
                                    }
                                },
                            }
                        }
                    }
                }
            };

            // The returned package still has the rest of its settings exactly as deserialized.
            // Only fileSequencesProperties was replaced after parsing.
            return apk;
        }
    }
}
