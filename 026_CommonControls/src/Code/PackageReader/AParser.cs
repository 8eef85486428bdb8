/*
 * Decides from a path alone whether a file may be worth parsing: any name accepted by
 * AReader.IsPossibleAssetMapFilename always passes, and any other file passes unless its extension
 * is on the exclusion list of media, subtitle, image and font types.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Documents;

namespace CommonControls.Code.PackageReader
{
    public abstract class AParser
    {
        public static readonly List<String> EXCLUDED_EXTENSIONS = new List<string> {
            ".mxf", ".emxf", ".avi", ".mov", ".dpx", ".tif", ".tiff", ".exr", ".mpg", ".mp4", ".m2t", ".m2ts", ".m2v", ".m2p", ".ts", ".gxf", ".wmv",
            ".wav", ".wmv", ".wma", ".mp3", ".ac3", ".ec3", ".aac", ".ast",
            ".csv", ".dfxp", ".itt", ".pac", ".scc", ".smi", ".srt", ".stl", ".ttml", ".890",
            ".bmp", ".gif", ".jpg", ".png", ".tga", ".ttf", ".vtt", ".webvtt", ".jp2"
                };
        public class NotParsableCPLFormatException : Exception{ }

        /// <summary>
        /// Matches the extension including its dot and case-sensitively, so "clip.mxf" is excluded
        /// but "clip.MXF" is not.
        /// </summary>
        public static bool IsExcluedParsableFileFormat(string filepath)
        {
            return EXCLUDED_EXTENSIONS.Contains(Path.GetExtension(filepath));
        }

        public static bool IsPossibleParsableFormat(string filepath)
        {

            if (AReader.IsPossibleAssetMapFilename(filepath))
            {
                return true;
            }
            else if (!IsExcluedParsableFileFormat(filepath)) {  return true; }

            return false;
        }

      


    }


}
