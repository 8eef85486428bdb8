/*
 * Finds annotations in the list `annotations` by frame number or ID, steps between them, and
 * reports whether an earlier or later one can be reached. The navigation methods share selection
 * state on the controller singleton's `annotations` object (`annotationID`,
 * `AnnotationIndexAtCurrentPos`). They seek with GoToAnnotation and then raise the tab and marker
 * click events with the same frame. The Get methods also replace the controller's displayed
 * drawing shapes, and the Update methods forward to `dbHelper`. The rest drives the login and
 * project-opening sequence started from command-line arguments: it asks for confirmation in GUI
 * mode, queues work on the UI dispatcher, and on errors logs them and marks the connection closed.
 */
using CommonControls.Code.MainPlayer.Applications;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Database;
using CommonControls.Code.MainPlayer.Playlist;
using NpgsqlTypes;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using static CommonControls.Code.MainPlayer.Playlist.Playlist;
using static CommonControls.Controls.MainPlayer.MainPlayer;
using Npgsql;
using static CommonControls.Code.MainPlayer.Database.cPostGresDatabase;
using CaptionsDecoderLibrary;
using CommonControls.Controls.MainPlayer.Dialog.Annotations;
using OxyPlot;
using WCFService;

namespace CommonControls.Code.MainPlayer.Data
{
    public partial class Annotations : IXVELIO.Object.ObjectWithNotifyChanges
    {
        #region  Find

        /// <summary>
        /// Scans from index 0 for the first annotation whose frame equals iFrame and returns its
        /// index, or null. The flag is true when that annotation, or any entry in the unbroken run
        /// of same-frame entries right after it, is STANDARD. Example: frames [10,20,20,30], where
        /// index 1 is not standard and index 2 is: the result is 1 and the flag is true. A
        /// same-frame entry placed after index 3 would not be seen.
        /// </summary>
        public int? FindAnnotation(long iFrame, out Annotation annotation, out bool bStandardAnnotationsAtSamePosition)
        {
            // Out parameters must be assigned on every path, so the "nothing found" values are set
            // before the scan.
            bool annotationFound = false;
            int i = 0;
            annotation = null;
            bStandardAnnotationsAtSamePosition = false;

            // A null list acts like an empty one, and the method returns null.
            if (annotations != null)
                while (i < annotations.Count && !annotationFound)
                {
                    //Check position of annotation in video timeline, equals to current
                    if (annotations[i].frameNumber == iFrame)
                    {
                        // i is not advanced after a match, so the outer loop ends with i still
                        // pointing at the match, and that index is returned.
                        annotation = annotations[i];

                        if (annotation.type == Annotation.ANNOTATION_TYPE.STANDARD)
                        {
                            bStandardAnnotationsAtSamePosition = true;
                        }
                        annotationFound = true;

                        //Check if this frame number has other annotations
                        bool annotationExistsAtSamePosition = true;
                        // The condition stops the look-ahead once a standard annotation is found
                        // or the same-frame run ends.
                        for (int j = i+1; j < annotations.Count && annotationExistsAtSamePosition && !bStandardAnnotationsAtSamePosition; j++)
                        {
                            if (annotations[j].frameNumber == iFrame)
                            {
                                if (annotations[j].type == Annotation.ANNOTATION_TYPE.STANDARD)
                                {
                                    bStandardAnnotationsAtSamePosition = true;
                                }
                            }
                            else
                            {
                                // The run has ended at the first entry with a different frame, so
                                // later entries are not examined.
                                annotationExistsAtSamePosition = false;
                            }
                        }
                    }
                    else
                        i++;
                }

            // Returning null instead of -1 keeps "not found" apart from a valid index 0.
            if (annotationFound)
                return i;

            return null;
        }

