/*
 * Merges annotations parsed from an XML import into an existing set, and manages the annotation
 * and session lifecycle around a project: creating annotations at the player position, converting
 * between frame, timecode and time values, closing projects, signing users out and saving
 * serialized asset packages. MergeAnnotationsFromXMLFile parses the file and hands the result to
 * MergeAnnotations, which only builds an AnnotationMergeResult of pending inserts, messages and
 * retagged annotations. The static InsertAnnotation instead writes to a cPostGresDatabase straight
 * away. Most database-facing methods catch every exception, log it on the UI dispatcher and set
 * CurrentConnectionOpen to false. Sign-out and project close call ClearAllAnnotations before they
 * drop the project, workspace or user references.
 */
using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Database;
using DatabaseCOM;
using Microsoft.WindowsAPICodePack.Shell.PropertySystem;
using Newtonsoft.Json;
using Npgsql;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using IXVELIO.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using static CommonControls.Code.MainPlayer.Data.WorkspaceDetails;
using static CommonControls.Code.MainPlayer.Data.WorkspaceDetails.Settings;

namespace CommonControls.Code.MainPlayer.Data
{
#nullable enable
	public partial class Annotations : ObjectWithNotifyChanges
	{
        /// <summary>
        /// Turns parsing and merging into a single result object, so the caller never sees an
        /// exception. A parse failure, or an argument exception thrown by MergeAnnotations, becomes
        /// Success = false with an error message; only a successful merge fills Changes.
        /// </summary>
        public static AnnotationMergeApiResult MergeAnnotationsFromXMLFile(
            string xmlFilePath,
            IEnumerable<Annotation> existingAnnotations,
            AnnotationsXML.DataDetectionTypes? existingSegmentTypes,
            AnnotationMergeOptions options) {
                try {
                    AnnotationsXML.parseAnnotationXMLResult? parsedXml = AnnotationsXML.parseXMLIntoAnnotationsFromFile(xmlFilePath);
                    // A null parse result and one flagged unsuccessful are treated the same way.
                    // The parser's own errorMsg is used when there is one, and the generic text is
                    // used otherwise.
                    if (parsedXml == null || !parsedXml.success) {
                        return new AnnotationMergeApiResult {
                            Success = false,
                            ErrorMessage = parsedXml?.errorMsg ?? "The XML file could not be parsed."
                        };
                    }

                    return new AnnotationMergeApiResult {
                        Success = true,
                        Changes = MergeAnnotations(parsedXml, existingAnnotations, existingSegmentTypes, options)
                    };
                } catch (Exception ex) {
                    return new AnnotationMergeApiResult {
                        Success = false,
                        ErrorMessage = ex.Message
                    };
                }
            }

