/*
 * Message records: AnnotationMessageInfo holds one message's ID, sender, text, UTC timestamp and
 * attachment, and GeneralMessageInfo adds a project ID to these.
 */
using System;

namespace CommonControls.Code.MainPlayer.Data
{
    public class GeneralMessageInfo : AnnotationMessageInfo
    {
        public long projectID { get; set; }
    }
    public class AnnotationMessageInfo
    {
        public int messageID { get; set; }
        public int senderID { get; set; }
        public string message { get; set; }
        public string msgSender { get; set; }
        public DateTime timeStampUTC { get; set; }
        public Controls.MainPlayer.Dialog.Chat.ChatMessage.Attachments attachment { get; set; }
    }
}
