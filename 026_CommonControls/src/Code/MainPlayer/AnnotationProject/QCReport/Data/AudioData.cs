using System;
using System.Collections.Generic;
using IXVELIO.Object;

namespace CommonControls.Code.MainPlayer.AnnotationProject.QCReport.Data {
    /// <summary>
    /// Adds channel layouts and a loudness result on top of the asset's audio metadata.
    /// ChannelLayouts starts as an empty list.
    /// </summary>
    public class AudioData : CommonControls.Code.MainPlayer.Data.AssetMetadata.Audio {
        /// <summary>
        /// Tracks used - without files
        /// </summary>
        private List<ChannelLayout> channelLayouts;

        /// <summary>
        /// Loudness result data for an asset
        /// </summary>
        private LoudnessInfo.LoudnessResult loudnessResult;

        /// <summary>
        /// Default constructor
        /// </summary>
        public AudioData() {
            // Uses the setter, so "ChannelLayouts" is raised during construction. Any setup in the
            // base constructor runs before this line.
            this.ChannelLayouts = new List<ChannelLayout>();
        }

        /// <summary>
        /// Tracks used - without files
        /// </summary>
        public List<ChannelLayout> ChannelLayouts {
            get => this.channelLayouts;
            set {
                // Reference comparison only: edits made to the existing list are not announced.
                if (Object.Equals(this.channelLayouts, value)) {
                    return; // No change
                }

                this.channelLayouts = value;
                this.OnPropertyChanged("ChannelLayouts"); // Change notification
            }
        }

        /// <summary>
        /// Loudness result data for an asset
        /// </summary>
        public LoudnessInfo.LoudnessResult LoudnessResult {
            get => loudnessResult;
            set {
                // Unless LoudnessResult overrides Equals, a new result object with the same values
                // still counts as a change.
                if (Object.Equals(this.loudnessResult, value)) {
                    return; // No change
                }

                this.loudnessResult = value;
                this.OnPropertyChanged("LoudnessResult"); // Change notification
            }
        }

        /// <summary>
        /// Single channel of audio
        /// </summary>
        public class ChannelLayout : ObjectWithApplyDefaultValue {
            /// <summary>
            /// Channel position
            /// </summary>
            /// <example>L or R</example>
            private string channelPosition;

            /// <summary>
            /// Channel position
            /// </summary>
            /// <example>L or R</example>
            public string ChannelPosition {
                get => channelPosition;
                set {
                    // Ordinal comparison, so "l" and "L" are treated as different channel
                    // positions.
                    if (String.Equals(this.channelPosition, value, StringComparison.Ordinal)) {
                        return; // No change
                    }

                    this.channelPosition = value;
                    this.OnPropertyChanged("ChannelPosition"); // Change notification
                }
            }
        }
    }
}