        /// <summary>
        /// Works out the changes an import would make but applies none of them. The returned result
        /// holds the merged segment types, new annotations to insert, messages to attach and
        /// existing annotations to retag. Throws when imported, options or existingAnnotations is
        /// null, when the import was not parsed successfully, or when any imported entry lacks
        /// annotation data; entries processed before a bad one are discarded with the thrown call.
        /// </summary>
        public static AnnotationMergeResult MergeAnnotations(
            AnnotationsXML.parseAnnotationXMLResult imported,
            IEnumerable<Annotation> existingAnnotations,
            AnnotationsXML.DataDetectionTypes? existingSegmentTypes,
            AnnotationMergeOptions options) {
            if (imported == null) {
                throw new ArgumentNullException(nameof(imported));
            }

            if (options == null) {
                throw new ArgumentNullException(nameof(options));
            }

            // The success flag is checked together with the list, so a failed parse passes its own
            // errorMsg through as the exception message.
            if (!imported.success || imported.annotations == null) {
                throw new ArgumentException(imported.errorMsg ?? "The annotation import was not parsed successfully.", nameof(imported));
            }

            if (existingAnnotations == null) {
                throw new ArgumentNullException(nameof(existingAnnotations));
            }

            // Matching searches this snapshot and nothing is removed from it during the loop, so
            // several imported annotations can match the same existing annotation.
            List<Annotation> remaining = existingAnnotations.ToList();
            // Segment types start empty when replacing or when none exist. Otherwise they start as
            // a JSON round-trip copy, so adding imported types below never changes the caller's
            // existingSegmentTypes object, and SegmentTypesHaveChanged can later compare the
            // original with the merged set.
            AnnotationsXML.DataDetectionTypes segmentTypes = options.ReplaceSegmentTypes || existingSegmentTypes == null
                ? new AnnotationsXML.DataDetectionTypes()
                : JsonConvert.DeserializeObject<AnnotationsXML.DataDetectionTypes>(
                    JsonConvert.SerializeObject(existingSegmentTypes))!;

            if (imported.dataDetectionsTypes != null) {
                // Every imported group adds each of its types under its group key; a group whose
                // list is null is skipped rather than failing the merge.
                foreach (KeyValuePair<string, List<string>> pair in imported.dataDetectionsTypes.groupToDataDetectionType) {
                    if (pair.Value == null) {
                        continue;
                    }

                    foreach (string type in pair.Value) {
                        segmentTypes.AddDataDetectionType(pair.Key, type);
                    }
                }
            }

            AnnotationMergeResult result = new () {
                SegmentTypes = segmentTypes
            };

            // The index is kept on each pending insert so that every new annotation can be traced
            // back to its position in the imported list.
            for (int importIndex = 0; importIndex < imported.annotations.Count; importIndex++) {
                AnnotationsXML.ImportedAnnotation? candidate = imported.annotations[importIndex];
                if (candidate == null || candidate.annotation == null) {
                    throw new ArgumentException("An imported annotation is missing its annotation data.", nameof(imported));
                }

                // With AllowIdenticalTiming on, no match is looked for and every import becomes an
                // insert. Otherwise the first existing annotation with the same timing counts as a
                // match. Only timing is compared here, not the data detection type that the static
                // InsertAnnotation also checks.
                Annotation? match = options.AllowIdenticalTiming
                    ? null
                    : remaining.FirstOrDefault(a => AnnotationImportTimingsMatch(a, candidate.annotation!));

                PendingAnnotationInsert? pendingInsert = null;
                if (match == null) {
                    // Works on a JSON copy so that clearing fields does not change the parsed
                    // import. AnnotationID -1 marks it as not yet stored, and its detection list
                    // holds only the import's single detection.
                    Annotation inserted = JsonConvert.DeserializeObject<Annotation>(
                        JsonConvert.SerializeObject(candidate.annotation))!;
                    inserted.AnnotationID = -1;
                    inserted.type = candidate.type;
                    inserted.DataDetections = new Annotation.DataDetection {
                        DataDetectionList = new List<string> { candidate.DataDetection! }
                    };

                    // Keeps exactly one timing form, chosen in the order timecode pair, then time
                    // pair, then frames. For example, an import with timecodes 00:00:10:00 to
                    // 00:00:12:00 and also times keeps only the timecodes, while one with just a
                    // start timecode falls through to frames. The static InsertAnnotation uses the
                    // same order.
                    if (!string.IsNullOrEmpty(inserted.timecode) && !string.IsNullOrEmpty(inserted.timecode_end)) {
                        inserted.frameNumber = null;
                        inserted.frameNumber_end = null;
                        inserted.time = null;
                        inserted.time_end = null;
                    } else if (!string.IsNullOrEmpty(inserted.time) && !string.IsNullOrEmpty(inserted.time_end)) {
                        inserted.frameNumber = null;
                        inserted.frameNumber_end = null;
                        inserted.timecode = null;
                        inserted.timecode_end = null;
                    } else {
                        inserted.timecode = null;
                        inserted.timecode_end = null;
                        inserted.time = null;
                        inserted.time_end = null;
                    }

                    // Messages refer to this not-yet-stored annotation through the pending
                    // insert's Key, because it has no database ID yet.
                    pendingInsert = new PendingAnnotationInsert {
                        ImportIndex = importIndex,
                        Annotation = inserted
                    };
                    result.ToInsert.Add(pendingInsert);
                }

                // A pending insert exists only when match is null, so each message carries either
                // the matched annotation's ID or the new insert's key, never both. A matched
                // import therefore adds only its messages to the existing annotation.
                if (candidate.messages != null) {
                    foreach (string message in candidate.messages) {
                        result.MessagesToInsert.Add(new PendingAnnotationMessage {
                            ExistingAnnotationID = match?.AnnotationID,
                            NewAnnotationKey = pendingInsert?.Key,
                            Text = message
                        });
                    }
                }
            }

            // When segment types are replaced, any existing annotation whose first detection is
            // missing or absent from the new set is queued to be retagged with the undefined type.
            // Only index 0 of the list is checked, and annotations with null DataDetections are
            // left alone entirely.
            if (options.ReplaceSegmentTypes) {
                foreach (Annotation existing in remaining) {
                    if (existing.DataDetections == null) {
                        continue;
                    }

                    if (existing.DataDetections.DataDetectionList != null &&
                        existing.DataDetections.DataDetectionList.Count > 0 &&
                        segmentTypes.DataDetectionTypeExists(existing.DataDetections.DataDetectionList[0])) {
                        continue;
                    }

                    // The update is made on a copy, so the caller's existing annotation keeps its
                    // old detection until the result is applied.
                    Annotation updated = JsonConvert.DeserializeObject<Annotation>(
                        JsonConvert.SerializeObject(existing))!;
                    updated.DataDetections = new Annotation.DataDetection {
                        DataDetectionList = new List<string> { sUndefinedDataDetectionType }
                    };
                    result.ToUpdate.Add(updated);
                }
            }

            return result;
        }

