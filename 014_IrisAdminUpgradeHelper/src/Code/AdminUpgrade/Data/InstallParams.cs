/*
 * Holds settings for the database, the administrator account and the HTTP/HTTPS ports. The
 * nullable integers keep an omitted value distinct from zero. The two password properties are read
 * and written through a custom Json.NET converter.
 */
using IrisDB.Encryption;

using Newtonsoft.Json;

namespace IrisAdminUpgradeHelper.Code.AdminUpgrade.Data
{
	public class InstallParams
	{
		public string DBDataFolder { get; set; }
		public string DBHost { get; set; }
		public int? DBPortNo { get; set; }
		public string DBUsername { get; set; }
		[JsonConverter(typeof(CredentialsEncryptingJsonConverter))]
		public string DBPassword { get; set; }
		public string AdminUsername { get; set; }
		[JsonConverter(typeof(CredentialsEncryptingJsonConverter))]
		public string AdminPassword { get; set; }
		public int? HttpPortNo { get; set; }
		public int? HttpsPortNo { get; set; }
		public int? DBMaxConnections { get; set; }
		public int? DBSharedBufferSize { get; set; }
	}
}
