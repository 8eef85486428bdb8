/*
 * Maps each original asset filename to the path that is actually loaded, and keeps that map usable
 * as files move or disappear. AddAssetMap keeps the first path stored for a name, while
 * ReplaceFilenameInAssetMap overwrites it. AllFileExists checks every mapped path on disk, and
 * ReplaceNonExistentFiles asks the user through an open-file dialog for each missing path, writing
 * the answers back into the map.
 */
using System.Collections.Generic;
using Microsoft.Win32;
using CommonControls.Code.MainPlayer.DataTypeHandle;
using System.IO;
using System.Windows;

namespace CommonControls.Code.MainPlayer.Data
{
  //This class contains the objective, or "actual" files (ie, what you would want from that asset)
  public class AssetMap
  {
	public Dictionary<string, string> fileNameMap { get; set; } //Dictionary mapping, filename -> filepath for prefolder; filepath is what you will actually load

    #region classobjects
	public class AssetMapFileName
	{
			public string OriginalFilename { get; set; }
			public string CurrentFileName { get; set; }

	}

	#endregion

	#region constructors
	public AssetMap()
	{
			fileNameMap = new Dictionary<string, string>();
	}

	#endregion

	#region methods
        /// <summary>
        /// Uses the indexer, so it adds the key if absent and overwrites it otherwise, unlike
        /// AddAssetMap.
        /// </summary>
        public void ReplaceFilenameInAssetMap(string sOriginalFilename, string sNewFilename)
        {
			fileNameMap[sOriginalFilename] = sNewFilename;
        }
        /// <summary>
        /// An existing key is left unchanged: adding "a.mov"→"C:\x\a.mov" and then
        /// "a.mov"→"D:\y\a.mov" keeps "C:\x\a.mov".
        /// </summary>
        public void AddAssetMap(string sOriginalFileName, string sCurrentFileName)
    {
        if(!fileNameMap.ContainsKey(sOriginalFileName))
        {
        fileNameMap[sOriginalFileName] = sCurrentFileName;
        }
    }


		public void RemoveFile(string sOriginalFileName)
		{
        if(fileNameMap.ContainsKey(sOriginalFileName))
        {
                fileNameMap.Remove(sOriginalFileName);
        }
		}

		/// <summary>
		/// An empty map returns true. After the first missing file, File.Exists is no longer called
		/// for later entries, though the loop still runs to the end.
		/// </summary>
		public bool AllFileExists()
		{
			bool bRes = true;

			foreach (var item in fileNameMap)
			{
				if (bRes)
				{
					if (!File.Exists(item.Value))
					{
						bRes = false;
					}
				}
			}

			return bRes;
		}

    public bool FileInAssetMap(string sFilename)
    {
        return fileNameMap.ContainsKey(sFilename);
    }

    /// <summary>
    /// Returns null for an unknown name instead of throwing KeyNotFoundException.
    /// </summary>
    public string GetMappedFilename(string sOriginalFilename)
    {
				if (!fileNameMap.ContainsKey(sOriginalFilename)) { return null; }

        return fileNameMap[sOriginalFilename];
    }

    /// <summary>
    /// Returns false if the user cancels any dialog; those entries keep their old path, and the
    /// user is still prompted for each remaining missing file.
    /// </summary>
    public bool ReplaceNonExistentFiles(AssetPackage assets)
    {
			bool bRes = true;
			// Chosen paths are gathered here and written after the loop, because changing
			// fileNameMap while enumerating it would throw InvalidOperationException.
			Dictionary<string, string> updatedItems = new Dictionary<string, string>();

			foreach (var item in fileNameMap)
        {
					if (!File.Exists(item.Value))
					{
							Microsoft.Win32.OpenFileDialog OFD = new Microsoft.Win32.OpenFileDialog();

							// GetValueOrDefault turns a null dialog result into false, so a null
							// result counts as a cancel.
							if (OFD.ShowDialogWithoutException().GetValueOrDefault())
							{
								updatedItems[item.Key] = OFD.FileName; //Only change in case the file exists still
							}
							else
							{
								bRes = false;
							}
						}
        }

			foreach (var item in updatedItems)
			{
				fileNameMap[item.Key] = item.Value;
			}

			return bRes;
    }

    /// <summary>
    /// Keys come back in the dictionary's enumeration order.
    /// </summary>
    public List<string> GetOriginalFileList()
        {
            List<string> originalFiles = new List<string>();
            foreach (var item in fileNameMap)
            {
                originalFiles.Add(item.Key);
            }

            return originalFiles;
        }

		#endregion

	}
}
