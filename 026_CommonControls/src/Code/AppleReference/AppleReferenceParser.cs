/*
 * Builds an AssetPackage from a small .mov reference movie by running the MediaInfo tool for XML
 * output and reading the Source paths listed under its video and audio tracks. Load gates on
 * IsPossibleParsableFormat, runs MediaInfo, then resolves each Source against the movie's folder
 * through AutoCorrectPath. Video sources become the package's videos, and all audio sources share
 * one audio channel. Any failed check or exception yields null, never a partial package.
 */
using static CommonClass.Data.AssetPackage;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using IXVELIO.XML;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace CommonControls.Code.AppleReference
{
	public class AppleReferenceParser
	{
		public const string SUPPORTED_EXTENSION = ".mov";
		/// <summary>
		/// The limit is 1,048,576 bytes; a file of exactly that size still passes, since the check
		/// below uses a strict greater-than.
		/// </summary>
		public const long MAX_FILE_SIZE = (1024 * 1024); //1MB

		public const string SOURCE_PATH_PREFIX = "media.dir\\";

		/// <summary>
		/// The checks run from cheapest to dearest: the extension test needs no disk access and
		/// ignores case, so ".MOV" passes, and File.Exists guards the FileInfo length read.
		/// </summary>
		public static bool IsPossibleParsableFormat(string filepath)
		{
			if (!System.IO.Path.GetExtension(filepath).Equals(SUPPORTED_EXTENSION, System.StringComparison.OrdinalIgnoreCase))
			{
				return false;
			}
			if (!System.IO.File.Exists(filepath))
			{
				return false;
			}

			System.IO.FileInfo fileInfo = new System.IO.FileInfo(filepath);
			if (fileInfo.Length > MAX_FILE_SIZE)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Tries two candidates in turn and returns the first that exists on disk; if neither
		/// exists it still returns the plain combined path, so every asset gets some path.
		/// </summary>
		private static string AutoCorrectPath(string dir, string relativePath)
		{
			string retVal = System.IO.Path.Combine(dir, relativePath);
			retVal = retVal.FixSlashesFoWindowPath();
			if (System.IO.File.Exists(retVal))
			{
				return retVal;
			}

			string first3FoldersAssignToVideo = System.IO.Path.Combine(dir, relativePath.TrimStart(AppleReferenceParser.SOURCE_PATH_PREFIX));
			first3FoldersAssignToVideo = first3FoldersAssignToVideo.FixSlashesFoWindowPath();
			if (System.IO.File.Exists(first3FoldersAssignToVideo))
			{
				return first3FoldersAssignToVideo;
			}

			return retVal;
		}

		public static AssetPackage Load(string filepath)
		{
				if (!IsPossibleParsableFormat(filepath))
				{
					return null;
				}

				try
				{
					#region Open through MediaInfo directly
				// The path is quoted so that a name with spaces reaches MediaInfo as one argument.
				var res = IXVELIO.Util.ProcessHelper.RunProcess(CommonControls.Code.MainPlayer.ApplicationSettings.Config.Paths.MediaInfo
						, "--Output=XML \"" + IXVELIO.Util.FileUtil.PrependStringForLongFilenames(filepath) + "\"");
					#endregion

				if (res.output.IsNullOrEmpty())
				{
					return null;
				}

				XDocument doc = XDocument.Parse(res.output);
				doc.StripNamespace();

				XElement xeRoot = doc.XPathSelectElement("/MediaInfo/media");
				if (xeRoot == null)
				{
					return null;
				}

				IEnumerable<string> videoPathsLower =
					xeRoot.XPathSelectElements("track[@type=\"Video\"]/extra/Source")
					.Select(n => n.Value.Trim());

				if (videoPathsLower.IsNullOrEmpty())
				{
					return null;
				}


				string dir = System.IO.Path.GetDirectoryName(filepath);

				AssetPackage assetPackage = new AssetPackage();
				assetPackage.type = AssetPackage.Type.APPLE_REFERENCE;
				assetPackage.isOpenedFromPackage = true;

				assetPackage.enableEmbeddedSubtitle = true;
				assetPackage.videos = videoPathsLower.Select(
							n =>
							{
								return new VideoAsset()
								{
									path = AutoCorrectPath(dir, n)
								};

							}).ToObservableCollection<VideoAsset>();

				AssetPackage.AudioChannel audioChannel = new AssetPackage.AudioChannel();
				assetPackage.audioChannels.Add(audioChannel);
				// Unlike the video sources, audio Source values are used without trimming.
				audioChannel.audios = xeRoot.XPathSelectElements("track[@type=\"Audio\"]/extra/Source")
					.Select(
						n =>
						{
							return new Asset()
							{
								path = AutoCorrectPath(dir, n.Value)
							};
						}).ToObservableCollection<Asset>();


				if (assetPackage.subtitles.Count > 0)
				{
					assetPackage.enableSubtitlePreProcessing = true;
				}

				return assetPackage;
				}
				catch (Exception)
				{
					// Process, XML and path errors all end here and look the same to callers as a
					// failed check.
					return null;
				}


			}
	}
}
