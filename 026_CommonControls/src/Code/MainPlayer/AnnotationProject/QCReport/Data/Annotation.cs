using System;
using System.Collections.Generic;
using IXVELIO.Object;

namespace CommonControls.Code.MainPlayer.AnnotationProject.QCReport.Data {
    /// <summary>
    /// Annotation inside the document
    /// </summary>
    public class Annotation : ObjectWithApplyDefaultValue {
        /// <summary>
        /// Start position in the format provided by the video player
        /// </summary>
        private PositionData startAt;

        /// <summary>
        /// End position in the format provided by the video player
        /// </summary>
        private PositionData endAt;

        /// <summary>
        /// Duration of the section in the format provided by the video player
        /// </summary>
        private PositionData duration;

        /// <summary>
        /// Position reference type
        /// </summary>
        private CommonControls.Code.MainPlayer.Data.Annotations.AnnotationTimeReference positionReferenceType;

        /// <summary>
        /// Type of the annotation
        /// </summary>
        private CommonControls.Code.MainPlayer.Data.Annotation.ANNOTATION_TYPE type;

        /// <summary>
        /// Information about the target of the selection
        /// </summary>
        private CommonControls.Code.MainPlayer.Data.Annotation.DataDetection segmentData;

        /// <summary>
        /// Priority of the annotation
        /// </summary>
        private int priority;

        /// <summary>
        /// Thumbnail image of annotation
        /// </summary>
        private byte[] thumbnail;

        /// <summary>
        /// Messages tied to the annotation
        /// </summary>
        private List<Message> messages;

        /// <summary>
        /// Default constructor
        /// </summary>
        public Annotation() {
            // Messages starts as an empty list, so readers can enumerate it without a null check
            // unless someone later assigns null.
            this.Messages = new List<Message>();
        }

        /// <summary>
        /// Start position in the format provided by the video player
        /// </summary>
        public PositionData StartAt {
            get { return this.startAt; }
            set {
                // PositionData is a class, so this compares references unless it overrides Equals.
                // Changing FrameNo or Time on the current instance does not notify here, only the
                // nested object notifies.
                if (Object.Equals(this.startAt, value)) {
                    return;
                }

                this.startAt = value;
                this.OnPropertyChanged("StartAt"); // Change notification
            }
        }

        /// <summary>
        /// End position in the format provided by the video player
        /// </summary>
        public PositionData EndAt {
            get { return this.endAt; }
            set {
                if (Object.Equals(this.endAt, value)) {
                    return;
                }

                this.endAt = value;
                this.OnPropertyChanged("EndAt"); // Change notification
            }
        }

        /// <summary>
        /// Duration of the section in the format provided by the video player
        /// </summary>
        public PositionData Duration {
            // Duration is stored separately and is never computed from StartAt and EndAt here, so
            // it is up to the code that sets these values to keep the three consistent.
            get { return this.duration; }
            set {
                if (Object.Equals(this.duration, value)) {
                    return;
                }

                this.duration = value;
                this.OnPropertyChanged("Duration"); // Change notification
            }
        }

        /// <summary>
        /// Position reference type
        /// </summary>
        public CommonControls.Code.MainPlayer.Data.Annotations.AnnotationTimeReference PositionReferenceType {
            get { return this.positionReferenceType; }
            set {
                // Plain == on the enum, so only a different numeric value counts as a change.
                if (this.positionReferenceType == value) {
                    return;
                }

                this.positionReferenceType = value;
                this.OnPropertyChanged("PositionReferenceType"); // Change notification
            }
        }

        /// <summary>
        /// Type of the annotation
        /// </summary>
        public CommonControls.Code.MainPlayer.Data.Annotation.ANNOTATION_TYPE Type {
            get { return this.type; }
            set {
                if (this.type == value) {
                    return;
                }

                this.type = value;
                this.OnPropertyChanged("Type"); // Change notification
            }
        }

        /// <summary>
        /// Information about the target of the selection
        /// </summary>
        public CommonControls.Code.MainPlayer.Data.Annotation.DataDetection SegmentData {
            get { return this.segmentData; }
            set {
                if (Object.Equals(this.segmentData, value)) {
                    return;
                }

                this.segmentData = value;
                this.OnPropertyChanged("SegmentData"); // Change notification
            }
        }

        /// <summary>
        /// Priority of the annotation
        /// </summary>
        public int Priority {
            get { return this.priority; }
            set {
                if (this.priority == value) {
                    return;
                }

                this.priority = value;
                this.OnPropertyChanged("Priority"); // Change notification
            }
        }

        /// <summary>
        /// Thumbnail image of annotation
        /// </summary>
        public byte[] Thumbnail {
            get { return this.thumbnail; }
            set {
                // Object.Equals on a byte array compares references, so a new array with identical
                // bytes still notifies and rebinds the thumbnail.
                if (Object.Equals(this.thumbnail, value)) {
                    return;
                }

                // The array is kept by reference, so writing into the caller's array changes the
                // thumbnail without a notification.
                this.thumbnail = value;
                this.OnPropertyChanged("Thumbnail"); // Change notification
            }
        }

        /// <summary>
        /// Messages tied to the annotation
        /// </summary>
        public List<Message> Messages {
            get { return this.messages; }
            set {
                // Same reference rule as the other lists: adding messages to the existing list
                // raises no "Messages" notification.
                if (Object.Equals(this.messages, value)) {
                    return;
                }

                this.messages = value;
                this.OnPropertyChanged("Messages"); // Change notification
            }
        }

        /// <summary>
        /// Position data
        /// </summary>
        public class PositionData : ObjectWithApplyDefaultValue {
            /// <summary>
            /// Frame number
            /// </summary>
            private long frameNo;

            /// <summary>
            /// Return time in seconds
            /// </summary>
            private double time;

            /// <summary>
            /// Timecode
            /// </summary>
            private string timecode;

            /// <summary>
            /// Frame number
            /// </summary>
            public long FrameNo {
                get { return this.frameNo; }
                set {
                    if (this.frameNo == value) {
                        return;
                    }

                    this.frameNo = value;
                    this.OnPropertyChanged("FrameNo"); // Change notification
                }
            }

            /// <summary>
            /// Return time in seconds
            /// </summary>
            public double Time {
                get { return this.time; }
                set {
                    // Exact double comparison. A NaN value is never equal to itself, so assigning
                    // NaN again notifies each time.
                    if (this.time == value) {
                        return;
                    }

                    this.time = value;
                    this.OnPropertyChanged("Time"); // Change notification
                }
            }

            /// <summary>
            /// Timecode
            /// </summary>
            public string Timecode {
                get { return this.timecode; }
                set {
                    // Ordinal comparison, so timecodes with the same frame but different
                    // separators or padding count as different.
                    if (String.Equals(this.timecode, value, StringComparison.Ordinal)) {
                        return;
                    }

                    this.timecode = value;
                    this.OnPropertyChanged("Timecode"); // Change notification
                }
            }
        }

        /// <summary>
        /// Message data
        /// </summary>
        public class Message : ObjectWithApplyDefaultValue {
            /// <summary>
            /// Message text
            /// </summary>
            public string Text;
        }
    }
}
