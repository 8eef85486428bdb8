/*
 * Defines the job record that is stored in the job file and its parameters. Serialize and
 * Deserialize use one shared Json.NET settings object, which writes indented JSON and formats
 * dates with their UTC offset. Both methods swallow errors and return null, so callers must check
 * for null.
 */
using System;

using Newtonsoft.Json;

using IrisDB.Encryption;

namespace IrisAdminUpgradeHelper.Code.AdminUpgrade.Data
{
	public class UpgradeJob
	{
		public string id;
		public UpgradeJobStatus status;
		public DateTime? created_time;
		public DateTime? last_updated_time;
		public DateTime? start_time;
		public DateTime? finish_time;
		public UpgradeJobParams job_param;
		public string err_msg;
		public string downloaded_installer_save_path;

        /// <summary>
        /// Built once on first access and then shared. Reading and writing must use the same
        /// DateFormatString so that dates round-trip.
        /// </summary>
        private static JsonSerializerSettings _UpgradeJobSerializeSettings = null;
		public static JsonSerializerSettings UpgradeJobSerializeSettings
		{
			get
			{
				if (_UpgradeJobSerializeSettings == null)
				{
					_UpgradeJobSerializeSettings = new JsonSerializerSettings
					{
						DateFormatString = "yyyy-MM-ddTHH:mm:sszzz",
						Formatting = Formatting.Indented
					};
				}

				return _UpgradeJobSerializeSettings;
			}
		}

		public static UpgradeJob Deserialize(string json)
		{
			try
			{
				return JsonConvert.DeserializeObject<UpgradeJob>(json, UpgradeJobSerializeSettings);
			}
			catch (Exception)
			{
			}

			return null;
		}

		public string Serialize()
		{
			try
			{
				return JsonConvert.SerializeObject(this, UpgradeJobSerializeSettings);
			}
			catch (Exception)
			{
			}

			return null;
		}
	}

	public class UpgradeJobParams
	{
		public GetInstallerParams get_installer_param;
		/// <summary>
		/// install_param is read and written through the custom converter, and Upgrade adds it
		/// after "/S" on the installer command line.
		/// </summary>
		[JsonConverter(typeof(CredentialsEncryptingJsonConverter))]
		public string install_param;
	}
}
