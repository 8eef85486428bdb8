/*
 * Holds the annotation player's attachment state: a copy-to-clipboard list, FTP connection
 * settings, UI events, and the upload and download queues whose transfers run one item at a time
 * over FTP. Connection settings come from SetFTP, which decrypts a settings string and notifies
 * bindings through the property setters. A transfer is started by the Start* methods for
 * CurrentAttachmentUploading or CurrentAttachmentDownloading, and FinishUpload, FailedUpload,
 * FailedDownload and CancelledDownload settle it afterwards. For a package, each call moves only
 * one file and advances FileNumber, so FinishUpload and StartDownloadNextItemInPackage are called
 * again until FileNumber reaches the file count. Cancelling sets FileNumber to the file count so
 * that no further file of the package starts, and can queue server folders for deletion.
 */
using IXVELIO.Object;
using IXVELIO.Util;
using Microsoft.WindowsAPICodePack.Dialogs;
using CommonControls.Controls.MainPlayer;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Text;
using CommonControls.Controls.MainPlayer.Dialog.Chat;
using static CommonControls.Controls.MainPlayer.Dialog.Chat.ChatMessage;
using System.Windows;
using System.Linq;

namespace CommonControls.Code.MainPlayer.Data
{
    public partial class Annotations : ObjectWithNotifyChanges
    {
        /// <summary>
        /// Replaces ClipboardAttachments with a new collection holding the same ChatMessage
        /// references as the selection, so later changes to the selection collection do not alter
        /// the clipboard. A null selection leaves the previous clipboard as it was, while an empty
        /// one yields an empty clipboard.
        /// </summary>
        public void CopyAttachmentsToClipboard(ObservableCollection<ChatMessage> SelectedAttachments)
        {
            if (SelectedAttachments != null)
            {
                ClipboardAttachments = new ObservableCollection<ChatMessage>();

                foreach (ChatMessage chat in SelectedAttachments)
                {
                    ClipboardAttachments.Add(chat);
                }
            }
        }

        /// <summary>
        /// Reports true both when nothing has ever been copied (null) and when an empty selection
        /// was copied.
        /// </summary>
        public bool ClipboardEmpty()
        {
            if (ClipboardAttachments == null || ClipboardAttachments.Count == 0)
                return true;
            return false;
        }
        private long _MaxFileAttachmentSize;
        /// <summary>
        /// Byte limit taken from SetFTP's lFileSize argument; like the other settings here, it
        /// raises PropertyChanged only when the value actually changes.
        /// </summary>
        public long MaxFileAttachmentSize
        {
            get { return _MaxFileAttachmentSize; }
            set
            {
                if (_MaxFileAttachmentSize == value)
                    return;
                _MaxFileAttachmentSize = value;
                OnPropertyChanged("MaxFileAttachmentSize");
            }
        }
        private string _FTPIPAddress;
        public string FTPIPAddress
        {
            get { return _FTPIPAddress; }
            set
            {
                if (string.Equals(_FTPIPAddress, value, StringComparison.Ordinal))
                    return;
                _FTPIPAddress = value;
                OnPropertyChanged("FTPIPAddress");
            }
        }
        private string _FTPPort;
        /// <summary>
        /// Kept as text, so SetFTP converts the decrypted integer port with ToString; the transfer
        /// methods add the port only when this is neither null nor empty. Comparison is ordinal, so
        /// only an exact character match suppresses the notification.
        /// </summary>
        public string FTPPort
        {
            get { return _FTPPort; }
            set
            {
                if (string.Equals(_FTPPort, value, StringComparison.Ordinal))
                    return;
                _FTPPort = value;
                OnPropertyChanged("FTPPort");
            }
        }
        private string _FTPUsername;
        public string FTPUsername
        {
            get { return _FTPUsername; }
            set
            {
                if (string.Equals(_FTPUsername, value, StringComparison.Ordinal))
                    return;
                _FTPUsername = value;
                OnPropertyChanged("FTPUsername");
            }
        }
        private string _FTPPassword;
        public string FTPPassword
        {
            get { return _FTPPassword; }
            set
            {
                if (string.Equals(_FTPPassword, value, StringComparison.Ordinal))
                    return;
                _FTPPassword = value;
                OnPropertyChanged("FTPPassword");
            }
        }
        private bool _FTPUseSSL;
        /// <summary>
        /// Passed straight through to every FTPUpload and FTPDownload call made by this class.
        /// </summary>
        public bool FTPUseSSL
        {
            get { return _FTPUseSSL; }
            set
            {
                if (_FTPUseSSL == value)
                    return;
                _FTPUseSSL = value;
                OnPropertyChanged("FTPUseSSL");
            }
        }