        /// <summary>
        /// Same scan without the out values: it returns the index of the first annotation at
        /// iFrame. An annotation with a null frame never compares equal, so it is skipped.
        /// </summary>
        public int? FindAnnotation(long iFrame)
        {
            bool annotationFound = false;
            int i = 0;

            if (annotations != null)
                while (i < annotations.Count && !annotationFound)
                {
                    //Check position of annotation in video timeline, equals to current
                    if (annotations[i].frameNumber == iFrame)
                        annotationFound = true;
                    else
                        i++;
                }

            if (annotationFound)
                return i;

            return null;
        }

        /// <summary>
        /// Returns the list index of the first annotation with this ID, or null when the list is
        /// null or the ID is absent. Several callers use the result as the new
        /// AnnotationIndexAtCurrentPos.
        /// </summary>
        public int? FindAnnotationByID(long iAnnotationID)
        {
            bool annotationFound = false;
            int i = 0;

            if (annotations != null)
                while (i < annotations.Count && !annotationFound)
                {
                    //Check by annotation id
                    if (annotations[i].AnnotationID == iAnnotationID)
                        annotationFound = true;
                    else
                        i++;
                }

            if (annotationFound)
                return i;

            return null;
        }

        /// <summary>
        /// Returns the annotation object itself rather than its index. Null entries are skipped,
        /// and the first match wins.
        /// </summary>
        public Annotation FindAnnotationObjectByID(long iAnnotationID)
        {
            int i = 0;

            if (annotations != null)
            {
                for (i = 0; i < annotations.Count; i++)
                {
                    if (annotations[i] != null && annotations[i].AnnotationID == iAnnotationID)
                        return annotations[i];
                }
            }

            return null;
        }
        /// <summary>
        /// Writes the text into the annotation at AnnotationIndexAtCurrentPos. It does nothing when
        /// no index is set or the index is at or past the end of the list.
        /// </summary>
        public void SetAnnotationText(string sText)
        {
            if (AnnotationIndexAtCurrentPos != null)
            {
                if (AnnotationIndexAtCurrentPos < annotations.Count)
                    annotations[(int)AnnotationIndexAtCurrentPos].annotationText = sText;
            }
        }
        #endregion

        #region Marker Movements/Navigation

        /// <summary>
        /// Moves to the next annotation drawing and considers to use seek to position if we are before first annotation
        /// </summary>
        public int NextAnnotationMarkerBasedOnPosition(long iFrame)
        {
            // Moves to the following annotation. If one sits exactly at iFrame, the step is made
            // from the currently selected annotationID; otherwise it goes to the first annotation
            // after iFrame.
            AXPlayerController controller = AXPlayerController.Instance(null);
            int? index = null;
            Annotation annotation = null;

            // Used only as an existence test; GetAnnotationByFrame has no side effects.
            if (GetAnnotationByFrame(iFrame) != null)
            {
                // FindIndex returns -1 when the selected ID is not in the list, so the result
                // becomes 0 and the step goes to the first annotation.
                index = controller.annotations.annotations.FindIndex(x => x.AnnotationID == controller.annotations.annotationID) + 1;
            }
            else
            {
                // Example: frames [10,20,30] and iFrame 15 give index 1.
                index = GetNextAnnotationPosition(iFrame);
            }

            // A null index fails both lifted comparisons, so nothing moves and the current ID is
            // returned unchanged.
            if (index >= 0 && index < controller.annotations.annotations.Count)
            {
                annotation = annotations[(int)index];

                if (annotation != null)
                {
                    // The ID and the cached index are updated together, so later calls to
                    // NextAnnotationAvailable/PrevAnnotationAvailable and SetAnnotationText see
                    // the new selection.
                    controller.annotations.annotationID = annotation.AnnotationID;
                    controller.annotations.AnnotationIndexAtCurrentPos = controller.annotations.FindAnnotationByID((int)controller.annotations.annotationID);

                    if (annotation.frameNumber != null)
                    {
                        GoToAnnotation((long)annotation.frameNumber);

                        // This and the next line use frameNumber.Value, so they run only for an
                        // annotation with a frame, together with the seek above.
                        controller.annotations.OnAnnotationTabsClickEvent((int)annotation.frameNumber.Value);
                        controller.annotations.OnMarkersClickEvent(new SelectFrameEventArgs() { FrameNumber = (int)annotation.frameNumber.Value });
                    }
                }
            }

            // Returns the selected ID, which is the old one when there was nothing to move to.
            return (int)controller.annotations.annotationID;
        }

