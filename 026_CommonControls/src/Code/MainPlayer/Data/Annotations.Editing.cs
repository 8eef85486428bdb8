using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Collections.ObjectModel;
using Npgsql;
using CommonControls.Code.MainPlayer.Database;
using System.Windows;
using System.Threading;
using System.ServiceModel;
using System.Collections;
using WampSharp.V2.Core.Contracts;
using IXVELIO.DataTypeHandle;
using IXVELIO;
using IXVELIO.Util;
using IXVELIO.Object;
using static CommonControls.Controls.MainPlayer.Dialog.Annotations.InstantMessaging;
using System.IO;
using System.Reflection.Emit;
using static CommonControls.Code.MainPlayer.Data.AnnotationsXML;
using DatabaseCOM;
using CommonControls.Controls.MainPlayer.Dialog.Annotations;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.resources;
using System.Security.Policy;

namespace CommonControls.Code.MainPlayer.Data
{
    public partial class Annotations : ObjectWithNotifyChanges
    {
        public static void CountImportedDetections(IList<ImportedAnnotation> importedItems, AXPlayerController axPlayerController)
        {
            // A null list is a no-op and nothing is updated. An empty list reaches the counting
            // and updates no items.
            if (importedItems == null)
                return;

            // The type is read from DataDetection, and the count is stored on the wrapped
            // annotation rather than on the imported item itself.
            ProcessCounts(
                importedItems,
                i => i.DataDetection,
                (i, count) => i.annotation.CountDataDetections = count,
                axPlayerController
            );
        }


        /// <summary>
        /// Counts the associated data detections categorised by type for each item in the provided list
        /// and updates their corresponding `CountDataDetections` values.
        /// </summary>
        /// <param name="projectAnnotations">List of `ProjectAnnotation` objects for which data detection counts need to be calculated and updated.</param>
        public static void CountDataDetectionsForAnnotationsViewer(IList<ProjectAnnotation> projectAnnotations, AXPlayerController axPlayerController)
        {
            // A null list is ignored, so no counts are reset.
            if (projectAnnotations == null)
                return;

            ProcessCounts(
                projectAnnotations,
                p => p.dataDetections?.DataDetectionList?.FirstOrDefault(),
                (p, count) => 
                {
                    p.CountDataDetections = count;
                },
                axPlayerController
            );
        }

        /// <summary>
        /// Counts each item's type within the list and writes the count back to every item of that
        /// type. Types the controller does not report with a positive count get 0. Requires a
        /// non-null controller whenever at least one item has a type.
        /// </summary>
        private static void ProcessCounts<T>(
            IEnumerable<T> items,
            Func<T, string> typeSelector,
            Action<T, int> updateAction,
            AXPlayerController axPlayerController)
        {
            // The items are materialised once because the sequence is walked twice, and the
            // selector must see the same items both times.
            var itemsList = items.ToList();
            
            Dictionary<string, int> typeCounts = new Dictionary<string, int>();

            foreach (var item in itemsList)
            {
                string typeName = typeSelector(item);

                // Null or empty type names are never counted or passed to the controller. Their
                // items still get an update, with a count of 0.
                if (!string.IsNullOrEmpty(typeName))
                {
                    typeCounts.TryGetValue(typeName, out int currentCount);
                    typeCounts[typeName] = currentCount + 1;
                }
            }

            // Per-type count kept for each type found in the list. It is the list's own count when
            // the controller reports a count above zero for that type, and 0 otherwise. For
            // example, with three items of type "A", where the controller reports 5 for "A", every
            // "A" item gets 3. If the controller reports 0 or nothing for "A", every "A" item gets
            // 0.
            Dictionary<string, int> CountsforItemListinFile = new Dictionary<string, int>();
            Dictionary<string, int> GetDataForDataDetection = new Dictionary<string, int>();

            foreach (string typeName in typeCounts.Keys)
            {
                // The shared dictionary is cleared before each call, so a count left over from the
                // previous type cannot be read as this type's count.
                GetDataForDataDetection.Clear();
                axPlayerController.annotations.UpdateDataDetectionCount(
                    GetDataForDataDetection, null, typeName);

                // A missing key and a zero count are treated the same way: the type's items are
                // given 0.
                if (GetDataForDataDetection.TryGetValue(typeName, out int fCount) && fCount > 0)
                {
                    CountsforItemListinFile[typeName] = typeCounts[typeName];
                }
                else
                {
                    CountsforItemListinFile[typeName] = 0; // typeName not found or count is zero
                }
            }


            foreach (var item in itemsList)
            {
                // A null type skips the lookup and gets 0. An empty type has no key in the
                // dictionary, so it also ends up with 0.
                string type = typeSelector(item);
                int count = 0;
                if (type != null && CountsforItemListinFile.TryGetValue(type, out int value))
                {
                    count = value;
                }
                // Every item is updated, including those with no type, so older counts are
                // overwritten rather than left stale.
                updateAction(item, count);
            }
        }


