/*
 * Wraps a set of per-feature endpoint helpers behind one facade that holds the connection
 * settings, so callers pass only item IDs or payload objects. The constructor and ChangeSettings
 * build an HttpClient and an HTTPWebRequests object from the same base URI, token type and token.
 * Most public methods hand webRequests to one helper and return either its typed result or its
 * string result; a few parse the helper's JSON text themselves with Json.NET. A static login
 * routine gets an access token through a three-step exchange of redirects and cookies.
 * DownloadFile asks for either the original file or a proxy, then passes the open response to a
 * BackgroundWorker, which writes it to disk in 4 KB chunks, reports progress through an optional
 * callback and records the outcome on the CurioItemData it was given.
 */
using CurioAPI.API.Adult;
using CurioAPI.API.Files;
using CurioAPI.API.Items;
using CurioAPI.API.JobStatus;
using CurioAPI.API.Logos;
using CurioAPI.API.People;
using CurioAPI.API.Search;
using CurioAPI.API.Thumbnail;
using CurioAPI.API.Summary;
using CurioAPI.API.Audit;
using CurioAPI.API.Captions;
using CurioAPI.API.Categories;
using CurioAPI.API.Credits;
using CurioAPI.API.Favorites;
using CurioAPI.API.Insights;

using CurioAPI.API.TagandDescription;

using CurioAPI.Data.Adult;
using CurioAPI.Data.Files;
using CurioAPI.Data.Harvest;
using CurioAPI.Data.Items;
using CurioAPI.Data.JobStatus;
using CurioAPI.Data.Logo;
using CurioAPI.Data.People;
using CurioAPI.Data.Search;
using CurioAPI.Data.TagnDescription;
using CurioAPI.Data.Audit;
using CurioAPI.Data.Captions;
using CurioAPI.Data.Credits;
using CurioAPI.Data.Categories;
using CurioAPI.Data.Favorites;
using CurioAPI.Data.Insights;
using CurioAPI.Data.Summary;


using System;

using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;

using Newtonsoft.Json;
using System.Threading;
using CurioAPI.Data.SpeechToText;
using IXVELIO.DataTypeHandle;

#region  [ Class:           CurioAPI                      ]

namespace CurioAPI
{
	/// <summary>
	/// Interact with the Curio REST APIs
	/// </summary>
	public class CurioAPI
	{
		/// <summary>
		/// Size of each read from the response stream in the download worker, so the progress
		/// callback can fire once per chunk, at most every 4096 bytes.
		/// </summary>
		const int m_iBufSize = 4096; // 4KB buffer to download files

		// Currently the only value used for the location kind, matches on any S3 file:
		const string m_sS3Location = "S3,s3";

		/// <summary>
		/// Set by PrepareHttpClient and replaced on every settings change; it stays null when the
		/// first construction throws, because that method swallows the exception.
		/// </summary>
		HttpClient httpClient = null;

		/// <summary>
		/// Shared request helper passed as the first argument to every endpoint call below;
		/// ChangeSettings updates this object in place rather than replacing it, and skips it when
		/// it has been set to null.
		/// </summary>
		public HTTPWebRequests webRequests { get; set; }

		#region PreDefined values

		/// <summary>
		/// Each endpoint helper is created once per instance with no connection settings passed in;
		/// every call hands it webRequests, so a settings change does not require rebuilding any of
		/// them.
		/// </summary>
		CurioTagAPI curioTagAPI = new CurioTagAPI();

		CurioSearchAPI curioSearchAPI = new CurioSearchAPI();

        CurioLogosAPI curioLogosAPI = new CurioLogosAPI();

        CurioPeopleAPI curioPeopleAPI = new CurioPeopleAPI();

        CurioAdultAPI curioAdultAPI = new CurioAdultAPI();

        CurioTimelineAudioAPI curioTimelineAudioAPI = new CurioTimelineAudioAPI();

        CurioThumbnailAPI curioThumbnailAPI = new CurioThumbnailAPI();

        CurioCaptionsAPI curioCaptionsAPI = new CurioCaptionsAPI();

        CurioTimelineColorBarsAPI curioTimelineColorBarsAPI = new CurioTimelineColorBarsAPI();

        CurioDescriptionAPI curioDescriptionAPI = new CurioDescriptionAPI();

        CurioTimelineOcrAPI curioOcrAPI = new CurioTimelineOcrAPI();

        CurioCategoriesAPI curioCategoriesAPI = new CurioCategoriesAPI();

        CurioCreditsAPI curioCreditsAPI = new CurioCreditsAPI();

        CurioFavoritesAPI curioFavoritesAPI = new CurioFavoritesAPI();

        CurioInsightsAPI curioInsightsAPI = new CurioInsightsAPI();

        CurioTimelineMatureContentAPI curioTimelineMatureContentAPI = new CurioTimelineMatureContentAPI();

        CurioTimelineTechnicalCuesAPI curioTimelineTechnicalCuesAPI = new CurioTimelineTechnicalCuesAPI();

        CurioTimelineBlackFramesAPI curioTimelineBlackFramesAPI = new CurioTimelineBlackFramesAPI();

