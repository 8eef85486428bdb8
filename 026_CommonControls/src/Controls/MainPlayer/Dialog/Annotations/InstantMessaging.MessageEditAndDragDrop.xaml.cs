/*
 * Edits, deletes, copies, pastes and drag-drops chat messages and their attachments in the
 * annotations chat panel. It also starts timecode recalculation and thumbnail refreshes for
 * annotations. Editing swaps a message's text block for a text box: EndEditMessage closes the
 * previous pair and rolls the current pair into the previous slots, then StartEditMessage opens
 * the current one, so each edit ends the last before starting. Deletes, drops and pastes end in
 * shared helpers: DeleteMessage(int) clears the database, the in-memory history and the FTP
 * folder, while drops and pastes end in AddAttachment or DropAttachments. Message boxes appear
 * only when the controller reports GUI mode; otherwise confirmations count as Yes and errors stay
 * silent.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Xceed.Wpf.AvalonDock.Layout;
using System.Windows.Media.Imaging;
using System.Data;
using System.Drawing.Imaging;
using System.ComponentModel;
using Newtonsoft.Json;

using CommonControls.Controls.MainPlayer.Dialog.Chat;

using CommonControls.Code.MainPlayer;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.Database;
using IXVELIO.Util;


using System.Windows.Threading;
using Xceed.Wpf.AvalonDock;
using Xceed.Wpf.AvalonDock.Controls;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    public partial class InstantMessaging : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Shows the text box of the message chosen for editing in place of its text block. It
        /// relies on currentEditTextBlock and currentEditTextBox being set beforehand; when they
        /// are null only the editMessage flag changes.
        /// </summary>
        private void StartEditMessage()
        {
            editMessage = true;

            //Disable the display mode
            if (currentEditTextBlock != null)
            {
                currentEditTextBlock.Visibility = Visibility.Hidden;
            }

            //Enable the edit mode
            if (currentEditTextBox != null)
            {
                // Removing before adding keeps exactly one KeyUp subscription even when the same
                // text box is edited again and again; without it each edit would add another
                // handler and one Return press would send the update several times.
                currentEditTextBox.KeyUp -= CurrentEditTextBox_KeyUp;
                currentEditTextBox.KeyUp += CurrentEditTextBox_KeyUp;

                currentEditTextBox.Visibility = Visibility.Visible;
                // Focus lets the user type at once and press Return or Escape, which
                // CurrentEditTextBox_KeyUp listens for.
                currentEditTextBox.Focus();
            }
        }
        /// <summary>
        /// Closes the previous edit, not the current one: the prev controls are hidden or shown
        /// first and then overwritten with the current pair, so the next call closes whatever
        /// StartEditMessage opened in between.
        /// </summary>
        private void EndEditMessage()
        {
            editMessage = false;

            if (prevEditTextBox != null)
            {
                prevEditTextBox.Visibility = Visibility.Hidden;
            }

            if (prevEditTextBlock != null)
            {
                prevEditTextBlock.Visibility = Visibility.Visible;
            }

            // Shifting current into prev is what lets a later EndEditMessage close this edit; a
            // second call with no new current pair acts on the same controls again, which is
            // harmless since it only sets visibility.
            prevEditTextBox = currentEditTextBox;
            prevEditTextBlock = currentEditTextBlock;
        }
        /// <summary>
        /// Reached from the Edit menu entry; ending first keeps at most one message in edit mode at
        /// a time.
        /// </summary>
        private void EditMessage()
        {
            //End ongoing edit mode
            EndEditMessage();

            //Start new edit mode
            StartEditMessage();
        }
        /// <summary>
        /// Saves edited text for the given message ID through the annotations layer, which also
        /// marks the message unread. Edit mode is closed before the update, so the text box
        /// disappears even when the update then fails.
        /// </summary>
        private void EditMessage(string sMessage, int iMessageID)
        {
            //End ongoing edit mode
            EndEditMessage();

            UpdateMessageResult result = axPlayerController.annotations.UpdateMessageAndSetAsUnread(iMessageID, sMessage);
            // On failure the result's error text is formatted into a localized message; outside
            // GUI mode the failure passes without any notice.
            if (result.success == false)
            {
                if(AXPlayerController.Instance().isGUIMode())
                    MessageBox.Show(string.Format(resources.Strings.CouldNotUpdateMessage, result.errorMsg), Code.MainPlayer.ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Return saves the text box content for the message that opened the context menu; Escape
        /// leaves edit mode without saving. Every other key is ignored so typing goes on normally.
        /// </summary>
        private void CurrentEditTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Return)
            {
                if(currentContextMenuChatMessage != null)
                {
                    // id.Value is read without a HasValue check, so this path relies on the
                    // context menu message already having a database id.
                    int iMessageID = currentContextMenuChatMessage.id.Value;
                    
                    TextBox textBox = sender as TextBox;
                    if(textBox != null)
                    {
                        EditMessage(textBox.Text, iMessageID);
                    }
                }
            }
            else if(e.Key == Key.Escape)
            {
                EndEditMessage();
            }
        }

        /// <summary>
        /// Deletes either all selected attachments, after one shared confirmation, or, when none
        /// are selected, the message under the context menu. Answering No in the attachment branch
        /// still falls through to Search, while in the single-message branch it returns before
        /// reaching it.
        /// </summary>
        private void DeleteMessage()
        {
            if (chatCtrl.SelectedAttachments != null && chatCtrl.SelectedAttachments.Count > 0)
            {
                // Defaulting to Yes means that outside GUI mode the deletion goes ahead without
                // asking.
                MessageBoxResult result = MessageBoxResult.Yes;

                if(AXPlayerController.Instance().isGUIMode())
                    result = MessageBox.Show(resources.Strings.DeleteAttachments, "", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);

                if (result == MessageBoxResult.Yes)
                {
                    DeleteMessages(chatCtrl.SelectedAttachments);
                    // Clearing the selection stops a following Delete key press from aiming at
                    // attachments that were just removed.
                    chatCtrl.SelectedAttachments = null;
                }
            }
            else
            {
                // Both the context menu message and its id are dereferenced here without checks.
                int iMessageID = currentContextMenuChatMessage.id.Value;

                MessageBoxResult result = MessageBoxResult.Yes;

                if(AXPlayerController.Instance().isGUIMode())
                    result = MessageBox.Show(String.Format("Are you sure to delete the message \"{0}\"?", currentContextMenuChatMessage.messageText), "Delete message", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);

                if(result != MessageBoxResult.Yes)
                    return;

                DeleteMessage(iMessageID);
            }

            //Update the attachment thumbnails
            chatCtrl.Search();
        }
        /// <summary>
        /// Removes one message in three layers: the database row first, then any running transfer
        /// of its attachment together with the in-memory history entry, and last the uploaded
        /// folder on the FTP server. The folder is queued for deletion only when an FTP address is
        /// set and no other message points at the same uploaded path.
        /// </summary>
        private void DeleteMessage(int iMessageID)
        { 
            cPostGresDatabase postGres = cPostGresDatabase.Instance();
            postGres.Messages_DeleteMessage(iMessageID);

            ChatMessage message = m_ChatHistory.GetMessage(iMessageID);
            if (message != null)
            {
                // Any upload or download still running for the attachment is cancelled before the
                // message leaves the history.
                axPlayerController.annotations.CancelAttachmentUpload(message.attachment);
                axPlayerController.annotations.CancelAttachmentDownload(message.attachment);

                m_ChatHistory.DeleteMessage(iMessageID);
                // Raising the change for chatMessages lets bindings on the history's message list
                // redraw after the removal.
                m_ChatHistory.OnPropertyChanged("chatMessages");

                //Delete the attachments from FTP
                if(message.attachment != null && axPlayerController.annotations.FTPIPAddress != null)
                {
                    // This message's own row is already deleted, so the check can only match other
                    // messages; when another message shares the uploaded path, the folder on the
                    // server is kept.
                    if(postGres.Messages_FTPUploadedLocationExistsInAnotherMessage(iMessageID, message.attachment.UploadedPath) == false)
                    {
                        try
                        {
                            // Path.GetDirectoryName is given backslashes and the result is turned
                            // back to forward slashes, e.g. "a/b/file.png" becomes "a/b"; the
                            // whole folder is queued, not just the file, and a malformed path is
                            // silently skipped.
                            string sFTPDir = Path.GetDirectoryName(message.attachment.UploadedPath.Replace('/', '\\')).Replace('\\', '/');
                            axPlayerController.annotations.AddAttachmentToDeleteDirectoryQueue(sFTPDir);
                        }
                        catch(Exception)
                        {
                            //ignore any exception related to Path.GetDirectoryName
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Which target gets deleted is decided inside DeleteMessage() from the current attachment
        /// selection.
        /// </summary>
        private void menuItemDeleteMessage_Click(object sender, RoutedEventArgs e)
        {
            DeleteMessage();
        }

        /// <summary>
        /// Opens edit mode for the text box pair already stored as current by the context menu
        /// setup.
        /// </summary>
        private void menuItemEditMessage_Click(object sender, RoutedEventArgs e)
        {
            EditMessage();
        }

        /// <summary>
        /// Adds a chat message's attachment to the current project as an annotation asset. It works
        /// only from a file that an earlier download left on disk, and otherwise asks the user to
        /// download first.
        /// </summary>
        private void menuItemProject_Click(object sender, RoutedEventArgs e)
        {
            //If the attachment does not exist return
            if (currentContextMenuChatMessage == null) return;

            // Both guards return silently, with no message shown, when there is no usable message
            // id.
            if (currentContextMenuChatMessage.id.HasValue == false) return;

            int id = currentContextMenuChatMessage.id.Value;

            //Check if the chat message exists
            ChatMessage msg = m_ChatHistory.GetMessage(id);
            if(msg != null)
            {
                //If the file has been downloaded from previous retrieval
                string downloadedPath = GetDownloadedPath(id);
                // A stored path is not enough; the file must still exist on disk before an asset
                // package is built from it.
                if(downloadedPath != null && File.Exists(downloadedPath) == true)
                {
                    AssetPackage assetPackage = axPlayerController.GetAssetPackageByOpenAssetControlForProject(false, downloadedPath, false, false);
                    axPlayerController.annotations.AddAnnotationToProject(assetPackage);
                }
                else
                {
                    if(AXPlayerController.Instance().isGUIMode())
                        MessageBox.Show(resources.Strings.FileNotExistDownloadFirst, "", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        /// <summary>
        /// Sets the drag cursor over the grid. Users without attachment rights get None, project
        /// tree nodes (a BaseNode collection) get Move, and chat messages get Move only when the
        /// first one's attachment is of GENERAL type. Any other data gets None but is left
        /// unhandled so other handlers can still react.
        /// </summary>
        private void Grid_DragOver(object sender, DragEventArgs e)
        {
            // With no logged-in user this rights check is skipped and the data-type rules decide
            // alone.
            if(axPlayerController.annotations.loggedInUser != null && CreateUser.CanAddAttachments(axPlayerController.annotations.loggedInUser.rights) == false)
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;

                return;
            }

            if (e.Data.GetDataPresent(typeof(ObservableCollection<BaseNode>)))
            {
                ObservableCollection<BaseNode> nodes = e.Data.GetData(typeof(ObservableCollection<BaseNode>)) as ObservableCollection<BaseNode>;
                if (nodes != null)
                {
                    e.Effects = DragDropEffects.Move;
                }
                else
                {
                    e.Effects = DragDropEffects.None;
                }

                e.Handled = true;

                return;
            }
            else if (e.Data.GetDataPresent(typeof(ObservableCollection<ChatMessage>)))
            {
                ObservableCollection<ChatMessage> nodes = e.Data.GetData(typeof(ObservableCollection<ChatMessage>)) as ObservableCollection<ChatMessage>;

                // Only the first dragged message decides; e.g. a GENERAL attachment followed by an
                // ANNOTATION one still shows Move.
                if (nodes != null & nodes[0].attachment.MessageType == ChatMessage.Attachments.eMessageType.GENERAL)
                {
                    e.Effects = DragDropEffects.Move;
                }
                else
                {
                    e.Effects = DragDropEffects.None;
                }

                e.Handled = true;

                return;
            }

            e.Effects = DragDropEffects.None;
        }

        /// <summary>
        /// Applies the same rules as Grid_DragOver to the chat control, so both drop targets show
        /// the same cursor for the same data.
        /// </summary>
        private void Chat_DragOver(object sender, DragEventArgs e)
        {
            if (axPlayerController.annotations.loggedInUser != null && CreateUser.CanAddAttachments(axPlayerController.annotations.loggedInUser.rights) == false)
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;

                return;
            }

            if (e.Data.GetDataPresent(typeof(ObservableCollection<BaseNode>)))
            {
                ObservableCollection<BaseNode> nodes = e.Data.GetData(typeof(ObservableCollection<BaseNode>)) as ObservableCollection<BaseNode>;
                if (nodes != null)
                {
                    e.Effects = DragDropEffects.Move;
                }
                else
                {
                    e.Effects = DragDropEffects.None;
                }

                e.Handled = true;

                return;
            }
            else if (e.Data.GetDataPresent(typeof(ObservableCollection<ChatMessage>)))
            {
                ObservableCollection<ChatMessage> nodes = e.Data.GetData(typeof(ObservableCollection<ChatMessage>)) as ObservableCollection<ChatMessage>;

                if (nodes != null & nodes[0].attachment.MessageType == ChatMessage.Attachments.eMessageType.GENERAL)
                {
                    e.Effects = DragDropEffects.Move;
                }
                else
                {
                    e.Effects = DragDropEffects.None;
                }

                e.Handled = true;

                return;
            }

            e.Effects = DragDropEffects.None;
        }

        /// <summary>
        /// Looks up the project behind a tree node, then its personal-project details, and raises
        /// the annotations event that adds that project's assets to annotation messages. A null
        /// node or a missing lookup result at any step ends it without notice.
        /// </summary>
        private void SendNodesToAttachment(ProjectNode node)
        {
            if (node != null)
            {
                cPostGresDatabase postgres = cPostGresDatabase.Instance();
                
                ProjectDetails projDet = PersonalProjectDetails.GetProjectDetails(node.ID, postgres);
                if (projDet != null)
                {
                    PersonalProjectDetails personalProject = PersonalProjectDetails.GetPersonalProjectDetails(projDet, postgres);
                    if (personalProject != null)
                    {
                        axPlayerController.annotations.OnAddAssetToAnnotationMessages(new CommonControls.Code.MainPlayer.Data.Annotations.AddAssetToAnnotationMessagesEventArgs{ Asset = personalProject.assets });
                    }
                }
            }
        }

        /// <summary>
        /// Turns a drop into attachments. Project nodes are resolved to asset files through the
        /// database and only the files found on disk are attached; dropped chat messages are
        /// re-attached through DropAttachments. Both paths stop when no FTP address is set, showing
        /// a notice in GUI mode.
        /// </summary>
        private void Chat_Drop(object sender, DragEventArgs e)
        {
            // Effects start as None, so an early return for missing FTP settings reports no drop
            // back to the drag source.
            e.Effects = DragDropEffects.None;
            
            //If the ScrollViewer contains AssetControl
            if (e.Data.GetDataPresent(typeof(ObservableCollection<BaseNode>)))
            {
                if(axPlayerController.annotations.FTPIPAddress == null)
                {
                    if(AXPlayerController.Instance().isGUIMode())
                        MessageBox.Show(resources.Strings.NoFTPSettingsUpload, "", MessageBoxButton.OK, MessageBoxImage.Information);

                    return;
                }

                ObservableCollection<BaseNode> nodes = e.Data.GetData(typeof(ObservableCollection<BaseNode>)) as ObservableCollection<BaseNode>;
                if (nodes != null && nodes.Count > 0 && axPlayerController.annotations.loggedInUser != null)
                {
                    // The query is keyed by the dropped node IDs together with the logged-in
                    // user's ID.
                    List<int> lstIds = nodes.Select(x => x.ID).ToList();
                    cPostGresDatabase postGres = cPostGresDatabase.Instance();
                    DataTable dtAssets = postGres.Project_GetProjectAssets(lstIds, axPlayerController.annotations.loggedInUser.ID);

                    if (dtAssets != null &&
                        dtAssets.Rows != null &&
                        dtAssets.Rows.Count > 0)
                    {
                        Dictionary<string, string> dictAssets = new Dictionary<string, string>();
                        foreach (DataRow row in dtAssets.Rows)
                        {
                            // Keyed by asset name, so when two rows share a name only the later
                            // row's settings survive.
                            dictAssets[row["name"].ToString()] = row["asset_settings"].ToString();
                        }

                        List<string> lstNotExisting = new List<string>();
                        List<string> lstExisting = new List<string>();
                        // FilesExist sorts the assets into the two lists; only existing files are
                        // attached, and nothing is attached when it returns false.
                        if (axPlayerController.annotations.FilesExist(lstNotExisting, lstExisting, dictAssets))
                        {
                            AddAttachment(lstExisting.ToArray(), false);
                        }
                    }
                }

                e.Handled = true;

                return;
            }
            else if (e.Data.GetDataPresent(typeof(ObservableCollection<ChatMessage>)))
            {
                if (axPlayerController.annotations.FTPIPAddress == null)
                {
                    if(AXPlayerController.Instance().isGUIMode())
                        MessageBox.Show(resources.Strings.NoFTPSettingsUpload, "", MessageBoxButton.OK, MessageBoxImage.Information);

                    return;
                }

                ObservableCollection<ChatMessage> nodes = e.Data.GetData(typeof(ObservableCollection<ChatMessage>)) as ObservableCollection<ChatMessage>;
                if (nodes != null)
                {
                    DropAttachments(nodes);
                }

                e.Handled = true;
            }
        }

        /// <summary>
        /// Same drop handling as Chat_Drop, wired to the grid as drop target.
        /// </summary>
        private void Grid_Drop(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;
            
            //If the ScrollViewer contains AssetControl
            if (e.Data.GetDataPresent(typeof(ObservableCollection<BaseNode>)) )
            {
                if(axPlayerController.annotations.FTPIPAddress == null)
                {
                    if(AXPlayerController.Instance().isGUIMode())
                        MessageBox.Show(resources.Strings.NoFTPSettingsUpload, "", MessageBoxButton.OK, MessageBoxImage.Information);

                    return;
                }

                ObservableCollection<BaseNode> nodes = e.Data.GetData(typeof(ObservableCollection<BaseNode>)) as ObservableCollection<BaseNode>;
                if (nodes != null && nodes.Count > 0 && axPlayerController.annotations.loggedInUser != null)
                {
                    List<int> lstIds = nodes.Select(x => x.ID).ToList();
                    cPostGresDatabase postGres = cPostGresDatabase.Instance();
                    DataTable dtAssets = postGres.Project_GetProjectAssets(lstIds, axPlayerController.annotations.loggedInUser.ID);

                    if (dtAssets != null &&
                        dtAssets.Rows != null &&
                        dtAssets.Rows.Count > 0)
                    {
                        Dictionary<string, string> dictAssets = new Dictionary<string, string>();
                        foreach (DataRow row in dtAssets.Rows)
                        {
                            dictAssets[row["name"].ToString()] = row["asset_settings"].ToString();
                        }

                        List<string> lstNotExisting = new List<string>();
                        List<string> lstExisting = new List<string>();
                        if (axPlayerController.annotations.FilesExist(lstNotExisting, lstExisting, dictAssets))
                        {
                            AddAttachment(lstExisting.ToArray(), false);
                        }
                    }
                }

                e.Handled = true;
                return;
            }
            else if (e.Data.GetDataPresent(typeof(ObservableCollection<ChatMessage>)))
            {
                if (axPlayerController.annotations.FTPIPAddress == null)
                {
                    if(AXPlayerController.Instance().isGUIMode())
                        MessageBox.Show(resources.Strings.NoFTPSettingsUpload, "", MessageBoxButton.OK, MessageBoxImage.Information);

                    return;
                }

                ObservableCollection<ChatMessage> nodes = e.Data.GetData(typeof(ObservableCollection<ChatMessage>)) as ObservableCollection<ChatMessage>;
                if (nodes != null)
                {
                    DropAttachments(nodes);
                }

                e.Handled = true;
            }
        }

        /// <summary>
        /// Allows pasting only for a logged-in user with attachment rights, and only when the
        /// internal attachment clipboard holds messages or the system clipboard has files, a bitmap
        /// or text. With no logged-in user the result is always false.
        /// </summary>
        private bool CanPasteFromClipboard()
        {
            IDataObject iData = Clipboard.GetDataObject();

            bool bEmptyClipboard = true;
            if (axPlayerController.annotations.ClipboardEmpty() == false)
            {
                bEmptyClipboard = false;
            }

            if (axPlayerController.annotations.loggedInUser != null && CreateUser.CanAddAttachments(axPlayerController.annotations.loggedInUser.rights) == true)
            {
                // The internal clipboard is checked first; the system clipboard formats are
                // queried only when it is empty.
                if (bEmptyClipboard == false || iData.GetDataPresent(DataFormats.FileDrop) || iData.GetDataPresent(DataFormats.Bitmap) || iData.GetDataPresent(DataFormats.Text))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Saves a pasted bitmap as a temporary PNG, builds a 128x72 thumbnail and a properties
        /// text, and passes everything to AddAttachment as an ANNOTATION image marked to be deleted
        /// after upload. Without an FTP address nothing is created.
        /// </summary>
        private void SendBitmapAsAttachment(BitmapSource bmpSource)
        {
            if (axPlayerController.annotations.FTPIPAddress == null) return;

            //Generate an unique file name in TEMP path
            String tmpFile = Path.GetTempFileName() + ".png";

            //WPF bitmap to PNG stream
            PngBitmapEncoder png_encoder = new PngBitmapEncoder();
            png_encoder.Frames.Add(BitmapFrame.Create(bmpSource));

            MemoryStream streamPngBitmap = new MemoryStream();
            png_encoder.Save(streamPngBitmap);
            // Rewinding lets the Bitmap constructor read the PNG from its start; left at the end,
            // the stream would give it nothing to read.
            streamPngBitmap.Seek(0, SeekOrigin.Begin);

            //PNG stream to .NET Bitmap, then save a PNG file
            System.Drawing.Bitmap bmpPNG = new System.Drawing.Bitmap(streamPngBitmap);
            // The System.Drawing bitmap is what ImageHelper resizes, and saving it writes the
            // full-size image to the temp file.
            bmpPNG.Save(tmpFile, ImageFormat.Png);

            //Copy a small png to ByteAttachment
            System.Drawing.Bitmap smallBmp = ImageHelper.ResizeImage(bmpPNG, new System.Drawing.Size(128, 72));
            byte[] smallPngBytes = ImageHelper.ConvertBMPToPNG(smallBmp);

            string fileSize;

            DateTime date = DateTime.Now.ToUniversalTime();
            string time = date.ToString("HH-mm-ss");
            string dateTime = date.ToString("MM-dd-yyyy") + " " + time;

            StringBuilder fileproperties = new StringBuilder();

            // Size is read from the saved file, so it is the PNG on disk;
            // ConvertDigitalUnitsFromBytes turns the byte count into a readable unit.
            long size = new FileInfo(tmpFile).Length;

            // Set FileName
            fileproperties.AppendLine("File = " + Path.GetFileName(tmpFile));

            // Set FileSize
            fileSize = Maths.ConvertDigitalUnitsFromBytes(size);
            // Properties end up as two lines, "File = name" and then "Filesize = size", with no
            // trailing line break.
            fileproperties.Append("Filesize = " + fileSize);

            //Send it to Attachment
            ChatMessage.Attachments attach = new ChatMessage.Attachments
            {
                MessageType = ChatMessage.Attachments.eMessageType.ANNOTATION,
                Filename = Path.GetFileName(tmpFile),
                DownloadedPath = tmpFile,
                AttachmentType = ChatMessage.Attachments.eAttachmentType.IMAGE,
                Properties = fileproperties.ToString(),
                thumbnail = ImageHelper.GetBitmapFromByteArray(smallPngBytes),
                thumbnailBytes = smallPngBytes,
                DeleteAfterUpload = true
            };

            // DeleteAfterUpload marks the temp file for removal once it has been uploaded.
            AddAttachment(attach, false);
        }

        /// <summary>
        /// Puts the context-menu message's text on the clipboard when it has no attachment; in
        /// every other case, including no context-menu message, the selected attachments go to the
        /// internal attachment clipboard. The system clipboard is cleared first either way.
        /// </summary>
        private void Copy()
        {
            Clipboard.Clear();

            if (currentContextMenuChatMessage != null && currentContextMenuChatMessage.attachment == null)
            {
                Clipboard.SetDataObject(currentContextMenuChatMessage.messageText);
            }
            else
            {
                //Copy the attachments into the clipboard
                axPlayerController.annotations.CopyAttachmentsToClipboard(chatCtrl.SelectedAttachments);
            }
        }
        private void menuItemCopy_Click(object sender, RoutedEventArgs e)
        {
            Copy();
        }

        /// <summary>
        /// Tries formats in a fixed order: file drop, bitmap, text, and only then the internal
        /// attachment clipboard. E.g. a clipboard holding both files and text attaches the files
        /// and ignores the text.
        /// </summary>
        private void Paste()
        {
            IDataObject iData = Clipboard.GetDataObject();

            if (CanPasteFromClipboard())
            {
                if (iData.GetDataPresent(DataFormats.FileDrop))
                {
                    string[] filenames = iData.GetData(DataFormats.FileDrop) as string[];
                    if (filenames != null && filenames.Length > 0)
                    {
                        AddAttachment(filenames, false);
                    }
                }
                else if (iData.GetDataPresent(DataFormats.Bitmap))
                {
                    BitmapSource bmpSource = iData.GetData(DataFormats.Bitmap) as BitmapSource;

                    if (bmpSource != null)
                    {
                        SendBitmapAsAttachment(bmpSource);
                    }
                }
                else if (iData.GetDataPresent(DataFormats.Text))
                {
                    // Paste with string
                    string text = iData.GetData(DataFormats.UnicodeText) as string;

                    if (text != null)
                    {
                        // Focus is cleared and then given back to the entry box, so the appended
                        // text is shown with the caret after it.
                        Keyboard.ClearFocus();

                        if (chatCtrl.MessageEntry != null)
                        {
                            chatCtrl.MessageEntry.Text += text;

                            //Focus Textbox and set Caretindex to the last index
                            chatCtrl.MessageEntry.Focus();
                            // Caret at Text.Length lands after the pasted text; e.g. "Hi" plus "
                            // there" gives index 8.
                            chatCtrl.MessageEntry.CaretIndex = chatCtrl.MessageEntry.Text.Length;
                        }
                    }
                }
                else if (axPlayerController.annotations.ClipboardEmpty() == false)
                {
                    // Messages stored earlier by Copy() are re-attached the same way as dropped
                    // chat messages.
                    ObservableCollection<ChatMessage> attachments = axPlayerController.annotations.ClipboardAttachments;
                    DropAttachments(attachments);
                }
            }
        }
        private void menuItemPaste_Click(object sender, RoutedEventArgs e)
        {
            Paste();
        }

        /// <summary>
        /// Handles Ctrl+V, Ctrl+C and Delete before the chat controls see them. Both Ctrl shortcuts
        /// are gated on CanPasteFromClipboard, so Ctrl+C does nothing when pasting would not be
        /// allowed. Delete acts only on selected attachments, and not while the message entry box
        /// has focus, so text editing keeps its own Delete.
        /// </summary>
        private void ChatControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                if (CanPasteFromClipboard() == true)
                {
                    if (e.Key == Key.V)
                    {
                        Paste();
                        // Marking the key handled keeps it from reaching controls further along
                        // the route.
                        e.Handled = true;
                    }
                    else if (e.Key == Key.C)
                    {
                        Copy();
                        e.Handled = true;
                    }
                }
            }
            else if (Keyboard.IsKeyDown(Key.Delete))
            {
                //Delete at least 1 attachment selected
                if (chatCtrl.SelectedAttachments == null || chatCtrl.SelectedAttachments.Count == 0)
                    return;
                
                //Not If the message entry has focused
                if (chatCtrl.MessageEntry.IsFocused)
                {
                    return;
                }

                DeleteMessage();
                e.Handled = true;
            }
        }

        #region Timecode Calculation

        /// <summary>
        /// Refreshes the timecodes shown in the annotation tabs through UpdateAnnotationsTimes.
        /// </summary>
        private void ShowTCInAnnotationTabs()
        {
            UpdateAnnotationsTimes();
        }

        /// <summary>
        /// Get new DB connections for worker threads
        /// </summary>
        private AnnotationsDBHelper SetThreadsDBConnections()
        {
            // The four values start empty and are filled by reference from the shared connection
            // settings; a new helper built from them gives the worker thread its own connection.
            string serverIP = "";
            string portNumber = "";
            string database = "";
            string password = "";
            cPostGresDatabase.GetDBConnection(ref serverIP, ref portNumber, ref database, ref password);

            return new AnnotationsDBHelper(true, serverIP, portNumber, database, password);
        }

        /// <summary>
        /// Starts a background pass in FRAME_TO_TC mode after showing the wait message. The worker
        /// gets a two-item list, mode first and DB helper second, as its argument.
        /// </summary>
        private void menuItemRecalculateTCFromFrame_Click(object sender, RoutedEventArgs e)
        {
            DisplayWaitMessage = true;

            BackgroundWorker BGWorker = new BackgroundWorker();
            AnnotationsDBHelper annotationDBHelper = SetThreadsDBConnections();
            BGWorker.DoWork += BackgroundWorkerRecalculateAnnotationTabs_DoWork;
            var args = new List<object>();
            args.Add(eRecalculateMode.FRAME_TO_TC);
            args.Add(annotationDBHelper);
            BGWorker.RunWorkerAsync(args);
        }

        /// <summary>
        /// Same as the handler above but in TC_TO_FRAME mode, with the same argument order.
        /// </summary>
        private void menuItemRecalculateFrameFromTC_Click(object sender, RoutedEventArgs e)
        {
            DisplayWaitMessage = true;

            BackgroundWorker BGWorker = new BackgroundWorker();
            AnnotationsDBHelper annotationDBHelper = SetThreadsDBConnections();
            BGWorker.DoWork += BackgroundWorkerRecalculateAnnotationTabs_DoWork;
            var args = new List<object>();
            args.Add(eRecalculateMode.TC_TO_FRAME);
            args.Add(annotationDBHelper);
            BGWorker.RunWorkerAsync(args);
        }

        #endregion

        #region Annotations Thumbnails

        /// <summary>
        /// Forces one annotation's thumbnail to be rebuilt. It clears the cached image on the menu
        /// item's data, on the matching item in the bound list and on the controller's annotation,
        /// then queues the ID for redrawing. The Handled check keeps a routed event from running
        /// this twice.
        /// </summary>
        private void RefreshThisThumbnail_Click(object sender, RoutedEventArgs e)
        {
            if (e.Handled)
                return;
            e.Handled = true;
            ProjectAnnotation selectedProjectAnnotation = null;

            if (sender is MenuItem mi)
            {
                selectedProjectAnnotation = mi.DataContext as ProjectAnnotation;
            }
            else if(sender is FrameworkElement fe)
            {
                selectedProjectAnnotation = fe.DataContext as ProjectAnnotation;
            }

            //first update the selected item itself
            if (selectedProjectAnnotation == null)
                return;
            selectedProjectAnnotation.ThumbnailData = null;

            //secondly, update the UI bound list for updates, sothat this ListBoxItem is refreshed with the new ThumbnailData
            if (projectAnnotations != null)
            {
                // The list item may be a different object from the menu's DataContext, so it is
                // matched by annotationID.
                var uiSelectedProjectAnnotation = projectAnnotations.FirstOrDefault(pa => pa.annotationID == selectedProjectAnnotation.annotationID);
                if (uiSelectedProjectAnnotation != null)
                    uiSelectedProjectAnnotation.ThumbnailData = null;
            }

            //and finally, set it to refresh this current Annotation
            var anno = axPlayerController.annotations?.annotations?.FirstOrDefault(a => a.AnnotationID == selectedProjectAnnotation.annotationID);
            if (anno != null && axPlayerController.annotations.annotationDrawing != null)
            {
                anno.thumbnail = null;
                // An ID already queued is not added again; otherwise it is first taken off the
                // failed and unavailable lists so the redraw is attempted anew.
                if (!axPlayerController.annotations.annotationDrawing.AnnotationIDsRequireThumbnailUpdate
                        .Contains(anno.AnnotationID))
                {
                    if (CommonControls.Code.MainPlayer.Data.Annotations.m_FailedThumbnailAnnotationID.Contains(anno.AnnotationID))
                        CommonControls.Code.MainPlayer.Data.Annotations.m_FailedThumbnailAnnotationID.Remove(anno.AnnotationID);
                    if (CommonControls.Code.MainPlayer.Data.Annotations.m_UnavailableThumbnailAnnotationID.Contains(anno.AnnotationID))
                        CommonControls.Code.MainPlayer.Data.Annotations.m_UnavailableThumbnailAnnotationID.Remove(anno.AnnotationID);

                    axPlayerController.annotations.annotationDrawing.AnnotationIDsRequireThumbnailUpdate
                        .Add(anno.AnnotationID);
                }
            }
        }

        /// <summary>
        /// The null-conditional call does nothing when no annotations object is loaded.
        /// </summary>
        private void RefreshAllThumbnails_Click(object sender, RoutedEventArgs e)
        {
            if (e.Handled)
                return;
            e.Handled = true;

            axPlayerController.annotations?.ForceRefreshAllAnnotationThumbnails();

            return;
        }

        #endregion
        /// <summary>
        /// For each annotation with a timecode, converts it to a frame number using the
        /// controller's frame rate and drop-frame setting, and stores it when it differs. An
        /// annotation without a timecode but with a frame gets its timecode filled from that frame
        /// instead; annotations with neither are left alone.
        /// </summary>
        private List<Annotation> RecalculateFramesFromTimecode()
        {
            var unchanged = new List<Annotation>();
            foreach (var annotation in axPlayerController.annotations.annotations)
            {
                string tc = annotation.timecode;
                if (!string.IsNullOrEmpty(tc))
                {
                    var frame = VideoMaths.ConvertTimeCodeToFrame(tc, axPlayerController.FrameRate, axPlayerController.isDropFrame);
                    if (frame != annotation.frameNumber)
                    {
                        annotation.frameNumber = frame;
                    }
                }
                else if (annotation.frameNumber != null)
                {
                    // The frame is known to be set here, so Value is read directly to build the
                    // timecode string.
                    string timeCode = axPlayerController.GetCurrentTimecodeString(annotation.frameNumber.Value, false);
                    annotation.timecode = timeCode;
                }
            }

            return unchanged;
        }

    }
}
