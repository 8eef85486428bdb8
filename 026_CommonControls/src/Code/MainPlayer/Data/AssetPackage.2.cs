using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using IXVELIO.DataTypeHandle;

namespace CommonControls.Code.MainPlayer.Data {
	/// <summary>
	/// Members Load (AXPlayerController.5.cs) uses and no part defines (missing in the first
	/// commit), written from that caller: the package's main playlist, its preview, and the
	/// choice of reachable file sources.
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
		/// The main content the player opens: the videos (or image sequences), the audio or a
		/// network stream. Null when the package has none of them (for example subtitles only).
		/// </summary>
		[JsonIgnore]
		public MainPlaylist originalMainPlaylist {
			get {
				var videoList = this.videos?.ToList() ?? new List<CommonClass.Data.AssetPackage.VideoAsset>();
				var firstAudio = this.audioChannels?.SelectMany(ac => ac.audios).FirstOrDefault();
				string path;
				if(videoList.Count > 0) {
					path = videoList[0].path;
				} else if(!this.imageSequences.IsNullOrEmpty()) {
					path = this.imageSequences[0].dirPath;
				} else if(firstAudio != null) {
					path = firstAudio.path;
				} else if(!(this.networkStream?.Url).IsNullOrEmpty()) {
					path = this.networkStream.Url;
				} else {
					return null;
				}
				return new MainPlaylist {
					Id = this.openFilePath.IsNullOrEmpty() ? path : this.openFilePath,
					Path = path,
					VideoList = videoList,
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
			public List<CommonClass.Data.AssetPackage.VideoAsset> VideoList { get; set; }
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
