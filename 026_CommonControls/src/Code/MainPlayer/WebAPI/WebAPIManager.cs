/*
 * Builds one shared GeneralAPI client when the singleton is created. The client uses a fixed local
 * HTTPS address, has certificate validation switched off, and is handed a single cookie container.
 */
using IXVELIO.ProgramPattern;
using System.Net;

namespace CommonControls.Code.MainPlayer.WebAPI
{
    public class WebAPIManager : Singleton<WebAPIManager>
    {
        private const string SchemeAndIP = "https://localhost:8081";
        private const bool ignoreSSLCertifcateValidation = true;

        public GeneralAPI generalAPI;

        CookieContainer cookieContainer = new CookieContainer();
        public WebAPIManager()
        {
            generalAPI = new GeneralAPI(SchemeAndIP, "", cookieContainer, ignoreSSLCertifcateValidation);
        }
    }
}