        CurioTimelineLabelsAPI curioTimelineLabelsAPI = new CurioTimelineLabelsAPI();

        CurioTimelineCreditsAPI curioTimelineCreditsAPI = new CurioTimelineCreditsAPI();

        CurioTimelineInsightsAPI curioTimelineInsightsAPI = new CurioTimelineInsightsAPI();

        CurioTimelineLocationsAPI curioTimelineLocationsAPI = new CurioTimelineLocationsAPI();

        CurioTimelineLogosAPI curioTimelineLogosAPI = new CurioTimelineLogosAPI();

        CurioTimelineSlatesAPI curioTimelineSlatesAPI = new CurioTimelineSlatesAPI();

        CurioTimelineSportsAPI curioTimelineSportsAPI = new CurioTimelineSportsAPI();

        CurioTimelineSilenceAPI curioTimelineSilenceAPI = new CurioTimelineSilenceAPI();

        CurioTimelineStartEndAPI curioTimelineStartEndAPI = new CurioTimelineStartEndAPI();

        CurioTimelineTextlessMaterialAPI curioTimelineTextlessMaterialAPI = new CurioTimelineTextlessMaterialAPI();

        CurioTimelinePeopleAPI curioTimelinePeopleAPI = new CurioTimelinePeopleAPI();

        CurioAuditAPI curioAuditAPI = new CurioAuditAPI();

        CurioSpeechTotextAPI curioSpeechTotextAPI = new CurioSpeechTotextAPI();

        CurioSummaryAPI curioSummaryAPI = new CurioSummaryAPI();

        CurioFilesAPI curioFilesAPI = new CurioFilesAPI();

        CurioHarvestAPI curioHarvestAPI = new CurioHarvestAPI();

        CurioItemIdentifyAPI curioItemIdentifyAPI = new CurioItemIdentifyAPI();

        CurioJobStatusAPI curioJobStatusAPI = new CurioJobStatusAPI();

        CurioItemAPI curioItemAPI = new CurioItemAPI();
        #endregion

        /// <summary>
        /// The base URI, token type and token are all passed unchanged to both transports, so the
        /// two always start from the same settings.
        /// </summary>
        public CurioAPI(string sUri, string sTokenType, string sToken)
        {
            // PrepareHttpClient swallows a malformed URI, so construction still succeeds with
            // httpClient left null, and webRequests is built regardless.
            PrepareHttpClient(sUri, sTokenType, sToken);

            webRequests = new HTTPWebRequests(sUri, sTokenType, sToken);
        }

