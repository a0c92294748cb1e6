/*
 * Sends text to a fixed remote HTTP analysis endpoint and returns the response body, and holds two
 * shared static collections: a string-to-string map and a string list.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Security;


namespace SelnoNia
{
    public static class FactExtractor
    {
        public static string Extract(string text)
        {
                     
            using (WebClient client = new WebClient())
            {
                // The text is percent-encoded by Uri.EscapeDataString and becomes the query's last
                // parameter. Transport or HTTP errors surface as WebException from DownloadString.
                return client.DownloadString("http://dev.factservice.example/analyze.ashx?format=li&text=" + Uri.EscapeDataString(text));
            }

        }
               
        public static Dictionary<string, string> forcedincludes = new Dictionary<string, string>();
        public static List<string> forcedincludesNoDesc = new List<string>();

    }
}
