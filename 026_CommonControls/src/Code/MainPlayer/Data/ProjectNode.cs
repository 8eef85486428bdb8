/*
 * Carries the display and status data of a project item on top of the shared node fields, with
 * setters that store and notify only when the value differs. The constructor fills the attachment
 * and both custom metadata lists, so unlike other node kinds a ProjectNode never starts with those
 * null. Its unread message count is its own property, separate from the one on WorkspaceNode, so
 * code holding a BaseNode must cast to reach it.
 */
using CommonControls.Controls.MainPlayer.Dialog.Chat;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace CommonControls.Code.MainPlayer.Data
{
    public class ProjectNode : BaseNode
    {
        private System.Windows.Media.ImageSource _imgSource;
        public System.Windows.Media.ImageSource imgSource
        {
            get
            {
                return _imgSource;
            }
            set
            {
                if (object.Equals(_imgSource, value))
                {
                    return;
                }
                _imgSource = value;
                base.OnPropertyChanged("imgSource");
            }
        }
        private bool _FileNotExists;
        public bool FileNotExists
        {
            get { return _FileNotExists; }
            set
            {
                if (_FileNotExists == value)
                {
                    return;
                }
                _FileNotExists = value;
                base.OnPropertyChanged("FileNotExists");
            }
        }
        private bool _ProcessThumbnails;
        public bool ProcessThumbnails
        {
            get { return _ProcessThumbnails; }
            set
            {
                if (_ProcessThumbnails == value)
                {
                    return;
                }
                _ProcessThumbnails = value;
                base.OnPropertyChanged("ProcessThumbnails");
            }
        }

        /// <summary>
        /// Separate from BaseNode.Details, because the two strings are stored and notified
        /// independently.
        /// </summary>
        private string _Description;
        public string Description
        {
            get { return _Description; }
            set
            {
                if (string.Equals(_Description, value, StringComparison.Ordinal))
                {
                    return;
                }
                _Description = value;
                base.OnPropertyChanged("Description");
            }
        }

        private ChatMessage.Attachments _attachment;
        public ChatMessage.Attachments attachment
        {
            get
            {
                return _attachment;
            }
            set
            {
                // Compared with object.Equals, so what counts as unchanged depends on how
                // ChatMessage.Attachments defines equality.
                if (object.Equals(_attachment, value))
                {
                    return;
                }
                _attachment = value;
                base.OnPropertyChanged("attachment");
            }
        }

        private bool _NewDownload;
        public bool NewDownload
        {
            get { return _NewDownload; }
            set
            {
                if (_NewDownload == value)
                {
                    return;
                }
                _NewDownload = value;
                base.OnPropertyChanged("NewDownload");
            }
        }
        /// <summary>
        /// Has three states, so null, true and false are all distinct. Going from null to false
        /// notifies even though neither value is true.
        /// </summary>
        private bool? _CanDownload;
        public bool? CanDownload
        {
            get { return _CanDownload; }
            set
            {
                if (_CanDownload == value)
                {
                    return;
                }
                _CanDownload = value;
                base.OnPropertyChanged("CanDownload");
            }
        }

        /// <summary>
        /// Each assignment replaces a null field and so raises a notification while the object is
        /// still being built. The attachment and both lists start empty rather than null.
        /// </summary>
        public ProjectNode()
        {
            this.attachment = new ChatMessage.Attachments();
            this.listCustomMetadata = new List<CustomMetadata>();
            this.listCustomMetadataIDs = new List<int>();
        }

        private int _NumUnreadMsgs;
        public int NumUnreadMsgs
        {
            get
            {
                return _NumUnreadMsgs;
            }
            set
            {
                if (_NumUnreadMsgs == value)
                {
                    return;
                }
                _NumUnreadMsgs = value;
                base.OnPropertyChanged("NumUnreadMsgs");
            }
        }

        /// <summary>
        /// Stored as a plain int with no range check, so any value, including a negative one, is
        /// accepted.
        /// </summary>
        private int _HarvestedState;
        public int HarvestedState
        {
            get
            {
                return _HarvestedState;
            }
            set
            {
                if (_HarvestedState == value)
                {
                    return;
                }
                _HarvestedState = value;
                base.OnPropertyChanged("HarvestedState");
            }
        }

        private bool _AddedDescription;
        public bool AddedDescription
        {
            get { return _AddedDescription; }
            set
            {
                if (_AddedDescription == value)
                {
                    return;
                }
                _AddedDescription = value;
                base.OnPropertyChanged("AddedDescription");
            }
        }

        private Annotations.AnnotationTimeReference _annotationPositionReference;
        public Annotations.AnnotationTimeReference annotationPositionReference
        {
            get
            {
                return _annotationPositionReference;
            }
            set
            {
                // Uses the == operator of the annotation type rather than object.Equals, unlike
                // the other reference-typed properties here.
                if (_annotationPositionReference == value)
                {
                    return;
                }
                _annotationPositionReference = value;
                base.OnPropertyChanged("annotationPositionReference");
            }
        }

        /// <summary>
        /// Starts null, which is also the default, so assigning null to a new node raises nothing.
        /// </summary>
        private int? _environmentProfileID = null;
        public int? environmentProfileID
        {
            get { return _environmentProfileID; }
            set
            {
                if (_environmentProfileID == value)
                {
                    return;
                }
                _environmentProfileID = value;
                base.OnPropertyChanged("environmentProfileID");
            }
        }

        private JObject _qcResult;
        public JObject qcResult
        {
            get
            {
                return _qcResult;
            }
            set
            {
                // Only replacing the JObject goes through this check. Edits made inside the stored
                // object raise no notification from this property.
                if (object.Equals(_qcResult, value))
                {
                    return;
                }
                _qcResult = value;
                base.OnPropertyChanged("qcResult");
            }
        }
    }
}