        /// <summary>
        /// Get Curio Access Token using Websites user login
        /// </summary>
        /// <param name="url"></param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="tryGetTokenFromSettings"></param>
        /// <returns>Curio Access Token if found</returns>
        public static string GetCurioAccessToken(string url, string username, string password, bool tryGetTokenFromSettings = true)
        {
            // Stays null unless the final response sets a gm_access_token cookie; when several
            // set-cookie values match, the last one scanned wins.
            string sToken = null;

            // When the IsNullOrEmpty check reports the user name as missing, the method returns
            // null before any request is made.
            if (username.IsNullOrEmpty(false)) return null;

            // We have to get the cookie from the return URL:
            string sCookieLocation = null;
            // Redirect target returned by the credential post; requesting it yields the cookie
            // that carries the token.
            string sAccessTokenLocation = null;

            // The outer catch turns anything the inner handlers do not cover, such as Path.Combine
            // rejecting characters in the URL, into a null result.
            try
            {
                HttpWebRequest request;

                // First try the 'logon' url:
                try
                {
                    request = (HttpWebRequest)HttpWebRequest.Create(Path.Combine(url, "login").Replace("\\", "/"));

                    request.Method = "GET";
                    // Redirects are not followed, so the 302 response and its Location header,
                    // which carries the state value, can be read directly.
                    request.AllowAutoRedirect = false;

                    // GetResponse throws for error status codes, and the empty catch turns that
                    // into a missing location; any status other than 302 Found also leaves it
                    // null.
                    using (var response = (HttpWebResponse)request.GetResponse())
                    {
                        if (response.StatusCode == HttpStatusCode.Found)                // Get the redirect location:
                        {
                            sCookieLocation = response.Headers["location"];
                        }
                    }
                }
                catch (Exception)
                {
                }

                // Without a redirect location from step one, no state value can be extracted and
                // nothing more can be requested.
                if (sCookieLocation.IsNullOrEmpty(true)) return null;

                // extract the cookie value from the 'location' header
                Regex regex = new Regex(@"state=(?<gm_oauth_state>.+?)$", RegexOptions.IgnoreCase);
                // The lazy group is anchored to the end of the string, so it takes everything
                // after the first "state="; for example "/auth?client=x&state=ab12" yields "ab12".
                Match match = regex.Match(sCookieLocation);

                string sOAuthCookie = null;
                if (match.Success && match.Groups.Count > 0)
                {
                    try
                    {
                        sOAuthCookie = match.Groups["gm_oauth_state"].Value;
                    }
                    catch (Exception)
                    {
                    }
                }

                // Without the state value, the credential post cannot carry the cookie it needs,
                // so the exchange stops here.
                if (sOAuthCookie.IsNullOrEmpty(true)) return null;

                // Then request the new location with our OAuth cookie
                try
                {
                    // Leading slashes and backslashes are trimmed from the location so that
                    // Path.Combine appends it to the base URL, rather than treating it as a rooted
                    // path that would replace the base.
                    request = (HttpWebRequest)HttpWebRequest.Create(Path.Combine(url, sCookieLocation.TrimStart(new char[] { '/', '\\' })).Replace("\\", "/"));

                    request.Method = "POST";
                    request.ContentType = "application/x-www-form-urlencoded";
                    // The state value from step one goes back as the gm_oauth_state cookie along
                    // with the form body.
                    request.Headers.Add(HttpRequestHeader.Cookie, "gm_oauth_state=" + sOAuthCookie);
                    request.AllowAutoRedirect = false;

                    StringBuilder sb = new StringBuilder();
                    sb.Append("email=");
                    sb.Append(Uri.EscapeDataString(username));
                    sb.Append("&password=");
                    sb.Append(Uri.EscapeDataString(password ?? string.Empty));

                    string reqVals = sb.ToString();

                    byte[] byteArray = Encoding.UTF8.GetBytes(reqVals);

                    // ContentLength must be the UTF-8 byte count, which is larger than the
                    // character count of reqVals whenever the input contains non-ASCII characters.
                    request.ContentLength = byteArray.Length;

                    using (var dataStream = request.GetRequestStream())
                    {
                        dataStream.Write(byteArray, 0, byteArray.Length);
                        dataStream.Close();
                    }

                    // Only a 302 Found gives the next location; any other status, or an exception,
                    // leaves it null, and the method then returns null.
                    using (var response = (HttpWebResponse)request.GetResponse())
                    {
                        if (response.StatusCode == HttpStatusCode.Found)                // Get the redirect location:
                        {
                            sAccessTokenLocation = response.Headers["location"];
                        }
                    }
                }
                catch (Exception)
                {
                }

                // The credential step gave no redirect, so there is no location to fetch the token
                // from.
                if (sAccessTokenLocation.IsNullOrEmpty(true)) return null;

                try
                {
                    // Then return to the server to get the access token
                    request = (HttpWebRequest)HttpWebRequest.Create(Path.Combine(url, sAccessTokenLocation.TrimStart(new char[] { '/', '\\' })).Replace("\\", "/"));

                    // Same trimming and cookie as step two, but this is a GET to the location that
                    // the credential post redirected to.
                    request.Method = "GET";
                    request.Headers.Add(HttpRequestHeader.Cookie, "gm_oauth_state=" + sOAuthCookie);
                    request.AllowAutoRedirect = false;

                    using (var response = (HttpWebResponse)request.GetResponse())
                    {
                        if (response.StatusCode == HttpStatusCode.Found)                // Get the access token from the response cookie:
                        {
                            // A response can set several cookies, so each set-cookie value is
                            // scanned for the token.
                            string[] aResponse = response.Headers.GetValues("set-cookie");
                            if (aResponse != null && aResponse.Count() > 0)
                            {
                                // Extract the access token from the set-cookie header (set-cookie: gm_access_token=xxxxxx;Domain =...)
                                regex = new Regex(@"gm_access_token=(?<gm_access_token>.+?);", RegexOptions.IgnoreCase);
                                // The lazy group stops at the first semicolon, so
                                // "gm_access_token=abc123;Domain=x" yields "abc123"; a value with
                                // no semicolon after the token does not match.
                                foreach (string sResponse in aResponse)
                                {
                                    match = regex.Match(sResponse);

                                    if (match.Success && match.Groups.Count > 0)
                                    {
                                        sToken = match.Groups["gm_access_token"].Value;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }

                // Null here means the final response was not a 302 or had no matching cookie.
                return sToken;
            }

            catch (Exception) { }

            // Reached only when the outer catch fired.
            return null;
        }

        /// <summary>
        /// Builds a new HttpClient that allows up to 100 concurrent connections per server, and
        /// assigns it only after the base address and header are set; a failure therefore keeps the
        /// previous client, which is null on the first call.
        /// </summary>
        private void PrepareHttpClient(string sUri, string sTokenType, string sToken)
        {
            try
			{
                HttpClient client = new HttpClient(new HttpClientHandler()
                {
                    MaxConnectionsPerServer = 100
                });
            
                // new Uri throws on a relative or malformed string, and the catch below then keeps
                // the earlier client.
                client.BaseAddress = new Uri(sUri);

                // The header value is the type and the token joined by one space, for example
                // "Bearer" and "t0k" give "Bearer t0k"; Add validates the value and can throw, and
                // the same catch handles that.
                client.DefaultRequestHeaders.Add("Authorization", sTokenType + " " + sToken);

                httpClient = client;
			}
			catch (Exception)
			{
				;
			}
	    }

		/// <summary>
		/// Rebuilds the HttpClient and pushes the same settings into the existing webRequests
		/// object, so every helper receives the new settings on its next call without being
		/// recreated.
		/// </summary>
		public void ChangeSettings(string sUri, string sTokenType, string sToken)
		{
			PrepareHttpClient(sUri, sTokenType, sToken);

			if (webRequests != null)
			{
				webRequests.ChangeSettings(sUri, sTokenType, sToken);
			}
		}

		#region Web Calls
		/// <summary>
		/// Search
		/// </summary>
		/// <param name="sSearchString"></param>
		/// <param name="sort_fields"></param>
		/// <param name="iLimit"></param>
		/// <param name="iPage"></param>
		/// <returns></returns>
		public string SearchWithResponse(string sSearchString, List<SortFields> sort_fields, int iLimit = 10, int iPage = 0)
		{
			// This filter sets LocationKind from m_sS3Location before it is passed to the search
			// helper.
			SearchFilter filter = new SearchFilter();
			filter.LocationKind = m_sS3Location;

			curioSearchAPI.SearchWithResponse(webRequests, sSearchString, filter, sort_fields, iLimit, iPage);
				
			// The string the helper returns here is what the caller receives, unchanged.
			string sReponse = curioSearchAPI.SearchWithResponse(webRequests, sSearchString, filter, sort_fields, iLimit, iPage);

			return sReponse;
		}

		public SearchContent Search(string sSearchString, List<SortFields> sort_fields, int iLimit = 10, int iPage = 0)
		{
			// The filter keeps its defaults here; LocationKind is not set, unlike in
			// SearchWithResponse.
			SearchFilter filter = new SearchFilter();

			SearchContent results = curioSearchAPI.Search(webRequests, sSearchString, filter, sort_fields, iLimit, iPage);
			
			return results;
		}

		/// <summary>
		/// Each *WithResponse wrapper returns the helper's string result, and its partner returns
		/// the helper's typed object; both take the same item ID and add no logic of their own.
		/// </summary>
		public string GetLogosWithResponse(string sID)
        {
			return curioLogosAPI.GetLogosWithResponse(webRequests, sID);
		}

        public LogoContent GetLogos(string sID)
        {
            return curioLogosAPI.GetLogos(webRequests, sID);
        }

        public string GetPeopleWithResponse(string sID)
        {
            return curioPeopleAPI.GetPeopleWithResponse(webRequests, sID);
        }

        public PeopleContent GetPeople(string sID)
        {
            return curioPeopleAPI.GetPeople(webRequests, sID);
        }

        /// <summary>
        /// iInterval is forwarded unchanged after the item ID.
        /// </summary>
        public string GetAdultWithResponse(string sID, int iInterval)
        {
            return curioAdultAPI.GetAdultWithResponse(webRequests, sID, iInterval);
        }

        public AdultContent GetAdult(string sID, int iInterval)
        {
            return curioAdultAPI.GetAdult(webRequests, sID, iInterval);
        }

        public string GetTimelineAudioWithResponse(string sID)
        {
            return curioTimelineAudioAPI.GetTimelineAudioWithResponse(webRequests, sID);
        }

        public TimelineAudioContent GetTimelineAudio(string sID)
        {
            return curioTimelineAudioAPI.GetTimelineAudio(webRequests, sID);
        }

        public string GetThumbnailsWithResponse(string sID, string sPath)
        {
            return curioThumbnailAPI.GetThumbnailsWithResponse(webRequests, sID, sPath);
        }

        /// <summary>
        /// One overload takes an item ID and a path, the next takes only a path; both return the
        /// Bitmap the thumbnail helper produces.
        /// </summary>
        public Bitmap GetThumbnails(string sID, string sPath)
        {
            return curioThumbnailAPI.GetThumbnails(webRequests, sID, sPath);
        }

        public Bitmap GetThumbnails(string sPath)
        {
            return curioThumbnailAPI.GetThumbnails(webRequests, sPath);
        }

        public CaptionsContent GetCaptions(string sID)
        {
            return curioCaptionsAPI.GetCaptions(webRequests, sID);
        }

        public string GetCaptionsWithResponse(string sID)
        {
            return curioCaptionsAPI.GetCaptionsWithResponse(webRequests, sID);
        }

        public TimelineColorBars GetTimelineColorBars(string sID)
        {
            return curioTimelineColorBarsAPI.GetTimelineColorBars(webRequests, sID);
        }

        public string GetTimelineColorBarsWithResponse(string sID)
        {
            return curioTimelineColorBarsAPI.GetTimelineColorBarsWithResponse(webRequests, sID);
        }

        public TagContent GetTag(string sID)
        {
            return curioTagAPI.GetTag(webRequests, sID);
        }

        public string GetTagWithResponse(string sID)
        {
            return curioTagAPI.GetTagWithResponse(webRequests, sID);
        }

        /// <summary>
        /// The tag payload object is passed through as is; no fields are checked here.
        /// </summary>
        public TagContent AddTag(TagForAdding data)
        {
            return curioTagAPI.AddTag(webRequests, data);
        }

        public string DeleteTag(TagForDeleting data)
        {
            return curioTagAPI.DeleteTag(webRequests, data);
        }

        public DescriptionContent GetDescription(string sID)
        {
            return curioDescriptionAPI.GetDescription(webRequests, sID);
        }

        public string GetDescriptionWithResponse(string sID)
        {
            return curioDescriptionAPI.GetDescriptionWithResponse(webRequests, sID);
        }

        /// <summary>
        /// The update maps to the helper's PatchDescription, and its string result is returned
        /// untouched.
        /// </summary>
        public string UpdateDescriptions(DescriptionForUpdate data)
        {
            return curioDescriptionAPI.PatchDescription(webRequests, data);
        }

        /// <summary>
        /// The helper's POST result is parsed here with Json.NET; a null string throws
        /// ArgumentNullException and malformed JSON throws JsonReaderException, and both reach the
        /// caller.
        /// </summary>
        public AddedDescriptionResult AddDescriptions(string sItemID, DescriptionForAdd data)
        {
            return JsonConvert.DeserializeObject<AddedDescriptionResult>(curioDescriptionAPI.PostDescription(webRequests, sItemID, data));
        }

        public OcrsContent GetOcrs(string sID)
        {
            return curioOcrAPI.GetOcrs(webRequests, sID);
        }

        public string GetOcrsWithResponse(string sID)
        {
            return curioOcrAPI.GetOcrsWithResponse(webRequests, sID);
        }

        /// <summary>
        /// The OCR update maps to the helper's PatchOcrs, and its string result is returned as is.
        /// </summary>
        public string UpdateOCR(OCRForUpdate data)
        {
            return curioOcrAPI.PatchOcrs(webRequests, data);
        }

        public CategoriesContent GetCategories(string sID)
        {
            return curioCategoriesAPI.GetCategories(webRequests, sID);
        }

        public string GetCategoriesWithResponse(string sID)
        {
            return curioCategoriesAPI.GetCategoriesWithResponse(webRequests, sID);
        }

        public CreditsContent GetCredits(string sID)
        {
            return curioCreditsAPI.GetCredits(webRequests, sID);
        }

        public string GetCreditsWithResponse(string sID)
        {
            return curioCreditsAPI.GetCreditsWithResponse(webRequests, sID);
        }

        /// <summary>
        /// Favorites are read without an item ID; only the post variants below take one.
        /// </summary>
        public FavoritesContent GetFavorites()
        {
            return curioFavoritesAPI.GetFavorites(webRequests);
        }

        public string GetFavoritesWithResponse()
        {
            return curioFavoritesAPI.GetFavoritesWithResponse(webRequests);
        }

        /// <summary>
        /// sFavoritesParameters goes to the helper as one preformatted string, with no encoding or
        /// validation here.
        /// </summary>
        public FavoritesContent PostFavorites(string sID, string sFavoritesParameters)
        {
            return curioFavoritesAPI.PostFavorites(webRequests, sID, sFavoritesParameters);
        }

        public string PostFavoritesWithResponse(string sID, string sFavoritesParameters)
        {
            return curioFavoritesAPI.PostFavoritesWithResponse(webRequests, sID, sFavoritesParameters);
        }
        
        /// <summary>
        /// GetInsightsGroup takes an item ID, while GetInsights below takes none.
        /// </summary>
        public InsightsGroup GetInsightsGroup(string sID)
        {
            return curioInsightsAPI.GetInsightsGroup(webRequests, sID);
        }

        public string GetInsightsGroupWithResponse(string sID)
        {
            return curioInsightsAPI.GetInsightsGroupWithResponse(webRequests, sID);
        }

        public InsightsContent GetInsights()
        {
            return curioInsightsAPI.GetInsights(webRequests);
        }

        public string GetInsightsWithResponse()
        {
            return curioInsightsAPI.GetInsightsWithResponse(webRequests);
        }

        public TimelineMatureContent GetTimelineMatureContent(string sID)
        {
            return curioTimelineMatureContentAPI.GetMatureContent(webRequests, sID);
        }

        public string GetTimelineMatureContentWithResponse(string sID)
        {
            return curioTimelineMatureContentAPI.GetMatureContentWithResponse(webRequests, sID);
        }

        public TimelineTechnicalCues GetTimelineTechnicalCues(string sID)
        {
            return curioTimelineTechnicalCuesAPI.GetTechnicalCues(webRequests, sID);
        }

        public string GetTimelineTechnicalCuesWithResponse(string sID)
        {
            return curioTimelineTechnicalCuesAPI.GetTechnicalCuesWithResponse(webRequests, sID);
        }

        public TimelineBlackFrames GetTimelineBlackFrames(string sID)
        {
            return curioTimelineBlackFramesAPI.GetBlackFrames(webRequests, sID);
        }

        public string GetTimelineBlackFramesWithResponse(string sID)
        {
            return curioTimelineBlackFramesAPI.GetBlackFramesWithResponse(webRequests, sID);
        }

        public TimelineLabels GetTimelineLabels(string sID)
        {
            return curioTimelineLabelsAPI.GetLabels(webRequests, sID);
        }

        public string GetTimelineLabelsWithResponse(string sID)
        {
            return curioTimelineLabelsAPI.GetLabelsWithResponse(webRequests, sID);
        }

        public TimelineCredits GetTimelineCredits(string sID)
        {
            return curioTimelineCreditsAPI.GetCredits(webRequests, sID);
        }

        /// <summary>
        /// From here the timeline wrappers end their string variants in Response rather than
        /// WithResponse, but each still calls the helper's WithResponse method.
        /// </summary>
        public string GetTimelineCreditsResponse(string sID)
        {
            return curioTimelineCreditsAPI.GetCreditsWithResponse(webRequests, sID);
        }

        public TimelineInsights GetTimelineInsights(string sID)
        {
            return curioTimelineInsightsAPI.GetInsights(webRequests, sID);
        }

        public string GetTimelineInsightsResponse(string sID)
        {
            return curioTimelineInsightsAPI.GetInsightsWithResponse(webRequests, sID);
        }

        public TimelineLocations GetTimelineLocations(string sID)
        {
            return curioTimelineLocationsAPI.GetTimelineLocations(webRequests, sID);
        }

        public string GetTimelineLocationsResponse(string sID)
        {
            return curioTimelineLocationsAPI.GetTimelineLocationsWithResponse(webRequests, sID);
        }

        public TimelineLogos GetTimelineLogos(string sID)
        {
            return curioTimelineLogosAPI.GetTimelineLogos(webRequests, sID);
        }

        public string GetTimelineLogosResponse(string sID)
        {
            return curioTimelineLogosAPI.GetTimelineLogosWithResponse(webRequests, sID);
        }

        public TimelineSlates GetTimelineSlates(string sID)
        {
            return curioTimelineSlatesAPI.GetTimelineSlates(webRequests, sID);
        }

        public string GetTimelineSlatesResponse(string sID)
        {
            return curioTimelineSlatesAPI.GetTimelineSlatesWithResponse(webRequests, sID);
        }

        public TimelineSports GetTimelineSports(string sID)
        {
            return curioTimelineSportsAPI.GetTimelineSports(webRequests, sID);
        }

        public string GetTimelineSportsResponse(string sID)
        {
            return curioTimelineSportsAPI.GetTimelineSportsWithResponse(webRequests, sID);
        }

        public TimelineSilence GetTimelineSilence(string sID)
        {
            return curioTimelineSilenceAPI.GetTimelineSilence(webRequests, sID);
        }

        public string GetTimelineSilenceResponse(string sID)
        {
            return curioTimelineSilenceAPI.GetTimelineSilenceWithResponse(webRequests, sID);
        }

        public TimelineStartEnd GetTimelineStartEnd(string sID)
        {
            return curioTimelineStartEndAPI.GetTimelineStartEnd(webRequests, sID);
        }

        public string GetTimelineStartEndResponse(string sID)
        {
            return curioTimelineStartEndAPI.GetTimelineStartEndWithResponse(webRequests, sID);
        }

        public TimelineTextlessMaterial GetTimelineTextlessMaterial(string sID)
        {
            return curioTimelineTextlessMaterialAPI.GetTimelineTextlessMaterial(webRequests, sID);
        }

        public string GetTimelineTextlessMaterialResponse(string sID)
        {
            return curioTimelineTextlessMaterialAPI.GetTimelineTextlessMaterialWithResponse(webRequests, sID);
        }

        /// <summary>
        /// A second ID, peopleID, is forwarded after the item ID in both people timeline calls.
        /// </summary>
        public TimelinePeopleContent GetTimelinePeople(string sID, string peopleID)
        {
            return curioTimelinePeopleAPI.GetPeople(webRequests, sID, peopleID);
        }

        public string GetTimelinePeopleResponse(string sID, string peopleID)
        {
            return curioTimelinePeopleAPI.GetPeopleWithResponse(webRequests, sID, peopleID);
        }

        /// <summary>
        /// A new default AuditParameters is built on each call, so callers cannot set audit options
        /// through this wrapper.
        /// </summary>
        public AuditContent GetAudit(string sID)
        {
            AuditParameters audit = new AuditParameters();

            return curioAuditAPI.GetAudit(webRequests, audit, sID);
        }

        public string GetAuditResponse(string sID)
        {
            AuditParameters audit = new AuditParameters();

            return curioAuditAPI.GetAuditWithResponse(webRequests, audit, sID);
        }

        public SpeechToTextContent GetSpeechToText(string sID)
        {
            return curioSpeechTotextAPI.GetSpeechToText(webRequests, sID);
        }

        public string GetSpeechToTextWithResponse(string sID)
        {
            return curioSpeechTotextAPI.GetSpeechToTextWithResponse(webRequests, sID);
        }

        /// <summary>
        /// Update and delete map to the helper's PatchSpeechToText and DeleteSpeechToText and
        /// return their string results unchanged.
        /// </summary>
        public string UpdateSpeechToText(SpeechToTextForUpdate data)
        {
            return curioSpeechTotextAPI.PatchSpeechToText(webRequests, data);
        }

        public string DeleteSpeechToText(SpeechToTextForDelete data)
        {
            return curioSpeechTotextAPI.DeleteSpeechToText(webRequests, data);
        }

        public SummaryContent GetSummary(string sID)
        {
            return curioSummaryAPI.GetSummary(webRequests, sID);
        }

        public string GetSummaryWithResponse(string sID)
        {
            return curioSummaryAPI.GetSummaryWithResponse(webRequests, sID);
        }

        /// <summary>
        /// Identify maps to a POST on the identify helper, while Item below reads through a
        /// separate helper and returns a different result type.
        /// </summary>
        public ItemResult IdentifyItem(Item data)
        {
            return curioItemIdentifyAPI.PostItemIdentify(webRequests, data);
        }

        public ItemResult2 Item(string sItemID)
        {
            return curioItemAPI.GetItem(webRequests, sItemID);
        }

        /// <summary>
        /// Harvest, cancel and job-status calls parse the helper's string with Json.NET here, so a
        /// null or malformed response throws instead of returning null.
        /// </summary>
        public HarvestResults InitiateHarvest(HarvestData data)
        {
            return JsonConvert.DeserializeObject<HarvestResults>(curioHarvestAPI.PostHarvest(webRequests, data));
        }

        public JobDetails CancelJobStatus(string sJobRequesID)
        {
            return JsonConvert.DeserializeObject<JobDetails>(curioJobStatusAPI.CancelHarvest(webRequests, sJobRequesID));
        }

        public JobDetails GetJobStatus(string sJobRequesID)
        {
            return JsonConvert.DeserializeObject<JobDetails>(curioJobStatusAPI.GetJobStatusWithResponse(webRequests, sJobRequesID));
        }

        /// <summary>
        /// A null ID returns null without a request; otherwise the proxy response is returned open,
        /// and the caller must close it.
        /// </summary>
        public HttpWebResponse GetProxyDetails(string sID)
        {
            if (sID != null)
            {
                HttpWebResponse response = curioFilesAPI.GetDownloadProxy(webRequests, sID);

                return response;
            }

            return null;
        }

        /// <summary>
        /// Starts a download and returns at once: true only means a response was obtained and the
        /// background copy began, and the outcome arrives later through results.DownloadedState and
        /// the callback. An original first needs a prepare-download POST whose token is used for
        /// the GET; a proxy is requested directly. IsProxy is set before the worker starts because
        /// the worker picks its progress format and completion rule from it.
        /// </summary>
        public bool DownloadFile(string sFilename, CurioItemData results, bool bDownloadProxy, Action<CurioItemData, string, int, long> displayProgressMethod = null)
        {
            string sID = results._id.ToString();
            long lFileSize = results.file_size;

            HttpWebResponse response = null;
            if (bDownloadProxy == false)
            {
                results.IsProxy = false;

                // The prepare step yields a token type and access token for this download; when it
                // returns null, no GET is made and the method returns false.
                PrepareDownload access = curioFilesAPI.PostPrepareDownload(webRequests, sID);

                if (access != null)
                {
                    response = curioFilesAPI.GetDownload(webRequests, sID, access.token_type, access.access_token);
                }
            }
            else
            {
                response = curioFilesAPI.GetDownloadProxy(webRequests, sID);
                results.IsProxy = true;
            }

            // The response is handed to the worker still open, and the worker closes it after
            // copying.
            if (response != null)
            {
                BackgroundWorker backgroundWorkerDownload = new BackgroundWorker();
                backgroundWorkerDownload.WorkerSupportsCancellation = true;
                backgroundWorkerDownload.DoWork += new DoWorkEventHandler(backgroundWorkerDownload_DoWork);
                // Arguments go in a fixed order, file name, response, callback, item; the worker
                // requires exactly four entries and reads them by index, so the order here must
                // match.
                List<object> listBackgroundWorkerParameters = new List<object>();

                listBackgroundWorkerParameters.Add(sFilename);
                listBackgroundWorkerParameters.Add(response);
                listBackgroundWorkerParameters.Add(displayProgressMethod);
                listBackgroundWorkerParameters.Add(results);

                backgroundWorkerDownload.RunWorkerAsync(listBackgroundWorkerParameters);
                backgroundWorkerDownload.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorkerDownload_RunWorkerCompleted);
            }

			return response != null ? true : false;
        }

        private void backgroundWorkerDownload_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e != null && e.Cancelled == false && e.Result != null)
            {
                CurioItemData result = e.Result as CurioItemData;
            }
        }
        #endregion

        #region private
        /// <summary>
        /// Download File
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void backgroundWorkerDownload_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a thread-pool thread, so the progress callback is also called on that
            // thread, and a UI callback has to marshal its own updates.
            List<object> listParameters = e.Argument as List<object>;

            if (listParameters != null && listParameters.Count == 4)
            {
                string sFilename = listParameters[0] as string;
                HttpWebResponse response = listParameters[1] as HttpWebResponse;
                Action<CurioItemData, string, int, long> displayDownloadProgress = listParameters[2] as Action<CurioItemData, string, int, long>;
                CurioItemData results = listParameters[3] as CurioItemData;

                // If any argument is missing or has the wrong type, nothing is written and
                // e.Result stays null.
                if (response != null && sFilename != null && results != null)
                {
                    long lFileSize = results.file_size;

                    byte[] downBuffer = new byte[m_iBufSize];

                    try
                    {
                        // FileMode.Create truncates an existing file of the same name.
                        FileStream fileStream = new FileStream(sFilename, FileMode.Create);
                        BinaryWriter writeStream = new BinaryWriter((fileStream));

                        using (Stream responseStream = response.GetResponseStream())
                        {
                            // A read that stalls for 5 seconds throws; the catch below treats this
                            // as a failed read.
                            responseStream.ReadTimeout = 5000;

                            long lReadOffset = 0;
                            int iResultSize = 0;
                            bool bReadFailed = false;

                            try
                            {
                                // Clearing results.Downloading from another thread stops the loop
                                // after the current chunk, and a Read returning 0 at end of stream
                                // also ends it.
                                do
                                {
                                    iResultSize = responseStream.Read(downBuffer, 0, downBuffer.Length);

                                    if (iResultSize > 0)
                                    {
                                        writeStream.Write(downBuffer, 0, iResultSize);
                                        lReadOffset += iResultSize;

                                        if (displayDownloadProgress != null)
                                        {
                                            // For a proxy, file_size is not used: only the byte
                                            // count is reported, with a maximum of -1. The
                                            // thresholds pick the unit; for example 1,572,864
                                            // bytes is at least 1 MB and below 1 GB, so it shows
                                            // "Downloaded 1.50 MB".
                                            if (results.IsProxy == true)
                                            {
                                                if (lReadOffset < 1024 * 1024)
                                                    displayDownloadProgress(results, "Downloaded " + ((int)(lReadOffset / 1024.0)).ToString() + " kB", 0, -1);
                                                else if (lReadOffset < 1024 * 1024 * 1024)
                                                    displayDownloadProgress(results, "Downloaded " + (lReadOffset / 1024.0 / 1024.0).ToString("N2") + " MB", 0, -1);
                                                else
                                                    displayDownloadProgress(results, "Downloaded " + (lReadOffset / 1024.0 / 1024.0 / 1024.0).ToString("N2") + " GB", 0, -1);
                                            }
                                            else
                                            {
                                                // The percentage is bytes read divided by file_size;
                                                // for example 524,288 of 2,097,152 gives "25.00 %"
                                                // and 25 as the integer value.
                                                double dPercentComplete = (double)(lReadOffset * 100) / lFileSize;
                                                displayDownloadProgress(results, "Downloaded " + dPercentComplete.ToString("N2") + " %", (int)dPercentComplete, lFileSize);
                                            }
                                        }
                                    }

                                    // Gives up the rest of the time slice between chunks.
                                    Thread.Sleep(0);
                                }
                                while (iResultSize > 0 && results.Downloading == true);
                            }
                            catch (Exception)
                            {
                                // A read error or timeout ends the copy, and this flag feeds the
                                // proxy completion test below.
                                bReadFailed = true;
                                results.DownloadedState = false;
                            }

                            // The writer and file are closed before any state is set, so
                            // DownloadedLocation is recorded only after the file is closed.
                            writeStream.Close();
                            fileStream.Close();

                            if (results.Downloading == false)       // Exit if we we're asked to stop downloading...
                            {
                                // A cancel leaves DownloadedState null, which separates it from a
                                // failure (false); the partial file stays on disk.
                                e.Cancel = true;
                                results.DownloadedState = null;
                            }
                            else
                            {
                                // Downloading is cleared so that any code polling the item sees it
                                // as finished.
                                results.Downloading = false;

                                // An original counts as complete only when the number of bytes
                                // received equals file_size exactly. A proxy counts as complete
                                // when the stream ended without error and matches any length the
                                // response declared. Otherwise it is marked as failed, and no
                                // location is recorded.
                                if (results.IsProxy ? (bReadFailed || (response.ContentLength >= 0 && lReadOffset != response.ContentLength)) : lReadOffset != lFileSize)       // Somethings gone wrong - as we have not got enough bytes!
                                {
                                    // For example, an original with file_size 10,000 whose stream
                                    // ended after 8,192 bytes lands here.
                                    results.DownloadedState = false;
                                }
                                else
                                {
                                    results.DownloadedState = true;
                                    results.DownloadedLocation = sFilename;
                                }
                            }

                            // The same CurioItemData that came in is returned as the result,
                            // carrying the state fields set above.
                            e.Result = results;
                        }
                    }
                    catch (Exception)
                    {
                        // Failures in opening the file or the response stream, such as a locked
                        // path, mark the item failed; Downloading keeps its previous value.
                        results.DownloadedState = false;
                        e.Result = results;
                    }

                    // Runs after both a finished copy and a caught failure, releasing the response
                    // and its connection.
                    response.Close();
                }
            }
        }
        #endregion
    }
}

#endregion
