/*
 * Queries the metadata template endpoint in two ways. GetMetadataTemplates lists templates,
 * optionally only those updated after a reference time. CheckMetadataTemplatesStillExists asks the
 * server which of a set of known template ids are still present and reports the rest as deleted.
 * Both run their blocking HttpWebRequest work inside Task.Run, authenticate each request through
 * api.PrepareRequestRequiredAuthentication and parse replies into
 * GetMetadataTemplates_APIResponse. Web and parsing errors are captured in the returned result
 * object instead of being thrown, so the awaited task completes normally.
 */
using Newtonsoft.Json;
using IXVELIO.DataTypeHandle;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace CommonControls.Code.API.Controllers
{
    public class MetadataTemplatesController : BaseController
    {
        public MetadataTemplatesController(API inAPI) : base(inAPI) { }


        /// <summary>
        /// With no reference time all templates are requested. With one, the filter keeps only
        /// templates whose last_updated_at is strictly greater than it.
        /// </summary>
        public async Task<GetMetadataTemplates_APIResult> GetMetadataTemplates(DateTime? refLastUpdatedAt = null)
        {
            return await Task.Run(() =>
            {
                GetMetadataTemplates_APIResult theResult = new GetMetadataTemplates_APIResult();
                try
                {
                    string requestURL = Path.Combine(api.EndpointBase, "metadatatemplates");

                    if (refLastUpdatedAt.HasValue)
                    {
                        // The time is converted to UTC and formatted to whole seconds with a Z
                        // suffix, so fractional seconds are dropped. A value of Unspecified kind
                        // is treated as local time by ToUniversalTime.
                        requestURL += "?gt(last_updated_at," + refLastUpdatedAt.Value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ") + ")";
                    }
                    HttpWebRequest wb = WebRequest.Create(requestURL) as HttpWebRequest;
                    // Authentication is applied to the request object before GetResponse sends it.
                    api.PrepareRequestRequiredAuthentication(wb);
                    
                    wb.Method = "GET";
                    using (StreamReader responseReader = new StreamReader(wb.GetResponse().GetResponseStream()))
                    {
                        var responseText = responseReader.ReadToEnd();
                        var parsedResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<GetMetadataTemplates_APIResult.GetMetadataTemplates_APIResponse>(responseText);
                        theResult.APIResponse = parsedResponse;
                    }

                    theResult.Success = true;
                    return theResult;
                }
                catch (WebException ex)
                {
                    // An error reply with a readable JSON body is parsed into APIResponse, and the
                    // method then returns with Success false and no Exception. Only an absent or
                    // unreadable error body stores the WebException.
                    try
                    {
                        using (StreamReader responseReader = new StreamReader(ex.Response.GetResponseStream()))
                        {
                            var responseText = responseReader.ReadToEnd();
                            var parsedResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<GetMetadataTemplates_APIResult.GetMetadataTemplates_APIResponse>(responseText);
                            theResult.APIResponse = parsedResponse;
                        }
                    }
                    catch (Exception)
                    {
                        theResult.Exception = ex;
                        return theResult;
                    }
                }
                catch (Exception ex)
                {
                    theResult.Exception = ex;
                }

                return theResult;
            });
        }


        /// <summary>
        /// Each input id missing from the server's answer is returned in DeletedIds. Ids not in the
        /// input are never reported.
        /// </summary>
        public async Task<CheckMetadataTemplatesStillExists_APIResult> CheckMetadataTemplatesStillExists(List<int> ids)
        {
            return await Task.Run(() =>
            {
                CheckMetadataTemplatesStillExists_APIResult theResult = new CheckMetadataTemplatesStillExists_APIResult();
                
                try
                {
                    // For 250 ids, batchCount is Ceiling(2.5) = 3, giving batches of 100, 100 and
                    // 50 ids. An empty list gives zero batches, so DeletedIds comes back empty
                    // with Success true. A null list throws and is caught below.
                    int batchSize = 100;
                    int batchCount = (int)Math.Ceiling((double)ids.Count / (double)batchSize);
                    List<int> resultDeletedIds = new List<int>();
                    for (int batchIndex = 0; batchIndex < batchCount; batchIndex++)
                    {
                        // Perform checking
                        string requestURLBase = Path.Combine(api.EndpointBase, "metadatatemplates");
                        // The count is clamped to the ids still left, so GetRange never runs past
                        // the end on the last batch.
                        List<int> idsBatch = ids.GetRange(batchIndex * batchSize, Math.Min(batchSize, ids.Count - batchIndex * batchSize));
                        // Only the id column is selected. For a batch of 4, 7 and 9 the query is
                        // ?select(id)&in(id,(4,7,9)).
                        HttpWebRequest wb = WebRequest.Create(requestURLBase + "?select(id)&in(id,(" + string.Join(",", idsBatch) + "))") as HttpWebRequest;
                        api.PrepareRequestRequiredAuthentication(wb);

                        wb.Method = "GET";
                        using (StreamReader responseReader = new StreamReader(wb.GetResponse().GetResponseStream()))
                        {
                            var responseText = responseReader.ReadToEnd();
                            var parsedResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<GetMetadataTemplates_APIResult.GetMetadataTemplates_APIResponse>(responseText);
                            // APIResponse is overwritten for every batch, so after the loop it
                            // holds only the reply for the last batch.
                            theResult.APIResponse = parsedResponse;
                        }

                        // A batch whose reply is null or not SUCCESS adds nothing to the deleted
                        // list, so its ids are treated as still existing.
                        if (theResult.APIResponse != null && theResult.APIResponse.Status == Data.APIResponse.eStatus.SUCCESS)
                        {
                            List<GetMetadataTemplates_APIResult.GetMetadataTemplates_APIResponse.MetadataTemplate_Data> remainingMetadataTemplates = theResult.APIResponse.data?.metadata_templates;
                            // When no templates are returned, none of the batch's ids exist any
                            // more, so the whole batch counts as deleted.
                            if (remainingMetadataTemplates.IsNullOrEmpty())
                            {
                                resultDeletedIds.AddRange(idsBatch);
                            }
                            else
                            {
                                // The returned ids go into a set, so each batch id is checked in
                                // constant time.
                                HashSet<int> remainingStillExistIdsSet = new HashSet<int>(remainingMetadataTemplates.ConvertAll(new Converter<GetMetadataTemplates_APIResult.GetMetadataTemplates_APIResponse.MetadataTemplate_Data, int>((mt) => { return mt.id; })));
                                foreach (int idB in idsBatch)
                                {
                                    if (!remainingStillExistIdsSet.Contains(idB))
                                    {
                                        resultDeletedIds.Add(idB);
                                    }
                                }
                            }
                        }
                    }
                    // Distinct removes repeats when the input list holds the same id more than
                    // once. DeletedIds is assigned only here, so a failure in any batch leaves it
                    // null and discards ids found in earlier batches.
                    theResult.DeletedIds = resultDeletedIds.Distinct().ToList();

                    theResult.Success = true;
                    return theResult;
                }
                catch (WebException ex)
                {
                    try
                    {
                        using (StreamReader responseReader = new StreamReader(ex.Response.GetResponseStream()))
                        {
                            var responseText = responseReader.ReadToEnd();
                            var parsedResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<GetMetadataTemplates_APIResult.GetMetadataTemplates_APIResponse>(responseText);
                            theResult.APIResponse = parsedResponse;
                        }
                    }
                    catch (Exception)
                    {
                        theResult.Exception = ex;
                        return theResult;
                    }
                }
                catch (Exception ex)
                {
                    theResult.Exception = ex;
                }

                return theResult;
            });
        }


        public class GetMetadataTemplates_APIResult : Data.APIResult
        {
            private GetMetadataTemplates_APIResponse apiResponse;
            public GetMetadataTemplates_APIResponse APIResponse { get { return apiResponse; } set { if (object.Equals(apiResponse, value)) return; apiResponse = value; OnPropertyChanged("APIResponse"); } }

            public class GetMetadataTemplates_APIResponse : Data.APIResponse
            {
                public class MetadataTemplate_Data
                {
                    public int id { get; set; }
                    public string description { get; set; }
                    public string template_json { get; set; }
                    public DateTime last_updated_at { get; set; }
                }

                public class Result
                {
                    public List<MetadataTemplate_Data> metadata_templates { get; set; }
                }

                private Result _data;
                public Result data { get { return _data; } set { if (object.Equals(_data, value)) return; _data = value; OnPropertyChanged("data"); } }
            }
        }

        /// <summary>
        /// Carries both the computed list of deleted ids and the raw reply from the last batch that
        /// was processed.
        /// </summary>
        public class CheckMetadataTemplatesStillExists_APIResult : Data.APIResult
        {
            private List<int> deletedIds;
            public List<int> DeletedIds { get { return deletedIds; } set { if (object.Equals(deletedIds, value)) return; deletedIds = value; OnPropertyChanged("DeletedIds"); } }

            private GetMetadataTemplates_APIResult.GetMetadataTemplates_APIResponse apiResponse;
            public GetMetadataTemplates_APIResult.GetMetadataTemplates_APIResponse APIResponse { get { return apiResponse; } set { if (object.Equals(apiResponse, value)) return; apiResponse = value; OnPropertyChanged("APIResponse"); } }
        }
    }
}
