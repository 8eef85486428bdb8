/*
 * Imports annotations from XML into a project's PostgreSQL tables and exports selected annotations
 * back to an XML file. On import, the file and string entry points parse the XML with
 * AnnotationsXML and hand the result to InsertAnnotationsByXMLStatic. That method pauses the
 * player's annotation-check thread and, optionally, opens a transaction. It then reads the
 * existing annotations and the project's data-detection list, merges the parsed items with them,
 * and saves the merge. Database IDs and recalculated timings are copied back into the parsed items
 * before commit, and data detections are recounted afterwards. On export,
 * GenerateXMLFromAnnotations starts a BackgroundWorker and pumps UI events until the completed
 * handler stores the result, which makes the call synchronous for its caller.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using System.Windows;
using System.IO;
using Npgsql;
using IXVELIO.Object;
using IXVELIO.Util;
using CommonControls.Code.MainPlayer.Database;
using CommonControls.resources;
using DatabaseCOM;
using System.Data;

namespace CommonControls.Code.MainPlayer.Data
{
    public partial class Annotations : ObjectWithNotifyChanges
    {
        // return all the annotation rows for the specified project from the database
        static ObservableCollection<Annotation> GetAnnotationDataFromProject(
            int iProjectID,
            int iLoggedInUserID,
            cPostGresDatabase db
        )
        {
            // Each row goes through InsertAnnotation rather than a plain Add, so whatever
            // placement rule that method applies holds for the returned collection.
            var results = new ObservableCollection<Annotation>();
            // The returned table holds one row per annotation, joined with its shape, timing and
            // message columns. A null table leaves the method returning an empty collection rather
            // than null.
            var annotations = db.annotations_GetAnnotationsAndShapes(
                iProjectID, iLoggedInUserID);
            if (annotations != null)
            {
                foreach (DataRow row in annotations.Rows)
                {
                    var iAnnotationID = 0;
                    try
                    {
                        iAnnotationID = Convert.ToInt32(row["annotation_id"]);
                        long? startTimeFrameNumber = null;
                        long? endTimeFrameNumber = null;
                        // Values are read with Convert.ToInt32 into a long?. A stored frame number
                        // beyond the Int32 range therefore throws, and the catch below drops that
                        // row.
                        if (row["frame_number"] != DBNull.Value)
                        {
                            startTimeFrameNumber = Convert.ToInt32(row["frame_number"]);
                        }
                        // A missing end frame falls back to the start frame. For example,
                        // frame_number 120 with a null frame_number_end becomes the range
                        // 120..120.
                        if (row["frame_number_end"] != DBNull.Value)
                        {
                            endTimeFrameNumber = Convert.ToInt32(row["frame_number_end"]);
                        }
                        else
                        {
                            endTimeFrameNumber = startTimeFrameNumber;
                        }
                        string startTimeTimeCode = null;
                        string endTimeTimeCode = null;
                        if (row["timecode"] != DBNull.Value)
                        {
                            startTimeTimeCode = row["timecode"].ToString();
                        }
                        // A missing end timecode falls back to the start timecode, the same way
                        // frames do.
                        if (row["timecode_end"] != DBNull.Value)
                        {
                            endTimeTimeCode = row["timecode_end"].ToString();
                        }
                        else
                        {
                            endTimeTimeCode = startTimeTimeCode;
                        }
                        string startTime = null;
                        string endTime = null;
                        if (row["time"] != DBNull.Value)
                        {
                            startTime = row["time"].ToString();
                        }
                        // A missing end time falls back to the start time. If the start is also
                        // null, both ends stay null.
                        if (row["time_end"] != DBNull.Value)
                        {
                            endTime = row["time_end"].ToString();
                        }
                        else
                        {
                            endTime = startTime;
                        }
                        var dataDetections = default(Annotation.DataDetection);
                        // DataDetections stays null when the column is DBNull; callers that read
                        // DataDetectionList must allow for that.
                        if (row["data_detection"] != DBNull.Value)
                        {
                            dataDetections = Annotation.DataDetection.Deserialise(row["data_detection"].ToString());
                        }
                        string lastMessageText = default(string);
                        if (row["message_text"] != DBNull.Value)
                        {
                            lastMessageText = row["message_text"].ToString();
                        }
                        // Because every end value falls back to its start, this test passes
                        // whenever any one of frame_number, timecode or time is present. A row
                        // with none of the three is skipped without any error.
                        if ((startTimeFrameNumber != null && endTimeFrameNumber != null)
                            || ((startTime != null && endTime != null) || (startTimeTimeCode != null && endTimeTimeCode != null)))
                        {
                            // The type column is converted unconditionally, so a DBNull type
                            // throws InvalidCastException and the row is dropped by the catch. A
                            // non-null thumbnail must hold a byte array for the cast to succeed.
                            var annotation = new Annotation()
                            {
                                AnnotationID = Convert.ToInt32(row["annotation_id"]),
                                frameNumber = startTimeFrameNumber,
                                frameNumber_end = endTimeFrameNumber,
                                DataDetections = dataDetections,
                                timecode = startTimeTimeCode,
                                timecode_end = endTimeTimeCode,
                                time = startTime,
                                time_end = endTime,
                                type = (Annotation.ANNOTATION_TYPE)Convert.ToInt32(row["type"]),
                                lastMessageText = lastMessageText,
                                thumbnail = (row["thumbnail"] != DBNull.Value) ? (byte[])row["thumbnail"] : null
                            };
                            InsertAnnotation(annotation, results);
                        }
                    }
                    catch (Exception ex)
                    {
                        // one faulty annotation should not stop the whole load
                    }
                }
            }
            // The collection holds only the rows that passed the timing test and converted without
            // an exception.
            return results;
        }

        /// <summary>
        /// Parses the file with AnnotationsXML and forwards the parse result. With bUseTransaction
        /// false, the caller must own any transaction, because no begin, commit or rollback is
        /// issued.
        /// </summary>
        public static LoadAnnotationsXMLResults InsertAnnotationsByXMLFileStatic(
            cPostGresDatabase db,
            string sXMLFile,
            int iProjectID,
            int iUserID,
            bool bUseTransaction = true
        )
        {
            return InsertAnnotationsByXMLStatic(AnnotationsXML.parseXMLIntoAnnotationsFromFile(sXMLFile),
                                                db, iProjectID, iUserID, bUseTransaction);
        }

        /// <summary>
        /// Same as the file variant, except that the XML text is parsed directly from the given
        /// string.
        /// </summary>
        public static LoadAnnotationsXMLResults InsertAnnotationsByXMLStringStatic(
            cPostGresDatabase db,
            string sXML,
            int iProjectID,
            int iUserID,
            bool bUseTransaction = true
        )
        {
            return InsertAnnotationsByXMLStatic(AnnotationsXML.parseXMLIntoAnnotationsFromString(sXML),
                                                db, iProjectID, iUserID, bUseTransaction);
        }

        /// <summary>
        /// Runs the whole import of an already parsed document and reports the outcome in a
        /// LoadAnnotationsXMLResults instead of throwing. Every exception, including those rethrown
        /// by the inner handlers, ends in the outer catch.
        /// </summary>
        static LoadAnnotationsXMLResults InsertAnnotationsByXMLStatic(
            AnnotationsXML.parseAnnotationXMLResult parseResult,
            cPostGresDatabase db,
            int iProjectID,
            int iUserID,
            bool bUseTransaction = true
        )
        {
            LoadAnnotationsXMLResults results = new LoadAnnotationsXMLResults();
            
            try
            {
                // A failed or empty parse skips all database work and returns the parser's own
                // error message.
                if (parseResult.success && parseResult.annotations != null) // successfully parsed
                {
                    // The annotation-check thread event is closed before any database work and
                    // reopened in the finally block. That pairing holds on every path through the
                    // inner try, including rethrown exceptions.
                    var player = AXPlayerController.Instance();
                    player.annotations.OnCloseCheckAnnotationsThreadEvent(new EventArgs());
                    try
                    {
                        // Begin, Commit and Rollback are all gated on the same flag, so an
                        // external transaction is never ended here.
                        if (bUseTransaction)
                        {
                            db.BeginTransaction();
                        }
                        // Existing annotations are read inside the transaction. They feed the
                        // merge's duplicate and timing checks and, later, the data-detection
                        // recount.
                        ObservableCollection<Annotation> existingAnnotations =
                            GetAnnotationDataFromProject(iProjectID, iUserID, db);

                        // The project row stores its data-detection list as JSON text. A missing
                        // row, an empty string or a failed JSON parse all give a null structure,
                        // which the merge receives as no existing segment types.
                        var dataDetectionType = db.Projects_GetDataDetectionsList(iProjectID);
                        var dataDetectionsString = dataDetectionType == null ? null : dataDetectionType["data_detection_list"].ToString();
                        var existingDataDetectionStructure = string.IsNullOrEmpty(dataDetectionsString) ? null : GetDataDetectionFromJSON(dataDetectionsString)?.dataDetectionTypes;

                        // Both options come from application settings. ReplaceSegmentTypes is true
                        // only when the setting is Replace, so Append or any other value merges
                        // segment types in append mode.
                        var mergeResult = MergeAnnotations(
                            parseResult,
                            existingAnnotations,
                            existingDataDetectionStructure,
                            new AnnotationMergeOptions()
                            {
                                AllowIdenticalTiming = CommonControls.Code.MainPlayer.ApplicationSettings.AppSettingsManager.Instance.data.annotations.allowImportAnnotationsWithIdenticalTiming,
                                ReplaceSegmentTypes = CommonControls.Code.MainPlayer.ApplicationSettings.AppSettingsManager.Instance.data.annotations.appendOrReplaceSegmentDataTypes == ApplicationSettings.AppSettings.Annotations.ImportAnnotationOption_AppendOrReplace.Replace
                            }
                        );

                        // The saved annotations come back keyed by the merge's per-item Key, so
                        // each ToInsert entry can find the row the database created for it.
                        var insertedAnnotationsByKey = SaveAnnotationMerge(db, iProjectID, iUserID, mergeResult);

                        // The segment types to publish come from the merge, so they reflect the
                        // append-or-replace choice made above.
                        results.groupedDataDetectionsTypes = mergeResult.SegmentTypes;

                        var annotationChange = new AnnotationChanges
                        {
                            addedAnnotations = new List<Annotation>(),
                            deletedAnnotations = new List<long>()
                        };
                        // The player's current position, converted to a frame count at the
                        // player's frame rate, is one of the inputs GetAnnotationTimings needs.
                        long currentFrameNumber = SMPTE12M.ConvertTimeStringToFrame(
                            player.GetCurrentTimecodeString(0, false), player.FrameRate);

                        // ImportIndex points back into parseResult.annotations, which ties each
                        // inserted row to the parsed item it came from.
                        foreach (var insertedAnnotation in mergeResult.ToInsert)
                        {
                            var importedAnnotation = parseResult.annotations[insertedAnnotation.ImportIndex];
                            var annotation = insertedAnnotationsByKey[insertedAnnotation.Key];
                            if (annotation != null)
                            {
                                // Load the annotation into the UI so a Go To on it works
                                importedAnnotation.annotation.AnnotationID = annotation.AnnotationID;
                                // Frame numbers are passed to GetAnnotationTimings as strings. A
                                // missing end repeats the start, so frame 250 with no end gives
                                // "250" and "250"; a missing start leaves both null.
                                string startTime = null;
                                string endTime = null;
                                if (annotation.frameNumber.HasValue)
                                {
                                    startTime = annotation.frameNumber.ToString();
                                }
                                if (annotation.frameNumber_end.HasValue)
                                {
                                    endTime = annotation.frameNumber_end.ToString();
                                }
                                else
                                {
                                    endTime = startTime;
                                }

                                // The returned tuple gives the extended timecode, start and end
                                // frames, start and end timecodes, and start and end times. The
                                // same values are written below to both the parsed and the saved
                                // annotation.
                                var (itemType, start, end, ext, tc, timeCodeEnd, startTime1, endTime1) =
                                    GetAnnotationTimings(startTime, endTime, annotation.timecode,
                                        annotation.timecode_end, annotation.time, annotation.time_end,
                                        currentFrameNumber, player.FrameRate, player.isDropFrame);

                                //Update Annotation with new details
                                importedAnnotation.annotation.extendedTC = ext;
                                importedAnnotation.annotation.frameNumber = start;
                                importedAnnotation.annotation.frameNumber_end = end;
                                importedAnnotation.annotation.timecode = tc;
                                importedAnnotation.annotation.timecode_end = timeCodeEnd;
                                importedAnnotation.annotation.time = startTime1;
                                importedAnnotation.annotation.time_end = endTime1;
                                importedAnnotation.annotation.DataDetections = annotation.DataDetections;
                                importedAnnotation.annotation.type = annotation.type;

                                // Load the annotation into the UI so a Go To on it works
                                annotation.extendedTC = ext;
                                annotation.frameNumber = start;
                                annotation.frameNumber_end = end;
                                annotation.timecode = tc;
                                annotation.timecode_end = timeCodeEnd;
                                annotation.time = startTime1;
                                annotation.time_end = endTime1;

                                if (annotation != null) // found a new annotation, so add this as an annotation change
                                {
                                    annotationChange.addedAnnotations.Add(annotation);
                                }
                            }
                        }

                        // Merge updates are applied only to the in-memory copies of existing
                        // annotations, matched by ID; an ID with no match is ignored. These copies
                        // are what the recount below reads.
                        foreach (var updated in mergeResult.ToUpdate)
                        {
                            var existing = existingAnnotations.FirstOrDefault(candidate => candidate.AnnotationID == updated.AnnotationID);
                            if (existing != null)
                            {
                                existing.DataDetections = updated.DataDetections;
                            }
                        }

                        // Commit happens only after every in-memory update has succeeded. Any
                        // exception before this point reaches a catch that rolls back.
                        if (bUseTransaction)
                        {
                            db.Commit();
                        }
                        // results.success is set only after commit, so a failure during commit
                        // leaves it false.
                        results.annotations = parseResult.annotations;
                        results.success = true;

                        // The player's grouped segment types are replaced only when the merge
                        // produced a set; a null set leaves the player's current groups unchanged.
                        if (results.groupedDataDetectionsTypes != null)
                        {
                            if (player?.annotations != null)
                                player.annotations.groupedDataDetectionsTypes = AnnotationsXML.DataDetectionTypes.SetAsCollection(results.groupedDataDetectionsTypes);
                        }

                        var add = annotationChange?.addedAnnotations ?? new List<Annotation>();
                        var del = annotationChange?.deletedAnnotations ?? new List<long>();

                        // Existing annotations are copied field by field, and the newly added ones
                        // are appended after them. Fields not listed, such as extendedTC and
                        // lastMessageText, are left at their defaults in the copies.
                        var toSearch = existingAnnotations?.Select(a => new Annotation
                        {
                            AnnotationID = a.AnnotationID,
                            frameNumber = a.frameNumber,
                            frameNumber_end = a.frameNumber_end,
                            timecode = a.timecode,
                            timecode_end = a.timecode_end,
                            time = a.time,
                            time_end = a.time_end,
                            DataDetections = a.DataDetections,
                            type = a.type,
                            thumbnail = a.thumbnail
                        }).ToList() ?? new List<Annotation>();

                        toSearch.AddRange(add);

                        // Grouping by ID keeps the first entry of each group. When an existing
                        // copy and an added annotation share an ID, for example 7, the existing
                        // copy is the one counted.
                        var searchSet = toSearch
                            .GroupBy(a => a.AnnotationID)
                            .Select(g => g.First())
                            .ToList();

                        var searchingPlayer = player ?? AXPlayerController.Instance();

                        // Data detections are recounted over the deduplicated set, so each
                        // annotation ID is counted once.
                        CountDataDetections(searchSet, searchingPlayer);
                    }
                    catch (NpgsqlException ex)
                    {
                        if (bUseTransaction)
                        {
                            db.Rollback();
                        }
                        results.success = false;
                        results.errorMessage = Strings.ParsedXMLFileButCouldNotAddToDB;
                        Application.Current.Dispatcher.Invoke(new Action(() => { cPostGresDatabase.LogError(ex); }));
                        throw;
                    }
                    catch (IOException ex)
                    {
                        if (bUseTransaction)
                        {
                            db.Rollback();
                        }
                        results.success = false;
                        results.errorMessage = Strings.ParsedXMLFileButCouldNotAddToDB;
                        Application.Current.Dispatcher.Invoke(new Action(() => { cPostGresDatabase.LogError(ex); }));
                        throw;
                    }
                    catch (UnrecognisedPglException ex)
                    {
                        if (bUseTransaction)
                        {
                            db.Rollback();
                        }
                        results.success = false;
                        results.errorMessage = Strings.ParsedXMLFileButCouldNotAddToDB;
                        Application.Current.Dispatcher.Invoke(new Action(() => { cPostGresDatabase.LogError(ex); }));
                        throw;
                    }
                    catch (Exception ex)
                    {
                        if (bUseTransaction)
                        {
                            db.Rollback();
                        }
                        results.success = false;
                        results.errorMessage = Strings.ParsedXMLFileButCouldNotAddToDB;
                        Application.Current.Dispatcher.Invoke(new Action(() => { cPostGresDatabase.LogError(ex); }));
                        throw;
                    }
                    finally
                    {
                        // Reopening here matches the close at the start and runs whether the
                        // import committed, rolled back or threw.
                        player.annotations.OnOpenCheckAnnotationsThreadEvent(new EventArgs());
                    }
                }
                else
                {
                    // Parse failures return the parser's errorMsg as is, and no thread event is
                    // raised.
                    results.success = false;
                    results.errorMessage = parseResult.errorMsg;
                }
            }
            catch (Exception ex)
            {
                results.success = false;
                results.errorMessage = Strings.FailedToParseXMLFile;
            }
            return results;
        }

        /// <summary>
        /// Flattens every group's types into one list, in group order, and makes sure the undefined
        /// type is first. For example, [x, U, y] with U undefined becomes [U, x, y], and null input
        /// gives [U]. Only the first occurrence of U is moved, and other duplicates are kept.
        /// </summary>
        public static List<string> ExtractIndividualSegmentTypes(AnnotationsXML.DataDetectionTypes ddTypes)
        {
            List<string> dataDetectionTypes = new List<string>();
            if (ddTypes != null)
            {
                foreach (KeyValuePair<string, List<string>> kvp in ddTypes.groupToDataDetectionType)
                {
                    dataDetectionTypes.AddRange(kvp.Value);
                }
            }
            int indexOfUndefined = dataDetectionTypes.FindIndex(a => {return a == sUndefinedDataDetectionType;});
            if (indexOfUndefined > -1)
            {
                var toRemove = dataDetectionTypes[indexOfUndefined];
                dataDetectionTypes.RemoveAt(indexOfUndefined);
                dataDetectionTypes.Insert(0, toRemove);
            }
            else
            {
                dataDetectionTypes.Insert(0, sUndefinedDataDetectionType);
            }

            return dataDetectionTypes;
        }

        /// <summary>
        /// Runs when the worker finishes. A non-null result ends the wait loop in
        /// GenerateXMLFromAnnotations, because DoWork always assigns e.Result.
        /// </summary>
        private void backgroundWorkerGenerateXMLFromAnnotations_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Result != null)
            {
                GenerateXMLFromAnnotationsResult = e.Result as SaveAnnotationsXMLResults;
            }
            else
            {
                GenerateXMLFromAnnotationsResult = null;
            }
        }

        /// <summary>
        /// CancelAsync only raises CancellationPending, which DoWork never reads. Nulling the
        /// helper makes the next run's DoWork open its own database connections.
        /// </summary>
        private void CloseGenerateXMLFromAnnotationsThread()
        {
            if (backgroundWorkerGenerateXMLFromAnnotations != null)
            {
                backgroundWorkerGenerateXMLFromAnnotations.CancelAsync();
                backgroundWorkerGenerateXMLFromAnnotations = null;
                threadDBHelperGenerateXMLFromAnnotations = null;
            }
        }

        /// <summary>
        /// Keeps annotations whose ID appears in annotationIDs, in the order of the annotations
        /// collection. IDs with no match are ignored, and a repeated ID does not repeat the
        /// annotation; IDs [3, 3, 9] with only 3 present export one annotation.
        /// </summary>
        public SaveAnnotationsXMLResults GenerateXMLFromAnnotations(string sOutputFile, List<int> annotationIDs)
        {
            var typesAndGroups = default(List<DataDetectionTypeAndGroup>);
            if (groupedDataDetectionsTypes != null)
            {
                // The grouped segment types are cast element by element, so every item must be a
                // DataDetectionTypeAndGroup or the cast throws.
                typesAndGroups = groupedDataDetectionsTypes.Cast<DataDetectionTypeAndGroup>().ToList();
            }

            var targetAnnotations = annotations
                .Where(x => annotationIDs.Any(y => y == x.AnnotationID))
                .ToList();
            
            return GenerateXMLFromAnnotations(sOutputFile, targetAnnotations, typesAndGroups);
        }

        /// <summary>
        /// Blocks the caller until the export finishes. The worker does the work, and this thread
        /// spins with Sleep(0) plus DoEvents, which lets the UI thread process RunWorkerCompleted
        /// and other queued input in the meantime.
        /// </summary>
        public SaveAnnotationsXMLResults GenerateXMLFromAnnotations(string sOutputFile, List<Annotation> annotations, List<DataDetectionTypeAndGroup> groupedDataDetections)
        {
            // Any previous worker is cancelled and dropped first, so each call builds a fresh
            // worker with fresh handlers.
            CloseGenerateXMLFromAnnotationsThread();
            if (backgroundWorkerGenerateXMLFromAnnotations == null)
            {
                backgroundWorkerGenerateXMLFromAnnotations = new BackgroundWorker();
                backgroundWorkerGenerateXMLFromAnnotations.WorkerSupportsCancellation = true;
                backgroundWorkerGenerateXMLFromAnnotations.DoWork += backgroundWorkerGenerateXMLFromAnnotations_DoWork;

                // The workspace importer's cancel flag is cleared before the export starts.
                IrisDB.WorkspacesImporter.CancelImport = false;

                // DoWork unpacks this list by position and requires exactly four entries: output
                // path, annotations, grouped types and database helper, in that order.
                var argList = new List<object>();
                argList.Add(sOutputFile);
                argList.Add(annotations);
                argList.Add(groupedDataDetections);
                // After the close call above this field is null, so DoWork falls back to
                // SetThreadsDBConnections.
                argList.Add(threadDBHelperGenerateXMLFromAnnotations);

                // The result is cleared before the worker starts, so the loop below cannot return
                // a result left over from an earlier run.
                GenerateXMLFromAnnotationsResult = null;
                backgroundWorkerGenerateXMLFromAnnotations.RunWorkerCompleted += backgroundWorkerGenerateXMLFromAnnotations_RunWorkerCompleted;
                backgroundWorkerGenerateXMLFromAnnotations.RunWorkerAsync(argList);

                // Because the completed handler never sets a null result after a normal DoWork,
                // the loop exits once RunWorkerCompleted has been processed.
                while (GenerateXMLFromAnnotationsResult == null)
                {
                    System.Threading.Thread.Sleep(0);
                    IXVELIO.DataTypeHandle.ApplicationExtensions.DoEvents(Application.Current);
                }

                return GenerateXMLFromAnnotationsResult;                   
            }
            else
            {
                return new SaveAnnotationsXMLResults()
                {
                    success = false,
                    errorMessage = Strings.FailedToCreateExportThread
                };

            }
        }

        private Boolean _CancelGenerateXMLFromAnnotations;
        /// <summary>
        /// Raises a change notification only when the value actually changes. DoWork reads the flag
        /// both before and after exporting.
        /// </summary>
        public Boolean CancelGenerateXMLFromAnnotations
        {
            get
            {
                return _CancelGenerateXMLFromAnnotations;
            }

            set
            {
                if (_CancelGenerateXMLFromAnnotations == value)
                    return;

                _CancelGenerateXMLFromAnnotations = value;
                OnPropertyChanged(@"CancelGenerateXMLFromAnnotations");
            }
        }

        /// <summary>
        /// Runs on the worker thread. Bad arguments, a null path or null annotations, or a failed
        /// connection leave the result as newly constructed. A set cancel flag skips the export but
        /// still reports success with the ExportAnnotationsCancelled message.
        /// </summary>
        private void backgroundWorkerGenerateXMLFromAnnotations_DoWork(object sender, DoWorkEventArgs e)
        {
            var arg = e.Argument as List<Object>;
            SaveAnnotationsXMLResults result = new SaveAnnotationsXMLResults();

            if (arg != null && arg.Count == 4)
            {
                var sOutputFile = arg[0] as string;
                var annotations = arg[1] as List<Annotation>;
                var groupedDataDetections = arg[2] as List<DataDetectionTypeAndGroup>;

                if (sOutputFile != null && annotations != null)
                {
                    // This local shadows the field of the same name; a connection created here is
                    // not stored back on the instance.
                    AnnotationsDBHelper threadDBHelperGenerateXMLFromAnnotations = (AnnotationsDBHelper)arg[3];
                    if (threadDBHelperGenerateXMLFromAnnotations == null)
                    {
                        threadDBHelperGenerateXMLFromAnnotations = SetThreadsDBConnections();
                    }

                    if (threadDBHelperGenerateXMLFromAnnotations != null)
                    {
                        try
                        {
                            if (!CancelGenerateXMLFromAnnotations)
                            {
                                // A null database skips the export, but success is still reported
                                // as true.
                                cPostGresDatabase db = threadDBHelperGenerateXMLFromAnnotations.GetDB();
                                if (db != null)
                                {
                                    GenerateXMLFromAnnotations2(sOutputFile, annotations, groupedDataDetections, db);
                                }
                            }
                            result.success = true;
                            if (CancelGenerateXMLFromAnnotations)
                            {
                                result.errorMessage = Strings.ExportAnnotationsCancelled;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Exceptions from the export are caught here and turned into a failure
                            // result carrying the exception message, so the wait loop still ends.
                            result.success = false;
                            result.errorMessage = ex.Message;
                        }
                    }
                }
            }
            e.Result = result;
        }

        // export the annotations passed in to the path specified into an XML file
        public void GenerateXMLFromAnnotations2(
            string sOutputFile,
            List<Annotation> annotations,
            List<DataDetectionTypeAndGroup> groupedDataDetections,
            cPostGresDatabase db
        )
        {
            // The whole document is built in memory first. Every message lookup runs against the
            // db argument during that build.
            XmlDocument outputDoc = new XmlDocument();

            //(1) the xml declaration is recommended, but not mandatory
            XmlDeclaration xmldecl;
            xmldecl = outputDoc.CreateXmlDeclaration("1.0", @"UTF-8", null);
            XmlElement root = outputDoc.DocumentElement;
            // DocumentElement is still null at this point, so InsertBefore appends the declaration
            // as the first node.
            outputDoc.InsertBefore(xmldecl, root);
            try
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                // UTF8Encoding(false) writes UTF-8 without a byte-order mark.
                settings.Encoding = new UTF8Encoding(false);

                {
                    // create root element "annotations"
                    XmlElement annotationsElement = outputDoc.CreateElement("annotations");
                    annotationsElement.SetAttribute("name", "AnnotationsExport");
                    // The xsi prefix is declared on the root element so the
                    // noNamespaceSchemaLocation attribute, set to annotations.xsd, is written with
                    // that prefix.
                    annotationsElement.SetAttribute("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
                    XmlAttribute schemaLocationAttribute = outputDoc.CreateAttribute("xsi", "noNamespaceSchemaLocation",
                                                                                     "http://www.w3.org/2001/XMLSchema-instance");
                    schemaLocationAttribute.Value = "annotations.xsd";
                    annotationsElement.SetAttributeNode(schemaLocationAttribute);
                    outputDoc.AppendChild(annotationsElement);

                    // The segmentTypeList element appears only when grouped types were supplied,
                    // and always before the first annotation element.
                    if (groupedDataDetections != null)
                    {
                        AddSegmentTypes(outputDoc, annotationsElement, groupedDataDetections);
                    }

                    // create multiple <annotation> elements for each annotation
                    AddAnnotations(outputDoc, annotationsElement, annotations, db);

                    // The file is only created after the whole document is built. Any exception is
                    // passed on to the caller, so the worker's result reports failure.
                    using (XmlWriter writer = XmlWriter.Create(sOutputFile, settings))
                    {
                        // save XML
                        outputDoc.Save(writer);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Writes hours, minutes and seconds, then lastUnitName, from parts[0] to parts[3]. Callers
        /// check that there are exactly four parts first; for example "01:02:03:04" gives 01, 02,
        /// 03 and 04 as frames.
        /// </summary>
        private static void AppendTimeParts(
            XmlDocument outputDoc,
            XmlElement parent,
            string[] parts,
            string lastUnitName)
        {
            var names = new[] { "hours", "minutes", "seconds", lastUnitName };

            for (int i = 0; i < names.Length; i++)
            {
                XmlElement el = outputDoc.CreateElement(names[i]);
                el.InnerText = parts[i];
                parent.AppendChild(el);
            }
        }

        // create multiple <annotation> elements for each annotation
        private void AddAnnotations(
            XmlDocument outputDoc,
            XmlElement annotationsElement,
            List<Annotation> annotations,
            cPostGresDatabase db
        )
        {
            // Annotations are written in list order, one annotation element each, and messages are
            // fetched from the database once per annotation.
            foreach (var annotation in annotations)
            {
                int iAnnotationID = annotation.AnnotationID;
                // create an <annotation> element
                XmlElement annotationydata = outputDoc.CreateElement("annotation");
                annotationsElement.AppendChild(annotationydata);
                // optionally add a <messages> element and <message> elements if there are
                // associated messages with the annotation
                DataTable messages = db.Messages_GetMessagesByAnnotationID(iAnnotationID);
                // Rows whose message_text is null, not a string or empty are skipped. The messages
                // wrapper is attached only if at least one message survives.
                if (messages != null && messages.Rows.Count > 0)
                {
                    // create the messages element
                    XmlElement messageWrapperElement = outputDoc.CreateElement("messages");
                    foreach (DataRow row in messages.Rows)
                    {
                        // create message elements
                        XmlElement messageElement = outputDoc.CreateElement("message");
                        string messageText = row["message_text"] as string;
                        if (row != null && !String.IsNullOrEmpty(messageText))
                        {
                            XmlText messageTextElement = outputDoc.CreateTextNode(messageText);
                            messageElement.AppendChild(messageTextElement);
                            messageWrapperElement.AppendChild(messageElement);
                        }
                    }
                    if (messageWrapperElement.ChildNodes.Count > 0)
                    {
                        annotationydata.AppendChild(messageWrapperElement);
                    }
                }
                // add the priority element <priority>
                XmlElement priorityElement = outputDoc.CreateElement("priority");
                // Priority is always written, as its ToString text.
                XmlText priorityElementText = outputDoc.CreateTextNode(annotation.Priority.ToString());
                priorityElement.AppendChild(priorityElementText);
                annotationydata.AppendChild(priorityElement);
                // add the segment type element to the bottom <segmentType>
                if (annotation.type == Annotation.ANNOTATION_TYPE.DATA_DETECTION)
                {
                    //Only get the first value of the annotation type. 
                    if (annotation.DataDetections != null && annotation.DataDetections.DataDetectionList != null &&
                        annotation.DataDetections.DataDetectionList.Count > 0 &&
                        !string.IsNullOrEmpty(annotation.DataDetections.DataDetectionList[0]))
                    {
                        XmlElement segementTypeElement = outputDoc.CreateElement("segmentType");
                        XmlText segementTypeText = outputDoc.CreateTextNode(annotation.DataDetections.DataDetectionList[0]);
                        segementTypeElement.AppendChild(segementTypeText);
                        annotationydata.AppendChild(segementTypeElement);
                    }
                    else
                    {
                        XmlElement segementTypeElement = outputDoc.CreateElement("segmentType");
                        annotationydata.AppendChild(segementTypeElement);
                    }
                }

                var timingElement = outputDoc.CreateElement("timing");

                var startTimeEl = outputDoc.CreateElement("startTime");
                var endTimeEl = outputDoc.CreateElement("endTime");

                // One timing format is chosen from positionReferenceType; any other value writes
                // no timing element at all.
                switch (annotation.positionReferenceType)
                {
                    // FRAME output is written even when frame numbers are null, because a null
                    // long? converts to an empty string. Both frameNumber elements sit under
                    // startTime and endTime inside frames.
                    case AnnotationTimeReference.FRAME:
                        {
                            var framesElement = outputDoc.CreateElement("frames");
                            var outPointElement = outputDoc.CreateElement("frameNumber");
                            var inPointElement = outputDoc.CreateElement("frameNumber");

                            // set start time
                            var inPointText = outputDoc.CreateTextNode(annotation.frameNumber.ToString());
                            inPointElement.AppendChild(inPointText);
                            startTimeEl.AppendChild(inPointElement);

                            // set end time
                            var outPointText = outputDoc.CreateTextNode(annotation.frameNumber_end.ToString());
                            outPointElement.AppendChild(outPointText);
                            endTimeEl.AppendChild(outPointElement);

                            framesElement.AppendChild(startTimeEl);
                            framesElement.AppendChild(endTimeEl);
                            timingElement.AppendChild(framesElement);
                            annotationydata.AppendChild(timingElement);
                        }
                        break;
                    // Timecodes are split on ';' or ':'. Drop frame is inferred from a ';' in the
                    // start timecode, so "00:01:02;15" writes droppedFrame true and frames 15.
                    // Anything other than four parts on either end omits the timing element.
                    case AnnotationTimeReference.TIMECODE:
                        if (annotation.timecode != null && annotation.timecode_end != null)
                        {
                            char[] separators = { ';', ':' };
                            string[] start = annotation.timecode.Split(separators);
                            string[] end = annotation.timecode_end.Split(separators);
                            if (start.Length == 4 && end.Length == 4)
                            {
                                var tcElement = outputDoc.CreateElement("timeCode");
                                var dfElement = outputDoc.CreateElement("droppedFrame");

                                dfElement.InnerText = annotation.timecode.Contains(';') ? "true" : "false";

                                tcElement.AppendChild(dfElement);

                                AppendTimeParts(outputDoc, startTimeEl, start, "frames");
                                AppendTimeParts(outputDoc, endTimeEl, end, "frames");

                                tcElement.AppendChild(startTimeEl);
                                tcElement.AppendChild(endTimeEl);

                                timingElement.AppendChild(tcElement);
                                annotationydata.AppendChild(timingElement);
                            }
                        }
                        break;
                    // Times are split on ',', '.' or ':', so "00:00:05.250" and "00:00:05,250"
                    // both give seconds 05 and milliseconds 250. Anything other than four parts on
                    // either end omits the timing element.
                    case AnnotationTimeReference.TIME:
                        if (annotation.time != null && annotation.time_end != null)
                        {
                            char[] separators = { ',', '.', ':' };
                            string[] start = annotation.time.Split(separators);
                            string[] end = annotation.time_end.Split(separators);
                            if (start.Length == 4 && end.Length == 4)
                            {
                                var timeElement = outputDoc.CreateElement("time");

                                AppendTimeParts(outputDoc, startTimeEl, start, "milliseconds");
                                AppendTimeParts(outputDoc, endTimeEl, end, "milliseconds");

                                timeElement.AppendChild(startTimeEl);
                                timeElement.AppendChild(endTimeEl);

                                timingElement.AppendChild(timeElement);
                                annotationydata.AppendChild(timingElement);
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Builds one group element per distinct group name, in first-seen order, and appends each
        /// type under its group. Duplicate group/type pairs are written as many times as they
        /// occur.
        /// </summary>
        private void AddSegmentTypes(
            XmlDocument outputDoc, 
            XmlElement annotationsElement, 
            List<DataDetectionTypeAndGroup> groupedDataDetections)
        {
            XmlElement elementlist = outputDoc.CreateElement("segmentTypeList");
            annotationsElement.AppendChild(elementlist);

            Dictionary<string, XmlElement> groupElements = new Dictionary<string, XmlElement>();


            if (groupedDataDetections != null)
            {
                foreach (var groupAndType in groupedDataDetections)
                {
                    var dataDetectionGroup = groupAndType.dataDetectionGroup;
                    var dataDetectionType = groupAndType.dataDetectionType;
                    if (!groupElements.ContainsKey(dataDetectionGroup))
                    {
                        XmlElement groupElement = outputDoc.CreateElement("group");
                        groupElements[dataDetectionGroup] = groupElement;
                        groupElements[dataDetectionGroup].SetAttribute("name", dataDetectionGroup);
                        elementlist.AppendChild(groupElement);
                    }

                    XmlElement typeElement = outputDoc.CreateElement("segmentType");
                    XmlText typeText = outputDoc.CreateTextNode(dataDetectionType);
                    typeElement.AppendChild(typeText);
                    groupElements[dataDetectionGroup].AppendChild(typeElement);
                }
            }
        }

        // load the specified XML file and insert its elements into the annotation database
        // this uses the file input specified
        public LoadAnnotationsXMLResults InsertAnnotationsByXMLFile(
            cPostGresDatabase db,
            string sXMLFile,
            int iProjectID,
            int iUserID,
            bool bUseTransaction = true
        )
        {
            // Wraps the static file import. On a successful import that returned grouped types, it
            // rebuilds dataDetectionTypes with the undefined type first.
            LoadAnnotationsXMLResults results = new LoadAnnotationsXMLResults();

            // loading XML file in to document to validate it
            try
            {
                results = InsertAnnotationsByXMLFileStatic(db, sXMLFile, iProjectID, iUserID, bUseTransaction);

                if (results.success && results.groupedDataDetectionsTypes != null) // successfully parsed
                {
                    dataDetectionTypes = ExtractIndividualSegmentTypes(results.groupedDataDetectionsTypes);
                }
            }
            catch (Exception ex)
            {
                results.success = false;
                results.errorMessage = Strings.FailedToParseXMLFile;
            }
            return results;
        }
        
        public LoadAnnotationsXMLResults InsertAnnotationsByXMLString(
            cPostGresDatabase db,
            string sXMLFile,
            int iProjectID,
            int iUserID,
            bool bUseTransaction = true
        )
        {
            // Same as the file wrapper, except that the XML arrives as a string and goes to the
            // string import.
            LoadAnnotationsXMLResults results = new LoadAnnotationsXMLResults();

            // loading XML file in to document to validate it
            try
            {
                results = InsertAnnotationsByXMLStringStatic(db, sXMLFile, iProjectID, iUserID, bUseTransaction);

                if (results.success && results.groupedDataDetectionsTypes != null) // successfully parsed
                {
                    dataDetectionTypes = ExtractIndividualSegmentTypes(results.groupedDataDetectionsTypes);
                }
            }
            catch (Exception ex)
            {
                results.success = false;
                results.errorMessage = Strings.FailedToParseXMLFile;
            }
            return results;
        }

        /// <summary>
        /// Uses the current project, the logged-in user and the instance's database helper. With no
        /// current project it returns a failure with FailedToParseXMLFile and never touches the
        /// database.
        /// </summary>
        public LoadAnnotationsXMLResults InsertAnnotationsByXMLFile(string sXMLFile)
        {
            LoadAnnotationsXMLResults results = new LoadAnnotationsXMLResults();
            if (currentProject != null)
            {
                cPostGresDatabase db = dbHelper.GetDB();
                results = InsertAnnotationsByXMLFile(db, sXMLFile, currentProject.ProjectID, loggedInUser.ID);
            }
            else
            {
                results.success = false;
                results.errorMessage = Strings.FailedToParseXMLFile;
            }
            return results;
        }

        /// <summary>
        /// Same project check and connection source as the file overload, but the annotations are
        /// parsed from XML text.
        /// </summary>
        public LoadAnnotationsXMLResults InsertAnnotationsByXMLString(string sXML)
        {
            LoadAnnotationsXMLResults results = new LoadAnnotationsXMLResults();
            if (currentProject != null)
            {
                cPostGresDatabase db = dbHelper.GetDB();
                results = InsertAnnotationsByXMLString(db, sXML, currentProject.ProjectID, loggedInUser.ID);
            }
            else
            {
                results.success = false;
                results.errorMessage = Strings.FailedToParseXMLFile;
            }
            return results;
        }
    }
}