        #region General Methods

        /// <summary>
        /// Converts the given annotation frame string in one of three common formats (Frame, timecode or time) into an actual frame number and returns it with a reference
        /// value (the actual string in the given format).
        /// </summary>
        /// <param name="sFrameNumber">The frame number as a string. If this parameter is not null, remaining non-null parameter/Nullable values in
        /// the other parameters are calculated from this.</param>
        /// <param name="sTimecode">The timecode as a string. If this parameter is not null (and "sFrameNumber" is null), remaining non-null parameter/Nullable
        /// values in the other parameters are calculated from this.</param>
        /// <param name="sTime">The time as a string. If this parameter is not null (and "sFrameNumber" and "sTimecode" are null), remaining non-null
        /// parameter/Nullable values in the other parameters are calculated from this.</param>
        /// <param name="lStartFrameOffset">The starting frame number offset for the "Tape".</param>
        /// <param name="iFrameRate">The frame rate, as a double.</param>
        /// <param name="bIsDropFrame">Is the format being used for the timecodes drop frame (true) or non-drop frame (false)?</param>
        /// <returns>The corresponding ASD Data Management annotation time reference, and the starting and (optionally) ending frame
        /// numbers in terms of the player (not including any start frame offset for the "Tape"), the timecode in string form (optionally also the timecode end
        /// time), the extended frame number display and the time (optionally the time end) in string form.
        /// Annotation time reference indicates whether sReferenceTime was in the form of a Frame, Time or Timecode.</returns>
        public static (AnnotationTimeReference annotationReference, long? lFrameNumberStart, long? lFrameNumberEnd, ExtendedTCDisplay extendedFrameDisplay, string sTimecodeStart,
            string sTimecodeEnd, string sTimeStart, string sTimeEnd)
            GetAnnotationTimings(string sFrameNumberStart, string sFrameNumberEnd, string sTimecodeStart, string sTimecodeEnd,
            string sTimeStart, string sTimeEnd, long lStartFrameOffset, double dblFrameRate, bool bIsDropFrame)
        {

            // The three inputs are checked in the order frame, timecode, time, and each later one
            // that is non-null overwrites the earlier result. When several are given, time
            // therefore takes precedence, then timecode, then frame. This order runs opposite to
            // the parameter docs.
            AnnotationTimeReference annotationTimeReference = AnnotationTimeReference.FRAME;
            long? lFrameNumberStart = null;
            long? lFrameNumberEnd = null;

            if (sFrameNumberStart != null)
            {
                annotationTimeReference = AnnotationTimeReference.FRAME;
                // The frame string is parsed as a 32-bit integer, so a value above Int32.MaxValue
                // or a non-numeric string throws instead of returning a result.
                lFrameNumberStart = Convert.ToInt32(sFrameNumberStart);

                if (sFrameNumberEnd != null)
                {
                    lFrameNumberEnd = Convert.ToInt32(sFrameNumberEnd);
                }
                else
                {
                    // A missing end is treated as a single-frame annotation, so the end equals the
                    // start.
                    lFrameNumberEnd = lFrameNumberStart;
                }
            }

            if (sTimecodeStart != null)
            {
                annotationTimeReference = AnnotationTimeReference.TIMECODE;
                // A timecode is absolute on the tape, so the tape's start offset is subtracted to
                // get a player frame. For example, timecode frame 90000 with an offset of 86400
                // gives player frame 3600.
                lFrameNumberStart = SMPTE12M.ConvertTimeStringToFrame(sTimecodeStart, dblFrameRate) - lStartFrameOffset;

                if (sTimecodeEnd != null)
                {
                    lFrameNumberEnd = SMPTE12M.ConvertTimeStringToFrame(sTimecodeEnd, dblFrameRate) - lStartFrameOffset;
                }
                else
                {
                    lFrameNumberEnd = lFrameNumberStart;
                }
            }

            if (sTimeStart != null)
            {
                annotationTimeReference = AnnotationTimeReference.TIME;
                // Time strings are converted without the tape offset, so a time reference is
                // already relative to the player.
                lFrameNumberStart = VideoMaths.ConvertTimeToFramesWithRounding(sTimeStart, false, dblFrameRate);

                if (sTimeEnd != null)
                {
                    lFrameNumberEnd = VideoMaths.ConvertTimeToFramesWithRounding(sTimeEnd, false, dblFrameRate);
                }
                else
                {
                    lFrameNumberEnd = lFrameNumberStart;
                }
            }

            ExtendedTCDisplay extendedDisplay = new ExtendedTCDisplay();
            // These raw input timecodes are used only if the block below does not run. When it
            // does, GetExtendedDisplay replaces them.
            extendedDisplay.Timecode = sTimecodeStart;
            extendedDisplay.TimecodeEnd = sTimecodeEnd;

            // The missing strings are only filled in when a player instance exists and both frames
            // are known. Otherwise the null strings are returned as they were passed in.
            if (AXPlayerController.instance != null && lFrameNumberStart != null && lFrameNumberEnd != null)
            {
                // complete frame-related strings:
                if (sTimecodeStart == null)
                {
                    // The offset is added back here because displayed timecodes are tape-absolute,
                    // while the frame numbers are player-relative. The drop-frame flag matters
                    // only in this direction.
                    sTimecodeStart = VideoMaths.ConvertFrameToTimecode(((long)lFrameNumberStart + lStartFrameOffset), dblFrameRate, bIsDropFrame);
                }
                if (sTimecodeEnd == null)
                {
                    sTimecodeEnd = VideoMaths.ConvertFrameToTimecode(((long)lFrameNumberEnd + lStartFrameOffset), dblFrameRate, bIsDropFrame);
                }


                extendedDisplay = GetExtendedDisplay((long)lFrameNumberStart, (long)lFrameNumberEnd);

                if (sTimeStart == null)
                {
                    // Times are derived from the player-relative frame without the offset, which
                    // mirrors how they are parsed above.
                    sTimeStart = VideoMaths.GetTimeFromFrame((long)lFrameNumberStart, dblFrameRate);
                }

                if (sTimeEnd == null)
                {
                    sTimeEnd = VideoMaths.GetTimeFromFrame((long)lFrameNumberEnd, dblFrameRate);
                }
            }
            // When all three start strings are null, both frames stay null and the reference stays
            // FRAME.
            return (annotationTimeReference, lFrameNumberStart, lFrameNumberEnd,
                extendedDisplay, sTimecodeStart, sTimecodeEnd, sTimeStart, sTimeEnd);
        }



