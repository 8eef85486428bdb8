/*
 * Keeps a Curio API client in step with the application's sign-in state, and loads Curio timeline
 * data for the current item. A sign-in success on the project controller starts PrepareApiInstance
 * on a background thread. It reads API settings from the database and gets a bearer token, either
 * from the per-user token list in the app settings or from a three-step redirect-and-cookie login
 * against the server. It then publishes the new client through the api property. Logout or a
 * missing Curio right clears the settings, the client and the saved token, and a missing token or
 * a 401 response clears the client and the token. When the player's curioInfo becomes non-null, a
 * task process runs eight parallel calls on api and stores the combined result on that curioInfo.
 */
using IrisWebServerLibrary.Curio;
using IXVELIO.ProgramPattern.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using IXVELIO;
using IXVELIO.Database;
using System.ComponentModel;
using IrisDB;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Database;
using CurioAPI.Data.People;
using CommonControls.Controls.MainPlayer.Dialog.Curio;
using IXVELIO.DataTypeHandle;
using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls.Code.MainPlayer.Projects;

namespace CommonControls.Code.MainPlayer.Data.Curio
{
    /// <summary>
    /// Every property setter below calls OnPropertyChanged only when the value really changes, so
    /// listeners can observe api, apiSettings, IsAuthenticating and the task processes.
    /// </summary>
    public class CurioManager : IXVELIO.Object.ObjectWithApplyDefaultValue
    {
        #region Constants
        /// <summary>
        /// Token type given to each CurioAPI instance built in PrepareApiInstance, together with
        /// the token from GetCurioAccessToken.
        /// </summary>
        public const string ApiTokenType = "Bearer";
        #endregion

        #region Fields
        /// <summary>
        /// Supplies the sign-in event, the curioInfo change notifications and the item whose
        /// timeline is loaded; set once in the constructor.
        /// </summary>
        private AXPlayerController axPlayerController;
        /// <summary>
        /// Source of the login state, of the logged-in user whose userName keys the saved tokens,
        /// and of the DB credentials used for the proxy URL.
        /// </summary>
        private AnnotationProjectManager apm;
        #endregion

        #region Properties
        #region .apiSettings 
        private APISettings m_apiSettings;
        /// <summary>
        /// Re-read from the database on each preparation; null after logout or a denied Curio
        /// right. Equality is tested with object.Equals, so setting an equal value raises no
        /// notification.
        /// </summary>
        public APISettings apiSettings
        {
            get { return m_apiSettings; }
            set
            {
                if (object.Equals(m_apiSettings, value))
                {
                    return;
                }

                m_apiSettings = value;
                OnPropertyChanged(nameof(apiSettings));
            }
        }
        #endregion

        #region .api 
        private CurioAPI.CurioAPI m_api;
        /// <summary>
        /// The client used by the timeline loaders; null means there is no usable connection. A
        /// successful preparation replaces it as a whole, and ClearAPI sets it to null, including
        /// when the 401 handler calls it from a response.
        /// </summary>
        public CurioAPI.CurioAPI api
        {
            get { return m_api; }
            set
            {
                if (object.Equals(m_api, value))
                {
                    return;
                }

                m_api = value;
                OnPropertyChanged(nameof(api));
            }
        }
        #endregion

        #region .IsAuthenticating
        private bool m_IsAuthenticating;
        /// <summary>
        /// Guards PrepareApiInstance against overlapping runs: a call that arrives while this is
        /// true returns at once. It is reset in a finally block, so an exception cannot leave it
        /// stuck at true.
        /// </summary>
        public bool IsAuthenticating
        {
            get { return m_IsAuthenticating; }
            set
            {
                if (m_IsAuthenticating == value)
                {
                    return;
                }

                m_IsAuthenticating = value;
                OnPropertyChanged(nameof(IsAuthenticating));
            }
        }
        #endregion