        /// <summary>
        /// Returns the first index, in list order, whose frame is greater than iFrame. This is the
        /// nearest later annotation only when the list is ordered by frame. Null frames never
        /// match. Example: frames [10,20,30] and iFrame 30 give null.
        /// </summary>
        private int? GetNextAnnotationPosition(long iFrame)
        {
            bool annotationFound = false;
            int i = 0;

            if (annotations != null)
                while (i < annotations.Count && !annotationFound)
                {
                    //Check position of annotation in video timeline, after current
                    if (annotations[i].frameNumber > iFrame)
                        annotationFound = true;
                    else
                        i++;
                }

            if (annotationFound)
                return i;

            return null;
        }

        /// <summary>
        /// Moves to the previous annotation drawing and considers to use seek to position if we are not on an annotation
        /// </summary>
        public int PrevAnnotationMarkerBasedOnPosition(long iFrame)
        {
            // Mirror of NextAnnotationMarkerBasedOnPosition: it steps back from the selected ID
            // when an annotation sits at iFrame, and otherwise goes to the last annotation before
            // iFrame.
            AXPlayerController controller = AXPlayerController.Instance(null);
            int? index = null;
            Annotation annotation = null;

            if (GetAnnotationByFrame(iFrame) != null)
            {
                // If the selected annotation is at position 0 the result is -1, and if the ID is
                // missing it is -2. Both fail the check below, so nothing moves.
                index = controller.annotations.annotations.FindIndex(x => x.AnnotationID == controller.annotations.annotationID) - 1;
            }
            else
            {
                index = GetPrevAnnotationPosition(iFrame);
            }

            // Only the lower bound matters here: the backward scan and the minus-one step never
            // produce an index above the last position.
            if (index >= 0)
            {
                annotation = annotations[(int)index];

                if (annotation != null)
                {
                    controller.annotations.annotationID = annotation.AnnotationID;
                    controller.annotations.AnnotationIndexAtCurrentPos = controller.annotations.FindAnnotationByID((int)controller.annotations.annotationID);

                    if (annotation.frameNumber != null)
                    {
                        GoToAnnotation((long)annotation.frameNumber);

                        controller.annotations.OnAnnotationTabsClickEvent((int)annotation.frameNumber.Value);
                        controller.annotations.OnMarkersClickEvent(new SelectFrameEventArgs() { FrameNumber = (int)annotation.frameNumber.Value });
                    }
                }
            }

            return (int)controller.annotations.annotationID;
        }


        /// <summary>
        /// Scans backwards from the last entry and returns the first index whose frame is less than
        /// iFrame. Example: frames [10,20,30] and iFrame 25 give 1; iFrame 10 gives null. An empty
        /// list starts at -1, so the loop never runs.
        /// </summary>
        private int? GetPrevAnnotationPosition(long iFrame)
        {
            bool annotationFound = false;
            int i = annotations != null ? annotations.Count - 1 : -1;

            if (annotations != null)
                while (i >= 0 && !annotationFound)
                {
                    //Check position of annotation in video timeline, before current
                    if (annotations[i].frameNumber < iFrame)
                        annotationFound = true;
                    else
                        i--;
                }

            if (annotationFound)
                return i;

            return null;
        }