        public DataTable GetGeneralUnreadMessages(AnnotationsDBHelper dbHelper, int iUserID, int iProjectID)
        {
            return dbHelper.GetGeneralUnreadMessages(iUserID, iProjectID);
        }

        public DataTable GetAnnotationUnreadMessages(AnnotationsDBHelper dbHelper, int iUserID, long iAnnotationID)
        {
            return dbHelper.GetAnnotationUnreadMessages(iUserID, iAnnotationID);
        }

        /// <summary>
        /// Gets the deleted annotation messages by timestamp.
        /// </summary>
        /// <param name="dbHelper">The database helper.</param>
        /// <param name="timestamp">The timestamp.</param>
        /// <returns>DataTable.</returns>
        public DataTable GetDeletedAnnotationMessagesByTime(AnnotationsDBHelper dbHelper, DateTime timestamp)
        {
            cPostGresDatabase db = dbHelper.GetDB();

            // Returns null when no database is available, so callers must handle a null table.
            if (db != null)
            {
                return db.Messages_GetDeletedAnnotationMessagesByTime(timestamp);
            }

            return null;
           
        }

        /// <summary>
        /// Gets the deleted general messages by timestamp.
        /// </summary>
        /// <param name="dbHelper">The database helper.</param>
        /// <param name="timestamp">The timestamp.</param>
        /// <returns>DataTable.</returns>
        public DataTable GetDeletedGeneralMessagesByTime(AnnotationsDBHelper dbHelper, DateTime timestamp)
        {
            cPostGresDatabase db = dbHelper.GetDB();

            if (db != null)
            {
                return db.Messages_GetDeletedGeneralMessagesByTime(timestamp);
            }

            return null;
        }

        public void SetGeneralMessageReceived(AnnotationsDBHelper dbHelper, int iMessageID)
        {
            dbHelper.SetGeneralMessageReceived(iMessageID);
        }

        public void SetAnnotationMessagesReceived(AnnotationsDBHelper dbHelper, List<int> MessageIDs)
        {
            dbHelper.SetAnnotationMessagesReceived(MessageIDs);
        }

        public void SetPriority(AnnotationPriority priority)
        {
            dbHelper.SetPriority(priority);
        }

        public void DeleteAnnotationFromDatabase(int iAnnotationID, AnnotationsDBHelper dbHelper)
        {
            // A null helper makes every delete below a silent no-op.
            if (dbHelper != null)
            {
                dbHelper.annotations_DeleteAnnotation(iAnnotationID);
            }
        }

        public void DeleteAnnotationFromDatabase(List<int> AnnotationIDs, AnnotationsDBHelper dbHelper)
        {
            if (dbHelper != null)
            {
                dbHelper.annotations_DeleteAnnotation(AnnotationIDs);
            }
        }