        #region .getTimelineDataTaskProcess 
        private GetTimelineDataTaskProcess m_getTimelineDataTaskProcess;
        /// <summary>
        /// Created in the constructor around GetTimelineDataTask and run each time curioInfo
        /// changes to a non-null value.
        /// </summary>
        public GetTimelineDataTaskProcess getTimelineDataTaskProcess
        {
            get { return m_getTimelineDataTaskProcess; }
            set
            {
                if (object.Equals(m_getTimelineDataTaskProcess, value))
                {
                    return;
                }

                m_getTimelineDataTaskProcess = value;
                OnPropertyChanged(nameof(getTimelineDataTaskProcess));
            }
        }
        #endregion

        #region .getPeoplesTaskProcess 
        private GetPeoplesTaskProcess m_getPeoplesTaskProcess;
        /// <summary>
        /// Holds a process for the people-only loader GetPeoplesTask; the setter notifies listeners
        /// on change.
        /// </summary>
        public GetPeoplesTaskProcess getPeoplesTaskProcess
        {
            get { return m_getPeoplesTaskProcess; }
            set
            {
                if (object.Equals(m_getPeoplesTaskProcess, value))
                {
                    return;
                }

                m_getPeoplesTaskProcess = value;
                OnPropertyChanged(nameof(getPeoplesTaskProcess));
            }
        }
        #endregion
        #endregion

        #region Init
        #region Constructor
        /// <summary>
        /// Subscribes to three sources: sign-in success builds the client, apm changes clear it on
        /// logout, and player changes reload the timeline. The task process is created before the
        /// subscriptions, so the curioInfo handler never finds it null.
        /// </summary>
        public CurioManager(AXPlayerController inAXPlayerController, AnnotationProjectManager inApm)
        {
            axPlayerController = inAXPlayerController;
            apm = inApm;

            getTimelineDataTaskProcess = new GetTimelineDataTaskProcess(GetTimelineDataTask);

            axPlayerController.annotations.projectController.SignInSuccessEvent += ProjectController_SignInSuccessEvent;
            apm.PropertyChanged += Apm_PropertyChanged;
            axPlayerController.PropertyChanged += AxPlayerController_PropertyChanged;
        }
        #endregion
        #endregion


        #region Event

        #region Project login
        /// <summary>
        /// Awaits the background preparation with the password entered at sign-in; a saved token
        /// for the user is tried first.
        /// </summary>
        private async void ProjectController_SignInSuccessEvent(object sender, ProjectController.SignInSuccessEventArgs e)
        {
            await PrepareApiInstanceAsync(e.Password);
        }
        #endregion