        /// <summary>
        /// moves to prev annotation
        /// </summary>
        public void PrevAnnotationMarker()
        {
            // Steps back from SelectedAnnotationIndex, and only when it is above 0. This method
            // does not set annotationID itself, unlike the position-based variants.
            Annotation annotation = null;
            if (annotations != null && SelectedAnnotationIndex > 0)
                annotation = annotations[(int)SelectedAnnotationIndex - 1];

            if (annotation != null)
            {
                if (annotation.frameNumber != null)
                {
                    GoToAnnotation((long)annotation.frameNumber);

                    AXPlayerController.Instance(null).annotations.OnAnnotationTabsClickEvent((int)annotation.frameNumber.Value);
                    AXPlayerController.Instance(null).annotations.OnMarkersClickEvent(new SelectFrameEventArgs() { FrameNumber = (int)annotation.frameNumber.Value });
                }
            }
        }

        /// <summary>
        /// Moves to the next annotation available
        /// </summary>
        public void NextAnnotationMarker()
        {

            // With nothing selected, the first annotation is taken. Otherwise the next index is
            // taken, but only if it is still inside the list.
            Annotation annotation = null;

            if (annotations != null)
                if (SelectedAnnotationIndex == null)
                    annotation = annotations.FirstOrDefault();
                else if (SelectedAnnotationIndex + 1 < annotations.Count)
                    annotation = annotations[(int)SelectedAnnotationIndex + 1];


            if (annotation != null)
            {
                if (annotation.frameNumber != null)
                {
                    // The seek happens before the events are raised, and all three use the same
                    // frame.
                    GoToAnnotation((long)annotation.frameNumber);
                    AXPlayerController.Instance(null).annotations.OnAnnotationTabsClickEvent((int)annotation.frameNumber.Value);
                    AXPlayerController.Instance(null).annotations.OnMarkersClickEvent(new SelectFrameEventArgs() { FrameNumber = (int)annotation.frameNumber.Value });
                }
            }
        }

        /// <summary>
        /// Returns the index of the first annotation whose frame is at or beyond the controller's
        /// totalFrames, or Count-1 if there is none. Example: frames [10,20,500] with totalFrames
        /// 300 give 2, and an empty list gives -1. The caller must check that the list is non-null.
        /// </summary>
        private int GetLastAnnotationIndexWithinRange()
        {
            AXPlayerController controller = AXPlayerController.Instance(null);

            int lastIndex = annotations.Count - 1;

            bool found = false;
            for (int a = 0; a <= lastIndex && !found; a++)
            {
                if (annotations[a].frameNumber >= controller.totalFrames)
                {
                    found = true;
                    lastIndex = a;
                }
            }

            return lastIndex;
        }


        /// <summary>
        /// Returns the index of the first annotation with a frame of 0 or more, skipping null
        /// frames. If none exists it returns Count-1. Example: frames [null,5,8] give 1.
        /// </summary>
        private int GetFirstAnnotationIndexWithinRange()
        {
            AXPlayerController.Instance(null);

            int lastIndex = annotations.Count - 1;

            bool found = false;
            for (int a = 0; a <= lastIndex && !found; a++)
            {
                if (annotations[a].frameNumber >= 0)
                {
                    found = true;
                    lastIndex = a;
                }
            }

            return lastIndex;
        }