        public void DeleteAnnotationShapeFromDatabase(int iAnnotationShapeID, AnnotationsDBHelper dbHelper)
        {
            if (dbHelper != null)
            {
                dbHelper.annotations_DeleteAnnotationShape(iAnnotationShapeID);
            }
        }

        public void DeleteAnnotationShapeFromDatabase(ObservableCollection<int> iAnnotationShapeIDs, AnnotationsDBHelper dbHelper)
        {
            if (dbHelper != null)
            {
                dbHelper.annotations_DeleteAnnotationShape(iAnnotationShapeIDs);
            }
        }
        #endregion

        #region Annotation Management

        /// <summary>
        /// Keeps the list ordered by frameNumber. The new annotation goes before the first entry
        /// with a strictly greater frame, so it lands after any existing annotations on the same
        /// frame. When an annotation with the same ID already exists, nothing is inserted and that
        /// annotation's index is returned instead. Returns null if either argument is null.
        /// </summary>
        public static int? InsertAnnotation(Annotation annotationToInsert, ObservableCollection<Annotation> annotations)
        {
            int iIndexToInsert = 0;
            Annotation annotationAlreadyExists = null;

            if (annotationToInsert != null && annotations != null)
            {
                foreach (Annotation annotation in annotations)
                {
                    if (annotationToInsert.AnnotationID == annotation.AnnotationID)
                    {
                        annotationAlreadyExists = annotation;
                        break;
                    }
                    else if (annotationToInsert.frameNumber < annotation.frameNumber)
                    {
                        // The scan stops at the first larger frame. An ID match further down the
                        // list is not found, so a duplicate ID with a larger frame can still be
                        // inserted.
                        break;
                    }

                    iIndexToInsert++;
                }

                if (annotationAlreadyExists == null)
                {
                    annotations.Insert(iIndexToInsert, annotationToInsert);
                }
                return iIndexToInsert;
            }

            return null;
        }
        
        public int? InsertAnnotation(Annotation annotationToInsert)
        {
            return InsertAnnotation(annotationToInsert, annotations);
        }

        /// <summary>
        /// Updates an annotation with the supplied annotation, at the supplied annotation index.
        /// If the annotation index is null, inserts the annotation into annotations.
        /// </summary>
        /// <param name="annotation">The annotation data.</param>
        /// <param name="iAnnotationIndex">The annotation index at which to insert.</param>
        public void UpdateAnnotation(Annotation annotation, int? iAnnotationIndex)
        {
            // A remove and reinsert is used instead of an index assignment so that the collection
            // raises change notifications that list views react to. The index must be in range, or
            // RemoveAt throws.
            if (annotation != null && iAnnotationIndex != null)
            {
                /// Remove the annotation and reinsert it. This enables the 
                /// annotation to update:
                annotations.RemoveAt((int)iAnnotationIndex);
                annotations.Insert((int)iAnnotationIndex, annotation);
            }
            else
            {
                InsertAnnotation(annotation, annotations);
            }
        }

        /// <summary>
        /// Updates the annotation, at the current annotation index.
        /// If there is no annotation at the current annotation index,
        /// inserts the supplied annotation into annotations.
        /// </summary>
        /// <param name="annotation">The annotation data.</param>
        public void UpdateAnnotation(Annotation annotation)
        {
            if (AnnotationIndexAtCurrentPos != null)
            {
                // The passed-in annotation is discarded here. The annotation already at the
                // current index is updated with the current drawing shapes.
                annotation = annotations[(int)AnnotationIndexAtCurrentPos];
                annotation.annotationDrawings = m_annotationDrawing.axPlayerController.annotations.annotationDrawingShapes;
                UpdateAnnotation(annotation, AnnotationIndexAtCurrentPos);
            }
            else
            {
                // A new annotation is inserted only when a valid current frame is set (above -1).
                if (annotationFrame > -1)
                {
                    // InsertAnnotation places the annotation by frame order and returns the index
                    // where it landed.
                    AnnotationIndexAtCurrentPos = InsertAnnotation(annotation, annotations);

                }
            }
        }


