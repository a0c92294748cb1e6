/*
 * Turns an HTML page into named field values. ProcessDoc parses the page once with HtmlAgilityPack
 * and runs several extractors over it: JSON literals in scripts, label/value table cells, input
 * elements, script assignments, image addresses and link addresses. Each extractor fills a
 * Field/Value DataTable that is stored under a fixed key in ExtructedFields. ResolveKnownFormulas
 * then walks the caller's field table, where each row's multi-line formula names those keys, an
 * XPath, a regex, a module or a default, and builds the row's Value from them. A site-specific
 * pass may add a resolved Source row, and static lookups pick a field table for a URL by regex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using HtmlAgilityPack;
using System.IO;
using System.Windows;
using System.Data;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;
using HtmlDocument = HtmlAgilityPack.HtmlDocument;

namespace TELVENOR.Engine
{
    public class Parser
    {
       
        // Extracted Fields by (JSON / Table / Javascript / etc)
        public Dictionary<string, DataTable> ExtructedFields = new Dictionary<string, DataTable>();

        public Parser(string DocumentText)
        {
         
        }
        /// <summary>
        /// Can run at most once per instance, because Dictionary.Add throws ArgumentException when
        /// a key such as "json" is already present. Every extractor shares the same parsed doc, and
        /// the console lines print the elapsed milliseconds for each stage.
        /// </summary>
        public void ProcessDoc(DataTable tblFields, string DocumentText, string domain)
        {
            DateTime dt = DateTime.Now;
            DataTable tblnodes = null;
            HtmlDocument doc = new HtmlDocument();

            Console.WriteLine("new "+DateTime.Now.Subtract(dt).TotalMilliseconds);
            dt = DateTime.Now;
            doc.LoadHtml( DocumentText);
            Console.WriteLine("load " + DateTime.Now.Subtract(dt).TotalMilliseconds);

            
            dt = DateTime.Now;
            // GetJsonTrees also returns the raw JSON texts that parsed through tblnodes. They are
            // stored further down under "jsonStrings".
            ExtructedFields.Add("json", GetJsonTrees(DocumentText, out tblnodes, domain, doc));
            Console.WriteLine("json1 " + DateTime.Now.Subtract(dt).TotalMilliseconds);

            dt = DateTime.Now;
            ExtructedFields.Add("tableh", GetHorizontalTables(DocumentText, domain, doc));
            Console.WriteLine("table " + DateTime.Now.Subtract(dt).TotalMilliseconds);

            dt = DateTime.Now;
            ExtructedFields.Add("formfields", GetFormFields(DocumentText, domain, doc));
            Console.WriteLine("form " + DateTime.Now.Subtract(dt).TotalMilliseconds);

            dt = DateTime.Now;
            ExtructedFields.Add("javascript", GetJavascriptFields(DocumentText, domain, doc));
            Console.WriteLine("js " + DateTime.Now.Subtract(dt).TotalMilliseconds);

            dt = DateTime.Now;
            ExtructedFields.Add("jsonStrings", tblnodes);
            Console.WriteLine("json " + DateTime.Now.Subtract(dt).TotalMilliseconds);

            dt = DateTime.Now;
            ExtructedFields.Add("images", GetImages(DocumentText, domain, doc));
            Console.WriteLine("images " + DateTime.Now.Subtract(dt).TotalMilliseconds);

            dt = DateTime.Now;
            ExtructedFields.Add("urls", GetURLs(DocumentText, domain, doc));
            Console.WriteLine("urls " + DateTime.Now.Subtract(dt).TotalMilliseconds);
   
            dt = DateTime.Now;
            // Runs last because the formula kinds look up the tables stored above by their keys. A
            // key missing from ExtructedFields would throw KeyNotFoundException.
            ResolveKnownFormulas(tblFields, DocumentText, domain);
            Console.WriteLine("resolve " + DateTime.Now.Subtract(dt).TotalMilliseconds);

            
        }
                        
        private DataTable GetURLs(string DocumentText, string domain, HtmlDocument doc)
        {
            string pattern = @"href=[""|']?(?:([^:/?#\s""']+):)?(?://([^/?#\s""']*))?([^?#\s""']*)(?:\?([^#""'>]*))?(?:#([^""]*))?";
            DataTable t = new DataTable("urls");
            t.Columns.Add("Field");
            t.Columns.Add("Value");

            // Strips the "/url?q=" redirect prefix and splits at "/&amp;sa=" with a quote pair, so
            // the wrapped target is matched as its own link.
            MatchCollection matches = Regex.Matches(DocumentText.Replace("/url?q=", "").Replace("/&amp;sa=","\" \""), pattern);
            // Remembers the URLs already added, so each appears once and in first-seen order.
            List<string> uurls= new List<string>();
            foreach (Match match in matches)
            {
                string url = "";
                if (match.Groups[1].Captures.Count > 0)
                    url = match.Groups[1].Captures[0].Value.Trim() + "://";
                else
                    url = "http://";
                if (match.Groups[2].Captures.Count > 0)
                    url += match.Groups[2].Captures[0].Value.Trim();
                else
                    url += domain;
                if (match.Groups[3].Captures.Count > 0)
                {

                    url += match.Groups[3].Captures[0].Value.Trim();
                    if (!uurls.Contains(url))
                    {
                        t.Rows.Add("url", url);
                        uurls.Add(url);
                    }

                }

            }
            return t;
        }

        /// <summary>
        /// Finds image addresses in two passes. The first is a text scan that keeps, for each
        /// extension hit, the stretch back to the nearest double quote (up to about 150
        /// characters). The second is a regex over those stretches that rebuilds absolute URLs the
        /// same way GetURLs does.
        /// </summary>
        private DataTable GetImages(string DocumentText, string domain, HtmlDocument doc)
        {

            StringBuilder s = new StringBuilder();

            List<string> exts = new List<string>();
            exts.Add(".jpg");
            exts.Add(".gif");
            exts.Add(".png");
            exts.Add(".bmp");

            foreach (string e in exts)
            {
                int place = DocumentText.IndexOf(e);
                int startingPoint = 0;
                while (place > 0)
                {
                    // Walks back to a double quote or 150 characters. In src="/i/a.jpg" the quote
                    // is at index 4 and ".jpg" at 9, so the snippet is the nine characters
                    // "/i/a.jpg, which include the quote and the four-character extension.
                    int startPos = place;
                    while (startPos > 0 && DocumentText[startPos] != '"' && startPos > place - 150)
                    {
                        startPos--;
                    }
                    if (startPos < 0) startPos = 0;
                    // Keeps a snippet from starting before the previous snippet's start; in that
                    // case it begins five characters past that point instead.
                    if (startPos < startingPoint) startPos = startingPoint + 5;
                    s.Append(DocumentText.Substring(startPos, (place - startPos) + 4) + " ");

                    startingPoint = startPos;
                    place = DocumentText.IndexOf(e, place + 1);
                }

            }
            // Snippets are joined by spaces, and JSON-escaped slashes are unescaped so the URL
            // regex sees plain paths.
            DocumentText = s.ToString().Replace("\\/", "/");

            string pattern = @"[""|']?(?:([^:/?#\s""]+):)?(?://([^/?#\s""]*))?([^?#\s""]*\.(?:jpg|gif|png|bmp))(?:\?([^#]*))?(?:#(.*))?";

            DataTable t = new DataTable("images");
            t.Columns.Add("Field");
            t.Columns.Add("Value");

            MatchCollection matches = Regex.Matches(DocumentText, pattern,RegexOptions.Compiled);

            List<string> simg = new List<string>();
            StringBuilder sburl = new StringBuilder();
            foreach (Match match in matches)
            {
                // Deduplicates both on the raw match text and on the rebuilt URL, and the same
                // list holds both kinds of string.
                if (!simg.Contains(match.Value))
                {
                    simg.Add(match.Value);
                    sburl.Length = 0;
                    if (match.Groups[1].Captures.Count > 0)
                        sburl.Append(match.Groups[1].Captures[0].Value.Trim() + "://");
                    else
                        sburl.Append("http://");
                    if (match.Groups[2].Captures.Count > 0)
                        sburl.Append(match.Groups[2].Captures[0].Value.Trim());
                    else
                        sburl.Append(domain);
                    if (match.Groups[3].Captures.Count > 0)
                    {

                        sburl.Append(match.Groups[3].Captures[0].Value.Trim());
                        if (!simg.Contains(sburl.ToString()))
                        {
                            // Strips prefixes such as src=" or url( that the regex can pull into
                            // the path.
                            sburl.Replace("src=\"","");
                            sburl.Replace("src='", "");
                            sburl.Replace("url(", "");
                            sburl.Replace("window.open('", "");
                            t.Rows.Add("img", sburl);
                            simg.Add(sburl.ToString());
                        }

                    }
                }
            }
            
            return t;
        }

        /// <summary>
        /// Scans each script element for four kinds of literal: an object ending in ';', an object
        /// passed as the only call argument ({...});, an array assigned with = [...];, and the
        /// object given to dataSet.byKey('key', {...}). Each candidate that Json.NET accepts is
        /// flattened by newNode into Field/Value rows, and texts that fail to parse are dropped.
        /// tblnodes gets one row per parsed text in its single "nodes" column.
        /// </summary>
        public DataTable GetJsonTrees(string DocumentText, out DataTable tblnodes, string domain, HtmlDocument doc)
        {

            HtmlNodeCollection scriptNodes = doc.DocumentNode.SelectNodes("//script");
            string pattern = @"(\{[^;]+\});|\(\s?({(.*?)(?!\};)\})\);|=\s?(\[[^;]+\]);|dataSet.byKey\('[^']+',\s?({.+?})(?:\);)";


           
            DataTable t = new DataTable("Form Fields");
            t.Columns.Add("Field");
            t.Columns.Add("Value");

            tblnodes = new DataTable();
            tblnodes.Columns.Add("nodes");

            if (scriptNodes != null)
            {
                foreach (HtmlNode scriptNode in scriptNodes)
                {

                    MatchCollection matches = Regex.Matches(scriptNode.OuterHtml, pattern);
                    if (matches != null)
                    {
                        foreach (Match match in matches)
                        {

                            string st = "";
                            // Takes the first group that captured, in pattern order, and skips a
                            // match where none did.
                            if (match.Groups[1].Captures.Count > 0)
                                st = match.Groups[1].Captures[0].Value.Trim();
                            else if (match.Groups[2].Captures.Count > 0)
                                st = match.Groups[2].Captures[0].Value.Trim();
                            else if (match.Groups[3].Captures.Count > 0)
                                st = match.Groups[3].Captures[0].Value.Trim();
                            else if (match.Groups[4].Captures.Count > 0)
                                st = match.Groups[4].Captures[0].Value.Trim();
                                    //dataSet.byKey('product', { '73181359' : { 'mainImageUrl':'urld'} });
                            else if (match.Groups[5].Captures.Count > 0)
                                st = match.Groups[5].Captures[0].Value.Trim();
                            else
                                continue;
                            try
                            {
                                Object dobj = JsonConvert.DeserializeObject(st);
                                newNode("JSON", dobj, "", t);

                                // Reached only when both deserialization and flattening returned
                                // without throwing.
                                tblnodes.Rows.Add(st);
                            }
                            catch (Exception)
                            {
 
                            }

                        }

                    }

                }
            }

            return t;

        }


        /// <summary>
        /// Reads simple script assignments of the form name = value;, where the name is 1–25
        /// non-space characters and the value is up to 512 characters without quotes or semicolons,
        /// optionally quoted. For example, var price = "12.50"; yields Field price and Value 12.50.
        /// Repeated names give repeated rows.
        /// </summary>
        public DataTable GetJavascriptFields(string DocumentText, string domain, HtmlDocument doc)
        {
            HtmlNodeCollection scriptNodes = doc.DocumentNode.SelectNodes("//script");
            string pattern = @"\b([^\s]{1,25})\b\s{0,3}=\s{0,3}[\b""']?([^""';]{1,512})\b[""']?\s{0,3};";
            
            DataTable t = new DataTable("Form Fields");
            t.Columns.Add("Field");
            t.Columns.Add("Value");

            
            if (scriptNodes != null)
            {
                foreach (HtmlNode scriptNode in scriptNodes)
                {
                    MatchCollection matches = Regex.Matches(scriptNode.OuterHtml, pattern);

                    foreach (Match match in matches)
                    {                       
                        t.Rows.Add(match.Groups[1].Captures[0], match.Groups[2].Captures[0]);
                    }

                }
            }
            return t;
        }

        /// <summary>
        /// Lists each input element whose Id is non-empty, keyed as name_id_type_class with "-"
        /// standing in for a missing attribute; the value attribute, or "-", becomes the Value. For
        /// example, &lt;input id="q" type="text"&gt; gives the key input_q_text_- and the value -.
        /// </summary>
        public DataTable GetFormFields(string DocumentText, string domain, HtmlDocument doc)
        {
            HtmlNodeCollection inputNodes = doc.DocumentNode.SelectNodes("//input");
            
            

            DataTable t = new DataTable("Form Fields");
            t.Columns.Add("Field");
            t.Columns.Add("Value");
           

            if (inputNodes != null)
            {
                foreach (HtmlNode inputNode in inputNodes)
                {
                    if (inputNode.Id != "")
                    {

                        string val = inputNode.GetAttributeValue("value", "-");
                        string type = inputNode.GetAttributeValue("type", "-");
                        string classval = inputNode.GetAttributeValue("class", "-");
                        t.Rows.Add(inputNode.Name + "_" + inputNode.Id + "_" + type + "_" + classval, val);
                    }
                }
            }

            return t;

        }

        public DataTable GetHorizontalTables(string DocumentText, string domain, HtmlDocument doc)
        {
            // TableParser pairs short label cells with the cells that follow them.
            return TableParser.GetTablesValuesFromHTMLDocHorizontal(doc);

        }


        /// <summary>
        /// Recursively mirrors a Json.NET token as a WinForms TreeNode. As a side effect it adds a
        /// row to tbl for each property whose value is a primitive, keyed by the dotted path built
        /// so far. Array elements add a "[]" level and object members a "{}" level, while
        /// primitives met directly in arrays only set node text and add no row. A null token
        /// returns a node with an empty Tag.
        /// </summary>
        public TreeNode newNode(string name, object a, string path, DataTable tbl)
        {

            TreeNode tn = new TreeNode(name);

            // Path grows by ".name" at each level. For example, { "a": { "b": 1 } } gives the row
            // ".JSON.{}.a.{}.b" with value 1: each property adds a "{}" level, then its name.
            path = path+ "." + name;


            if (a == null)
            {
                tn.Tag = "";
                return tn;
            }
            

            string type = a.GetType().Name;

            switch (type)
            {
                case "JProperty":



                    // For a leaf property, the path gets the property name and the primitive
                    // becomes the row's value.
                    if (((JProperty)a).Value is JValue)
                    {
                        

                        path = path+"."+ ((JProperty)a).Name;

                        tn.Tag = path;
                        tn.ToolTipText = "Path:"+path;
                        tn.Text = ((JProperty)a).Name + " :" + ((JProperty)a).Value;

                        tbl.Rows.Add(path, ((JProperty)a).Value);

                        return tn;
                    }
                    else
                    {
                        // A nested property passes its own name as the child's name, so the name
                        // appears once in the path, after the "{}" of the enclosing object.
                        tn.Nodes.Add(newNode(((JProperty)a).Name, ((JProperty)a).Value, path, tbl));
                        return tn;
                    }
                case "JArray":
                    foreach (JToken o in (JToken)a)
                    {
                        tn.Nodes.Add(newNode("[]", o.Value<Object>(), path,tbl));

                    }
                    return tn;
                case "String":
                    tn.Text = a.ToString();
                    return tn;
                case "JValue":
                    tn.Text = ((JValue)a).Value + "";
                    return tn;
                case "JObject":
                    tn.Tag = "{";
                    foreach (JToken o in (JToken)a)
                    {
                        tn.Nodes.Add(newNode("{}", o.Value<Object>(),path,tbl));

                    }
                    return tn;
                default:
                    break;
            }
            return tn;
        }

        /// <summary>
        /// Normalizes a date text to yyyy-MM-dd HH:mm:ss by trying, in order, DateTime.TryParse
        /// under the current culture, a relative "N day" phrase, and Cliver's USA-format parser. If
        /// all of them fail, the input comes back unchanged.
        /// </summary>
        private string GetDate(string v)
        {
            DateTime dated;

            if (DateTime.TryParse(v, out dated))
            {
                return dated.ToString("yyyy-MM-dd HH:mm:ss");
            }

            // A relative form such as "3 days ago" or "2+ days" subtracts that many days from now,
            // and the current time of day is kept.
            string pattern = @"(\d+)\+?\sday";
            Match m = Regex.Match(v, pattern);
            if (m.Groups[1].Captures.Count > 0)
            {
                DateTime posts = DateTime.Now.AddDays(-1 * int.Parse(m.Groups[1].Captures[0].Value));
                return posts.ToString("yyyy-MM-dd HH:mm:ss");
            }

            Cliver.DateTimeRoutines.ParsedDateTime parsedDateTime;
            if (Cliver.DateTimeRoutines.TryParseDate(v, Cliver.DateTimeRoutines.DateTimeFormat.USA_DATE, out parsedDateTime))
            {         
                return parsedDateTime.DateTime.ToString("yyyy-MM-dd HH:mm:ss");
            }
            return v;
        }

        /// <summary>
        /// Cleans a money-like text and returns it as a decimal string. "$" becomes a space and
        /// commas are dropped, so "$1,299.00" parses as 1299.00 under the current culture. Failing
        /// that, it returns the number before "day" in texts like "3.5 days", or else the cleaned
        /// text.
        /// </summary>
        private string GetNumber(string v)
        {
            v = v.Replace("$", " ");
            v = v.Replace(",", "");
            decimal dec;
            if (decimal.TryParse(v, out dec))
            {
                return dec.ToString();
            }

            string pattern = @"([\d|.]+)\+?\sday";
            Match m = Regex.Match(v,pattern);
            if (m.Groups[1].Captures.Count > 0)
            {
                if (decimal.TryParse(m.Groups[1].Captures[0].Value, out dec))
                {
                    return dec.ToString();
                }
            }
            

            return v;
        }

        private void PostProcessDoc(DataTable tblFields, string DocumentText, string domain)
        {
            string site = domain.ToLower().Replace("www.", "").Replace(".com", "");
            switch (site)
            {
                case "trulia":
                    // Matches anchors whose markup contains transfer.php and has no '<' before the
                    // closing </a>, so the anchor text holds no nested tags.
                    string pattern = "<a [^<]+(?=transfer.php)[^<]+</a>";
                    string patternurl = @"href=[""|']?(?:([^:/?#\s""']+):)?(?://([^/?#\s""']*))?([^?#\s""']*(?:\?([^#""'>]*))?(?:#(.*))?)";
                    MatchCollection matches = Regex.Matches(DocumentText, pattern);
                    List<string> uurls = new List<string>();
                    StringBuilder sb = new StringBuilder();
                    foreach (Match match in matches)
                    {
                        Match matchurl = Regex.Match(match.Value, patternurl);
                        string url = "";
                        if (matchurl.Groups[1].Captures.Count > 0)
                            url = matchurl.Groups[1].Captures[0].Value.Trim() + "://";
                        else
                            url = "http://";
                        if (matchurl.Groups[2].Captures.Count > 0)
                            url += matchurl.Groups[2].Captures[0].Value.Trim();
                        else
                            url += domain;
                        if (matchurl.Groups[3].Captures.Count > 0)
                        {
                            url += matchurl.Groups[3].Captures[0].Value.Trim();
                            if (!uurls.Contains(url))
                            {

                                url = url.Replace("src=\"", "");
                                url = url.Replace("src='", "");
                                url = url.Replace("url(", "");
                                System.Net.WebRequest req;
                                System.Net.WebResponse resp;

                                // Each distinct link is requested synchronously, and the address
                                // after redirects (ResponseUri) is kept. Errors from the request
                                // are not caught here and reach the caller of ProcessDoc.
                                req = System.Net.WebRequest.Create(url);
                                resp = req.GetResponse();

                                string resolvedUrl = resp.ResponseUri.ToString();
                                resp.Close();


                                // Records the anchor's text, a line break, then the resolved
                                // address and a line break.
                                sb.Append(match.Value.Split('>')[1].Split('<')[0] + "\r\n" + resolvedUrl + "\r\n");
                                uurls.Add(url);
                            }
                        }

                    }

                    // Overwrites an existing Source row or appends a new one. The three-value
                    // Rows.Add needs tblFields to have at least three columns.
                    if (tblFields.Select("field='Source'").Count() > 0)
                        tblFields.Select("field='Source'")[0]["Value"] = sb.ToString();
                    else
                        tblFields.Rows.Add("Source", sb.ToString(), "");

                    break;
                default:
                    break;
            }
        }
      
     
        /// <summary>
        /// FieldsMatch rows are tried in order, and the first whose regexp matches the URL and
        /// whose page group has a table wins. The table is named "Fields_" plus the page group,
        /// except that the "Items Page" group also accepts a table named just "Fields", whichever
        /// comes first in the table list. Returns null when nothing matches.
        /// </summary>
        public static DataTable GetFieldsForURL(string url, DataSet dsproject)
        {
            DataTable dtFieldsForURL = null;

            DataTable dtpgmatch = dsproject.Tables["FieldsMatch"];
            foreach (DataRow dr in dtpgmatch.Rows)
            {
                string pgname = dr["pagegroup"].ToString();
                string regexp = dr["regexp"].ToString();
                if (Regex.IsMatch(url, regexp))
                {

                    foreach (DataTable dt in dsproject.Tables)
                    {
                        if (dt.TableName == "Fields_" + pgname
                            || (dt.TableName == "Fields" && pgname=="Items Page"))
                        {
                            dtFieldsForURL = dt;
                            break;
                        }

                    }
                    if (dtFieldsForURL != null)
                        break;
                }
            }

            return dtFieldsForURL;
        }
        /// <summary>
        /// Same lookup as GetFieldsForURL across projects in list order. On success dsproject is set
        /// to the owning DataSet; otherwise it is left unchanged.
        /// </summary>
        public static DataTable GetProjectForURL(string url,List<DataSet> Projects, ref DataSet dsproject)
        {
            DataTable dtFieldsForURL = null;

            foreach (DataSet dssite in Projects)
            {
                DataTable dtpgmatch = dssite.Tables["FieldsMatch"];
                foreach(DataRow dr in dtpgmatch.Rows)
                {
                    string pgname = dr["pagegroup"].ToString();
                    string regexp = dr["regexp"].ToString();
                    if (Regex.IsMatch(url, regexp))
                    {

                        foreach (DataTable dt in  dssite.Tables)
                        {
                            if (dt.TableName == "Fields_" + pgname
                                || (dt.TableName == "Fields" && pgname=="Items Page"))
                            {
                                dsproject = dssite;
                                dtFieldsForURL = dt;
                                break;
                            }

                        }
                        // Leaves the FieldsMatch loop; the check after it then stops the project
                        // loop as well.
                        if (dtFieldsForURL != null)
                            break;
                    }
                }

                if (dtFieldsForURL != null)
                    break;
            }


            return dtFieldsForURL;
        }

        /// <summary>
        /// Reduces text to lowercase letters and digits, so "Hello, World!" becomes "helloworld".
        /// The duplicate checks below use it to ignore case, whitespace and punctuation.
        /// </summary>
        static string HashString(string s)
        {
            return Regex.Replace(s.ToLower(), @"[^a-z0-9]", "");
        }
        //Resolve Formulas
        public void ResolveKnownFormulas(DataTable tblFields, string DocumentText, string domain)
        {
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(DocumentText);

            // Each field row's Value is rebuilt from scratch. Its Formula holds CRLF-separated
            // lines of the form "kind: query", which are applied top to bottom and usually append
            // text. The kinds json, formfields, tableh, javascript, images and urls read the
            // tables in ExtructedFields, so ProcessDoc's extractors must have run first.
            foreach (DataRow dr in tblFields.Rows)
            {
                dr["Value"] = "";
                string formula = dr["Formula"].ToString();
                if (string.IsNullOrEmpty(formula))
                    continue;
                string defaultv = "";
                int cnt = 0;

                foreach(string f in formula.Split(new string[]{"\r\n"}, StringSplitOptions.RemoveEmptyEntries))
                {
                    // kind is the text before the first ':' and query is the text after the first
                    // ": ". For example, "xpath: //h1[@class='t']" gives kind xpath and query
                    // //h1[@class='t'].
                    string query = f.Substring(f.IndexOf(": ") + 2);
                    string kind = f.Split(':')[0];


                    switch (kind)
                    {
                        // A default line can appear anywhere, but its text is used only after
                        // every line has run.
                        case "default":

                            defaultv = query;

                            break;
                        // A module transforms what earlier lines gathered, so a module line must
                        // come after the lines that fill the value.
                        case "module":
                            string value = dr["Value"].ToString();
                            switch (query)
                            {
                                case "date":

                                    dr["Value"] = GetDate(value);

                                    break;
                                case "number":
                                    dr["Value"] = GetNumber(value);

                                    break;
                                default:
                                    break;
                            }
                            break;
                        case "xpath":

                            HtmlNodeCollection result = doc.DocumentNode.SelectNodes(query);

                            if (result == null)
                                break;
                            foreach (HtmlNode node in result)
                            {
                                // Uses the node's inner text, or its inner HTML when the text is
                                // empty. Line breaks become <br/>, and each chunk ends with CRLF.
                                String sNode = node.InnerText;
                                if (node.InnerText == "") sNode = node.InnerHtml;
                                sNode = sNode.Replace("\r\n\r\n", "\r\n").Replace("\r\n", "<br/>") + "\r\n";

                                // A chunk is skipped when its normalized form already occurs
                                // inside the normalized value, so repeated or contained chunks are
                                // added once.
                                if (!HashString(dr["Value"].ToString()).Contains(HashString(sNode)))
                                    dr["Value"] += sNode;
                                
                            }
                            break;
                        case "json":

                            // Finds rows whose Field equals the query path, doubling single quotes
                            // for the DataTable filter expression. Every matching row is appended.
                            DataRow[] jsone = ExtructedFields["json"].Select("Field='" + query.Replace("'", "''") + "'");
                            if (jsone.Count() <= 0) break;
                            foreach (DataRow djs in jsone)
                            {
                                String jsval = djs["Value"].ToString().Replace("\r\n\r\n", "\r\n").Replace("\r\n", "<br/>") + "\r\n";
                                if (!HashString(dr["Value"].ToString()).Contains(HashString(jsval)) )
                                {
                                    // A value of "-1" is not appended once the field already has
                                    // content.
                                    if(!(dr["Value"].ToString().Trim().Replace("\r\n", "").Trim() != ""
                                        && jsval.Trim().Replace("\r\n", "").Trim() == "-1"))
                                        dr["Value"] += jsval;
                                }
                            }
                            break;
                        case "formfields":

                            DataRow[] forme = ExtructedFields["formfields"].Select("Field='" + query.Replace("'", "''") + "'");
                            if (forme.Count() <= 0) break;
                            foreach (DataRow dff in forme)
                            {
                                String fxval = dff["Value"].ToString().Replace("\r\n\r\n", "\r\n").Replace("\r\n", "<br/>") + "\r\n";
                                if (!HashString(dr["Value"].ToString()).Contains(HashString(fxval)))
                                {
                                    
                                    dr["Value"] += fxval;
                                }
                            }
                            break;
                        case "tableh":

                            DataRow[] tablee = ExtructedFields["tableh"].Select("Field='" + query.Replace("'", "''") + "'");
                            if (tablee.Count() <= 0) break;
                            {
                                // Only the first matching pair is used, unlike json and
                                // formfields, which append every match.
                                String tablev = tablee[0]["Value"].ToString().Replace("\r\n\r\n", "\r\n").Replace("\r\n", "<br/>") + "\r\n";
                                if (!HashString(dr["Value"].ToString()).Contains(HashString(tablev)))
                                {
                                    dr["Value"] += tablev;
                                }
                            }
                            break;
                        case "javascript":

                            DataRow[] jse = ExtructedFields["javascript"].Select("Field='" + query.Replace("'", "''") + "'");
                            if (jse.Count() <= 0) break;
                            {
                                String jsval = jse[0]["Value"].ToString().Replace("\r\n\r\n", "\r\n").Replace("\r\n", "<br/>") + "\r\n";
                                if (!HashString(dr["Value"].ToString()).Contains(HashString(jsval)))
                                {
                                    dr["Value"] += jsval;
                                }
                            }
                            break;
                        case "images":
                        case "urls":


                            // Here the query is a regex tested against every extracted image or
                            // link address, and each match is appended whole, followed by CRLF. An
                            // invalid pattern leaves match false, so nothing is added.
                            foreach (DataRow dri in ExtructedFields[kind].Rows)
                            {
                                RegexOptions options = RegexOptions.None;
                                options |= RegexOptions.IgnoreCase;
                                options |= RegexOptions.Multiline;

                                Regex regex = null;
                                string strValue = dri["Value"].ToString();
                                bool match = false;						

                                try
                                {
                                    regex = new Regex(query, options);
                                    match = regex.IsMatch(strValue);
                                }
                                catch (Exception) { } // Sometime Reggex produce exception on wrong pattern


                                if (match)
                                {
                                        dr["Value"] += dri["Value"].ToString() + "\r\n";
                                        Console.WriteLine(dri["Value"].ToString());
                                }
                            }
                            break;
                        case "regexp":
                            RegexOptions optionsr = RegexOptions.None;
                            optionsr |= RegexOptions.IgnoreCase;
                            optionsr |= RegexOptions.Multiline;
                            Regex regexr = null;
                            string strValuer = DocumentText;
                            // cnt counts every earlier line of any kind. On the first line the
                            // regex searches the whole page; on any later line it searches the
                            // value built so far and replaces it, so successive regexp lines can
                            // narrow a result.
                            if (cnt > 0)
                            {
                                strValuer = dr["Value"].ToString();
                                dr["Value"] = "";
                            }

                            
                            MatchCollection matchr = null;
                            try
                            {
                                regexr = new Regex(query, optionsr);
                                matchr = regexr.Matches(strValuer);
                                
                            }
                            catch (Exception) { } // Sometime Reggex produce exception on wrong pattern

                            if (matchr != null)
                                foreach (Match match in matchr)
                                {
                                    // Every non-empty capture group is appended on its own line
                                    // unless the value already contains it, ignoring case. Group
                                    // 0, the whole match, is never added, so a pattern without
                                    // groups adds nothing.
                                    for (int g = 1; g < match.Groups.Count; g++)
                                    {
                                        if (match.Groups[g].Value.ToLower().Trim() != "" && !dr["Value"].ToString().Trim().ToLower().Contains(match.Groups[g].Value.ToLower()))
                                        {
                                            dr["Value"] += match.Groups[g].Value + "\r\n";
                                        }

                                    }
                                }
                            break;

                        default:
                            break;

                    }
                    cnt++;
                }

                // Falls back to the default line's text when the Value is still the empty string.
                if (dr["Value"] == "")
                    dr["Value"] = defaultv;

            }


            // Runs after every row is resolved, so the Source row it writes is not cleared by the
            // loop above.
            PostProcessDoc(tblFields, DocumentText, domain);
        }

        
    }

}