        /// <summary>
        /// With no current index, it compares the first in-range annotation's frame with the
        /// controller's currentPosition. With a current index, it needs that index to be past
        /// firstIndex. Example: current 2 and firstIndex 1 give true.
        /// </summary>
        public bool PrevAnnotationAvailable()
        {
            if (annotations != null)
            {
                int firstIndex = GetFirstAnnotationIndexWithinRange();
                if (AnnotationIndexAtCurrentPos == null)
                {
                    // The Count check keeps annotations[firstIndex] from reading index -1 on an
                    // empty list.
                    if (annotations != null && annotations.Count > 0)
                        return (annotations[firstIndex].frameNumber < AXPlayerController.Instance(null).currentPosition);

                    return false;
                }
                else
                {
                    if (annotations != null && annotations.Count > 0)
                        return ((AnnotationIndexAtCurrentPos - firstIndex) > 0);

                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// With no current index, it compares currentPosition with the frame at lastIndex. With a
        /// current index, it needs the index to be below lastIndex. Example: current 2 and
        /// lastIndex 3 give true. Because of the lastIndex &gt; 0 guard, a list whose lastIndex is
        /// 0 always gives false.
        /// </summary>
        public bool NextAnnotationAvailable()
        {
            if (annotations != null)
            {
                int lastIndex = GetLastAnnotationIndexWithinRange();
                if (AnnotationIndexAtCurrentPos == null)
                {
                    if (annotations != null && lastIndex > 0)
                        return (AXPlayerController.Instance(null).currentPosition < annotations[lastIndex].frameNumber);

                    return false;
                }
                else
                {
                    if (annotations != null && lastIndex > 0)
                        return (AnnotationIndexAtCurrentPos < lastIndex);

                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Recomputed on every read; nothing is cached, so the value follows the current list,
        /// index and position.
        /// </summary>
        public bool prevAnnotationAvailable
        {
            get { return PrevAnnotationAvailable(); }
        }

        public bool nextAnnotationAvailable
        {
            get { return NextAnnotationAvailable(); }
        }
        #endregion

        #region Get

        /// <summary>
        /// Besides returning the annotation, it sets annotationID and replaces the controller's
        /// displayed drawing shapes. For a null or out-of-range index it clears the shapes and
        /// returns null, but leaves annotationID as it was.
        /// </summary>
        public Annotation GetAnnotationByIndex(int? iAnnotationIndex)
        {
            if (iAnnotationIndex != null && annotations != null && annotations.Count > iAnnotationIndex)
            {
                Annotation annotation = annotations[(int)iAnnotationIndex];
                annotationID = annotation.AnnotationID;

                //Set the annotation drawing for the annotation selected
                ObservableCollection<AnnotationDrawingShape> shapesToDisplay = annotation.annotationDrawings ?? new ObservableCollection<AnnotationDrawingShape>();

                // The ObservableCollection constructor copies the items into a new collection, so
                // adding or removing displayed shapes does not change
                // annotation.annotationDrawings. The shape objects themselves are shared.
                m_annotationDrawing.axPlayerController.annotations.annotationDrawingShapes =
                    new ObservableCollection<AnnotationDrawingShape>(shapesToDisplay);

                return annotation;
            }
            else
            {
                //Clear the annotation drawing when no annotation is selected
                m_annotationDrawing.axPlayerController.annotations.annotationDrawingShapes = new ObservableCollection<AnnotationDrawingShape>();
            }

            return null;
        }

        /// <summary>
        /// Goes through GetAnnotationByIndex, so it has the same selection and drawing side
        /// effects. An unknown ID gives a null index, which clears the shapes.
        /// </summary>
        public Annotation GetAnnotationByID(int iAnnotationID)
        {
            int? annotationIndex = FindAnnotationByID(iAnnotationID);

            return GetAnnotationByIndex(annotationIndex);
        }

        /// <summary>
        /// Returns the first annotation whose frame equals lFrameNumber, or null. Nothing is
        /// selected or redrawn.
        /// </summary>
        public Annotation GetAnnotationByFrame(long lFrameNumber)
        {
            bool annotationFound = false;
            int i = 0;

            if (annotations != null)
                while (i < annotations.Count && !annotationFound)
                {
                    if (annotations[i].frameNumber == lFrameNumber)
                        annotationFound = true;
                    else
                        i++;
                }

            if (annotationFound)
                return annotations[i];

            return null;
        }

        //get annotation at current position
        public Annotation GetCurrentAnnotation()
        {
            Annotation annotation = null;
            // The current annotation is found through annotationID, not
            // AnnotationIndexAtCurrentPos. It is null when that ID is no longer in the list.
            int? annotationIndex = FindAnnotationByID(annotationID);

            if (annotationIndex != null)
            {
                if (annotationIndex < annotations.Count)
                    annotation = annotations[(int)annotationIndex];
                else
                    return null;
            }
            else
                return null;

            return annotation;
        }
        #endregion

        #region Update

        /// <summary>
        /// Updates only the position of the shapes in the annotations
        /// </summary>
        public void UpdateAnnotationShapePosInDatabase(List<AnnotationDrawingShape> shapes)
        {
            // A null or empty list causes no database call.
            if (shapes != null && shapes.Count > 0)
            {
                dbHelper.UpdateAnnotationShapePosInDatabase(shapes);
            }
        }

        /// <summary>
        /// Writes the thumbnail to the database first and then updates the in-memory copy. It
        /// returns early, writing nothing, when the ID is negative or no database is available.
        /// </summary>
        public void UpdateAnnotationThumbnail(long iAnnotationID, byte[] thumbnailBytes)
        {
            if (iAnnotationID < 0 || dbHelper == null)
            {
                return;
            }

            var db = dbHelper.GetDB();
            if (db == null)
            {
                return;
            }

            db.Annotations_UpdateThumbnail(iAnnotationID, thumbnailBytes);

            // If the ID is not in the loaded list, the database is still updated but no sync event
            // is raised.
            Annotation updatedAnnotation = FindAnnotationObjectByID(iAnnotationID);
            if (updatedAnnotation != null)
            {
                updatedAnnotation.thumbnail = thumbnailBytes;
                // Clearing thumbnailMessage pairs it with the new bytes.
                updatedAnnotation.thumbnailMessage = null;

                // Added and deleted are set to empty lists rather than null, so handlers of the
                // sync event can iterate all three lists.
                Annotations.AnnotationChanges changeSet = new Annotations.AnnotationChanges();
                changeSet.addedAnnotations = new List<Annotation>();
                changeSet.updatedAnnotations = new List<Annotation>() { updatedAnnotation };
                changeSet.deletedAnnotations = new List<long>();
                OnSyncedAnnotation(new Annotations.SyncedAnnotationEventArgs()
                {
                    syncedAnnotations = changeSet,
                });
            }
        }

        public void UpdateAnnotationShapeDimensionsInDatabase(AnnotationDrawingShape annotationShape, double dblStartXPercent, double dblStartYPercent, double dblWidthPercent, double dblHeightPercent)
        {
            // The database is written only while an annotation is selected. The shape is not
            // checked to belong to that annotation.
            Annotation selectedAnnotation = GetCurrentAnnotation();

            if (selectedAnnotation != null)
            {
                dbHelper.UpdateAnnotationShapeDimensionsInDatabase(annotationShape, dblStartXPercent, dblStartYPercent, dblWidthPercent, dblHeightPercent);
            }
        }
        #endregion

        /// <summary>
        /// Returns false only when the user answers No. It asks only when a user is logged in, the
        /// current project has at least one video, and the package is not a PlaylistItem whose
        /// origin asset package is the project's assets. Outside GUI mode no question is asked, and
        /// the result is true.
        /// </summary>
        public bool WarnIfOverwritingProjectAssets(AssetPackage assetPackage)
        {
            PlaylistItem item = assetPackage as PlaylistItem;

            if (loggedInUser != null && currentProject != null && currentProject.assets != null && currentProject.assets.videos.Count > 0)
            {
                if (item == null || item.externalData == null || item.externalData.originAssetPackage != currentProject.assets)
                {
                    AXPlayerController ctrler = AXPlayerController.Instance(null);

                    if (ctrler.isGUIMode())
                        if (MessageBox.Show(Application.Current.MainWindow,
                                            "Are you sure you want to use another media file for the project?",
                                            Config.ProductName,
                                            MessageBoxButton.YesNo,
                                            MessageBoxImage.Exclamation) == MessageBoxResult.No)
                        {
                            return false;
                        }
                }
            }
            return true;
        }

        /// <summary>
        /// Opens the create-user dialog through the controller and returns the name it reports, or
        /// null.
        /// </summary>
        private string CreateUser(string sUsername)
        {
            AXPlayerController ctrler = AXPlayerController.Instance(null);
            cPostGresDatabase db = cPostGresDatabase.Instance();
            string createdUsername = null;

            CommonControls.Controls.MainPlayer.Dialog.Annotations.CreateUserDialog createUserDialog = ctrler.CreateUserDialog(sUsername);
            createUserDialog.GetUserName();
            if (createUserDialog != null)
                createdUsername = createUserDialog.GetUserName();

            return createdUsername;
        }

        /// <summary>
        /// Continues a login that HandleExecuteFromHyperlink prepared: it reads the stored args,
        /// and needs m_mainPlayer set and OpenProjectOnStart true.
        /// </summary>
        public void LoggedOut()
        {
            var args = InstanceManager.Instance.args;

            if (m_mainPlayer == null)
                return;

            if (args != null && args.annotationParams != null)
            {
                AXPlayerController ctrler = AXPlayerController.Instance(null);

                string sUsername = args.annotationParams.loginToBeActivated;

                if (ctrler.annotations.OpenProjectOnStart)
                {
                    try
                    {
                        cPostGresDatabase db = cPostGresDatabase.Instance();

                        // A given name not yet known to the database is created through the dialog
                        // first. The login then uses the created name, or the original name if the
                        // dialog gave none.
                        if ((sUsername != null) && !db.Users_UserCreated(sUsername))
                        {
                            string createdUsername = CreateUser(sUsername);

                            if (createdUsername != null)
                                ctrler.LoginUserDialog(createdUsername, false, false);
                            else
                                ctrler.LoginUserDialog(sUsername, false, false);
                        }
                        else
                        {
                            // When no name came with the arguments, "*" is passed to the login
                            // dialog.
                            if (sUsername == null)
                                sUsername = "*";

                            ctrler.LoginUserDialog(sUsername, false, false);
                        }
                    }
                    catch (NpgsqlException nex)
                    {
                        // Dispatcher.Invoke runs the logging on the UI thread and waits for it.
                        // After any failure the connection is flagged closed.
                        Application.Current.Dispatcher.Invoke(new Action(() => { cPostGresDatabase.LogError(nex); }));
                        ctrler.annotations.CurrentConnectionOpen = false;
                    }
                    catch (IOException ioex)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() => { cPostGresDatabase.LogError(ioex); }));
                        ctrler.annotations.CurrentConnectionOpen = false;
                    }
                    catch (DatabaseCOM.UnrecognisedPglException ex)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() => { cPostGresDatabase.LogError(ex); }));
                        ctrler.annotations.CurrentConnectionOpen = false;
                    }
                    catch (Exception ex)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() => { cPostGresDatabase.LogError(ex); }));
                        ctrler.annotations.CurrentConnectionOpen = false;
                    }
                }
            }
        }

        /// <summary>
        /// Handles a launch that carries annotation parameters. It stores the args and main player
        /// so that LoggedOut can read them, and then chooses one of three cases. If a different
        /// user should be active, it logs out. If the project differs, it opens the project. If no
        /// user is logged in, it starts the login.
        /// </summary>
        public void HandleExecuteFromHyperlink(CommandLineArgs args, CommonControls.Controls.MainPlayer.MainPlayer mainPlayer)
        {
            if (args.annotationParams == null)
                return;

            string sUsername = args.annotationParams.loginToBeActivated;
            InstanceManager.Instance.args = args;
            m_mainPlayer = mainPlayer;
            AXPlayerController ctrler = AXPlayerController.Instance(null);

            if (loggedInUser != null)
            {
                if (args.annotationParams != null)
                {
                    //Verify if launched with another user to be activated
                    if ((args.annotationParams.loginToBeActivated != null) && (args.annotationParams.loginToBeActivated != loggedInUser.userName))
                    {
                        // BeginInvoke only queues the work, so this method returns before any
                        // dialog is shown.
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (AXPlayerController.Instance(null).isGUIMode())
                                if (MessageBox.Show(
                                        Application.Current.MainWindow,
                                        "You will need to sign in to accept the Project Invite. Do you wish to continue?",
                                        Config.ProductName,
                                        MessageBoxButton.YesNo,
                                        MessageBoxImage.Question) == MessageBoxResult.No)
                                    return;

                            // The flag is set before Logout, and LoggedOut checks it before
                            // starting the new login.
                            ctrler.annotations.OpenProjectOnStart = true;
                            ctrler.CloseAllWindowsExceptMainAndToolWindows();
                            ctrler.Logout();
                        }));

                        // Returning here keeps the project check below from running with the user
                        // that is about to be logged out.
                        return;
                    }

                    //Verify if we have same project opened or logged into the right project
                    if ((ctrler.annotations.currentProject == null) || (ctrler.annotations.currentProject.ProjectID != args.annotationParams.projectID))
                    {
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (AXPlayerController.Instance(null).isGUIMode())
                                if (MessageBox.Show(
                                        Application.Current.MainWindow,
                                        "You will need to open a new project as specified by the Project Invite. Do you wish to continue?",
                                        Config.ProductName,
                                        MessageBoxButton.YesNo,
                                        MessageBoxImage.Question) == MessageBoxResult.No)
                                    return;

                            ctrler.annotations.OpenProjectOnStart = true;
                            ctrler.CloseAllWindowsExceptMainAndToolWindows();

                            // The project opens, at the frame from the arguments, only if starting
                            // online work succeeds.
                            if (InitialiseWorkOnline(loggedInUser, false).success)
                                ctrler.annotations.OpenProject(args.annotationParams.workspaceID, args.annotationParams.projectID,
                                                                args.annotationParams.frameNo ,false,true);
                        }));

                        return;
                    }
                }
            }
            else
            {
                // No user is logged in, so the same create-or-login sequence as in LoggedOut runs
                // directly on the dispatcher.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ctrler.annotations.OpenProjectOnStart = true;

                    cPostGresDatabase db = cPostGresDatabase.Instance();

                    try
                    {
                        if ((sUsername != null) && !db.Users_UserCreated(sUsername))
                        {
                            string createdUsername = CreateUser(sUsername);

                            if (createdUsername != null)
                                ctrler.LoginUserDialog(createdUsername, false, false);
                            else
                                ctrler.LoginUserDialog(sUsername, false, false);
                        }
                        else
                        {
                            if (sUsername == null)
                                sUsername = "*";

                            ctrler.LoginUserDialog(sUsername, false, false);
                        }
                    }
                    catch (NpgsqlException nex)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() => { cPostGresDatabase.LogError(nex); }));
                        ctrler.annotations.CurrentConnectionOpen = false;
                    }
                    catch (IOException ioex)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() => { cPostGresDatabase.LogError(ioex); }));
                        ctrler.annotations.CurrentConnectionOpen = false;
                    }
                    catch (DatabaseCOM.UnrecognisedPglException ex)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() => { cPostGresDatabase.LogError(ex); }));
                        ctrler.annotations.CurrentConnectionOpen = false;
                    }
                    catch (Exception ex)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() => { cPostGresDatabase.LogError(ex); }));
                        CurrentConnectionOpen = false;
                    }
                }));
            }
        }

        /// <summary>
        /// Wraps the annotation, message and database flag in a helper and appends it to the
        /// caller's list. Nothing is written to the database here.
        /// </summary>
        public void AnnotationToAdd(List<AnnotationMessagesHelper> annotationsMessages, Annotation annotation, string sMessage, bool bAddToDB)
        {
            AnnotationMessagesHelper helper = null;

            helper = new AnnotationMessagesHelper()
            {
                annotation = annotation,
                addToDB = bAddToDB,
                message = sMessage
            };

            annotationsMessages.Add(helper);
        }

    }
}
