/*
 * Handles the annotation panel's frame capture, stepping between annotations, changes of
 * annotation type and data-detection type, and property-change notification. The capture handler
 * pauses playback and saves the current frame to a temporary PNG or bitmap file. It then builds a
 * 128x72 thumbnail and a two-line info text, and passes an image attachment marked for upload to
 * AddAttachment. Navigation and type changes work on filteredProjectAnnotations and choose an
 * annotation by passing its annotationID to SelectAnnotation. The nested ProjectAnnotation rows
 * raise PropertyChanged only when a value actually changes, which keeps bound views in step with
 * edits made here.
 */
namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using Microsoft.WindowsAPICodePack.Shell;
    using Microsoft.WindowsAPICodePack.Shell.PropertySystem;
    using CommonControls.Code.MainPlayer.Data;
    using CommonControls.Controls.MainPlayer.Dialog.Chat;
    using CommonControls.Code.MainPlayer.ApplicationSettings;
    using IXVELIO.Util;
    using IXVELIO.WPF.Transversing;
    using Microsoft.Win32;

    /// <summary>
    /// InstantMessaging.xaml 的交互逻辑
    /// </summary>
    public partial class InstantMessaging : UserControl, INotifyPropertyChanged
    {
        #region Commands

        /// <summary>
        /// Each RoutedUICommand takes its display text, its name and InstantMessaging as owner
        /// type, so bindings and input gestures can be attached to these six commands on this
        /// control.
        /// </summary>
        public class Commands
        {
            public static readonly RoutedUICommand CaptureScreen = new RoutedUICommand("Capture Video Frame", "CaptureScreen",
                typeof(InstantMessaging));

            public static readonly RoutedUICommand PasteFromClipboardIntoAnnotationMessages = new RoutedUICommand("Paste from Clipboard", "PasteFromClipboardIntoAnnotationMessages",
                typeof(InstantMessaging));

            public static readonly RoutedUICommand CopyAttachment = new RoutedUICommand("Copy Attachment", "CopyAttachment",
                typeof(InstantMessaging));

            public static readonly RoutedUICommand AddMarkers = new RoutedUICommand("Add Markers", "AddMarkers",
                typeof(InstantMessaging));

            public static readonly RoutedUICommand NextAnnotationTab = new RoutedUICommand("Next Annotation Tab", "NextAnnotationTab",
                typeof(InstantMessaging));

            public static readonly RoutedUICommand PrevAnnotationTab = new RoutedUICommand("Prev Annotation Tab", "PrevAnnotationTab",
            typeof(InstantMessaging));
        }

        #endregion

        public class Item
        {
            public string Name { get; set; }
            public string Category { get; set; }
        }

        /// <summary>
        /// With no FTP address set, the capture does nothing except show an information box, and
        /// the box appears only in GUI mode. With an address set, playback is paused before
        /// grabbing so the saved frame matches the current position.
        /// </summary>
        private void menuItemCaptureScreen_Click(object sender, ExecutedRoutedEventArgs e)
        {
            if (axPlayerController.annotations.FTPIPAddress == null)
            {
                if (AXPlayerController.Instance().isGUIMode() == true)
                {
                    MessageBox.Show(this.FindParentWindow(), resources.Strings.NoFTPSettingsCaptureScreen, CommonControls.Code.MainPlayer.ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            else
            {
                axPlayerController.Pause();

                Annotation annotation = axPlayerController.annotations.GetAnnotationByIndex(axPlayerController.annotations.AnnotationIndexAtCurrentPos);
                // The annotation index is recomputed from the position reported by the player
                // event, so the branch below sees the annotation under the current frame.
                axPlayerController.annotations.AnnotationIndexAtCurrentPos = axPlayerController.annotations.FindAnnotation(axPlayerController.positionFromOCXEvent);
                String BMPFilename = null;

                #region Grab screen bmp
                if (axPlayerController.annotations.AnnotationIndexAtCurrentPos != null)
                {
                    // An empty or null configured temp folder falls back to the system temp path.
                    string tempFolderPath = CommonControls.Code.MainPlayer.ApplicationSettings.AppSettingsManager.Instance.data.general.getTempFolderPath();
                    if (String.IsNullOrEmpty(tempFolderPath))
                    {
                        tempFolderPath = System.IO.Path.GetTempPath();
                    }
                    // GetRandomFileName gives a name such as "x2f4k1qz.abc". Its extension is
                    // stripped and ".png" added, giving "x2f4k1qz.png" inside the temp folder, so
                    // repeated captures do not overwrite each other.
                    BMPFilename = System.IO.Path.Combine(tempFolderPath, System.IO.Path.GetFileNameWithoutExtension(System.IO.Path.GetRandomFileName()) + ".png");
                    // Get the current frame and save it
                    if (axPlayerController.annotations.SaveScreenGrab(BMPFilename, CommonControls.Code.MainPlayer.Data.Annotations.SaveScreenGrabFormat.PNG) == false)
                    {
                        // A null path means no attachment is built below.
                        BMPFilename = null;
                    }
                }
                else
                {
                    // When no annotation lies at the current position, the controller's
                    // actual-size bitmap grab supplies the path instead. A null return from it
                    // also skips the attachment.
                    BMPFilename = axPlayerController.GetScreenBitmap(AXPlayerController.eScreenGrabMode.ACTUAL_SIZE);
                }
                #endregion

                if (BMPFilename != null)
                {
                    System.Drawing.Bitmap image = ImageHelper.ReadBMPFileIntoBitmap(BMPFilename);
                    // The thumbnail is scaled to 128x72, a 16:9 box, and its PNG bytes are kept
                    // for both thumbnail fields of the attachment.
                    image = ImageHelper.ResizeImage(image, new System.Drawing.Size(128, 72));
                    byte[] thumbnail = ImageHelper.ConvertBMPToPNG(image);

                    StringBuilder sInfo = new StringBuilder();
                    // The size is read from the file on disk, so the grab must already exist at
                    // BMPFilename.
                    long filesize = (new FileInfo(BMPFilename)).Length;

                    // Properties becomes two lines: "File = " with the file name, then "Filesize =
                    // " with the size formatted by Maths.ConvertDigitalUnitsFromBytes.
                    sInfo.AppendLine("File = " + Path.GetFileName(BMPFilename));
                    sInfo.Append("Filesize = " + Maths.ConvertDigitalUnitsFromBytes(filesize));

                    #region Add an AnnotationAttachment

                    // Filename always ends in ".png", even when the grab came from
                    // GetScreenBitmap, while DownloadedPath keeps the real file path. The
                    // attachment starts as awaiting upload and started, with UploadProgress at -1.
                    ChatMessage.Attachments attachment = new ChatMessage.Attachments
                    {
                        MessageType = ChatMessage.Attachments.eMessageType.ANNOTATION,
                        Filename = System.IO.Path.GetFileNameWithoutExtension(System.IO.Path.GetFileName(BMPFilename)) + ".png", //converted to .PNG
                        DownloadedPath = BMPFilename,
                        AttachmentType = ChatMessage.Attachments.eAttachmentType.IMAGE,
                        Properties = sInfo.ToString(),
                        thumbnail = ImageHelper.GetBitmapFromByteArray(thumbnail),
                        thumbnailBytes = thumbnail,
                        AwaitingUpload = true,
                        UploadProgress = -1,
                        StartedUpload = true,
                    };

                    // The grab sits in a temp folder under a random name, so it is flagged to be
                    // deleted after upload before being handed to AddAttachment with false as its
                    // second argument.
                    attachment.DeleteAfterUpload = true;
                    AddAttachment(attachment, false);

                    #endregion
                }
            }
        }

        /// <summary>
        /// Handler for the navigate next Annotation
        /// </summary>
        private void NextAnnotation()
        {
            // Nothing happens unless there is both a filtered list and a current selection. The
            // list is searched linearly for the selected annotationID and the next entry is
            // selected. With IDs [4, 9, 12], selecting 9 moves to 12, while 12 stays put because
            // it is last, so there is no wrap-around. If the selected ID has been filtered out, no
            // match is found and nothing changes.
            if (this.filteredProjectAnnotations != null && this.selectedAnnotation != null)
            {
                var length = filteredProjectAnnotations.Count;

                bool found = false;
                // The found flag ends the loop at the first match, so if IDs repeat, the earliest
                // occurrence decides the neighbour.
                for (int i = 0; i < length && false == found; i++)
                {
                    ProjectAnnotation project = filteredProjectAnnotations[i];
                    if (this.selectedAnnotation.annotationID == project.annotationID)
                    {
                        // Before moving on, selectedAnnotation is replaced by the list's own
                        // instance with the same ID.
                        this.selectedAnnotation = project;
                        found = true;
                        if (i < length - 1)
                        {
                            SelectAnnotation(filteredProjectAnnotations[i + 1].annotationID);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handler for the navigate prev Annotation
        /// </summary>
        private void PrevAnnotation()
        {
            // This mirrors NextAnnotation but steps backward. With IDs [4, 9, 12], selecting 9
            // moves to 4, and 4 stays selected because index 0 has no predecessor.
            if (this.filteredProjectAnnotations != null && this.selectedAnnotation != null)
            {
                var length = filteredProjectAnnotations.Count;

                bool found = false;
                for (int i = 0; i < length && false == found; i++)
                {
                    ProjectAnnotation project = filteredProjectAnnotations[i];
                    if (this.selectedAnnotation.annotationID == project.annotationID)
                    {
                        this.selectedAnnotation = project;
                        found = true;
                        if (i > 0)
                        {
                            SelectAnnotation(filteredProjectAnnotations[i - 1].annotationID);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handler for the navigate prev Annotation click
        /// </summary>
        private void Button_ClickPrevAnnotation(object sender, RoutedEventArgs e)
        {
            // The buttons only forward to the navigation helpers, so any navigation rule belongs
            // in PrevAnnotation and NextAnnotation.
            PrevAnnotation();
        }

        private void Button_ClickNextAnnotation(object sender, RoutedEventArgs e)
        {
            NextAnnotation();
        }

        /// <summary>
        /// Handler for the annotation type change.
        /// </summary>
        private void ComboBoxAnnotationType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the first added item counts. It must be a ValueDisplayNameData whose Value is
            // cast to ANNOTATION_TYPE.
            if (e != null && e.AddedItems != null)
            {
                if (e.AddedItems.Count > 0)
                {
                    object newItemValue = e.AddedItems[0];
                    if (newItemValue != null)
                    {
                        var data = newItemValue as IXVELIO.DataTypeHandle.EnumHelper.ValueDisplayNameData;
                        if (data != null && data.Value != null)
                        {
                            Annotation.ANNOTATION_TYPE type = (Annotation.ANNOTATION_TYPE)data.Value;
                            // The new type is always stored on the controller. The list is
                            // refiltered, the check-all and delete buttons refreshed and the first
                            // match selected only when projectAnnotations exists. An empty
                            // filtered result leaves the selection untouched.
                            this.axPlayerController.annotations.annotationType = type;
                            if (projectAnnotations != null)
                            {
                                FilterAnnotations();
                                UpdateCheckedAllbutton();
                                UpdateDeleteButton();
                                if (this.filteredProjectAnnotations != null && this.filteredProjectAnnotations.Count > 0)
                                {
                                    SelectAnnotation(this.filteredProjectAnnotations[0].annotationID);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handler for the annotation type changed via external call
        /// </summary>
        private void ChangeAnnotationType(Annotation.ANNOTATION_TYPE type)
        {
            // Unlike the combo handler, this returns early when the type is unchanged, and it does
            // not refresh the check-all or delete buttons.
            if (this.axPlayerController.annotations.annotationType != type)
            {
                this.axPlayerController.annotations.annotationType = type;
                if (projectAnnotations != null)
                {
                    FilterAnnotations();
                    if (this.filteredProjectAnnotations != null && this.filteredProjectAnnotations.Count > 0)
                    {
                        SelectAnnotation(this.filteredProjectAnnotations[0].annotationID);
                    }
                }
            }
        }

        /// <summary>
        /// DataCollection change handler
        /// </summary>
        private void ComboBoxDataDetection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The ComboBox sits inside a row, so its DataContext is taken as the ProjectAnnotation
            // being edited.
            ComboBox elem = e.Source as ComboBox;
            if (elem != null)
            {
                if ((e != null) && (e.AddedItems != null))
                {
                    if (e.AddedItems.Count > 0)
                    {
                        ProjectAnnotation project = elem.DataContext as ProjectAnnotation;
                        CommonControls.Code.MainPlayer.Data.Annotations.DataDetectionTypeAndGroup newItemValue = e.AddedItems[0] as CommonControls.Code.MainPlayer.Data.Annotations.DataDetectionTypeAndGroup;

                        if (project != null && newItemValue != null)
                        {
                            // The chosen detection type is wrapped as a single-entry
                            // DataDetectionList.
                            Annotation.DataDetection newData = new Annotation.DataDetection();
                            newData.DataDetectionList = new List<string>() { newItemValue.dataDetectionType };

                            // A write happens only when the row has no detections, an empty list,
                            // or a different first entry. Reselecting the same type does nothing,
                            // and only the first entry is compared.
                            if (project.dataDetections == null ||
                                (project.dataDetections.DataDetectionList == null || project.dataDetections.DataDetectionList.Count == 0) ||
                                (newData.DataDetectionList[0] != project.dataDetections.DataDetectionList[0]))
                            {
                                // A selected annotation is also required. Both the row object and
                                // the controller's store, keyed by annotationID, receive the same
                                // DataDetection instance.
                                if (this.selectedAnnotation != null)
                                {
                                    project.dataDetections = newData;
                                    this.axPlayerController.annotations.UpdateDataDetections(project.annotationID, newData);
                                }
                            }
                        }
                    }
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is copied into a local before the null test, so an unsubscribe between the
        /// test and the call cannot leave a null delegate being invoked.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public partial class ProjectAnnotation : INotifyPropertyChanged
        {
            /// <summary>
            /// Every property below follows one pattern: if the new value equals the stored one,
            /// the setter returns without notifying. Otherwise it stores the value and raises
            /// OnPropertyChanged with the property's exact name.
            /// </summary>
            private byte[] myThumbnailData;
            /// <summary>
            /// Gets or sets the ThumbnailData property.
            /// </summary>
            public byte[] ThumbnailData
            {
                get
                {
                    return this.myThumbnailData;
                }

                set
                {
                    // For byte arrays, object.Equals compares references, so assigning a new array
                    // with identical bytes still raises ThumbnailData.
                    if (object.Equals(this.myThumbnailData, value))
                    {
                        return;
                    }

                    this.myThumbnailData = value;
                    this.OnPropertyChanged("ThumbnailData");
                }
            }

            private string myThumbnailMessage;
            /// <summary>
            /// Gets or sets the ThumbnailMessage property.
            /// </summary>
            public string ThumbnailMessage
            {
                get
                {
                    return this.myThumbnailMessage;
                }

                set
                {
                    // The comparison is ordinal and case-sensitive. Two nulls count as equal, so
                    // setting null over null raises nothing.
                    if (String.Equals(this.myThumbnailMessage, value, StringComparison.Ordinal))
                    {
                        return;
                    }

                    this.myThumbnailMessage = value;
                    this.OnPropertyChanged("ThumbnailMessage");
                }
            }

            private bool mySelect;
            /// <summary>
            /// Gets or sets the select property.
            /// </summary>
            public bool select
            {
                get
                {
                    return this.mySelect;
                }

                set
                {
                    if (this.mySelect == value)
                    {
                        return;
                    }

                    this.mySelect = value;
                    // The raised name is the lowercase "select", so binding paths must use that
                    // exact casing.
                    this.OnPropertyChanged("select");
                }
            }

            /// <summary>
            /// annotationID is the key that navigation, the data-detection handler and the
            /// controller use to find this row.
            /// </summary>
            private int myAnnotationID;
            /// <summary>
            /// Gets or sets the ID property.
            /// </summary>
            public int annotationID
            {
                get
                {
                    return this.myAnnotationID;
                }

                set
                {
                    if (this.myAnnotationID == value)
                    {
                        return;
                    }

                    this.myAnnotationID = value;
                    this.OnPropertyChanged("annotationID");
                }
            }

            private long myAnnotationFrameNumber;
            public long frameNumber
            {
                get
                {
                    return this.myAnnotationFrameNumber;
                }

                set
                {
                    if (this.myAnnotationFrameNumber == value)
                    {
                        return;
                    }

                    // frameNumber is a long, unlike the int annotationID.
                    this.myAnnotationFrameNumber = value;
                    this.OnPropertyChanged("frameNumber");
                }
            }

            private bool myDurationInvalid;
            public bool durationInvalid
            {
                get
                {
                    return this.myDurationInvalid;
                }

                set
                {
                    if (this.myDurationInvalid == value)
                    {
                        return;
                    }

                    this.myDurationInvalid = value;
                    this.OnPropertyChanged("durationInvalid");
                }
            }

            private bool myStartOutOfRange;
            public bool startOutOfRange
            {
                get
                {
                    return this.myStartOutOfRange;
                }

                set
                {
                    if (this.myStartOutOfRange == value)
                    {
                        return;
                    }

                    this.myStartOutOfRange = value;
                    this.OnPropertyChanged("startOutOfRange");
                }
            }

            private bool myEndOutOfRange;
            public bool endOutOfRange
            {
                get
                {
                    return this.myEndOutOfRange;
                }

                set
                {
                    if (this.myEndOutOfRange == value)
                    {
                        return;
                    }

                    // The three validity flags notify independently, so a view can react to each
                    // one separately.
                    this.myEndOutOfRange = value;
                    this.OnPropertyChanged("endOutOfRange");
                }
            }
        }
    }
}
