/*
 * Holds the plain data types the main player passes around: user-right flags that pack into an
 * integer bitmask, success/error results for project operations, and an annotation model whose
 * setters raise PropertyChanged only when the value really changes. An annotation can deep-copy
 * itself through a Json.NET round trip. It can produce a retimed copy for a new frame rate by
 * turning each timecode into a frame count and back again. It can also start a hidden helper
 * process that reads its input from a temporary JSON file. The rest are timing holders,
 * drawing-shape descriptions, QC report containers and message records, which carry fields and, at
 * most, create empty lists in their constructors.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows.Media;
using System.IO;
using System.Text;
using System.Diagnostics;
using IXVELIO;
using IXVELIO.Util;

namespace CommonControls.Code.MainPlayer.Data
{
    /// <summary>
    /// Thirteen independent permission flags, each mapped to one member of the
    /// CreateUser.eUserRights enum when packed into an integer.
    /// </summary>
    public class Rights
    {
        /// <summary>
        /// Starts from zero and ORs in one bit for each flag that is true, so a Rights with every
        /// flag false packs to 0. The bit position is the enum member's integer value, so an enum
        /// member with value 3 contributes 8. Two members that share a value would merge into one
        /// bit.
        /// </summary>
        public int ToBitmask()
        {
            // Shifts 1 left by the enum value. C# masks an int shift count to its low five bits,
            // so a value of 32 would produce bit 0 again rather than a new bit.
            int GetBit(CommonControls.Controls.MainPlayer.Dialog.Annotations.CreateUser.eUserRights right)
            {
                return 1 << (int)right;
            }

            // Accumulator for the OR steps below. The flags are independent, so the order of the
            // if blocks does not change the result.
            int rights = 0;
            if (ManageProjectUsersAndGroups)
            {
                rights |= GetBit(CommonControls.Controls.MainPlayer.Dialog.Annotations.CreateUser.eUserRights.MANAGE_USERS);
            }
            if (CreateProjects)
            {
                rights |= GetBit(CommonControls.Controls.MainPlayer.Dialog.Annotations.CreateUser.eUserRights.CREATE_PROJECTS);
            }
            if (MessageBoard)
            {
                rights |= GetBit(CommonControls.Controls.MainPlayer.Dialog.Annotations.CreateUser.eUserRights.MESSAGE_BOARD);
            }
            if (AnnotationMessages)
            {
                rights |= GetBit(CommonControls.Controls.MainPlayer.Dialog.Annotations.CreateUser.eUserRights.ANNOTATION_MESSAGES);
            }
            if (AnnotationDrawings)
            {
                rights |= GetBit(CommonControls.Controls.MainPlayer.Dialog.Annotations.CreateUser.eUserRights.ANNOTATION_DRAWINGS);
            }
            if (DeleteMessages)
            {
                rights |= GetBit(CommonControls.Controls.MainPlayer.Dialog.Annotations.CreateUser.eUserRights.DELETE_MESSAGES);
            }
            if (AddAttachments)
            {
                rights |= GetBit(CommonControls.Controls.MainPlayer.Dialog.Annotations.CreateUser.eUserRights.ADD_ATTACHMENTS);
            }
            if (ImportSegmentData)
            {
                rights |= GetBit(CommonControls.Controls.MainPlayer.Dialog.Annotations.CreateUser.eUserRights.IMPORT_SEGMENT_DATA);
            }
            if (EditProjects)
            {
                rights |= GetBit(CommonControls.Controls.MainPlayer.Dialog.Annotations.CreateUser.eUserRights.EDIT_PROJECTS);
            }
            if (DeleteProjects)
            {
                rights |= GetBit(CommonControls.Controls.MainPlayer.Dialog.Annotations.CreateUser.eUserRights.DELETE_PROJECTS);
            }
            if (RenameProjects)
            {
                rights |= GetBit(CommonControls.Controls.MainPlayer.Dialog.Annotations.CreateUser.eUserRights.RENAME_PROJECTS);
            }
            if (SetQCResult)
            {
                rights |= GetBit(CommonControls.Controls.MainPlayer.Dialog.Annotations.CreateUser.eUserRights.SET_QC_RESULT);
            }
            if (EditImageOrTextOverlay)
            {
                rights |= GetBit(CommonControls.Controls.MainPlayer.Dialog.Annotations.CreateUser.eUserRights.EDIT_IMAGE_OR_TEXT_OVERLAY);
            }

            // The packed rights. This value is only as stable as the enum numbering: reordering
            // eUserRights changes which bit each flag sets.
            return rights;
        }
        /// <summary>
        /// Auto-properties default to false, so a freshly constructed Rights denies everything
        /// until each flag is set.
        /// </summary>
        public bool ManageProjectUsersAndGroups { get; set; }
        public bool CreateProjects { get; set; }
        public bool MessageBoard { get; set; }
        public bool AnnotationMessages { get; set; }
        public bool AnnotationDrawings { get; set; }
        public bool DeleteMessages { get; set; }
        public bool AddAttachments { get; set; }
        public bool ImportSegmentData { get; set; }
        public bool EditProjects { get; set; }
        public bool DeleteProjects { get; set; }
        public bool RenameProjects { get; set; }
        public bool SetQCResult { get; set; }
        public bool EditImageOrTextOverlay { get; set; }
    }

    /// <summary>
    /// Adds an outcome to the inherited flags, so one object carries both the rights and whether
    /// fetching them worked. Its lower-case property names are used as they stand by anything that
    /// matches them by name.
    /// </summary>
    public class ProjectRightsResults : Rights
    {
        public bool success { get; set; }
        public string error { get; set; }
    }

    /// <summary>
    /// Shared outcome shape for the rename and delete results below: a success flag plus a message
    /// used alongside it.
    /// </summary>
    public class DefaultProjectResults
    {
        public Boolean success { get; set; }
        public String errorMessage { get; set; }
    }

    /// <summary>
    /// None of the rename and delete result types add members. They exist as separate types, so
    /// code can tell the operations apart by type while reading the same two properties.
    /// </summary>
    public class RenameProjectResult : DefaultProjectResults
    {
    }

    public class RenameWorkspaceResult : DefaultProjectResults
    {
    }

    public class RenameFolderResult : DefaultProjectResults
    {
    }

    public class DeleteProjectResult : DefaultProjectResults
    {
    }

    public class DeleteWorkspaceResult : DefaultProjectResults
    {
    }

    public class DeleteFolderResult : DefaultProjectResults
    {
    }

    /// <summary>
    /// Start/end string pairs for timecode and CTC. Annotation's constructor creates an empty
    /// instance, so a new annotation never starts with a null extendedTC.
    /// </summary>
    public class ExtendedTCDisplay
    {
        public string Timecode { get; set; }
        public string TimecodeEnd { get; set; }
        public string CTC { get; set; }
        public string CTCEnd { get; set; }
    }

    /// <summary>
    /// Pairs an observable annotation collection with a list of data detection types, so both
    /// travel together as one value.
    /// </summary>
    public class AnnotationsListWithDataDetectionTypes
    {
        public ObservableCollection<Annotation> annotations { get; set; }
        public List<Annotations.DataDetectionTypeAndGroup> dataDetectionTypes { get; set; }
    }

    // A small class to hold the annotation timings as it moves around the application
    // Both Entities/Annotation and Data Detections Annotation uses this to allow the passing of time
    //   with the class to allow the framenumbers to be calcualted later and pass back
    public class AnnotationTimings : INotifyPropertyChanged
    {
        /// <summary>
        /// Applies NonSerialized to the event's compiler-generated backing field, so formatters
        /// that honour the attribute do not try to serialize the subscribed handlers along with the
        /// timings.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Backing fields for the notifying properties below. The frames start at 0 and the strings
        /// start at null until they are assigned.
        /// </summary>
        private string _timecodeStart;
        private string _timecodeEnd;
        private string _timeStart;
        private string _timeEnd;
        private int _frameStart;
        private int _frameEnd;

        /// <summary>
        /// Each string setter compares ordinally and returns early on an equal value, including
        /// null to null. Setting the same text twice therefore raises PropertyChanged once, not
        /// twice.
        /// </summary>
        public string timecodeStart
        {
            get { return _timecodeStart; }
            set
            {
                if (string.Equals(_timecodeStart, value, StringComparison.Ordinal)) return;
                _timecodeStart = value;
                OnPropertyChanged("timecodeStart");
            }
        }

        public string timecodeEnd
        {
            get { return _timecodeEnd;}
            set
            {
                if (string.Equals(_timecodeEnd, value, StringComparison.Ordinal)) return;
                _timecodeEnd = value;
                OnPropertyChanged("timecodeEnd");
            }
        }

        public string timeStart
        {
            get { return _timeStart; }
            set
            {
                if (string.Equals(_timeStart, value, StringComparison.Ordinal)) return;
                _timeStart = value;
                OnPropertyChanged("timeStart");
            }
        }
        public string timeEnd
        {
            get { return _timeEnd; }
            set
            {
                if (string.Equals(_timeEnd, value, StringComparison.Ordinal)) return;
                _timeEnd = value;
                OnPropertyChanged("timeEnd");
            }
        }
        /// <summary>
        /// The frame setters use integer equality. Assigning 0 to a fresh instance raises nothing,
        /// because the field already holds 0.
        /// </summary>
        public int frameStart
        {
            get { return _frameStart; }
            set
            {
                if (_frameStart == value) return;
                _frameStart = value;
                OnPropertyChanged("frameStart");
            }
        }
        public int frameEnd
        {
            get { return _frameEnd; }
            set
            {
                if (_frameEnd == value) return;
                _frameEnd = value;
                OnPropertyChanged("frameEnd");
            }
        }

        /// <summary>
        /// Copies the event to a local before the null check, so a handler that unsubscribes on
        /// another thread between the check and the call cannot cause a NullReferenceException. The
        /// method is virtual, so a subclass can intercept every notification.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Observable annotation record. Every property setter below skips unchanged values before
    /// raising PropertyChanged with the property's own name, so bindings refresh only on real
    /// changes.
    /// </summary>
    public class Annotation : INotifyPropertyChanged
    {
        /// <summary>
        /// Group ID constant, fixed at 1, exposed to callers of Annotation.
        /// </summary>
        public const int DEFAULT_GROUP_ID = 1;

        private int m_iAnnotationID;
        private string m_sTimeStamp;
        private string m_sUser;
        private System.Windows.Media.Color m_Colour;
        private int m_iNumUnreadMsgs;
        private int m_iPriority;
        private bool m_bLocked;
        /// <summary>
        /// Image bytes for the thumbnail. Change detection on this field is by array reference, not
        /// by content.
        /// </summary>
        private byte[] m_thumbnail;
        private string m_thumbnailMessage;
        private bool m_requireThumbnailUpdate;
        private DataDetection m_dataDetections;
        /// <summary>
        /// Nullable so "not counted" (null) can be told apart from a count of zero.
        /// </summary>
        private int? m_countDataDetections;
        /// <summary>
        /// Nullable frame positions. null means no frame has been assigned, which is distinct from
        /// frame 0.
        /// </summary>
        private long? m_iframeNumber;
        private long? m_iframeNumber_end;
        private string m_sTimecode;
        private string m_sTimecode_end;
        private ExtendedTCDisplay m_extendedTC;
        private string m_stime;
        private string m_stime_end;
        private ANNOTATION_TYPE m_annotation_type;
        private string m_sLastMessageText;
        private CommonControls.Controls.MainPlayer.Dialog.Chat.ChatHistory m_qcMessages;
        private Annotations.AnnotationTimeReference m_positionReferenceType;

        /// <summary>
        /// Writes sJSONAssets to a new unique file under the application temp directory. It then
        /// starts the utilities executable from the application directory, hidden and at
        /// below-normal priority, passing that file's path as /outputfilename ahead of the caller's
        /// arguments. The returned Process and file path belong to the caller, who must handle
        /// output and clean up the process and the file.
        /// </summary>
        public static (System.Diagnostics.Process process, string jsonassetsfile) CreateThumbnailProcess(string sJSONAssets, string sProcessArguments)
        {
            // Asks the helper for a temp name that does not already exist, built from the temp
            // directory combined with "axUtilities", so concurrent calls do not overwrite each
            // other's input.
            string sJSONFile = FileUtil.GenerateUniqueTempFilenameWithFileExistCheck(Path.Combine(ApplicationSettings.Config.Paths.AppTempDirectory, ("axUtilities")));
            // The using block flushes and closes the file before the process starts, so the helper
            // never opens a partly written file.
            using (StreamWriter sw = new StreamWriter(sJSONFile))
            {
                sw.WriteLine(sJSONAssets);
            }

            Process process = new Process();
            StringBuilder sbProcessArguments = new StringBuilder();
            sbProcessArguments.Append(AXPlayerController.Instance(null, false, null).GenerateProductString().Replace("\"", "\"\""));

            // The file path is wrapped in quotes so a temp directory containing spaces stays one
            // argument. sProcessArguments is appended exactly as given, so the caller must quote
            // anything inside it.
            process.StartInfo.Arguments = "/outputfilename=\"" + sJSONFile + "\" " + sProcessArguments;

            process.StartInfo.FileName = ApplicationSettings.Config.Paths.ApplicationDirectory + "\\AXUtilities.exe";
            process.StartInfo.CreateNoWindow = true;
            // UseShellExecute must be false for RedirectStandardOutput and CreateNoWindow to take
            // effect.
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            process.Start();

            // PriorityClass applies to a running process, so it can only be set after Start. If
            // the helper has already exited, setting it throws.
            process.PriorityClass = ProcessPriorityClass.BelowNormal;
            // Starts asynchronous line reading of the redirected output, which keeps the pipe
            // drained so the child does not stall on a full buffer. Lines arrive through
            // OutputDataReceived.
            process.BeginOutputReadLine();

            return (process, sJSONFile);
        }

        /// <summary>
        /// These two strings start empty rather than null, unlike the other string fields, so
        /// bindings and comparisons on them begin with "".
        /// </summary>
        private string m_sControlTimeCode = "";
        private string m_sAnnotationText = "";
        /// <summary>
        /// Created up front so the drawings collection is usable without a null check on a new
        /// annotation.
        /// </summary>
        private ObservableCollection<AnnotationDrawingShape> m_annotationDrawings = new ObservableCollection<AnnotationDrawingShape>();

        public Annotation()
        {
            extendedTC = new ExtendedTCDisplay();
        }

        public enum PROJECT_OPEN_STATUS
        {
            /// <summary>
            /// Project can be opened and started
            /// </summary>
            ALLOWED = 0,

            /// <summary>
            /// Project can be opened in readonly mode, but changes will be saved and the new commet will be visible once a main centre connection is reestablished.
            /// </summary>
            CANNOT_START = 1,

            /// <summary>
            /// Project can be opened in readonly mode. No changes will be saved, so this avoids the project being then locked, as changes cannot be made
            /// </summary>
            EXPIRED = 2
        }

        /// <summary>
        /// The Description attributes carry display text for each kind. STANDARD is 0, so a new
        /// annotation is STANDARD until type is set.
        /// </summary>
        public enum ANNOTATION_TYPE
        {
            [Description("Annotations")]
            STANDARD,
            [Description("Segment Data")]
            DATA_DETECTION
        }

        /// <summary>
        /// object.Equals on arrays compares references. Assigning a new array with identical bytes
        /// still notifies; assigning the same array instance again does not.
        /// </summary>
        public byte[] thumbnail
        {
            get { return m_thumbnail; }
            set
            {
                if (Equals(m_thumbnail, value)) return;
                m_thumbnail = value;
                OnPropertyChanged("thumbnail");
            }
        }

        public string thumbnailMessage
        {
            get { return m_thumbnailMessage; }
            set
            {
                if (string.Equals(m_thumbnailMessage, value, StringComparison.Ordinal)) return;
                m_thumbnailMessage = value;
                OnPropertyChanged("thumbnailMessage");
            }
        }

        public bool requireThumbnailUpdate
        {
            get { return m_requireThumbnailUpdate; }
            set
            {
                if (m_requireThumbnailUpdate == value) return;
                m_requireThumbnailUpdate = value;
                OnPropertyChanged("requireThumbnailUpdate");
            }
        }

        public bool Locked
        {
            get { return m_bLocked; }
            set
            {
                if (m_bLocked == value) return;
                m_bLocked = value;
                OnPropertyChanged("Locked");
            }
        }
        public int AnnotationID
        {
            get { return m_iAnnotationID; }
            set
            {
                if (m_iAnnotationID == value) return;
                m_iAnnotationID = value;
                OnPropertyChanged("AnnotationID");
            }
        }
        public int NumUnreadMsgs
        {
            get { return m_iNumUnreadMsgs; }
            set
            {
                if (m_iNumUnreadMsgs == value) return;
                m_iNumUnreadMsgs = value;
                OnPropertyChanged("NumUnreadMsgs");
            }
        }
        /// <summary>
        /// Uses static object.Equals, so null to null counts as equal. Any other comparison uses
        /// DataDetection's Equals, which is reference equality because DataDetection does not
        /// override it.
        /// </summary>
        public DataDetection DataDetections
        {
            get { return m_dataDetections; }
            set
            {
                if (Equals(m_dataDetections, value)) return;
                m_dataDetections = value;
                OnPropertyChanged("DataDetections");
            }
        }
        /// <summary>
        /// The boxed nullable comparison treats null and null as equal, and compares values
        /// otherwise. For example, 5 to 5 raises nothing, while null to 0 notifies.
        /// </summary>
        public int? CountDataDetections
        {
            get { return m_countDataDetections; }
            set
            {
                if (Equals(m_countDataDetections, value)) return;
                m_countDataDetections = value;
                OnPropertyChanged("CountDataDetections");
            }
        }
        public int Priority
        {
            get { return m_iPriority; }
            set
            {
                if (m_iPriority == value) return;
                m_iPriority = value;
                OnPropertyChanged("Priority");
            }
        }
        /// <summary>
        /// The setter compares through the getter, which returns the field. Swapping in a different
        /// collection that holds the same items still notifies, while reassigning the same instance
        /// does not.
        /// </summary>
        public ObservableCollection<AnnotationDrawingShape> annotationDrawings
        {
            get { return m_annotationDrawings; }
            set
            {
                if (Equals(annotationDrawings, value)) return;
                m_annotationDrawings = value;
                OnPropertyChanged("annotationDrawings");
            }
        }
        public string user
        {
            get { return m_sUser; }
            set
            {
                if (string.Equals(m_sUser, value, StringComparison.Ordinal)) return;
                m_sUser = value;
                OnPropertyChanged("user");
            }
        }

        /// <summary>
        /// Exposed as "R,G,B" in decimal, for example "255,128,0". The Color field starts at all
        /// zeros, so the getter returns "0,0,0" until it is set. Alpha is never carried, because
        /// FromRgb makes the colour opaque.
        /// </summary>
        public string colour
        {
            get { return m_Colour.R.ToString() + "," + m_Colour.G.ToString() + "," + m_Colour.B.ToString(); }
            set
            {
                // The comparison is against the formatted text. "255, 128, 0" differs from
                // "255,128,0" as a string, so it is parsed and raises a notification even though
                // it yields the same colour.
                if (string.Equals(colour, value, StringComparison.Ordinal)) return;
                // Parts after the third are ignored. Fewer than three parts throws
                // IndexOutOfRangeException, a part above 255 throws OverflowException, and a null
                // value throws before anything changes.
                string[] colArray = value.Split(',');
                m_Colour = Color.FromRgb(Convert.ToByte(colArray[0]), Convert.ToByte(colArray[1]), Convert.ToByte(colArray[2]));
                OnPropertyChanged("colour");
            }
        }
        public string timeStamp
        {
            get { return m_sTimeStamp; }
            set
            {
                if (string.Equals(m_sTimeStamp, value, StringComparison.Ordinal)) return;
                m_sTimeStamp = value;
                OnPropertyChanged("timeStamp");
            }
        }
        /// <summary>
        /// Nullable start and end frames, compared with object.Equals, so clearing to null from a
        /// value notifies once.
        /// </summary>
        public long? frameNumber
        {
            get { return m_iframeNumber; }
            set
            {
                if (Equals(m_iframeNumber, value)) return;
                m_iframeNumber = value;
                OnPropertyChanged("frameNumber");
            }
        }
        public long? frameNumber_end
        {
            get { return m_iframeNumber_end; }
            set
            {
                if (Equals(m_iframeNumber_end, value)) return;
                m_iframeNumber_end = value;
                OnPropertyChanged("frameNumber_end");
            }
        }
        public string timecode
        {
            get { return m_sTimecode; }
            set
            {
                if (string.Equals(m_sTimecode, value, StringComparison.Ordinal)) return;
                m_sTimecode = value;
                OnPropertyChanged("timecode");
            }
        }
        public string timecode_end
        {
            get { return m_sTimecode_end; }
            set
            {
                if (string.Equals(m_sTimecode_end, value, StringComparison.Ordinal)) return;
                m_sTimecode_end = value;
                OnPropertyChanged("timecode_end");
            }
        }

        /// <summary>
        /// A replacement ExtendedTCDisplay is compared by reference. Editing the existing
        /// instance's properties raises nothing here, because ExtendedTCDisplay has no
        /// notifications of its own.
        /// </summary>
        public ExtendedTCDisplay extendedTC
        {
            get { return m_extendedTC; }
            set
            {
                if (Equals(m_extendedTC, value)) return;
                m_extendedTC = value;
                OnPropertyChanged("extendedTC");
            }
        }

        public string time
        {
            get { return m_stime; }
            set
            {
                if (string.Equals(m_stime, value, StringComparison.Ordinal)) return;
                m_stime = value;
                OnPropertyChanged("time");
            }
        }
        public string time_end
        {
            get { return m_stime_end; }
            set
            {
                if (string.Equals(m_stime_end, value, StringComparison.Ordinal)) return;
                m_stime_end = value;
                OnPropertyChanged("time_end");
            }
        }

        /// <summary>
        /// Enum equality check. Setting STANDARD on a new annotation raises nothing, because it is
        /// already the default.
        /// </summary>
        public ANNOTATION_TYPE type
        {
            get { return m_annotation_type; }
            set
            {
                if (m_annotation_type == value) return;
                m_annotation_type = value;
                OnPropertyChanged("type");
            }
        }
        public string controlTimecode
        {
            get { return m_sControlTimeCode; }
            set
            {
                if (string.Equals(m_sControlTimeCode, value, StringComparison.Ordinal)) return;
                m_sControlTimeCode = value;
                OnPropertyChanged("controlTimecode");
            }
        }
        public string lastMessageText
        {
            get { return m_sLastMessageText; }
            set
            {
                if (string.Equals(m_sLastMessageText, value, StringComparison.Ordinal)) return;
                m_sLastMessageText = value;
                OnPropertyChanged("lastMessageText");
            }
        }

        public string annotationText
        {
            get { return m_sAnnotationText; }
            set
            {
                if (string.Equals(m_sAnnotationText, value, StringComparison.Ordinal)) return;
                m_sAnnotationText = value;
                OnPropertyChanged("annotationText");
            }
        }
        public CommonControls.Controls.MainPlayer.Dialog.Chat.ChatHistory QCMessages
        {
            get { return m_qcMessages; }
            set
            {
                if (Equals(m_qcMessages, value)) return;
                m_qcMessages = value;
                OnPropertyChanged("QCMessages");
            }
        }
        /// <summary>
        /// Compared as an enum value. The event carries the property name, not the old or new
        /// value.
        /// </summary>
        public Annotations.AnnotationTimeReference positionReferenceType
        {
            get { return m_positionReferenceType; }
            set
            {
                if (m_positionReferenceType == value) return;
                m_positionReferenceType = value;
                OnPropertyChanged("positionReferenceType");
            }
        }

        #region DataDetection JSON structure

        /// <summary>
        /// Shape of the data detection JSON: a types object plus a list of strings.
        /// </summary>
        public class DataDetection
        {
            public AnnotationsXML.DataDetectionTypes dataDetectionTypes { get; set; }
            public List<string> DataDetectionList { get; set; }

            /// <summary>
            /// Any Json.NET exception, including the one raised for a null string or malformed
            /// text, is swallowed and turned into a null result. Callers must treat null as "could
            /// not read".
            /// </summary>
            public static DataDetection Deserialise(string sJSONDataDetection)
            {
                try
                {
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<DataDetection>(sJSONDataDetection);
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        #endregion DataDetection JSON structure

        //clones the annotation
        public Annotation Clone()
        {
            try
            {
                //deep copy via json
                return Newtonsoft.Json.JsonConvert.DeserializeObject<Annotation>(Newtonsoft.Json.JsonConvert.SerializeObject(this));
            }
            catch (Exception)
            {
                //ignore
                return null;
            }
        }

        // When there is a frame rate change, the timings of the annotations in the database need to be changed to be relative to the new frame rate used in the dbs
        public Annotation UpdateTimingsBasedOnFrameRate(string TimecodeOffset, double dblPreviousFPS, double dblNewFPS, bool bIsDropFrame)
        {
            // clone the original annotation
            Annotation aClonedAnnotation = Clone();

            // if the clone was successful
            if (aClonedAnnotation != null)
            {
                // convert the timecode offset to frames (using the previous frame rate)
                long llOffsetFrame = VideoMaths.ConvertTimeCodeToFrame(TimecodeOffset, dblPreviousFPS);

                // if the main timecode is not null      
                if (aClonedAnnotation.timecode != null)
                {
                    // convert the main timecode to frames (using the previous frame rate)
                    long llNewFrame_start = VideoMaths.ConvertTimeCodeToFrame(aClonedAnnotation.timecode, dblPreviousFPS);
                    // Shifts the start into the offset's frame space before rescaling. For
                    // example, a timecode that converts to 90250 frames with an offset of 90000
                    // frames leaves 250 frames, which are then rendered at dblNewFPS. A start
                    // earlier than the offset gives a negative count, which is passed on as it is.
                    llNewFrame_start -= llOffsetFrame;

                    // calculate the new timecode based on the new frames (using the new frame rate)
                    aClonedAnnotation.timecode = VideoMaths.ConvertFrameToTimecode(llNewFrame_start, dblNewFPS, bIsDropFrame);
                }

                // if the end timecode is not null      
                if (aClonedAnnotation.timecode_end != null)
                {
                    // convert the end timecode to frames (using the previous frame rate)
                    long llNewFrame_end = VideoMaths.ConvertTimeCodeToFrame(aClonedAnnotation.timecode_end, dblPreviousFPS);
                    // Same offset subtraction for the end timecode, so start and end keep their
                    // spacing in frames. The time and time_end strings below are converted without
                    // this offset.
                    llNewFrame_end -= llOffsetFrame;

                    // calculate the new timecode based on the new frames (using the new frame rate)
                    aClonedAnnotation.timecode_end = VideoMaths.ConvertFrameToTimecode(llNewFrame_end, dblNewFPS, bIsDropFrame);
                }
                    
                // if the main time is not null      
                if (aClonedAnnotation.time != null)
                {
                    // convert the main time to frames (using the previous frame rate)
                    long iTimeFrames_start = (int)VideoMaths.ConvertTimeToFrames(aClonedAnnotation.time, dblPreviousFPS);

                    // calculate the new time based on the new frames (using the new frame rate)
                    aClonedAnnotation.time = VideoMaths.ConvertFrameToTime(iTimeFrames_start, dblNewFPS, ':', ',');
                }

                // if the end time is not null      
                if (aClonedAnnotation.time_end != null)
                {
                    // convert the end time to frames (using the previous frame rate)
                    long iTimeFrames_end = (int)VideoMaths.ConvertTimeToFrames(aClonedAnnotation.time_end, dblPreviousFPS);

                    // calculate the new time based on the new frames (using the new frame rate)
                    aClonedAnnotation.time_end = VideoMaths.ConvertFrameToTime(iTimeFrames_end, dblNewFPS, ':', ',');
                }
            }

            // Returns the retimed clone, or null when Clone failed. The original annotation is
            // never modified, so the caller must store the returned object to keep the new
            // timings.
            return aClonedAnnotation;
        }

        /// <summary>
        /// Keeps PropertyChanged subscribers out of formatter serialization, mirroring
        /// AnnotationTimings.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Bundles an annotation with a message and a flag saying whether it should be added to the DB,
    /// so all three travel as one argument.
    /// </summary>
    public class AnnotationMessagesHelper
    {
        public Annotation annotation { get; set; }
        public bool addToDB { get; set; }
        public string message { get; set; }
    }

    public class QCReportAnnotation   // The following will be used for QC reports. For each main annotation we will have a list of annotation messages attached to it. 
                                      // these classes will allow the QC Report to be generated in an organised manner.
    {
        public Annotation annotation { get; set; }
        public List<string> annotationMessages { get; set; }

        /// <summary>
        /// Creates the message list up front, so report code can add messages without a null check.
        /// </summary>
        public QCReportAnnotation()
        {
            annotationMessages = new List<string>();
        }
    }

    /// <summary>
    /// Whole QC report input: the per-annotation entries plus messages that belong to no single
    /// annotation. Both lists are created empty by the constructor.
    /// </summary>
    public class QCReportData
    {
        public List<QCReportAnnotation> listQCAnnotations { get; set; }
        public List<string> generalMessages { get; set; }

        public QCReportData()
        {
            listQCAnnotations = new List<QCReportAnnotation>();
            generalMessages = new List<string>();
        }
    }

    /// <summary>
    /// One drawn element on an annotation. Its position is kept both as absolute values and as
    /// percentages, so it can be repositioned when the canvas size changes. The members are plain
    /// fields and properties with no change notifications.
    /// </summary>
    public class AnnotationDrawingShape
    {
        public enum eDrawMode
        {
            Select,
            Freehand,
            PointSequence,
            Text,
            Line,
            Rectangle,
            Ellipse,
            Arrow,
            None,
            Image
        }

        public enum eLineType
        {
            Solid,
            Dashed,
            Dotted
        }

        /// <summary>
        /// Absolute start coordinates, used alongside the percentage versions below.
        /// </summary>
        public double StartX { get; set; }       // fixed widths to update ratios - else .....
        public double StartY { get; set; }       // fixed widths to update ratios - else .....

        public double StartXPerCent { get; set; }       // new positioning to allow repopulating from canvas
        public double StartYPerCent { get; set; }       // new positioning to allow repopulating from canvas

        /// <summary>
        /// A public field that is also exposed through canvasPosition. Both read and write the same
        /// storage.
        /// </summary>
        public int m_icanvasPosition;
        public int ID;
        private System.Windows.Media.Color m_Colour;

        /// <summary>
        /// Defaults to Select, the first enum member, until a mode is set.
        /// </summary>
        public eDrawMode drawMode;

        private string m_sText;

        public string FontName;
        public int FontSize;

        public double Width;
        public double Length;
        /// <summary>
        /// Defaults to Solid, the first member of eLineType.
        /// </summary>
        public eLineType LineType;
        public double LineThickness;

        /// <summary>
        /// Size as a fraction of the canvas, paired with StartXPerCent/StartYPerCent for rebuilding
        /// the shape on a canvas of another size.
        /// </summary>
        public double WidthPerCent;
        public double HeightPerCent;

        /// <summary>
        /// For text, OriginalHeight records the canvas height the shape was made on. ScaledFontSize
        /// holds the size after scaling, while FontSize keeps the original.
        /// </summary>
        public double OriginalHeight;  // for text - original size will be the base canvas height to work out percent
        public int ScaledFontSize;     // for text - fontsize retained but adapts to scaling

        /// <summary>
        /// Plain pass-through with no validation, so null text is stored as given.
        /// </summary>
        public string Text
        {
            get { return m_sText; }
            set
            {
                m_sText = value;
            }
        }
        public int canvasPosition
        {
            get { return m_icanvasPosition; }
            set { m_icanvasPosition = value; }
        }

        /// <summary>
        /// Same "R,G,B" format and parse rules as Annotation.colour, but with no equality check or
        /// notification. A malformed string throws from the setter.
        /// </summary>
        public string colour
        {
            get { return m_Colour.R.ToString() + "," + m_Colour.G.ToString() + "," + m_Colour.B.ToString(); }
            set
            {
                string[] colArray = value.Split(',');
                m_Colour = Color.FromRgb(Convert.ToByte(colArray[0]), Convert.ToByte(colArray[1]), Convert.ToByte(colArray[2]));
            }
        }

        /// <summary>
        /// Builds a new opaque brush on every get. Each read returns a fresh instance, so reference
        /// comparisons between two reads never match.
        /// </summary>
        public System.Windows.Media.SolidColorBrush colourBrush
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(m_Colour.R, m_Colour.G, m_Colour.B));
            }
        }
    }

    /// <summary>
    /// An annotation ID paired with its priority value, used as a standalone record.
    /// </summary>
    public class AnnotationPriority
    {
        public int AnnotationID { get; set; }
        public int Priority { get; set; }

    }

    #region Messages
    /// <summary>
    /// Outgoing message record. MessageID is nullable, so a message can be sent without an ID, and
    /// ChatUsers lists its recipients.
    /// </summary>
    public class AnnotationMessagesToSend
    {
        public int? MessageID { get; set; }
        public string MessageText { get; set; }
        public int UserID { get; set; }
        public string DateTimeStamp { get; set; }
        public int AnnotationID { get; set; } 
        public List<CommonControls.Controls.MainPlayer.Dialog.Chat.IndividualContact> ChatUsers { get; set; }
    }

    /// <summary>
    /// Base for message lists. The constructor creates an empty list, so derived lists never start
    /// with null messages.
    /// </summary>
    public class IAMessagesList
    {
        public List<Message> messages { get; set; }
        public IAMessagesList()
        {
            messages = new List<Message>();
        }
        /// <summary>
        /// Describes one attachment: the file name, its type, a properties string, a base64
        /// thumbnail, and both an uploaded and a downloaded path.
        /// </summary>
        public class Attachment
        {
            public string filename { get; set; }
            public CommonControls.Controls.MainPlayer.Dialog.Chat.ChatMessage.Attachments.eAttachmentType attachmentType { get; set; }
            public string properties { get; set; }
            public string thumbnailBase64Encoded { get; set; }
            public string uploadedPath { get; set; }
            public string downloadedPath { get; set; }
        }
        /// <summary>
        /// A single message with its sender's name and ID. The timestamp is a DateTime whose name
        /// says UTC; the type itself does not force the Kind.
        /// </summary>
        public class Message
        {
            public int messageID { get; set; }
            public string message { get; set; }
            public Attachment attachment { get; set; }
            public string msgSender { get; set; }
            public int senderID { get; set; }
            public DateTime timeStampUTC { get; set; }
        }
    }

    /// <summary>
    /// The empty constructor still runs the base constructor, so messages is initialised.
    /// annotationID is a long, matching AnnotationMessagesToLoad.AnnotationID.
    /// </summary>
    public class IAAnnotationMessagesListByID: IAMessagesList
    {
        public IAAnnotationMessagesListByID()
        {
        }

        public long annotationID { get; set; }
    }

    /// <summary>
    /// The same pattern keyed by project. projectID is a long here, while
    /// GeneralMessagesToLoad.ProjectID is an int.
    /// </summary>
    public class IAGeneralMessagesListByID : IAMessagesList
    {
        public IAGeneralMessagesListByID()
        {
        }

        public long projectID { get; set; }
    }

    /// <summary>
    /// Load request for general messages, scoped by an int project ID.
    /// </summary>
    public class GeneralMessagesToLoad : MessagesToLoad
    {
        public int ProjectID { get; set; }
    }

    /// <summary>
    /// Load request for one annotation's messages, scoped by a long annotation ID.
    /// </summary>
    public class AnnotationMessagesToLoad : MessagesToLoad
    {
        public long AnnotationID { get; set; }
    }

    /// <summary>
    /// Fields shared by both load requests: the requesting user's ID and the sender and receiver
    /// strings.
    /// </summary>
    public class MessagesToLoad
    {
        public int UserID { get; set; }
        public string Sender { get; set; }
        public string Receiver { get; set; }
    }

    #endregion Messages
}
