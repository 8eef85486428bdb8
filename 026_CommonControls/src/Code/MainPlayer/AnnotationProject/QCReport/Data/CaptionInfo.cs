using System;
using System.Collections.Generic;
using IXVELIO.Object;

namespace CommonControls.Code.MainPlayer.AnnotationProject.QCReport.Data {
    /// <summary>
    /// Adds nothing to the base Subtitle type. It exists so the report data has its own caption
    /// type.
    /// </summary>
    public class CaptionData : CommonControls.Code.MainPlayer.Data.AssetMetadata.Subtitle {
        /// <summary>
        /// Default constructor
        /// </summary>
        public CaptionData() {

        }
    }

    /// <summary>
    /// Holds the asset's caption tracks. Captions starts as an empty list rather than null.
    /// </summary>
    public class CaptionsInfo : ObjectWithApplyDefaultValue {
        /// <summary>
        /// Information about multiple captions
        /// </summary>
        private List<CaptionData> captions;

        /// <summary>
        /// Default constructor
        /// </summary>
        public CaptionsInfo() {
            this.Captions = new List<CaptionData>();
        }

        /// <summary>
        /// Information about multiple captions
        /// </summary>
        public List<CaptionData> Captions {
            get { return this.captions; }
            set {
                // Reference comparison: adding captions to the existing list raises no
                // notification.
                if (Object.Equals(this.captions, value)) {
                    return; // No change
                }

                this.captions = value;
                this.OnPropertyChanged("Captions"); // Change notification
            }
        }
    }
}
