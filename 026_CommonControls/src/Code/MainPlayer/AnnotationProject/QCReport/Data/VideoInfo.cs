using System;
using System.Collections.Generic;
using IXVELIO.Object;

namespace CommonControls.Code.MainPlayer.AnnotationProject.QCReport.Data {
    /// <summary>
    /// Holds one entry per video, and Videos starts as an empty list rather than null.
    /// </summary>
    public class VideoInfo : ObjectWithApplyDefaultValue {
        /// <summary>
        /// Information about multiple videos
        /// </summary>
        private List<VideoData> videos;

        /// <summary>
        /// Default constructor
        /// </summary>
        public VideoInfo() {
            // Goes through the setter, so the constructor itself raises a "Videos" notification
            // before any listener can be attached.
            this.Videos = new List<VideoData>();
        }

        /// <summary>
        /// Information about multiple videos
        /// </summary>
        public List<VideoData> Videos {
            get { return this.videos; }
            set {
                // Reference comparison: changes made inside the current list are not reported,
                // only assigning a different list instance is.
                if (Object.Equals(this.videos, value)) {
                    return; // No change
                }

                this.videos = value;
                this.OnPropertyChanged("Videos"); // Change notification
            }
        }
    }
}