        /// <summary>
        /// Compares the two sets by their JSON token trees rather than by reference, and treats
        /// null as an empty set. So null against an empty set counts as unchanged, while the same
        /// types listed in a different order count as a change, because arrays are compared item by
        /// item.
        /// </summary>
        public static bool SegmentTypesHaveChanged(
            AnnotationsXML.DataDetectionTypes? existingSegmentTypes,
            AnnotationsXML.DataDetectionTypes? updatedSegmentTypes) {
            existingSegmentTypes ??= new AnnotationsXML.DataDetectionTypes();
            updatedSegmentTypes ??= new AnnotationsXML.DataDetectionTypes();
            return !Newtonsoft.Json.Linq.JToken.DeepEquals(
                Newtonsoft.Json.Linq.JToken.FromObject(existingSegmentTypes),
                Newtonsoft.Json.Linq.JToken.FromObject(updatedSegmentTypes));
        }

        /// <summary>
        /// The timing form is chosen by the incoming annotation's fields alone, in the same order
        /// as MergeAnnotations. If the incoming annotation has none of these forms, nothing ever
        /// matches it.
        /// </summary>
        private static bool AnnotationImportTimingsMatch(Annotation existing, Annotation incoming) {
            if (!string.IsNullOrEmpty(incoming.timecode) && !string.IsNullOrEmpty(incoming.timecode_end)) {
                // Timecodes are compared as exact strings, so an existing annotation with a null
                // or differently formatted timecode never matches.
                return existing.timecode == incoming.timecode && existing.timecode_end == incoming.timecode_end;
            }

            // Commas are turned into dots before comparing, so "00:00:10,500" matches
            // "00:00:10.500". An existing annotation with a null start or end time is rejected
            // first so that Replace is never called on null.
            if (!string.IsNullOrEmpty(incoming.time) && !string.IsNullOrEmpty(incoming.time_end)) {
                return existing.time != null && existing.time_end != null &&
                    existing.time.Replace(',', '.') == incoming.time.Replace(',', '.') &&
                    existing.time_end.Replace(',', '.') == incoming.time_end.Replace(',', '.');
            }

            // Uses nullable equality, so an incoming annotation with a start frame but a null end
            // frame matches only existing annotations whose end frame is also null.
            if (incoming.frameNumber.HasValue) {
                return existing.frameNumber == incoming.frameNumber && existing.frameNumber_end == incoming.frameNumber_end;
            }

            return false;
        }

