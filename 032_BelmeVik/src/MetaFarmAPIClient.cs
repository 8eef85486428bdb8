/*
 * Builds JSON request bodies and URLs for a harvesting service, sends them over HTTP, and keeps
 * the service's CIFS mount entries in line with a wanted list. CreatePostDataForMetafarmTask turns
 * per-file options into a "process" task body and resolves each file's host to an IPv4 address.
 * The static Harvest, Delete and GetTaskDetails wrappers pass a URL and body to Web and return the
 * raw response text. Messages and Subtitles build a PATCH URL and body keyed by asset id plus a
 * GUID suffix. MountAPI reads mount entries filtered to cifs, creates, updates or deletes entries
 * to match a wanted list, and tries a login to each device through UNCAccess. Most of the other
 * classes are plain JSON request and response shapes.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using IXVELIO.Util;
using System.ComponentModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using IXVELIO.Object;
using BelmeVik.RestAPI.Admin;
using IXVELIO;
using IXVELIO.RestAPI;
using IXVELIO.Network;
using IXVELIO.DataTypeHandle;


namespace BelmeVik
{
    /// <summary>
    /// Outer object of a processing request: CreatePostDataForMetafarmTask serializes it as
    /// {"type":"process","options":{...}}.
    /// </summary>
    public class DorsaDexTask
    {
         [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "options")]
        public ProcessTaskOptions Options { get; set; }

    }

    /// <summary>
    /// Input to Messages and Subtitles: AssetID becomes part of the PATCH URL, and each key of
    /// MessageIDToText becomes a message id once the GUID suffix is appended.
    /// </summary>
    public class MetaFarmHarvestMessagesOption
    {
        public int AssetID { get; set; }
        public Dictionary<int, string> MessageIDToText { get; set; }
    }

    public class MetaFarmMessage
    {
        public string id { get; set; }
        public string body { get; set; }
    }

    /// <summary>
    /// Serialized as {"messages":[...]}; the constructor creates the list so callers can Add
    /// without a null check.
    /// </summary>
    public class MetaFarmMessages
    {
        public List<MetaFarmMessage> messages { get; set; }

        public MetaFarmMessages()
        {
            messages = new List<MetaFarmMessage>();
        }
    }

    /// <summary>
    /// Same shape as MetaFarmMessages, but the list is serialized under "subtitles".
    /// </summary>
    public class MetaFarmSubtitles
    {
        public List<MetaFarmMessage> subtitles { get; set; }

        public MetaFarmSubtitles()
        {
            subtitles = new List<MetaFarmMessage>();
        }
    }

    public class MetaFarmMessageReturnResult
    {
        public string id { get; set; }
    }

    /// <summary>
    /// Per-file input to CreatePostDataForMetafarmTask; File must parse as a Uri for file_server to
    /// get a host name and address.
    /// </summary>
    public class MetaFarmHarvestMediaFileOption
    {
        public int WorkspaceID { get; set; }
        public int ProjectID { get; set; }
        public int UserID { get; set; }
        public string File { get; set; }
        public Dictionary<string, object> Metadata { get; set; }
    }

    /// <summary>
    /// One entry of the "files" array; file_server carries the host name taken from file and that
    /// host's first IPv4 address.
    /// </summary>
    public class FileAndMetadata
    {
        [JsonProperty(PropertyName = "file")]
        public string file { get; set; }

        [JsonProperty(PropertyName = "file_server")]
        public FileServer file_server { get; set; }

        [JsonProperty(PropertyName = "metadata")]
        public Dictionary<string, object> Metadata { get; set; }
    }

    public class FileServer
    {
        public string name { get; set; }
        public string ip { get; set; }
    }

    /// <summary>
    /// Body of the "options" object; Object is written as "objectname", and the task builder sets
    /// it to "Iris".
    /// </summary>
    public class ProcessTaskOptions
    {
        [JsonProperty(PropertyName = "files")]
        public List<FileAndMetadata> Files;

        [JsonProperty(PropertyName = "magnets")]
        public List<string> Magnets;

        [JsonProperty(PropertyName = "project")]
        public string Project { get; set; }

        [JsonProperty(PropertyName = "objectname")]
        public string Object { get; set; }
    }

    /// <summary>
    /// Request shape for a paged text search; the three fields serialize as "query", "limit" and
    /// "page".
    /// </summary>
    public class DorsaDexSearchQuery
    {
        [JsonProperty(PropertyName = "query")]
        public string Query;

        [JsonProperty(PropertyName = "limit")]
        public int Limit;

        [JsonProperty(PropertyName = "page")]
        public int Page;
    }

    public class Metainfo
    {
        public string _id { get; set; }
        public string path { get; set; }
        public string root { get; set; }
        public string searchdata_text { get; set; }
        public string name { get; set; }
        public string modTime { get; set; }
    }

    public class Highlight
    {
        public string path { get; set; }
        public string searchData { get; set; }
    }

    public class Result
    {
        public Metainfo metainfo { get; set; }
        public string searchdata { get; set; }
        public Highlight Highlight { get; set; }
    }

    /// <summary>
    /// Response shape for a search; totalHits, limit and page let a caller work out how many pages
    /// remain.
    /// </summary>
    public class MetaFarmSearchResult
    {
        public string query { get; set; }
        public int limit { get; set; }
        public int page { get; set; }
        public int totalHits { get; set; }
        public List<Result> results { get; set; }
    }

    /// <summary>
    /// Media details of one file. Names without JsonProperty, such as file_size and file_id, are
    /// matched by property name during Json.NET deserialization.
    /// </summary>
    public class Iris
    {
        [JsonProperty(PropertyName = "audio_channels")]
        public string audio_channels { get; set; }
        [JsonProperty(PropertyName = "audio_codec")]
        public string audio_codec { get; set; }
        [JsonProperty(PropertyName = "display_height")]
        public string display_height { get; set; }
        [JsonProperty(PropertyName = "display_width")]
        public string display_width { get; set; }
        public string file { get; set; }
        public string file_size { get; set; }
        [JsonProperty(PropertyName = "frame_rate")]
        public string frame_rate { get; set; }
        public string name { get; set; }
        [JsonProperty(PropertyName = "total_frames")]
        public string total_frames { get; set; }
        [JsonProperty(PropertyName = "video_codec")]
        public string video_codec { get; set; }
        public string file_id { get; set; }
    }

    public class Data
    {
        public Iris Iris { get; set; }
        public string client_path { get; set; }
    }

    public class MetaFarmMetaData
    {
        public Data data { get; set; }
    }

    public class Metadata
    {
        public Iris Iris { get; set; }
    }

    public class FileDetails
    {
        public string file { get; set; }
        public Metadata metadata { get; set; }
    }

    public class Options
    {
        public List<FileDetails> files { get; set; }
        public List<object> magnets { get; set; }
        public string objectname { get; set; }
        public string project { get; set; }
    }

    public class MetaFarmHarvestData
    {
        public Options options { get; set; }
        public string type { get; set; }
    }

    /// <summary>
    /// Response shape for a created harvest task; id and state are the fields a caller would read
    /// to follow the task.
    /// </summary>
    public class MetaFarmHarvestResult
    {
        public MetaFarmHarvestData data { get; set; }
        public string id { get; set; }
        public string started { get; set; }
        public string state { get; set; }
    }

    public class FileHarvestIndex
    {
        public string project_id { get; set; }
        public string project_name { get; set; }
        public string user_id { get; set; }
        public string user_name { get; set; }
    }

    public class MetaFarmAPI
    {
        public string Url { get; set; }

        /// <summary>
        /// Builds one task body for all given files. The loop sets Project again for each file, so
        /// the last file's WorkspaceID wins. An empty list gives an empty "files" array and a null
        /// project, and a null list throws on the foreach.
        /// </summary>
        public static string CreatePostDataForMetafarmTask(List<MetaFarmHarvestMediaFileOption> mfTaskOptions)
        {
            ProcessTaskOptions mfTaskOptionsBody = new ProcessTaskOptions();
            mfTaskOptionsBody.Object = "Iris";
            mfTaskOptionsBody.Files = new List<FileAndMetadata>();

            foreach (MetaFarmHarvestMediaFileOption mfTaskOption in mfTaskOptions)
            {
                // Overwritten on every pass, so options for files in different workspaces end up
                // filed under the last one.
                mfTaskOptionsBody.Project = mfTaskOption.WorkspaceID.ToString();
                FileAndMetadata mfFileAndMetadata = new FileAndMetadata();
                mfFileAndMetadata.file = mfTaskOption.File;
                mfFileAndMetadata.Metadata = mfTaskOption.Metadata;
                FileServer fileServer = new FileServer();

                // Any failure in this block leaves fileServer partly filled. If the Uri fails,
                // name and ip stay null. If the lookup fails after name is set, only ip is null.
                try
                {
                    // A UNC path such as \\host\share\a.mov parses as a file URI whose Host is
                    // "host", so both URLs and UNC paths give a host name here.
                    Uri metafarmUri = new Uri(mfTaskOption.File);
                    fileServer.name = metafarmUri.Host;

                    // FirstOrDefault keeps the first IPv4 address. If the host has only IPv6
                    // addresses it returns null, ToString then throws, and the catch below absorbs
                    // it.
                    fileServer.ip = Dns.GetHostAddresses(metafarmUri.Host).FirstOrDefault(a => a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork).ToString();
                }
                catch (Exception ex)
                {
                }
                mfFileAndMetadata.file_server = fileServer;
                mfTaskOptionsBody.Files.Add(mfFileAndMetadata);
             }

            // Set to an empty list so the body carries "magnets":[] and not null.
            mfTaskOptionsBody.Magnets = new List<string>();

            var mfTask = new DorsaDexTask
            {
                Type = "process",
                Options = mfTaskOptionsBody
            };

            // Example: one file \\srv\share\a.mov in workspace 7 gives type "process" and options
            // with one file whose file_server name is "srv", magnets [], project "7" and
            // objectname "Iris".
            string sPostData = JsonConvert.SerializeObject(mfTask);      
            return sPostData;
        }

        /// <summary>
        /// Sends the task body by POST and returns the response text, or null when Web.Post returns
        /// null.
        /// </summary>
        public static string HarvestMediaFile(string sUrl, string sPostData)
        {
            string sResult = Web.Post(sUrl, sPostData);
            if (sResult != null)
            {
                return sResult;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Sends a message body by PATCH to a URL such as the one Messages.CreatePatchMessage
        /// builds, returning the response text or null.
        /// </summary>
        public static string HarvestMessage(string sUrl, string sPostData)
        {
            string sResult = Web.Patch(sUrl, sPostData);
            if (sResult != null)
            {
                return sResult;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Same PATCH call as HarvestMessage, used with the body and URL that
        /// Subtitles.CreatePatchMessage builds.
        /// </summary>
        public static string HarvestSubtitles(string sUrl, string sPostData)
        {
            string sResult = Web.Patch(sUrl, sPostData);
            if (sResult != null)
            {
                return sResult;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Issues a DELETE on the given URL and returns Web.Delete's result, null included;
        /// DeleteMessage and DeleteTask below work the same way.
        /// </summary>
        public static string DeleteFile(string sUrl)
        {
            string sResult = Web.Delete(sUrl);
            if (sResult != null)
            { 
                return sResult; 
            }  
            else
            {
                return null;
            }
        }

        public static string DeleteMessage(string sUrl)
        {
            string sResult = Web.Delete(sUrl);
            if (sResult != null)
            {
                return sResult;
            }
            else
            {
                return null;
            }
        }

        public static string DeleteTask(string sUrl)
        {
            string sResult = Web.Delete(sUrl);
            if (sResult != null)
            {
                return sResult;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Issues a GET and returns the raw text; the Tasks classes are shapes that text can be
        /// read into.
        /// </summary>
        public static string GetTaskDetails(string sUrl)
        {
            string sResult = Web.Get(sUrl);
            if (sResult != null)
            {
                return sResult;
            }
            else
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Shapes for reading a task-details response. The nested names (FileServer, Iris, Metadata,
    /// Data, Options) hide the outer BelmeVik types of the same names inside this class.
    /// </summary>
    public class Tasks
    {
        public class TaskDetails
        {
            public string TaskID { get; set; }
            public int ProjectID { get; set; }
            public int UserID { get; set; }
        }

        public class FileServer
        {
            public string ip { get; set; }
            public string name { get; set; }
        }

        public class Index
        {
            public string project_id { get; set; }
            public string project_name { get; set; }
            public string user_id { get; set; }
            public string user_name { get; set; }
        }

        /// <summary>
        /// The Pascal-style names such as Audio_Channels still match snake_case keys like
        /// "audio_channels", because Json.NET matches property names without regard to case when it
        /// reads JSON.
        /// </summary>
        public class Iris
        {
            public Index index { get; set; }
            public string Audio_Channels { get; set; }
            public string Audio_Codec { get; set; }
            public string Display_Height { get; set; }
            public string Display_Width { get; set; }
            public string File { get; set; }
            public string Filesize { get; set; }
            public string Frame_Rate { get; set; }
            public string Name { get; set; }
            public string Total_Frames { get; set; }
            public string Video_Codec { get; set; }
        }

        public class Metadata
        {
            public Iris Iris { get; set; }
            public string id { get; set; }
        }

        public class File
        {
            public string file { get; set; }
            public FileServer file_server { get; set; }
            public Metadata metadata { get; set; }
        }

        public class Options
        {
            public List<File> files { get; set; }
            public List<object> magnets { get; set; }
            public string objectname { get; set; }
            public string project { get; set; }
        }

        /// <summary>
        /// Counters a task reports about its run, read from the "stats" object of a task-details
        /// response.
        /// </summary>
        public class Stats
        {
            public int files { get; set; }
            public int items { get; set; }
            public int pushed { get; set; }
            public int pushed_bytes { get; set; }
        }

        public class Data
        {
            public Options options { get; set; }
            public Stats stats { get; set; }
            public string type { get; set; }
        }

        public class RootObject
        {
            public Data data { get; set; }
            public string finished { get; set; }
            public string id { get; set; }
            public string started { get; set; }
            public string state { get; set; }
        }

        public class TaskInfo
        {
            public List<RootObject> rootObjects { get; set; }
        }

        public enum TaskState
        {
            NONE,
            SCHEDULED,
            RUNNING,
            FINISHED,
            ERROR
        }
    }
}

namespace BelmeVik.RestAPI.Harvester
{
    public class MessageAPI
    {
        public string URL { get; set; }
        public string PostData { get; set; }
        public MetaFarmMessages Messages { get; set; }
    }

    public class Messages
    {
        /// <summary>
        /// Returns null when the option is null. Otherwise the body is a JSON array holding one
        /// object, [{"messages":[...]}]. A null or empty MessageIDToText still sends that object
        /// with an empty list.
        /// </summary>
        public static MessageAPI CreatePatchMessage(string sIPAddress, int? iPort, MetaFarmHarvestMessagesOption mfHarvestMessageOption, string sGUID)
        {
            if (mfHarvestMessageOption != null)
            {
                List<MetaFarmMessages> mfMessagesList = new List<MetaFarmMessages>();
                MetaFarmMessages mfMessages = new MetaFarmMessages();

                if (mfHarvestMessageOption.MessageIDToText != null)
                {
                    foreach (var v in mfHarvestMessageOption.MessageIDToText)
                    {
                        var mfMessage = new MetaFarmMessage();
                        // Example: key 5 with GUID "g1" gives id "5_g1", so ids from different
                        // GUIDs stay apart.
                        mfMessage.id = v.Key.ToString() + "_" + sGUID;
                        mfMessage.body = v.Value;
                        mfMessages.messages.Add(mfMessage);
                    }
                }
                mfMessagesList.Add(mfMessages);

                string sPostData = JsonConvert.SerializeObject(mfMessagesList);
                var uri = new Uri("http://" + sIPAddress);
                string sURL = uri.Scheme + Uri.SchemeDelimiter + uri.Host + (iPort == null ? "" : (":" + iPort.ToString())) + "/api/data/files/" + mfHarvestMessageOption.AssetID.ToString() + "_" + sGUID;

                // Messages returns the object that was serialized, so callers can read the ids
                // without parsing PostData.
                return new MessageAPI
                {
                    URL = sURL,
                    PostData = sPostData,
                    Messages = mfMessages
                };
            }
            return null;
        }
    }

    //SubTitle
    public class SubtitleAPI
    {
        public string URL { get; set; }
        public string PostData { get; set; }
        public MetaFarmSubtitles Subtitles { get; set; }
    }
     public class Subtitles
         {
         /// <summary>
         /// Builds the same URL and ids as Messages.CreatePatchMessage, but the list is sent under
         /// "subtitles". A null option returns null.
         /// </summary>
         public static new SubtitleAPI CreatePatchMessage(string sIPAddress, int? iPort, MetaFarmHarvestMessagesOption mfHarvestMessageOption, string sGUID)
        {
            if (mfHarvestMessageOption != null)
            {
                List<MetaFarmSubtitles> mfMessagesList = new List<MetaFarmSubtitles>();
                MetaFarmSubtitles mfMessages = new MetaFarmSubtitles();

                if (mfHarvestMessageOption.MessageIDToText != null)
                {
                    foreach (var v in mfHarvestMessageOption.MessageIDToText)
                    {
                        var mfMessage = new MetaFarmMessage();
                        mfMessage.id = v.Key.ToString() + "_" + sGUID;
                        mfMessage.body = v.Value;
                        mfMessages.subtitles.Add(mfMessage);
                    }
                }
                mfMessagesList.Add(mfMessages);

                string sPostData = JsonConvert.SerializeObject(mfMessagesList);
                var uri = new Uri("http://" + sIPAddress);
                string sURL = uri.Scheme + Uri.SchemeDelimiter + uri.Host + (iPort == null ? "" : (":" + iPort.ToString())) + "/api/data/files/" + mfHarvestMessageOption.AssetID.ToString() + "_" + sGUID;

                return new SubtitleAPI
                {
                    URL = sURL,
                    PostData = sPostData,
                    Subtitles = mfMessages
                };
            }
            return null;
        }
    }
}

namespace BelmeVik.RestAPI.Admin
{
    /// <summary>
    /// Client for the service's mount list; API_PATH is handed to the RestAPIClient base along with
    /// the scheme and address.
    /// </summary>
    public class MountAPI : RestAPIClient
    {
        public const string API_PATH = "api/admin/mount";
        public const string PATH_PREFIX = "/gm/data/customerdata";

        public MountAPI(string schemeAndIP) : base(schemeAndIP, API_PATH)
        {

        }

        #region Data class

        /// <summary>
        /// One mount entry, laid out like the fields of an fstab line. GetOptions splits options so
        /// credentials can be read out of it.
        /// </summary>
        public class Data : ObjectWithApplyDefaultValue
        {
            public string device { get; set; } // Case sensitive,         [//ip address/shared folder                 ]
            public string path { get; set; } // Case sensitive             ["/gm/data/customerdata/" + docker port ]
            public string fstype { get; set; } // Case sensitive, Required [cifs                                   ]
            public List<string> options { get; set; } // Required      [example: "rw,noexec,username=admin,domain=AD,file_mode=0777,dir_mode=777,uid=33"
            [DefaultValue("0")]
            public string dump { get; set; }
            [DefaultValue("0")]
            public string pass { get; set; }

            /// <summary>
            /// Parses "key=value" mount options into a dictionary. Keys are lowercased, and a later
            /// duplicate overwrites an earlier one. A bare flag such as "rw" maps to null. All
            /// text after the first '=' is kept, so "a=b=c" gives a→"b=c". Throws if
            /// options is null.
            /// </summary>
            public Dictionary<string, string> GetOptions()
            {
                Dictionary<string, string> dicOptions = new Dictionary<string, string>();
                foreach (var s in options)
                {
                    var arrs = s.Split(new[] { '=' }, 2);
                    if (arrs.Length >= 1)
                    {
                        // An empty string in options gives the key "" with a null value.
                        string key = arrs[0];
                        key = key.ToLower();

                        string value = null;
                        if (arrs.Length >= 2)
                        {
                            value = arrs[1];
                        }

                        if (dicOptions.ContainsKey(key) == false)
                        {
                            dicOptions.Add(key, value);
                        }
                        else
                        {
                            dicOptions[key] = value;
                        }
                    }
                }
                return dicOptions;
            }
        }
        #endregion


        #region Create / Get / Update / Delete
        /// <summary>
        /// Public static and mutable, so any change made through it is seen by every later reader
        /// in the process.
        /// </summary>
        public static List<string> OptionsCommanNames = new List<string>()
        {
            "ro",    "rw"                                            // read/write permissions
            ,"noexec"                                                // Determines if binaries in the file system can be executed
            ,"auto",   "noauto"                                      // Determines if mount -a executes for this resource
        };

        /// <summary>
        /// Returns the request result as it is on failure. On success a non-empty list keeps only
        /// entries whose fstype is "cifs" in any letter case, so "CIFS" stays and "nfs" is dropped.
        /// </summary>
        public Result<List<Data>, string> Get()
        {
            var re = MakeRequestJsonPostData<List<Data>, string>(Methods.Get);
            if (re.success)
            {
                if (re.responseSuccess.IsNullOrEmpty() == false)
                {
                    re.responseSuccess = re.responseSuccess.Where(r => string.Compare(r.fstype, "cifs", true) == 0).ToList();
                }
            }

            return re;
        }

        /// <summary>
        /// Error body for Create; its error text is appended to the message when CreateOrUpdate
        /// records a failed create.
        /// </summary>
        public class CreateErrorResult
        {
            public string error { get; set; }
        }

        public Result<string, CreateErrorResult> Create(Data data)
        {
            return Create(new List<Data>() { data });
        }

        /// <summary>
        /// Sends all entries in one request; the single-entry overload wraps its argument in a
        /// list.
        /// </summary>
        public Result<string, CreateErrorResult> Create(List<Data> datas)
        {
            return MakeRequestJsonPostData<string, CreateErrorResult>(Methods.Create, null, datas);
        }

        public Result<string, string> Update(Data data)
        {
            return Update(new List<Data>() { data });
        }

        public Result<string, string> Update(List<Data> datas)
        {
            return MakeRequestJsonPostData<string, string>(Methods.Update, null, datas);
        }

        /// <summary>
        /// Failure detail from CreateOrUpdate: one entry per device whose create or update failed,
        /// plus the text of the bulk delete's failure.
        /// </summary>
        public class CreateOrUpdateErrorResult
        {
            public class ErrorResult
            {
                public string device;
                public string errMsg;
            }

            public List<ErrorResult> errResults { get; set; }

            public string deleteErrMsg;
        }

        public Result<string, CreateOrUpdateErrorResult> CreateOrUpdate(Data data)
        {
            return CreateOrUpdate(new List<Data>() { data });
        }

        /// <summary>
        /// Makes the remote list match datas. It reads the current cifs entries first and stops,
        /// copying errMsg, if that fails. It then updates each entry whose device already exists,
        /// comparing without case, and creates the rest, one request each. Last it deletes, in one
        /// request, every existing entry whose device is not in datas. Example: existing //a/x and
        /// //b/y, wanted //A/X and //c/z, gives an update of //A/X, a create of //c/z and a delete
        /// of //b/y.
        /// </summary>
        public Result<string, CreateOrUpdateErrorResult> CreateOrUpdate(List<Data> datas)
        {
            var r_get = Get();
            if (r_get.success == false)
            {
                return new Result<string, CreateOrUpdateErrorResult>() {errMsg = r_get.errMsg };
            }

            List<CreateOrUpdateErrorResult.ErrorResult> errResults = new List<CreateOrUpdateErrorResult.ErrorResult>();

            List<Data> datasOnMetaFarm = r_get.responseSuccess;
            foreach (Data data in datas)
            {
                // The device is the only match key, so an entry with a changed device counts as
                // new: it is created and the old one is deleted.
                if (datasOnMetaFarm.Count(d => string.Compare(d.device, data.device, true) == 0) > 0)
                {
                    var r = Update(data);
                    if (r.success == false)
                    {
                        CreateOrUpdateErrorResult.ErrorResult errRst = new CreateOrUpdateErrorResult.ErrorResult()
                        {
                            device = data.device,
                            errMsg = r.errMsg + r.responseError,
                        };
                        errResults.Add(errRst);
                    }
                }
                else
                {
                    var r = Create(data);
                    if (r.success == false)
                    {
                        CreateOrUpdateErrorResult.ErrorResult errRst = new CreateOrUpdateErrorResult.ErrorResult()
                        {
                            device = data.device,
                            errMsg = r.errMsg + r.responseError?.error,
                        };
                        errResults.Add(errRst);
                    }
                }
            }

            List<Data> datasToRemove = new List<Data>();
            string deleteErrMsg = null;
            foreach (Data data in datasOnMetaFarm)
            {
                if (datas.Count(d => string.Compare(d.device, data.device, true) == 0) <= 0)
                {
                    datasToRemove.Add(data);
                }
            }
            if (datasToRemove.Count > 0)
            {
                var r_delete = Delete(datasToRemove);
                if (r_delete.success == false)
                {
                    // DeleteErrorResult has no fields, so the raw response is the only detail
                    // there is to keep.
                    deleteErrMsg = r_delete.errMsg + r_delete.responseRaw;
                }
            }

            // Success depends only on the create and update results. A delete failure alone still
            // returns success, and deleteErrMsg is carried only when some create or update also
            // failed.
            if (errResults.Count > 0)
            {
                return new Result<string, CreateOrUpdateErrorResult>() { success = false, responseError = new CreateOrUpdateErrorResult() {errResults = errResults, deleteErrMsg = deleteErrMsg } };
            }
            return new Result<string, CreateOrUpdateErrorResult>() { success = true };
        }

        public class DeleteErrorResult
        {
        }

        public Result<string, DeleteErrorResult> Delete(List<Data> datas)
        {
            return MakeRequestJsonPostData<string, DeleteErrorResult>(Methods.Delete, null, datas);
        }

        /// <summary>
        /// Result of trying each device. errResults is created in the constructor, so failures can
        /// be added without a null check.
        /// </summary>
        public class AccessDeviceOnWindowsResult
        {
            public class ErrorResult
            {
                public string device;
                public string errMsg;
            }
            public bool success { get; set; }
            public List<ErrorResult> errResults { get; set; }
            public AccessDeviceOnWindowsResult()
            {
                errResults = new List<ErrorResult>();
            }
            public string errMsg { get; set; }
        }

        /// <summary>
        /// Reads the current cifs entries and tries them all. If the read fails, it returns a fixed
        /// message and an empty errResults.
        /// </summary>
        public AccessDeviceOnWindowsResult TryAccessDevices()
        {
            var r_get = Get();
            if (r_get.success == false)
            {
                return new AccessDeviceOnWindowsResult() { success = false, errMsg = "Cannot get mounting list from metafarm" };
            }
            return TryAccessDevices(r_get.responseSuccess);
        }

        /// <summary>
        /// Tries a login to each device with credentials taken from its options, using one
        /// UNCAccess for every attempt. A failed login adds the device with a fixed message.
        /// success becomes true only when no attempt failed, so an empty list counts as success.
        /// </summary>
        public AccessDeviceOnWindowsResult TryAccessDevices(List<Data> datas)
        {
            AccessDeviceOnWindowsResult accessDeviceOnWindowsResult = new AccessDeviceOnWindowsResult();
            UNCAccess unc = new UNCAccess();
            foreach (Data data in datas)
            {
                Dictionary<string, string> options = data.GetOptions();
                string device = data.device;
                string username = string.Empty;
                string password = string.Empty;
                string domain = string.Empty;
                // A bare "username" option with no '=' maps to null in GetOptions, so a null
                // reaches Login here and not the empty default.
                if (options.ContainsKey("username"))
                {
                    username = options["username"];
                }
                if (options.ContainsKey("password"))
                {
                    password = options["password"];
                }
                if (options.ContainsKey("domain"))
                {
                    domain = options["domain"];
                }

                if (unc.Login(device, username, domain, password, true) == false)
                {
                    var errRslt = new AccessDeviceOnWindowsResult.ErrorResult();
                    errRslt.device = device;
                    errRslt.errMsg = "Cannot access device.";
                    accessDeviceOnWindowsResult.errResults.Add(errRslt);
                }
            }
            if (accessDeviceOnWindowsResult.errResults.IsNullOrEmpty())
            {
                accessDeviceOnWindowsResult.success = true;
            }
            return accessDeviceOnWindowsResult;
        }
        #endregion
    }
}
