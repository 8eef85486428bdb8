/*
 * Builds the general and jobs API clients against one scheme-and-host address, and gives both the
 * same CookieContainer instance and the same certificate-validation setting.
 */
using Newtonsoft.Json;
using IXVELIO.DataTypeHandle;
using System.Net;


namespace IrisQCManagerWebAPI
{
    public class WebAPIManager
    {
        public GeneralAPI generalAPI;
        public JobsAPI jobsAPI;

        public string SchemeAndIP = "https://localhost:8081";
        private bool ignoreSSLCertifcateValidation = false;

        private CookieContainer cookieContainer = new CookieContainer();

        public WebAPIManager(string inSchemeAndIP = null)
        {
            // A null or empty argument keeps the default address in SchemeAndIP.
            if (inSchemeAndIP.IsNullOrEmpty() == false)
            {
                SchemeAndIP = inSchemeAndIP;
            }


            // Each client receives the address string at construction, so assigning SchemeAndIP
            // later does not change these clients.
            generalAPI = new GeneralAPI(SchemeAndIP, "", this.cookieContainer, this.ignoreSSLCertifcateValidation);
            jobsAPI = new JobsAPI(SchemeAndIP, "jobs/", this.cookieContainer, this.ignoreSSLCertifcateValidation);
        }
    }




}