        /// <summary>
        /// Treats the undefined detection type and null as equal, so a stored annotation tagged
        /// undefined matches an imported one that has no detection, in either order. Two nulls are
        /// equal by the first check.
        /// </summary>
        private static bool DataDetectionsAreSame(string sDataDetection1, string sDataDetection2) {
            if (sDataDetection1 == sDataDetection2) {
                return true;
            }

            if (sDataDetection1 == sUndefinedDataDetectionType && sDataDetection2 == null) {
                return true;
            }

            if (sDataDetection2 == sUndefinedDataDetectionType && sDataDetection1 == null) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Writes one imported annotation to the database straight away instead of building a
        /// pending change. Unless the app setting allows identical timings, it first looks in
        /// annListFromDB for an annotation with the same timing and the same detection type, and
        /// reuses it. Returns the newly inserted annotation, or null when an existing one was
        /// reused; the messages are attached in both cases.
        /// </summary>
        private static Annotation? InsertAnnotation(
            cPostGresDatabase db, 
            int iUserID,
            int iProjectID,
            AnnotationsXML.ImportedAnnotation annotation, 
            ObservableCollection<Annotation>? annListFromDB,
            Annotation.ANNOTATION_TYPE anType) {
            long? frame = null;
            long? frameEnd = null;
            string? time = null;
            string? timeEnd = null;
            string? timecode = null;
            string? timecodeEnd = null;

            // Same priority as the merge: a timecode pair, then a time pair, then frames. Only the
            // chosen pair is passed on, and the other four values stay null.
            if (!string.IsNullOrEmpty(annotation.annotation.timecode) && !string.IsNullOrEmpty(annotation.annotation.timecode_end)){
                timecode = annotation.annotation.timecode;
                timecodeEnd = annotation.annotation.timecode_end;
            } else if (!string.IsNullOrEmpty(annotation.annotation.time) && !string.IsNullOrEmpty(annotation.annotation.time_end)) {
                time = annotation.annotation.time;
                timeEnd = annotation.annotation.time_end;
            } else {
                frame = annotation.annotation.frameNumber;
                frameEnd = annotation.annotation.frameNumber_end;
            }

            int annID = -1;
            Annotation? ann = null;

            // This reads the global app setting, while MergeAnnotations takes the same choice from
            // its options argument.
            var allowIdenticalTimings = AppSettingsManager.Instance.data.annotations.allowImportAnnotationsWithIdenticalTiming;
            var hasExistingAnnotations = (annListFromDB?.Count > 0);
            if(!allowIdenticalTimings && hasExistingAnnotations) {
                // Wrapping each stored annotation gives the first entry of its detection list, for
                // comparison with the import's single detection.
                var dataDetectionsFromDB = ConvertAnnotationsToDataDetections(annListFromDB!);
                AnnotationsXML.ImportedAnnotation? match = null;
                // Only the branch for the chosen timing form runs. When the import has no usable
                // timing at all (frame, time and timecode all null), none of them runs and a new
                // annotation is inserted.
                if (frame != null) {
                    foreach (var anDataFromDB in dataDetectionsFromDB) {
                        bool bStart = anDataFromDB.annotation.frameNumber == frame;
                        bool bEnd = anDataFromDB.annotation.frameNumber_end == frameEnd;
                        bool bDataDetection = DataDetectionsAreSame(anDataFromDB.DataDetection!, annotation.DataDetection!);
                        if (bStart && bEnd && bDataDetection) {
                            match = anDataFromDB;
                            break;
                        }
                    }
                } else if (time != null) {
                    foreach (var anDataFromDB in dataDetectionsFromDB) {
                        // null checks before comparison
                        if (anDataFromDB.annotation.time == null || anDataFromDB.annotation.time_end == null) {
                            continue;
                        }

                        // As in AnnotationImportTimingsMatch, commas and dots are treated alike,
                        // so stored and imported times written with different decimal separators
                        // still match.
                        bool bStart = anDataFromDB.annotation.time.Replace(',', '.') == time.Replace(',', '.');
                        bool bEnd = anDataFromDB.annotation.time_end.Replace(',', '.') == timeEnd!.Replace(',', '.');
                        bool bDataDetection = DataDetectionsAreSame(anDataFromDB.DataDetection!, annotation.DataDetection!);
                        if (bStart && bEnd && bDataDetection) {
                            match = anDataFromDB;
                            break;
                        }
                    }
                } else if (timecode != null) {
                    foreach (var anDataFromDB in dataDetectionsFromDB) {
                        // null checks before comparison
                        if (anDataFromDB.annotation.timecode == null || anDataFromDB.annotation.timecode_end == null) {
                            continue;
                        }

                        bool bStart = anDataFromDB.annotation.timecode == timecode;
                        bool bEnd = anDataFromDB.annotation.timecode_end == timecodeEnd!;
                        bool bDataDetection = DataDetectionsAreSame(anDataFromDB.DataDetection!, annotation.DataDetection!);
                        if (bStart && bEnd && bDataDetection) {
                            match = anDataFromDB;
                            break;
                        }
                    }
                }

                if(match != null) {
                    annID = match.annotation.AnnotationID;
                }
            }

            // annID stays -1 when matching is skipped or nothing matched. In that case the
            // overload that takes explicit timing values inserts the annotation, and its ID
            // becomes the target for the messages.
            if (annID <= 0) {
                ann = InsertAnnotation(db, iProjectID, annotation.annotation.Priority, annotation.DataDetection!, false, timecode, timecodeEnd, time, timeEnd, frame, frameEnd, anType);
                annID = ann.AnnotationID;
            }

            // Messages are written only for a positive ID. For a reused annotation they are
            // appended to the existing record under the given user.
            if (annotation.messages != null && annID > 0) {
                foreach (string message in annotation.messages) {
                    db.Messages_InsertMessage(message, iUserID, null, annID, 0);
                }
            }

            return ann;
        }

        /// <summary>
        /// Wraps each annotation with the first entry of its detection list (or null) and tags it
        /// as a data detection. The wrapped annotation objects are the same instances that were
        /// passed in, and a null argument yields an empty collection.
        /// </summary>
        public static ObservableCollection<AnnotationsXML.ImportedAnnotation> ConvertAnnotationsToDataDetections(
            IEnumerable<Annotation> dataDetectionsToAdd) {

            var dataDetectedAddedToWorkspace = new ObservableCollection<AnnotationsXML.ImportedAnnotation>();
            if (dataDetectionsToAdd != null) {
                foreach (var dataDetection in dataDetectionsToAdd) {
                    dataDetectedAddedToWorkspace.Add(new AnnotationsXML.ImportedAnnotation {
                        annotation = dataDetection,
                        DataDetection = dataDetection.DataDetections?.DataDetectionList?.FirstOrDefault(),
                        type = Annotation.ANNOTATION_TYPE.DATA_DETECTION
                    });
                }
            }

            return dataDetectedAddedToWorkspace;
        }

        /// <summary>
        /// Creates an annotation starting at annotationFrame, which must already be set, and
        /// lasting iDurationInFrames. For example, frame 250 with a duration of 50 at 25 fps gives
        /// an end frame of 300 and times of 10000 ms and 12000 ms, alongside the player's timecode
        /// strings for both frames.
        /// </summary>
        public void InsertAnnotation(int iPriority, bool bLog, int iDurationInFrames, Annotation.ANNOTATION_TYPE type, bool bForceInsert = false)
        {
            AXPlayerController instance = AXPlayerController.Instance();
            long lEndAnnotationFrame = instance.annotations.annotationFrame + iDurationInFrames;

            string sTimecodeStart = instance.GetCurrentTimecodeString(instance.annotations.annotationFrame, true);
            // The start time is built from milliseconds, worked out as frame divided by frame rate
            // times 1000.
            var timeCodeStart = new Dorvorio.SubtitleEdit.Logic.TimeCode((double)(instance.annotations.annotationFrame / instance.FrameRate * 1000.0));
            string sTimeStart = timeCodeStart.ToString();

            string sTimecodeEnd = instance.GetCurrentTimecodeString(lEndAnnotationFrame, true);
            var timeCodeEnd = new Dorvorio.SubtitleEdit.Logic.TimeCode((double)(lEndAnnotationFrame / instance.FrameRate * 1000.0));
            string sTimeEnd = timeCodeEnd.ToString();

            InsertAnnotation(iPriority, bLog, sTimecodeStart, sTimecodeEnd,
                sTimeStart, sTimeEnd, instance.annotations.annotationFrame, lEndAnnotationFrame, type, bForceInsert);
        }

        /// <summary>
        /// Converts a timecode range to frames counted from the media's first frame, then to times.
        /// For example, if the frame-zero timecode converts to 90000 and sStartTC to 90250,
        /// lStartFrame is 250, and at 25 fps sTimeStart is built from 10000 ms.
        /// </summary>
        public static void CalculateAnnotationTimingsForAnnotationsWithTimecodes(string sStartTC, string sEndTC, double dblFrameRate,
            out long lStartFrame, out long lEndFrame, out string sTimeStart, out string sTimeEnd) {
            
            AXPlayerController instance = AXPlayerController.Instance();

            long lFrameZero = 0;
            string sFrameZeroTimecode = instance.GetCurrentTimecodeString(0, false);
            // When the player gives no frame-zero timecode, the offset stays 0 and the timecodes
            // are treated as absolute frame counts.
            if (sFrameZeroTimecode != null)
                lFrameZero = VideoMaths.ConvertTimeCodeToFrame(sFrameZeroTimecode, dblFrameRate);

            lStartFrame = VideoMaths.ConvertTimeCodeToFrame(sStartTC, dblFrameRate) - lFrameZero;
            lEndFrame = VideoMaths.ConvertTimeCodeToFrame(sEndTC, dblFrameRate) - lFrameZero;

            var timeCodeForStart = new Dorvorio.SubtitleEdit.Logic.TimeCode((lStartFrame / dblFrameRate) * 1000.0);
            sTimeStart = timeCodeForStart.ToString();
            var timeCodeForEnd = new Dorvorio.SubtitleEdit.Logic.TimeCode((lEndFrame / dblFrameRate) * 1000.0);
            sTimeEnd = timeCodeForEnd.ToString();
        }

        public static void CalculateAnnotationTimingsForAnnotationsWithTimes(string sStartTime, string sEndTime, double dblFrameRate,
            bool isDropFrame, out long lStartFrame, out long lEndFrame, out string sStartTC, out string sEndTC) {

            AXPlayerController instance = AXPlayerController.Instance();

            //To prevent rounding errors in swapping between time and timecode we'll store the exact start and end frames and include those in the annotation record
            lStartFrame = VideoMaths.ConvertTimeToFramesWithRounding(sStartTime, false, dblFrameRate);
            lEndFrame = VideoMaths.ConvertTimeToFramesWithRounding(sEndTime, false, dblFrameRate);
            // Both timecodes come from the rounded frame numbers, not from the time strings, so
            // the frames and timecodes stored together always agree.
            sStartTC = instance.GetCurrentTimecodeString(lStartFrame, false);
            sEndTC = instance.GetCurrentTimecodeString(lEndFrame, false);
        }

        /// <summary>
        /// Derives both timecodes from the player and both times from frame divided by rate. For
        /// example, 75 frames at 30 fps gives 2500 ms.
        /// </summary>
        public static void CalculateAnnotationTimingsForAnnotationsWithFrames(long lStartFrame, long lEndFrame, double dblFrameRate, bool isDropFrame,
            out string sStartTC, out string sEndTC, out string sStartTime, out string sEndTime) {
            AXPlayerController instance = AXPlayerController.Instance();

            sStartTC = instance.GetCurrentTimecodeString(lStartFrame, false);
            sEndTC = instance.GetCurrentTimecodeString(lEndFrame, false);

            var timeCodeForStart = new Dorvorio.SubtitleEdit.Logic.TimeCode((lStartFrame / dblFrameRate) * 1000.0);
            sStartTime = timeCodeForStart.ToString();
            var timeCodeForEnd = new Dorvorio.SubtitleEdit.Logic.TimeCode((lEndFrame / dblFrameRate) * 1000.0);
            sEndTime = timeCodeForEnd.ToString();
        }

        /// <summary>
        /// Adds an annotation only while a project is open, and only when there is no current
        /// annotation or annotation mode is off. The index and annotationFrame are set before
        /// InsertAnnotation because it reads annotationFrame. Any failure is logged and the
        /// connection is flagged closed instead of being thrown.
        /// </summary>
        public void NewAnnotation(int iFrame, int iPriority, int iNumFramesDuration, bool bLog = true)
        {
            try
            {
        
               AXPlayerController instance = AXPlayerController.Instance();

               if (instance.annotations.currentProject != null)
               {
                   if (instance.annotations.GetCurrentAnnotation() == null || !instance.AnnotationMode)
                   {
                       instance.annotations.AnnotationIndexAtCurrentPos = instance.annotations.FindAnnotation(iFrame);

                       instance.annotations.annotationFrame = iFrame;
                       InsertAnnotation(iPriority, bLog, iNumFramesDuration, annotationType);
                   }
               }
            }
            catch (NpgsqlException ex)
            {
                // Each handler logs through Dispatcher.Invoke, which waits until the UI thread has
                // logged the error. CurrentConnectionOpen is then cleared so that later code
                // treats the database as unavailable.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(delegate
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
            }
            catch (IOException ex)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(delegate
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
            }
            catch (UnrecognisedPglException ex)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(delegate
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
            }
            catch (Exception ex)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(delegate
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
            }
			
		}

        /// <summary>
        /// Turns a predefined workspace message, looked up by its value, into annotation text. An
        /// unknown value or an empty message does nothing. A project, an asset package and a user
        /// with drawing rights are all required.
        /// </summary>
        public void InsertAnnotationText(int iValue, int iNumFramesDuration)
        {
            if (!AnnotationProjectManager.Instance.ProjectOpened)
                return;

            var precDefinedAnnotationMessages = currentWorkspace.WorkspaceSettings.preDefinedAnnotationMessages.FirstOrDefault(cc => cc.value == iValue);

            if (precDefinedAnnotationMessages != null)
            {
                var sMessage = precDefinedAnnotationMessages.message;

                if (sMessage.IsNullOrEmpty(true))
                    return;

                AXPlayerController instance = AXPlayerController.Instance();
                var assets = instance.currentAssetPackage;
                if (currentProject != null 
                    && assets != null 
                    && loggedInUser != null
                    && CommonControls.Controls.MainPlayer.Dialog.Annotations.CreateUser.CanUseAnnotationDrawings(loggedInUser.rights))
                {
                    // When no annotation is selected, or annotation mode is off, a new one is
                    // first created at the player position with the message's colour code as its
                    // priority. annotationID is read after that, so the event carries whatever ID
                    // that call leaves in place.
                    if (annotationID == -1 || !instance.AnnotationMode)
                        NewAnnotation((int)instance.positionFromOCXEvent, precDefinedAnnotationMessages.colorCodeValue, iNumFramesDuration, false);
                    
                    OnNewAnnotationMessage(new NewAnnotationMessagesEventArgs()
                    {
                        anID = annotationID,
                        message = sMessage
                    });
                }
            }
        }

        /// <summary>
        /// Any mouse or key input previewed by these handlers resets the last-activity timestamp.
        /// </summary>
        static private void OnPreviewMouseMove(object sender, MouseEventArgs args) { ResetLastActivityTimeStamp(); }
        static private void OnPreviewMouseDown(object sender, MouseButtonEventArgs args) { ResetLastActivityTimeStamp(); }
        static private void OnPreviewMouseDoubleClick(object sender, MouseButtonEventArgs args) { ResetLastActivityTimeStamp(); }
        static private void OnPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs args) { ResetLastActivityTimeStamp(); }
        static private void OnPreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs args) { ResetLastActivityTimeStamp(); }


