/*
 * Holds the web server's configuration in one shared instance, loaded from config.json in the
 * public product directory and pushed into the nginx configuration through
 * Configurations.ApplyToNginxConf. Loading falls back to defaults when the file is missing or
 * cannot be read, and it can override the base directory. Saving merges the newly serialized
 * settings into the JSON the file already holds instead of overwriting it. UpdateNginxPortNo runs
 * load, port change, apply and save in order on a fresh Manager, so a port change reaches both
 * nginx and the file.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using IXVELIO.ProgramPattern;
using System;
using System.ComponentModel.DataAnnotations;
using System.IO;

namespace IrisWebServerLibrary
{
    public class Manager : Singleton<Manager>
    {
        public class Paths
        {
            public static string ConfigurationFile = Path.Combine(Config.Paths.PublicProductDir, "config.json");
        }

        #region Webserver configurations

        public Configurations configurations { get; set; }

        public bool isDevelopmentEnvironment { get; set; }

        public void LoadConfigurations(string irisWebServerBaseDir = null)
        {
            // The two-argument overload never returns null, so ApplyToNginxConf runs on every
            // call, using defaults if the file could not be read.
            configurations = LoadConfigurations(Paths.ConfigurationFile, irisWebServerBaseDir);

            if (configurations != null)
            {
                @configurations.ApplyToNginxConf();
            }  
        }
        public void SaveConfigurations()
        {
            SaveConfigurations(configurations, Paths.ConfigurationFile);
        }

        public Configurations LoadConfigurations(string filePath, string irisWebServerBaseDir)
        {
            Configurations c = null;

            if (File.Exists(filePath))
            {
                try
                {
                    c = Configurations.Deserialize(File.ReadAllText(filePath));
                    // After deserializing, the nginx and php sections are given a reference back
                    // to their parent Configurations.
                    c.nginx.configurations = c;
                    c.php.configurations = c;
                }
                catch (Exception)
                {
                    
                }
            }

            if (c == null)
            {
                c = new Configurations();
            }

            // Only a non-blank argument replaces baseDir, trimmed of surrounding whitespace;
            // otherwise the value from the file or the default stays.
            if (!irisWebServerBaseDir.IsNullOrEmpty(false))
            {
                c.baseDir = irisWebServerBaseDir.Trim();
            }

            return c;
        }
        public static bool SaveConfigurations(Configurations configs, string filePath)
        {
            JObject existingData = null;

            try
            {
                // If the file is missing, blank or cannot be parsed, existingData stays null and
                // the new data is written as the whole file.
                if (File.Exists(filePath))
                {
                    if(!File.ReadAllText(filePath).IsNullOrEmpty(true))
                    {
                        existingData = JObject.Parse(File.ReadAllText(filePath));
                    }                    
                }
            }
            catch (Exception)
            {

            }

            try
            {
                JObject newData = JObject.Parse(configs.Serialize());

                if (existingData != null)
                {
                    // We don't want to leave any old properties, hence we remove the existing node before merging
                    if (existingData.ContainsKey("nginx"))
                    {
                        existingData.Remove("nginx");
                    }
                    if (existingData.ContainsKey("php"))
                    {
                        existingData.Remove("php");
                    }

                    // Keys with the same name take the new values, nested objects merge key by
                    // key, arrays are replaced whole, and top-level keys that the serializer does
                    // not write are kept. For example, existing {"nginx":{"old":1},"x":5} merged
                    // with new {"nginx":{"portNo":80}} gives {"x":5,"nginx":{"portNo":80}}.
                    existingData.Merge(newData, new JsonMergeSettings
                    {
                        MergeArrayHandling = MergeArrayHandling.Replace
                    });
                }
                else
                { 
                    existingData = newData;
                }


                // Write back the modified data into the file
                string output = existingData.ToString();
                File.WriteAllText(filePath, output);

                return true;
            }
            catch (Exception)
            {

            }

            return false;
        }

        #endregion

        /// <summary>
        /// Update nginx port number after configurations are modified
        /// </summary>
        /// <param name="portNo"></param>
        /// <param name="portNoSSL"></param>
        public static void UpdateNginxPortNo(int? portNo = null, int? portNoSSL = null)
        {
            if (portNo == null && portNoSSL == null)
            {
                // With neither port given, nothing is loaded, applied or written.
                return;
            }

            // This is a separate instance, not the shared one, and it loads from the default path
            // with no base directory override.
            var manager = new Manager();
            manager.LoadConfigurations();

            if (portNo != null)
            {
                manager.configurations.nginx.portNo = portNo.Value;
            }
            if (portNoSSL != null)
            {
                manager.configurations.nginx.portNoSSL = portNoSSL.Value;
            }

            // LoadConfigurations already applied the values from the file, so this second call is
            // the one that carries the new ports into the nginx configuration.
            manager.configurations.ApplyToNginxConf();

            manager.SaveConfigurations();
        }
    }
}
