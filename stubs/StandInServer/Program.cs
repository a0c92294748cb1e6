// Stand-in web server for the outside services the libraries call, which can't be had here:
// the fact analysis service (dev.factservice.example/analyze.ashx), the listing data service
// (www.redfin.com/stingray/do/multiget) and the transfer.php redirects on www.trulia.com.
// The callers keep their addresses and reach it as their HTTP proxy:
//   mono StandInServer.exe 8080   then   http_proxy=http://127.0.0.1:8080
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public static class Program
    {
        static readonly JObject Listings = JObject.Parse(File.ReadAllText(
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "listings.json")));

        static void Main(string[] args)
        {
            Start(int.Parse(args[0]));
            Console.WriteLine("Listening on port " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Starts answering on every address of the port, on a background thread.
        /// </summary>
        public static HttpListener Start(int port)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://*:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (Exception) { return; }
                    try { Answer(context); }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine(e);
                        context.Response.StatusCode = 500;
                        context.Response.Close();
                    }
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        static void Answer(HttpListenerContext context)
        {
            Uri url = context.Request.Url;
            var query = HttpUtility.ParseQueryString(url.Query);
            string body = "";
            if (url.Host == "dev.factservice.example" && url.AbsolutePath == "/analyze.ashx")
                body = Facts(query["text"] ?? "");
            else if (url.Host == "www.redfin.com" && url.AbsolutePath == "/stingray/do/multiget")
                body = Amenities(url.Query);
            else if (url.Host == "www.trulia.com" && url.AbsolutePath == "/transfer.php" && query["url"] != null)
                context.Response.Redirect(query["url"]);

            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.ContentType = "text/html; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>
        /// Each sentence of the text as one HTML-encoded list item, in order.
        /// </summary>
        static string Facts(string text)
        {
            return string.Concat(Regex.Split(text.Trim(), @"(?<=[.!?])\s+")
                .Where(s => s != "")
                .Select(s => "<li>" + HttpUtility.HtmlEncode(s) + "</li>"));
        }

        /// <summary>
        /// The amenity groups of the listing named in the "listing/&lt;id&gt;/amenities" part: a
        /// "__atts" opener per group, then one [index,"name", count,key,[values]] row each.
        /// </summary>
        static string Amenities(string query)
        {
            Match m = Regex.Match(Uri.UnescapeDataString(Uri.UnescapeDataString(query)), "listing/([^/&]+)/amenities");
            var groups = m.Success ? Listings[m.Groups[1].Value.Trim('"', ' ')] as JObject : null;
            var answers = groups == null ? Enumerable.Empty<string>() : groups.Properties().Select(group =>
            {
                var rows = group.Value.Select((row, i) => "[" + (i + 1) + "," + JsonConvert.ToString((string)row["name"]) + ", "
                    + row["values"].Count() + "," + row["key"].ToString(Formatting.None) + ","
                    + row["values"].ToString(Formatting.None) + "]");
                return "{\"__atts\":[" + JsonConvert.ToString(group.Name) + ",[" + string.Join(",", rows) + "]]}";
            });
            return "{\"payload\":{\"amenityGroups\":[" + string.Join(",", answers) + "]}}";
        }
    }
}