        /// <summary>
        /// Returns the annotation state to its empty defaults, with -1 as the "none" value for IDs
        /// and the frame. New empty collections are assigned instead of clearing the old ones, so
        /// anything still holding the previous collections keeps their contents.
        /// </summary>
        public void ClearAllAnnotations()
		{
            if (annotationDrawing != null)
            {
                annotationDrawing.axPlayerController.annotations.annotationDrawingShapes = new ObservableCollection<AnnotationDrawingShape>();
            }

            annotationID = -1;
            dataDetectionID = -1;
            annotations =new ObservableCollection<Annotation>();
            dataDetections = new ObservableCollection<AnnotationsXML.ImportedAnnotation>();
            groupedDataDetectionsTypes = null;
            annotationFrame = -1;
            AnnotationIndexAtCurrentPos = null;
            CurrentAnnotationTabID = -1;
        }

        /// <summary>
        /// Expects a logged-in user. The user's ID and login time are read before loggedInUser is
        /// set to null, because the database sign-out needs both. The annotation and project state
        /// is cleared first.
        /// </summary>
        public void Logout(int iUserID)
        {
            bCheckedWorkspaceIDsUpdated = false;
            workspacesListContainingProjects = null;

            ClearAllAnnotations();
            currentProject = null;
            currentWorkspace = null;
            ImportQuameRoerOnStart = false;

            int iThisUserID = loggedInUser!.ID;
            UpdateUserDBStatusToSignOut(iThisUserID, (DateTime)loggedInUser!.LoggedInTime!);
            loggedInUser = null;
            CurrentConnectionOpen = false;
        }

