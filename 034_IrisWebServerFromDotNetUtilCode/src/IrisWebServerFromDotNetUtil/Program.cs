using CommandLine;
using CommonControls.Code.MainPlayer.Data;
using static IrisServer.ServerSettingsHelper;
using IrisWebServerFromDotNetUtil.Code.ActiveDirectory;
using IrisWebServerFromDotNetUtil.Code.Annotations;
using IrisWebServerFromDotNetUtil.Code.FTP;
using IrisWebServerFromDotNetUtil.Code.Iris;
using static IrisWebServerFromDotNetUtil.Code.Iris.AuthenticationManger;
using IrisWebServerFromDotNetUtil.Code.License;
using IrisWebServerFromDotNetUtil.Code.QCReport;
using IrisWebServerFromDotNetUtil.Code.SegmentData;
using IrisWebServerFromDotNetUtil.Code.Server;
using IrisWebServerLibrary.Backup;
using IrisWebServerLibrary.ClientApplication;
using static IrisWebServerLibrary.Config;
using IrisWebServerLibrary.UsersManagement;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using IXVELIO.DataTypeHandle;
using IXVELIO.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IrisWebServerFromDotNetUtil.Code.MultiFactorAuthentication;

namespace IrisWebServerFromDotNetUtil
{
	/// <summary>
	/// Command-line entry point: exactly one action runs per call, chosen by the first option in
	/// the if-else chain below that is set, so option order decides precedence when several are
	/// given.
	/// </summary>
	class Program
	{
		private const string sIrisAdmin = "Iris Admin";