        /// <summary>
        /// Clears the address, port, user name and password, which raises a change notification for
        /// each one that was not already null.
        /// </summary>
        public void ResetFTP()
        {
            AXPlayerController aXPlayerControl = AXPlayerController.Instance();

            FTPIPAddress = null;
            FTPPort = null;
            FTPUsername = null;
            FTPPassword = null;
        }
        /// <summary>
        /// Returns true only when the string is non-null and DecryptFTPSettings succeeds; in every
        /// other case no property is touched and false comes back. On success the decrypted values
        /// are assigned through the notifying setters, and the size limit is stored last.
        /// </summary>
        public bool SetFTP(string sEncryptedFTPSettings, long lFileSize)
        {
            AXPlayerController aXPlayerControl = AXPlayerController.Instance();

            if (sEncryptedFTPSettings != null)
            {
                string sFTPIPAddress = null;
                int iFTPPort = 0;
                string sFTPUsername = null;
                string sFTPPassword = null;
                bool bFTPUseSSL = false;

                // DecryptFTPSettings fills the local variables through ref parameters, and they
                // are copied into the properties only when it reports success.
                if (IrisServer.FTPSettings.DecryptFTPSettings(sEncryptedFTPSettings, ref sFTPIPAddress, ref iFTPPort, ref sFTPUsername, ref sFTPPassword, ref bFTPUseSSL))
                {
                    FTPIPAddress = sFTPIPAddress;
                    FTPPort = iFTPPort.ToString();
                    FTPUsername = sFTPUsername;
                    FTPPassword = sFTPPassword;
                    FTPUseSSL = bFTPUseSSL;

                    if (!FTPIPAddress.StartsWith("ftp://"))
                    {
                        FTPIPAddress = "ftp://" + aXPlayerControl.annotations.FTPIPAddress;
                    }

                    MaxFileAttachmentSize = lFileSize;

                    return true;
                }
            }

            return false;
        }

        public event EventHandler<SelectFrameEventArgs> MarkersClickEvent;
        /// <summary>
        /// Each On* method raises its event with this object as sender, and only when at least one
        /// handler is attached. With no subscribers the call does nothing.
        /// </summary>
        public void OnMarkersClickEvent(SelectFrameEventArgs args)
        {
            if (MarkersClickEvent != null)
                MarkersClickEvent(this, args);
        }
        public event EventHandler<int> AnnotationTabsClickEvent;
        public void OnAnnotationTabsClickEvent(int iFrameNumber)
        {
            if (AnnotationTabsClickEvent != null)
                AnnotationTabsClickEvent(this, iFrameNumber);
        }

        public event EventHandler<DeleteAnnotationMessagesArgs> DeleteAnnotationsMessageEvent;
        public void OnDeleteAnnotationMessages(DeleteAnnotationMessagesArgs args)
        {
            if (DeleteAnnotationsMessageEvent != null)
                DeleteAnnotationsMessageEvent(this, args);
        }

        public event EventHandler<DeleteGeneralMessageArgs> DeleteGeneralMessageEvent;
        public void OnDeleteGeneralMessage(DeleteGeneralMessageArgs args)
        {
            if (DeleteGeneralMessageEvent != null)
                DeleteGeneralMessageEvent(this, args);
        }

        public event EventHandler<EventArgs> RedrawAnnotationMarkersEvent;
        public void OnRedrawAnnotationMarkersEvent(EventArgs args)
        {
            if (RedrawAnnotationMarkersEvent != null)
                RedrawAnnotationMarkersEvent(this, args);
        }

        public event EventHandler<EventArgs> ExitAnnotationEvent;
        public void OnExitAnnotationEvent(EventArgs args)
        {
            if (ExitAnnotationEvent != null)
                ExitAnnotationEvent(this, args);
        }

        public event EventHandler<EventArgs> CloseCheckAnnotationsThreadEvent;
        public void OnCloseCheckAnnotationsThreadEvent(EventArgs args)
        {
            if (CloseCheckAnnotationsThreadEvent != null)
                CloseCheckAnnotationsThreadEvent(this, args);
        }
        public event EventHandler<EventArgs> OpenCheckAnnotationsThreadEvent;
        public void OnOpenCheckAnnotationsThreadEvent(EventArgs args)
        {
            if (OpenCheckAnnotationsThreadEvent != null)
                OpenCheckAnnotationsThreadEvent(this, args);
        }


        /// <summary>
        /// Equals here compares the current list with the new one, so a notification is raised only
        /// when a different list object (or null) is assigned.
        /// </summary>
        public List<ChatMessage.Attachments> thumbnailsForAttachents
        {
            get
            {
                return m_thumbnailsForAttachments;

            }
            set
            {
                if (Equals(thumbnailsForAttachents, value))
                    return;
                m_thumbnailsForAttachments = value;
                OnPropertyChanged("thumbnailsForAttachents");
            }
        }

        /// <summary>
        /// Adds to and removes from the current list in place. Because it is a plain List, bindings
        /// receive no change notification for these edits.
        /// </summary>
        public void AddThumbnailForAttachment(ChatMessage.Attachments attachment)
        {
            thumbnailsForAttachents.Add(attachment);
        }

        public void RemoveThumbnailForAttachemnt(ChatMessage.Attachments attachment)
        {
            thumbnailsForAttachents.Remove(attachment);
        }

        /// <summary>
        /// Builds a relative folder of the form "&lt;logged-in user ID&gt;/&lt;MM-yyyy&gt;" from
        /// the current UTC month and year, using "/" as the separator.
        /// </summary>
        private string GenerateFolder()
        {
            AXPlayerController aXPlayerControl = AXPlayerController.Instance();

            string s = "";
            DateTime myDate = DateTime.Now.ToUniversalTime();
            string day = myDate.ToString("MM-yyyy");
            s += aXPlayerControl.annotations.loggedInUser.ID.ToString() + "/" + day;
            return s;
        }


