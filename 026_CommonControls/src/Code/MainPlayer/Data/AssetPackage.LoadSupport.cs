using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using IXVELIO.DataTypeHandle;

namespace CommonControls.Code.MainPlayer.Data {
	/// <summary>
	/// Members Load (AXPlayerController.Load.cs) uses: the package's main playlist, its preview,
	/// the copy it plays, and the choice of reachable file sources.
	/// </summary>
	public partial class AssetPackage {
		/// <summary>
		/// True when the package holds nothing to open: no video, image sequence, audio,
		/// subtitle or network stream.
		/// </summary>
		public bool IsEmpty() {
			return this.videos.IsNullOrEmpty()
				&& this.imageSequences.IsNullOrEmpty()
				&& (this.audioChannels == null || this.audioChannels.All(ac => ac.audios.IsNullOrEmpty()))
				&& this.subtitles.IsNullOrEmpty()
				&& this.networkStream?.Url.IsNullOrEmpty() != false;
		}
		public bool IsNotEmpty() {
			return !this.IsEmpty();
		}

		/// <summary>
		/// The main content the player opens: the picture sources (video files, image-sequence
		/// folders or a network stream) and the audio files. Null when the package has neither
		/// (for example subtitles only).
		/// </summary>
		[JsonIgnore]
		public MainPlaylist originalMainPlaylist {
			get {
				var videoList = new List<string>();
				if(this.videos != null) {
					videoList.AddRange(this.videos.Select(v => v.path));
				}
				if(this.imageSequences != null) {
					videoList.AddRange(this.imageSequences.Select(s => s.dirPath));
				}
				if(this.isNetworkStream) {
					videoList.Add(this.networkStream.Url);
				}
				var audioList = this.audioChannels == null
					? new List<string>()
					: this.audioChannels.SelectMany(ac => ac.audios).Select(a => a.path).ToList();
				if(videoList.Count == 0 && audioList.Count == 0) {
					return null;
				}
				var path = videoList.Count > 0 ? videoList[0] : audioList[0];
				var openPath = this.availableOpenFilePath;
				return new MainPlaylist {
					Id = openPath.IsNullOrEmpty() ? path : openPath,
					Path = path,
					VideoList = videoList,
					AudioList = audioList,
				};
			}
		}
		[JsonIgnore]
		public bool haveMainContent {
			get { return this.originalMainPlaylist != null; }
		}

		public class MainPlaylist {
			public string Id { get; set; }
			public string Path { get; set; }
			public List<string> VideoList { get; set; }
			public List<string> AudioList { get; set; }
		}

		/// <summary>
		/// A preview file played in place of the main content (working track type Preview),
		/// and whether the main video and audio are shown with it.
		/// </summary>
		public PreviewAsset preview {
			get { return this.__preview; }
			set {
				if(object.Equals(this.__preview, value)) {
					return;
				}
				this.__preview = value;
				this.OnPropertyChanged("preview");
			}
		}
		PreviewAsset __preview;

		public class PreviewAsset {
			public string path { get; set; }
			public bool mainVideoShowed { get; set; }
			public bool mainAudioShowed { get; set; }
		}

		// When false, a package with subtitles turns off IMSC1 as the default rendering.
		public bool enableIMSC1Fallback { get; set; }

		// Folder of the main file of the last load, where a backup of the package is kept.
		[JsonIgnore]
		public string backupFileLastDirectory { get; set; }

		/// <summary>
		/// The copy Load resolves and plays: Clone's JSON round trip, with the members JSON leaves
		/// out ([JsonIgnore]) carried over, so the copy keeps its playlist item, its IMF data
		/// (extData), its start and mark positions and its file-compare state.
		/// </summary>
		public AssetPackage DeepCopy() {
			var copy = this.Clone();
			copy.playlistItem = this.playlistItem;
			copy.extData = this.extData;
			copy.startPosition = this.startPosition;
			copy.markInPosition = this.markInPosition;
			copy.markOutPosition = this.markOutPosition;
			copy.mxfDumpDatas = this.mxfDumpDatas;
			copy.forFileCompare = this.forFileCompare;
			copy.triggerForEditMarkInOutAfterAnalyzedFileDiff = this.triggerForEditMarkInOutAfterAnalyzedFileDiff;
			copy.backupFileLastDirectory = this.backupFileLastDirectory;
			return copy;
		}

		/// <summary>
		/// Picks for each file the source the player can reach: where the path cannot be found
		/// but its UNC form can, the UNC path is used.
		/// </summary>
		public void SelectMediaSourceResolution() {
			foreach(var asset in this.allAssets.ToList()) {
				if(asset == null || asset.path.IsNullOrEmpty() || File.Exists(asset.path)) {
					continue;
				}
				var unc = asset.unc_path;
				if(!unc.IsNullOrEmpty() && File.Exists(unc)) {
					asset.path = unc;
				}
			}
		}
	}
}
