/*
 * Holds the two directories that FileCacheManager maps between, and reads them from JSON.
 */
using CommonControls.Code.MainPlayer.Data;
using Newtonsoft.Json;
using IXVELIO.DataTypeHandle;
using System;
using static CommonControls.Code.MainPlayer.Data.AssetPackage;

namespace CommonControls.Code.MainPlayer.FileCache
{
    public class FileCacheSettings
    {
	    public string targetDir { get; set; }
	    public string cacheDir { get; set; }

        /// <summary>
        /// Returns null for input that IsNullOrEmpty(true) reports empty, or when Json.NET throws;
        /// otherwise it returns the parsed settings.
        /// </summary>
        public static FileCacheSettings Deserialize(string json)
        {
	        if (json.IsNullOrEmpty(true))
		        return null;
	        try
            {
                var fcSettings = JsonConvert.DeserializeObject<FileCacheSettings>(json);

                return fcSettings;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
