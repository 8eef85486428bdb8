/*
 * Fixed license folder layout under the product's public directory: a License folder with
 * ForImport and Imported subfolders.
 */
using IXVELIO;
using System.IO;

namespace IrisWebServerLibrary.License
{
    public class LicenseFolderPaths
    {
        public static string FolderPath = Path.Combine(Config.Paths.PublicProductDir, "License");

        public static string PreImportDirectory = Path.Combine(FolderPath, "ForImport");
        public static string PostImportDirectory = Path.Combine(FolderPath, "Imported");
    }
}
