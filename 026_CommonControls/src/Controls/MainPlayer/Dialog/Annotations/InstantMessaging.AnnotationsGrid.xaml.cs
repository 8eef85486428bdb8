using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Controls.MainPlayer.Dialog.Chat;
using CommonControls.resources;
using DatabaseCOM;
using IXVELIO.WPF.Transversing;
using IXVELIO.WPF.UI.UIHelper;
using IXVELIO.Util;
using CommonControls.Code.MainPlayer.Database;
using static CommonControls.Code.MainPlayer.Data.Annotations;
using CommonControls.Code.MainPlayer;
using CommonControls.Controls.MainPlayer.Dialog;
using CommonControls.Controls;
using Newtonsoft.Json;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    /// <summary>
    /// Interaction logic for InstantMessaging.xaml
    /// </summary>
    public partial class InstantMessaging : UserControl, INotifyPropertyChanged
    {

        #region AnnotationViews_AnnotationsChat_CheckAnnotationsThread
        private List<Annotation> RecalculateTimecodeFromFramePositions()
        {
            List<Annotation> recalculatedAnnotations = new List<Annotation>();

            foreach (Annotation annotation in axPlayerController.annotations.annotations)
            {
                // Only annotations with a stored frame number can be recalculated; those without
                // are skipped and keep their timecode.
                if (annotation.frameNumber != null == true)
                {
                    String timecode = annotation.timecode;
                    String newTimecode = axPlayerController.GetCurrentTimecodeString(annotation.frameNumber.Value, false);
                    // Only annotations whose timecode actually changes are collected, so the
                    // database write below touches just the changed rows. Changed annotations are
                    // also updated in memory here.
                    if (timecode != newTimecode)
                    {
                        annotation.timecode = newTimecode;
                        recalculatedAnnotations.Add(annotation);
                    }
                }// end if
            }// end for

            return recalculatedAnnotations;
        }

        /// background worker task for 'Recalculate timecode to frame' or 'Recalculate frame to timecode'
        private void BackgroundWorkerRecalculateAnnotationTabs_DoWork(object sender, DoWorkEventArgs e)
        {
            List<object> args = e.Argument as List<object>;

            // The worker expects exactly two arguments: the recalculate mode at index 0 and the
            // AnnotationsDBHelper at index 1. Anything else ends the task without clearing the
            // wait message.
            if (args.Count != 2)
                return;

            AnnotationsDBHelper pDBHelper = args[1] as AnnotationsDBHelper;

            if (pDBHelper == null)
                return;

            // The mode is passed as a number; 0 is FRAME_TO_TC and 1 is TC_TO_FRAME, following the
            // eRecalculateMode order.
            eRecalculateMode recalculateMode = (eRecalculateMode)Convert.ToInt16(args[0]);

            try
            {
                // Load annotations
                List<Annotation> updatedAnnotations = null;

                // Calculate the correct timings for Frame->TC
                if (recalculateMode == eRecalculateMode.FRAME_TO_TC)
                {
                    updatedAnnotations = RecalculateTimecodeFromFramePositions();
                }
                else
                    // Calculate the correct frames from TC
                    if (recalculateMode == eRecalculateMode.TC_TO_FRAME)
                {
                    updatedAnnotations = RecalculateFramesFromTimecode();
                }// end if-else

                // A null or empty result means nothing changed, so there is no database write and
                // no redraw.
                if (updatedAnnotations != null && updatedAnnotations.Count > 0)
                {
                    cPostGresDatabase pdb = pDBHelper.GetDB();

                    if (pdb != null)
                    {
                        // Write annotations back to the db
                        pdb.annotations_UpdateAnnotationsTimings(updatedAnnotations);

                        // redraw the timeline markers
                        this.Dispatcher.Invoke(delegate()
                        {
                            axPlayerController.annotations.OnRedrawAnnotationMarkersEvent(new EventArgs());
                        });
                    }// end if
                }// end if
            }
            catch (Npgsql.NpgsqlException ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() => cPostGresDatabase.LogError(ex)));
                // A connection, IO or Npgsql error is logged on the UI thread and marks the
                // connection as closed, which gates later message fetches. Other exceptions are
                // swallowed silently.
                this.axPlayerController.annotations.CurrentConnectionOpen = false;
            }
            catch (System.IO.IOException ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() => cPostGresDatabase.LogError(ex)));
                this.axPlayerController.annotations.CurrentConnectionOpen = false;
            }
            catch (DatabaseCOM.UnrecognisedPglException ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() => cPostGresDatabase.LogError(ex)));
                this.axPlayerController.annotations.CurrentConnectionOpen = false;
            }
            catch (System.Exception)
            {
            }

            // Make sure we display the wait message for a short while....
            Thread.Sleep(2000);

            // update toolbar spinner to display we are NOT working...
            DisplayWaitMessage = false;
        } // end BackgroundWorkerRecalculateAnnotationTabs_DoWork


        #endregion

        #region ChatControl_Events

        /// <summary>
        /// Initialise our data when the control is loaded
        /// </summary>
        private void ChatControl_Loaded()
        {
            // Setup the chat control
            InitialiseChatControl();

            // Clear all annotations - prepare the control
            ClearAnnotations();

            // ResyncAnnotations is cleared only after the annotations have been cleared, so the
            // control starts from an empty list with no pending resync.
            axPlayerController.annotations.ResyncAnnotations = false;

        } // end ChatControl_Loaded

        #endregion

        #region AnnotationViews_Annotations

        /// <summary>
        ///  Menu item handler for adding initial markers - AddMarkers on the context menuy
        ///  - Add the pre-defined markers.
        ///  - if there is an issue, then display a message instead
        ///  - refresh the marker display on the dialog
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddMarkers_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Get the current workspace and project
            WorkspaceDetails currentWorkspace = axPlayerController.annotations.currentWorkspace;
            if (currentWorkspace == null)
                return;

            PersonalProjectDetails pProjectDetails = axPlayerController.annotations.currentProject;
            if (pProjectDetails == null)
                return;

            // Ask the user whether or not they want to add the pre-defined markers

            MessageBoxResult result = MessageBoxResult.Yes; // default is YES if no GUI mode used
            if (AXPlayerController.Instance().isGUIMode())
            {
                result = MessageBox.Show(Strings.AddPredefinedMarkers_MessageBoxContent,
                                                          Strings.AddPredefinedMarkers_MessageBoxTitle,
                                                          MessageBoxButton.YesNo, MessageBoxImage.Question);
            }

            // Without GUI mode there is no prompt, and the predefined markers are always added.
            if (result != MessageBoxResult.Yes)
                return;

            // Add the pre-defined annotations
            axPlayerController.annotations.AddPreDefinedAnnotation(currentWorkspace.WorkspaceID, pProjectDetails.ProjectID);

            // Refresh!
            menuItemReloadMessages_Click(null, null);

        } // end WorkspaceAddMarkers_Executed

        /// <summary>
        /// Determines whether or not the add pre-markers action should be enabled
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddMarkers_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Set the defaults....
            e.CanExecute = false;

            // Do an inital check to see if there are any additional annotations for the workspace
            WorkspaceDetails currentWorkspace = axPlayerController.annotations.currentWorkspace;
            
            if (currentWorkspace == null)
                return;

            if (currentWorkspace.WorkspaceSettings.preDefinedAddedAnnotationMessages == null)
                return;

            // The command is enabled only when at least one predefined marker is enabled for the
            // current workspace; an empty list keeps it disabled.
            int nCountEnabled = currentWorkspace.WorkspaceSettings.preDefinedAddedAnnotationMessages.Count(p => p.isEnabled == true);
            if (nCountEnabled <= 0)
                return;

            e.CanExecute = true;

        } // end WorkspaceAddMarkers_CanExecute

        /// <summary>
        /// Change the tab to the next annotation on the timeline
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NextAnnotationTab_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            NextAnnotation();

        } // end NextAnnotationTab_Executed

        /// <summary>
        /// Determines whether or not the it is possible to move to the next annotation tab.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NextAnnotationTab_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = axPlayerController.annotations.NextAnnotationAvailable();

        } // end NextAnnotationTab_CanExecute

        /// <summary>
        /// Change the tab to the prev annotation on the timeline
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PrevAnnotationTab_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            PrevAnnotation();

        } // end PrevAnnotationTab_Executed

        /// <summary>
        /// Determines whether or not it is possible to move to the previous annotation tab.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PrevAnnotationTab_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = axPlayerController.annotations.PrevAnnotationAvailable();

        } // end PrevAnnotationTab_CanExecute


        /// <summary>
        /// Event handler for the +View button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChatCtrl_GetNewMessagesEvent(object sender, EventArgs e)
        {
            // Check to see if we are connected....
            if (this.axPlayerController.annotations.CurrentConnectionOpen && this.dgAnnotations.SelectedItem != null)
            {
                ProjectAnnotation annotation = this.dgAnnotations.SelectedItem as ProjectAnnotation;
                if (annotation != null)
                {
                    int annotationID = annotation.annotationID;
                    UpdateNewMessages(annotationID);
                }
            }
        }
        /// <summary>
        /// A new message has just been added and we need to add it to the database and our marker
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChatCtrl_SentMessageEvent(object sender, Chat.Chat.SentMessageArgs e)
        {
            // Check to see if we are connected....
            if (this.axPlayerController.annotations.currentProject != null && this.selectedAnnotation != null)
            {
                AddMessage(e.message, this.selectedAnnotation.annotationID, false);
            }
        }

        /// <summary>
        /// We are stopping the dg from autoscrolling when a message is selected....
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DgAnnotationsRow_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            // Marking the request handled stops the grid from scrolling a row into view when it is
            // selected.
            e.Handled = true;
        }

        /// <summary>
        /// An annotation has been selected from the list on the messages panel
        /// Select a new range of messages....
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DgAnnotations_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Make sure we are not changing the chat annotations list to cause a selection event....
            if (m_bSync == false && sender != null)
            {
                ProjectAnnotation selected = this.dgAnnotations.SelectedItem as ProjectAnnotation;
                if (selected != null)
                {
                    // Check it's not the same annotation we have just changed...
                    if (this.selectedAnnotation == null || !(this.selectedAnnotation.annotationID == selected.annotationID))
                    {
                        this.selectedAnnotation = selected;

                        // Change displayed conversation
                        this.ChangeAnnotation(selected.annotationID);
                    }
                }
                else
                {
                    // Only applies to non-standard annotations
                    if (axPlayerController.annotations.annotationType == Annotation.ANNOTATION_TYPE.DATA_DETECTION)
                    {
                        this.selectedAnnotation = null;
                    }// end if
                }// end if
            }// end if
        } // end dgAnnotations_SelectionChanged

        /// <summary>
        /// Change the chat annotation displayed
        /// </summary>
        /// <param name="iAnnotationID"></param>
        public void ChangeAnnotation(long iAnnotationID)
        {
            if (this.axPlayerController.annotations.loggedInUser != null &&
                this.axPlayerController.annotations != null)
            {
                InitialiseChat(iAnnotationID, this.axPlayerController.annotations.loggedInUser.ID, this.axPlayerController.annotations.loggedInUser.userName);
            }
        }

        /// <summary>
        /// Right clicked mouse down - selecte item and show popup
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DgAnnotations_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Set default conditions
            bool bAccepted = false;

            // Which row have we clicked on
            System.Windows.Point point = e.GetPosition(this.dgAnnotations);
            DependencyObject dependancy = this.dgAnnotations.InputHitTest(point) as DependencyObject;
            DataGridRow rowItem = dependancy != null ? UIHelpers.TryFindParent<DataGridRow>(dependancy) : null;
            DataGridCell cell = dependancy != null ? UIHelpers.TryFindParent<DataGridCell>(dependancy) : null;
            if (rowItem != null)
            {
                int colIndex = cell != null ? cell.Column.DisplayIndex : -1;

                // Now based on col, show a different context menu...
                ContextMenu cm = null;
                // Column display indexes follow eCellColumns: 5 is TC_START, 6 is TC_END and 2 is
                // COLOR. Reordering the grid columns changes which context menu each column opens.
                if (colIndex == 5)
                {
                    // Select start time
                    cm = this.FindResource("cmSetStartTime") as ContextMenu;
                    if (cm != null)
                    {
                        cm.DataContext = rowItem.DataContext;
                        cm.IsOpen = true;
                        bAccepted = true;
                    }
                }
                else
                    if (colIndex == 6)
                {
                    // Select end time if we're not moving
                    cm = this.FindResource("cmSetEndTime") as ContextMenu;
                    if (cm != null)
                    {
                        cm.DataContext = rowItem.DataContext;
                        cm.IsOpen = true;
                        bAccepted = true;
                    }
                }
                else
                    if(colIndex == 2)
                {
                    cm = this.FindResource("cmAnnotation") as ContextMenu;
                    if(cm != null)
                    {
                        cm.DataContext= rowItem.DataContext;
                        cm.IsOpen = true;
                        bAccepted=true;
                        if(cm.DataContext is ProjectAnnotation projectAnnotation)
                        {
                            // Menu items are found by name, so a priority of 3 looks for
                            // "Priority3". If no item matches, every item Priority1 to Priority12
                            // is unchecked so no stale tick remains from an earlier row.
                            string sItemName = "Priority" + projectAnnotation.priority.ToString();
                            MenuItem priority =  LogicalTreeHelper.FindLogicalNode(cm, sItemName) as MenuItem;
                            if(priority!=null)
                            {
                                CheckMenuItem(priority);
                            }
                            else
                            {
                                for(int i = 1;i <= 12; ++i)
                                {
                                    sItemName = "Priority" + i.ToString();
                                    MenuItem m = LogicalTreeHelper.FindLogicalNode(cm, sItemName) as MenuItem;
                                    if (m != null)
                                    {
                                        m.IsChecked = false;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Refresh Thumbnails
                    cm = this.FindResource("cmRefreshThumbnails") as ContextMenu;
                    if (cm != null)
                    {
                        cm.DataContext = rowItem.DataContext;
                        cm.IsOpen = true;
                        bAccepted = true;
                    }// end if
                }// end if-else
            }// end if

            // The event is only marked handled when a menu was actually opened, so clicks outside
            // any row keep the default right-click behaviour.
            e.Handled = bAccepted;

        } // end dgAnnotations_PreviewMouseRightButtonUp


        /// <summary>
        /// Clicked on the import button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void importAnnotations_Click(object sender, RoutedEventArgs e)
        {
            axPlayerController.annotations.ImportAnnotationsAndSegmentDataFromXML();
        }
        
        private void exportAnnotations_Click(object sender,RoutedEventArgs e)
        {
            // Export uses the selection across all project annotations, not only the filtered
            // view, so hidden selected rows are exported too.
            IEnumerable<int> slectedAnnotationIDs = projectAnnotations.Where(x=>x.select == true).Select(x=>x.annotationID);
            HashSet<int> selectedIds = new HashSet<int>(slectedAnnotationIDs);
            List<Annotation> annotationsToExport = axPlayerController.annotations.annotations
                .Where(a=>selectedIds.Contains(a.AnnotationID)).ToList();

            List<DataDetectionTypeAndGroup> dataDetectionsToExport = null;
            if(axPlayerController.annotations.groupedDataDetectionsTypes!=null)
            {
                dataDetectionsToExport = axPlayerController.annotations.groupedDataDetectionsTypes.Cast<DataDetectionTypeAndGroup>().ToList();
            }

            var saveFileDialog = new Microsoft.Win32.SaveFileDialog
            {
                Title = "Save file as",
                Filter = "XML files (*.xml)|*.xml|All files (*.*)|*.*",
                FilterIndex = 1,
                RestoreDirectory = true,
                CheckFileExists = false,
                OverwritePrompt = true,
                AddExtension = false,
                FileName = string.Format("AnnotationExport_{0:MM-dd-yyyy_HHmmss}", DateTime.Now)
            };

            if (saveFileDialog.ShowDialog() == true)
            {
                // export
                SaveAnnotationsXMLResults result = axPlayerController.annotations.GenerateXMLFromAnnotations(saveFileDialog.FileName, annotationsToExport, dataDetectionsToExport);
                if(result.success)
                {
                    // The success message counts standard and data-detection annotations
                    // separately from the list that was exported.
                    int annotationCount = annotationsToExport.Count(a=>a.type == Annotation.ANNOTATION_TYPE.STANDARD);
                    int dataDetectionsCount = annotationsToExport.Count(a=>a.type == Annotation.ANNOTATION_TYPE.DATA_DETECTION);
                    MessageBox.Show(this.FindParentWindow(), string.Format(CommonControls.resources.Strings.ExportAnnotationsSuccess, annotationCount, dataDetectionsCount), CommonControls.Code.MainPlayer.ApplicationSettings.Config.ProductName, MessageBoxButton.OK);
                }
                else
                {
                    MessageBox.Show(this.FindParentWindow(), string.Format(CommonControls.resources.Strings.ExportAnnotationFailed, result.errorMessage), CommonControls.Code.MainPlayer.ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }
        private void UpdateCheckedAllbutton()
        {
            if(filteredProjectAnnotations!=null)
                {
                    // An empty filtered list leaves Select All unchecked, even though All()
                    // returns true for no items.
                    if (filteredProjectAnnotations.All(x=>x.select)&&filteredProjectAnnotations.Count > 0)
                    {
                        SelectAll.IsChecked=true; 
                    }
                    else
                    {
                        SelectAll.IsChecked=false;
                    }
                }
                else
                {
                    SelectAll.IsChecked=false;
                }
        }
        
        private void SelectAll_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox checkbox  = sender as CheckBox;
            if (checkbox != null)
            {
                if(checkbox.IsChecked.HasValue)
                {
                    if (filteredProjectAnnotations!=null)
                    {
                        if(checkbox.IsChecked.Value==true)
                        {
                            foreach (ProjectAnnotation annotation in filteredProjectAnnotations)
                            {
                                annotation.select = true;
                            } 
                        } 
                    } 
                    if (filteredProjectAnnotations!=null)
                    {
                        if(checkbox.IsChecked.Value==false)
                        {
                            foreach (ProjectAnnotation annotation in filteredProjectAnnotations)
                            {
                                annotation.select = false;
                            } 
                        }
                    } 
                    UpdateDeleteButton();
                    UpdateExportButton();  
                }       
            } 
        }
        
        private void singleSelect_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // The click is handled here and the checkbox is toggled by hand: select is set to
                // the opposite of the current IsChecked state.
                e.Handled = true;
                CheckBox checkbox = sender as CheckBox;
                ProjectAnnotation projectAnnotation = checkbox.DataContext as ProjectAnnotation;
                if (projectAnnotation != null)
                {
                    if (checkbox.IsChecked.HasValue)
                    {
                        projectAnnotation.select = checkbox.IsChecked == false;
                    }
                }
                // This check expects filteredProjectAnnotations to be non-null, unlike
                // UpdateDeleteButton.
                if (filteredProjectAnnotations.FirstOrDefault(i=>i.select==true)!=null)
                {
                    Selectingbutton.IsEnabled = true;
                }
                else
                {
                    Selectingbutton.IsEnabled = false;
                }
                UpdateCheckedAllbutton();
                UpdateExportButton();
            }
        }
        /// <summary>
        /// Action to control the delte button
        /// </summary>
        private void UpdateDeleteButton()
        {
             // The delete button follows the filtered selection, while the export button follows
             // all project annotations.
             if (filteredProjectAnnotations!=null)
                {
                    if (filteredProjectAnnotations.FirstOrDefault(i=>i.select==true)!=null)
                    {
                        Selectingbutton.IsEnabled = true;
                    }
                    else
                    {
                        Selectingbutton.IsEnabled =false;
                    }  
                }
                else
                {
                    Selectingbutton.IsEnabled = false;
                }
        }
        /// <summary>
        /// Action to control the export button
        /// </summary>
        private void UpdateExportButton()
        {
            if (projectAnnotations!=null)
            {
                if (projectAnnotations.FirstOrDefault(i=>i.select==true)!=null)
                {
                    Exportbutton.IsEnabled = true;
                }
                else
                {
                    Exportbutton.IsEnabled =false;
                }  
            }
            else
            {
                Exportbutton.IsEnabled = false;
            }
        }

        /// <summary>
        /// Get the current time from the currently selected display mode
        /// </summary>
        /// <returns></returns>
        private string GetCurrentTime()
        {
            string sTime = null;

            // Returns null for any display mode not listed, and SetCurrentTime then does nothing.
            switch (this.axPlayerController.positionDisplayMode)
            {
                case (AXPlayerWrapper.PositionDisplayMode.TCR):
                    {
                        sTime = this.axPlayerController.positionInfo.timecode;
                        break;
                    }
                case AXPlayerWrapper.PositionDisplayMode.CTC:
                    {
                        sTime = this.axPlayerController.positionInfo.controlTimecode;
                        break;
                    }
                case AXPlayerWrapper.PositionDisplayMode.FRAME:
                    {
                        sTime = this.axPlayerController.positionInfo.frame;
                        break;
                    }
                case AXPlayerWrapper.PositionDisplayMode.TIME:
                    {
                        sTime = this.axPlayerController.positionInfo.time;
                        break;
                    }
            }
            return sTime; 
        }
        /// <summary>
        /// Sets Timecode, control timecode, frame number or
        /// </summary>
        /// <param name="iCellColIndex"></param>
        /// <param name="currentData"></param>
        private void SetCurrentTime(int iCellColIndex, InstantMessaging.ProjectAnnotation currentData)
        {
            // Default is current player timecode
            string sTime = GetCurrentTime();
            if (sTime != null)
            {
                // Original timings
                long JT_frameNumber = currentData.frameNumber;
                long JT_frameNumber_end = currentData.frameNumber_end;
                string JT_start = currentData.start;
                string JT_end = currentData.end;
                string JT_duration = currentData.duration;

                // Update cached and DB timings
                currentData.Edited = false;
                // Edited is reset first and only set again when UpdateTiming reports SUCCESS, so
                // SaveEdits and the rollback below run only for a timing that really changed.
                if (UpdateTiming(iCellColIndex, currentData, sTime) == EDIT_TIMING_RESULT.SUCCESS)   // Saves the record to the DB as well...
                    currentData.Edited = true;

                // Should we update the cached values
                if (currentData.Edited == true)
                {
                    //Save edits
                    if (SaveEdits() == false)
                    {
                        // Restore to original timings...
                        currentData.frameNumber = JT_frameNumber;
                        currentData.frameNumber_end = JT_frameNumber_end;
                        currentData.start = JT_start;
                        currentData.end = JT_end;
                        currentData.duration = JT_duration;

                        // let the user know
                        if (AXPlayerController.Instance().isGUIMode())
                        {
                            System.Windows.MessageBox.Show(this.FindParentWindow(), CommonControls.resources.Strings.CouldNotWriteAnnotationsToDB,
                                CommonControls.Code.MainPlayer.ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }
                    else
                    {
                        int? sourceRow = axPlayerController.annotations.FindAnnotationByID(currentData.annotationID);
                        if (sourceRow != null)
                        {
                            // The check-annotations thread is closed while the shared annotation
                            // is changed and the sync event is raised, then reopened, so it does
                            // not see a half-updated annotation.
                            axPlayerController.annotations.OnCloseCheckAnnotationsThreadEvent(new EventArgs());

                            // Update our current annotation
                            Annotation annotation = axPlayerController.annotations.annotations[sourceRow.Value];
                            annotation.frameNumber = currentData.frameNumber;
                            annotation.frameNumber_end = currentData.frameNumber_end;

                            // Update extended tc
                            annotation.extendedTC = CommonControls.Code.MainPlayer.Data.Annotations.GetExtendedDisplay(currentData.frameNumber, currentData.frameNumber_end);

                            // The sync event carries only this one annotation as updated; the
                            // added, deleted and data-detection lists are set to empty lists
                            // rather than left null for the handlers.
                            CommonControls.Code.MainPlayer.Data.Annotations.AnnotationChanges changes = new CommonControls.Code.MainPlayer.Data.Annotations.AnnotationChanges();

                            changes.addedAnnotations = new List<Annotation>();
                            changes.deletedAnnotations = new List<long>();
                            changes.dataDetectionsList = new List<DataDetectionTypeAndGroup>();
                            changes.updatedAnnotations = new List<Annotation>() { annotation };


                            axPlayerController.annotations.OnSyncedAnnotation(new SyncedAnnotationEventArgs { syncedAnnotations = changes });

                            axPlayerController.annotations.OnOpenCheckAnnotationsThreadEvent(new EventArgs());
                        }// end if
                    }// end if-else
                }// end if
            }// end if
        } // end SetCurrentTime
        private void setStartTime_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            if (mi != null)
            {
                InstantMessaging.ProjectAnnotation currentData = mi.DataContext as InstantMessaging.ProjectAnnotation;

                // Update the timing for this cell
                // Get the current value
                AXPlayerWrapper.PlayState currentState = axPlayerController.playState;
                // The player is paused so the time read and the screen grab below come from the
                // same frame; the play state saved above lets normal playback resume afterwards.
                axPlayerController.Pause();

                // Now update the time
                int dataIndex = (int)eCellColumns.TC_START;
                SetCurrentTime(dataIndex, currentData);

                // Now recalculate the thumbnail...
                byte[] imageData = null;
                string sScreenGrabFilename = axPlayerController.GetScreenBitmap(AXPlayerController.eScreenGrabMode.ACTUAL_SIZE);

                if (!string.IsNullOrEmpty(sScreenGrabFilename))
                {
                    try
                    {
                        // The grab is captured into a 640-wide thumbnail for this marker. The
                        // temporary bitmap file is deleted in finally whether or not reading it
                        // succeeds.
                        using (System.Drawing.Bitmap bitmap = ImageHelper.ReadBMPFileIntoBitmap(sScreenGrabFilename))
                        {
                            imageData = axPlayerController.annotations.CaptureAnnotationThumbnailBytesFromBitmap(bitmap,
                                currentData.annotationID, 640, AXPlayerController.eScreenGrabMode.ACTUAL_SIZE);
                        }// end using
                    }
                    finally
                    {
                        // make sure we delete the temporary bitmap
                        try
                        {
                            File.Delete(sScreenGrabFilename);
                        }
                        catch (System.Exception)
                        {
                            // Nothing to do, it doens't really matter if we can't delete the file
                        }// end try-catch
                    }// end try-finally
                }// end if

                // restore previous state
                if (currentState == AXPlayerWrapper.PlayState.PlayNormal)
                {
                    // Only normal forward playback is resumed, at 1x; any other prior state leaves
                    // the player paused.
                    axPlayerController.Play(1, 1, false);
                }

                // Now save the thumbnail to the db
                axPlayerController.annotations.UpdateAnnotationThumbnail(currentData.annotationID, imageData);
            }// end if
        } // end menuSetStartTimeHandler_Click    

        private void setEndTime_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            if (mi != null)
            {
                InstantMessaging.ProjectAnnotation currentData = mi.DataContext as InstantMessaging.ProjectAnnotation;

                int dataIndex = (int)eCellColumns.TC_END;
                SetCurrentTime(dataIndex, currentData);
            }// end if
        } // end menuSetEndTimeHandler_Click
        #endregion

        private void ThumbnailCell_MouseEnter(object sender, MouseEventArgs e)
        {
            // Make sure we target the right object...
            Grid gridCell = sender as System.Windows.Controls.Grid;

            // Cells without data, or annotations without thumbnail data, never start a preview.
            if (gridCell == null || gridCell.DataContext == null)
            {
                return;
            }

            InstantMessaging.ProjectAnnotation projectAnnotation = gridCell.DataContext as InstantMessaging.ProjectAnnotation;

            if (projectAnnotation != null)
            {
                if (projectAnnotation.ThumbnailData == null)
                {
                    return;
                }
            }

            // An invalid cell stops both timers, closes any open preview and resets all hover
            // state.
            if (IsInvalidThumbnailCell(gridCell))
            {
                if (m_thumbnailToolTipTimer != null)
                {
                    m_thumbnailToolTipTimer.Stop();
                }

                if (m_thumbnailToolTipCloseTimer != null)
                {
                    m_thumbnailToolTipCloseTimer.Stop();
                }

                if (m_openThumbnailToolTipCell != null)
                {
                    var openPopup = GetThumbnailPreviewPopup(m_openThumbnailToolTipCell);
                    if (openPopup != null)
                    {
                        openPopup.IsOpen = false;
                    }
                    m_openThumbnailToolTipCell = null;
                }

                var popup = GetThumbnailPreviewPopup(gridCell);
                if (popup != null)
                {
                    popup.IsOpen = false;
                }

                m_pendingThumbnailToolTipCell = null;
                m_thumbnailToolTipCloseArmed = false;
                m_isMouseOverThumbnailToolTipImage = false;
                return;
            }

            // Re-entering the cell whose preview is already open cancels a pending close instead
            // of reopening the preview.
            if (m_openThumbnailToolTipCell == gridCell)
            {
                if (m_thumbnailToolTipCloseTimer != null)
                {
                    m_thumbnailToolTipCloseTimer.Stop();
                }

                m_thumbnailToolTipCloseArmed = false;
                return;
            }

            m_pendingThumbnailToolTipCell = gridCell;

            // Moving to another cell closes the preview that is open before a new one is
            // scheduled.
            if (m_openThumbnailToolTipCell != null && m_openThumbnailToolTipCell != gridCell)
            {
                var openPopup = GetThumbnailPreviewPopup(m_openThumbnailToolTipCell);
                if (openPopup != null)
                {
                    openPopup.IsOpen = false;
                }
                m_openThumbnailToolTipCell = null;
                m_isMouseOverThumbnailToolTipImage = false;
            }

            if (m_thumbnailToolTipCloseTimer != null)
            {
                m_thumbnailToolTipCloseTimer.Stop();
            }
            m_thumbnailToolTipCloseArmed = false;

            if (m_thumbnailToolTipTimer == null)
            {
                m_thumbnailToolTipTimer = new DispatcherTimer
                {
                    Interval = TimeSpan.FromMilliseconds(1000)
                };
                m_thumbnailToolTipTimer.Tick += ThumbnailToolTipTimer_Tick;
            }

            // Stop then Start restarts the full 1000 ms delay, so the preview opens only after the
            // pointer stays on a cell for one second.
            m_thumbnailToolTipTimer.Stop();
            m_thumbnailToolTipTimer.Start();
        }

        /// <summary>
        /// The order here must match the grid column display order; indexes such as 5 for TC_START
        /// are compared against DisplayIndex.
        /// </summary>
        private enum eCellColumns { GRAPH, TITLE, COLOR, THUMBNAIL, PRIORITY, TC_START, TC_END, DURATION, DESCRIPTION, CHAT };
        private enum eRecalculateMode { FRAME_TO_TC = 0, TC_TO_FRAME };

        private void dgAnnotations_Selected(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            if (sender != null)
            {
                InstantMessaging.ProjectAnnotation currentData = this.dgAnnotations.CurrentItem as InstantMessaging.ProjectAnnotation;

                if (currentData != null)
                {
                    // Find the cell which has been clicked
                    DataGridCell selectedCell = sender as DataGridCell;
                    if (selectedCell == null)
                    {
                        selectedCell = UIHelpers.TryFindParent<DataGridCell>(e.OriginalSource as DependencyObject);
                    }

                    // Determine the row and column of the clicked cell
                    cell = selectedCell;
                    // Column index falls back from the clicked cell to the grid's current cell,
                    // then to TC_START when neither has a column, so later range checks always get
                    // a usable index.
                    int nCellColIndex = (this.cell != null && this.cell.Column != null ? this.cell.Column.DisplayIndex : 
                        ((this.dgAnnotations.CurrentCell.Column != null) ? this.dgAnnotations.CurrentCell.Column.DisplayIndex : ((int)eCellColumns.TC_START)));

                    if (sender is DataGridRow)
                    {
                        // Default to start of specialised columns
                        if (nCellColIndex < ((int)eCellColumns.TC_START) || nCellColIndex > ((int)eCellColumns.DURATION))
                        {
                            nCellColIndex = (int)eCellColumns.TC_START;
                        }
                    }

                    // Check to see if we are holding down the shift key, if so set the timing cell to the current time...
                    if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                    {
                        // Update the current cell
                        if (nCellColIndex == ((int)eCellColumns.TC_START) || nCellColIndex == ((int)eCellColumns.TC_END))
                        {
                            // Update the time for when we clicked
                            SetCurrentTime(nCellColIndex, currentData);
                        }
                    }// end if
                    else
                        if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                        {
                            // Edit timing cell
                            if (this.cell != null && nCellColIndex >= ((int)eCellColumns.TC_START) && nCellColIndex <= ((int)eCellColumns.DURATION))
                            {
                                this.dgAnnotations.BeginEdit(e);
                                this.cell.IsEditing = true;
                                //  HACK - on mouse down event the TextBox.Focus() didn't work.
                                //  This next line is to allow the TextBox be ready in the LayoutUpdated event
                                this.cell.LayoutUpdated -= Cell_LayoutUpdated;
                                this.cell.LayoutUpdated += Cell_LayoutUpdated;
                                this.cell.Focus();
                            }// end if
                        }
                        else
                            if ((nCellColIndex >= ((int)eCellColumns.TC_START) && nCellColIndex <= ((int)eCellColumns.DURATION))
                                || nCellColIndex == ((int)eCellColumns.TITLE))
                        {
                            // Now goto that cell, advance the play head to that point...
                            GoToAnnotation(currentData,
                                nCellColIndex == ((int)eCellColumns.TC_START) || nCellColIndex == ((int)eCellColumns.DURATION) ||
                                nCellColIndex == ((int)eCellColumns.TITLE));

                        }// end if-elseif
                }// end if
            }// end if
        } // end dgAnnotations_Selected

        /// <summary>
        /// Cell layoute is updated so we should focus on the text box we have to edit
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cell_LayoutUpdated(object sender, EventArgs e)
        {
            if (this.cell != null)
            {
                // Runs on each layout pass while attached, focusing the editing TextBox once it
                // exists in the visual tree.
                TextBox tb = this.cell.FindVisualChild<TextBox>();

                if (tb != null)
                    tb.Focus();
            }
        }
    }
}