        #region Logout
        private void Apm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reacts only when IsLogin turns false; a successful login is handled by the sign-in
            // event instead.
            if (e.PropertyName == nameof(apm.IsLogin) && !apm.IsLogin)
            {
                #region IsLogin  = false
                ClearAPIAndSetting();
                #endregion
            }
        }
        #endregion
        #region curioInfo changed
        /// <summary>
        /// Only the curioInfo property matters here; a null curioInfo starts no load.
        /// </summary>
        private async void AxPlayerController_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(axPlayerController.curioInfo))
            {
                #region curioInfo changed
                if (axPlayerController.curioInfo != null)
                {
                    #region something changed
                    // Each non-null assignment of curioInfo starts a load for that item.
                    await getTimelineDataTaskProcess.RunActionTaskAsync();
                    #endregion
                }

                #endregion
            }
        }
        #endregion

        #endregion

        #region Utils
        /// <summary>
        /// Full reset for logout or a missing Curio right: forgets the settings, drops the client
        /// and removes the user's saved token.
        /// </summary>
        private void ClearAPIAndSetting()
        {
            #region Clear setting
            apiSettings = null;
            #endregion

            ClearAPI();
        }

        /// <summary>
        /// Drops the client and the current user's saved token, so the next preparation must log in
        /// again instead of reusing a token the server rejected.
        /// </summary>
        private void ClearAPI()
        {
            #region Clear API
            api = null;
            #endregion

            #region Clear Token from setting
            RemoveTokenSavedInSettings();
            #endregion
        }

        /// <summary>
        /// Saved tokens are keyed by Email equal to the user's userName, so with no user or an
        /// empty name nothing is removed. Every entry for that name is removed, not just the first,
        /// and then the list is stored encrypted again and the settings file is saved.
        /// </summary>
        private void RemoveTokenSavedInSettings()
        {
            #region Get email 
            IrisUser user = apm.loggedInUser;
            if (user == null)
            {
                return;
            }

            string username = user.userName;
            if (username.IsNullOrEmpty())
            {
                return;
            }
            #endregion

            var settingsObj = AppSettingsManager.Instance.data;
            
            #region Get Token
            var tokens = settingsObj.curio.GetCurioAccessTokens();
            if (tokens.IsNullOrEmpty())
            {
                return;
            }

            tokens.RemoveAll(t => t.Email == username);
            settingsObj.curio.SetEncryptedCurioAccessTokens(tokens);

            settingsObj.Save();
            #endregion
        }

        /// <summary>
        /// Runs PrepareApiInstance on the thread pool, so the blocking HTTP calls in
        /// GetCurioAccessToken do not hold the caller's thread. The returned task completes when
        /// preparation ends, whatever the outcome.
        /// </summary>
        Task PrepareApiInstanceAsync(string password, bool tryGetTokenFromSettings = true)
        {
            #region Parallel task
            return Task.Run(() =>
            {
                #region Prepare Api instance
                PrepareApiInstance(
                    password: password,
                    tryGetTokenFromSettings: tryGetTokenFromSettings);
                #endregion
            });
            #endregion
        }

        /// <summary>
        /// Checks run in this order: login, CurioAccess right, database settings, then token. Each
        /// failure leaves api null. Only the login and right failures also clear apiSettings;
        /// disabled settings keep the saved token, and a missing token keeps apiSettings.
        /// Exceptions are swallowed, so callers learn the outcome only by reading api.
        /// </summary>
        private void PrepareApiInstance(string password = null, bool tryGetTokenFromSettings = true)
        {
            #region Check status
            // If another preparation is running, this returns at once, and a caller such as
            // CurioSignIn sees api as it stands at that moment.
            if (IsAuthenticating)
            {
                return;
            }
            #endregion

            try
            {
                #region IsAuthenticating  = true
                IsAuthenticating = true;
                #endregion

                #region Check if user is not logged in
                // A user who is not logged in gets the same full reset as the logout handler.
                if (!apm.IsLogin)
                {
                    #region Clear
                    ClearAPIAndSetting();
                    #endregion

                    return;
                }
                #endregion

                #region Check Curio access user right
                // Users without the CurioAccess right get the full reset; a null loggedInUser here
                // throws into the empty catch, and the finally block still clears
                // IsAuthenticating.
                if (!apm.loggedInUser.CurioAccess)
                {
                    #region Clear
                    ClearAPIAndSetting();
                    #endregion

                    return;
                }
                #endregion

                #region user is logged in
                #region get api setting
                apiSettings = GetAPISettingsFromDatabase();
                #endregion

                #region api being disabled or a misconfiguration
                // Disabled or unreadable settings null the client but keep the saved token, so
                // re-enabling the API can reuse it.
                if (apiSettings == null || !apiSettings.is_enabled)
                {
                    api = null;
                    return;
                }
                #endregion

                #region prepare data for API instance
                //:: api url
                var url = apiSettings.URI;

                // With the proxy enabled and DB credentials present, the configured URI is
                // replaced by an HTTPS URL on the database host's IP address at a fixed port. With
                // no credentials the configured URI is kept.
                if (apiSettings.is_proxy_enabled)
                {
                    #region Get curio IP
                    var creds = apm.DBCredentials;
                    if (creds != null)
                    {
                        url = "https://" + creds.IPaddress + ":8022";
                    }
                    #endregion
                }

                //:: access token
                string token = GetCurioAccessToken(url, password, tryGetTokenFromSettings);

                #region token cannot be obtained
                // Failing to get a token also removes any saved token for the user, through
                // ClearAPI.
                if (token.IsNullOrEmpty())
                {
                    ClearAPI();
                    return;
                }
                #endregion
                #endregion

                #region api instance
                CurioAPI.CurioAPI apiInstance = new CurioAPI.CurioAPI(
                    sUri: url,
                    sTokenType: ApiTokenType,
                    sToken: token);

                // Removing the handler before adding it leaves exactly one subscription of the 401
                // handler on this client.
                apiInstance.webRequests.ResponseReceivedEvent -= WebRequests_ResponseReceivedEvent;
                apiInstance.webRequests.ResponseReceivedEvent += WebRequests_ResponseReceivedEvent;

                // Assigned last, so listeners only see a client that is fully configured and
                // already watched for 401 responses.
                api = apiInstance;
                #endregion
                #endregion
            }
            catch (Exception)
            { }
            finally
            {
                #region IsAuthenticating  = false
                IsAuthenticating = false;
                #endregion
            }
        }

        /// <summary>
        /// Any 401 response drops the client and the saved token. A null Response and any other
        /// status code are ignored. Settings are kept, so a later preparation can log in again.
        /// </summary>
        private void WebRequests_ResponseReceivedEvent(object sender, CurioAPI.HTTPWebRequests.ResponseReceivedEventArgs e)
        {
            #region Response is Unauthorized
            if (e.Response != null)
            {
                #region Has response
                if (e.Response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    #region Clear API and token
                    ClearAPI();
                    #endregion
                }
                #endregion
            }
            #endregion
        }

        /// <summary>
        /// Explicit sign-in: skips the saved token and runs the login flow with the given password,
        /// unless a preparation is already running. Returns whether a client exists afterwards.
        /// </summary>
        public async Task<bool> CurioSignIn(string password)
        {
            #region Get curio API
            await PrepareApiInstanceAsync(password: password,
                tryGetTokenFromSettings: false);

            if (api == null)
            {
                return false;
            }
            #endregion

            return true;
        }

        /// <summary>
        /// Get Curio access token (from settings file or from server by login and grant access)
        /// </summary>
        /// <param name="url"></param>
        /// <param name="password"></param>
        /// <param name="tryGetTokenFromSettings"></param>
        /// <returns></returns>
        private string GetCurioAccessToken(string url, string password, bool tryGetTokenFromSettings = true)
        {
            #region Get email 
            // The user name is both the key of the saved token and the email posted to the login
            // form; without it no token can be found or requested.
            IrisUser user = apm.loggedInUser;
            if (user == null)
            {
                return null;
            }

            string username = user.userName;
            if (username.IsNullOrEmpty())
            {
                return null;
            }
            #endregion

            var settingsObj = AppSettingsManager.Instance.data;

            // The first entry whose Email matches wins. Its Token is returned without checking it
            // against the server; if it is stale, the 401 handler drops it later.
            if (tryGetTokenFromSettings)
            {
                #region Get saved token
                var tokens = settingsObj.curio.GetCurioAccessTokens();
                if (!tokens.IsNullOrEmpty())
                {
                    var token = tokens.FirstOrDefault(t => t.Email == username);
                    if (token != null)
                    {
                        return token.Token;
                    }
                }
                #endregion
            }

            #region Grant access to Curio

            // The login flow has four steps. GET url/login without following redirects to read the
            // 302 Location. Take the state value from that Location. POST email and password to
            // the Location with the state sent as a gm_oauth_state cookie, and read the second 302
            // Location. GET that with the same cookie and take gm_access_token from Set-Cookie.
            // Any step that yields nothing returns null.
            HttpWebRequest request = null;
            string location_1 = null;
            string state = null;
            string location_2 = null;
            string accesstoken = null;
            try
            {
                #region Get cookie and redirect URL

                try
                {
                    request = (HttpWebRequest)WebRequest.Create(System.IO.Path.Combine(url, "login").Replace("\\", "/"));
                    // The certificate callback accepts the server only when there are no SSL
                    // policy errors; the later requests use the same rule.
                    request.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback((a, b, c, d) => { return d == SslPolicyErrors.None; });
                    request.Method = "GET";
                    // Redirects are not followed, so the 302 and its Location header can be read.
                    // Any other status, or a failed request, leaves location_1 null and the method
                    // returns null.
                    request.AllowAutoRedirect = false;

                    using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    {
                        if (response.StatusCode == HttpStatusCode.Found)
                        {
                            location_1 = response.Headers["location"];
                        }
                    }
                }
                catch (Exception)
                { }

                if (location_1.IsNullOrEmpty(trim: true))
                {
                    return null;
                }

                #endregion

                #region Get state

                // The lazy group is anchored at $, so it still runs to the end of the string: the
                // state is everything after the first "state=" (case-insensitive). For example,
                // "/auth?x=1&state=ab&y=2" yields "ab&y=2".
                Regex stateRegex = new Regex("state=(?<gm_oauth_state>.+?)$", RegexOptions.IgnoreCase);

                Match matchState = stateRegex.Match(location_1);
                if (matchState.Success && matchState.Groups.Count > 0)
                {
                    try
                    {
                        state = matchState.Groups["gm_oauth_state"].Value;
                    }
                    catch (Exception)
                    { }
                }

                // Without a state there is no cookie to send, so the flow stops.
                if (state.IsNullOrEmpty(true))
                {
                    return null;
                }
                #endregion

                #region Post authentication

                try
                {
                    request = (HttpWebRequest)WebRequest.Create(System.IO.Path.Combine(url, location_1.TrimStart(new char[] { '/', '\\' })).Replace("\\", "/"));
                    request.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback((a, b, c, d) => { return d == SslPolicyErrors.None; });
                    request.Method = "POST";
                    request.ContentType = "application/x-www-form-urlencoded";
                    request.Headers.Add(HttpRequestHeader.Cookie, "gm_oauth_state=" + state);
                    request.AllowAutoRedirect = false;

                    // Email and password are percent-encoded for the form body; a null password is
                    // sent as an empty value.
                    string data = "email=" + Uri.EscapeDataString(username) + "&password=" + Uri.EscapeDataString(password ?? string.Empty);
                    byte[] dataBytes = Encoding.UTF8.GetBytes(data);
                    // ContentLength is set to the UTF-8 byte count before the request stream is
                    // opened and written.
                    request.ContentLength = dataBytes.Length;
                    using (System.IO.Stream stream = request.GetRequestStream())
                    {
                        stream.Write(dataBytes, 0, dataBytes.Length);
                        stream.Close();
                    }

                    //:: get response with location
                    using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    {
                        if (response.StatusCode == HttpStatusCode.Found)
                        {
                            location_2 = response.Headers["location"];
                        }
                    }
                }
                catch (Exception)
                { }

                // A missing second Location means the credentials step gave no redirect, so no
                // token is requested.
                if (location_2.IsNullOrEmpty(trim: true))
                {
                    return null;
                }
                #endregion

                #region Get access token

                try
                {
                    request = (HttpWebRequest)WebRequest.Create(System.IO.Path.Combine(url, location_2.TrimStart(new char[] { '/', '\\' })).Replace("\\", "/"));
                    request.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback((a, b, c, d) => { return d == SslPolicyErrors.None; });
                    request.Method = "GET";
                    request.Headers.Add(HttpRequestHeader.Cookie, "gm_oauth_state=" + state);
                    request.AllowAutoRedirect = false;

                    //:: get response get access token
                    using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    {
                        if (response.StatusCode == HttpStatusCode.Found)
                        {
                            // Each Set-Cookie value is scanned, and if several carry
                            // gm_access_token, the last one wins. The token is everything between
                            // "gm_access_token=" and the next ";", so a cookie with no ";" after
                            // it matches nothing.
                            var cookies = response.Headers.GetValues("set-cookie");
                            if (cookies != null && cookies.Count() > 0)
                            {
                                Regex accesstokenRegex = new Regex("gm_access_token=(?<gm_access_token>.+?);", RegexOptions.IgnoreCase);
                                foreach (var cookie in cookies)
                                {
                                    Match matchAccessToken = accesstokenRegex.Match(cookie);
                                    if (matchAccessToken.Success && matchAccessToken.Groups.Count > 0)
                                    {
                                        accesstoken = matchAccessToken.Groups["gm_access_token"].Value;
                                    }
                                }
                            }
                        }
                    }

                }
                catch (Exception)
                { }
                #endregion

                #region Save result to settings
                // Replaces the user's entry with the new token, even when accesstoken is null
                // because the last step found none. The caller then treats null as failure, and
                // ClearAPI removes that entry.
                var tokens = settingsObj.curio.GetCurioAccessTokens();
                if (tokens.IsNullOrEmpty())
                {
                    tokens = new List<AppSettings.Curio.CurioAccessToken>();
                }
                else
                {
                    tokens.RemoveAll(t => t.Email == username);
                }
                tokens.Add(new AppSettings.Curio.CurioAccessToken()
                {
                    Email = username,
                    Token = accesstoken
                });
                settingsObj.curio.SetEncryptedCurioAccessTokens(tokens);

                settingsObj.Save();
                #endregion

                // Returns the token just saved, which may be null.
                return accesstoken;
            }
            catch (Exception)
            { }
            #endregion

            return null;
        }

        /// <summary>
        /// Reads the settings through the shared Postgres database instance, cast to the IrisDB
        /// type that APISettings expects.
        /// </summary>
        private APISettings GetAPISettingsFromDatabase()
        {
            return APISettings.GetAPISettingsFromDatabase(
                db: (IrisDB.cPostGresDatabase)CommonControls.Code.MainPlayer.Database.cPostGresDatabase.Instance());
        }
        #endregion

        #region Timeline data
        #region Task wrapper
        /// <summary>
        /// Runs inside the timeline task process. Builds a new timeline object, fills it through
        /// eight API calls run in parallel, and assigns it to curioInfo only after all of them
        /// finish. Each call swallows its own failure and leaves that part unset, so one failing
        /// category does not stop the others. A null curioInfo or curioItem throws before the calls
        /// and marks the result Failed; a null api only leaves every part unset.
        /// </summary>
        private GetTimelineDataTaskResult GetTimelineDataTask(CancellationToken cancelToken)
        {
            return TaskHelper.WrapperForTaskResult(
                (GetTimelineDataTaskResult rs) =>
                {
                    try
                    {
                        // The ID is read once, so all eight calls query the same item even if
                        // curioInfo changes meanwhile.
                        string itemID = axPlayerController.curioInfo.curioItem._id;
                        CommonControls.Controls.MainPlayer.Dialog.Curio.CurioInfo.CurioTimelineData timeline = new CommonControls.Controls.MainPlayer.Dialog.Curio.CurioInfo.CurioTimelineData();

                        // Parallel.Invoke returns only after every action has finished, and each
                        // action writes a different property of timeline.
                        Parallel.Invoke(
                            #region people

                            () =>
                            {
                                #region People
                                try
                                {
                                    // People are wrapped as PeopleWithTimelineData with only
                                    // People set; a null content or an empty list leaves Peoples
                                    // unset.
                                    PeopleContent peopleContent = api.GetPeople(itemID);
                                    if (peopleContent == null)
                                    {
                                        return;
                                    }

                                    if (peopleContent.people.IsNullOrEmpty())
                                    {
                                        return;
                                    }

                                    var peoples = peopleContent.people.Select(p => new CommonControls.Controls.MainPlayer.Dialog.Curio.CurioInfo.CurioTimelineData.PeopleWithTimelineData() { People = p }).ToList();
                                    timeline.Peoples = peoples;
                                }
                                catch (Exception)
                                { }
                                #endregion
                            },

                            #endregion

                            #region logos

                            () =>
                            {
                                #region Logos
                                try
                                {
                                    timeline.Logos = api.GetTimelineLogos(itemID);
                                }
                                catch (Exception)
                                { }
                                #endregion
                            },

                            #endregion

                            #region insights

                            () =>
                            {
                                #region Insights
                                try
                                {
                                    timeline.Insights = api.GetTimelineInsights(itemID);
                                }
                                catch (Exception)
                                { }
                                #endregion
                            },

                            #endregion

                            #region locations

                            () =>
                            {
                                #region Locations
                                try
                                {
                                    timeline.Locations = api.GetTimelineLocations(itemID);
                                }
                                catch (Exception)
                                { }
                                #endregion
                            },

                            #endregion

                            #region audio

                            () =>
                            {
                                #region Audio
                                try
                                {
                                    timeline.Audio = api.GetTimelineAudio(itemID);
                                }
                                catch (Exception)
                                { }
                                #endregion
                            },

                            #endregion

                            #region matureContent

                            () =>
                            {
                                #region MatureContent
                                try
                                {
                                    timeline.MatureContent = api.GetTimelineMatureContent(itemID);
                                }
                                catch (Exception)
                                { }
                                #endregion
                            },

                            #endregion

                            #region technical cues

                            () =>
                            {
                                #region Technical cues
                                try
                                {
                                    timeline.TechnicalCues = api.GetTimelineTechnicalCues(itemID);
                                }
                                catch (Exception)
                                { }
                                #endregion
                            },
                            #endregion

                            #region sports

                            () =>
                            {
                                #region Sport
                                try
                                {
                                    timeline.Sports = api.GetTimelineSports(itemID);
                                }
                                catch (Exception)
                                { }
                                #endregion
                            }
                            #endregion
                        );

                        // Written before the cancellation check, so a cancelled run still
                        // publishes its data but reports Failed with the cancellation exception.
                        axPlayerController.curioInfo.timelineData = timeline;

                        cancelToken.ThrowIfCancellationRequested();

                        #region Return value
                        rs.status = TaskResult.Status.Successed;
                        #endregion
                    }
                    catch (Exception ex)
                    {
                        rs.status = TaskResult.Status.Failed;
                        rs.ex = ex;
                    }
                }, null);
        }

        /// <summary>
        /// Adds nothing to TaskResult; gives the timeline process its own result type.
        /// </summary>
        public class GetTimelineDataTaskResult : TaskResult
        {

        }

        /// <summary>
        /// Binds the timeline task to the base process type and passes the optional result callback
        /// through.
        /// </summary>
        public class GetTimelineDataTaskProcess : TaskProcessWithSingleRun<GetTimelineDataTaskResult>
        {
            public GetTimelineDataTaskProcess(Func<CancellationToken, GetTimelineDataTaskResult> inAction, Action<GetTimelineDataTaskResult> inResultCallback = null) : base(inAction, inResultCallback)
            {
            }
        }
        #endregion
        #endregion



        #region Peoples
        #region Task wrapper
        /// <summary>
        /// Loads only the people list into curioInfo.peoples. Cancellation is checked after the
        /// write, so a cancelled run keeps the data but reports Failed. A null api or curioInfo
        /// throws inside the try and also marks the result Failed.
        /// </summary>
        private GetPeoplesTaskResult GetPeoplesTask(CancellationToken cancelToken)
        {
            return TaskHelper.WrapperForTaskResult(
                (GetPeoplesTaskResult rs) =>
                {
                    try
                    {
                        string itemID = axPlayerController.curioInfo.curioItem._id;
                        axPlayerController.curioInfo.peoples = api.GetPeople(itemID);

                        cancelToken.ThrowIfCancellationRequested();

                        #region Return value
                        rs.status = TaskResult.Status.Successed;
                        #endregion
                    }
                    catch (Exception ex)
                    {
                        rs.status = TaskResult.Status.Failed;
                        rs.ex = ex;
                    }
                }, null);
        }

        /// <summary>
        /// Adds nothing to TaskResult; gives the people process its own result type.
        /// </summary>
        public class GetPeoplesTaskResult : TaskResult
        {

        }

        /// <summary>
        /// Binds the people task to the base process type and passes the optional result callback
        /// through.
        /// </summary>
        public class GetPeoplesTaskProcess : TaskProcessWithSingleRun<GetPeoplesTaskResult>
        {
            public GetPeoplesTaskProcess(Func<CancellationToken, GetPeoplesTaskResult> inAction, Action<GetPeoplesTaskResult> inResultCallback = null) : base(inAction, inResultCallback)
            {
            }
        }
        #endregion
        #endregion
    }


}
