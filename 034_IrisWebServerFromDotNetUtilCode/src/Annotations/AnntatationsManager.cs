/*
 * Reads a JSON parameter file holding annotations and a serialized project description, rewrites
 * each annotation's position fields, and saves the outcome as JSON to the output path named in the
 * parameters. The static entry method checks its inputs in a fixed order: the parameter file, then
 * the annotations, then the output path, then the project data. It then takes the frame rate from
 * the first video, the drop-frame mode and the start of the second timecode track, and passes them
 * with each annotation's existing values to GetAnnotationTimings. The annotations are changed in
 * place, and the whole result is written to disk from a finally block.
 */
using CommonControls.Code.MainPlayer.AnnotationProject.QCReport.Data;
using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Code.MainPlayer.Data.AssetMetadata;
using IWLib = IrisWebServerLibrary;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXVELIO.DataTypeHandle;
using IXVELIO.Security.Cryptography;
using IXVELIO.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using static CommonControls.Code.MainPlayer.Data.Annotations;

namespace IrisWebServerFromDotNetUtil.Code.Annotations
{
    public class AnntatationsManager
    {
        /// <summary>
        /// Annotation record as it arrives in the parameter JSON; the frame, timecode, time and
        /// reference fields are overwritten with the computed timings, while the remaining fields
        /// are passed through unchanged.
        /// </summary>
        public class AnnotationFromPhpCode
        {
            public int id { get; set; }
            public int asset_package_id { get; set; }
            public long? frame_number { get; set; }
            public long? frame_number_end { get; set; }
            public string time { get; set; }
            public string time_end { get; set; }
            public string timecode { get; set; }
            public string timecode_end { get; set; }
            public DateTime? creation_date { get; set; }
            public int priority { get; set; }
            public CommonControls.Code.MainPlayer.Data.Annotation.ANNOTATION_TYPE type { get; set; }
            public string segment_data { get; set; }

            public AnnotationTimeReference position_reference_type { get; set; }
        }

        public class GetAnnotataionsAllPositionInfoParams
        {
            public List<AnnotationFromPhpCode> annotations { get; set; }
            public string projectDataJson { get; set; }
            public string outputFilePath { get; set; }
        }

        public class GetAnnotataionsAllPositionInfoResult {
            public bool Success { get; set; }
            public eErrorCode ErrorCode { get; set; }
            public enum eErrorCode {
                OTHERS,
                NO_VALID_PARAMS,
            }

            /// <summary>
            /// Initialized so that every failure path can call Add without a null check.
            /// </summary>
            public List<string> ErrorMsgs { get; set; } = new List<string>();

            public List<AnnotationFromPhpCode> Annotations { get; set; }
        }

        /// <summary>
        /// Returns a result whose Success is true only when every annotation was processed;
        /// failures are reported only through ErrorMsgs, because every exception in the body is
        /// caught.
        /// </summary>
        public static GetAnnotataionsAllPositionInfoResult GetAnnotataionsAllPositionInfo(string paramFilePath) {

            GetAnnotataionsAllPositionInfoResult result = new GetAnnotataionsAllPositionInfoResult();

            GetAnnotataionsAllPositionInfoParams aParams = null;

            try {

                // A missing file and malformed JSON both leave aParams null, and the check below
                // reports both cases with the same message.
                try {
                    if (File.Exists(paramFilePath)) {
                        aParams = JsonConvert.DeserializeObject<GetAnnotataionsAllPositionInfoParams>(File.ReadAllText(paramFilePath));
                    }
                }
                catch (Exception) { }

                if (aParams == null) {
                    result.ErrorMsgs.Add("Cannot deserialize param json string");
                    return result;
                }

                if (aParams.annotations == null || aParams.annotations.Count == 0) {
                    result.ErrorMsgs.Add("No valid annotations provided");
                    return result;
                }

                // Checked before any work, because the finally block writes the result only when
                // this path is non-empty; without it, a failure would leave no output file.
                if (aParams.outputFilePath.IsNullOrEmpty(false)) {
                    result.ErrorMsgs.Add("Please provided output file path");
                    return result;
                }

                ProjectData projData = null;
                // A parse failure records its own message here and then also triggers the null
                // check below, so the caller sees two messages.
                if (!aParams.projectDataJson.IsNullOrEmpty(false)) {
                    try {
                        projData = JsonConvert.DeserializeObject<ProjectData>(aParams.projectDataJson);
                    }
                    catch (Exception e) {
                        result.ErrorMsgs.Add($"Failed to deserialize project data JSON: {e.Message}");
                    }
                }
                if (projData == null) {
                    result.ErrorMsgs.Add("Project data is null or invalid");
                    return result;
                }

                // Exceptions from this block, such as First on an empty Videos list, become an
                // error message rather than a silent failure.
                try
                {
                    var video = projData.VideoInfo.Videos.First();
                    double fps_perFile = VideoMaths.GetExactFrameRate(video.frame_rate);

                    // Kept as the text "true" or "false" and compared back to a bool when
                    // GetAnnotationTimings is called.
                    string dropframe = projData.GeneralInfo.drop_frame == Timecode.DropFrameMode.DropFrame ? "true" : "false";

                    // The start is taken only from the second track, index 1; with fewer than two
                    // tracks, null is passed on to ConvertTimeStringToFrame.
                    string start_timecode_track2 = null;
                    var timecodes = projData.TimecodeInfo?.TimecodeTracks;
                    if (timecodes != null && timecodes.Count > 1) {
                        start_timecode_track2 = timecodes[1].start;
                    }
                    long recorded_time_track2_tc_in_sec_th = SMPTE12M.ConvertTimeStringToFrame(
                        start_timecode_track2, fps_perFile
                    );
                    long recorded_time_track2_in_fps = recorded_time_track2_tc_in_sec_th;

                    // Annotations are changed in place, so an exception partway through leaves the
                    // earlier ones already rewritten in aParams, although they are not returned.
                    foreach (var ann in aParams.annotations)
                    {
                        var timings
                        = GetAnnotationTimings(
                            ann.frame_number?.ToString(),
                            ann.frame_number_end?.ToString(),
                            ann.timecode,
                            ann.timecode_end,
                            ann.time,
                            ann.time_end,
                            recorded_time_track2_in_fps,
                            fps_perFile,
                            dropframe == "true"
                        );

                        ann.frame_number     = timings.lFrameNumberStart;
                        ann.frame_number_end = timings.lFrameNumberEnd;
                        ann.timecode         = timings.sTimecodeStart;
                        ann.timecode_end     = timings.sTimecodeEnd;
                        ann.time             = timings.sTimeStart;
                        ann.time_end         = timings.sTimeEnd;

                        ann.position_reference_type = timings.annotationReference;
                    }
                }
                catch(Exception e)
                {
                    result.ErrorMsgs.Add(e.Message);
                    return result;
                }

                result.Annotations = aParams.annotations;
                result.Success     = true;
                
            }
            catch (Exception)
            {
            }
            finally {
                // The write also runs after early returns, so a caller reading the output file
                // sees the error messages; a failed write is ignored.
                try {
                    if (aParams != null && !aParams.outputFilePath.IsNullOrEmpty(false)) {
                        File.WriteAllText(aParams.outputFilePath, JsonConvert.SerializeObject(result));
                    }
                }
                catch (Exception) { 
                
                }

                // Cleared after serialization, so only the file carries the annotation list and
                // the returned object holds just the status and messages.
                result.Annotations = null;
            }

            return result;
        }
    }
}
