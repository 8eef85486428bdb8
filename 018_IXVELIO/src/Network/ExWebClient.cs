/*
 * Extends WebClient so that every request it creates can use one Timeout, in milliseconds, for
 * both the response wait and the stream read/write wait.
 */
using System;
using System.Net;

namespace IXVELIO.Network
{
    public class ExWebClient : WebClient
    {
        public int Timeout
        {
            get;
            set;
        }

        protected override WebRequest GetWebRequest(Uri uri)
        {
            WebRequest w = base.GetWebRequest(uri);
            // Zero keeps the framework's default timeouts; 5000 would set both limits to five
            // seconds.
            if (Timeout != 0)
            {
                w.Timeout = Timeout;
                ((HttpWebRequest)w).ReadWriteTimeout = Timeout;
            }
            return w;
        }
    }
}
