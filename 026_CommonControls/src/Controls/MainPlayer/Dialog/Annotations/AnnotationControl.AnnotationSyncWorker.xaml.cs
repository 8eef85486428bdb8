/*
 * Compares the live annotation and data-detection lists held by the player controller against
 * their last synced copies, on a BackgroundWorker thread. Added and deleted items are written
 * through the database helpers, changed fields are copied onto the synced copies, and sorted
 * change sets are handed back through e.Result. For local (non-network) assets the same pass also
 * keeps the thumbnail tracking sets up to date, guarded by m_thumbnailTrackingLock. It then starts
 * thumbnail generation in batches, with one AnnotationsThumbnailProcess at a time tracked in
 * m_thumbnailProcess and m_currentBatch. KillAllThumbnailProcesses stops that work and clears
 * every tracking set, so the next sync starts from nothing.
 */
using CommonClass;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.ComponentModel;
using System.Data;
using System.Windows.Controls.Primitives;
using CommonControls.Code.MainPlayer.Data;
using System.Buffers;
using Microsoft.WindowsAPICodePack.Dialogs;
using Xceed.Wpf.Toolkit;
using static CommonControls.Code.MainPlayer.Data.Annotation;
using static CommonControls.Code.MainPlayer.Data.Annotations;
using ImportedAnnotation = CommonControls.Code.MainPlayer.Data.AnnotationsXML.ImportedAnnotation;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    /// <summary>
    /// Interaction logic for AnnotationControl.xaml
    /// </summary>
    public partial class AnnotationControl : UserControl
    {
        #region Backgroundworker and Helper functions for Annotation Data Change Tracking
        /// <summary>
        /// Worker body for annotation sync, which yields an AnnotationAndDataDetectionChanges or
        /// null. Either change field of the result stays unset when its source list (annotations or
        /// dataDetections) is null. Thumbnail dispatch happens as a side effect of the same run.
        /// </summary>
        private void BackgroundWorkerAnnotationSync_DoWork(object sender, DoWorkEventArgs e)
        {
            // The result starts as null, so a caller sees a result only when the whole body below
            // finishes without throwing.
            e.Result = null;
            // The comparison, the database writes and the thumbnail dispatch all run while
            // thisLock is held, so two sync runs cannot interleave their edits to the synced
            // lists.
            lock (thisLock)
            {
                try
                {
                    // Filled in piece by piece and assigned to e.Result only at the very end of
                    // the try block.
                    AnnotationAndDataDetectionChanges results = new AnnotationAndDataDetectionChanges();

                    // The helper is created on the first run and then reused by every later run,
                    // including the thumbnail batch finalization.
                    if (threadDBHelperAnnotationSync == null)
                        threadDBHelperAnnotationSync = SetAnnotationSyncDBConnections();

                    //Analyze the sync to see which annotations need updating on the database end ... added, updated, or deleted
                    //------------------------------------------------------------------------------------
                    if (axPlayerController.annotations != null && axPlayerController.annotations.annotations != null)
                    {
                        // Holds the current (not the synced) objects whose tracked fields differed
                        // and were copied across.
                        List<Annotation> updatedAnnotations = new List<Annotation>();
                        List<Annotation> addedAnnotations = new List<Annotation>();
                        // Holds only IDs, because a deleted annotation has no current object left
                        // to report.
                        List<long> deletedAnnotations = new List<long>();
                        // Collects annotations that still need a thumbnail; it is rebuilt from
                        // snapshots before any dispatch happens.
                        List<Annotation> dispatchCollection = new List<Annotation>();

                        // With no synced list, the comparison loop is skipped and every current
                        // annotation counts as added. For example, 3 current annotations and a
                        // null synced list give 3 added, 0 updated and 0 deleted.
                        if (axPlayerController.annotations.syncedAnnotations == null)
                            axPlayerController.annotations.syncedAnnotations = new List<Annotation>();
                        else
                        {
                            // Each synced entry is looked up by AnnotationID in the current list.
                            // A match goes through the field comparisons below, and no match marks
                            // the ID as deleted.
                            foreach (Annotation syncedAnnotation in axPlayerController.annotations.syncedAnnotations)
                            {
                                // Null entries in the synced list are skipped, so they are neither
                                // compared nor reported as deleted.
                                if (syncedAnnotation != null)
                                {
                                    // FirstOrDefault takes the first current annotation with that
                                    // ID, so later duplicates are never compared.
                                    Annotation currentAnnotation = axPlayerController.annotations.annotations.FirstOrDefault(x => x.AnnotationID == syncedAnnotation.AnnotationID);

                                    if (currentAnnotation != null)
                                    {
                                        // Any single block below that finds a difference sets this
                                        // flag, and the annotation is then reported once as
                                        // updated.
                                        bool annotationUpdated = false;

                                        #region Data Detection Sync
                                        //Data detection sync
                                        List<String> currentDataDetections = null;
                                        // A missing DataDetections container is treated the same
                                        // as a null list.
                                        if (currentAnnotation.DataDetections != null)
                                            currentDataDetections = currentAnnotation.DataDetections.DataDetectionList;
                                        List<String> syncedDataDetections = null;
                                        if (syncedAnnotation.DataDetections != null)
                                            syncedDataDetections = syncedAnnotation.DataDetections.DataDetectionList;
                                        // A change counts when exactly one side is null, or when
                                        // both lists exist but differ. SequenceEqual checks order,
                                        // so ["a","b"] against ["b","a"] counts as changed.
                                        if ((currentDataDetections == null && syncedDataDetections != null) || (currentDataDetections != null && syncedDataDetections == null) ||
                                            (currentDataDetections != null && syncedDataDetections != null &&
                                            !currentDataDetections.SequenceEqual(syncedDataDetections)))
                                        {
                                            // When the current annotation has no container, the
                                            // synced container is kept but its list is set to
                                            // null, so both sides then compare as null.
                                            if (currentAnnotation.DataDetections == null)
                                            {
                                                if (syncedAnnotation.DataDetections != null)
                                                    syncedAnnotation.DataDetections.DataDetectionList = null;
                                            }
                                            else
                                            {
                                                // Creates the container on demand so the list can be
                                                // assigned onto it.
                                                if (syncedAnnotation.DataDetections == null)
                                                    syncedAnnotation.DataDetections = new DataDetection();
                                                syncedAnnotation.DataDetections.DataDetectionList = currentAnnotation.DataDetections.DataDetectionList;
                                            }
                                            annotationUpdated = true;
                                        }
                                        #endregion


                                        #region Thumbnail Sync
                                        //This block syncs the updated thumbnail to the database synced annotation. This is introduced to trigger the 
                                        //thumbnail update event in UI databinding.
                                        if (axPlayerController.currentAssetPackage != null)
                                        {
                                            if (!axPlayerController.currentAssetPackage.isNetworkStream)
                                            {
                                                // Enters when the ID is forced into regeneration, or
                                                // when the thumbnails differ: different references
                                                // and either one null or contents unequal. Two
                                                // distinct arrays with identical contents do not
                                                // count as a change.
                                                if (AnnotationIDsRequireThumbnailUpdate.Contains(currentAnnotation.AnnotationID) ||
                                                    (currentAnnotation.thumbnail != syncedAnnotation.thumbnail &&
                                                    (currentAnnotation.thumbnail == null || syncedAnnotation.thumbnail == null ||
                                                    !currentAnnotation.thumbnail.AsSpan().SequenceEqual(syncedAnnotation.thumbnail))))
                                                {
                                                    // For a forced ID the current thumbnail is cleared,
                                                    // so the synced copy also becomes null and the check
                                                    // below queues the annotation for a new thumbnail.
                                                    if (AnnotationIDsRequireThumbnailUpdate.Contains(currentAnnotation.AnnotationID))
                                                    {
                                                        //Update specific annotation thumbnails - (a) Annotation description updated or (b) Annotation timecode/framenumber changed
                                                        currentAnnotation.thumbnail = null;
                                                    }
                                                    // After this the synced thumbnail matches the
                                                    // current one, which is what the UI binding reacts
                                                    // to.
                                                    syncedAnnotation.thumbnail = currentAnnotation.thumbnail;
                                                    annotationUpdated = true;
                                                }

                                                // With no thumbnail the ID is marked as required;
                                                // with one it is dropped from the required set.
                                                if (currentAnnotation.thumbnail == null)
                                                {
                                                    m_cachedAnnotationIdsRequiringThumbnails.Add(currentAnnotation.AnnotationID);
                                                    dispatchCollection.Add(currentAnnotation);
                                                }
                                                else
                                                {
                                                    m_cachedAnnotationIdsRequiringThumbnails.Remove(currentAnnotation.AnnotationID);
                                                }
                                            }
                                            else
                                            {
                                                // Network streams get no thumbnail comparison. Their
                                                // IDs go onto the unavailable list, which both
                                                // dispatch filters exclude.
                                                m_UnavailableThumbnailAnnotationID.Add(currentAnnotation.AnnotationID);
                                            }

                                        }
                                        #endregion

                                        #region Thumbnail Message Sync
                                        //This block syncs the updated thumbnail message to the database synced annotation. This is introduced to trigger the 
                                        //thumbnail update event in UI databinding.
                                        if (currentAnnotation.thumbnailMessage != syncedAnnotation.thumbnailMessage)
                                        {
                                            // Copying the differing value onto the synced copy is
                                            // what makes a later comparison treat this field as
                                            // equal.
                                            syncedAnnotation.thumbnailMessage = currentAnnotation.thumbnailMessage;
                                            annotationUpdated = true;
                                        }
                                        #endregion

                                        #region Annotation Message Message sync (To which its attached)
                                        //This block syncs the updated annotation message to the database synced annotation. This is introduced to trigger the 
                                        //thumbnail update event in UI databinding.
                                        if (currentAnnotation.NumUnreadMsgs != syncedAnnotation.NumUnreadMsgs)
                                        {
                                            syncedAnnotation.NumUnreadMsgs = currentAnnotation.NumUnreadMsgs;
                                            annotationUpdated = true;
                                        }
                                        if (currentAnnotation.lastMessageText != syncedAnnotation.lastMessageText)
                                        {
                                            syncedAnnotation.lastMessageText = currentAnnotation.lastMessageText;
                                            annotationUpdated = true;
                                        }
                                        if (currentAnnotation.Priority != syncedAnnotation.Priority)
                                        {
                                            syncedAnnotation.Priority = currentAnnotation.Priority;
                                            annotationUpdated = true;
                                        }
                                        #endregion

                                        #region Time Sync
                                        //This block syncs the updated time positions to the database synced annotation. This is introduced to trigger the 
                                        //time position update event in UI databinding.
                                        if (currentAnnotation.frameNumber != syncedAnnotation.frameNumber)
                                        {
                                            syncedAnnotation.frameNumber = currentAnnotation.frameNumber;
                                            annotationUpdated = true;
                                        }
                                        if (currentAnnotation.frameNumber_end != syncedAnnotation.frameNumber_end)
                                        {
                                            syncedAnnotation.frameNumber_end = currentAnnotation.frameNumber_end;
                                            annotationUpdated = true;
                                        }
                                        if (currentAnnotation.time != syncedAnnotation.time)
                                        {
                                            syncedAnnotation.time = currentAnnotation.time;
                                            annotationUpdated = true;
                                        }
                                        if (currentAnnotation.time_end != syncedAnnotation.time_end)
                                        {
                                            syncedAnnotation.time_end = currentAnnotation.time_end;
                                            annotationUpdated = true;
                                        }
                                        if (currentAnnotation.timecode != syncedAnnotation.timecode)
                                        {
                                            syncedAnnotation.timecode = currentAnnotation.timecode;
                                            annotationUpdated = true;
                                        }
                                        if (currentAnnotation.timecode_end != syncedAnnotation.timecode_end)
                                        {
                                            syncedAnnotation.timecode_end = currentAnnotation.timecode_end;
                                            annotationUpdated = true;
                                        }
                                        // The extended timecodes are compared only when both sides
                                        // have the object. If either is null, CTC and CTCEnd
                                        // changes go unnoticed.
                                        if (currentAnnotation.extendedTC != null && syncedAnnotation.extendedTC != null)
                                        {
                                            if (currentAnnotation.extendedTC.CTC != syncedAnnotation.extendedTC.CTC)
                                            {
                                                syncedAnnotation.extendedTC.CTC = currentAnnotation.extendedTC.CTC;
                                                annotationUpdated = true;
                                            }
                                            if (currentAnnotation.extendedTC.CTCEnd != syncedAnnotation.extendedTC.CTCEnd)
                                            {
                                                syncedAnnotation.extendedTC.CTCEnd = currentAnnotation.extendedTC.CTCEnd;
                                                annotationUpdated = true;
                                            }
                                        }


                                        #endregion

                                        // Adds the current object, so consumers see the live
                                        // values rather than the synced copy.
                                        if (annotationUpdated)
                                            updatedAnnotations.Add(currentAnnotation);
                                    }
                                    else
                                    {
                                        // An entry present in the synced list but missing from the
                                        // current list is reported as deleted.
                                        deletedAnnotations.Add(syncedAnnotation.AnnotationID);
                                    }
                                }
                            }
                        }

                        // Current annotations whose ID has no synced counterpart are added. For
                        // example, synced IDs {1,2,3} and current IDs {2,3,4} give added [4],
                        // deleted [1], and 2 and 3 compared field by field.
                        addedAnnotations = axPlayerController.annotations.annotations.Where(x => !axPlayerController.annotations.syncedAnnotations.Any(y => y.AnnotationID == x.AnnotationID)).ToList();

                        // Thumbnail tracking applies only when a local asset package is loaded.
                        if (axPlayerController.currentAssetPackage != null && !axPlayerController.currentAssetPackage.isNetworkStream)
                        {
                            foreach (Annotation addedAnnotation in addedAnnotations)
                            {
                                if (addedAnnotation != null && addedAnnotation.thumbnail == null)
                                {
                                    lock (m_thumbnailTrackingLock)
                                    {
                                        // An ID already processed for this project is not put back
                                        // into the required set, so a finished thumbnail is not
                                        // generated twice.
                                        if (!m_processedThumbnailIdsForCurrentProject.Contains(addedAnnotation.AnnotationID))
                                        {
                                            m_cachedAnnotationIdsRequiringThumbnails.Add(addedAnnotation.AnnotationID);
                                        }
                                    }
                                }
                            }
                        }

                        //Update the database
                        AddAnnotations(addedAnnotations);
                        // Sorting and filling the result happen only after both database calls
                        // return. If either throws, the catch leaves e.Result null.
                        DeleteAnnotations(deletedAnnotations);

                        //Update only if the database was synced without exceptions
                        addedAnnotations = addedAnnotations.OrderBy(x => x.frameNumber).ToList();
                        // Deleted IDs are sorted numerically.
                        deletedAnnotations = deletedAnnotations.OrderBy(x => x).ToList();
                        updatedAnnotations = updatedAnnotations.OrderBy(x => x.frameNumber).ToList();

                        // These lists are the ones already passed to the database calls, now in
                        // sorted order.
                        results.annotationChanges = new AnnotationChanges();
                        results.annotationChanges.addedAnnotations = addedAnnotations;
                        results.annotationChanges.deletedAnnotations = deletedAnnotations;
                        results.annotationChanges.updatedAnnotations = updatedAnnotations;

                        if (axPlayerController.currentAssetPackage != null && !axPlayerController.currentAssetPackage.isNetworkStream)
                        {
                            // Forced IDs are removed from the processed set and put back into the
                            // required set, so they become eligible for a new thumbnail even if
                            // one was made earlier in this project.
                            foreach (int annotationID in AnnotationIDsRequireThumbnailUpdate)
                            {
                                lock (m_thumbnailTrackingLock)
                                {
                                    m_processedThumbnailIdsForCurrentProject.Remove(annotationID);
                                    m_cachedAnnotationIdsRequiringThumbnails.Add(annotationID);
                                }
                            }

                            // A full rescan brings the required set back in line with the live
                            // thumbnails. This catches annotations that gained or lost a thumbnail
                            // outside the comparison loop, including ones with no synced entry
                            // yet.
                            foreach (var annotation in axPlayerController.annotations.annotations)
                            {
                                if (annotation != null)
                                {
                                    if (annotation.thumbnail == null)
                                    {
                                        lock (m_thumbnailTrackingLock)
                                        {
                                            if (!m_processedThumbnailIdsForCurrentProject.Contains(annotation.AnnotationID))
                                            {
                                                m_cachedAnnotationIdsRequiringThumbnails.Add(annotation.AnnotationID);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        lock (m_thumbnailTrackingLock)
                                        {
                                            m_cachedAnnotationIdsRequiringThumbnails.Remove(annotation.AnnotationID);
                                        }
                                    }
                                }
                            }

                            HashSet<long> requiredThumbnailIdsSnapshot;
                            HashSet<long> processedThumbnailIdsSnapshot;
                            // The two sets are copied while the lock is held, so the query below
                            // can run without holding it while other threads change the originals.
                            lock (m_thumbnailTrackingLock)
                            {
                                requiredThumbnailIdsSnapshot = new HashSet<long>(m_cachedAnnotationIdsRequiringThumbnails);
                                processedThumbnailIdsSnapshot = new HashSet<long>(m_processedThumbnailIdsForCurrentProject);
                            }

                            // This filter uses the processed snapshot.
                            // GenerateThumbnailsForAnnotations then applies its own dispatched-ID
                            // filter and batch limit. GroupBy with First keeps one annotation for
                            // each ID.
                            dispatchCollection = axPlayerController.annotations.annotations
                                .Where(a => a != null
                                            && a.thumbnail == null
                                            && requiredThumbnailIdsSnapshot.Contains(a.AnnotationID)
                                            && !processedThumbnailIdsSnapshot.Contains(a.AnnotationID)
                                            && !CommonControls.Code.MainPlayer.Data.Annotations.m_FailedThumbnailAnnotationID.Contains(a.AnnotationID)
                                            && !CommonControls.Code.MainPlayer.Data.Annotations.m_UnavailableThumbnailAnnotationID.Contains(a.AnnotationID))
                                .GroupBy(a => a.AnnotationID)
                                .Select(g => g.First())
                                .ToList();

                            // Keep a running thumbnail batch alive; only start the next one after the process has exited.
                            if (m_thumbnailProcess != null)
                            {
                                // With a process on record, a new batch is started only once it
                                // has exited and a batch is tracked. The call is made even when
                                // dispatchCollection is empty, because the callee finalizes the
                                // finished batch first and builds its own list from the full
                                // annotation list.
                                if (m_thumbnailProcess.HasExited() && m_currentBatch != null)
                                {
                                    GenerateThumbnailsForAnnotations(dispatchCollection, threadDBHelperAnnotationSync);
                                }
                            }
                            else if (dispatchCollection.Count > 0)
                            {
                                // With no process yet, a batch is started only if there is
                                // something to dispatch.
                                GenerateThumbnailsForAnnotations(dispatchCollection, threadDBHelperAnnotationSync);
                            }
                        }
                        //------------------------------------------------------------------------------------
                    }

                    //Analyze the sync to see which data detections need updating on the database end ... added, updated, or deleted
                    //------------------------------------------------------------------------------------
                    if (axPlayerController.annotations != null && axPlayerController.annotations.dataDetections != null)
                    {
                        // This pass works like the annotation pass but matches on the AnnotationID
                        // inside each ImportedAnnotation. It compares fewer fields: no
                        // data-detection lists, thumbnails or last message text, and it does no
                        // thumbnail tracking.
                        List<ImportedAnnotation> updatedDataDetections = new List<ImportedAnnotation>();
                        List<ImportedAnnotation> addedDataDetections = new List<ImportedAnnotation>();
                        List<long> deletedDataDetections = new List<long>();

                        // A null synced list makes every current data detection count as added, as
                        // with annotations.
                        if (axPlayerController.annotations.syncedDataDetections == null)
                            axPlayerController.annotations.syncedDataDetections = new List<ImportedAnnotation>();
                        else
                        {
                            foreach (ImportedAnnotation syncedDataDetection in axPlayerController.annotations.syncedDataDetections)
                            {
                                if (syncedDataDetection != null)
                                {
                                    // The first current data detection whose inner annotation has
                                    // the same ID is used.
                                    ImportedAnnotation currentDataDetection = axPlayerController.annotations.dataDetections.FirstOrDefault(x => x.annotation.AnnotationID == syncedDataDetection.annotation.AnnotationID);

                                    if (currentDataDetection != null)
                                    {
                                        // Set by any differing field below; one difference is
                                        // enough to report the entry as updated.
                                        bool dataDetectionUpdated = false;

                                        //This block syncs the updated thumbnail message to the 'synced' database annotation. This is introduced to trigger the 
                                        //thumbnail update event in UI databinding.
                                        if (currentDataDetection.annotation.thumbnailMessage != syncedDataDetection.annotation.thumbnailMessage)
                                        {
                                            syncedDataDetection.annotation.thumbnailMessage = currentDataDetection.annotation.thumbnailMessage;
                                            dataDetectionUpdated = true;
                                        }

                                        //This block syncs the updated annotation message to the database synced data detection. This is introduced to trigger the 
                                        //thumbnail update event in UI databinding.
                                        if (currentDataDetection.annotation.NumUnreadMsgs != syncedDataDetection.annotation.NumUnreadMsgs)
                                        {
                                            syncedDataDetection.annotation.NumUnreadMsgs = currentDataDetection.annotation.NumUnreadMsgs;
                                            dataDetectionUpdated = true;
                                        }
                                        if (currentDataDetection.annotation.Priority != syncedDataDetection.annotation.Priority)
                                        {
                                            syncedDataDetection.annotation.Priority = currentDataDetection.annotation.Priority;
                                            dataDetectionUpdated = true;
                                        }


                                        //This block syncs the updated time positions to the database synced data detection. This is introduced to trigger the 
                                        //time position update event in UI databinding.
                                        if (currentDataDetection.annotation.frameNumber != syncedDataDetection.annotation.frameNumber)
                                        {
                                            syncedDataDetection.annotation.frameNumber = currentDataDetection.annotation.frameNumber;
                                            dataDetectionUpdated = true;
                                        }
                                        if (currentDataDetection.annotation.frameNumber_end != syncedDataDetection.annotation.frameNumber_end)
                                        {
                                            syncedDataDetection.annotation.frameNumber_end = currentDataDetection.annotation.frameNumber_end;
                                            dataDetectionUpdated = true;
                                        }
                                        if (currentDataDetection.annotation.time != syncedDataDetection.annotation.time)
                                        {
                                            syncedDataDetection.annotation.time = currentDataDetection.annotation.time;
                                            dataDetectionUpdated = true;
                                        }
                                        if (currentDataDetection.annotation.time_end != syncedDataDetection.annotation.time_end)
                                        {
                                            syncedDataDetection.annotation.time_end = currentDataDetection.annotation.time_end;
                                            dataDetectionUpdated = true;
                                        }
                                        if (currentDataDetection.annotation.timecode != syncedDataDetection.annotation.timecode)
                                        {
                                            syncedDataDetection.annotation.timecode = currentDataDetection.annotation.timecode;
                                            dataDetectionUpdated = true;
                                        }
                                        if (currentDataDetection.annotation.timecode_end != syncedDataDetection.annotation.timecode_end)
                                        {
                                            syncedDataDetection.annotation.timecode_end = currentDataDetection.annotation.timecode_end;
                                            dataDetectionUpdated = true;
                                        }
                                        // As with annotations, the extended timecodes are compared
                                        // only when both sides have them.
                                        if (currentDataDetection.annotation.extendedTC != null && syncedDataDetection.annotation.extendedTC != null)
                                        {
                                            if (currentDataDetection.annotation.extendedTC.CTC != syncedDataDetection.annotation.extendedTC.CTC)
                                            {
                                                syncedDataDetection.annotation.extendedTC.CTC = currentDataDetection.annotation.extendedTC.CTC;
                                                dataDetectionUpdated = true;
                                            }
                                            if (currentDataDetection.annotation.extendedTC.CTCEnd != syncedDataDetection.annotation.extendedTC.CTCEnd)
                                            {
                                                syncedDataDetection.annotation.extendedTC.CTCEnd = currentDataDetection.annotation.extendedTC.CTCEnd;
                                                dataDetectionUpdated = true;
                                            }
                                        }


                                        // Adds the current entry, not the synced copy.
                                        if (dataDetectionUpdated)
                                            updatedDataDetections.Add(currentDataDetection);
                                    }
                                    else
                                    {
                                        // Reported by the inner annotation's ID.
                                        deletedDataDetections.Add(syncedDataDetection.annotation.AnnotationID);
                                    }
                                }
                            }
                        }

                        // Entries with no synced counterpart are added, matched on the inner
                        // annotation's ID.
                        addedDataDetections = axPlayerController.annotations.dataDetections.Where(x => !axPlayerController.annotations.syncedDataDetections.Any(y => y.annotation.AnnotationID == x.annotation.AnnotationID)).ToList();

                        //Update the database
                        AddDataDetections(addedDataDetections);
                        // An exception here also ends in a null result through the catch.
                        DeleteDataDetections(deletedDataDetections);

                        //Update only if the database was synced without exceptions
                        addedDataDetections = addedDataDetections.OrderBy(x => x.annotation.frameNumber).ToList();
                        deletedDataDetections = deletedDataDetections.OrderBy(x => x).ToList();
                        updatedDataDetections = updatedDataDetections.OrderBy(x => x.annotation.frameNumber).ToList();

                        results.dataDetectionChanges = new DataDetectionChanges();
                        results.dataDetectionChanges.addedDataDetections = addedDataDetections;
                        results.dataDetectionChanges.deletedDataDetections = deletedDataDetections;
                        results.dataDetectionChanges.updatedDataDetections = updatedDataDetections;
                    }

                    // Reached only when both passes finish.
                    e.Result = results;
                }
                catch (Exception)
                {
                    // Partial results are discarded, but field copies already made onto synced
                    // entries earlier in the run stay in place.
                    e.Result = null;
                }
            }
        }

        /// <summary>
        /// Starts at most one thumbnail process at a time. It returns while the current one is
        /// running, finalizes a finished batch, then picks the next batch from the full annotation
        /// list. The passed list is used only when that list is unavailable.
        /// </summary>
        private void GenerateThumbnailsForAnnotations(List<Annotation> addedAnnotations, AnnotationsDBHelper dbHelper)
        {
            if (m_thumbnailProcess != null)
            {
                // While the process is still running nothing changes, so callers can invoke this
                // on every sync run.
                if (!m_thumbnailProcess.HasExited())
                    return;

                // The finished batch is finalized before a new batch is chosen, and the passed
                // helper is used for that.
                FinalizeActiveBatch(dbHelper);
            }

            // The parameter is a fallback, used only when the controller has no annotation list.
            IEnumerable<Annotation> allAnnotations = axPlayerController.annotations?.annotations;
            if (allAnnotations == null)
                allAnnotations = addedAnnotations;

            // These copies are taken under the lock so the selection query reads stable sets.
            HashSet<long> requiredThumbnailIdsSnapshot;
            HashSet<long> dispatchedThumbnailIdsSnapshot;
            lock (m_thumbnailTrackingLock)
            {
                requiredThumbnailIdsSnapshot = new HashSet<long>(m_cachedAnnotationIdsRequiringThumbnails);
                dispatchedThumbnailIdsSnapshot = new HashSet<long>(m_thumbnailDispatchedIds);
            }

            // A candidate must have no thumbnail, be marked as requiring one, and not have been
            // dispatched already. It must also not be on the failed or unavailable lists.
            // Duplicate ids keep their first occurrence. Take(ProcessAnnotationsThumbnailBatchSize) caps a batch, so 10 pending
            // annotations are worked through in batches of 4, 4 and 2 over three dispatches.
            List<Annotation> pendingCollection = allAnnotations != null
                ? allAnnotations
                    .Where(a => a != null
                                && a.thumbnail == null
                                && requiredThumbnailIdsSnapshot.Contains(a.AnnotationID)
                                && !dispatchedThumbnailIdsSnapshot.Contains(a.AnnotationID)
                                && !CommonControls.Code.MainPlayer.Data.Annotations.m_FailedThumbnailAnnotationID.Contains(a.AnnotationID)
                                && !CommonControls.Code.MainPlayer.Data.Annotations.m_UnavailableThumbnailAnnotationID.Contains(a.AnnotationID))
                    .GroupBy(a => a.AnnotationID)
                    .Select(g => g.First())
                    .Take(ProcessAnnotationsThumbnailBatchSize)
                    .ToList()
                : null;

            // Nothing pending means no new process is created.
            if (pendingCollection == null || pendingCollection.Count == 0)
                return;

            // The chosen batch is recorded before its IDs are marked dispatched.
            m_currentBatch = pendingCollection;
            // Marking the IDs dispatched keeps them out of every later batch selection until the
            // tracking sets are cleared.
            lock (m_thumbnailTrackingLock)
            {
                foreach (Annotation ann in m_currentBatch)
                {
                    m_thumbnailDispatchedIds.Add(ann.AnnotationID);
                }
            }

            // Each batch gets a new process object, given the batch, the current asset package and
            // the value 640.
            m_thumbnailProcess = new AnnotationsThumbnailProcess();
            m_thumbnailProcess.CreateThumbnailprocess(m_currentBatch, axPlayerController.currentAssetPackage, 640);
        }

        /// <summary>
        /// Stops all thumbnail work and clears the tracking state so nothing carries over into the
        /// next sync run. The failed and unavailable lists in Annotations are not touched here.
        /// </summary>
        private void KillAllThumbnailProcesses()
        {
            // Killing and cleanup sit in separate try blocks, so cleanup still runs when killing
            // throws.
            try
            {
                m_thumbnailProcess?.KillProcess();
            }
            catch
            {
                // Ignore failures when shutting down the thumbnail process.
            }

            try
            {
                m_thumbnailProcess?.CleanUp();
            }
            catch
            {
                // Ignore cleanup failures to avoid crashing the UI.
            }

            // With no process on record, the next sync run takes the branch that starts a batch as
            // soon as work is pending.
            m_thumbnailProcess = null;
            m_currentBatch = null;

            // Clearing the processed set too means thumbnails made earlier can be requested again
            // once their IDs are marked as required.
            lock (m_thumbnailTrackingLock)
            {
                m_thumbnailDispatchedIds.Clear();
                m_cachedAnnotationIdsRequiringThumbnails.Clear();
                m_processedThumbnailIdsForCurrentProject.Clear();
            }

            // The forced-update set is null-checked because it may not exist yet.
            if (AnnotationIDsRequireThumbnailUpdate != null)
            {
                AnnotationIDsRequireThumbnailUpdate.Clear();
            }

            bIsBusyGeneratingAnnotationThumbnails = false;

            // The project-wide process list has its own lock. Each kill has its own try block so
            // one failure does not stop the rest from being killed.
            lock (m_projectThumbnailProcessesLock)
            {
                for (int i = 0; i < m_runningProjectThumbnailProcesses.Count; i++)
                {
                    try
                    {
                        m_runningProjectThumbnailProcesses[i].KillProcess();
                    }
                    catch
                    {
                    }
                }

                // The list is emptied after every process has had its kill attempt.
                m_runningProjectThumbnailProcesses.Clear();
            }
        }
        #endregion
    }
}
