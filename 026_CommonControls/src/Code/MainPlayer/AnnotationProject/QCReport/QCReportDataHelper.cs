/*
 * Builds the data object behind a QC report from asset metadata, annotations and database rows.
 * _GetProjectData copies the metadata into the report's video, audio, caption, subtitle, timecode
 * and Dolby sections through JSON round-trips. A report comes either from live player state or,
 * through PrepareForProject, from project JSON stored in the database, and both paths end in the
 * core Prepare. That method fills project, package and user info and builds the annotation list.
 * PrepareQCDataAnnotations resolves each annotation's start and end with ParsePositionData,
 * optionally relabels them with custom settings, attaches messages and sorts by start frame.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using CommonControls.Code.MainPlayer.AudioLoudnessManager;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.Database;
using IXVELIO;
using Newtonsoft.Json;
using static CommonControls.Controls.MainPlayer.Timeline.Util;
using CommonControls.Code.MainPlayer.AssetMetadataValidations;
using CommonControls.Code.MainPlayer.AnnotationProject.QCReport.Data;
using static CommonControls.Code.MainPlayer.Data.AXPlayerWrapper;
using IXVELIO.DataTypeHandle;
using IXVELIO.Video;
using IXVELIO.Util;
using System.Linq;
using Xceed.Wpf.Toolkit;
using IXVELIO.ProgramPattern;
using CommonControls.Code.MainPlayer.AnnotationProject.QCResultManager;
using PlayerData = CommonControls.Code.MainPlayer.Data;
using Annotation = CommonControls.Code.MainPlayer.AnnotationProject.QCReport.Data.Annotation;
using TimecodeData = IXVELIO.Video.TimecodeData;

namespace CommonControls.Code.MainPlayer.AnnotationProject.QCReport
{

    /// <summary>
    /// Static helpers only; the sole state read from outside is held by the AudioLoudnessManager
    /// and ValidationManager singletons, consulted while the report sections are built.
    /// </summary>
    public class QCReportDataHelper
    {


        /// <summary>
        /// Converts one annotation's start (or, with forPositionEnd, its end) into frame, seconds
        /// and timecode, starting from whichever of the three the reference type says is
        /// authoritative. Returns null when the annotation is null, the chosen field is missing,
        /// the time cannot be parsed, or the reference type matches none of the three branches.
        /// </summary>
        private static Annotation.PositionData ParsePositionData(bool isDropFrame, double frameRate, PlayerData.Annotation annotation,
            TimecodeData startTimecode,
            PlayerData.Annotations.AnnotationTimeReference positionReferenceType,
            bool forPositionEnd = false)
        {
            if (annotation == null)
            {
                return null;
            }
            // FRAME: the frame is stored directly. Seconds and timecode are derived from
            // it, with the timecode offset by startTimecode.
            if (positionReferenceType == PlayerData.Annotations.AnnotationTimeReference.FRAME)
            {
                // The end position reads frameNumber_end instead, so a null end frame yields null
                // and the caller falls back to the start.
                long? frameNo = annotation.frameNumber;
                if (forPositionEnd)
                {
                    frameNo = annotation.frameNumber_end;
                }
                if (!frameNo.HasValue)
                {
                    return null;
                }
                string timecode = null;
                double? time = null;
                TimeData timeData = VideoHelper.GetTimeDataFromFrame(frameNo.Value, frameRate);
                if (timeData != null)
                {
                    time = timeData.totalInSeconds;
                }
                // The displayed timecode is offset by startTimecode, so the same frame gives a
                // different label on assets whose timecode does not start at zero.
                TimecodeData tcr = DisplayHelper.GetTCR(frameNo.Value, frameRate, isDropFrame, startTimecode);
                if (tcr != null)
                {
                    timecode = tcr.getDisplayString;
                }
                Annotation.PositionData positionData = new Annotation.PositionData()
                {
                    FrameNo = frameNo.Value,
                    Timecode = timecode,
                    Time = time.Value
                };
                return positionData;
            }
            else if (positionReferenceType == PlayerData.Annotations.AnnotationTimeReference.TIME)
            {
                // TIME branch: the stored time string is authoritative; the frame is derived from
                // it and rounded to the nearest whole frame, and the timecode is derived from that
                // frame.
                string time = annotation.time;
                if (forPositionEnd)
                {
                    time = annotation.time_end;
                }
                if (time == null)
                {
                    return null;
                }
                double? seconds = null;
                TimeData timeData = TimeData.ParseFromString(time);
                if (timeData != null)
                {
                    seconds = timeData.totalInSeconds;
                }
                if (!seconds.HasValue)
                {
                    return null;
                }
                // Rounding happens here, so two times within the same frame period can map to the
                // same FrameNo while keeping their exact Time values.
                int frameNo = VideoHelper.GetNearestFrameNo(VideoHelper.GetFrameFromTime(seconds.Value, frameRate));
                string timecode = null;
                TimecodeData tcr = DisplayHelper.GetTCR(frameNo, frameRate, isDropFrame, startTimecode);
                if (tcr != null)
                {
                    timecode = tcr.getDisplayString;
                }
                Annotation.PositionData positionData = new Annotation.PositionData()
                {
                    FrameNo = frameNo,
                    Timecode = timecode,
                    Time = seconds.Value
                };
                return positionData;
            }
            else if (positionReferenceType == PlayerData.Annotations.AnnotationTimeReference.TIMECODE)
            {
                // TIMECODE branch: the stored timecode string is kept verbatim, and frame and
                // seconds are derived from it relative to startTimecode's display string.
                string timecode = annotation.timecode;
                if (forPositionEnd)
                {
                    timecode = annotation.timecode_end;
                }
                if (timecode == null)
                {
                    return null;
                }
                long? frame = VideoHelper.GetFrameFromTimecode(timecode, frameRate, startTimecode?.getDisplayString);
                if (frame.HasValue)
                {
                    frame = VideoHelper.GetNearestFrameNo(frame.Value);
                }
                // A timecode that cannot be converted does not drop the annotation: it is placed
                // at frame 0 and time 0 but keeps its original timecode text.
                if (!frame.HasValue)
                {
                    frame = 0;
                }
                double time = 0;
                if (frame.HasValue)
                {
                    time = VideoHelper.GetTimeFromFrame(frame.Value, frameRate);
                }
                Annotation.PositionData positionData = new Annotation.PositionData()
                {
                    FrameNo = frame.Value,
                    Timecode = timecode,
                    Time = time
                };
                return positionData;
            }
            return null;
        }

        /// <summary>
        /// Reads frame rate, annotations and start timecode from the player, and the drop-frame
        /// flag from the metadata's first timecode track. With no timecode tracks the asset is
        /// treated as non-drop-frame. Returns an empty list when there is no player.
        /// </summary>
        private static List<Annotation> PrepareQCDataAnnotations(AXPlayerController axPlayerController, DataTable dt, AssetMetadata metadata, QCReportManager.GenerateQCReport_CustomSettings customSettings = null)
        {
            List<Annotation> annotations = new List<Annotation>();
            if (axPlayerController == null)
            {
                return annotations;
            }
            double frameRate = axPlayerController.FrameRate;
            AssetMetadata.Timecode.DropFrameMode dropFrameMode = AssetMetadata.Timecode.DropFrameMode.NonDropFrame;
            if (!metadata.timecodes.IsNullOrEmpty())
            {
                dropFrameMode = metadata.timecodes[0].drop_frame;
            }
            bool isDropFrame = dropFrameMode == AssetMetadata.Timecode.DropFrameMode.DropFrame;
            return PrepareQCDataAnnotations(frameRate, isDropFrame, axPlayerController.annotations?.annotations, dt, axPlayerController.startTimecode, customSettings);
        }

        /// <summary>
        /// Relabels a position at the custom frame rate and drop-frame flag while keeping its frame
        /// index; FrameNo itself is not changed. The object is changed in place and also returned.
        /// Nothing changes when customSettings is null or its FrameRate is not positive.
        /// </summary>
        private static Annotation.PositionData UpdateTimecodeAndTimeWithCustomSettings(Annotation.PositionData positionData, QCReportManager.GenerateQCReport_CustomSettings customSettings, double frameRate)
        {
            if (positionData == null)
            {
                return positionData;
            }
            if (customSettings == null)
            {
                return positionData;
            }
            double frameRateCustomised = customSettings.FrameRate;
            bool isDropFrameCustomised = customSettings.IsDropFrame;
            if (frameRateCustomised > 0)
            {
                long frame = 0;
                // The timecode goes to a frame at the source rate, then back to a timecode at the
                // custom rate, so the frame count is kept and only its label changes.
                if (positionData.Timecode != null)
                {
                    frame = VideoMaths.ConvertTimeCodeToFrame(positionData.Timecode, frameRate);
                    positionData.Timecode = VideoMaths.ConvertFrameToTimecode(frame, frameRateCustomised, isDropFrameCustomised);
                }
                // Time is handled the same way: seconds go to a display string, then to a frame at
                // the source rate, then back to seconds at the custom rate. For example, 25 frames
                // read at 25 fps as one second come out as half a second at 50 fps.
                string timeCode = IXVELIO.Video.TimeData.ParseFromDouble(positionData.Time)?.getDisplayString;
                if (timeCode != null)
                {
                    frame = (long)VideoMaths.ConvertTimeToFrames(timeCode, frameRate);
                    TimeData timeData = TimeData.ParseFromString(VideoMaths.ConvertFrameToTime(frame, frameRateCustomised, ':', '.'));
                    if (timeData != null)
                    {
                        positionData.Time = timeData.totalInSeconds;
                    }
                }
            }
            return positionData;
        }

        /// <summary>
        /// Core annotation builder. Returns an empty list for a non-positive frame rate or no
        /// annotations. Annotations whose start position cannot be resolved are skipped entirely,
        /// and so are their messages.
        /// </summary>
        private static List<Annotation> PrepareQCDataAnnotations(double frameRate, bool isDropFrame, ObservableCollection<PlayerData.Annotation> annotationsFromDb, DataTable annotationsMessagesDt, TimecodeData startTimecode = null, QCReportManager.GenerateQCReport_CustomSettings customSettings = null)
        {
            List<Annotation> annotations = new List<Annotation>();
            if (frameRate <= 0)
            {
                return annotations;
            }
            var annotationsFromDb0 = annotationsFromDb;
            if (annotationsFromDb0.IsNullOrEmpty())
            {
                return annotations;
            }
            // Maps AnnotationID to the report annotation so message rows can be attached later.
            // With duplicate IDs the later annotation overwrites the earlier one here, so messages
            // attach only to it, though both stay in the list.
            Dictionary<int, Annotation> annotationsHashMap = new Dictionary<int, Annotation>();
            foreach (PlayerData.Annotation annotation in annotationsFromDb0)
            {
                if (annotation == null)
                {
                    continue;
                }
                Annotation.PositionData startAtPositionData = ParsePositionData(isDropFrame, frameRate, annotation, startTimecode, annotation.positionReferenceType);
                if (startAtPositionData == null)
                {
                    continue;
                }
                // A non-empty stored timecode overrides the computed one for every reference type,
                // not only TIMECODE.
                if (!annotation.timecode.IsNullOrEmpty(false))
                {
                    startAtPositionData.Timecode = annotation.timecode;
                }
                Annotation.PositionData endAtPositionData = ParsePositionData(isDropFrame, frameRate, annotation, startTimecode, annotation.positionReferenceType, forPositionEnd: true);
                if (endAtPositionData != null && !annotation.timecode_end.IsNullOrEmpty(false))
                {
                    endAtPositionData.Timecode = annotation.timecode_end;
                }
                // Custom settings are applied after the stored-timecode override, so the override
                // is what gets relabelled.
                if (customSettings != null)
                {
                    if (startAtPositionData != null)
                    {
                        startAtPositionData = UpdateTimecodeAndTimeWithCustomSettings(startAtPositionData, customSettings, frameRate);
                    }
                    if (endAtPositionData != null)
                    {
                        endAtPositionData = UpdateTimecodeAndTimeWithCustomSettings(endAtPositionData, customSettings, frameRate);
                    }
                }
                Annotation a = new Annotation();
                a.Thumbnail = annotation.thumbnail;
                a.PositionReferenceType = annotation.positionReferenceType;
                a.StartAt = startAtPositionData;
                // With no resolvable end, the end equals the start, so a point annotation gets a
                // one-frame duration. For example, at 25 fps a start at frame 100 gives FrameNo 1
                // and Time 0.04.
                a.EndAt = endAtPositionData != null ? endAtPositionData : startAtPositionData;
                if (a.StartAt != null && a.EndAt != null)
                {
                    // The count is inclusive of both ends. For example, start 100 and end 124 give
                    // 25 frames, which is 1.0 s at 25 fps.
                    long frameCount = a.EndAt.FrameNo - a.StartAt.FrameNo + 1;
                    // The duration is computed at the custom rate when one is set, matching the
                    // relabelled start and end times.
                    double frameRateForComputation = frameRate;
                    if (customSettings != null && customSettings.FrameRate > 0)
                    {
                        frameRateForComputation = customSettings.FrameRate;
                    }
                    Annotation.PositionData duration = new Annotation.PositionData()
                    {
                        FrameNo = frameCount,
                        Time = (double)frameCount / frameRateForComputation,
                        Timecode = VideoMaths.GetDurationFromTimecode(a.StartAt.Timecode, a.EndAt.Timecode, frameRateForComputation)
                    };
                    a.Duration = duration;
                }
                a.Type = annotation.type;
                // The detection data is copied by JSON serialization, so later edits to the
                // player's annotation do not reach the report.
                a.SegmentData = annotation.DataDetections.CloneByJsonSerialization();
                a.Priority = annotation.Priority;
                annotations.Add(a);
                annotationsHashMap[annotation.AnnotationID] = a;
            }
            // Message rows are matched to annotations by annotation_id. Rows with a missing or
            // non-numeric id fail the conversion and are skipped, as are rows naming an annotation
            // that was not built.
            foreach (DataRow message in annotationsMessagesDt.Rows)
            {
                int? annotation_id = null;
                try
                {
                    annotation_id = Convert.ToInt32(message["annotation_id"]);
                }
                catch (Exception)
                {
                }
                if (annotation_id.HasValue)
                {
                    int annotationId = annotation_id.Value;
                    if (annotationsHashMap.ContainsKey(annotationId))
                    {
                        Annotation annotation = annotationsHashMap[annotationId];
                        string message_text = message["message_text"].ToString();
                        // Macros in the text are expanded using the source frame rate and
                        // drop-frame flag, not the custom settings. Text that ends up blank is not
                        // added.
                        message_text = ImportReportAsAnnotationsHelper.ProcessMacroIris(message_text, frameRate, isDropFrame);
                        if (!message_text.IsNullOrEmpty(true))
                        {
                            annotation.Messages.Add(new Annotation.Message()
                            {
                                Text = message_text
                            });
                        }
                    }
                }
            }
            // StartAt is never null at this point because annotations without a start were
            // skipped. OrderBy is stable, so annotations with equal start frames keep their input
            // order.
            annotations = annotations.OrderBy(a => a.StartAt.FrameNo).ToList();
            return annotations;
        }

        public static ProjectData GetProjectData(AssetMetadata metadata)
        {
            return _GetProjectData<ProjectData>(metadata);
        }

        /// <summary>
        /// Fills a new report object of type T from the metadata. It indexes the first video and
        /// the first timecode track, so the metadata must contain at least one of each.
        /// </summary>
        private static T _GetProjectData<T>(AssetMetadata metadata)
            where T : ProjectData, new()
        {
            T projectData = new T();
            projectData.AssetMetadata = metadata;
            AssetMetadata.Video firstVideo = metadata.videos[0];
            AssetMetadata.Timecode firstTimecode = metadata.timecodes[0];
            // Serializing and deserializing into another type copies every property with a
            // matching JSON name and leaves the rest at their defaults. It also detaches the
            // report from the metadata objects.
            projectData.GeneralInfo = JsonConvert.DeserializeObject<GeneralInfo>(JsonConvert.SerializeObject(firstVideo));
            projectData.GeneralInfo.drop_frame = firstTimecode.drop_frame;
            // Whether drop-frame is possible is derived from the first video's frame rate,
            // independently of the drop_frame mode read from the timecode track.
            projectData.GeneralInfo.support_drop_frame = VideoHelper.IsFrameRateSupportDropFrame(projectData.GeneralInfo.frame_rate);
            projectData.GeneralInfo.GeneralSummary = JsonConvert.DeserializeObject<AssetMetadata.General>(JsonConvert.SerializeObject(metadata.general));

            foreach (AssetMetadata.Video video in metadata.videos)
            {
                VideoData videoData = JsonConvert.DeserializeObject<VideoData>(JsonConvert.SerializeObject(video));
                videoData.extension = Path.GetExtension(video.filename);
                // When the file is missing or unreadable the exception is swallowed and file_size
                // keeps its deserialized or default value.
                try
                {
                    videoData.file_size = new FileInfo(video.filename).Length;
                }
                catch (Exception)
                {
                }
                projectData.VideoInfo.Videos.Add(videoData);
            }

            if (!metadata.audios.IsNullOrEmpty())
            {
                AudioLoudnessManager.AudioLoudnessManager audioLoudnessManager = AudioLoudnessManager.AudioLoudnessManager.Instance;

                foreach (AssetMetadata.Audio audio in metadata.audios)
                {
                    AudioData audioData = JsonConvert.DeserializeObject<AudioData>(JsonConvert.SerializeObject(audio));
                    if (!audioData.channel_layout.IsNullOrEmpty(true))
                    {
                        // The comma list becomes trimmed entries with empty ones dropped. For
                        // example, "L, R,,C" gives L, R and C.
                        audioData.ChannelLayouts = audioData.channel_layout.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(cl => new AudioData.ChannelLayout()
                        {
                            ChannelPosition = cl.Trim()
                        }).ToList();
                    }
                    // Only a completed measurement becomes a LoudnessResult. For any other state
                    // the integrated loudness is cleared, so an unfinished value is not reported.
                    if (audioData.loudness_measurement_result != null)
                    {
                        LoudnessMeasurementWork work = audioData.loudness_measurement_result;
                        if (work?.State?.Status == LoudnessMeasurementWorkStatus.Completed)
                        {
                            Data.LoudnessInfo.LoudnessResult loudnessResult = new Data.LoudnessInfo.LoudnessResult();
                            loudnessResult.Description = work?.Config?.Description;
                            // The profile is looked up from the measurement's algorithm, so its
                            // units and parameters may be null when no profile matches.
                            LoudnessProfile matchedProfile = audioLoudnessManager.GetLoudnessProfileForLoudnessMeasurementAlgorithm(work?.Config?.Algorithm);
                            bool isDolbyDialgue = false;
                            if (work?.Config?.Algorithm?.loudnessDecoderType == LoudnessDecoderType.DolbyDialogueIntelligence)
                            {
                                isDolbyDialgue = true;
                            }
                            loudnessResult.Profile = new Data.LoudnessInfo.LoudnessMeaurementProfileDetails()
                            {
                                Name = audioLoudnessManager.GetLoudnessMeasurementAlgorithumDescription(work?.Result, work?.Config),
                                Units = matchedProfile?.units?.CloneByJsonSerialization(),
                                Parameters = matchedProfile?.parameters,
                                IsDolbyDialogueIntelligence = isDolbyDialgue
                            };
                            loudnessResult.SpeakerConfig = work?.Config?.ChannelLayout.GetDescriptionFromAttribute();
                            loudnessResult.Result = work?.Result?.CloneByJsonSerialization();
                            audioData.LoudnessResult = loudnessResult;

                        }
                        else
                        {
                            audioData.integrated_loudness = null;
                        }
                        // The raw measurement work is removed from the report in both cases; only
                        // the summarized result, if any, remains.
                        audioData.loudness_measurement_result = null;
                    }
                    projectData.AudioInfo.Audios.Add(audioData);
                }
            }

            if (!metadata.subtitles.IsNullOrEmpty())
            {
                foreach (AssetMetadata.Subtitle subtitle in metadata.subtitles)
                {
                    CaptionData captionData = JsonConvert.DeserializeObject<CaptionData>(JsonConvert.SerializeObject(subtitle));
                    projectData.CaptionsInfo.Captions.Add(captionData);
                }
            }
            if (!metadata.externalSubtitles.IsNullOrEmpty())
            {
                foreach (AssetMetadata.ExternalSubtitle subtitle in metadata.externalSubtitles)
                {
                    SubtitleData captionData = JsonConvert.DeserializeObject<SubtitleData>(JsonConvert.SerializeObject(subtitle));
                    projectData.SubtitlesInfo.Subtitles.Add(captionData);
                }
            }
            if (!metadata.timecodes.IsNullOrEmpty())
            {
                foreach (AssetMetadata.Timecode timecode in metadata.timecodes)
                {
                    Data.TimecodeData timecodeData = JsonConvert.DeserializeObject<Data.TimecodeData>(JsonConvert.SerializeObject(timecode));
                    projectData.TimecodeInfo.TimecodeTracks.Add(timecodeData);
                }
            }
            // The Dolby section and the validation template are copied even when the metadata has
            // no Dolby data. The template comes from the validation manager's current template,
            // not from the metadata.
            projectData.DolbyInfo.DolbyData = JsonConvert.DeserializeObject<AssetMetadata.Dolby>(JsonConvert.SerializeObject(metadata.dolby));

            projectData.AssetMetadataTemplate.Template = Data.AssetMetadataTemplate.TemplateData.Create(ValidationManager.Instance.currentTemplate);

            return projectData;
        }

        /// <summary>
        /// Rebuilds a report for a saved project from its stored report JSON plus fresh database
        /// reads. Returns null when no JSON is stored, it does not deserialize, or no project and
        /// workspace row exists.
        /// </summary>
        public static IrisQcReport PrepareForProject(cPostGresDatabase db, int projectID, IrisUser loggedInUser)
        {

            string projectDataJson = db.Projects_GetProjectDataInJsonFromProject(projectID);
            IrisQcReport projectData = null;

            if (!projectDataJson.IsNullOrEmpty(false))
            {
                projectData = JsonConvert.DeserializeObject<IrisQcReport>(projectDataJson);
            }

            if (projectData == null)
            {
                return null;
            }

            WorkspaceDetails workspaceDetails = new WorkspaceDetails();
            PersonalProjectDetails projectDetails = new PersonalProjectDetails()
            {
                ProjectID = projectID,
            };
            DataRow projectAndWorkspaceDataRow = db.Projects_GetProjectAndWorkspaceDetails(projectID);
            if (projectAndWorkspaceDataRow == null)
            {
                return null;
            }
            workspaceDetails.WorkspaceID = projectAndWorkspaceDataRow.Field<int>("workspace_id");
            workspaceDetails.Name = projectAndWorkspaceDataRow.Field<string>("workspace_name");
            // A name that is null, empty or whitespace-only after trimming is replaced by the
            // placeholder.
            string projectName = projectAndWorkspaceDataRow.Field<string>("project_name");
            if (projectName != null)
            {
                projectName = projectName.Trim();
            }
            if (projectName.IsNullOrEmpty(false))
            {
                projectName = "<Unnamed>";
            }
            projectDetails.ProjectName = projectName;
            List<BaseNode.ProjectCustomMetadata> customMetadata = PlayerData.Annotations.GetCustomMetadata(db, projectID, DateTime.MinValue);
            projectDetails.customMetadata = customMetadata;

            // The frame rate is taken from the first video in the stored report; that report must
            // contain at least one video.
            double frameRate = projectData.VideoInfo.Videos.First().frame_rate;

            string currentTimecodeData1 = null;
            bool isDropFrame = projectData.GeneralInfo.drop_frame == AssetMetadata.Timecode.DropFrameMode.DropFrame;
            List<Data.TimecodeData> timecodeTracks = projectData.TimecodeInfo?.TimecodeTracks;
            // When more than one timecode track exists, the second track's start is used as the
            // start timecode; otherwise none is used.
            if (timecodeTracks != null && timecodeTracks.Count > 1)
            {
                currentTimecodeData1 = timecodeTracks[1].start;
            }
            ObservableCollection<PlayerData.Annotation> annotationsFromDb = PlayerData.Annotations.GetAnnotationsFromDatabase(projectID, loggedInUser.ID, db, currentTimecodeData1, frameRate, isDropFrame);
            DataTable dt_annotation_messages = db.Messages_GetMessagesByProjectIDIncBlankMessages(projectID);
            return Prepare(db, projectData, workspaceDetails, projectDetails, annotationsFromDb: annotationsFromDb, dt_annotation_messages, loggedInUser: loggedInUser, customSettings: null, projectData.AssetMetadata);
        }

        /// <summary>
        /// Builds a report from live state: fresh sections from the metadata, annotations from the
        /// player, and the database and user taken from the project manager.
        /// </summary>
        public static IrisQcReport Prepare(AXPlayerController axPlayerController, AnnotationProjectManager apm, WorkspaceDetails workspaceDetails, PersonalProjectDetails projectDetails, AssetMetadata metadata, AssetPackage assets, DataTable dt_annotation_messages, bool ignoreDataWhichIsNotReady = false, QCReportManager.GenerateQCReport_CustomSettings customSettings = null)
        {
            IrisQcReport projectData = _GetProjectData<IrisQcReport>(metadata);
            cPostGresDatabase db = apm.dbAndIsLogin;
            ObservableCollection<PlayerData.Annotation> annotationsFromDb = axPlayerController.annotations?.annotations;
            return Prepare(db, projectData, workspaceDetails, projectDetails, annotationsFromDb, dt_annotation_messages, loggedInUser: apm.loggedInUser, customSettings: customSettings, assetMetadata: metadata);
        }

        /// <summary>
        /// Fills the given report in place and returns the same object. The project-level fields
        /// receive the workspace's ID and name, while the asset-package fields receive the
        /// project's ID, name and custom metadata.
        /// </summary>
        public static IrisQcReport Prepare(
            cPostGresDatabase db,
            IrisQcReport projectData,
            WorkspaceDetails workspaceDetails,
            PersonalProjectDetails projectDetails,
            ObservableCollection<PlayerData.Annotation> annotationsFromDb,
            DataTable dt_annotation_messages,
            IrisUser loggedInUser,
            QCReportManager.GenerateQCReport_CustomSettings customSettings = null,
            AssetMetadata assetMetadata = null
            )
        {
            int projectID = projectDetails.ProjectID;
            DataRow dataDetectionInformation = db.Projects_GetDataDetectionList(projectID);
            PlayerData.AnnotationsXML.DataDetectionTypes dataDetectionTypes = null;
            // Data detection types are read only when the column holds a non-null, non-empty
            // value; otherwise the JSON string stays unset.
            if (dataDetectionInformation != null && dataDetectionInformation["data_detection_list"] != DBNull.Value)
            {
                string dataDetectionTypesStr = dataDetectionInformation["data_detection_list"].ToString();
                if (!string.IsNullOrEmpty(dataDetectionTypesStr))
                {
                    dataDetectionTypes = PlayerData.Annotations.GetDataDetectionFromJSON(dataDetectionTypesStr).dataDetectionTypes;
                }
            }

            IrisQcReport qcData = projectData;
            qcData.ProjectInfo.ProjectId = workspaceDetails.WorkspaceID;
            qcData.ProjectInfo.ProjectName = workspaceDetails.Name;
            qcData.AssetPackageInfo.AssetPackageId = projectDetails.ProjectID;
            qcData.AssetPackageInfo.PackageName = projectDetails.ProjectName;
            qcData.AssetPackageInfo.CustomMetadata = projectDetails.customMetadata;
            qcData.AssetPackageInfo.PriorityColorDescriptions = workspaceDetails.WorkspaceSettings.colorCodesDescriptions.CloneByJsonSerialization();

            // The frame rate and drop-frame flag come from the report's general info, so callers
            // whose report came from stored JSON use the stored values.
            double frameRate = qcData.GeneralInfo.frame_rate.GetAccurateVideoFrameRate();
            bool isDropFrame = qcData.GeneralInfo.drop_frame == AssetMetadata.Timecode.DropFrameMode.DropFrame;
            // Like PrepareForProject, this uses the second timecode track's start as the offset,
            // parsed here into a TimecodeData.
            TimecodeData currentTimecodeData1 = null;
            List<Data.TimecodeData> timecodeTracks = projectData.TimecodeInfo?.TimecodeTracks;
            if (timecodeTracks != null && timecodeTracks.Count > 1)
            {
                currentTimecodeData1 = TimecodeData.ParseFromString(timecodeTracks[1].start);
            }
            List<Annotation> allQCAnnotations = PrepareQCDataAnnotations(frameRate, isDropFrame, annotationsFromDb, dt_annotation_messages, startTimecode: currentTimecodeData1, customSettings: customSettings);
            // Annotations are split by type into standard and data-detection lists. An annotation
            // of any other type appears in neither list.
            qcData.AssetPackageInfo.Annotations = allQCAnnotations.Where(a => a.Type == PlayerData.Annotation.ANNOTATION_TYPE.STANDARD).ToList();
            qcData.AssetPackageInfo.AnnotationsWithSegmentData = allQCAnnotations.Where(a => a.Type == PlayerData.Annotation.ANNOTATION_TYPE.DATA_DETECTION).ToList();
            if (dataDetectionTypes != null && dataDetectionTypes.Count > 0)
            {
                string str = JsonConvert.SerializeObject(new PlayerData.Annotation.DataDetection()
                {
                    dataDetectionTypes = dataDetectionTypes
                });
                qcData.AssetPackageInfo.DataDetectionTypesInJsonString = str;
            }
            // User info is filled only when a user is given. Group names are listed and also
            // joined with ", ", for example "Editors, QC".
            if (loggedInUser != null)
            {
                qcData.LoggedInUserInfo = new LoggedInUserInfo()
                {
                    FirstName = loggedInUser.firstName,
                    LastName = loggedInUser.lastName,
                    UserName = loggedInUser.userName,
                };
                if (!loggedInUser.Groups.IsNullOrEmpty())
                {
                    qcData.LoggedInUserInfo.GroupNames = loggedInUser.Groups.Select(g => g.Name).ToList();
                    qcData.LoggedInUserInfo.GroupName = qcData.LoggedInUserInfo.GroupNames.sJoin(", ", "", "", "");
                }
            }
            // A stored QC result is attached only on success. JSON that fails to parse is ignored,
            // leaving QCResult unchanged.
            var projQCReport = ProjectsManager.LoadProjectQCResult(db, projectID, assetMetadata);
            if (projQCReport?.Success == true)
            {
                try
                {
                    qcData.QCResult = JsonConvert.DeserializeObject<object>(projQCReport.QCResultJSON);
                }
                catch (Exception)
                {

                }
            }
            // Global QC result settings are read from the database and set only when the read
            // succeeds.
            var settingsResult = QCResultManager.QCResultManager.GetQCResultSettings(db);
            if (settingsResult?.Success == true)
            {
                qcData.QCResultSettings = settingsResult.Settings;
            }

            return qcData;
        }

    }
}