		static void Main(string[] args)
		{
			Culture.SetDefaultCulture();

			Options opt = null;
			// Default parser prints help or errors itself; on a parse failure the callback never
			// runs and opt stays null.
			Parser.Default
				.ParseArguments<Options>(args)
				.WithParsed<Options>(o => opt = o);


			// Nothing is printed and the process exits with code 0 when arguments fail to parse.
			if (opt == null)
				return;

			if (!opt.FTPSettings_Decode.IsNullOrEmpty(true))
			{
				try
				{
					// Input is a JSON object whose strValue holds the encoded settings; the
					// argument may be plain JSON or Base64 of it.
					Console.WriteLine(JsonConvert.SerializeObject(FTPSettings.Decode(JsonConvert.DeserializeObject<FTPSettings_DecodeData>(Base64Helper.GetBase64DecodeStringIfAvailable(opt.FTPSettings_Decode)).strValue)));
				}
				catch (Exception) { }
			}
			else if (!opt.FTPSettings_Encode.IsNullOrEmpty(true))
			{
				try
				{
					Console.WriteLine(FTPSettings.Encode(JsonConvert.DeserializeObject<FTPSettings.Data>(Base64Helper.GetBase64DecodeStringIfAvailable(opt.FTPSettings_Encode))));
				}
				catch (Exception) { }
			}
			else if (!opt.ActiveDirectorySettings_Decode.IsNullOrEmpty(true))
			{
				try
				{
					Console.WriteLine(JsonConvert.SerializeObject(IrisWebServerFromDotNetUtil.Code.ActiveDirectory.ActiveDirectorySettings.Decode(JsonConvert.DeserializeObject<ActiveDirectory_DecodeData>(Base64Helper.GetBase64DecodeStringIfAvailable(opt.ActiveDirectorySettings_Decode)).strValue)));
				}
				catch (Exception) { }
			}
			else if (!opt.ActiveDirectorySettings_Encode.IsNullOrEmpty(true))
			{
				try
				{
					Console.WriteLine(IrisWebServerFromDotNetUtil.Code.ActiveDirectory.ActiveDirectorySettings.Encode(JsonConvert.DeserializeObject<IrisWebServerFromDotNetUtil.Code.ActiveDirectory.ActiveDirectorySettings.Data>(Base64Helper.GetBase64DecodeStringIfAvailable(opt.ActiveDirectorySettings_Encode))));
				}
				catch (Exception) { }
			}
			else if (!opt.LicenseFiles_GetValidEntries.IsNullOrEmpty())
			{
				try
				{
					IEnumerable<string> licFileContents = opt.LicenseFiles_GetValidEntries;

					// Each licence entry is decoded from Base64 separately; entries that are not
					// valid Base64 pass through unchanged.
					if (!licFileContents.IsNullOrEmpty())
						licFileContents = licFileContents.Select(s => Base64Helper.GetBase64DecodeStringIfAvailable(s)).ToList();

					Console.WriteLine(JsonConvert.SerializeObject(LicenseFileParser.Parse(licFileContents)));
				}
				catch (System.Exception) { }
			}
			else if (!opt.LicenseStrings_Parse.IsNullOrEmpty())
			{
				try
				{
					IEnumerable<string> licFileContents = opt.LicenseStrings_Parse;

					if (!licFileContents.IsNullOrEmpty())
						licFileContents = licFileContents.Select(s => Base64Helper.GetBase64DecodeStringIfAvailable(s)).ToList();

					Console.WriteLine(JsonConvert.SerializeObject(LicenseStringParser.Parse(licFileContents)));
				}
				catch (System.Exception) { }
			}
			else if (!String.IsNullOrEmpty(opt.LicenseStrings_Parse_InputFile))
			{
				try
				{
					string result = JsonConvert.SerializeObject(LicenseStringParser.ParseWithInputFile(opt.LicenseStrings_Parse_InputFile));

					string outputFilePath = opt.LicenseStrings_Parse_OutputFile;
					// With an output path the JSON goes only to the file and nothing is printed to
					// the console.
					if (!String.IsNullOrEmpty(outputFilePath))
					{
						File.WriteAllText(outputFilePath, result);
					}
					else Console.WriteLine(result);
				}
				catch (System.Exception) { }
			}
			else if (!String.IsNullOrEmpty(opt.ActiveDirectory_GetGroupList))
			{
				try
				{
					Console.WriteLine(JsonConvert.SerializeObject(ActiveDirectoryManager.GetGroups(JsonConvert.DeserializeObject<ActiveDirectoryManager.GetGroupsParams>(Base64Helper.GetBase64DecodeStringIfAvailable(opt.ActiveDirectory_GetGroupList)))));
				}
				catch (Exception) { }
			}
			else if (!String.IsNullOrEmpty(opt.ActiveDirectory_GetGroupListByUser))
			{
				try
				{
					string irisAdminVersion = GetAdminVersion(opt.IrisAdminVersion);
					// Logger keeps up to 10 files of 1048576 bytes (1 MiB) each under the
					// authentication log location.
					Logger log = new Logger(Paths.AuthenticateLogLocation, irisAdminVersion, sIrisAdmin, 10, 1048576);

					Console.WriteLine(JsonConvert.SerializeObject(ActiveDirectoryManager.GetGroupsByUser(JsonConvert.DeserializeObject<ActiveDirectoryManager.Credentials>(Base64Helper.GetBase64DecodeStringIfAvailable(opt.ActiveDirectory_GetGroupListByUser)), log)));
				}
				catch (Exception) { }
			}
			else if (!String.IsNullOrEmpty(opt.ActiveDirectory_Authenticate))
			{
				try
				{
					string irisAdminVersion = GetAdminVersion(opt.IrisAdminVersion);
					Logger log = new Logger(Paths.AuthenticateLogLocation, irisAdminVersion, sIrisAdmin, 10, 1048576);

					Console.WriteLine(JsonConvert.SerializeObject(ActiveDirectoryManager.Authenticate(JsonConvert.DeserializeObject<ActiveDirectoryManager.Credentials>(Base64Helper.GetBase64DecodeStringIfAvailable(opt.ActiveDirectory_Authenticate)), log)));
				}
				catch (Exception) { }
			}
			else if (!String.IsNullOrEmpty(opt.Iris_Authenticate))
			{
				// Logger is created outside the try so the catch below can record the exception.
				string irisAdminVersion = GetAdminVersion(opt.IrisAdminVersion);
				Logger log = new Logger(Paths.AuthenticateLogLocation, irisAdminVersion, sIrisAdmin, 10, 1048576);

				try
				{
					string authenticationParams = Base64Helper.GetBase64DecodeStringIfAvailable(opt.Iris_Authenticate);
					AuthenticationParamsFromFile authenticationParamsFromFile = JsonConvert.DeserializeObject<AuthenticationParamsFromFile>(authenticationParams);

					// If the payload names a parameter file, the real parameters are read from
					// that file, which may itself be Base64.
					if (authenticationParamsFromFile != null && authenticationParamsFromFile.paramsFilePath != null)
					{
						string paramsFilePath = authenticationParamsFromFile.paramsFilePath;
						// A missing parameter file aborts with an exception that only reaches the
						// log.
						if (!File.Exists(paramsFilePath))
							throw new Exception("Param file path does not exist " + paramsFilePath);

						authenticationParams = Base64Helper.GetBase64DecodeStringIfAvailable(File.ReadAllText(paramsFilePath));
					}

					AuthenticationParams authParams = JsonConvert.DeserializeObject<AuthenticationParams>(authenticationParams);

					log.Log("Iris_Authenticate - Received request to authenticate user", Logger.LogState.Info, logDate: true, logType: "Authentication");
					AuthenticationResult authResult = AuthenticationManger.Authenticate(authParams, log);

					// Resolver drops read-only members of IrisUser from the output.
					JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new IrisUserJsonResolver() };

					Console.WriteLine(JsonConvert.SerializeObject(authResult, settings));//这里返回访问成功或者失败的结果

					log.Log("Iris_Authenticate - End of authentication", Logger.LogState.Info, logDate: true, logType: "Authentication");
				}
				catch (Exception e)
				{
					// Only the stack trace is logged, not the exception message; nothing is
					// printed, so the caller gets empty output.
					log.Log("Iris_Authenticate exception " + e.StackTrace, Logger.LogState.Info, logDate: true, logType: "Authentication");
				}
			}
			else if (!String.IsNullOrEmpty(opt.Iris_Authenticate__for_getting_hardware_license_from_server))
			{
				try
				{
					string irisAdminVersion = GetAdminVersion(opt.IrisAdminVersion);
					Logger log = new Logger(Paths.AuthenticateLogLocation, irisAdminVersion, sIrisAdmin, 10, 1048576);

					// This payload is passed on as-is, without Base64 decoding.
					string authenticationParams = opt.Iris_Authenticate__for_getting_hardware_license_from_server;
					log.Log("Iris_Authenticate__for_getting_hardware_license_from_server - Received request to authenticate user", Logger.LogState.Info, logDate: true, logType: "Authentication");
					AuthenticationManger.Authenticate_ForGettingHardwareLicenseFromServer_Result result = AuthenticationManger.Authenticate_ForGettingHardwareLicenseFromServer(authenticationParams, log);

					JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new IrisUserJsonResolver() };
					Console.WriteLine(JsonConvert.SerializeObject(result, settings));
					log.Log("Iris_Authenticate__for_getting_hardware_license_from_server - End of authentication", Logger.LogState.Info, logDate: true, logType: "Authentication");
				}
				catch (Exception) { }
			}
			else if (!opt.PasswordResetForUserEmail.IsNullOrEmpty(true))
			{
				try
				{
					Console.WriteLine(JsonConvert.SerializeObject(PasswordReset.Reset(Base64Helper.GetBase64DecodeStringIfAvailable(opt.PasswordResetForUserEmail), false)));
				}
				catch (Exception) { }
			}
			else if (!opt.PasswordResetForUserEmailRequireEmailNotification.IsNullOrEmpty(true))
			{
				try
				{
					Console.WriteLine(JsonConvert.SerializeObject(PasswordReset.Reset(Base64Helper.GetBase64DecodeStringIfAvailable(opt.PasswordResetForUserEmailRequireEmailNotification), true)));
				}
				catch (Exception) { }
			}
			else if (!opt.GenerateClientAppServerSettingsEncryptedStr.IsNullOrEmpty(true))
			{
				try
				{
					Console.WriteLine(Util.GenerateClientAppServerSettingsEncryptedStr(JsonConvert.DeserializeObject<ServerSettings>(Base64Helper.GetBase64DecodeStringIfAvailable(opt.GenerateClientAppServerSettingsEncryptedStr))));
				}
				catch (Exception) { }
			}
			else if (!opt.GenerateTrialLicenseKey.IsNullOrEmpty(true))
			{
				try
				{
					Console.WriteLine(JsonConvert.SerializeObject(LicenseGenerateManager.GenerateTrialLicenseKeyFromCommandLineArgs(Base64Helper.GetBase64DecodeStringIfAvailable(opt.GenerateTrialLicenseKey))));
				}
				catch (Exception) { }
			}
			else if (opt.GetServerID)
			{
				try
				{
					Console.WriteLine(ServerIDManager.GetServerID());
				}
				catch (Exception) { }
			}
			else if (opt.GetPublicProductDir)
			{
				try
				{
					Console.WriteLine(Paths.PublicProductDir);
				}
				catch (Exception) { }
			}
			else if (!opt.ParseQCReports.IsNullOrEmpty(true))
			{
				try
				{
					// Non-ASCII characters are escaped so the JSON output is pure ASCII whatever
					// the console encoding.
					Console.WriteLine(JsonConvert.SerializeObject(QCReportManager.ParseReportFiles(Base64Helper.GetBase64DecodeStringIfAvailable(opt.ParseQCReports)), new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.EscapeNonAscii }));
				}
				catch (Exception) { }
			}
			else if (!opt.ParseSegmentDataXmlFiles.IsNullOrEmpty(true))
			{
				try
				{
					Console.WriteLine(JsonConvert.SerializeObject(SegmentDataManager.ParseSegmentDataXmlFile(Base64Helper.GetBase64DecodeStringIfAvailable(opt.ParseSegmentDataXmlFiles))));
				}
				catch (Exception) { }
			}
			else if (!opt.ValidateQCReportConfigZipFile.IsNullOrEmpty(true))
			{
				try
				{
					Console.WriteLine(JsonConvert.SerializeObject(QCReportManager.ValidateQCReportConfigZipFile(Base64Helper.GetBase64DecodeStringIfAvailable(opt.ValidateQCReportConfigZipFile))));
				}
				catch (Exception) { }
			}
			else if (!opt.CurioAPISettingsUpdateToNginx.IsNullOrEmpty(true))
			{
				try
				{
					Console.WriteLine(JsonConvert.SerializeObject(ServerManager.UpdateCurioAPISettings(Base64Helper.GetBase64DecodeStringIfAvailable(opt.CurioAPISettingsUpdateToNginx))));
				}
				catch (Exception) { }
			}
			else if (opt.RestartIrisServerService)
			{
				try
				{
					Console.WriteLine(JsonConvert.SerializeObject(ServerManager.RestartServer()));
				}
				catch (Exception) { }
			}
			else if (!opt.ScheduleBackupTask.IsNullOrEmpty(true))
			{
				try
				{
					Console.WriteLine(JsonConvert.SerializeObject(TaskScheduleHelper.ScheduleBackupTask(Base64Helper.GetBase64DecodeStringIfAvailable(opt.ScheduleBackupTask))));
				}
				catch (Exception) { }
			}
			else if (opt.UninstallBackupTask)
			{
				try
				{
					Console.WriteLine(JsonConvert.SerializeObject(TaskScheduleHelper.UninstallBackupTask()));
				}
				catch (Exception) { }
			}
			else if (!String.IsNullOrEmpty(opt.GenerateTwoFactorAuthData))
			{
				try
				{
					Console.WriteLine(JsonConvert.SerializeObject(MFAManager.GenerateTwoFactorAuthData(JsonConvert.DeserializeObject<MFAManager.GenerateTwoFactorAuthParams>(Base64Helper.GetBase64DecodeStringIfAvailable(opt.GenerateTwoFactorAuthData)))));
				}
				catch (Exception) { }
			}
			else if (!String.IsNullOrEmpty(opt.VerifyTwoFactorAuthData))
			{
				try
				{
					Console.WriteLine(JsonConvert.SerializeObject(MFAManager.VerifyTwoFactorAuthData(JsonConvert.DeserializeObject<MFAManager.VerifyTwoFactorAuthParams>(Base64Helper.GetBase64DecodeStringIfAvailable(opt.VerifyTwoFactorAuthData)))));
				}
				catch (Exception) { }
			}
			else if (!String.IsNullOrEmpty(opt.UpdateDatabaseConnectionSettings))
			{
				try
				{
					Console.WriteLine(JsonConvert.SerializeObject(ServerManager.UpdateDatabaseConnectionSettings(JsonConvert.DeserializeObject<ServerManager.UpdateDatabaseConnectionSettings_Params>(Base64Helper.GetBase64DecodeStringIfAvailable(opt.UpdateDatabaseConnectionSettings)))));
				}
				catch (Exception) { }
			}
			else if (!String.IsNullOrEmpty(opt.GenerateQCReport))
			{
				try
				{
					Console.WriteLine(JsonConvert.SerializeObject(QCReportManager.GenerateQCReport(Base64Helper.GetBase64DecodeStringIfAvailable(opt.GenerateQCReport))));
				}
				catch (Exception) { }
			}
			else if (!String.IsNullOrEmpty(opt.GetLicensesUsageStats))
			{
				try
				{
					Console.WriteLine(JsonConvert.SerializeObject(LicenseUsageStatsManager.GetLicenseUsageStats(Base64Helper.GetBase64DecodeStringIfAvailable(opt.GetLicensesUsageStats))));
				}
				catch (Exception) { }
			}
			else if (!String.IsNullOrEmpty(opt.GetAnnotationsAllPositionInfo))
			{
				try
				{
					Console.WriteLine(JsonConvert.SerializeObject(AnntatationsManager.GetAnnotataionsAllPositionInfo(Base64Helper.GetBase64DecodeStringIfAvailable(opt.GetAnnotationsAllPositionInfo))));
				}
				catch (Exception) { }
			}
			else if (!String.IsNullOrEmpty(opt.UpdateNginxPortNo))
			{
				try
				{
					ServerManager.UpdateNginxPortNo_Result result = ServerManager.UpdateNginxPortNo(JsonConvert.DeserializeObject<ServerManager.UpdateNginxPortNo_Params>(Base64Helper.GetBase64DecodeStringIfAvailable(opt.UpdateNginxPortNo)));

					Console.WriteLine(JsonConvert.SerializeObject(result));

					// Exit code 1 tells the caller the port update failed, after the result JSON
					// has already been printed.
					if (!result.Success)
						System.Environment.Exit(1);
				}
				catch (Exception) { System.Environment.Exit(1); }
			}
			else if (opt.GetNginxPortNo)
			{
				try
				{
					ServerManager.GetNginxPortNo_Result result = ServerManager.GetNginxPortNo();

					// Output is two quoted numbers separated by a space, for example "80" "443",
					// not JSON.
					if (result.Success)
						Console.Write("\"" + result.portNo.ToString() + "\"" + " " + "\"" + result.portNoSSL.ToString() + "\"");
					else
						System.Environment.Exit(1);
				}
				catch (Exception) { }
			}

			// Temp directory cleanup runs on a background task that Main does not wait for, so it
			// may not finish before the process exits.
			Task.Run(() =>
			{
				try
				{
					CommonControls.Code.MainPlayer.ApplicationSettings.Config.Paths.DeleteAppTempDirectory(false);
				}
				catch (Exception) { }
			});
		}

		/// <summary>
		/// Each property maps to a long option of the same name; string actions carry a payload
		/// that may be Base64-encoded.
		/// </summary>
		private class Options
		{
			[Option("FTPSettings_Decode")]
			public string FTPSettings_Decode { get; set; }

			[Option("FTPSettings_Encode")]
			public string FTPSettings_Encode { get; set; }

			[Option("ActiveDirectorySettings_Decode")]
			public string ActiveDirectorySettings_Decode { get; set; }

			[Option("ActiveDirectorySettings_Encode")]
			public string ActiveDirectorySettings_Encode { get; set; }

			[Option("LicenseFiles_GetValidEntries")]
			public IEnumerable<string> LicenseFiles_GetValidEntries { get; set; }

			[Option("LicenseStrings_Parse")]
			public IEnumerable<string> LicenseStrings_Parse { get; set; }

			[Option("LicenseStrings_Parse_InputFile")]
			public string LicenseStrings_Parse_InputFile { get; set; }

			[Option("LicenseStrings_Parse_OutputFile")]
			public string LicenseStrings_Parse_OutputFile { get; set; }

			[Option("ActiveDirectory_GetGroupList")]
			public string ActiveDirectory_GetGroupList { get; set; }

			[Option("ActiveDirectory_GetGroupListByUser")]
			public string ActiveDirectory_GetGroupListByUser { get; set; }

			[Option("ActiveDirectory_Authenticate")]
			public string ActiveDirectory_Authenticate { get; set; }

			[Option("Iris_Authenticate")]
			public string Iris_Authenticate { get; set; }

			[Option("Iris_Authenticate__for_getting_hardware_license_from_server")]
			public string Iris_Authenticate__for_getting_hardware_license_from_server { get; set; }

			[Option("PasswordResetForUserEmail")]
			public string PasswordResetForUserEmail { get; set; }

			[Option("PasswordResetForUserEmailRequireEmailNotification")]
			public string PasswordResetForUserEmailRequireEmailNotification { get; set; }

			[Option("GenerateClientAppServerSettingsEncryptedStr")]
			public string GenerateClientAppServerSettingsEncryptedStr { get; set; }

			[Option("GenerateTrialLicenseKey")]
			public string GenerateTrialLicenseKey { get; set; }

			[Option("GetServerID")]
			public bool GetServerID { get; set; }

			[Option("GetPublicProductDir")]
			public bool GetPublicProductDir { get; set; }

			[Option("ParseQCReports")]
			public string ParseQCReports { get; set; }

			[Option("ParseSegmentDataXmlFiles")]
			public string ParseSegmentDataXmlFiles { get; set; }

			[Option("ValidateQCReportConfigZipFile")]
			public string ValidateQCReportConfigZipFile { get; set; }

			[Option("CurioAPISettingsUpdateToNginx")]
			public string CurioAPISettingsUpdateToNginx { get; set; }

			[Option("RestartIrisServerService")]
			public bool RestartIrisServerService { get; set; }

			[Option("ScheduleBackupTask")]
			public string ScheduleBackupTask { get; set; }

			[Option("UninstallBackupTask")]
			public bool UninstallBackupTask { get; set; }

			[Option("GenerateTwoFactorAuthData")]
			public string GenerateTwoFactorAuthData { get; set; }

			[Option("VerifyTwoFactorAuthData")]
			public string VerifyTwoFactorAuthData { get; set; }

			[Option("UpdateDatabaseConnectionSettings")]
			public string UpdateDatabaseConnectionSettings { get; set; }

			[Option("GenerateQCReport")]
			public string GenerateQCReport { get; set; }

			[Option("GetLicensesUsageStats")]
			public string GetLicensesUsageStats { get; set; }

			[Option("GetAnnotationsAllPositionInfo")]
			public string GetAnnotationsAllPositionInfo { get; set; }

			[Option("UpdateNginxPortNo")]
			public string UpdateNginxPortNo { get; set; }

			[Option("GetNginxPortNo")]
			public bool GetNginxPortNo { get; set; }

			/// <summary>
			/// Only read by the authentication actions; when absent the version falls back to
			/// serverInfo.json.
			/// </summary>
			[Option("IrisAdminVersion")]
			public string IrisAdminVersion { get; set; }
		}

		private class FTPSettings_DecodeData
		{
			public string strValue { get; set; }
		}

		private class ActiveDirectory_DecodeData
		{
			public string strValue { get; set; }
		}

		/// <summary>
		/// Returns the version from the arguments, else the "version" field of serverInfo.json,
		/// else null.
		/// </summary>
		private static string GetAdminVersion(string irisAdminVersionFromArgs)
		{
			// If versionfrom args is not null, then return from args
			if (!irisAdminVersionFromArgs.IsNullOrEmpty())
				return irisAdminVersionFromArgs;

			// If args version is null, return version from serverInfo file if it exists.
			try
			{
				// Path is resolved relative to the executable's folder, two levels up, not
				// relative to the working directory.
				string serverInfoFilePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../nginx/serverInfo.json");
				if (System.IO.File.Exists(serverInfoFilePath))
				{
					return (string)JObject.Parse(System.IO.File.ReadAllText(serverInfoFilePath))["version"];
				}
			}
			catch (Exception) { }

			// Else return null
			return null;
		}

		/// <summary>
		/// Limits IrisUser serialisation to writable properties; other types use the default
		/// contract.
		/// </summary>
		class IrisUserJsonResolver : DefaultContractResolver
		{
			protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
			{
				if (type == typeof(IrisUser))
				{
					return base.CreateProperties(type, memberSerialization).Where(p => p.Writable).ToList();
				}
				else return base.CreateProperties(type, memberSerialization);
			}
		}
	}
}
