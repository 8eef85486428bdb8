/*
 * Nested parameter and result types that the player controller service exchanges when opening
 * files, image-sequence folders and environment profiles. Information.Create walks an AssetPackage
 * and records each referenced directory or file with its measured size. OpenFileProjectParams
 * raises a property-change notification from each setter, but only when the new value differs from
 * the stored one. The remaining classes are plain carriers of success flags, optional error codes
 * and payloads. None of these types shares state with another.
 */
using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.EnvironmentManager.Profiles.Data;
using IXVELIO.DataTypeHandle;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace CommonControls.Code.MainPlayer.WebSocket.Services {
    public partial class AXPlayerControllerService : IAXPlayerControllerService {
        public partial class WampOpenFileResult {
            public partial class OpenedAssetPackageData{
                public partial class Information {

                    /// <summary>
                    /// One measured asset: its path and the size value returned for that path.
                    /// </summary>
                    public class AssetInfo {
                        public AssetInfo() { 
                        }

                        public string Path { get; set; }
                        public long Size { get; set; }
                    }

                    /// <summary>
                    /// Builds the asset listing for a package. Image-sequence packages yield
                    /// directory entries in Dirs; other packages yield file entries in Files. An
                    /// entry is added only when the size lookup returns a value, so unreadable
                    /// paths are dropped silently rather than failing the call.
                    /// </summary>
                    public static Information Create(AssetPackage assetPackage) {
                        Information rs = new Information();

                        // The two branches are exclusive, so an image-sequence package never
                        // reports videos, audio or subtitles, even if those lists are populated.
                        if (assetPackage.isImageSequence) {
                            assetPackage.imageSequences.ForEach(ise => {
                                var dirSize = GetDirSize(ise.dirPath);
                                if (dirSize.HasValue) {
                                    rs.Dirs.Add(new AssetInfo() {
                                        Path = ise.dirPath,
                                        Size = dirSize.Value
                                    });
                                }
                            });                            
                        }else {
                            // Videos, audios and subtitles are each guarded against a null or
                            // empty list, so a package with none of them returns empty lists
                            // instead of throwing.
                            if(assetPackage.videos.IsNullOrEmpty() == false) {
                                assetPackage.videos.ForEach(a => {
                                    var fileLength = GetFileLength(a.path);
                                    if (fileLength.HasValue) {
                                        rs.Files.Add(new AssetInfo() {
                                            Path = a.path,
                                            Size = fileLength.Value
                                        });
                                    }
                                });
                            }

                            if (assetPackage.audioChannels.IsNullOrEmpty() == false){
                                // Only the first audio channel is measured. For example, with two
                                // channels holding three audio files each, just the first
                                // channel's three files reach Files.
                                var firstAudioChannel = assetPackage.audioChannels.FirstOrDefault();
                                if (firstAudioChannel.audios.IsNullOrEmpty() == false) {
                                    firstAudioChannel.audios.ForEach(a => {
                                        var fileLength = GetFileLength(a.path);
                                        if (fileLength.HasValue) {
                                            rs.Files.Add(new AssetInfo() {
                                                Path = a.path,
                                                Size = fileLength.Value
                                            });
                                        }
                                    });
                                }                                
                            }

                            if (assetPackage.subtitles.IsNullOrEmpty() == false) {
                                assetPackage.subtitles.ForEach(a => {
                                    var fileLength = GetFileLength(a.path);
                                    if (fileLength.HasValue) {
                                        rs.Files.Add(new AssetInfo() {
                                            Path = a.path,
                                            Size = fileLength.Value
                                        });
                                    }
                                });
                            }
                        }
                        
                        return rs;
                    }
                }            
            }
        }

        /// <summary>
        /// Options for opening a file together with its project.
        /// </summary>
        public class OpenFileProjectParams : IXVELIO.Object.ObjectWithApplyDefaultValue {
            private bool _closeProjectFirst;

            /// <summary>
            /// The attribute records true as the default. The backing field has no initializer of
            /// its own.
            /// </summary>
            [DefaultValue(true)]
            public bool closeProjectFirst {
                get { return _closeProjectFirst; }
                set {
                    // Returning early on an equal value keeps repeated assignments from raising
                    // redundant PropertyChanged events.
                    if (_closeProjectFirst == value)
                        return;
                    _closeProjectFirst = value;
                    OnPropertyChanged("closeProjectFirst");
                }
            }

            private bool _createProject;
            public bool createProject {
                get { return _createProject; }
                set {
                    if (_createProject == value)
                        return;
                    _createProject = value;
                    OnPropertyChanged("createProject");
                }
            }

            private CommonControls.Code.MainPlayer.AnnotationProject.ProjectsManager.CreateWorkspaceAndProjectParams _createProjectParams;
            public CommonControls.Code.MainPlayer.AnnotationProject.ProjectsManager.CreateWorkspaceAndProjectParams createProjectParams {
                get { return _createProjectParams; }
                set {
                    if (object.Equals(_createProjectParams, value))
                        return;
                    _createProjectParams = value;
                    OnPropertyChanged("createProjectParams");
                }
            }

            private List<string> _qcReportFiles;
            public List<string> qcReportFiles {
                get { return _qcReportFiles; }
                set {
                    // object.Equals compares List references here. Reassigning the same list
                    // instance, or changing its contents in place, raises no notification; only a
                    // different instance does.
                    if (object.Equals(_qcReportFiles, value))
                        return;
                    _qcReportFiles = value;
                    OnPropertyChanged("qcReportFiles");
                }
            }

            private List<string> _segmentDataFiles;
            public List<string> segmentDataFiles {
                get { return _segmentDataFiles; }
                set {
                    if (object.Equals(_segmentDataFiles, value))
                        return;
                    _segmentDataFiles = value;
                    OnPropertyChanged("segmentDataFiles");
                }
            }
        }

        public class IMFExtData {
            public class AssetMetadataFromCPL {
                /// <summary>
                /// Both members start as null, so consumers must check for null before enumerating.
                /// </summary>
                public string assetUUID { get; set; } = null;
                public IEnumerable<string> audioChannelLabels { get; set; } = null;
            }

            public List<AssetMetadataFromCPL> assetMetadataFromCPLlist { get; set; } = null;
        }
        
        public class WampOpenImageSequenceFolderResult : OpenFileManager.OpenFileManager.OpenImageSequenceFolderResult {
            public enum eErrorCode {
                FolderNotExists,
                FailToOpenDirectly
            }
            /// <summary>
            /// Nullable, so it stays null unless one of the two failure cases is set.
            /// </summary>
            public eErrorCode? ErrorCode { get; set; }

            public WampOpenFileResult OpenDirectlyError { get; set; }
            /// <summary>
            /// Details of a project created from the folder's asset package, when one was created.
            /// </summary>
            public ProjectsManager.CreateWorkspaceAndProjectByAssetPackageAndOpenItForIA_Result.CreatedResultData CreatedProject { get; set; }
        }

        public class PositionSearchResult {
            /// <summary>
            /// Both flags start false, so a search result counts as successful only when it is
            /// explicitly marked.
            /// </summary>
            public bool success = false;
            public bool handled = false;
        }

        public class ResultCheck2997 {
            public bool is2997 { get; set; }
            public bool isDropFrame { get; set; }
            public bool error { get; set; }
            /// <summary>
            /// Unlike the other flags, which start false, this one starts true. A check must
            /// therefore explicitly set it false to mark an SCC as invalid.
            /// </summary>
            public bool isValidSCC { get; set; } = true;
        }

        public class EnvironmentProfiles_LoadPresetProfile_Result {
            public enum eErrorCode {
                Unknown,
                CannotFindProfileById
            }

            public EnvironmentProfiles_LoadPresetProfile_Result() {
                // The constructor creates the list so callers can add messages without a null
                // check.
                this.ErrMsgs = new List<string>();
            }

            public bool Success { get; set; }
            /// <summary>
            /// Nullable here, unlike in the other profile results, so a default instance carries no
            /// error code.
            /// </summary>
            public eErrorCode? ErrorCode { get; set; }
            public List<string> ErrMsgs { get; set; }
        }

        public class EnvironmentProfiles_LoadProfile_Result {
            public enum eErrorCode {
                Unknown,
                CannotFindProfileById,
                FailToApplyEnvironmentData
            }
            public bool Success { get; set; }
            /// <summary>
            /// Non-nullable, so an instance that never sets it reports Unknown, the first member
            /// with value zero, even when Success is true.
            /// </summary>
            public eErrorCode ErrorCode { get; set; }
            /// <summary>
            /// Typed as object, so any settings shape can be passed through to the web client
            /// unchanged.
            /// </summary>
            public object IrisAnywhereSettingForWebClient { get; set; }
        }

        public class EnvironmentProfiles_ExportCurrentEnvironmentAsProfileResult {
            public EnvironmentProfile profile { get; set; }
        }

        public class EnvironmentProfiles_ExportProfileResult {
            public enum eErrorCode {
                Unknown,
                CannotFindProfileById
            }
            public bool Success { get; set; }
            public eErrorCode ErrorCode { get; set; }
            public EnvironmentProfile profile { get; set; }
            /// <summary>
            /// Suggested file name for the exported profile.
            /// </summary>
            public string defaultFilename { get; set; }
        }
    }
}