        /// <summary>
        /// Keeps only the last component of a name and maps null to "". It also turns "." and ".."
        /// into "", so the value appended to a destination folder never carries a directory part of
        /// its own. For example, "shots\\f001.png" gives "f001.png".
        /// </summary>
        private static string GetEntryName(string sName)
        {
            string sEntry = Path.GetFileName(sName ?? "");
            return (sEntry == "." || sEntry == "..") ? "" : sEntry;
        }

        // Package files the user chose to keep rather than overwrite; they stay in the package
        // but are not downloaded.
        private readonly HashSet<ChatMessage.Attachments.UploadFiles> m_packageFilesKept = new HashSet<ChatMessage.Attachments.UploadFiles>();

        /// <summary>
        /// Asks for a target folder, then works out a local destination for each package file and
        /// collects the distinct destination folders in DownloadPaths. The package is queued only
        /// if at least one folder was collected. Only one existing-content conflict is ever asked
        /// about. Answering No for a non-empty folder abandons the whole download, while answering
        /// No for a single existing file skips just that file.
        /// </summary>
        public void DownloadPackage(ProjectNode node, bool bOpenAfterDownload = false)
        {
            int? iAttachmentID = node.ID;
            if (iAttachmentID != null)
            {
                ChatMessage.Attachments SelectedAttachment = node.attachment;
                SelectedAttachment.OpenAfterDownload = bOpenAfterDownload;
                SelectedAttachment.ID = (int)iAttachmentID;
                if (SelectedAttachment != null)
                {
                    string sExtension = Path.GetExtension(SelectedAttachment.Filename);
                    // A folder picker is used rather than a save dialog, because a package lands
                    // as several files under one chosen folder. The chosen path is read back
                    // through FileName.
                    CommonOpenFileDialog saveFileDialog = new CommonOpenFileDialog();
                    saveFileDialog.IsFolderPicker = true;
                    saveFileDialog.InitialDirectory = FileUtil.GetPath(FileUtil.KnownFolder.Desktop);

                    string sDirectory = "";

                    // sDirectory is built from the node name, but the destinations below are
                    // derived only from the picked folder.
                    if (node.Name != null && node.Name != "")
                    {
                        sDirectory = "\\" + node.Name;
                    }

                    if (saveFileDialog.ShowDialog() == CommonFileDialogResult.Ok)
                    {
                        SelectedAttachment.AwaitingDownload = true;
                        SelectedAttachment.StartedDownload = true;
                        SelectedAttachment.DownloadProgress = -1;
                        SelectedAttachment.DownloadedPath = saveFileDialog.FileName;

                        // FileNumber is reset so that StartDownloadNextItemInPackage begins at the
                        // first file. bCheckedAlready ensures at most one prompt for the whole
                        // package.
                        if (SelectedAttachment.Files != null)
                        {
                            SelectedAttachment.FileNumber = 0;
                            bool bCheckedAlready = false;
                            foreach (ChatMessage.Attachments.UploadFiles file in SelectedAttachment.Files)
                            {
                                lock (m_packageFilesKept)
                                    m_packageFilesKept.Remove(file);
                                // The subfolder comes from the last folder of the file's previous
                                // DownloadedPath, and only image sequences use it. For example, a
                                // previous path "C:\\src\\seq01\\f001.png" yields "seq01", so the
                                // file goes to "<picked>\\seq01\\f001.png". Video, audio and
                                // subtitle files go straight into the picked folder.
                                string[] sPath = Path.GetDirectoryName(file.DownloadedPath).Split('\\');
                                string sDestDirectory = null;
                                string sSubfolder = (sPath != null && sPath.Length > 0) ? GetEntryName(sPath[sPath.Length - 1]) : "";
                                if (sSubfolder != "" && file.AttachmentType == Attachments.UploadFiles.eAttachmentType.IMAGE_SEQUENCE)
                                {
                                    sDestDirectory = saveFileDialog.FileName + '\\' + sSubfolder;
                                }
                                else
                                {
                                    sDestDirectory = saveFileDialog.FileName;
                                }

                                file.DownloadedPath = sDestDirectory + "\\" + GetEntryName(file.Filename);

                                // The check runs file by file until the first conflict is found.
                                // After that, later files are neither checked nor prompted for.
                                if (!bCheckedAlready)
                                {
                                    try
                                    {
                                        // A destination folder that already holds any entry, at
                                        // any depth, counts as a conflict before the single-file
                                        // check below is made. Outside GUI mode no prompt is shown
                                        // and the download goes ahead.
                                        if (SelectedAttachment.Files.Count > 0 && Directory.Exists(sDestDirectory) && Directory.EnumerateFileSystemEntries(sDestDirectory, "*", SearchOption.AllDirectories).Any())
                                        {
                                            bCheckedAlready = true;
                                            if (AXPlayerController.Instance().isGUIMode())
                                            {
                                                // The default button is No. Answering No here clears
                                                // both flags and returns before anything is queued,
                                                // so no file of the package is downloaded.
                                                if (MessageBox.Show(Application.Current.MainWindow, String.Format(resources.Strings.DirAlreadyExists, sDestDirectory), ApplicationSettings.Config.ProductName, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.No)
                                                {
                                                    SelectedAttachment.AwaitingDownload = false;
                                                    SelectedAttachment.StartedDownload = false;
                                                    return;
                                                }
                                            }
                                        }
                                        else if (File.Exists(file.DownloadedPath))
                                        {
                                            bCheckedAlready = true;
                                            if (AXPlayerController.Instance().isGUIMode())
                                            {
                                                if (MessageBox.Show(Application.Current.MainWindow, String.Format(resources.Strings.FileAlreadyExists, file.DownloadedPath), ApplicationSettings.Config.ProductName, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.No)
                                                {
                                                    // Answering No for a single existing file skips only
                                                    // that file, which then does not add its folder to
                                                    // DownloadPaths and is not downloaded.
                                                    lock (m_packageFilesKept)
                                                        m_packageFilesKept.Add(file);
                                                    continue;
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        // Any exception while probing the destination, such as an
                                        // inaccessible directory, abandons the whole package
                                        // download in the same way as answering No.
                                        SelectedAttachment.AwaitingDownload = false;
                                        SelectedAttachment.StartedDownload = false;
                                        return;
                                    }

                                }

                                // Each destination folder is recorded once. For example, ten
                                // frames in "seq01" plus one video in the picked folder leave two
                                // entries.
                                if (SelectedAttachment.DownloadPaths == null)
                                {
                                    SelectedAttachment.DownloadPaths = new List<string>();
                                    SelectedAttachment.DownloadPaths.Add(sDestDirectory);
                                }
                                else if (SelectedAttachment.DownloadPaths.Find(x => x == sDestDirectory) == null)
                                {
                                    SelectedAttachment.DownloadPaths.Add(sDestDirectory);
                                }
                            }
                        }

                        // An empty DownloadPaths means every file was skipped, or there were no
                        // files. The flags are then cleared so the item does not look as if it is
                        // downloading.
                        if (SelectedAttachment.DownloadPaths != null && SelectedAttachment.DownloadPaths.Count > 0)
                        {
                            AddAttachmentToDownloadQueue(SelectedAttachment);
                        }
                        else
                        {
                            SelectedAttachment.AwaitingDownload = false;
                            SelectedAttachment.StartedDownload = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Downloads a single message attachment to a path chosen in a save dialog, then queues it.
        /// Cancelling the dialog leaves the attachment's flags untouched.
        /// </summary>
        public void DownloadAttachment(ChatMessage message, bool bOpenAfterDownload = false, bool bAddToProjectAfterDownload = false)
        {
            int? iAttachmentID = message.id;
            if (iAttachmentID != null)
            {
                ChatMessage.Attachments SelectedAttachment = message.attachment;
                SelectedAttachment.OpenAfterDownload = bOpenAfterDownload;
                // Tag carries the add-to-project choice as a boxed bool for whatever code handles
                // the completed download.
                SelectedAttachment.Tag = bAddToProjectAfterDownload;
                SelectedAttachment.ID = (int)iAttachmentID;
                if (SelectedAttachment != null)
                {
                    string sExtension = Path.GetExtension(SelectedAttachment.Filename);
                    System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
                    saveFileDialog.InitialDirectory = FileUtil.GetPath(FileUtil.KnownFolder.Desktop);
                    // The filter offers the attachment's own extension first. For "clip.mp4" the
                    // extension is ".mp4", which gives "mp4 files|*.mp4|All files (*.*)|*.*".
                    saveFileDialog.Filter = sExtension.TrimStart('.') + " files|*" + sExtension + "|All files (*.*)|*.*";
                    saveFileDialog.FilterIndex = 0;
                    saveFileDialog.RestoreDirectory = true;
                    saveFileDialog.FileName = SelectedAttachment.Filename;
                    if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        SelectedAttachment.AwaitingDownload = true;
                        SelectedAttachment.StartedDownload = true;
                        SelectedAttachment.DownloadProgress = -1;
                        SelectedAttachment.DownloadedPath = saveFileDialog.FileName;

                        AddAttachmentToDownloadQueue(SelectedAttachment);

                    }
                }
            }
        }

        /// <summary>
        /// Uploads one file of CurrentAttachmentUploading. That is the whole item for a single
        /// attachment, or the file at FileNumber for a package. CurrentAttachmentUploading must be
        /// set, and for a package FileNumber must be below Files.Count. The upload folder is
        /// computed when a single attachment starts, or when a package is at its first file, and is
        /// reused for the package's later files.
        /// </summary>
        public void StartUploadNextAttachment()
        {
            // Progress is reset only for single attachments. A package keeps its progress value
            // between files.
            if (CurrentAttachmentUploading.Files == null)
            {
                m_sCurrentUploadFolder = "ProjectID-" + CurrentAttachmentUploading.WorkspaceID.ToString() + "/";
                DateTime myDate = DateTime.Now.ToUniversalTime();
                m_sDayTimeUploadSubfolder = myDate.ToString("dd-HHmmss");
                SetUploadProgress(0);
            }
            else if (CurrentAttachmentUploading.FileNumber == 0)
            {
                m_sCurrentUploadFolder = "ProjectID-" + CurrentAttachmentUploading.WorkspaceID.ToString() + "/";
                DateTime myDate = DateTime.Now.ToUniversalTime();
                m_sDayTimeUploadSubfolder = myDate.ToString("dd-HHmmss");
            }

            // AwaitingUpload is cleared before the transfer starts, because from this point the
            // item is being transferred rather than waiting in the queue.
            CurrentAttachmentUploading.AwaitingUpload = false;

            string sFilenamePath = CurrentAttachmentUploading.DownloadedPath;
            string sUploadedPath = m_sCurrentUploadFolder;

            if (CurrentAttachmentUploading.Files == null)
            {
                string sMessageType = "AnnotationMessageID-";
                if (CurrentAttachmentUploading.MessageType == ChatMessage.Attachments.eMessageType.GENERAL)
                {
                    sMessageType = "GeneralMessageID-";
                }

                // A single attachment goes under its project asset and message. For example,
                // WorkspaceID 7, ProjectID 3, a general message with ID 9 and "note.pdf" give
                // "ProjectID-7/AssetID-3/GeneralMessageID-9/note.pdf".
                sUploadedPath += "AssetID-" + CurrentAttachmentUploading.ProjectID.ToString() + "/" + sMessageType + CurrentAttachmentUploading.ID.ToString();

                CurrentAttachmentUploading.UploadedPath = sUploadedPath + "/" + Path.GetFileName(CurrentAttachmentUploading.Filename);
                CurrentAttachmentUploading.UploadedFolder = sUploadedPath;
            }
            else
            {
                // Package files are grouped under the package ID by media type. For example,
                // WorkspaceID 7, ID 42 and a video "a.mov" give
                // "ProjectID-7/AssetID-42/Video/a.mov". Image sequences use their local folder
                // name instead of a fixed type folder.
                sUploadedPath += "AssetID-" + CurrentAttachmentUploading.ID.ToString();

                if (CurrentAttachmentUploading.Files[CurrentAttachmentUploading.FileNumber].AttachmentType == Attachments.UploadFiles.eAttachmentType.VIDEO)
                {
                    sUploadedPath += "/Video";
                }
                else if (CurrentAttachmentUploading.Files[CurrentAttachmentUploading.FileNumber].AttachmentType == Attachments.UploadFiles.eAttachmentType.AUDIO)
                {
                    sUploadedPath += "/Audio";
                }
                else if (CurrentAttachmentUploading.Files[CurrentAttachmentUploading.FileNumber].AttachmentType == Attachments.UploadFiles.eAttachmentType.SUBTITLE)
                {
                    sUploadedPath += "/Subtitle";
                }
                else if (CurrentAttachmentUploading.Files[CurrentAttachmentUploading.FileNumber].AttachmentType == Attachments.UploadFiles.eAttachmentType.IMAGE_SEQUENCE)
                {
                    string[] sPath = Path.GetDirectoryName(CurrentAttachmentUploading.Files[CurrentAttachmentUploading.FileNumber].DownloadedPath).Split('\\');
                    if (sPath != null && sPath.Length > 0)
                    {
                        sUploadedPath += "/" + sPath[sPath.Length - 1];
                    }
                }

                sFilenamePath = CurrentAttachmentUploading.Files[CurrentAttachmentUploading.FileNumber].DownloadedPath;

                CurrentAttachmentUploading.UploadedPath = sUploadedPath + "/" + Path.GetFileName(sFilenamePath);
                CurrentAttachmentUploading.Files[CurrentAttachmentUploading.FileNumber].UploadedPath = CurrentAttachmentUploading.UploadedPath;
                CurrentAttachmentUploading.UploadedFolder = sUploadedPath;

                // FileNumber is advanced before the transfer starts, so when FinishUpload runs it
                // already points at the next file. Comparing it with Files.Count tells whether
                // another file remains.
                ++CurrentAttachmentUploading.FileNumber;
            }

            FileUtil.FTPUpload(FTPIPAddress + (FTPPort != null && FTPPort != "" ? ":" + FTPPort : ""), sFilenamePath, CurrentAttachmentUploading.UploadedPath, FTPUsername, FTPPassword, CurrentAttachmentUploading.DeleteAfterUpload, FTPUseSSL);
        }

        /// <summary>
        /// Downloads the next package file to its local DownloadedPath from its UploadedPath,
        /// skipping any file the user chose to keep. Each file kept is taken out of
        /// m_packageFilesKept as it is skipped. It does nothing for non-package items.
        /// </summary>
        public void StartDownloadNextItemInPackage()
        {
            CurrentAttachmentDownloading.AwaitingDownload = false;
            if (CurrentAttachmentDownloading.Files != null)
            {
                // Files the user chose to keep are passed over. If none is left, the transfer that
                // just finished completes the package.
                lock (m_packageFilesKept)
                    while (CurrentAttachmentDownloading.FileNumber < CurrentAttachmentDownloading.Files.Count && m_packageFilesKept.Remove(CurrentAttachmentDownloading.Files[CurrentAttachmentDownloading.FileNumber]))
                        ++CurrentAttachmentDownloading.FileNumber;
                // Nothing is left to transfer, so the method returns without starting a download.
                if (CurrentAttachmentDownloading.FileNumber >= CurrentAttachmentDownloading.Files.Count)
                    return;

                string sFilenamePath = CurrentAttachmentDownloading.Files[CurrentAttachmentDownloading.FileNumber].DownloadedPath;
                string sDownloadedPath = CurrentAttachmentDownloading.Files[CurrentAttachmentDownloading.FileNumber].UploadedPath;
                string sFilenamePathFolder = Path.GetDirectoryName(CurrentAttachmentDownloading.Files[CurrentAttachmentDownloading.FileNumber].DownloadedPath);

                // The missing local folder, for example an image-sequence subfolder, is created
                // before the transfer. If an exception is thrown, the method returns without
                // advancing FileNumber, so the same file is tried again on the next call.
                try
                {
                    if (!Directory.Exists(sFilenamePathFolder))
                    {
                        Directory.CreateDirectory(sFilenamePathFolder);
                    }

                    FileUtil.FTPDownload(FTPIPAddress + (FTPPort != null && FTPPort != "" ? ":" + FTPPort : ""), sFilenamePath, sDownloadedPath, FTPUsername, FTPPassword, FTPUseSSL);

                    // FileNumber is advanced only after FTPDownload has been called without an
                    // exception being thrown.
                    ++CurrentAttachmentDownloading.FileNumber;
                }
                catch (Exception)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Downloads a single attachment whose server location is read from the database. Progress
        /// is reset to 0 first, replacing the -1 set when the item was queued.
        /// </summary>
        public void StartDownloadNextAttachment(AnnotationsDBHelper dbHelper)
        {
            SetDownloadProgress(0);
            CurrentAttachmentDownloading.AwaitingDownload = false;
            // The row's "folder_location" column is treated as the full server path of the file
            // and is stored in UploadedPath.
            DataRow row = dbHelper.Messages_GetDownloadPath(CurrentAttachmentDownloading.ID, CurrentAttachmentDownloading.MessageType);
            bool bFTPStarted = true;
            if (row != null && row["folder_location"] != null)
            {
                CurrentAttachmentDownloading.UploadedPath = row["folder_location"].ToString();
                if (CurrentAttachmentDownloading.UploadedPath != "")
                {
                    FileUtil.FTPDownload(FTPIPAddress + (FTPPort != null && FTPPort != "" ? ":" + FTPPort : ""), CurrentAttachmentDownloading.DownloadedPath, CurrentAttachmentDownloading.UploadedPath, FTPUsername, FTPPassword, FTPUseSSL);
                }
                else
                {
                    bFTPStarted = false;
                }
            }
            else
            {
                bFTPStarted = false;
            }

            // FinishDownload is called straight away when no server path was found or it was
            // empty, because no FTP transfer will start that could report completion later.
            if (!bFTPStarted)
                FinishDownload();
        }

        /// <summary>
        /// Works in two passes, first collecting matches and then removing them, because removing
        /// items while enumerating the queue would invalidate the enumerator. The current upload is
        /// cancelled only if it has the same message type.
        /// </summary>
        public void CancelAllGeneralMessagingAttachmentUploads()
        {
            List<ChatMessage.Attachments> attachmentsToDelete = new List<ChatMessage.Attachments>();

            foreach (ChatMessage.Attachments attachment in attachmentsToUpload)
                if (attachment.MessageType == ChatMessage.Attachments.eMessageType.GENERAL)
                    attachmentsToDelete.Add(attachment);

            // The same two-pass pattern is used by the other CancelAll* methods, which select by
            // message type or by the presence of Files.
            foreach (ChatMessage.Attachments attachment in attachmentsToDelete)
                attachmentsToUpload.Remove(attachment);

            if (CurrentAttachmentUploading != null && CurrentAttachmentUploading.MessageType == ChatMessage.Attachments.eMessageType.GENERAL)
                CancelAttachmentUpload(CurrentAttachmentUploading);
        }

        public void CancelAllInstantMessagingAttachmentUploads()
        {
            List<ChatMessage.Attachments> attachmentsToDelete = new List<ChatMessage.Attachments>();

            foreach (ChatMessage.Attachments attachment in attachmentsToUpload)
                if (attachment.MessageType == ChatMessage.Attachments.eMessageType.ANNOTATION)
                    attachmentsToDelete.Add(attachment);

            foreach (ChatMessage.Attachments attachment in attachmentsToDelete)
                attachmentsToUpload.Remove(attachment);

            if (CurrentAttachmentUploading != null && CurrentAttachmentUploading.MessageType == ChatMessage.Attachments.eMessageType.ANNOTATION)
                CancelAttachmentUpload(CurrentAttachmentUploading);
        }

        public void CancelAllGeneralMessagingAttachmentDownloads()
        {
            List<ChatMessage.Attachments> attachmentsToDelete = new List<ChatMessage.Attachments>();

            foreach (ChatMessage.Attachments attachment in attachmentsToDownload)
                if (attachment.MessageType == ChatMessage.Attachments.eMessageType.GENERAL)
                    attachmentsToDelete.Add(attachment);

            foreach (ChatMessage.Attachments attachment in attachmentsToDelete)
                attachmentsToDownload.Remove(attachment);

            if (CurrentAttachmentDownloading != null && CurrentAttachmentDownloading.MessageType == ChatMessage.Attachments.eMessageType.GENERAL)
                CancelAttachmentDownload(CurrentAttachmentDownloading);
        }

        public void CancelAllInstantMessagingAttachmentDownloads()
        {
            List<ChatMessage.Attachments> attachmentsToDelete = new List<ChatMessage.Attachments>();

            foreach (ChatMessage.Attachments attachment in attachmentsToDownload)
                if (attachment.MessageType == ChatMessage.Attachments.eMessageType.ANNOTATION)
                    attachmentsToDelete.Add(attachment);

            foreach (ChatMessage.Attachments attachment in attachmentsToDelete)
                attachmentsToDownload.Remove(attachment);

            if (CurrentAttachmentDownloading != null && CurrentAttachmentDownloading.MessageType == ChatMessage.Attachments.eMessageType.ANNOTATION)
                CancelAttachmentDownload(CurrentAttachmentDownloading);
        }

        /// <summary>
        /// Removes every queued package, meaning every item with a Files list, and then cancels
        /// whichever upload is current.
        /// </summary>
        public void CancelAllPackageUploads ()
        {
            List<ChatMessage.Attachments> attachmentsToDelete = new List<ChatMessage.Attachments>();

            if (attachmentsToUpload != null)
                foreach (ChatMessage.Attachments attachment in attachmentsToUpload)
                    if (attachment.Files != null)
                        attachmentsToDelete.Add(attachment);

            if (attachmentsToDelete != null)
                foreach (ChatMessage.Attachments attachment in attachmentsToDelete)
                    attachmentsToUpload.Remove(attachment);

            if (CurrentAttachmentUploading != null)
            {
                CancelAttachmentUpload(CurrentAttachmentUploading);
            }
        }


        public void CancelAllPackageDownloads()
        {
            List<ChatMessage.Attachments> attachmentsToDelete = new List<ChatMessage.Attachments>();

            if (attachmentsToDownload != null)
            {
                foreach (ChatMessage.Attachments attachment in attachmentsToDownload)
                    if (attachment.Files != null)
                        attachmentsToDelete.Add(attachment);
            }

            if (attachmentsToDelete != null)
            {
                foreach (ChatMessage.Attachments attachment in attachmentsToDelete)
                    attachmentsToDownload.Remove(attachment);
            }

            if (CurrentAttachmentDownloading != null)
            {

                CancelAttachmentDownload(CurrentAttachmentDownloading);
            }
        }
        /// <summary>
        /// Removes the attachment from the upload queue in every case. The transfer is stopped, and
        /// its server folder queued for deletion, only when it is the one currently uploading. Its
        /// flags are reset, but CurrentAttachmentUploading itself is not cleared here.
        /// </summary>
        public void CancelAttachmentUpload(ChatMessage.Attachments attachment)
        {
            if (CurrentAttachmentUploading != null)
            {
                if (CurrentAttachmentUploading == attachment)
                {
                    FileUtil.CancelFTPUpload();

                    CurrentAttachmentUploading.CancelUpload = true;
                    // Moving FileNumber to Files.Count makes FinishUpload treat the package as
                    // complete, so it does not start the next file.
                    if (CurrentAttachmentUploading.MessageType == ChatMessage.Attachments.eMessageType.PACKAGE && CurrentAttachmentUploading.Files != null)
                    {
                        CurrentAttachmentUploading.FileNumber = CurrentAttachmentUploading.Files.Count;
                    }
                    CurrentAttachmentUploading.UploadProgress = 0;
                    CurrentAttachmentUploading.StartedUpload = false;

                    // Queue the attachment's own folder (the asset folder for a package) for deletion on the server
                    string[] sFolders = CurrentAttachmentUploading.UploadedFolder.Split('/');
                    // A single attachment's whole folder is kept, while a package is cut back to
                    // its first two segments so that all of its type folders are removed together.
                    // For example, "ProjectID-7/AssetID-3/GeneralMessageID-9" is queued whole, but
                    // "ProjectID-7/AssetID-42/Video" becomes "ProjectID-7/AssetID-42". Folders
                    // with fewer than two segments are not queued.
                    int iKeep = CurrentAttachmentUploading.Files == null ? sFolders.Length : 2;
                    StringBuilder sbPath = new StringBuilder();
                    if (sFolders != null && sFolders.Length >= 2)
                    {
                        for (int i = 0; i < iKeep; i++)
                        {
                            if (i > 0)
                            {
                                sbPath.Append('/');
                            }
                            sbPath.Append(sFolders[i]);
                        }
                        AddAttachmentToDeleteDirectoryQueue(sbPath.ToString());
                    }
                }
            }
            attachmentsToUpload.Remove(attachment);
        }

        /// <summary>
        /// The transfer is stopped only for the current download, and a package's FileNumber is
        /// moved to its file count so that no further file starts.
        /// </summary>
        public void CancelAttachmentDownload(ChatMessage.Attachments attachment)
        {
            if (CurrentAttachmentDownloading != null)
            {
                if (CurrentAttachmentDownloading == attachment)
                {
                    FileUtil.CancelFTPDownload();

                    CurrentAttachmentDownloading.CancelDownload = true;
                    if (CurrentAttachmentDownloading.MessageType == ChatMessage.Attachments.eMessageType.PACKAGE && CurrentAttachmentDownloading.Files != null)
                    {
                        CurrentAttachmentDownloading.FileNumber = CurrentAttachmentDownloading.Files.Count;
                    }
                    CurrentAttachmentDownloading.DownloadProgress = 0;
                    CurrentAttachmentDownloading.StartedDownload = false;
                }

                // The attachment is removed from the queue only while some download is current.
                // When nothing is downloading, the queue is left as it is.
                attachmentsToDownload.Remove(attachment);
            }
        }

        /// <summary>
        /// Empties the whole download queue and stops any running FTP download. The attachments'
        /// own flags and CurrentAttachmentDownloading are not changed.
        /// </summary>
        public void CancelAttachmentDownloads()
        {
            attachmentsToDownload.Clear();
            FileUtil.CancelFTPDownload();
        }

        public void CancelAttachmentUploads()
        {
            attachmentsToUpload.Clear();
            FileUtil.CancelFTPUpload();
        }

        /// <summary>
        /// Both progress setters require the matching current attachment to be set.
        /// </summary>
        public void SetDownloadProgress(int iProgress)
        {
            CurrentAttachmentDownloading.DownloadProgress = iProgress;
        }

        public void SetUploadProgress(int iProgress)
        {
            CurrentAttachmentUploading.UploadProgress = iProgress;
        }

        public void AddAttachmentToDeleteDirectoryQueue(String sFTPDirectory)
        {
            directoriesToDelete.Add(sFTPDirectory);
        }

        /// <summary>
        /// The flags are cleared and set again so that an attachment cancelled earlier can be
        /// queued afresh, and a package restarts from its first file.
        /// </summary>
        public void AddAttachmentToUploadQueue(Controls.MainPlayer.Dialog.Chat.ChatMessage.Attachments attachment)
        {
            attachment.CancelUpload = false;
            attachment.AwaitingUpload = true;
            attachment.StartedUpload = true;
            if (attachment.Files != null)
            {
                attachment.FileNumber = 0;
            }
            attachmentsToUpload.Add(attachment);
        }

        /// <summary>
        /// Unlike uploads, StartedDownload is not set here. The download methods set it themselves
        /// before queueing.
        /// </summary>
        public void AddAttachmentToDownloadQueue(ChatMessage.Attachments attachment)
        {
            attachment.CancelDownload = false;
            attachment.AwaitingDownload = true;
            attachmentsToDownload.Add(attachment);
        }

        /// <summary>
        /// Called when a file transfer completes. If a package still has files left, it starts the
        /// next one and keeps the package current. Otherwise it resets the progress, removes the
        /// item from the queue and clears the current upload so another item can start.
        /// </summary>
        public void FinishUpload()
        {
            if (CurrentAttachmentUploading != null)
            {
                bool bFinished = true;
                // FileNumber was already advanced by StartUploadNextAttachment, so FileNumber <
                // Count means files remain. For example, with 3 files, FileNumber is 1 after the
                // first file and 3 after the last.
                if (CurrentAttachmentUploading.Files != null && CurrentAttachmentUploading.FileNumber < CurrentAttachmentUploading.Files.Count)
                {
                    bFinished = false;
                    StartUploadNextAttachment();
                }

                if (bFinished)
                {
                    CurrentAttachmentUploading.UploadProgress = 0;
                    CurrentAttachmentUploading.StartedUpload = false;
                    attachmentsToUpload.Remove(CurrentAttachmentUploading);
                    CurrentAttachmentUploading = null;
                }
            }
        }

        /// <summary>
        /// A failure drops the whole attachment, including any remaining package files, and sets
        /// FailedUpload so the UI can show the failure.
        /// </summary>
        public void FailedUpload()
        {
            if (CurrentAttachmentUploading != null)
            {
                CurrentAttachmentUploading.UploadProgress = 0;
                CurrentAttachmentUploading.StartedUpload = false;
                attachmentsToUpload.Remove(CurrentAttachmentUploading);

                //Flagged to let user know the upload failed. Ideally this would never be a case unless FTP server isn't set up properly
                CurrentAttachmentUploading.FailedUpload = true;

                CurrentAttachmentUploading = null;
            }
        }

        /// <summary>
        /// The download counterpart of FailedUpload: the whole item is removed from the queue and
        /// flagged as failed.
        /// </summary>
        public void FailedDownload()
        {
            if (CurrentAttachmentDownloading != null)
            {
                CurrentAttachmentDownloading.DownloadProgress = 0;
                CurrentAttachmentDownloading.StartedDownload = false;
                attachmentsToDownload.Remove(CurrentAttachmentDownloading);

                //Flagged to let user know the download failed. Ideally this would never be a case unless FTP server isn't set up properly
                CurrentAttachmentDownloading.FailedDownload = true;

                CurrentAttachmentDownloading = null;
            }
        }

        /// <summary>
        /// Does the same clean-up as FailedDownload but without setting FailedDownload, so a
        /// cancelled item is not reported as failed.
        /// </summary>
        public void CancelledDownload()
        {
            if (CurrentAttachmentDownloading != null)
            {
                CurrentAttachmentDownloading.DownloadProgress = 0;
                CurrentAttachmentDownloading.StartedDownload = false;
                attachmentsToDownload.Remove(CurrentAttachmentDownloading);

                CurrentAttachmentDownloading = null;
            }
        }
    }
}
