using System;
using IXVELIO.Object;

namespace CommonControls.Code.MainPlayer.AnnotationProject.QCReport.Data {
    /// <summary>
    /// Adds file extension and size to the base video metadata.
    /// </summary>
    public class VideoData : CommonControls.Code.MainPlayer.Data.AssetMetadata.Video {
        /// <summary>
        /// File extension (with dot)
        /// </summary>
        private string fileExtension;

        /// <summary>
        /// File size in bytes
        /// </summary>
        private long? fileSize;

        /// <summary>
        /// File extension (with dot)
        /// </summary>
        public string extension {
            get => fileExtension;
            set {
                // Ordinal comparison, so ".MP4" and ".mp4" count as different values.
                if (String.Equals(this.fileExtension, value, StringComparison.Ordinal)) {
                    return; // No change
                }

                this.fileExtension = value;
                this.OnPropertyChanged("extension"); // Change notification
            }
        }

        /// <summary>
        /// File size in bytes
        /// </summary>
        public long? file_size {
            // null means the size is unknown, which is different from a size of zero bytes.
            get => fileSize;
            set {
                // Nullable.Equals treats two nulls as equal, so setting null over null does not
                // notify. Setting null over any value, or a value over null, does notify.
                if (Nullable.Equals(this.fileSize, value)) {
                    return; // No change
                }

                this.fileSize = value;
                this.OnPropertyChanged("file_size"); // Change notification
            }
        }
    }
}