        /// <summary>
        /// Replaces the settings object on every call. The connection string filled in by the check
        /// is stored only when Active Directory is enabled, and the return value matches that flag.
        /// </summary>
        public bool GetActiveDirectorySettings(cPostGresDatabase db) {
            string conn = null;
            activeDirectorySettings = new ActiveDirectorySettings();
            activeDirectorySettings.ActiveDirectoryEnabled = ActiveDirectoryUtils.IsActiveDirectoryEnabled(ref conn, db);

            if (activeDirectorySettings.ActiveDirectoryEnabled) {
                activeDirectorySettings.ActiveDirectorySettingsString = conn;
            }

            return activeDirectorySettings.ActiveDirectoryEnabled;
        }

        /// <summary>
        /// Turns auto login off first, then tries to mark the auto-logged-in user as logged out.
        /// Every exception is swallowed, so this never fails.
        /// </summary>
        public void LogoutAutoLoggedInUser() {
            AutoLoggedInEnabled = false;
            if (AutoLoggedInUser != null) {
                try {
                    cPostGresDatabase.Instance().Users_UpdateLoggedInStatusIfSameSession(
                        AutoLoggedInUser.ID, null, false, ApplicationSettings.Config.LicenseConfig.AppVersion.Major, ApplicationSettings.Config.ProductInfo.LicAppTypeInString);
                } catch (NpgsqlException) {

                } catch (IOException) {

                } catch (UnrecognisedPglException) {

                } catch (Exception) {

                }
            }
        }

