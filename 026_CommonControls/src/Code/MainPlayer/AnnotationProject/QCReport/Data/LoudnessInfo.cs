/*
 * Describes a report's loudness measurements as a list of LoudnessResult entries. Each entry pairs
 * a description and a speaker configuration string with the profile used and the measured
 * LoudnessMeasurementResult. LoudnessMeaurementProfileDetails captures the profile as a name,
 * LoudnessProfile units and parameters, and a Dolby dialogue intelligence flag. No constructor is
 * defined, so LoudnessResults and every nested reference start null and must be assigned before
 * items are added.
 */
using CommonControls.Code.MainPlayer.AudioLoudnessManager;
using static CommonControls.Code.MainPlayer.Data.AXPlayerWrapper;
using IXVELIO.Object;
using System.Collections.Generic;

namespace CommonControls.Code.MainPlayer.AnnotationProject.QCReport.Data
{
    public class LoudnessInfo : ObjectWithApplyDefaultValue
    {
        /// <summary>
        /// A notifying container for the profile settings attached to one result. Its name and
        /// parameters stay null until set, and the flag stays false.
        /// </summary>
        public class LoudnessMeaurementProfileDetails : ObjectWithApplyDefaultValue
        {
            private string name;
            public string Name
            {
                get => name;
                set
                {
                    if (string.Equals(name, value))
                        return;

                    name = value;
                    OnPropertyChanged(nameof(Name));
                }
            }

            private LoudnessProfile.Units units;
            public LoudnessProfile.Units Units
            {
                get => units;
                set
                {
                    // Compared with static Equals, which falls back to the Units type's own
                    // Equals. Assigning an equal value raises nothing.
                    if (Equals(units, value))
                        return;

                    units = value;
                    OnPropertyChanged(nameof(Units));
                }
            }

            private bool isDolbyDialogueIntelligence;
            public bool IsDolbyDialogueIntelligence
            {
                get => isDolbyDialogueIntelligence;
                set
                {
                    // A plain bool comparison; the flag defaults to false.
                    if (isDolbyDialogueIntelligence == value)
                        return;

                    isDolbyDialogueIntelligence = value;
                    OnPropertyChanged(nameof(IsDolbyDialogueIntelligence));
                }
            }

            private LoudnessProfile.Parameters parameters;
            public LoudnessProfile.Parameters Parameters
            {
                get => parameters;
                set
                {
                    // Unless LoudnessProfile.Parameters overrides Equals, this is a reference
                    // comparison, so changing the existing Parameters object in place raises no
                    // notification here.
                    if (Equals(parameters, value))
                        return;

                    parameters = value;
                    OnPropertyChanged(nameof(Parameters));
                }
            }
        }

        public class LoudnessResult : ObjectWithApplyDefaultValue
        {
            private string description;
            public string Description
            {
                get => description;
                set
                {
                    if (string.Equals(description, value))
                        return;

                    description = value;
                    OnPropertyChanged(nameof(Description));
                }
            }

            /// <summary>
            /// Holds the profile object itself. Changes made inside it call OnPropertyChanged on
            /// that profile object, not on this result's Profile property.
            /// </summary>
            private LoudnessMeaurementProfileDetails profile;
            public LoudnessMeaurementProfileDetails Profile
            {
                get => profile;
                set
                {
                    if (Equals(profile, value))
                        return;

                    profile = value;
                    OnPropertyChanged(nameof(Profile));
                }
            }

            private string speakerConfig;
            public string SpeakerConfig
            {
                get => speakerConfig;
                set
                {
                    if (string.Equals(speakerConfig, value))
                        return;

                    speakerConfig = value;
                    OnPropertyChanged(nameof(SpeakerConfig));
                }
            }

            /// <summary>
            /// Null until assigned; it is replaced as a whole and never merged.
            /// </summary>
            private LoudnessMeasurementResult result;
            public LoudnessMeasurementResult Result
            {
                get => result;
                set
                {
                    if (Equals(result, value))
                        return;

                    result = value;
                    OnPropertyChanged(nameof(Result));
                }
            }
        }

        /// <summary>
        /// Null until assigned, because no constructor creates it; callers must set a list before
        /// adding results.
        /// </summary>
        private List<LoudnessResult> loudnessResults;
        public List<LoudnessResult> LoudnessResults
        {
            get => loudnessResults;
            set
            {
                if (Equals(loudnessResults, value))
                    return;

                loudnessResults = value;
                OnPropertyChanged(nameof(LoudnessResults));
            }
        }
    }
}
