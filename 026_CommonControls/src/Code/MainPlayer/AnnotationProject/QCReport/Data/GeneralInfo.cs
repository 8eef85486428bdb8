using System;
using static CommonControls.Code.MainPlayer.Data.AssetMetadata;
using IXVELIO.Object;

namespace CommonControls.Code.MainPlayer.AnnotationProject.QCReport.Data {
    /// <summary>
    /// Asset general info
    /// </summary>
    public class GeneralInfo : ObjectWithApplyDefaultValue {
        /// <summary>
        /// Used codec
        /// </summary>
        private string codecName;

        /// <summary>
        /// Width in pixels
        /// </summary>
        private long displayWidth;

        /// <summary>
        /// Height in pixels
        /// </summary>
        private long displayHeight;

        /// <summary>
        /// Frames per second
        /// </summary>
        private double frameRate;

        /// <summary>
        /// Display aspect ratio as a fraction
        /// </summary>
        private double displayAspect;

        /// <summary>
        /// Scan mode
        /// </summary>
        private Video.ScanMode scanMode;

        /// <summary>
        /// Drop frame mode
        /// </summary>
        private Timecode.DropFrameMode dropFrame;

        /// <summary>
        /// Drop frame mode is supported
        /// </summary>
        private bool supportsDropFrame;

        /// <summary>
        /// Data with general video summary
        /// </summary>
        private General generalSummary;

        /// <summary>
        /// Used codec
        /// </summary>
        public string codec {
            // The lower-case property names follow their serialized names. The string passed to
            // OnPropertyChanged must keep matching each name, or bindings stop refreshing.
            get => codecName;
            set {
                if (String.Equals(this.codecName, value, StringComparison.Ordinal)) {
                    return; // No change
                }

                this.codecName = value;
                this.OnPropertyChanged("codec"); // Change notification
            }
        }

        /// <summary>
        /// Width in pixels
        /// </summary>
        public long display_width {
            get => displayWidth;
            set {
                // Width and height have no range check, so zero or negative values are stored as
                // given.
                if (this.displayWidth == value) {
                    return; // No change
                }

                this.displayWidth = value;
                this.OnPropertyChanged("display_width"); // Change notification
            }
        }

        /// <summary>
        /// Height in pixels
        /// </summary>
        public long display_height {
            get => displayHeight;
            set {
                if (this.displayHeight == value) {
                    return; // No change
                }

                this.displayHeight = value;
                this.OnPropertyChanged("display_height"); // Change notification
            }
        }

        /// <summary>
        /// Frames per second
        /// </summary>
        public double frame_rate {
            get => frameRate;
            set {
                // Exact double comparison. A rate that comes out slightly different after a
                // calculation notifies even though it displays the same, and NaN notifies every
                // time.
                if (this.frameRate == value) {
                    return; // No change
                }

                this.frameRate = value;
                this.OnPropertyChanged("frame_rate"); // Change notification
            }
        }

        /// <summary>
        /// Display aspect ratio as a fraction
        /// </summary>
        public double display_aspect {
            get => displayAspect;
            set {
                // display_aspect is stored independently and never derived from display_width and
                // display_height. For example, 1920×1080 would give about 1.778, but nothing here
                // enforces that.
                if (this.displayAspect == value) {
                    return; // No change
                }

                this.displayAspect = value;
                this.OnPropertyChanged("display_aspect"); // Change notification
            }
        }

        /// <summary>
        /// Scan mode
        /// </summary>
        public Video.ScanMode scan_mode {
            get => scanMode;
            set {
                if (this.scanMode == value) {
                    return; // No change
                }

                this.scanMode = value;
                this.OnPropertyChanged("scan_mode"); // Change notification
            }
        }

        /// <summary>
        /// Drop frame mode
        /// </summary>
        public Timecode.DropFrameMode drop_frame {
            get => dropFrame;
            set {
                // drop_frame and support_drop_frame are set independently. Nothing here stops a
                // drop-frame mode being set while support_drop_frame is false.
                if (this.dropFrame == value) {
                    return; // No change
                }

                this.dropFrame = value;
                this.OnPropertyChanged("drop_frame"); // Change notification
            }
        }

        /// <summary>
        /// Drop frame mode is supported
        /// </summary>
        public bool support_drop_frame {
            get => supportsDropFrame;
            set {
                if (this.supportsDropFrame == value) {
                    return; // No change
                }

                this.supportsDropFrame = value;
                this.OnPropertyChanged("support_drop_frame"); // Change notification
            }
        }

        /// <summary>
        /// Data with general video summary
        /// </summary>
        public General GeneralSummary {
            get => generalSummary;
            set {
                // Reference or overridden-Equals comparison on General, so changes inside the
                // current summary object are not reported here.
                if (Object.Equals(this.generalSummary, value)) {
                    return; // No change
                }

                this.generalSummary = value;
                this.OnPropertyChanged("GeneralSummary"); // Change notification
            }
        }
    }
}
