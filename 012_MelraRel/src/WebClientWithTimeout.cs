/*
 * Applies Timeout to every request this client creates; the default of 1200000 ms is 20 minutes,
 * in place of WebRequest's own default.
 */
using System;
using System.ComponentModel;
using System.Net;

namespace MelraRel
{
    public class WebClientWithTimeout : WebClient
    {
        [DefaultValue(1200000)]
        public int Timeout { get; set; } = 1200000;
        protected override WebRequest GetWebRequest(Uri uri)
        {
            var w = base.GetWebRequest(uri);
            w.Timeout = this.Timeout;
            return w;
        }

    }
}
