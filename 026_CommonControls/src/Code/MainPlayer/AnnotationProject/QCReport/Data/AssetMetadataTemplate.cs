/*
 * Flattens a metadata validation template into one list of per-property results that a QC report
 * can hold. Create first walks the template's general validator, then each indexed video, audio,
 * subtitle, external subtitle and timecode validator. PrepareValidation turns every entry of each
 * validator into a Validation with a path, a pass flag and copied error messages. The resulting
 * TemplateData is stored through the Template property, which calls OnPropertyChanged only when a
 * different instance is assigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXVELIO.DataTypeHandle;

namespace CommonControls.Code.MainPlayer.AnnotationProject.QCReport.Data
{
    public class AssetMetadataTemplate : IXVELIO.Object.ObjectWithApplyDefaultValue
    {
        public class TemplateData
        {
            public class Validation
            {
                /// <summary>
                /// A slash-separated path made of a section prefix plus the validator's
                /// propertyPath. For the second audio track, the path begins with
                /// "AudioInfo/AudioData[1]/" and the property path follows.
                /// </summary>
                public string DataPath { get; set; }
                public bool IsPassed { get; set; }
                /// <summary>
                /// Filled by ToList, which builds a new list, so later changes to the validator's
                /// own message collection do not reach it.
                /// </summary>
                public List<string> ErrorMsg { get; set; }
            }

            public string Description { get; set; }
            public List<Validation> Validations { get; set; }

            /// <summary>
            /// Appends one Validation per entry in validator.validators to the caller's list,
            /// keeping that order. A null validator or an empty collection adds nothing, and
            /// nothing is removed or deduplicated.
            /// </summary>
            static void PrepareValidation<T>(List<Validation> validations, IXVELIO.Validations.ClassValidator<T> validator, string dataPathPrefix)
            {
                if (validator == null || validator.validators.IsNullOrEmpty())
                    return;

                foreach (var v in validator.validators)
                {
                    var validation = new Validation();
                    validation.DataPath = dataPathPrefix + v.propertyPath;
                    validation.IsPassed = v.isValid;
                    validation.ErrorMsg = v.errMsgs.ToList();

                    validations.Add(validation);
                }
            }

            /// <summary>
            /// Returns null for a null template and also when any step throws, so callers get
            /// either a complete TemplateData or null, never a partial one.
            /// </summary>
            public static TemplateData Create(AssetMetadataValidations.Template template)
            {
                if (template == null)
                    return null;

                try
                {
                    var templateData = new TemplateData();
                    templateData.Description = template.description;

                    var validations = new List<Validation>();

                    // General validations come first and use an unindexed prefix. The sections
                    // below follow in a fixed order: videos, audios, captions, external subtitles,
                    // timecodes.
                    PrepareValidation(validations, template.general, "GeneralInfo/");

                    var videos = template.videos;
                    var audios = template.audios;
                    var captions = template.subtitles;
                    var externalSubtitles = template.externalSubtitles;
                    var timecodes = template.timecodes;

                    // The index i is zero-based and goes into the path, so the third video
                    // validator's entries get the prefix "VideoInfo/VideoData[2]/".
                    if(!videos.IsNullOrEmpty())
                    {
                        for(int i = 0; i < videos.Count; i++)
                        {
                            var v = videos[i];
                            PrepareValidation(validations, v, $"VideoInfo/VideoData[{i}]/");
                        }
                    }

                    if (!audios.IsNullOrEmpty())
                    {
                        for (int i = 0; i < audios.Count; i++)
                        {
                            var v = audios[i];
                            PrepareValidation(validations, v, $"AudioInfo/AudioData[{i}]/");
                        }
                    }

                    // template.subtitles is written under CaptionsInfo/CaptionData, while
                    // externalSubtitles below goes under SubtitlesInfo/SubtitleData. These are the
                    // same section names as ProjectData's CaptionsInfo and SubtitlesInfo
                    // properties.
                    if (!captions.IsNullOrEmpty())
                    {
                        for (int i = 0; i < captions.Count; i++)
                        {
                            var v = captions[i];
                            PrepareValidation(validations, v, $"CaptionsInfo/CaptionData[{i}]/");
                        }
                    }

                    if (!externalSubtitles.IsNullOrEmpty())
                    {
                        for (int i = 0; i < externalSubtitles.Count; i++)
                        {
                            var v = externalSubtitles[i];
                            PrepareValidation(validations, v, $"SubtitlesInfo/SubtitleData[{i}]/");
                        }
                    }

                    if(!timecodes.IsNullOrEmpty())
                    {
                        for (int i = 0; i < timecodes.Count; i++)
                        {
                            var v = timecodes[i];
                            PrepareValidation(validations, v, $"TimecodeInfo/TimecodeData[{i}]/");
                        }
                    }

                    templateData.Validations = validations;

                    return templateData;
                }
                catch(Exception)
                {
                    return null;
                }
            }
        }

        private TemplateData template;
        public TemplateData Template
        {
            get => template;
            // TemplateData has no Equals override, so this compares references: assigning a new
            // instance with identical content still calls OnPropertyChanged.
            set
            {
                if (Equals(template, value))
                    return;

                template = value;
                OnPropertyChanged(nameof(Template));
            }
        }
    }
}
