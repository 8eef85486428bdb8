/*
 * Command-line entry point that runs one server-side utility operation per invocation and reports
 * its result on standard output. Main parses the switches into Options, then walks a single
 * if/else-if chain in a fixed order, so only the first populated option is acted on. Most branches
 * pass the argument through Base64Helper.GetBase64DecodeStringIfAvailable, deserialize it with
 * Json.NET into a parameter type, call a manager class, and print the result as JSON. Failures
 * inside a branch are caught and produce no output; only the Nginx port commands signal failure
 * through exit code 1. After the chain, the application temp directory is deleted in every run
 * that reaches the end of Main.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommandLine;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using IXVELIO.DataTypeHandle;
using IXVELIO.Util;
using IrisWebServerFromDotNetUtil.Code.FTP;
using IrisWebServerFromDotNetUtil.Code.ActiveDirectory;

using IrisWebServerFromDotNetUtil.Code.License;
using Util = IrisWebServerFromDotNetUtil.Code.Util;
using System.IO;
using IrisWebServerFromDotNetUtil.Code.Server;
using IrisWebServerFromDotNetUtil.Code.Iris;

namespace IrisWebServerFromDotNetUtil
{
    class Program
    {
        /// <summary>
        /// Switch definitions for the CommandLine parser; each property is bound to a long option
        /// of the same name, e.g. --FTPSettings_Decode &lt;value&gt;. String options stay null when
        /// absent, and bool options are flags that are false unless given.
        /// </summary>
        class Options
        {
            [Option("FTPSettings_Decode")]
            public string FTPSettings_Decode { get; set; }

            [Option("FTPSettings_Encode")]
            public string FTPSettings_Encode { get; set; }

            [Option("ActiveDirectorySettings_Decode")]
            public string ActiveDirectorySettings_Decode { get; set; }

            [Option("ActiveDirectorySettings_Encode")]
            public string ActiveDirectorySettings_Encode
            {
                get;
                set;
            }

            /// <summary>
            /// Sequence option: every value after the switch is collected, and Main decodes each
            /// one separately before parsing.
            /// </summary>
            [Option("LicenseFiles_GetValidEntries")]
            public IEnumerable<string> LicenseFiles_GetValidEntries { get; set; }

            [Option("LicenseStrings_Parse")]
            public IEnumerable<string> LicenseStrings_Parse { get; set; }

            /// <summary>
            /// Unlike most options, this is a plain file path that Main uses without Base64
            /// decoding; the paired LicenseStrings_Parse_OutputFile is optional and, when set,
            /// receives the JSON instead of the console.
            /// </summary>
            [Option("LicenseStrings_Parse_InputFile")]
            public String LicenseStrings_Parse_InputFile { get; set; }
            [Option("LicenseStrings_Parse_OutputFile")]
            public String LicenseStrings_Parse_OutputFile { get; set; }

            [Option("ActiveDirectory_GetGroupList")]
            public string ActiveDirectory_GetGroupList { get; set; }

            [Option("ActiveDirectory_GetGroupListByUser")]
            public string ActiveDirectory_GetGroupListByUser { get; set; }


            [Option("ActiveDirectory_Authenticate")]
            public String ActiveDirectory_Authenticate { get; set; }
          

            [Option("Iris_Authenticate")]
            public String Iris_Authenticate { get; set; }
            /// <summary>
            /// Main hands this value to AuthenticationManger unchanged and does not decode it,
            /// unlike Iris_Authenticate.
            /// </summary>
            [Option("Iris_Authenticate__for_getting_hardware_license_from_server")]
            public String Iris_Authenticate__for_getting_hardware_license_from_server { get; set; }

            

            [Option("PasswordResetForUserEmail")]
            public string PasswordResetForUserEmail { get; set; }
          
            [Option("PasswordResetForUserEmailRequireEmailNotification")]
            public string PasswordResetForUserEmailRequireEmailNotification { get; set; }
            [Option("GenerateClientAppServerSettingsEncryptedStr")]
            public String GenerateClientAppServerSettingsEncryptedStr { get; set; }

            [Option("GenerateTrialLicenseKey")]
            public String GenerateTrialLicenseKey { get; set; }

            /// <summary>
            /// Flag-only commands take no value and are checked only inside the branch that
            /// requires GenerateTrialLicenseKey to be empty.
            /// </summary>
            [Option("GetServerID")]
            public bool GetServerID { get; set; }

            [Option("GetPublicProductDir")]
            public bool GetPublicProductDir { get; set; }


            [Option("ParseQCReports")]
            public String ParseQCReports { get; set; }

            [Option("ParseSegmentDataXmlFiles")]
            public String ParseSegmentDataXmlFiles { get; set; }

            [Option("ValidateQCReportConfigZipFile")]
            public String ValidateQCReportConfigZipFile { get; set; }

            [Option("CurioAPISettingsUpdateToNginx")]
            public String CurioAPISettingsUpdateToNginx { get; set; }




            [Option("RestartIrisServerService")]
            public bool RestartIrisServerService { get; set; }
            
            [Option("ScheduleBackupTask")]
            public string ScheduleBackupTask { get; set; }

            [Option("UninstallBackupTask")]
            public Boolean UninstallBackupTask { get; set; }

            [Option("GenerateTwoFactorAuthData")]
            public String GenerateTwoFactorAuthData { get; set; }

            [Option("VerifyTwoFactorAuthData")]
            public String VerifyTwoFactorAuthData { get; set; }

            [Option("UpdateDatabaseConnectionSettings")]
            public String UpdateDatabaseConnectionSettings { get; set; }

            [Option("GenerateQCReport")]
            public String GenerateQCReport { get; set; }

            [Option("UpdateNginxPortNo")]
            public String UpdateNginxPortNo { get; set; }

            [Option("GetNginxPortNo")]
            public bool GetNginxPortNo { get; set; }

        }

        /// <summary>
        /// Wrapper for the FTPSettings_Decode payload: the decoded argument must be JSON like
        /// {"strValue": "..."}, and only strValue is forwarded to FTPSettings.Decode.
        /// </summary>
        class FTPSettings_DecodeData
        {
            public String strValue { get; set; }
        }
        /// <summary>
        /// Same one-field shape, used by the ActiveDirectorySettings_Decode branch.
        /// </summary>
        class ActiveDirectory_DecodeData
        {
            public String strValue { get; set; }
        }

       

        /// <summary>
        /// Contract resolver used when printing authentication results, so IrisUser objects are
        /// emitted with only the properties Json.NET can set; every other type keeps the default
        /// contract.
        /// </summary>
        private class IrisUserJsonResolver : DefaultContractResolver
        {
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                if (type == typeof(CommonControls.Code.MainPlayer.Data.IrisUser))
                {
                    // Writable is false for a property with no usable setter, so a get-only
                    // computed member of IrisUser is left out of the output, while ordinary
                    // get/set properties remain.
                    return base.CreateProperties(type, memberSerialization).Where(p => p.Writable).ToList();

                }
                else
                {
                    return base.CreateProperties(type, memberSerialization);
                }
            }
        }

        static void Main(string[] args)
        {
            Culture.SetDefaultCulture(null);
            // opt is filled only by the WithParsed callback, which runs only when parsing
            // succeeds. Unknown switches or help/version requests leave it null, and Main then
            // returns at once, skipping the temp-directory cleanup at the end.
            Options opt = null;
            Parser.Default.ParseArguments<Options>(args)
                    .WithParsed<Options>(o => { opt = o; });
            if (opt == null)
            {
                return;
            }
         



            // Only one command runs per invocation: the chain is tested in this order and the
            // first option holding a value wins. For example, passing --FTPSettings_Decode
            // together with --ActiveDirectory_Authenticate runs the FTP decode alone. Branches
            // swallow their own exceptions and print nothing in that case; apart from the Nginx
            // port commands, the process still ends with exit code 0.
            if(StringExtensions.IsNullOrEmpty(opt.FTPSettings_Decode, true) == false)
            {
                try
                {


                    // Decode path: argument, then the Base64 helper, then FTPSettings_DecodeData,
                    // then strValue into FTPSettings.Decode, and the returned settings object is
                    // printed as JSON. If the argument is the JSON literal null, the .strValue
                    // access throws and lands in the empty catch.
                    Console.WriteLine(JsonConvert.SerializeObject(FTPSettings.Decode(
                        JsonConvert.DeserializeObject<FTPSettings_DecodeData>(Base64Helper.GetBase64DecodeStringIfAvailable(opt.FTPSettings_Decode)).strValue)));
                }
                catch (Exception)
                {
                }
            }
            else if (StringExtensions.IsNullOrEmpty(opt.FTPSettings_Encode, true) == false)
            {
                try
                {


                    // Encode goes the other way: the argument is JSON of FTPSettings.Data, and
                    // Encode's return value is written as-is, not wrapped in JSON.
                    Console.WriteLine(FTPSettings.Encode(
                        JsonConvert.DeserializeObject<FTPSettings.Data>(Base64Helper.GetBase64DecodeStringIfAvailable(opt.FTPSettings_Encode))));
                }
                catch (Exception)
                {
                }
            }
            else if (StringExtensions.IsNullOrEmpty(opt.ActiveDirectorySettings_Decode, true) == false)
            {
                try
                {


                    // Same decode/encode pair as the FTP branches, using ActiveDirectorySettings
                    // and its one-field wrapper.
                    Console.WriteLine(JsonConvert.SerializeObject(IrisWebServerFromDotNetUtil.Code.ActiveDirectory.ActiveDirectorySettings.Decode(
                        JsonConvert.DeserializeObject<ActiveDirectory_DecodeData>(Base64Helper.GetBase64DecodeStringIfAvailable(opt.ActiveDirectorySettings_Decode)).strValue)));
                }
                catch (Exception)
                {
                }
            }

            else if (StringExtensions.IsNullOrEmpty(opt.ActiveDirectorySettings_Encode, true) == false)
            {
                try
                {


                    Console.WriteLine(IrisWebServerFromDotNetUtil.Code.ActiveDirectory.ActiveDirectorySettings.Encode(
                        JsonConvert.DeserializeObject<IrisWebServerFromDotNetUtil.Code.ActiveDirectory.ActiveDirectorySettings.Data>(Base64Helper.GetBase64DecodeStringIfAvailable(opt.ActiveDirectorySettings_Encode))));
                }
                catch (Exception)
                {
                }
            }
            else if (EnumerableExtensions.IsNullOrEmpty(opt.LicenseFiles_GetValidEntries) == false)
            {
                try
                {
                    var files = opt.LicenseFiles_GetValidEntries;
                    if (EnumerableExtensions.IsNullOrEmpty(files) == false)
                    {
                        // Each entry goes through the Base64 helper on its own, and ToList
                        // evaluates every entry once before LicenseFileParser.Parse receives the
                        // list.
                        files = files.Select(s => Base64Helper.GetBase64DecodeStringIfAvailable(s)).ToList();
                    }
                    Console.WriteLine(JsonConvert.SerializeObject(LicenseFileParser.Parse(
                        files)));
                }
                catch (Exception)
                {
                }
            }
            else if (EnumerableExtensions.IsNullOrEmpty(opt.LicenseStrings_Parse) == false)
            {
                try
                {
                    var files = opt.LicenseStrings_Parse;
                    if (EnumerableExtensions.IsNullOrEmpty(files) == false)
                    {
                        // Same per-entry decoding as above, but the list is handed to
                        // LicenseStringParser.Parse instead.
                        files = files.Select(s => Base64Helper.GetBase64DecodeStringIfAvailable(s)).ToList();
                    }
                    Console.WriteLine(JsonConvert.SerializeObject(LicenseStringParser.Parse(files)));
                    
                }
                catch (Exception)
                {
                }
            }
            else if (StringExtensions.IsNullOrEmpty(opt.LicenseStrings_Parse_InputFile, false) == false)
            {
                try
                {
                    // The JSON result is built once from the input file path and then either saved
                    // or printed.
                    string output= JsonConvert.SerializeObject(LicenseStringParser.ParseWithInputFile(opt.LicenseStrings_Parse_InputFile));
                    String LicenseStrings_Parse_OutputFile = opt.LicenseStrings_Parse_OutputFile;
                    if (StringExtensions.IsNullOrEmpty(LicenseStrings_Parse_OutputFile, false)==false)
                    {
                        // File.WriteAllText creates or overwrites the output file, and nothing
                        // goes to the console in that case.
                        System.IO.File.WriteAllText(LicenseStrings_Parse_OutputFile,
                            output);
                    }
                    else
                    {
                        Console.WriteLine(output);

                    }

                }
                catch (Exception)
                {
                }
            }
            else if (StringExtensions.IsNullOrEmpty(opt.ActiveDirectory_GetGroupList, false) == false)
            {
                try
                {
                    // The group lookups deserialize their own parameter types: GetGroupsParams
                    // here, and Credentials both for the by-user lookup and for
                    // ActiveDirectory_Authenticate below.
                    Console.WriteLine(JsonConvert.SerializeObject(
                        ActiveDirectoryManager.GetGroups(JsonConvert.DeserializeObject<ActiveDirectoryManager.GetGroupsParams>(Base64Helper.GetBase64DecodeStringIfAvailable(opt.ActiveDirectory_GetGroupList)))));
                }
                catch (Exception)
                {
                }
            }
            else if (StringExtensions.IsNullOrEmpty(opt.ActiveDirectory_GetGroupListByUser, false) == false)
            {
                try
                {
                    Console.WriteLine(JsonConvert.SerializeObject(
                        ActiveDirectoryManager.GetGroupsByUser(JsonConvert.DeserializeObject<ActiveDirectoryManager.Credentials>(Base64Helper.GetBase64DecodeStringIfAvailable(opt.ActiveDirectory_GetGroupListByUser)))));
                }
                catch (Exception)
                {
                }
            }
            else if (StringExtensions.IsNullOrEmpty(opt.ActiveDirectory_Authenticate, false) == false)
            {
                try
                {
                    Console.WriteLine(JsonConvert.SerializeObject(ActiveDirectoryManager.Authenticate(
                        JsonConvert.DeserializeObject<ActiveDirectoryManager.Credentials>(Base64Helper.GetBase64DecodeStringIfAvailable(opt.ActiveDirectory_Authenticate)))));
                }
                catch (Exception)
                {
                }
            }
            
            else if (StringExtensions.IsNullOrEmpty(opt.Iris_Authenticate, false) == false)
            {
                // The logger is created outside the try so the catch block can record failures;
                // this is the only branch whose catch logs anything.
                Logger logger = new Logger(IrisWebServerLibrary.Config.Paths.AuthenticateLogLocation);

                try
                {
                    // The argument may hold either the authentication parameters themselves or a
                    // pointer of the form {"paramsFilePath": "..."}. Json.NET ignores members it
                    // does not know by default, so real parameters deserialize here with
                    // paramsFilePath null, and the same text is reused in the final
                    // deserialization.
                    String AuthenticationParamsFile = Base64Helper.GetBase64DecodeStringIfAvailable(opt.Iris_Authenticate);
                    var AuthenticationParamsFiles_=JsonConvert.DeserializeObject<AuthenticationManger.AuthenticationParamsFromFile>(AuthenticationParamsFile);
                    // When a path is given, the file's text is run through the same Base64 helper
                    // and replaces the argument. A missing file throws and ends in the logging
                    // catch, with no console output.
                    if (AuthenticationParamsFiles_!=null && AuthenticationParamsFiles_.paramsFilePath!=null)
                    {
                        var AuthenticationParamsFilePath = AuthenticationParamsFiles_.paramsFilePath;
                        if (File.Exists(AuthenticationParamsFilePath)==false)
                        {
                            throw new Exception("Param file path does not exist " + AuthenticationParamsFilePath);
                        }
                        AuthenticationParamsFile = Base64Helper.GetBase64DecodeStringIfAvailable(File.ReadAllText(AuthenticationParamsFilePath));

                    }
                    AuthenticationManger.AuthenticationParams authenticationParams=JsonConvert.DeserializeObject<AuthenticationManger.AuthenticationParams>(AuthenticationParamsFile);


                    logger.Log("Iris_Authenticate - Received request to authenticate user", Logger.LogState.INFO);
                    var result = AuthenticationManger.Authenticate(authenticationParams,logger);
                    // IrisUserJsonResolver trims any IrisUser in the result down to writable
                    // properties before it is printed.
                    var jsonSerializerSettings = new JsonSerializerSettings
                    {
                        ContractResolver = new IrisUserJsonResolver()
                    };
                    Console.WriteLine(JsonConvert.SerializeObject(result, jsonSerializerSettings));
                    logger.Log("Iris_Authenticate - End of authentication", Logger.LogState.INFO);

                }
                catch (Exception ex)
                {
                    // Only the stack trace is logged, at INFO level, and no JSON is printed, so a
                    // caller sees empty output on failure.
                    logger.Log("Iris_Authenticate exception " + ex.StackTrace, Logger.LogState.INFO);
                }

       
            }

            else if (StringExtensions.IsNullOrEmpty(opt.Iris_Authenticate__for_getting_hardware_license_from_server, false) == false)
            {
                try
                {
                    Logger logger = new Logger(IrisWebServerLibrary.Config.Paths.AuthenticateLogLocation);

                    // The raw option value goes to
                    // Authenticate_ForGettingHardwareLicenseFromServer without decoding here.
                    // Because the logger is created inside the try, an exception in this branch is
                    // neither logged nor printed.
                    var base64EncodedJsonParams = opt.Iris_Authenticate__for_getting_hardware_license_from_server;
                    logger.Log("Iris_Authenticate__for_getting_hardware_license_from_server - Received request to authenticate user", Logger.LogState.INFO);
                    var result = AuthenticationManger.Authenticate_ForGettingHardwareLicenseFromServer(base64EncodedJsonParams, logger);
                    var jsonSerializerSettings = new JsonSerializerSettings
                    {
                        ContractResolver = new IrisUserJsonResolver()
                    };
                    Console.WriteLine(JsonConvert.SerializeObject(result, jsonSerializerSettings));
                    logger.Log("Iris_Authenticate__for_getting_hardware_license_from_server - End of authentication", Logger.LogState.INFO);
                }
                catch (Exception)
                {
                }
            }

            else if (StringExtensions.IsNullOrEmpty(opt.PasswordResetForUserEmail, true) == false)
            {
                try
                {


                    // Both password-reset options call PasswordReset.Reset with the decoded value;
                    // they differ only in the boolean, which is false here and true for
                    // PasswordResetForUserEmailRequireEmailNotification.
                    Console.WriteLine(JsonConvert.SerializeObject(IrisWebServerLibrary.UsersManagement.PasswordReset.Reset(
                        Base64Helper.GetBase64DecodeStringIfAvailable(opt.PasswordResetForUserEmail), false)));
                }
                catch (Exception)
                {
                }
            }
            else if (StringExtensions.IsNullOrEmpty(opt.PasswordResetForUserEmailRequireEmailNotification, true) == false)
            {
                try
                {


                    Console.WriteLine(JsonConvert.SerializeObject(IrisWebServerLibrary.UsersManagement.PasswordReset.Reset(
                        Base64Helper.GetBase64DecodeStringIfAvailable(opt.PasswordResetForUserEmailRequireEmailNotification), true)));
                }
                catch (Exception)
                {
                }
            }

            else if (StringExtensions.IsNullOrEmpty(opt.GenerateClientAppServerSettingsEncryptedStr, true) == false)
            {
                try
                {


                    // Deserializes ServerSettings and prints the string returned by
                    // GenerateClientAppServerSettingsEncryptedStr directly, without JSON wrapping.
                    Console.WriteLine(IrisWebServerLibrary.ClientApplication.Util.GenerateClientAppServerSettingsEncryptedStr(
                        JsonConvert.DeserializeObject<IrisServer.ServerSettingsHelper.ServerSettings>(Base64Helper.GetBase64DecodeStringIfAvailable(opt.GenerateClientAppServerSettingsEncryptedStr))));
                }
                catch (Exception)
                {
                }
            }
            else if (StringExtensions.IsNullOrEmpty(opt.GenerateTrialLicenseKey, true))
            {
                // Flag checks come first in this inner chain, so --GetServerID or
                // --GetPublicProductDir take precedence over any value options that follow.
                if (opt.GetServerID)
                {
                    try
                    {
                        Console.WriteLine(ServerIDManager.GetServerID());
                    }
                    catch (Exception)
                    {
                    }
                }
                else if (opt.GetPublicProductDir)
                {
                    try
                    {
                        Console.WriteLine(IrisWebServerLibrary.Config.Paths.PublicProductDir);
                    }
                    catch (Exception)
                    {
                    }
                }
                else if (StringExtensions.IsNullOrEmpty(opt.ParseQCReports, true) == false)
                {
                    try
                    {


                        Console.WriteLine(JsonConvert.SerializeObject(
                           Code.QCReport.QCReportManager.ParseReportFiles(Base64Helper.GetBase64DecodeStringIfAvailable(opt.ParseQCReports)), new JsonSerializerSettings {
                               StringEscapeHandling = StringEscapeHandling.EscapeNonAscii
                           }
                           ));
                    }
                    catch (Exception)
                    {
                    }
                }
                else if (StringExtensions.IsNullOrEmpty(opt.ParseSegmentDataXmlFiles, true) == false)
                {
                    try
                    {


                        // Segment-data parsing and config-zip validation follow the usual pattern
                        // of decoding the string and serializing the result, with default JSON
                        // settings.
                        Console.WriteLine(JsonConvert.SerializeObject(
                           Code.SegmentData.SegmentDataManager.ParseSegmentDataXmlFiles(Base64Helper.GetBase64DecodeStringIfAvailable(opt.ParseSegmentDataXmlFiles))));
                    }
                    catch (Exception)
                    {
                    }
                }
                else if (StringExtensions.IsNullOrEmpty(opt.ValidateQCReportConfigZipFile, true) == false)
                {
                    try
                    {

                       
                        Console.WriteLine(JsonConvert.SerializeObject(
                           Code.QCReport.QCReportManager.ValidateQCReportConfigZipFile(Base64Helper.GetBase64DecodeStringIfAvailable(opt.ValidateQCReportConfigZipFile))));
                    }
                    catch (Exception)
                    {
                    }
                }

                else if (StringExtensions.IsNullOrEmpty(opt.CurioAPISettingsUpdateToNginx, true) == false)
                {
                    try
                    {


                        // The decoded string is passed to UpdateCurioAPISettings as-is rather than
                        // deserialized here; the returned object is printed as JSON.
                        Console.WriteLine(JsonConvert.SerializeObject(
                           Code.Server.ServerManager.UpdateCurioAPISettings(Base64Helper.GetBase64DecodeStringIfAvailable(opt.CurioAPISettingsUpdateToNginx))));
                    }
                    catch (Exception)
                    {
                    }
                }

                else if ( opt.RestartIrisServerService)
                {
                    try
                    {


                        // RestartServer takes no input; its result object is printed as JSON.
                        Console.WriteLine(JsonConvert.SerializeObject(Code.Server.ServerManager.RestartServer()));
                    }
                    catch (Exception)
                    {
                    }
                }


                else if(StringExtensions.IsNullOrEmpty(opt.ScheduleBackupTask, true) ==false)
                {

                    try
                    {


                        // Backup scheduling passes the decoded string to TaskScheduleHelper, while
                        // uninstall below is a flag with no value.
                        Console.WriteLine(JsonConvert.SerializeObject(IrisWebServerLibrary.Backup.TaskScheduleHelper.ScheduleBackupTask(Base64Helper.GetBase64DecodeStringIfAvailable(opt.ScheduleBackupTask))));

                        

                    }
                    catch (Exception)
                    {
                    }
                }
                else if (opt.UninstallBackupTask)
                {

                    try
                    {


                        Console.WriteLine(JsonConvert.SerializeObject(IrisWebServerLibrary.Backup.TaskScheduleHelper.UninstallBackupTask()));



                    }
                    catch (Exception)
                    {
                    }
                }

                else if (StringExtensions.IsNullOrEmpty(opt.GenerateTwoFactorAuthData, false) == false)
                {
                    try
                    {


                        // The two-factor commands each deserialize their own parameter class from
                        // the decoded argument and print the MFAManager result as JSON.
                        Console.WriteLine(JsonConvert.SerializeObject(
                            Code.MultiFactorAuthentication.MFAManager.GenerateTwoFactorAuthData(
                                JsonConvert.DeserializeObject<Code.MultiFactorAuthentication.MFAManager.GenerateTwoFactorAuthParams>(Base64Helper.GetBase64DecodeStringIfAvailable(opt.GenerateTwoFactorAuthData)))));
                    }
                    catch (Exception)
                    {
                    }
                }
                else if (StringExtensions.IsNullOrEmpty(opt.VerifyTwoFactorAuthData, false) == false)
                {
                    try
                    {


                        Console.WriteLine(JsonConvert.SerializeObject(
                            Code.MultiFactorAuthentication.MFAManager.VerifyTwoFactorAuthData(
                                JsonConvert.DeserializeObject<Code.MultiFactorAuthentication.MFAManager.VerifyTwoFactorAuthParams>(Base64Helper.GetBase64DecodeStringIfAvailable(opt.VerifyTwoFactorAuthData)))));
                    }
                    catch (Exception)
                    {
                    }
                }
                else if (StringExtensions.IsNullOrEmpty(opt.UpdateDatabaseConnectionSettings, false) == false)
                {
                    try
                    {


                        // UpdateDatabaseConnectionSettings_Params is built from the decoded
                        // argument, and the returned object is printed as JSON.
                        Console.WriteLine(JsonConvert.SerializeObject(
                          Code.Server.ServerManager.UpdateDatabaseConnectionSettings(JsonConvert.DeserializeObject<Code.Server.ServerManager.UpdateDatabaseConnectionSettings_Params>(Base64Helper.GetBase64DecodeStringIfAvailable(opt.UpdateDatabaseConnectionSettings)))));
                    }
                    catch (Exception)
                    {
                    }
                }
                else if (StringExtensions.IsNullOrEmpty(opt.GenerateQCReport, false) == false)
                {
                    try
                    {


                        Console.WriteLine(JsonConvert.SerializeObject(
                          Code.QCReport.QCReportManager.GenerateQCReport(Base64Helper.GetBase64DecodeStringIfAvailable(opt.GenerateQCReport))));
                    }
                    catch (Exception)
                    {
                    }
                }

                else if (StringExtensions.IsNullOrEmpty(opt.UpdateNginxPortNo, false) == false)
                {
                    try
                    {

                        // Unlike the other commands, this one reports failure through the exit
                        // code: the JSON result is printed first, and Success == false then ends
                        // the process with code 1.
                        var result = Code.Server.ServerManager.UpdateNginxPortNo(JsonConvert.DeserializeObject<Code.Server.ServerManager.UpdateNginxPortNo_Params>(Base64Helper.GetBase64DecodeStringIfAvailable(opt.UpdateNginxPortNo)));
                        Console.WriteLine(JsonConvert.SerializeObject(result
                            ));
                        if (result.Success==false)
                        {
                            // Environment.Exit ends the process here, so the temp-directory
                            // cleanup at the end of Main does not run on this path.
                            Environment.Exit(1);
                        }

                    }
                    catch (Exception)
                    {
                        // Any exception also exits with code 1; if it is thrown before the
                        // WriteLine, stdout stays empty.
                        Environment.Exit(1);
                    }
                }
                else if (opt.GetNginxPortNo)
                {
                    try
                    {


                        var result=Code.Server.ServerManager.GetNginxPortNo();
                        if (result.Success)
                        {
                            // This output is not JSON: both ports are written as quoted,
                            // space-separated tokens with no trailing newline. For example, portNo
                            // 8080 and portNoSSL 8443 give "8080" "8443".
                            Console.Write("\"" + result.portNo.ToString() + "\" \"" + result.portNoSSL.ToString()+"\"");
                        }
                        else
                        {
                            // A failed lookup exits with code 1, whereas an exception falls into
                            // the empty catch and the process ends normally with no output.
                            Environment.Exit(1);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            

            try
            {

                // Reached after whichever branch ran, or none, as long as no Environment.Exit
                // fired; a failure to delete the temp directory is ignored.
                CommonControls.Code.MainPlayer.ApplicationSettings.Config.Paths.DeleteAppTempDirectory(false);
            }
            catch (Exception)
            {

            }
        }




    }
}
