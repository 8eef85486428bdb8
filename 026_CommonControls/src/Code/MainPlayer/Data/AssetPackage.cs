/*
 * Holds everything the player knows about one opened media package as change-notifying objects
 * serialized to JSON: video, audio-channel, subtitle and image-sequence assets, a network stream,
 * positions, delays and per-file track settings. Per-file settings live in
 * fileSequencesProperties, keyed by a file sequence identifier that getFileSequenceIdentifier
 * takes from the asset or builds from its kind and index. The lookup methods turn a player
 * TrackIdxData into a position in an ordered asset list, then into that identifier, then into the
 * stored entry and track. Setters raise change notices for themselves and for the computed getters
 * that read them. Serialize and Deserialize share one settings object whose binder limits which
 * types the JSON may name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;

namespace CommonControls.Code.MainPlayer.Data {
	public partial class AssetPackage : CommonClass.Data.AssetPackage {
		/// <summary>
		/// Shared by Serialize and Deserialize. With TypeNameHandling.Auto, Json.NET writes a $type
		/// name only where a value's runtime type differs from its declared type, such as a value
		/// held in the object-typed type_extData. When reading, it resolves those names through the
		/// binder below.
		/// </summary>
		private static JsonSerializerSettings JsonSerializerSettings = new JsonSerializerSettings {
			TypeNameHandling = TypeNameHandling.Auto,
			SerializationBinder = new AssetPackageSerializationBinder(),
		};

		/// <summary>
		/// Resolves each $type name read from JSON as the default binder does, then rejects the
		/// result unless it belongs to the assembly of this class or of the base CommonClass
		/// AssetPackage. JSON that names any other type makes deserialization throw
		/// JsonSerializationException instead of creating an instance.
		/// </summary>
		private sealed class AssetPackageSerializationBinder : DefaultSerializationBinder {
			public override System.Type BindToType(string assemblyName, string typeName) {
				var t = base.BindToType(assemblyName, typeName);
				// The test compares assemblies, not names, so types from the base assembly such as
				// VideoAsset are accepted along with the nested types here. A type from a
				// framework or library assembly is refused, and that includes constructed generic
				// collections, whose assembly is the framework's.
				if(t.Assembly != typeof(AssetPackage).Assembly && t.Assembly != typeof(CommonClass.Data.AssetPackage).Assembly) {
					throw new JsonSerializationException("Type is not allowed: " + typeName);
				}
				return t;
			}
		}

		/// <summary>
		/// Per-file-sequence settings, with each entry in fileSequences keyed by
		/// fileSequenceIdentifier. Like the other setters in this class, it compares with
		/// object.Equals first, so assigning the value already held raises no PropertyChanged.
		/// Additions made inside the nested lists do not pass through this setter and raise nothing
		/// here.
		/// </summary>
		public FileSequencesProperties fileSequencesProperties {
			get { return this.__fileSequencesProperties; }
			set {
				if(object.Equals(this.__fileSequencesProperties, value)) {
					return;
				}
				this.__fileSequencesProperties = value;
				this.OnPropertyChanged("fileSequencesProperties");
			}
		}
		FileSequencesProperties __fileSequencesProperties;
		/// <summary>
		/// Finds the stored entry whose fileSequenceIdentifier equals the trimmed argument. The
		/// comparison is an ordinal string ==, so stored identifiers must already be trimmed and
		/// match case: " Video_0 " finds an entry stored as "Video_0" but not one stored as
		/// "video_0". A null or whitespace-only argument, a missing container or an empty list each
		/// give null. With duplicate identifiers, the first in list order wins.
		/// </summary>
		public FileSequencesProperties.FileSequenceProperties getFileSequencePropertiesByIdentifier(string identifier) {
			var fsp = this.fileSequencesProperties;
			if(fsp == null) {
				return null;
			}
			var lst = fsp.fileSequences;
			if(lst.IsNullOrEmpty()) {
				return null;
			}

			identifier = identifier?.Trim();
			if(identifier.IsNullOrEmpty()) {
				return null;
			}

			return lst.FirstOrDefault(f => f.fileSequenceIdentifier == identifier);
		}
		/// <summary>
		/// Shortcut for the first entry of videos. Returns null when there are no videos and
		/// otherwise leaves every rule, including entry creation, to the overload that takes a
		/// VideoAsset.
		/// </summary>
		public VideoTrack getVideoTrackFileSequenceProperties(int? trackNo = null, bool createEntryIfNotExists=false) {
			var lstVideo = this.videos;
			if(lstVideo.IsNullOrEmpty()) {
				return null;
			}

			return this.getVideoTrackFileSequenceProperties(lstVideo[0], trackNo: trackNo, createEntryIfNotExists: createEntryIfNotExists);
		}
		/// <summary>
		/// Returns the VideoTrack settings for one video file and track number; a null trackNo
		/// means track 0. The file entry is found by the identifier from getFileSequenceIdentifier,
		/// and the track by matching trackIdx. With createEntryIfNotExists, each missing level is
		/// built and linked in turn: container, list, file entry, track list, then a new
		/// VideoTrack. Example: a package with no fileSequencesProperties, whose first video has no
		/// identifier, called with trackNo null and creation on, ends up holding one entry
		/// "Video_0" with one VideoTrack of trackIdx 0, and that track is returned.
		/// </summary>
		public VideoTrack getVideoTrackFileSequenceProperties(CommonClass.Data.AssetPackage.VideoAsset video, int? trackNo = null, bool createEntryIfNotExists = false) {
			if(video == null) {
				return null;
			}

			var fsi = this.getFileSequenceIdentifier(video, FileSequenceType.Video);
			if(fsi.IsNullOrEmpty()) {
				return null;
			}
			var fspSprite = this.getFileSequencePropertiesByIdentifier(fsi);
			// Computed once, so the lookup and any VideoTrack created below use the same number.
			int trackIdx = trackNo ?? 0;
			var vt = fspSprite?.videoTracks?.FirstOrDefault(t => t.trackIdx == trackIdx);

			// Only a miss with creation requested gets here; an existing track is returned
			// unchanged. Assigning fileSequencesProperties through its setter raises a change
			// notice, while the list additions below do not.
			if(createEntryIfNotExists && vt == null) {
				if(this.fileSequencesProperties == null) {
					this.fileSequencesProperties = new FileSequencesProperties();
				}
				if(this.fileSequencesProperties.fileSequences == null) {
					this.fileSequencesProperties.fileSequences = new List<FileSequencesProperties.FileSequenceProperties>();
				}

				if(fspSprite == null) {
					fspSprite = new AssetPackage.FileSequencesProperties.FileSequenceProperties {
						fileSequenceIdentifier = fsi,
					};
					this.fileSequencesProperties.fileSequences.Add(fspSprite);
				}
				if(fspSprite.videoTracks == null) {
					fspSprite.videoTracks = new List<VideoTrack>();
				}

				vt = new AssetPackage.VideoTrack {
					trackIdx = trackIdx,
				};
				fspSprite.videoTracks.Add(vt);
			}

			return vt;
		}
		/// <summary>
		/// Maps a caption track number used by the player control to a subtitle track setting.
		/// AXPlayerController converts the number into TrackIdxData: fileIndex picks the file and
		/// relativeTrackIndex picks the track within it. The caller's param is changed in place.
		/// Its trackID is overwritten with relativeTrackIndex, while its trackSubType and
		/// teletextPageNumber are kept, so GetSubtitleTrack can still narrow the result to a
		/// channel, service or page. A null controller, an unknown file or a missing entry gives
		/// null.
		/// </summary>
		public SubtitleLogicalTrackBase getSubtitleTrackFileSequencePropertiesByCaptionTrackNo(AXPlayerController axPlayerController, int ocxTrackNo, FileSequencesProperties.FileSequenceProperties.GetSubtitleTrackParam param = null) {
			if(axPlayerController == null) {
				return null;
			}
			// A null result here is handled by the next call, which returns null before
			// relativeTrackIndex would be read.
			var tid = axPlayerController.GetCaptionTrackIdxDataByCaptionTrackNo(ocxTrackNo);
			var fsp = this.getFileSequencePropertiesByCaptionTrackIdxData(tid);
			if(fsp == null) {
				return null;
			}

			// A fresh param carries no sub-type, so the whole SubtitleTrack is returned.
			if(param == null) {
				param = new FileSequencesProperties.FileSequenceProperties.GetSubtitleTrackParam();
			}
			param.trackID = tid.relativeTrackIndex;

			return fsp.GetSubtitleTrack(param);
		}
		/// <summary>
		/// Resolves a caption TrackIdxData to the file-sequence entry of the file it points at.
		/// fileIndex counts positions in GetListOfAssetsForLiveCaptions: all videos first, then the
		/// .mxf subtitles. Example: videos [v0, v1] and subtitles [a.mxf, b.srt, c.mxf] give [v0,
		/// v1, a.mxf, c.mxf], so fileIndex 3 selects c.mxf. Its key is its own identifier or, with
		/// neither identifier nor composition data, "Subtitle_2" from its place in subtitles.
		/// Returns null when embedded subtitles are off, because that list is then null.
		/// </summary>
		public FileSequencesProperties.FileSequenceProperties getFileSequencePropertiesByCaptionTrackIdxData(AXPlayerWrapper.TrackIdxData trackIdxData) {
			var fsp = this.fileSequencesProperties;
			if(fsp == null) {
				return null;
			}
			var lst = fsp.fileSequences;
			if(lst.IsNullOrEmpty()) {
				return null;
			}
			if(trackIdxData == null) {
				return null;
			}

			var lstAssets = GetListOfAssetsForLiveCaptions();
			var fileIdx = trackIdxData.fileIndex;
			// Negative and too-large indexes both give null, so the indexer below stays in range.
			if(fileIdx < 0) {
				return null;
			}
			if(lstAssets == null || lstAssets.Count <= fileIdx) {
				return null;
			}
			var fsi = default(string);
			var asset = lstAssets[fileIdx];
			// Videos are keyed as video sequences even when captions are read from them, so they
			// share entries with getVideoTrackFileSequenceProperties. Every other asset in the
			// list is keyed as a subtitle file.
			if(asset is CommonClass.Data.AssetPackage.VideoAsset) {
				fsi = this.getFileSequenceIdentifier(asset, FileSequenceType.Video);
			}
			else {
				fsi = this.getFileSequenceIdentifier(asset, FileSequenceType.Subtitle);
			}

			var fspSprite = this.getFileSequencePropertiesByIdentifier(fsi);
			if(fspSprite == null) {
				return null;
			}
			return fspSprite;
		}
		/// <summary>
		/// Finds the AudioTrack settings that a player audio TrackIdxData points at. fileIndex
		/// counts positions in a list built here: the videos, but only when enableEmbeddedAudio is
		/// on, followed by the audios of every channel in channel order. Example: with embedded
		/// audio on, one video v0 and channels [[a0, a1], [a2]] give [v0, a0, a1, a2]. fileIndex 2
		/// is then a1, keyed by its own identifier or "Audio_1", and relativeTrackIndex is matched
		/// against AudioTrack.trackIdx. Turning enableEmbeddedAudio off shifts every audio index
		/// down by the number of videos.
		/// </summary>
		public AudioTrack getAudioTrackFileSequencePropertiesByAudioTrackIdxData(AXPlayerWrapper.TrackIdxData trackIdxData) {
			var fsp = this.fileSequencesProperties;
			if(fsp == null) {
				return null;
			}
			var lst = fsp.fileSequences;
			if(lst.IsNullOrEmpty()) {
				return null;
			}
			if(trackIdxData == null) {
				return null;
			}

			var lstAssets = new List<CommonClass.Data.AssetPackage.Asset>();
			if(this.enableEmbeddedAudio) {
				foreach(var vid in this.videos) {
					lstAssets.Add(vid);
				}
			}

			if(!this.audioChannels.IsNullOrEmpty()) {
				foreach(var audchns in this.audioChannels) {
					var audLst = audchns?.audios;
					if(!audLst.IsNullOrEmpty()) {
						lstAssets.AddRange(audLst);
					}
				}
			}

			// An index at or past the end of the built list gives null.
			if(lstAssets.Count <= trackIdxData.fileIndex) {
				return null;
			}
			var asset = lstAssets[trackIdxData.fileIndex];
			var fsi = default(string);
			if(asset is CommonClass.Data.AssetPackage.VideoAsset) {
				fsi = this.getFileSequenceIdentifier(asset, FileSequenceType.Video);
			}
			else {
				fsi = this.getFileSequenceIdentifier(asset, FileSequenceType.Audio);
			}

			var fspSprite = this.getFileSequencePropertiesByIdentifier(fsi);
			if(fspSprite == null) {
				return null;
			}
			// An entry without audioTracks, or with no track of that relative index, gives null.
			var lstTracks = fspSprite.audioTracks;
			if(lstTracks == null) {
				return null;
			}

			var trackIdx = trackIdxData.relativeTrackIndex;
			return lstTracks.FirstOrDefault(t => t.trackIdx == trackIdx);
		}
		/// <summary>
		/// Returns the subtitle track or sub-channel stored for a file identifier, as chosen by
		/// GetSubtitleTrack. A null param gives null here, and a missing entry does too.
		/// </summary>
		public SubtitleLogicalTrackBase getSubtitleTrackFromFileSequencesProperties(string fileSequenceIdentifier, FileSequencesProperties.FileSequenceProperties.GetSubtitleTrackParam param) {
			if(param == null) {
				return null;
			}
			var sp = this.getFileSequencePropertiesByIdentifier(fileSequenceIdentifier);
			if(sp == null) {
				return null;
			}

			return sp.GetSubtitleTrack(param);
		}
		/// <summary>
		/// Chains the track lookup and getUserDefinedMetadataDisplay. A failed lookup, or a track
		/// without metadata, yields null.
		/// </summary>
		public string getSubtitleUserDefinedMetadataDisplayFromFileSequencesProperties(string fileSequenceIdentifier, FileSequencesProperties.FileSequenceProperties.GetSubtitleTrackParam param) {
			return this.getSubtitleTrackFromFileSequencesProperties(fileSequenceIdentifier, param)?.getUserDefinedMetadataDisplay();
		}
		/// <summary>
		/// A null param returns null here, before the entry's own null handling (which would fall
		/// back to the file-level offset) is reached. Otherwise the most specific offset set along
		/// file, track and sub-channel is returned.
		/// </summary>
		public SubtitleStartOffset getSubtitleStartOffsetFromFileSequencesProperties(string fileSequenceIdentifier, FileSequencesProperties.FileSequenceProperties.GetSubtitleTrackParam param) {
			if(param == null) {
				return null;
			}
			var sp = this.getFileSequencePropertiesByIdentifier(fileSequenceIdentifier);
			if(sp == null) {
				return null;
			}

			return sp.GetSubtitleStartOffset(param);
		}
		/// <summary>
		/// Stores a start offset for one file, track and optional sub-channel, creating the
		/// container, list and file entry as needed. The identifier is trimmed before matching and
		/// storing, in step with the trimmed lookups in getFileSequencePropertiesByIdentifier. A
		/// null or whitespace-only identifier changes nothing. The nested track and sub-channel
		/// levels are created by SetSubtitleStartOffset.
		/// </summary>
		public void setSubtitleStartOffsetFromFileSequencesProperties(string fileSequenceIdentifier, FileSequencesProperties.FileSequenceProperties.GetSubtitleTrackParam param, SubtitleStartOffset subtitleStartOffset) {
			var fsi = fileSequenceIdentifier?.Trim();
			if(fsi.IsNullOrEmpty()) {
				return;
			}

			if(this.fileSequencesProperties == null) {
				this.fileSequencesProperties = new FileSequencesProperties();
			}
			var fss = this.fileSequencesProperties.fileSequences;
			if(fss == null) {
				fss = new List<FileSequencesProperties.FileSequenceProperties>();
				this.fileSequencesProperties.fileSequences = fss;
			}
			// Uses an ordinal == on the trimmed identifier, so an entry that
			// getFileSequencePropertiesByIdentifier would find is reused instead of a second one
			// being added.
			var fs = fss.FirstOrDefault(f => f.fileSequenceIdentifier == fsi);
			if(fs == null) {
				fs = new AssetPackage.FileSequencesProperties.FileSequenceProperties {
					fileSequenceIdentifier = fsi,
				};
				fss.Add(fs);
			}

			fs.SetSubtitleStartOffset(param, subtitleStartOffset);
		}
		/// <summary>
		/// Returns the key used for an asset in fileSequencesProperties. If the asset carries an
		/// identifier, that identifier is returned as is. Otherwise the key is built as the kind
		/// name, an underscore and an index. The index is compositionData.SequenceIndex when
		/// composition data exists; otherwise it is the asset's position in videos, in the first
		/// audio channel or in subtitles, picked by fileSequenceType. Examples: the second video
		/// without composition data gives "Video_1", and an audio asset with SequenceIndex 3 gives
		/// "Audio_3". The caller picks the prefix, so one asset asked for as Video and as Subtitle
		/// gets two different keys.
		/// </summary>
		public string getFileSequenceIdentifier(CommonClass.Data.AssetPackage.Asset asset, FileSequenceType fileSequenceType) {
			var fsi = asset.fileSequenceIdentifier;
			if(fsi.IsNullOrEmpty(true)) {
				// Stays 0 when the matching collection is null or empty. When the asset is simply
				// absent from a non-empty list, IndexOf yields -1 instead.
				var idx = 0;
				if(asset.compositionData == null) {
					if(fileSequenceType == FileSequenceType.Video) {
						if(!this.videos.IsNullOrEmpty()) {
							idx = this.videos.IndexOf((CommonClass.Data.AssetPackage.VideoAsset)asset);
						}
					}
					else if(fileSequenceType == FileSequenceType.Audio) {
						if(!this.audioChannels.IsNullOrEmpty()) {
							var ac = this.audioChannels.First();
							if(!ac.audios.IsNullOrEmpty()) {
								idx = ac.audios.IndexOf(asset);
							}
						}
					}
					else if(fileSequenceType == FileSequenceType.Subtitle) {
						if(!this.subtitles.IsNullOrEmpty()) {
							idx = this.subtitles.IndexOf((SubtitleAsset)asset);
						}
					}
				}
				else {
					idx = asset.compositionData.SequenceIndex;
				}
				// ToString gives the enum member's name, so renaming a FileSequenceType member
				// changes every generated key and stops stored entries from matching.
				fsi = fileSequenceType.ToString() + "_" + idx.ToString();
			}
			return fsi;
		}

        /// <summary>
        /// Each AudioChannel holds its own list of audio assets. Audio track lookups flatten all
        /// channels in order, while generated audio keys use positions in the first channel only.
        /// </summary>
        public ObservableCollection<AudioChannel> audioChannels {
            get { return this._audioChannels; }
            set {
                if(object.Equals(this._audioChannels, value)) {
                    return;
                }
                this._audioChannels = value;
                this.OnPropertyChanged("audioChannels");
            }
        }
        ObservableCollection<AudioChannel> _audioChannels;
        /// <summary>
        /// Subtitle files. Live caption lookups consider only those whose extension is .mxf.
        /// </summary>
        public ObservableCollection<AssetPackage.SubtitleAsset> subtitles {
            get { return this._subtitles; }
            set {
                if(object.Equals(this._subtitles, value)) {
                    return;
                }
                this._subtitles = value;
                this.OnPropertyChanged("subtitles");
            }
        }
        ObservableCollection<AssetPackage.SubtitleAsset> _subtitles;
        /// <summary>
        /// Image folders of an image-sequence package. Besides its own notice, the setter raises
        /// availableOpenFilePath and IsPlayable, since both getters read this collection.
        /// </summary>
        public ObservableCollection<ImageSequenceAsset> imageSequences {
            get { return this._imageSequences; }
            set {
                if(object.Equals(this._imageSequences, value)) {
                    return;
                }
                this._imageSequences = value;
                this.OnPropertyChanged("availableOpenFilePath");
                this.OnPropertyChanged("IsPlayable");
                this.OnPropertyChanged("imageSequences");
            }
        }
        ObservableCollection<ImageSequenceAsset> _imageSequences;
        /// <summary>
        /// Assigning a stream raises notices for isNetworkStream, availableOpenFilePath,
        /// canHaveDolbyVisionMetadataFile and IsPlayable, each of which reads it directly or
        /// through isNetworkStream.
        /// </summary>
        public NetworkStream networkStream {
            get { return this._networkStream; }
            set {
                if(object.Equals(this._networkStream, value)) {
                    return;
                }
                this._networkStream = value;
                this.OnPropertyChanged("isNetworkStream");
                this.OnPropertyChanged("availableOpenFilePath");
                this.OnPropertyChanged("canHaveDolbyVisionMetadataFile");
                this.OnPropertyChanged("IsPlayable");
                this.OnPropertyChanged("networkStream");
            }
        }
        NetworkStream _networkStream;
        public long trackLength {
            get { return this._trackLength; }
            set {
                if(this._trackLength == value) { return; }
                this._trackLength = value;
                this.OnPropertyChanged("trackLength");
            }
        }
        long _trackLength;
        /// <summary>
        /// Runtime link to a playlist entry. JsonIgnore keeps it out of Serialize output, so a
        /// deserialized package holds null here.
        /// </summary>
        [JsonIgnore]
        public Playlist.Playlist.PlaylistItem playlistItem {
            get { return this._playlistItem; }
            set {
                if(object.Equals(this._playlistItem, value)) {
                    return;
                }
                this._playlistItem = value;
                this.OnPropertyChanged("playlistItem");
            }
        }
        Playlist.Playlist.PlaylistItem _playlistItem;
        public long? markIn {
            get { return this._markIn; }
            set {
                if(object.Equals(this._markIn, value)) {
                    return;
                }
                this._markIn = value;
                this.OnPropertyChanged("markIn");
            }
        }
        long? _markIn;
        public long? markOut {
            get { return this._markOut; }
            set {
                if(object.Equals(this._markOut, value)) {
                    return;
                }
                this._markOut = value;
                this.OnPropertyChanged("markOut");
            }
        }
        long? _markOut;
        public int? volume {
            get { return this.__volume; }
            set {
                if(object.Equals(this.__volume, value)) {
                    return;
                }
                this.__volume = value;
                this.OnPropertyChanged("volume");
            }
        }
        int? __volume;

        /// <summary>
        /// Runtime-only request, excluded from JSON like markInPosition and markOutPosition. Each
        /// of these types also carries a handled flag that is excluded from JSON.
        /// </summary>
        [JsonIgnore]
        public StartPosition startPosition {
            get { return this.__startPosition; }
            set {
                if(object.Equals(this.__startPosition, value)) {
                    return;
                }
                this.__startPosition = value;
                this.OnPropertyChanged("startPosition");
            }
        }
        StartPosition __startPosition;
        [JsonIgnore]
        public MarkInOutPosition markInPosition {
            get { return this.__markInPosition; }
            set {
                if(object.Equals(this.__markInPosition, value)) {
                    return;
                }
                this.__markInPosition = value;
                this.OnPropertyChanged("markInPosition");
            }
        }
        MarkInOutPosition __markInPosition;
        [JsonIgnore]
        public MarkInOutPosition markOutPosition {
            get { return this.__markOutPosition; }
            set {
                if(object.Equals(this.__markOutPosition, value)) {
                    return;
                }
                this.__markOutPosition = value;
                this.OnPropertyChanged("markOutPosition");
            }
        }
        MarkInOutPosition __markOutPosition;
        public ScalingData scalingData {
            get { return this.__scalingData; }
            set {
                if(object.Equals(this.__scalingData, value)) {
                    return;
                }
                this.__scalingData = value;
                this.OnPropertyChanged("scalingData");
            }
        }
        ScalingData __scalingData;
        /// <summary>
        /// When on, getAudioTrackFileSequencePropertiesByAudioTrackIdxData puts the videos ahead of
        /// the audio files when it resolves fileIndex.
        /// </summary>
        public bool enableEmbeddedAudio {
            get { return this.__enableEmbeddedAudio; }
            set {
                if(this.__enableEmbeddedAudio == value) { return; }
                this.__enableEmbeddedAudio = value;
                this.OnPropertyChanged("enableEmbeddedAudio");
            }
        }
        bool __enableEmbeddedAudio;
        /// <summary>
        /// When off, GetListOfAssetsForLiveCaptions returns null, so every caption-track lookup
        /// that goes through it returns null.
        /// </summary>
        public bool enableEmbeddedSubtitle {
            get { return this.__enableEmbeddedSubtitle; }
            set {
                if(this.__enableEmbeddedSubtitle == value) { return; }
                this.__enableEmbeddedSubtitle = value;
                this.OnPropertyChanged("enableEmbeddedSubtitle");
            }
        }
        bool __enableEmbeddedSubtitle;
        public bool enableSubtitlePreProcessing {
            get { return this.__enableSubtitlePreProcessing; }
            set {
                if(this.__enableSubtitlePreProcessing == value) { return; }
                this.__enableSubtitlePreProcessing = value;
                this.OnPropertyChanged("enableSubtitlePreProcessing");
            }
        }
        bool __enableSubtitlePreProcessing;
        [DefaultValue(true)]
        public bool enableSubtitlePreProcessingForVideoSourceFile {
            get { return this.__enableSubtitlePreProcessingForVideoSourceFile; }
            set {
                if(this.__enableSubtitlePreProcessingForVideoSourceFile == value) { return; }
                this.__enableSubtitlePreProcessingForVideoSourceFile = value;
                this.OnPropertyChanged("enableSubtitlePreProcessingForVideoSourceFile");
            }
        }
        bool __enableSubtitlePreProcessingForVideoSourceFile;
        public bool enableSubtitlesDeepScan {
            get { return this.__enableSubtitlesDeepScan; }
            set {
                if(this.__enableSubtitlesDeepScan == value) { return; }
                this.__enableSubtitlesDeepScan = value;
                this.OnPropertyChanged("enableSubtitlesDeepScan");
            }
        }
        bool __enableSubtitlesDeepScan;
        public AudioDelay audioDelay {
            get { return this.__audioDelay; }
            set {
                if(object.Equals(this.__audioDelay, value)) {
                    return;
                }
                this.__audioDelay = value;
                this.OnPropertyChanged("audioDelay");
            }
        }
        AudioDelay __audioDelay;
        /// <summary>
        /// Package-level subtitle delay, which SubtitleDelay converts to and from the subtitle
        /// section of the application settings.
        /// </summary>
        public SubtitleDelay subtitleDelay {
            get { return this.__subtitleDelay; }
            set {
                if(object.Equals(this.__subtitleDelay, value)) {
                    return;
                }
                this.__subtitleDelay = value;
                this.OnPropertyChanged("subtitleDelay");
            }
        }
        SubtitleDelay __subtitleDelay;
        /// <summary>
        /// Switches availableOpenFilePath and CheckFileDoesNotExists from video files to image
        /// folders, and rules out embedded subtitles and Dolby Vision metadata. The setter raises
        /// notices for those dependent getters.
        /// </summary>
        public bool isImageSequence {
            get { return this.__isImageSequence; }
            set {
                if(this.__isImageSequence == value) { return; }
                this.__isImageSequence = value;
                this.OnPropertyChanged("availableOpenFilePath");
                this.OnPropertyChanged("canHaveEmbeddedSubtitle");
                this.OnPropertyChanged("canHaveDolbyVisionMetadataFile");
                this.OnPropertyChanged("forceTurnOnSubtitlePreProcessing");
                this.OnPropertyChanged("isImageSequence");
            }
        }
        bool __isImageSequence;
        /// <summary>
        /// Read by canHaveEmbeddedSubtitle, forceTurnOnSubtitlePreProcessing and
        /// canHaveDolbyVisionMetadataFile, which is why the setter raises their notices.
        /// </summary>
        public bool isOpenedFromPackage {
            get { return this.__isOpenedFromPackage; }
            set {
                if(this.__isOpenedFromPackage == value) { return; }
                this.__isOpenedFromPackage = value;
                this.OnPropertyChanged("canHaveEmbeddedSubtitle");
                this.OnPropertyChanged("forceTurnOnSubtitlePreProcessing");
                this.OnPropertyChanged("canHaveDolbyVisionMetadataFile");
                this.OnPropertyChanged("isOpenedFromPackage");
            }
        }
        bool __isOpenedFromPackage;
        /// <summary>
        /// True only when a stream object exists and its Url is non-empty. IsPlayable, by contrast,
        /// counts any non-null networkStream.
        /// </summary>
        public bool isNetworkStream {
            get {
                return (this.networkStream != null) && !this.networkStream.Url.IsNullOrEmpty();
            }
        }
        /// <summary>
        /// Package kind. canHaveEmbeddedSubtitle and forceTurnOnSubtitlePreProcessing test it only
        /// when isOpenedFromPackage is true, and the setter raises both of their notices.
        /// </summary>
        [DefaultValue(Type.CUSTOM)]
        public Type type {
            get { return this.__type; }
            set {
                if(this.__type == value) { return; }
                this.__type = value;
                this.OnPropertyChanged("canHaveEmbeddedSubtitle");
                this.OnPropertyChanged("forceTurnOnSubtitlePreProcessing");
                this.OnPropertyChanged("type");
            }
        }
        Type __type;
        /// <summary>
        /// Kind-specific extra data held as object. Deserialize turns a plain JObject found here
        /// back into ExtData_IMF where it can. UpdateAssetFiles copies it with
        /// CloneByJsonSerialization instead of sharing the reference.
        /// </summary>
        public object type_extData {
            get { return this._type_extData; }
            set {
                if(object.Equals(this._type_extData, value)) { return; }
                this._type_extData = value;
                this.OnPropertyChanged("type_extData");
            }
        }
        object _type_extData;
        public List<SegmentDataFile> segmentDataFiles {
            get { return this.__segmentDataFiles; }
            set {
                if(object.Equals(this.__segmentDataFiles, value)) {
                    return;
                }
                this.__segmentDataFiles = value;
                this.OnPropertyChanged("segmentDataFiles");
            }
        }
        List<SegmentDataFile> __segmentDataFiles;
        public List<QcReportFile> qcReportFiles {
            get { return this.__qcReportFiles; }
            set {
                if(object.Equals(this.__qcReportFiles, value)) {
                    return;
                }
                this.__qcReportFiles = value;
                this.OnPropertyChanged("qcReportFiles");
            }
        }
        List<QcReportFile> __qcReportFiles;
        /// <summary>
        /// Runtime-only object, excluded from JSON. UpdateAssetFiles copies the reference, so both
        /// packages then share it.
        /// </summary>
        [JsonIgnore]
        public object extData {
            get { return this._extData; }
            set {
                if(object.Equals(this._extData, value)) {
                    return;
                }
                this._extData = value;
                this.OnPropertyChanged("extData");
            }
        }
        object _extData;
        /// <summary>
        /// Path to open or show for the package: openFilePath when it is set. Otherwise a fallback
        /// is tried: the stream URL for a network stream, else the first image folder for an image
        /// sequence, else the first video's path. If the chosen source is missing, the openFilePath
        /// value is returned unchanged, whether null or blank.
        /// </summary>
        [JsonIgnore]
        public string availableOpenFilePath {
            get {
                var path = this.openFilePath;
                if(path.IsNullOrEmpty(true)) {
                    if(this.isNetworkStream) {
                        if(!(this.networkStream?.Url).IsNullOrEmpty()) {
                            path = this.networkStream.Url;
                        }
                    }
                    else if(this.isImageSequence) {
                        if(this.imageSequences != null) {
                            var imageSequenceAsset = this.imageSequences.FirstOrDefault();
                            if(imageSequenceAsset != null) {
                                path = imageSequenceAsset.dirPath;
                            }
                        }
                    }
                    else {
                        if(this.videos != null) {
                            var videoAsset = this.videos.FirstOrDefault();
                            if(videoAsset != null) {
                                path = videoAsset.path;
                            }
                        }
                    }
                }
                return path;
            }
        }
        [JsonIgnore]
        public List<MXFDumpData> mxfDumpDatas {
            get { return this.__mxfDumpDatas; }
            set {
                if(object.Equals(this.__mxfDumpDatas, value)) {
                    return;
                }
                this.__mxfDumpDatas = value;
                this.OnPropertyChanged("mxfDumpDatas");
            }
        }
        List<MXFDumpData> __mxfDumpDatas;
        /// <summary>
        /// Yields videos, then each channel's audios in channel order, then subtitles; image
        /// sequences are not included. The iterator runs lazily, so the collections are read while
        /// the caller enumerates, not when the property is fetched.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<CommonClass.Data.AssetPackage.Asset> allAssets {
            get {
                foreach(var v in this.videos) {
                    yield return v;
                }
                foreach(var ac in this.audioChannels) {
                    foreach(var a in ac.audios) {
                        yield return a;
                    }
                }
                foreach(var s in this.subtitles) {
                    yield return s;
                }
            }
        }
        /// <summary>
        /// False for an image sequence. Also false when isOpenedFromPackage is set, unless the type
        /// is AS_02 or APPLE_REFERENCE. Example: an IMF package opened from a package gives false,
        /// while the same type with isOpenedFromPackage false gives true.
        /// </summary>
        [JsonIgnore]
        public bool canHaveEmbeddedSubtitle {
            get {
                if(this.isOpenedFromPackage && ((this.type != Type.AS_02) && (this.type != Type.APPLE_REFERENCE))) {
                    return false;
                }
                if(this.isImageSequence) {
                    return false;
                }

                return true;
            }
        }
        /// <summary>
        /// True only for a package opened from a package whose type is not AS_02. APPLE_REFERENCE
        /// therefore both allows embedded subtitles and forces preprocessing, while AS_02 allows
        /// embedded subtitles without forcing it.
        /// </summary>
        [JsonIgnore]
        public bool forceTurnOnSubtitlePreProcessing {
            get {
                if(this.isOpenedFromPackage && (this.type != Type.AS_02)) {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// False for null or empty videos. Otherwise true when any video has composition data,
        /// which is also what makes getFileSequenceIdentifier use SequenceIndex for that video.
        /// </summary>
        [JsonIgnore]
        public bool IsContainsCompositionData {
            get {
                return this.videos.IsNullOrEmpty() ? false : this.videos.Any(v => v.compositionData != null);
            }
        }
        /// <summary>
        /// Runtime-only flag, excluded from JSON like the trigger flag below.
        /// </summary>
        [JsonIgnore]
        public bool forFileCompare {
            get { return this.__forFileCompare; }
            set {
                if(this.__forFileCompare == value) { return; }
                this.__forFileCompare = value;
                this.OnPropertyChanged("forFileCompare");
            }
        }
        bool __forFileCompare;
        [JsonIgnore]
        public bool triggerForEditMarkInOutAfterAnalyzedFileDiff {
            get { return this.__triggerForEditMarkInOutAfterAnalyzedFileDiff; }
            set {
                if(this.__triggerForEditMarkInOutAfterAnalyzedFileDiff == value) { return; }
                this.__triggerForEditMarkInOutAfterAnalyzedFileDiff = value;
                this.OnPropertyChanged("triggerForEditMarkInOutAfterAnalyzedFileDiff");
            }
        }
        bool __triggerForEditMarkInOutAfterAnalyzedFileDiff;
        /// <summary>
        /// True when there is any video, any image-sequence entry, or a networkStream object, even
        /// one whose Url has not been set yet.
        /// </summary>
        [JsonIgnore]
        public bool IsPlayable {
            get {
                if(!this.videos.IsNullOrEmpty()
                    || !this.imageSequences.IsNullOrEmpty()
                    || (this.networkStream != null)
                ) {
                    return true;
                }

                return false;
            }
        }
        /// <summary>
        /// False for image sequences, for network streams with a Url, and for packages opened from
        /// a package; true otherwise. Without JsonIgnore, Json.NET writes this read-only value (and
        /// isNetworkStream) into the JSON, and skips it when reading back because there is no
        /// setter.
        /// </summary>
        public bool canHaveDolbyVisionMetadataFile {
            get {
                if(this.isImageSequence) {
                    return false;
                }
                if(this.isNetworkStream) {
                    return false;
                }
                if(this.isOpenedFromPackage) {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Starts with empty videos, audio channels and subtitles, so lookups and allAssets on a
        /// new package find empty collections rather than null. imageSequences, networkStream and
        /// fileSequencesProperties start null.
        /// </summary>
        public AssetPackage() {
            this.videos = new ObservableCollection<CommonClass.Data.AssetPackage.VideoAsset>();
            this.audioChannels = new ObservableCollection<AudioChannel>();
            this.subtitles = new ObservableCollection<AssetPackage.SubtitleAsset>();
        }

        /// <summary>
        /// DCP is the zero value. These settings register no string enum converter, so Json.NET
        /// stores the numeric value, and inserting or reordering members changes how saved packages
        /// read back.
        /// </summary>
        public enum Type {
            DCP = default,
            IMF,
            CUSTOM,
            DCP_CUSTOM,
            IMF_CUSTOM,
            IMAGE_SEQUENCE,
            IMAGE_SEQUENCE_CUSTOM,
            AS_02,
            M3U8,
            APPLE_REFERENCE,
        }

        /// <summary>
        /// Settings for one video track of a file entry, matched through trackIdx. The active-line
        /// numbers are nullable, so an unset value stays distinct from zero.
        /// </summary>
        public class VideoTrack : ObjectWithApplyDefaultValue {
            public int trackIdx {
                get { return this.__trackIdx; }
                set {
                    if(this.__trackIdx == value) {
                        return;
                    }
                    this.__trackIdx = value;
                    this.OnPropertyChanged("trackIdx");
                }
            }
            int __trackIdx;
            public int? startActiveLineNumber {
                get { return this.__startActiveLineNumber; }
                set {
                    if(object.Equals(this.__startActiveLineNumber, value)) {
                        return;
                    }
                    this.__startActiveLineNumber = value;
                    this.OnPropertyChanged("startActiveLineNumber");
                }
            }
            int? __startActiveLineNumber;
            public int? endActiveLineNumber {
                get { return this.__endActiveLineNumber; }
                set {
                    if(object.Equals(this.__endActiveLineNumber, value)) {
                        return;
                    }
                    this.__endActiveLineNumber = value;
                    this.OnPropertyChanged("endActiveLineNumber");
                }
            }
            int? __endActiveLineNumber;
        }
        /// <summary>
        /// A list of fields whose values are shown together on one line.
        /// </summary>
        public class UserDefinedMetadata : ObjectWithApplyDefaultValue {
            public const string UserDefinedMetadataDisplaySeparator = "  |  ";
            public List<UserDefinedMetadataField> fields {
                get { return this.__fields; }
                set {
                    if(object.Equals(this.__fields, value)) {
                        return;
                    }
                    this.__fields = value;
                    this.OnPropertyChanged("fields");
                }
            }
            List<UserDefinedMetadataField> __fields;

            /// <summary>
            /// Joins each field's value with the separator, so values "ENG" and "Main" give "ENG  |
            /// Main". Null or empty fields give null, and id and description are never shown.
            /// </summary>
            public string getMetadataDisplay() {
                if(this.fields.IsNullOrEmpty()) {
                    return null;
                }
                return this.fields.Select(f => f.value).sJoin(UserDefinedMetadataDisplaySeparator);
            }

            public class UserDefinedMetadataField : ObjectWithApplyDefaultValue {
                public string id {
                    get { return this.__id; }
                    set {
                        if(string.Equals(this.__id, value, StringComparison.Ordinal)) {
                            return;
                        }
                        this.__id = value;
                        this.OnPropertyChanged("id");
                    }
                }
                string __id;
                public string description {
                    get { return this.__description; }
                    set {
                        if(string.Equals(this.__description, value, StringComparison.Ordinal)) {
                            return;
                        }
                        this.__description = value;
                        this.OnPropertyChanged("description");
                    }
                }
                string __description;
                public string value {
                    get { return this.__value; }
                    set {
                        if(string.Equals(this.__value, value, StringComparison.Ordinal)) {
                            return;
                        }
                        this.__value = value;
                        this.OnPropertyChanged("value");
                    }
                }
                string __value;
            }
        }
        /// <summary>
        /// Per-track audio settings inside a file entry, matched against
        /// TrackIdxData.relativeTrackIndex through trackIdx.
        /// </summary>
        public class AudioTrack : ObjectWithApplyDefaultValue {
            public int trackIdx {
                get { return this.__trackIdx; }
                set {
                    if(this.__trackIdx == value) {
                        return;
                    }
                    this.__trackIdx = value;
                    this.OnPropertyChanged("trackIdx");
                }
            }
            int __trackIdx;
            public UserDefinedMetadata userDefinedMetadata {
                get { return this.__userDefinedMetadata; }
                set {
                    if(object.Equals(this.__userDefinedMetadata, value)) {
                        return;
                    }
                    this.__userDefinedMetadata = value;
                    this.OnPropertyChanged("userDefinedMetadata");
                }
            }
            UserDefinedMetadata __userDefinedMetadata;

            /// <summary>
            /// Null when no metadata is attached; otherwise the joined field values.
            /// </summary>
            public string getUserDefinedMetadataDisplay() {
                if(this.userDefinedMetadata == null) {
                    return null;
                }
                return this.userDefinedMetadata.getMetadataDisplay();
            }

            public List<string> channelLayout {
                get { return this.__channelLayout; }
                set {
                    if(object.Equals(this.__channelLayout, value)) {
                        return;
                    }
                    this.__channelLayout = value;
                    this.OnPropertyChanged("channelLayout");
                }
            }
            List<string> __channelLayout;
        }
        /// <summary>
        /// Holds both a millisecond value and a timecode value next to an offsetType from the
        /// application's StartOffsetType. This is the same shape that SubtitleDelay converts to and
        /// from application settings.
        /// </summary>
        public class SubtitleStartOffset : ObjectWithApplyDefaultValue {
            public CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.Subtitle.StartOffsetType offsetType {
                get { return this.__offsetType; }
                set {
                    if(this.__offsetType == value) {
                        return;
                    }
                    this.__offsetType = value;
                    this.OnPropertyChanged("offsetType");
                }
            }
            CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.Subtitle.StartOffsetType __offsetType;
            public Int64 offsetInMilliseconds {
                get { return this.__offsetInMilliseconds; }
                set {
                    if(this.__offsetInMilliseconds == value) {
                        return;
                    }
                    this.__offsetInMilliseconds = value;
                    this.OnPropertyChanged("offsetInMilliseconds");
                }
            }
            Int64 __offsetInMilliseconds;
            public CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.Subtitle.StartOffsetTimeCode offsetInTimecode {
                get { return this.__offsetInTimecode; }
                set {
                    if(object.Equals(this.__offsetInTimecode, value)) {
                        return;
                    }
                    this.__offsetInTimecode = value;
                    this.OnPropertyChanged("offsetInTimecode");
                }
            }
            CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.Subtitle.StartOffsetTimeCode __offsetInTimecode;
        }
        /// <summary>
        /// Base for every level that can carry its own start offset and metadata: whole subtitle
        /// tracks, CEA-608 channels, CEA-708 services, XDS and Teletext pages. GetSubtitleTrack
        /// returns this base type so callers can treat every level alike.
        /// </summary>
        public class SubtitleLogicalTrackBase : ObjectWithApplyDefaultValue {
            public SubtitleStartOffset subtitleStartOffset {
                get { return this.__subtitleStartOffset; }
                set {
                    if(object.Equals(this.__subtitleStartOffset, value)) {
                        return;
                    }
                    this.__subtitleStartOffset = value;
                    this.OnPropertyChanged("subtitleStartOffset");
                }
            }
            SubtitleStartOffset __subtitleStartOffset;
            public UserDefinedMetadata userDefinedMetadata {
                get { return this.__userDefinedMetadata; }
                set {
                    if(object.Equals(this.__userDefinedMetadata, value)) {
                        return;
                    }
                    this.__userDefinedMetadata = value;
                    this.OnPropertyChanged("userDefinedMetadata");
                }
            }
            UserDefinedMetadata __userDefinedMetadata;

            public string getUserDefinedMetadataDisplay() {
                if(this.userDefinedMetadata == null) {
                    return null;
                }
                return this.userDefinedMetadata.getMetadataDisplay();
            }
        }
        /// <summary>
        /// One subtitle track of a file, matched against GetSubtitleTrackParam.trackID through
        /// trackIdx. Its nested parts hold per-channel overrides, and each part may be null until
        /// SetSubtitleStartOffset creates it.
        /// </summary>
        public class SubtitleTrack : SubtitleLogicalTrackBase {
            public int trackIdx {
                get { return this.__trackIdx; }
                set {
                    if(this.__trackIdx == value) {
                        return;
                    }
                    this.__trackIdx = value;
                    this.OnPropertyChanged("trackIdx");
                }
            }
            int __trackIdx;
            public CC_608_Data CC_608 {
                get { return this.__CC_608; }
                set {
                    if(object.Equals(this.__CC_608, value)) {
                        return;
                    }
                    this.__CC_608 = value;
                    this.OnPropertyChanged("CC_608");
                }
            }
            CC_608_Data __CC_608;
            public CC_708_Data CC_708 {
                get { return this.__CC_708; }
                set {
                    if(object.Equals(this.__CC_708, value)) {
                        return;
                    }
                    this.__CC_708 = value;
                    this.OnPropertyChanged("CC_708");
                }
            }
            CC_708_Data __CC_708;
            public XDS_Data XDS {
                get { return this.__XDS; }
                set {
                    if(object.Equals(this.__XDS, value)) {
                        return;
                    }
                    this.__XDS = value;
                    this.OnPropertyChanged("XDS");
                }
            }
            XDS_Data __XDS;
            public Teletext_Data Teletext {
                get { return this.__Teletext; }
                set {
                    if(object.Equals(this.__Teletext, value)) {
                        return;
                    }
                    this.__Teletext = value;
                    this.OnPropertyChanged("Teletext");
                }
            }
            Teletext_Data __Teletext;

            /// <summary>
            /// Four fixed channel slots, CC1 to CC4, each selected by the TrackSubType of the same
            /// name.
            /// </summary>
            public class CC_608_Data : ObjectWithApplyDefaultValue {
                public Channel CC1 {
                    get { return this.__CC1; }
                    set {
                        if(object.Equals(this.__CC1, value)) {
                            return;
                        }
                        this.__CC1 = value;
                        this.OnPropertyChanged("CC1");
                    }
                }
                Channel __CC1;
                public Channel CC2 {
                    get { return this.__CC2; }
                    set {
                        if(object.Equals(this.__CC2, value)) {
                            return;
                        }
                        this.__CC2 = value;
                        this.OnPropertyChanged("CC2");
                    }
                }
                Channel __CC2;
                public Channel CC3 {
                    get { return this.__CC3; }
                    set {
                        if(object.Equals(this.__CC3, value)) {
                            return;
                        }
                        this.__CC3 = value;
                        this.OnPropertyChanged("CC3");
                    }
                }
                Channel __CC3;
                public Channel CC4 {
                    get { return this.__CC4; }
                    set {
                        if(object.Equals(this.__CC4, value)) {
                            return;
                        }
                        this.__CC4 = value;
                        this.OnPropertyChanged("CC4");
                    }
                }
                Channel __CC4;

                public class Channel : SubtitleLogicalTrackBase{
                }
            }
            /// <summary>
            /// Six fixed service slots, S1 to S6, each selected by the TrackSubType of the same
            /// name.
            /// </summary>
            public class CC_708_Data : ObjectWithApplyDefaultValue {
                public Service S1 {
                    get { return this.__S1; }
                    set {
                        if(object.Equals(this.__S1, value)) {
                            return;
                        }
                        this.__S1 = value;
                        this.OnPropertyChanged("S1");
                    }
                }
                Service __S1;
                public Service S2 {
                    get { return this.__S2; }
                    set {
                        if(object.Equals(this.__S2, value)) {
                            return;
                        }
                        this.__S2 = value;
                        this.OnPropertyChanged("S2");
                    }
                }
                Service __S2;
                public Service S3 {
                    get { return this.__S3; }
                    set {
                        if(object.Equals(this.__S3, value)) {
                            return;
                        }
                        this.__S3 = value;
                        this.OnPropertyChanged("S3");
                    }
                }
                Service __S3;
                public Service S4 {
                    get { return this.__S4; }
                    set {
                        if(object.Equals(this.__S4, value)) {
                            return;
                        }
                        this.__S4 = value;
                        this.OnPropertyChanged("S4");
                    }
                }
                Service __S4;
                public Service S5 {
                    get { return this.__S5; }
                    set {
                        if(object.Equals(this.__S5, value)) {
                            return;
                        }
                        this.__S5 = value;
                        this.OnPropertyChanged("S5");
                    }
                }
                Service __S5;
                public Service S6 {
                    get { return this.__S6; }
                    set {
                        if(object.Equals(this.__S6, value)) {
                            return;
                        }
                        this.__S6 = value;
                        this.OnPropertyChanged("S6");
                    }
                }
                Service __S6;

                public class Service : SubtitleLogicalTrackBase {
                }
            }
            public class XDS_Data : SubtitleLogicalTrackBase {
            }
            /// <summary>
            /// Teletext overrides are kept per page in a list and matched through pageNumber.
            /// </summary>
            public class Teletext_Data : ObjectWithApplyDefaultValue {
                public List<Teletext_Page_Data> pages {
                    get { return this.__pages; }
                    set {
                        if(object.Equals(this.__pages, value)) {
                            return;
                        }
                        this.__pages = value;
                        this.OnPropertyChanged("pages");
                    }
                }
                List<Teletext_Page_Data> __pages;

                public class Teletext_Page_Data : SubtitleLogicalTrackBase {
                    public int pageNumber {
                        get { return this.__pageNumber; }
                        set {
                            if(this.__pageNumber == value) {
                                return;
                            }
                            this.__pageNumber = value;
                            this.OnPropertyChanged("pageNumber");
                        }
                    }
                    int __pageNumber;
                }
            }
        }

        /// <summary>
        /// Container serialized with the package. Entries are looked up by fileSequenceIdentifier,
        /// and the first match wins.
        /// </summary>
        public class FileSequencesProperties : ObjectWithApplyDefaultValue {
            public List<FileSequenceProperties> fileSequences {
                get { return this.__fileSequences; }
                set {
                    if(object.Equals(this.__fileSequences, value)) {
                        return;
                    }
                    this.__fileSequences = value;
                    this.OnPropertyChanged("fileSequences");
                }
            }
            List<FileSequenceProperties> __fileSequences;

            /// <summary>
            /// All settings for one file: a file-level subtitle start offset plus lists of
            /// subtitle, audio and video track settings. One entry can hold both video and subtitle
            /// tracks when a video's captions are configured, because both use that video's
            /// Video-kind key.
            /// </summary>
            public class FileSequenceProperties : ObjectWithApplyDefaultValue {
                public string fileSequenceIdentifier {
                    get { return this.__fileSequenceIdentifier; }
                    set {
                        if(string.Equals(this.__fileSequenceIdentifier, value, StringComparison.Ordinal)) {
                            return;
                        }
                        this.__fileSequenceIdentifier = value;
                        this.OnPropertyChanged("fileSequenceIdentifier");
                    }
                }
                string __fileSequenceIdentifier;
                /// <summary>
                /// File-level offset, the outermost fallback in GetSubtitleStartOffset.
                /// </summary>
                public SubtitleStartOffset subtitleStartOffset {
                    get { return this.__subtitleStartOffset; }
                    set {
                        if(object.Equals(this.__subtitleStartOffset, value)) {
                            return;
                        }
                        this.__subtitleStartOffset = value;
                        this.OnPropertyChanged("subtitleStartOffset");
                    }
                }
                SubtitleStartOffset __subtitleStartOffset;
                public List<SubtitleTrack> subtitleTracks {
                    get { return this.__subtitleTracks; }
                    set {
                        if(object.Equals(this.__subtitleTracks, value)) {
                            return;
                        }
                        this.__subtitleTracks = value;
                        this.OnPropertyChanged("subtitleTracks");
                    }
                }
                List<SubtitleTrack> __subtitleTracks;

                public List<AudioTrack> audioTracks {
                    get { return this.__audioTracks; }
                    set {
                        if(object.Equals(this.__audioTracks, value)) {
                            return;
                        }
                        this.__audioTracks = value;
                        this.OnPropertyChanged("audioTracks");
                    }
                }
                List<AudioTrack> __audioTracks;

                public List<VideoTrack> videoTracks {
                    get { return this.__videoTracks; }
                    set {
                        if(object.Equals(this.__videoTracks, value)) {
                            return;
                        }
                        this.__videoTracks = value;
                        this.OnPropertyChanged("videoTracks");
                    }
                }
                List<VideoTrack> __videoTracks;

                /// <summary>
                /// Finds the SubtitleTrack whose trackIdx equals param.trackID, then narrows it by
                /// trackSubType. A null sub-type, or any sub-type without a case such as DVB,
                /// returns the whole track. A CC or service sub-type returns that slot, which is
                /// null if never set. Teletext requires a page number: without one the result is
                /// null. With an empty page list it returns the whole track; otherwise it returns
                /// the matching page or null.
                /// </summary>
                public SubtitleLogicalTrackBase GetSubtitleTrack(GetSubtitleTrackParam param) {
                    if(param == null) {
                        return null;
                    }
                    // Checked before the track lookup, so a Teletext request without a page is
                    // refused whatever tracks exist.
                    if(param.trackSubType.HasValue && (param.trackSubType.Value == GetSubtitleTrackParam.TrackSubType.Teletext) && !param.teletextPageNumber.HasValue) {
                        return null;
                    }

                    var lst = this.subtitleTracks;
                    // Takes the first SubtitleTrack with that trackIdx. A null list or no match
                    // returns null before the sub-type is looked at.
                    var subt = lst?.FirstOrDefault(st => st.trackIdx == param.trackID);
                    if(subt == null) {
                        return null;
                    }

                    switch(param.trackSubType) {
                        case GetSubtitleTrackParam.TrackSubType.CC_608_CC1:
                            return subt.CC_608?.CC1;
                        case GetSubtitleTrackParam.TrackSubType.CC_608_CC2:
                            return subt.CC_608?.CC2;
                        case GetSubtitleTrackParam.TrackSubType.CC_608_CC3:
                            return subt.CC_608?.CC3;
                        case GetSubtitleTrackParam.TrackSubType.CC_608_CC4:
                            return subt.CC_608?.CC4;
                        case GetSubtitleTrackParam.TrackSubType.CC_708_S1:
                            return subt.CC_708?.S1;
                        case GetSubtitleTrackParam.TrackSubType.CC_708_S2:
                            return subt.CC_708?.S2;
                        case GetSubtitleTrackParam.TrackSubType.CC_708_S3:
                            return subt.CC_708?.S3;
                        case GetSubtitleTrackParam.TrackSubType.CC_708_S4:
                            return subt.CC_708?.S4;
                        case GetSubtitleTrackParam.TrackSubType.CC_708_S5:
                            return subt.CC_708?.S5;
                        case GetSubtitleTrackParam.TrackSubType.CC_708_S6:
                            return subt.CC_708?.S6;
                        case GetSubtitleTrackParam.TrackSubType.XDS:
                            return subt.XDS;
                        case GetSubtitleTrackParam.TrackSubType.Teletext:
                            // With pages present, a page number that matches nothing yields null.
                            // With no pages, the break falls through to returning the whole track.
                            var lstpage = subt.Teletext?.pages;
                            if(!lstpage.IsNullOrEmpty()) {
                                return lstpage.FirstOrDefault(tp => tp.pageNumber == param.teletextPageNumber);
                            }
                            break;
                    }

                    return subt;
                }

                /// <summary>
                /// Returns the most specific offset that is set, falling back from sub-channel to
                /// track to file. Example: the file offset is A, track 2 has no offset, and CC1 of
                /// track 2 has offset B. Then trackID 2 with CC_608_CC1 gives B, with CC_608_CC2
                /// gives A, and with no sub-type also gives A. A null param, or Teletext without a
                /// page, returns the file offset.
                /// </summary>
                public SubtitleStartOffset GetSubtitleStartOffset(GetSubtitleTrackParam param) {
                    if(param == null) {
                        return this.subtitleStartOffset;
                    }
                    if(param.trackSubType.HasValue && (param.trackSubType.Value == GetSubtitleTrackParam.TrackSubType.Teletext) && !param.teletextPageNumber.HasValue) {
                        return this.subtitleStartOffset;
                    }

                    var rtn = this.subtitleStartOffset;

                    var lst = this.subtitleTracks;
                    if(!lst.IsNullOrEmpty()) {
                        var subt = lst.FirstOrDefault(st => st.trackIdx == param.trackID);
                        if(subt != null) {
                            // Starts from the track's own offset, so a sub-channel without one
                            // falls back to it.
                            var trackRtn = subt.subtitleStartOffset;
                            switch(param.trackSubType) {
                                case GetSubtitleTrackParam.TrackSubType.CC_608_CC1: {
                                        var val = subt.CC_608?.CC1?.subtitleStartOffset;
                                        if(val != null) {
                                            trackRtn = val;
                                        }
                                    } break;
                                case GetSubtitleTrackParam.TrackSubType.CC_608_CC2: {
                                        var val = subt.CC_608?.CC2?.subtitleStartOffset;
                                        if(val != null) {
                                            trackRtn = val;
                                        }
                                    } break;
                                case GetSubtitleTrackParam.TrackSubType.CC_608_CC3: {
                                        var val = subt.CC_608?.CC3?.subtitleStartOffset;
                                        if(val != null) {
                                            trackRtn = val;
                                        }
                                    } break;
                                case GetSubtitleTrackParam.TrackSubType.CC_608_CC4: {
                                        var val = subt.CC_608?.CC4?.subtitleStartOffset;
                                        if(val != null) {
                                            trackRtn = val;
                                        }
                                    } break;
                                case GetSubtitleTrackParam.TrackSubType.CC_708_S1: {
                                        var val = subt.CC_708?.S1?.subtitleStartOffset;
                                        if(val != null) {
                                            trackRtn = val;
                                        }
                                    } break;
                                case GetSubtitleTrackParam.TrackSubType.CC_708_S2: {
                                        var val = subt.CC_708?.S2?.subtitleStartOffset;
                                        if(val != null) {
                                            trackRtn = val;
                                        }
                                    } break;
                                case GetSubtitleTrackParam.TrackSubType.CC_708_S3: {
                                        var val = subt.CC_708?.S3?.subtitleStartOffset;
                                        if(val != null) {
                                            trackRtn = val;
                                        }
                                    } break;
                                case GetSubtitleTrackParam.TrackSubType.CC_708_S4: {
                                        var val = subt.CC_708?.S4?.subtitleStartOffset;
                                        if(val != null) {
                                            trackRtn = val;
                                        }
                                    } break;
                                case GetSubtitleTrackParam.TrackSubType.CC_708_S5: {
                                        var val = subt.CC_708?.S5?.subtitleStartOffset;
                                        if(val != null) {
                                            trackRtn = val;
                                        }
                                    } break;
                                case GetSubtitleTrackParam.TrackSubType.CC_708_S6: {
                                        var val = subt.CC_708?.S6?.subtitleStartOffset;
                                        if(val != null) {
                                            trackRtn = val;
                                        }
                                    } break;
                                case GetSubtitleTrackParam.TrackSubType.XDS: {
                                        var val = subt.XDS?.subtitleStartOffset;
                                        if(val != null) {
                                            trackRtn = val;
                                        }
                                    } break;
                                case GetSubtitleTrackParam.TrackSubType.Teletext: {
                                        var lstpage = subt.Teletext?.pages;
                                        if(!lstpage.IsNullOrEmpty()) {
                                            var val = lstpage.FirstOrDefault(tp => tp.pageNumber == param.teletextPageNumber)?.subtitleStartOffset;
                                            if(val != null) {
                                                trackRtn = val;
                                            }
                                        }
                                    } break;
                            }
                            // Only a non-null result replaces the file-level offset, which
                            // completes the fallback chain.
                            if(trackRtn != null) {
                                rtn = trackRtn;
                            }
                        }
                    }

                    return rtn;
                }
                /// <summary>
                /// Writes an offset at the level named by param, creating on the way the
                /// SubtitleTrack, its CC_608, CC_708, XDS or Teletext part, and the slot or page. A
                /// null trackSubType sets the track-level offset. Passing a null offset clears that
                /// level, so GetSubtitleStartOffset falls back to the next outer one. A null param,
                /// or Teletext without a page, changes nothing.
                /// </summary>
                public void SetSubtitleStartOffset(GetSubtitleTrackParam param, SubtitleStartOffset subtitleStartOffsetValue) {
                    if(param == null) {
                        return;
                    }
                    if(param.trackSubType.HasValue && (param.trackSubType.Value == GetSubtitleTrackParam.TrackSubType.Teletext) && !param.teletextPageNumber.HasValue) {
                        return;
                    }

                    // A null list is replaced by a new one, and that new list is attached to this
                    // entry only by the assignment at the end, which is why that assignment is
                    // needed. For an existing list, the assignment is the same reference and
                    // raises nothing.
                    var lst = this.subtitleTracks;
                    if(lst == null) {
                        lst = new List<SubtitleTrack>();
                    }
                    var subt = lst.FirstOrDefault(st => st.trackIdx == param.trackID);
                    // The track entry is created before the sub-type is examined, so it exists
                    // whichever branch follows.
                    if(subt == null) {
                        subt = new AssetPackage.SubtitleTrack {
                            trackIdx = param.trackID,
                        };
                        lst.Add(subt);
                    }

                    switch(param.trackSubType) {
                        // Matches a TrackSubType? without a value, meaning a request for the whole
                        // track.
                        case null:
                            subt.subtitleStartOffset = subtitleStartOffsetValue;
                            break;
                        case GetSubtitleTrackParam.TrackSubType.CC_608_CC1: {
                                if(subt.CC_608 == null) {
                                    subt.CC_608 = new SubtitleTrack.CC_608_Data();
                                }
                                if(subt.CC_608.CC1 == null) {
                                    subt.CC_608.CC1 = new SubtitleTrack.CC_608_Data.Channel();
                                }
                                subt.CC_608.CC1.subtitleStartOffset = subtitleStartOffsetValue;
                            }
                            break;
                        case GetSubtitleTrackParam.TrackSubType.CC_608_CC2: {
                                if(subt.CC_608 == null) {
                                    subt.CC_608 = new SubtitleTrack.CC_608_Data();
                                }
                                if(subt.CC_608.CC2 == null) {
                                    subt.CC_608.CC2 = new SubtitleTrack.CC_608_Data.Channel();
                                }
                                subt.CC_608.CC2.subtitleStartOffset = subtitleStartOffsetValue;
                            } break;
                        case GetSubtitleTrackParam.TrackSubType.CC_608_CC3: {
                                if(subt.CC_608 == null) {
                                    subt.CC_608 = new SubtitleTrack.CC_608_Data();
                                }
                                if(subt.CC_608.CC3 == null) {
                                    subt.CC_608.CC3 = new SubtitleTrack.CC_608_Data.Channel();
                                }
                                subt.CC_608.CC3.subtitleStartOffset = subtitleStartOffsetValue;
                            } break;
                        case GetSubtitleTrackParam.TrackSubType.CC_608_CC4: {
                                if(subt.CC_608 == null) {
                                    subt.CC_608 = new SubtitleTrack.CC_608_Data();
                                }
                                if(subt.CC_608.CC4 == null) {
                                    subt.CC_608.CC4 = new SubtitleTrack.CC_608_Data.Channel();
                                }
                                subt.CC_608.CC4.subtitleStartOffset = subtitleStartOffsetValue;
                            } break;
                        case GetSubtitleTrackParam.TrackSubType.CC_708_S1: {
                                if(subt.CC_708 == null) {
                                    subt.CC_708 = new SubtitleTrack.CC_708_Data();
                                }
                                if(subt.CC_708.S1 == null) {
                                    subt.CC_708.S1 = new SubtitleTrack.CC_708_Data.Service();
                                }
                                subt.CC_708.S1.subtitleStartOffset = subtitleStartOffsetValue;
                            } break;
                        case GetSubtitleTrackParam.TrackSubType.CC_708_S2: {
                                if(subt.CC_708 == null) {
                                    subt.CC_708 = new SubtitleTrack.CC_708_Data();
                                }
                                if(subt.CC_708.S2 == null) {
                                    subt.CC_708.S2 = new SubtitleTrack.CC_708_Data.Service();
                                }
                                subt.CC_708.S2.subtitleStartOffset = subtitleStartOffsetValue;
                            } break;
                        case GetSubtitleTrackParam.TrackSubType.CC_708_S3: {
                                if(subt.CC_708 == null) {
                                    subt.CC_708 = new SubtitleTrack.CC_708_Data();
                                }
                                if(subt.CC_708.S3 == null) {
                                    subt.CC_708.S3 = new SubtitleTrack.CC_708_Data.Service();
                                }
                                subt.CC_708.S3.subtitleStartOffset = subtitleStartOffsetValue;
                            } break;
                        case GetSubtitleTrackParam.TrackSubType.CC_708_S4: {
                                if(subt.CC_708 == null) {
                                    subt.CC_708 = new SubtitleTrack.CC_708_Data();
                                }
                                if(subt.CC_708.S4 == null) {
                                    subt.CC_708.S4 = new SubtitleTrack.CC_708_Data.Service();
                                }
                                subt.CC_708.S4.subtitleStartOffset = subtitleStartOffsetValue;
                            } break;
                        case GetSubtitleTrackParam.TrackSubType.CC_708_S5: {
                                if(subt.CC_708 == null) {
                                    subt.CC_708 = new SubtitleTrack.CC_708_Data();
                                }
                                if(subt.CC_708.S5 == null) {
                                    subt.CC_708.S5 = new SubtitleTrack.CC_708_Data.Service();
                                }
                                subt.CC_708.S5.subtitleStartOffset = subtitleStartOffsetValue;
                            } break;
                        case GetSubtitleTrackParam.TrackSubType.CC_708_S6: {
                                if(subt.CC_708 == null) {
                                    subt.CC_708 = new SubtitleTrack.CC_708_Data();
                                }
                                if(subt.CC_708.S6 == null) {
                                    subt.CC_708.S6 = new SubtitleTrack.CC_708_Data.Service();
                                }
                                subt.CC_708.S6.subtitleStartOffset = subtitleStartOffsetValue;
                            } break;
                        case GetSubtitleTrackParam.TrackSubType.XDS: {
                                if(subt.XDS == null) {
                                    subt.XDS = new SubtitleTrack.XDS_Data();
                                }
                                subt.XDS.subtitleStartOffset = subtitleStartOffsetValue;
                            } break;
                        case GetSubtitleTrackParam.TrackSubType.Teletext: {
                                if(subt.Teletext == null) {
                                    subt.Teletext = new SubtitleTrack.Teletext_Data();
                                }
                                if(subt.Teletext.pages == null) {
                                    subt.Teletext.pages = new List<SubtitleTrack.Teletext_Data.Teletext_Page_Data>();
                                }
                                // The guard at the top ensures teletextPageNumber has a value, so
                                // the Value read below cannot throw.
                                var page = subt.Teletext.pages.FirstOrDefault(p => p.pageNumber == param.teletextPageNumber);
                                if(page == null) {
                                    page = new SubtitleTrack.Teletext_Data.Teletext_Page_Data {
                                        pageNumber = param.teletextPageNumber.Value,
                                    };
                                    subt.Teletext.pages.Add(page);
                                }
                                page.subtitleStartOffset = subtitleStartOffsetValue;
                            } break;
                    }

                    this.subtitleTracks = lst;
                }

                /// <summary>
                /// Addresses one subtitle level. trackID is the track index within the file, and
                /// trackSubType is an optional channel, service, XDS or Teletext selector.
                /// teletextPageNumber is the page and is required when trackSubType is Teletext.
                /// Lookups that start from a caption track number overwrite trackID.
                /// </summary>
                public class GetSubtitleTrackParam {
                    public int trackID;
                    public TrackSubType? trackSubType = null;
                    public int? teletextPageNumber = null;

                    public enum TrackSubType {
                        CC_608_CC1,
                        CC_608_CC2,
                        CC_608_CC3,
                        CC_608_CC4,
                        CC_708_S1,
                        CC_708_S2,
                        CC_708_S3,
                        CC_708_S4,
                        CC_708_S5,
                        CC_708_S6,
                        XDS,
                        Teletext,
                        DVB,
                    }
                }
            }
        }

        /// <summary>
        /// Picks which collection getFileSequenceIdentifier searches and supplies the prefix of
        /// generated keys.
        /// </summary>
        public enum FileSequenceType {
            Video,
            Audio,
            Subtitle,
        }
        public class SubtitleAsset : CommonClass.Data.AssetPackage.Asset {
            /// <summary>
            /// Builds a subtitle asset for the same file as a video. path and encryptedKey are
            /// assigned directly, while dcpData and compositionData go through
            /// CloneByJsonSerialization. fileSequenceIdentifier is not copied, so the new asset
            /// gets a generated Subtitle key, based on SequenceIndex when composition data is
            /// present.
            /// </summary>
            public static AssetPackage.SubtitleAsset CopyFromVideoAsset(CommonClass.Data.AssetPackage.VideoAsset video) {
                return new AssetPackage.SubtitleAsset {
                    path = video.path,
                    encryptedKey = video.encryptedKey,
                    dcpData = video.dcpData.CloneByJsonSerialization(),
                    compositionData = video.compositionData.CloneByJsonSerialization(),
                };
            }
        }
        /// <summary>
        /// One image folder. dataForFFMpeg is created in the constructor, so it starts non-null.
        /// </summary>
        public class ImageSequenceAsset : ObjectWithApplyDefaultValue {
            public string dirPath {
                get { return this.__dirPath; }
                set {
                    if(string.Equals(this.__dirPath, value, StringComparison.Ordinal)) {
                        return;
                    }
                    this.__dirPath = value;
                    this.OnPropertyChanged("dirPath");
                }
            }
            string __dirPath;
            public string startFilename {
                get { return this.__startFilename; }
                set {
                    if(string.Equals(this.__startFilename, value, StringComparison.Ordinal)) {
                        return;
                    }
                    this.__startFilename = value;
                    this.OnPropertyChanged("startFilename");
                }
            }
            string __startFilename;

            public DataForFFMpeg dataForFFMpeg {
                get { return this.__dataForFFMpeg; }
                set {
                    if(object.Equals(this.__dataForFFMpeg, value)) {
                        return;
                    }
                    this.__dataForFFMpeg = value;
                    this.OnPropertyChanged("dataForFFMpeg");
                }
            }
            DataForFFMpeg __dataForFFMpeg;
            public ImageSequenceAsset() {
                this.dataForFFMpeg = new DataForFFMpeg();
            }
            /// <summary>
            /// Plain fields: changing them raises no PropertyChanged, and Json.NET serializes them
            /// as public fields.
            /// </summary>
            public class DataForFFMpeg : ObjectWithApplyDefaultValue {
                public string strFormat;
                public int startNumber;
            }
        }
        /// <summary>
        /// Implements INotifyPropertyChanged itself and starts with an empty audios collection. The
        /// NonSerialized attribute on the event's backing field keeps handlers out of binary
        /// serialization, and Json.NET does not write events.
        /// </summary>
        public class AudioChannel : INotifyPropertyChanged {
            public ObservableCollection<CommonClass.Data.AssetPackage.Asset> audios {
                get { return this._audios; }
                set {
                    if(object.Equals(this._audios, value)) {
                        return;
                    }
                    this._audios = value;
                    this.OnPropertyChanged("audios");
                }
            }
            ObservableCollection<CommonClass.Data.AssetPackage.Asset> _audios;
            public AudioChannel() {
                this.audios = new ObservableCollection<CommonClass.Data.AssetPackage.Asset>();
            }
            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// Copies the delegate to a local first, so a handler removed on another thread between
            /// the check and the call cannot cause a NullReferenceException.
            /// </summary>
            public virtual void OnPropertyChanged(string propertyName) {
                PropertyChangedEventHandler ev = this.PropertyChanged;
                if(ev != null) {
                    ev(this, new PropertyChangedEventArgs(propertyName));
                }
            }
        }
        /// <summary>
        /// A position given in up to three text forms. handled is runtime-only state and is
        /// excluded from JSON.
        /// </summary>
        public class MarkInOutPosition {
            [JsonIgnore] public bool handled { get; set; } = false;
            public string timecode { get; set; }
            public string controlTimecode { get; set; }
            public string time { get; set; }
        }
        public class StartPosition {
            [JsonIgnore] public bool handled { get; set; } = false;
            public long? frame { get; set; }
            public string timecode { get; set; }
            public string controlTimecode { get; set; }
            public string time { get; set; }
        }
        /// <summary>
        /// Scaling settings held as plain values with change notices; nothing in this class
        /// computes sizes from them.
        /// </summary>
        public class ScalingData: INotifyPropertyChanged {
            public bool keepAspectRatio {
                get { return this.__keepAspectRatio; }
                set {
                    if(this.__keepAspectRatio == value) { return; }
                    this.__keepAspectRatio = value;
                    this.OnPropertyChanged("keepAspectRatio");
                }
            }
            bool __keepAspectRatio;
            public int width {
                get { return this.__width; }
                set {
                    if(this.__width == value) { return; }
                    this.__width = value;
                    this.OnPropertyChanged("width");
                }
            }
            int __width;
            public int height {
                get { return this.__height; }
                set {
                    if(this.__height == value) { return; }
                    this.__height = value;
                    this.OnPropertyChanged("height");
                }
            }
            int __height;
            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;
            public virtual void OnPropertyChanged(string propertyName) {
                PropertyChangedEventHandler ev = this.PropertyChanged;
                if(ev != null) {
                    ev(this, new PropertyChangedEventArgs(propertyName));
                }
            }

        }
        /// <summary>
        /// Holds only Url, which isNetworkStream and availableOpenFilePath read.
        /// </summary>
        public class NetworkStream : ObjectWithApplyDefaultValue {
            public string Url {
                get { return this.__Url; }
                set {
                    if(string.Equals(this.__Url, value, StringComparison.Ordinal)) {
                        return;
                    }
                    this.__Url = value;
                    this.OnPropertyChanged("Url");
                }
            }
            string __Url;
        }
        /// <summary>
        /// Stores both a frame count and a millisecond value next to a DelayType of Frame or Time.
        /// Nothing in this class converts between them.
        /// </summary>
        public class AudioDelay : ObjectWithApplyDefaultValue {
            public DelayType delayType {
                get { return this.__delayType; }
                set {
                    if(this.__delayType == value) { return; }
                    this.__delayType = value;
                    this.OnPropertyChanged("delayType");
                }
            }
            DelayType __delayType;
            public long frames {
                get { return this.__frames; }
                set {
                    if(this.__frames == value) { return; }
                    this.__frames = value;
                    this.OnPropertyChanged("frames");
                }
            }
            long __frames;
            public long milliSeconds {
                get { return this.__milliSeconds; }
                set {
                    if(this.__milliSeconds == value) { return; }
                    this.__milliSeconds = value;
                    this.OnPropertyChanged("milliSeconds");
                }
            }
            long __milliSeconds;
            public enum DelayType {
                Frame,
                Time,
            }
        }
        /// <summary>
        /// The constructor creates timecode, so a new delay starts with a non-null Timecode.
        /// </summary>
        public class SubtitleDelay : ObjectWithApplyDefaultValue {
            public DelayType delayType {
                get { return this.__delayType; }
                set {
                    if(this.__delayType == value) { return; }
                    this.__delayType = value;
                    this.OnPropertyChanged("delayType");
                }
            }
            DelayType __delayType;
            public long milliSeconds {
                get { return this.__milliSeconds; }
                set {
                    if(this.__milliSeconds == value) { return; }
                    this.__milliSeconds = value;
                    this.OnPropertyChanged("milliSeconds");
                }
            }
            long __milliSeconds;
            public Timecode timecode {
                get { return this.__timecode; }
                set {
                    if(object.Equals(this.__timecode, value)) {
                        return;
                    }
                    this.__timecode = value;
                    this.OnPropertyChanged("timecode");
                }
            }
            Timecode __timecode;

            public SubtitleDelay() {
                this.timecode = new Timecode();
            }

            /// <summary>
            /// Writes this delay into appSet.subtitle. delayType maps Time to Time and Timecode to
            /// Timecode, and milliSeconds goes to startOffset. timecode is copied field by field
            /// into a new StartOffsetTimeCode, with minute and second landing in min and sec. A
            /// null timecode writes a default StartOffsetTimeCode, so the settings receive an
            /// object on every path.
            /// </summary>
            public void ConvertAndSetToAppSettings(CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings appSet) {
                switch(this.delayType) {
                    case DelayType.Time:
                        appSet.subtitle.startOffsetType = CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.Subtitle.StartOffsetType.Time;
                        break;
                    case DelayType.Timecode:
                        appSet.subtitle.startOffsetType = CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.Subtitle.StartOffsetType.Timecode;
                        break;
                }
                appSet.subtitle.startOffset = this.milliSeconds;

                CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.Subtitle.StartOffsetTimeCode startOffsetTimecode = null;
                if(this.timecode != null) {
                    startOffsetTimecode = new CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.Subtitle.StartOffsetTimeCode {
                        isNegative = this.timecode.isNegative,
                        hour = this.timecode.hour,
                        min = this.timecode.minute,
                        sec = this.timecode.second,
                        frame = this.timecode.frame,
                    };
                }
                else {
                    startOffsetTimecode = new CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.Subtitle.StartOffsetTimeCode();
                }
                appSet.subtitle.startOffsetTimecode = startOffsetTimecode;
            }
            /// <summary>
            /// Reverse of ConvertAndSetToAppSettings. Null settings or a null subtitle section give
            /// null. A startOffsetType other than Time or Timecode leaves delayType at its default,
            /// Time. A null startOffsetTimecode keeps the Timecode made by the constructor.
            /// </summary>
            public static AssetPackage.SubtitleDelay ConvertFromAppSettings(CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings appSet) {
                if(appSet == null) {
                    return null;
                }
                if(appSet.subtitle == null) {
                    return null;
                }
                var rtn = new AssetPackage.SubtitleDelay();
                switch(appSet.subtitle.startOffsetType) {
                    case CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.Subtitle.StartOffsetType.Time:
                        rtn.delayType = DelayType.Time;
                        break;
                    case CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.Subtitle.StartOffsetType.Timecode:
                        rtn.delayType = DelayType.Timecode;
                        break;
                }
                rtn.milliSeconds = appSet.subtitle.startOffset;
                if(appSet.subtitle.startOffsetTimecode != null) {
                    rtn.timecode = new AssetPackage.SubtitleDelay.Timecode {
                        isNegative = appSet.subtitle.startOffsetTimecode.isNegative,
                        hour = appSet.subtitle.startOffsetTimecode.hour,
                        minute = appSet.subtitle.startOffsetTimecode.min,
                        second = appSet.subtitle.startOffsetTimecode.sec,
                        frame = appSet.subtitle.startOffsetTimecode.frame,
                    };
                }
                return rtn;
            }

            public enum DelayType {
                Time,
                Timecode,
            }
            /// <summary>
            /// The Range attributes (hour 0 to 23, minute and second 0 to 59, frame 0 to 29) are
            /// metadata for validators that check them. The setters themselves store any short
            /// unchanged.
            /// </summary>
            public class Timecode : ObjectWithApplyDefaultValue {
                public bool isNegative {
                    get { return this.__isNegative; }
                    set {
                        if(this.__isNegative == value) { return; }
                        this.__isNegative = value;
                        this.OnPropertyChanged("isNegative");
                    }
                }
                bool __isNegative;
                [System.ComponentModel.DataAnnotations.Range(0, 23, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
                public short hour {
                    get { return this.__hour; }
                    set {
                        if(this.__hour == value) { return; }
                        this.__hour = value;
                        this.OnPropertyChanged("hour");
                    }
                }
                short __hour;
                [System.ComponentModel.DataAnnotations.Range(0, 59, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
                public short minute {
                    get { return this.__minute; }
                    set {
                        if(this.__minute == value) { return; }
                        this.__minute = value;
                        this.OnPropertyChanged("minute");
                    }
                }
                short __minute;
                [System.ComponentModel.DataAnnotations.Range(0, 59, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
                public short second {
                    get { return this.__second; }
                    set {
                        if(this.__second == value) { return; }
                        this.__second = value;
                        this.OnPropertyChanged("second");
                    }
                }
                short __second;
                [System.ComponentModel.DataAnnotations.Range(0, 29, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
                public short frame {
                    get { return this.__frame; }
                    set {
                        if(this.__frame == value) { return; }
                        this.__frame = value;
                        this.OnPropertyChanged("frame");
                    }
                }
                short __frame;
            }
        }
        public class SegmentDataFile : ObjectWithApplyDefaultValue {
            public string path {
                get { return this.__path; }
                set {
                    if(string.Equals(this.__path, value, StringComparison.Ordinal)) {
                        return;
                    }
                    this.__path = value;
                    this.OnPropertyChanged("path");
                }
            }
            string __path;
        }
        public class QcReportFile : ObjectWithApplyDefaultValue {
            public string path {
                get { return this.__path; }
                set {
                    if(string.Equals(this.__path, value, StringComparison.Ordinal)) {
                        return;
                    }
                    this.__path = value;
                    this.OnPropertyChanged("path");
                }
            }
            string __path;
        }
        /// <summary>
        /// Deserialize swallows any exception and returns null for input Json.NET cannot turn into
        /// this type, including null input. AssetPackage.Deserialize relies on that null to keep
        /// the original value.
        /// </summary>
        public class ExtData_IMF {
            public string cplID { get; set; }

            public static AssetPackage.ExtData_IMF Deserialize(string json) {
                try {
                    return JsonConvert.DeserializeObject<ExtData_IMF>(json);
                }
                catch(Exception) {
                }
                return null;
            }
        }
        public class MXFDumpData {
            public string filePath { get; set; }
            public string dumpText { get; set; }
        }

        /// <summary>
        /// Result of CheckFileDoesNotExists: Success plus general messages and the missing paths,
        /// grouped by kind. Every list starts empty, so entries can be added without null checks.
        /// </summary>
        public class CheckFileDoesNotExistsResult : ObjectWithApplyDefaultValue {
            public bool Success {
                get { return this.__Success; }
                set {
                    if(this.__Success == value) { return; }
                    this.__Success = value;
                    this.OnPropertyChanged("Success");
                }
            }
            bool __Success;

            public List<string> ErrMsgs {
                get { return this.__ErrMsgs; }
                set {
                    if(object.Equals(this.__ErrMsgs, value)) {
                        return;
                    }
                    this.__ErrMsgs = value;
                    this.OnPropertyChanged("ErrMsgs");
                }
            }
            List<string> __ErrMsgs = new List<string>();

            public List<string> VideoPaths {
                get { return this.__VideoPaths; }
                set {
                    if(object.Equals(this.__VideoPaths, value)) {
                        return;
                    }
                    this.__VideoPaths = value;
                    this.OnPropertyChanged("VideoPaths");
                }
            }
            List<string> __VideoPaths = new List<string>();

            public List<string> AudioPaths {
                get { return this.__AudioPaths; }
                set {
                    if(object.Equals(this.__AudioPaths, value)) {
                        return;
                    }
                    this.__AudioPaths = value;
                    this.OnPropertyChanged("AudioPaths");
                }
            }
            List<string> __AudioPaths = new List<string>();

            public List<string> SubtitlePaths {
                get { return this.__SubtitlePaths; }
                set {
                    if(object.Equals(this.__SubtitlePaths, value)) {
                        return;
                    }
                    this.__SubtitlePaths = value;
                    this.OnPropertyChanged("SubtitlePaths");
                }
            }
            List<string> __SubtitlePaths = new List<string>();

            public List<string> ImageSequencesFolderPaths {
                get { return this.__ImageSequencesFolderPaths; }
                set {
                    if(object.Equals(this.__ImageSequencesFolderPaths, value)) {
                        return;
                    }
                    this.__ImageSequencesFolderPaths = value;
                    this.OnPropertyChanged("ImageSequencesFolderPaths");
                }
            }
            List<string> __ImageSequencesFolderPaths = new List<string>();

            /// <summary>
            /// Returns null on success. Otherwise it gives one line per item in this order: general
            /// messages, image folders, videos, audio, subtitles, joined with Environment.NewLine.
            /// File lines show only Path.GetFileName, so a path ending in \clips\a.mxf shows a.mxf.
            /// </summary>
            public string GetDisplayErrorMsg() {
                if(this.Success) {
                    return null;
                }

                // Builds a copy, so repeated calls do not append to the stored ErrMsgs.
                var lst = new List<string>(this.ErrMsgs);
                if(!this.ImageSequencesFolderPaths.IsNullOrEmpty()) {
                    foreach(var path in this.ImageSequencesFolderPaths) {
                        lst.Add("Image sequence folder (" + Path.GetDirectoryName(path) + ") does not exist");
                    }
                }
                if(!this.VideoPaths.IsNullOrEmpty()) {
                    foreach(var path in this.VideoPaths) {
                        lst.Add("Video file (" + Path.GetFileName(path) + ") does not exist");
                    }
                }
                if(!this.AudioPaths.IsNullOrEmpty()) {
                    foreach(var path in this.AudioPaths) {
                        lst.Add("Audio file (" + Path.GetFileName(path) + ") does not exist");
                    }
                }
                if(!this.SubtitlePaths.IsNullOrEmpty()) {
                    foreach(var path in this.SubtitlePaths) {
                        lst.Add("Subtitle file (" + Path.GetFileName(path) + ") does not exist");
                    }
                }

                return lst.sJoin(Environment.NewLine);
            }
        }

        /// <summary>
        /// Writes the package with the shared settings, leaving out JsonIgnore members.
        /// </summary>
        public string Serialize() {
            return JsonConvert.SerializeObject(this, JsonSerializerSettings);
        }

        /// <summary>
        /// Reads a package with the same settings, so any $type outside the two allowed assemblies
        /// throws. A type_extData that comes back as a plain JObject, because no type name came
        /// with it, is re-read as ExtData_IMF; if that returns null, the JObject is kept. A null
        /// result, as for JSON null, is returned as is.
        /// </summary>
        public static AssetPackage Deserialize(string jsonStr) {
            var rtn = JsonConvert.DeserializeObject<AssetPackage>(jsonStr, JsonSerializerSettings);
            if(rtn != null) {
                if(rtn.type_extData != null) {
                    if(rtn.type_extData is JObject) {
                        var exd = ExtData_IMF.Deserialize(rtn.type_extData.ToString());
                        if(exd != null) {
                            rtn.type_extData = exd;
                        }
                    }
                }
            }
            return rtn;
        }

        /// <summary>
        /// Copies the file-related state of referenceAssetPackage onto targetAssetPackage through
        /// the setters, so change notices fire. videos, audioChannels and subtitles get new
        /// collections that hold the same item objects. imageSequences and extData share the
        /// reference's instances, and type_extData is cloned. fileSequencesProperties, marks,
        /// delays and networkStream on the target are left as they were.
        /// </summary>
        public static void UpdateAssetFiles(AssetPackage targetAssetPackage, AssetPackage referenceAssetPackage) {
            var refAssetPk = referenceAssetPackage;
            targetAssetPackage.type = referenceAssetPackage.type;
            targetAssetPackage.type_extData = referenceAssetPackage.type_extData == null ? null : referenceAssetPackage.type_extData.CloneByJsonSerialization();
            targetAssetPackage.extData = referenceAssetPackage.extData;
            targetAssetPackage.videos = new ObservableCollection<CommonClass.Data.AssetPackage.VideoAsset>(refAssetPk.videos);
            targetAssetPackage.audioChannels = new ObservableCollection<AudioChannel>(refAssetPk.audioChannels);
            targetAssetPackage.subtitles = new ObservableCollection<AssetPackage.SubtitleAsset>(refAssetPk.subtitles);
            targetAssetPackage.imageSequences = refAssetPk.imageSequences;
            targetAssetPackage.isImageSequence = refAssetPk.isImageSequence;

            targetAssetPackage.isOpenedFromPackage = refAssetPk.isOpenedFromPackage;
        }
        /// <summary>
        /// Returns a package set up for a stream whose URL is still to be entered. IsPlayable is
        /// true as soon as the NetworkStream exists, while isNetworkStream and
        /// availableOpenFilePath depend on the Url assigned to it later.
        /// </summary>
        public static AssetPackage GetNewAssetPackageFromNetworkStream() {
            return new AssetPackage {
                networkStream = new NetworkStream {
                    Url = "",
                },
            };
        }


        /// <summary>
        /// Builds the ordered list that caption TrackIdxData.fileIndex values index into: every
        /// video in order, then the subtitles whose extension, trimmed and lower-cased, is .mxf.
        /// Returns null when enableEmbeddedSubtitle is off. Example: videos [v0, v1] and subtitles
        /// [x.MXF, y.srt] give [v0, v1, x.MXF]. Changing the order or the filter here changes which
        /// asset each fileIndex selects.
        /// </summary>
        public List<CommonClass.Data.AssetPackage.Asset> GetListOfAssetsForLiveCaptions() {
            if(!this.enableEmbeddedSubtitle) {
                return null;
            }

            var supportedExtensions = new List<string>() {
				".mxf",
			};
            var lstAssets = this.subtitles.Where(n => supportedExtensions.Contains(Path.GetExtension(n.path).Trim().ToLower())).Cast<CommonClass.Data.AssetPackage.Asset>().ToList();

            if(!this.videos.IsNullOrEmpty()) {
                // Inserting at index 0 while walking videos backwards puts them at the front in
                // their original order: v1 is inserted first, then v0 in front of it.
                for(int i = (this.videos.Count - 1); i >= 0; i--) {
                    var vid = this.videos[i];
                    lstAssets.Insert(0, vid);
                }
            }

            return lstAssets;
        }

        /// <summary>
        /// Checks that the files a package needs are present and reports the missing ones. Network
        /// streams pass without checks. Image sequences check only their folders, with
        /// Directory.Exists. Other packages check videos, then audio from all channels, then
        /// subtitles, with File.Exists. Success becomes true only when nothing was recorded. An
        /// exception outside the per-path checks adds its message and leaves Success false.
        /// </summary>
        public AssetPackage.CheckFileDoesNotExistsResult CheckFileDoesNotExists() {
            var rtn = new CheckFileDoesNotExistsResult();
            if(this.isNetworkStream) {
                rtn.Success = true;
            }
            else {
                try {
                    if(this.isImageSequence) {
                        // An empty folder list becomes an error message, not a success.
                        if(this.imageSequences.IsNullOrEmpty()) {
                            rtn.ErrMsgs.Add("No image sequence folders");
                        }
                        else {
                            foreach(var v in this.imageSequences){
                                var path = v?.dirPath;
                                var flgExists = false;
                                // Each existence test is wrapped, so a path whose test throws is
                                // recorded as missing instead of ending the whole check.
                                try {
                                    flgExists = Directory.Exists(path);
                                }
                                catch(Exception){
                                }
                                if(!flgExists) {
                                    rtn.ImageSequencesFolderPaths.Add(path);
                                }
                            }
                        }
                    }
                    else {
                        // Without videos the check stops at once, so audio and subtitles are not
                        // examined and Success stays false.
                        if(this.videos.IsNullOrEmpty()) {
                            rtn.ErrMsgs.Add("No video files");
                            return rtn;
                        }
                        else {
                            foreach(var v in this.videos){
                                var path = v?.path;
                                var flgExists = false;
                                try {
                                    flgExists = File.Exists(path);
                                }
                                catch(Exception){
                                }
                                if(!flgExists) {
                                    rtn.VideoPaths.Add(path);
                                }
                            }
                        }
                        if(!this.audioChannels.IsNullOrEmpty()) {
                            var lstAudio = this.audioChannels.SelectMany(ac => ac.audios);
                            if(!lstAudio.IsNullOrEmpty()) {
                                foreach(var v in lstAudio){
                                    var path = v?.path;
                                    var flgExists = false;
                                    try {
                                        flgExists = File.Exists(path);
                                    }
                                    catch(Exception){
                                    }
                                    if(!flgExists) {
                                        rtn.AudioPaths.Add(path);
                                    }
                                }
                            }
                        }
                        if(!this.subtitles.IsNullOrEmpty()) {
                            foreach(var v in this.subtitles){
                                var path = v?.path;
                                var flgExists = false;
                                try {
                                    flgExists = File.Exists(path);
                                }
                                catch(Exception){
                                }
                                if(!flgExists) {
                                    rtn.SubtitlePaths.Add(path);
                                }
                            }
                        }
                    }

                    // Any entry in any list means failure; only a pass that recorded nothing
                    // reaches the line that sets Success.
                    var flgErr = (rtn.ErrMsgs.Count > 0) || (rtn.VideoPaths.Count > 0) || (rtn.AudioPaths.Count > 0) || (rtn.SubtitlePaths.Count > 0) || (rtn.ImageSequencesFolderPaths.Count > 0);
                    if(flgErr) {
                        return rtn;
                    }

                    rtn.Success = true;
                }
                catch(Exception ex){
                    // Covers failures outside the guarded Exists calls, such as while enumerating
                    // the collections. The message joins ErrMsgs, and Success stays false.
                    rtn.ErrMsgs.Add(ex.Message);
                }
            }
            return rtn;
        }
    }
}
