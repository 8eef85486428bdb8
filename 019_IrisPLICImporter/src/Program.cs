/*
 * Console entry point that imports licenses from the pre-import folder into the post-import
 * folder, exiting with 1 on success and 0 otherwise.
 */
using IrisWebServerLibrary.License;

namespace IrisPLICImporter
{
    class Program
    {
        static int Main(string[] args)
        {
            var preImportDirectory = LicenseFolderPaths.PreImportDirectory;
            var postImportDirectory = LicenseFolderPaths.PostImportDirectory;

            var res = PLICImporter.ImportPLICFile("", preImportDirectory, postImportDirectory);
            return res.Success == true ? 1 : 0;
        }
    }
}