        /// <summary>
        /// Inserts a an annotation at the correct spot inside annotations.
        /// </summary>
        /// <param name="annotation">The annotation.</param>
        public void InsertNewAnnotation(Annotation annotation)
        {
            // Frames are shown to the user as 1-based, so zero-based frame 0 is logged as frame 1.
            LogMessage = "created annotation at frame " + (annotation.frameNumber + 1);
            AnnotationIndexAtCurrentPos = InsertAnnotation(annotation, annotations);

            if (syncedAnnotations == null)
            {
                syncedAnnotations = new List<Annotation>();
            }

            // A sync event is raised only the first time an ID is seen, so a repeated insert does
            // not report the same annotation as added twice.
            if (!syncedAnnotations.Any(x => x.AnnotationID == annotation.AnnotationID))
            {
                syncedAnnotations.Add(annotation);
                // The synced list is rebuilt in frame order after every add, so its order always
                // matches the ordering rule used for the main list.
                syncedAnnotations = syncedAnnotations.OrderBy(o => o.frameNumber).ToList();
                Annotations.AnnotationChanges annotationChanges = new Annotations.AnnotationChanges
                {
                    addedAnnotations = new List<Annotation> { annotation },  // List of added annotations, if any
                    updatedAnnotations = new List<Annotation>(),    // List of updated annotations, if any
                    deletedAnnotations = new List<long>()           // List of deleted annotations, if any
                };
                OnSyncedAnnotation(new SyncedAnnotationEventArgs() { syncedAnnotations = annotationChanges });
            }
        }

        public void InsertAnnotationMessages(List<AnnotationMessagesHelper> annotationsMessages, List<string> generalMessages, MessageSource messageSource)
        {
            // All message and QC inserts are skipped when there is no system user.
            if (SystemUserID != null)
            {
                dbHelper.InsertAnnotationMessages(annotationsMessages, generalMessages, currentProject.ProjectID, loggedInUser.ID, messageSource);
            }
        }

        public void InsertAnnotationFromQCReport(QCReportData reportData,MessageSource messageSource, int iProjectID, int iSenderID)
        {
            if (SystemUserID != null && reportData!=null)
            {
                dbHelper.InsertAnnotationFromQCReport(reportData.listQCAnnotations, reportData.generalMessages, iProjectID, iSenderID, messageSource);
            }
        }
        public void InsertQcResultFromQCReport(string qcResult, int iProjectID)
        {
            if (SystemUserID != null && qcResult != null)
            {
                dbHelper.InsertQcResultFromQCReport(qcResult, iProjectID);
            }
        }
        public void InsertDataDetectionListFromQCReport(string dataDetectionListJsonString, int iProjectID)
        {
            if (SystemUserID != null && dataDetectionListJsonString != null)
            {
                dbHelper.InsertDataDetectionListFromQCReport(dataDetectionListJsonString, iProjectID);
            }
        }
        public void InsertAnnotationMessagesAndUpdatePredefinedAnnotationFlag(List<AnnotationMessagesHelper> annotationsMessages, int iProjectID, 
            MessageSource messageSource, bool bStoreAsFramesOnly = false)
        {
            if (SystemUserID != null)
            {
                dbHelper.InsertAnnotationMessagesAndUpdatePredefinedAnnotationFlag(annotationsMessages, null, iProjectID, loggedInUser.ID, messageSource, bStoreAsFramesOnly);
            }
        }