        /// <summary>
        /// Does nothing unless the connection is open. The logged-in status is not updated when the
        /// session was already signed out elsewhere, and update failures are ignored. The
        /// connections are closed either way once the connection was open.
        /// </summary>
        public void UpdateUserDBStatusToSignOut(int iUserID, DateTime timeStamp)
        {
            if (CurrentConnectionOpen)
            {
                try
                {
                    if (!SignedOutFromAnotherPlace)
                    {
                        dbHelper.UpdateLoggedInStatusIfSameSession(iUserID, timeStamp, false, ApplicationSettings.Config.LicenseConfig.AppVersion.Major, ApplicationSettings.Config.ProductInfo.LicAppTypeInString);

                    }
                }
                catch (NpgsqlException) // We failed to connect to the database but can still continue as expected
                {

                }
                catch (IOException) // We failed to send data over the socket
                {

                }
                catch (UnrecognisedPglException) // Something in our query went wrong
                {

                }
                catch (Exception)
                {

                }

                ClosedDBConnections();
            }
        }

        /// <summary>
        /// Closes the helper's connection and ignores any error. The helper is then set to null and
        /// the shared database instance is closed, but only when a helper existed.
        /// </summary>
        private void ClosedDBConnections() {
            if (dbHelper != null) {
                try {
                    dbHelper.CloseConnection();
                } catch (NpgsqlException) {

                } catch (IOException) {

                } catch (UnrecognisedPglException) {

                } catch (Exception) {

                }
                dbHelper = null;

                cPostGresDatabase.CloseInstance();
            }
        }

        
		/// <summary>
		/// The opened-project entry is removed first, while currentProject and loggedInUser are
		/// still set, because ClearOpenedProjectInDB needs both. The project and workspace are then
		/// set to null on the UI thread before the player's file is closed.
		/// </summary>
		public void CloseProject()
		{
            ClearOpenedProjectInDB();
            ClearAllAnnotations();
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(delegate
            {
                currentProject = null;
                currentWorkspace = null;
            }));
            AXPlayerController instance = AXPlayerController.Instance();
            instance.CloseFile();
		}

        /// <summary>
        /// Silently does nothing when there is no project, no user or no database instance.
        /// </summary>
        private void ClearOpenedProjectInDB() {
            cPostGresDatabase db = cPostGresDatabase.Instance();
            if (this.currentProject != null && this.loggedInUser != null && db != null) {
                db.Projects_DeleteEntryFromOpenedProjects(this.loggedInUser.ID, this.currentProject.ProjectID);
            }
        }

        /// <summary>
        /// Raises the close-workspace event with the current workspace before anything is cleared.
        /// Unlike CloseProject, it leaves currentWorkspace set and only sets the project to null.
        /// </summary>
        public void CloseIAProject()
        {
            OnCloseWorkspace(new WorkspaceDetailsArgs
            {
                wsDetails = this.currentWorkspace
            });

            ClearOpenedProjectInDB();
            ClearAllAnnotations();
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(delegate
            {
                currentProject = null;
            }));
            AXPlayerController instance = AXPlayerController.Instance();
            instance.CloseFile();
        }

        public int CopyProject(int iProjectID) 
        {
            // Returns whatever integer the helper's CopyProject gives back.
            return dbHelper.CopyProject(iProjectID);
        }


		/// <summary>
		/// Saves the package to the current project through dbHelper, and only when both a project
		/// and a logged-in user are set. Failures are logged and the connection is flagged closed.
		/// </summary>
		public void SaveAssetsPackageToProject(AssetPackage assetPackage)
		{
			if (this.currentProject != null && this.loggedInUser != null) 
            {
				try 
                {
					var assets = assetPackage.Serialize();
					this.dbHelper.SaveAssetsToProject(assets, this.currentProject.ProjectID, this.loggedInUser.ID, false, true, false);
				} 
                catch (NpgsqlException ex) 
                {
					System.Windows.Application.Current.Dispatcher.Invoke(new Action(delegate
					{
						cPostGresDatabase.LogError(ex);
					}));
					this.CurrentConnectionOpen = false;
				} 
                catch (IOException ex) 
                {
					System.Windows.Application.Current.Dispatcher.Invoke(new Action(delegate
					{
						cPostGresDatabase.LogError(ex);
					}));
					this.CurrentConnectionOpen = false;
				} 
                catch (UnrecognisedPglException ex) 
                {
					System.Windows.Application.Current.Dispatcher.Invoke(new Action(delegate
					{
						cPostGresDatabase.LogError(ex);
					}));
					this.CurrentConnectionOpen = false;
				} 
                catch (Exception ex) 
                {
					System.Windows.Application.Current.Dispatcher.Invoke(new Action(delegate
					{
						cPostGresDatabase.LogError(ex);
					}));
					this.CurrentConnectionOpen = false;
				}
			}
		}

		public void SaveAssetsPackageToProjectThumbnailsUnaffected(AssetPackage assetPackage, PersonalProjectDetails project, bool bUseTransaction = true)
		{
			// The same as the general overload, except that thumbnails are not cleared.
			this.SaveAssetsPackageToProject(assetPackage, project, bUseTransaction, false);
		}

        /// <summary>
        /// Saves the serialized package to the given project using the database passed in. When the
        /// project has no assets yet, the package is attached first and the save is flagged as new.
        /// Does nothing when either argument is null.
        /// </summary>
        public void SaveAssetsPackageToProject(
            cPostGresDatabase db, AssetPackage assetPackage, PersonalProjectDetails? project, bool bUseTransaction = true, bool bClearThumbnails = true)
        {
            if (assetPackage != null && project != null)
            {
                bool isNewAssets = false;
                if (project.assets == null)
                {
                    // this project doesn't already have assets associated with it.
                    project.assets = assetPackage;
                    isNewAssets = true;
                }

                try
                {
                    var assets = assetPackage.Serialize();
                    db.Projects_SaveAssetsToProject(assets, project.ProjectID, this.loggedInUser.ID, isNewAssets, bUseTransaction, bClearThumbnails);

                    // After a successful save the project refers to the saved package, replacing
                    // any earlier one.
                    project.assets = assetPackage;
                }
                catch (NpgsqlException ex)
                {
                    Application.Current.Dispatcher.Invoke(new Action(delegate
                    {
                        cPostGresDatabase.LogError(ex);
                    }));
                    CurrentConnectionOpen = false;
                }
                catch (IOException ex)
                {
                    Application.Current.Dispatcher.Invoke(new Action(delegate
                    {
                        cPostGresDatabase.LogError(ex);
                    }));
                    CurrentConnectionOpen = false;

                }
                catch (UnrecognisedPglException ex)
                {
                    Application.Current.Dispatcher.Invoke(new Action(delegate
                    {
                        cPostGresDatabase.LogError(ex);
                    }));
                    CurrentConnectionOpen = false;
                }
                catch (Exception ex)
                {
                    Application.Current.Dispatcher.Invoke(new Action(delegate
                    {
                        cPostGresDatabase.LogError(ex);
                    }));
                    CurrentConnectionOpen = false;
                }
            }
        }

        public void SaveAssetsPackageToProject(AssetPackage assetPackage, PersonalProjectDetails? project, bool bUseTransaction = true, bool bClearThumbnails = true)
        {
            // Does nothing when there is no helper or the helper returns no database.
            cPostGresDatabase db = dbHelper?.GetDB();
            if (db != null)
            {
                SaveAssetsPackageToProject(db, assetPackage, project, bUseTransaction, bClearThumbnails);
            }
        }

        /// <summary>
        /// Saves an already serialized asset string through a fresh database instance and closes it
        /// afterwards. Returns true only when the save succeeds; after a logged failure it returns
        /// false and the connection is flagged closed.
        /// </summary>
        public bool IASaveAssetsPackageToProject(string sAssets, int iProjectID, int iUserID)
        {
            try
            {
                var db = NewDBInstance();
                db.Projects_SaveAssetsToProject(sAssets, iProjectID, iUserID, false, true, true);
                db.CloseConnection();

                return true;
            }
            catch (NpgsqlException ex)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(delegate
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
            }
            catch (IOException ex)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(delegate
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
            }
            catch (UnrecognisedPglException ex)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(delegate
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
            }
            catch (Exception ex)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(delegate
                {
                    cPostGresDatabase.LogError(ex);
                }));
                CurrentConnectionOpen = false;
            }
            return false;
        }
    }
}
