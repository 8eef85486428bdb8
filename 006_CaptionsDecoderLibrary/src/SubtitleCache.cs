/*
 * Builds and checks cache paths for subtitle output made from a source file. Each path joins the
 * source file name with its UTC last-write time, byte size and an optional version, so a changed
 * source gets a new cache name. FileExistsInSubtitleCache builds that path and returns it only
 * when the file exists.
 */
using System;
using System.IO;

namespace CaptionsDecoderLibrary
{
    public class SubtitleCache
    {
		/// <summary>
		/// Hyphens in place of slashes and colons keep the timestamp valid inside a file name.
		/// </summary>
		public const string sDateFormat = "MM-dd-yyyy HH-mm-ss";

		//---------------------------------------------------------------------------
		//	FileExistsInSubtitleCache
		//
		/// Look for a file with the specified name in the subtitle cache return 
		/// return the actual name if it exists or NULL if it does not.
		//---------------------------------------------------------------------------
		public static string FileExistsInSubtitleCache(string sDir, string sFile, int iVersion, string sFileExtension = "ast")
		{
			if (sDir == null || sFile == null)
			{
				return null;
			}

			// Any exception while building the path, such as reading the source's length, returns
			// null just like a cache miss.
			try
			{
				string sNewFile = ConvertFileNameToSubtitleCacheFormat(sDir, sFile, iVersion, sFileExtension);

				if (File.Exists(sNewFile) == true)
				{
					return sNewFile;
				}
				else
				{
					return null;
				}
			}
			catch (Exception)
			{
				 return null;
			}
        }

		//---------------------------------------------------------------------------
		//	  ConvertFileNameToSubtitleCacheFormat
		//
		//---------------------------------------------------------------------------
		public static string ConvertFileNameToSubtitleCacheFormat(string sDir, string sFullFilePath, int iVersion, 
			string sExtension = "ast")
		{
			if (sDir == null || sFullFilePath == null)
			{
				return null;
			}

			String lDateOrig = File.GetLastWriteTimeUtc(sFullFilePath).ToString(sDateFormat);
			FileInfo info = new FileInfo(sFullFilePath);
			long lByteSize = info.Length;

			String sOutFile = Path.GetFileName(sFullFilePath) + "-" + lDateOrig + "-" + lByteSize;
			// Example: "clip.mkv" of 1024 bytes, version 2, gives sDir/clip.mkv-<date>-1024-2.ast;
			// a version of 0 or less drops the "-2".
			return Path.Combine(sDir, sOutFile) + (iVersion > 0 ? "-" + iVersion : "") + 
				"." + sExtension;
		}
    }
}