        /// <summary>
        /// Insert a new annotation and add it to the database, then set note in the Log Window 
        /// </summary>
        /// <param name="annotation">Annotation to be inserted</param>
        /// <param name="bLog">If true, log note to Log Window</param>
        /// <returns>Database ID of inserted annotation</returns>
        public int InsertNewAnnotationAndAddToDatabase(Annotation annotation, byte[] imageBytes, bool bLog = true)
        {
            // The value -1 means nothing was inserted: there was no current project, or the
            // transaction failed and was rolled back. The list and sync state are only touched
            // when an ID above -1 came back.
            int iNewAnnotation = -1;
            // insert into Database
            cPostGresDatabase db = cPostGresDatabase.Instance();
            try
            {
                if (currentProject != null)
                {
                    // The annotation row and its thumbnail are committed together, so a failed
                    // thumbnail write rolls back the annotation as well.
                    db.BeginTransaction();
                    iNewAnnotation = db.annotations_InsertAnnotation(annotation, currentProject.ProjectID);

                    db.Annotations_UpdateThumbnail(iNewAnnotation, imageBytes);
                    db.Commit();
                }
            }
            #region catches
            catch (NpgsqlException ex)
            {
                db.Rollback();
                // Errors are logged through the UI dispatcher because this method can run off the
                // UI thread, and the logging may touch UI elements.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
            }
            catch (IOException ex)
            {
                db.Rollback();
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
            }
            catch (UnrecognisedPglException ex)
            {
                db.Rollback();
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
            }
            catch (Exception ex)
            {
                db.Rollback();
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    cPostGresDatabase.LogError(ex);
                }));
            }
            #endregion
            if (iNewAnnotation > -1)
            {
                annotation.AnnotationID = iNewAnnotation;
                if (bLog)
                {
                    LogMessage = "created annotation at frame " + (annotation.frameNumber + 1);
                }

                // insert into list of annotations
                AnnotationIndexAtCurrentPos = InsertAnnotation(annotation, annotations);

                if (syncedAnnotations == null)
                {
                    syncedAnnotations = new List<Annotation>();
                }

                if (!syncedAnnotations.Any(x => x.AnnotationID == annotation.AnnotationID))
                {
                    syncedAnnotations.Add(annotation);
                    syncedAnnotations = syncedAnnotations.OrderBy(o => o.frameNumber).ToList();
                }
                // Unlike InsertNewAnnotation, the added event is raised even when the ID was
                // already in the synced list.
                Annotations.AnnotationChanges annotationChanges = new Annotations.AnnotationChanges
                {
                    addedAnnotations = new List<Annotation> { annotation },  // List of added annotations, if any
                    updatedAnnotations = new List<Annotation>(),    // List of updated annotations, if any
                    deletedAnnotations = new List<long>()           // List of deleted annotations, if any
                };
                OnSyncedAnnotation(new SyncedAnnotationEventArgs() { syncedAnnotations = annotationChanges });

            }

            return iNewAnnotation;
        }

        /// <summary>
        /// Sets the supplied message as the note for the Log Window
        /// </summary>
        /// <param name="sMessage">Message to be logged</param>
        public void InsertNewGeneralAnnotationAndAddToDatabase(string sMessage)
        {
            LogMessage = sMessage;
        }

        /// <summary>
        /// Delete the annotation drawing shape from the current annotation
        /// </summary>
        /// <param name="iShapeID">ID of shape which was deleted</param>
        /// <returns>A reference to the deleted shape</returns>
        public AnnotationDrawingShape DeleteAnnotationDrawingShape(int iShapeID)
        {
            // Removes the shape only from the in-memory annotation. Returns null when there is no
            // current annotation, the index is out of range, or no shape has that ID.
            AnnotationDrawingShape retDeletedShape = null;
            if (annotations != null)
            {
                if (AnnotationIndexAtCurrentPos != null)
                {
                    if (AnnotationIndexAtCurrentPos < annotations.Count)
                    {
                        Annotation myAnnotation = annotations[(int)AnnotationIndexAtCurrentPos];
                        if (myAnnotation != null && myAnnotation.annotationDrawings != null)
                        {
                            bool bFound = false;
                            int j = 0;
                            // Null entries in the shape list are skipped. The scan stops at the
                            // first shape with a matching ID, so only one shape is removed.
                            while (j < myAnnotation.annotationDrawings.Count && !bFound)
                            {
                                if (myAnnotation.annotationDrawings[j] != null && myAnnotation.annotationDrawings[j].ID == iShapeID)
                                {
                                    bFound = true;
                                }
                                else
                                {
                                    j++;
                                }
                            }

                            if (bFound)
                            {
                                retDeletedShape = myAnnotation.annotationDrawings[j];
                                myAnnotation.annotationDrawings.RemoveAt(j);
                            }
                        }
                    }
                }
            }
            return retDeletedShape;
        }

        /// <summary>
        /// Deletes the annotation at the specified Frame number, from the annotation data and database.
        /// </summary>
        /// <param name="iFrameNumber">The Frame number.</param>
        public void DeleteAnnotation(long iFrameNumber)
        {
            // Only the annotation that FindAnnotation returns for this frame is deleted.
            int? iIndex = FindAnnotation(iFrameNumber);
            AXPlayerController axPlayerController = AXPlayerController.Instance();
            if (iIndex != null)
            {
                Annotation annotationToDelete = annotations[(int)iIndex];
                try
                {
                    // The database delete runs first, so if it throws, the annotation stays in the
                    // list and the current index is left unchanged.
                    DeleteAnnotationFromDatabase(annotationToDelete.AnnotationID, dbHelper);
                    annotations.RemoveAt((int)iIndex);
                    LogMessage = "deleted annotation at frame " + (annotationToDelete.frameNumber + 1);

                    // The current index is kept pointing at the same annotation. If it was the
                    // deleted one, the index is cleared along with its shapes and selection. If it
                    // came after the deleted one, it is shifted down by one.
                    if (AnnotationIndexAtCurrentPos == iIndex)
                    {
                        AnnotationIndexAtCurrentPos = null;
                        annotationDrawingShapes.Clear();
                        SelectedShapeIDs.Clear();
                    }
                    else if (AnnotationIndexAtCurrentPos >= iIndex)
                    {
                        AnnotationIndexAtCurrentPos = AnnotationIndexAtCurrentPos - 1;
                    }

                    
                }
                #region Catches
                catch (NpgsqlException ex)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        cPostGresDatabase.LogError(ex);
                    }));
                    // Any failure during the delete marks the connection as closed on the
                    // controller's annotations.
                    axPlayerController.annotations.CurrentConnectionOpen = false;
                }
                catch (IOException ex)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        cPostGresDatabase.LogError(ex);
                    }));
                    axPlayerController.annotations.CurrentConnectionOpen = false;
                }
                catch (UnrecognisedPglException ex)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        cPostGresDatabase.LogError(ex);
                    }));
                    axPlayerController.annotations.CurrentConnectionOpen = false;
                }
                catch (Exception ex)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        cPostGresDatabase.LogError(ex);
                    }));
                    axPlayerController.annotations.CurrentConnectionOpen = false;
                }
                #endregion
            }
        }

        /// <summary>
        /// Deletes the annotation at the specified annotation ID, from the annotation data and database.
        /// </summary>
        /// <param name="iAnnotationID">The Annotation ID.</param>
        public void DeleteAnnotationByID(int iAnnotationID)
        {
            int? iIndex = FindAnnotationByID(iAnnotationID);
            AXPlayerController axPlayerController = AXPlayerController.Instance();
            if (iIndex != null)
            {
                Annotation annotationToDelete = annotations[(int)iIndex];
                try
                {
                    // Same rules as DeleteAnnotation. The database goes first, then the list, then
                    // the current-index adjustment.
                    DeleteAnnotationFromDatabase(annotationToDelete.AnnotationID, dbHelper);
                    annotations.RemoveAt((int)iIndex);
                    LogMessage = "deleted annotation at frame " + (annotationToDelete.frameNumber + 1);

                    if (AnnotationIndexAtCurrentPos == iIndex)
                    {
                        AnnotationIndexAtCurrentPos = null;
                        annotationDrawingShapes.Clear();
                        SelectedShapeIDs.Clear();
                    }
                    else if (AnnotationIndexAtCurrentPos >= iIndex)
                    {
                        AnnotationIndexAtCurrentPos = AnnotationIndexAtCurrentPos - 1;
                    }

                    
                }
                #region Catches
                catch (NpgsqlException ex)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        cPostGresDatabase.LogError(ex);
                    }));
                    axPlayerController.annotations.CurrentConnectionOpen = false;
                }
                catch (IOException ex)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        cPostGresDatabase.LogError(ex);
                    }));
                    axPlayerController.annotations.CurrentConnectionOpen = false;
                }
                catch (UnrecognisedPglException ex)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        cPostGresDatabase.LogError(ex);
                    }));
                    axPlayerController.annotations.CurrentConnectionOpen = false;
                }
                catch (Exception ex)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        cPostGresDatabase.LogError(ex);
                    }));
                    axPlayerController.annotations.CurrentConnectionOpen = false;
                }
                #endregion
            }
        }

        /// <summary>
        /// Deletes list of annotations from the DB
        /// </summary>
        public void DeleteAnnotationsFromDB(List<int> AnnotationIDs)
        {
            DeleteAnnotationFromDatabase(AnnotationIDs, dbHelper);
        }

        /// <summary>
        /// Deletes the annotations at the specified AnnotationIDs, from the annotation data and database
        /// </summary>
        /// <param name="AnnotationIDs">List of Annotation IDs</param>
        public void DeleteAnnotationByIDs(List<int> AnnotationIDs)
        {
            if (annotations != null && AnnotationIDs != null)
            {
                AXPlayerController axPlayerController = AXPlayerController.Instance();

                try
                {
                    // Find all annotations in a single pass
                    var annotationsToDelete = annotations
                        .Where(x => AnnotationIDs.Any(y => y == x.AnnotationID))
                        .ToList();

                    if (annotationsToDelete != null && annotationsToDelete.Count > 0)
                    {
                        var annotationIDsToDelete = annotationsToDelete.Select(z => z.AnnotationID).ToList();

                        // Bulk delete from DB
                        DeleteAnnotationsFromDB(annotationIDsToDelete);

                        // Log message
                        string sAnnotationList = annotationsToDelete.Select(x => (x.frameNumber + 1).ToString())
                            .sJoin(",");

                        // Perform bulk removal from ObservableCollection
                        annotations.RemoveAll(x => annotationIDsToDelete.Select(y => y).Contains(x.AnnotationID));


                        // Update the log
                        if (annotationsToDelete.Count == 1)
                            LogMessage = Strings.DeletedAnnotationMessage + sAnnotationList;
                        else
                            LogMessage = Strings.DeletedAnnotationsMessage + sAnnotationList;

                        // Check if the current annotation needs to be updated
                        AnnotationIndexAtCurrentPos = FindAnnotationByID(annotationID);

                        // If the current annotation was among those deleted, the ID is reset to -1
                        // and its shapes and selection are cleared.
                        if (AnnotationIndexAtCurrentPos == null)
                        {
                            annotationID = -1;
                            annotationDrawingShapes.Clear();
                            SelectedShapeIDs.Clear();
                        }

                    }
                }
                #region Catches
                catch (NpgsqlException ex)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        cPostGresDatabase.LogError(ex);
                    }));
                    axPlayerController.annotations.CurrentConnectionOpen = false;
                }
                catch (IOException ex)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        cPostGresDatabase.LogError(ex);
                    }));
                    axPlayerController.annotations.CurrentConnectionOpen = false;
                }
                catch (UnrecognisedPglException ex)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        cPostGresDatabase.LogError(ex);
                    }));
                    axPlayerController.annotations.CurrentConnectionOpen = false;
                }
                catch (Exception ex)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        cPostGresDatabase.LogError(ex);
                    }));
                    axPlayerController.annotations.CurrentConnectionOpen = false;
                }
                #endregion
            }
        }

        /// <summary>
        /// Inserts the annotation drawing shape to database.
        /// </summary>
        /// <param name="dbHelper">The database helper.</param>
        /// <param name="annotation">The annotation to which the drawing is attached.</param>
        /// <param name="annotationShape">The annotation shape which has been drawn.</param>
        /// <param name="iLeft">The left end of the annotated rectangle.</param>
        /// <param name="iTop">The top end of the annotated rectangle.</param>
        /// <param name="iWidth">The width of the annotated rectangle.</param>
        /// <param name="iHeight">The height of the annotated rectangle.</param>
        /// <param name="dblDPIX">The current screen DPI setting.</param>
        /// <param name="dblDPIY">The current screen DPI setting.</param>
        /// <returns>System.Int32.</returns>
        public int InsertAnnotationDrawingShapeToDatabase(AnnotationsDBHelper dbHelper
            , Annotation annotation, AnnotationDrawingShape annotationShape
            , int iLeft, int iTop, int iWidth, int iHeight, double dblDPIX, double dblDPIY)
        {

            // Requires a current project. A null currentProject throws here.
            return dbHelper.annotations_InsertAnnotationDrawingShapeToDatabase(
                    annotation, annotationShape, currentProject.ProjectID,
                    iLeft, iTop, iWidth, iHeight, dblDPIX, dblDPIY);

        }

        /// <summary>
        /// Updates an annotation in the database.
        /// The annotation shape.
        /// </summary>
        public void UpdateAnnotationInDatabase(AnnotationsDBHelper dbHelper, AnnotationDrawingShape annotationShape)
        {
            dbHelper.UpdateAnnotationInDatabase(annotationShape);
        }

        /// <summary>
        /// Updates the annotation shape properties in database.
        /// </summary>
        /// <param name="dbHelper">The database helper.</param>
        /// <param name="annotationShapes">The annotation shapes.</param>
        public void UpdateAnnotationShapePropertiesInDatabase(AnnotationsDBHelper dbHelper, List<AnnotationDrawingShape> annotationShapes)
        {
            dbHelper.UpdateAnnotationShapePropertiesInDatabase(annotationShapes);
        }

        /// <summary>
        /// Sets the current annotation index by the Annotation ID.
        /// </summary>
        /// <param name="iAnnotationID">The annotation ID.</param>
        public void SetCurrentAnnotationIndexByID(int iAnnotationID)
        {
            AnnotationIndexAtCurrentPos = FindAnnotationByID(iAnnotationID);
        }

        #endregion

        #region Playback Methods

        /// <summary>
        /// Calls PlayIfStoppedAndGoToPosition(lFrameNumber).
        /// </summary>
        /// <param name="lFrameNumber">The Frame number.</param>
        public void GoToAnnotation(long iFrameNumber)
        {
            AXPlayerController axPlayerController = AXPlayerController.Instance();
            bool bResumePlayback = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data.playback.resumePlaybackAfterSelectingAnnotation;

            // Waits at most 500 ms for the player position to reach annotationFrame before
            // seeking. The cap stops the wait from hanging during playback, and the 1 ms sleep
            // keeps the position checks frequent. This blocks the calling thread for up to the
            // full timeout.
            var currentTime = DateTime.Now;
            while (
                axPlayerController.currentPosition != annotationFrame
                && (DateTime.Now - currentTime) < TimeSpan.FromMilliseconds(500)
            )
            {
                // Sleeping for 1 ms lets us ensure we update more frequently to prevent race conditions 
                // Breaking at a certain time prevents us from getting stuck while playing
                Thread.Sleep(1);
            }
            // The seek uses the frame that was passed in, not annotationFrame, which is the frame
            // the wait above compares against.
            axPlayerController.PlayIfStoppedAndGoToPosition(iFrameNumber, bResumePlayback);
        }

        #endregion
    }
}
