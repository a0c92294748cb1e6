/*
 * Extracts property fields from a listing page's HTML into a two-column field/value table. Get
 * pulls two ids out of the HTML and downloads a multiget response built from them. Regex matches
 * in that response become entries under the "jsonpost" group. It then parses a JSON object
 * embedded in the page and flattens its model and access-level trees with Dig, which files each
 * leaf through AddRes into one shared dictionary keyed by group path, then by name. Because AddRes
 * keeps the first value for a repeated name, the order of these passes decides which value
 * survives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using Newtonsoft.Json.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace SelnoNia
{
    static public class RedfinParser
    {
        
        /// <summary>
        /// Flattens a JSON node into res, keyed by its dotted path. Array items are numbered from
        /// 1; a plain value item is filed under the array's path with its number as the name. Any
        /// node that is neither a JObject nor a JProperty is cast to JArray.
        /// </summary>
        static void Dig(string pref,object oroot, JArray janames, JArray jatypes,ref Dictionary<string, Dictionary<string, string>> res )
        {

            JObject obj = null;
            if (oroot is JObject)
                obj = (JObject)oroot;
            else if (oroot is JProperty)
            {
                // A property adds its name to the path and passes its value on, so nested names
                // build dotted keys such as ".a.b".
                Dig(pref+"."+((JProperty)oroot).Name, ((JProperty)oroot).Value, janames, jatypes, ref res);
                return;
            }
            else 
            {
                // One counter numbers both plain items and nested ones, so with [5, {..}] the
                // nested object is dug under pref + ".2".
                int i = 0;
                foreach (var x in (JArray)oroot)
                {
                    if (x is JValue)
                        AddRes(pref, (++i).ToString(), x.ToString(), ref res);
                    else
                        Dig(pref + "." + (++i), x, janames, jatypes, ref res);
                }
                return;
            }


            // Stays 0 when the object has no "__t_idx", so its attributes are then read with the
            // first type and name list.
            int typeidx=0;
            JArray atts=null;
            foreach (var x in obj.Children())
            {
                if (x is JProperty)
                {
                    if (((JProperty)x).Value is JValue)
                    {
                        AddRes(pref, ((JProperty)x).Name, ((JProperty)x).Value.ToString(),ref res);
                        if (((JProperty)x).Name == "__t_idx") typeidx = (int)((JProperty)x).Value;
                    }
                    else 
                    {
                        if(((JProperty)x).Name=="__atts")
                        {
                            atts=(JArray)((JProperty)x).Value;
                        }
                        else
                        {
                            Dig(pref + "." +((  JProperty)x).Name, ((JProperty)x).Value,janames,jatypes, ref res);
                        }
                    }
                }
                else 
                {
                    Dig(pref+".",  x, janames,jatypes,ref res);
                }
               

            }
            // Attributes are handled only after every child has been seen, so "__t_idx" takes
            // effect wherever it appears among the properties.
            if (atts != null)
            {
                for (int i = 0; i < atts.Count(); i++)
                {
                    if (atts[i] is JValue)
                    {
                        // Attribute values are positional: value i pairs with name i of the type's
                        // name list. With typeidx 2, jatypes[2] "T" and janames[2][0] "price",
                        // atts[0] is filed under pref + ".[T]" as "price".
                        var type = jatypes[typeidx].ToString();
                        var name = janames[typeidx][i].ToString();
                        var val = atts[i].ToString();
                        AddRes(  pref+".[" + type+"]", name, val,ref res);
                    }
                    else
                    {
                        Dig(pref + "." + janames[typeidx][i].ToString(), atts[i], janames, jatypes,ref res);
                    }
                }
            }

        }
        static void AddRes(string pref ,string name,string value, ref Dictionary<string, Dictionary<string, string>> res) 
        { 
            // Bookkeeping names are dropped so only data fields reach the table.
            if(name== "__t_idx" || name == "__g_id" || name == "$ref") return;
            if(!res.ContainsKey(pref))
                res.Add(pref, new Dictionary<string, string>());
            // A name already present under the group keeps its first value and later ones are
            // discarded.
            if(!res[pref].ContainsKey(name))
                res[pref].Add(name, value);

        }
        static public DataTable Get(string html) 
        {
            if (string.IsNullOrEmpty(html))
                return null;
            string propertyId = "";
            string listingId = "";


            // The capture runs to the next comma, so any quotes or spaces before it stay in the
            // id.
            if (Regex.IsMatch(html, "primaryListingId\"?:([^,]+)"))
                listingId = Regex.Match(html, "primaryListingId\"?:([^,]+)").Groups[1].Captures[0].Value;
            else if(Regex.IsMatch(html, "primarySaleListingId\"?:([^,]+)"))
                listingId = Regex.Match(html, "primarySaleListingId\"?:([^,]+)").Groups[1].Captures[0].Value;

            if (Regex.IsMatch(html, @"(\d+)/pingback"))
                propertyId = Regex.Match(html, @"(\d+)/pingback").Groups[1].Captures[0].Value;

            string s;
            // The downloaded text is only mined by the regex below; it is not parsed as JSON.
            using (var client = new WebClient())
                s = client.DownloadString(
                @"http://www.redfin.com/stingray/do/multiget?url=%2Fstingray%2Fdataloader%2Fgooglemapskey&url=%2Fstingray%2Fdataloader%2Fproperty%2F" +
                propertyId + @"%2Fparcelbounds&url=%2Fstingray%2Fdo%2Fmulticontroller%3Fp%3D%252Fstingray%252Fdataloader%252F%26u%3Dlisting%252F" +
                listingId + @"%252Famenities%26u%3Dlisting%252F" + listingId + @"%252Fselected-amenities%26u%3Dlisting%252F" + listingId +
                @"%252Fremarks-amenity%26u%3Dproperty%252F" + propertyId + @"%252Freferrer%252Funknown"
                );




            // The greedy capture runs from "{rootNodeId" up to the last ");dojo.getObject" it can
            // reach. Captures[0] throws if the page has no such block.
            var m = Regex.Match(html, @"({rootNodeId[^\xFF]+})\);dojo\.getObject");
            var json = m.Groups[1].Captures[0].Value;
            // The first branch fills only group 1 with a group name. The second fills groups 2 to
            // 5 with a name, a key, a possibly null id and a bracketed list of values.
            var matches = Regex.Matches(s,
                @"{""__atts"":\[""([^""]+)""|\[[^,]+,""([^_]{1}[^""]+)"",[^\[]([^,]+),([^,]+),\[([^\]]+)\]",
                RegexOptions.Multiline);
            int temp;
            string groupkey = "";
            Dictionary<string , Dictionary<string, string>> dict = new Dictionary<string, Dictionary<string, string>>();

            foreach (Match match in matches)
            {
                // A group-name match sets the label used for numeric keys in the matches that
                // follow it.
                if (match.Groups[5].Captures.Count + match.Groups[4].Captures.Count + match.Groups[3].Captures.Count + match.Groups[2].Captures.Count == 0)
                {
                    groupkey = match.Groups[1].Captures[0].Value.Trim();
                    continue;
                }
                var k = match.Groups[4].Captures[0].Value.Trim().Trim('"').Trim();
                // With group 4 "null" and group 2 "beds", the key becomes "beds". With group 4
                // "12" under group "Heating", it becomes "Heating(12)".
                if (k == "null")
                    k= match.Groups[2].Captures[0].Value.Trim().Trim('"').Trim();
                if (int.TryParse(k, out temp))
                {
                    if (groupkey != "")
                        k = groupkey + "(" + k + ")";
                }



                var v = match.Groups[5].Captures[0].Value.Trim();
                AddRes("jsonpost", k, v,ref dict);
                



            }
            var jo = JObject.Parse(json);

            var jaccesslevm = (JObject)jo["jsonAccessLevelData"];
            var jmodel = (JObject)jo["jsonModelData"];
            var janames = (JArray)jmodel["__att_names"];
            var jatypes = (JArray)jmodel["__types"];
            var jroot = (JObject)jmodel["__root"];



            // The model tree is dug before the access-level tree, so on a shared path and name the
            // model value is kept.
            Dig("", jroot, janames, jatypes,ref dict);
            janames = (JArray)jaccesslevm["__att_names"];
            jatypes = (JArray)jaccesslevm["__types"];
            jroot = (JObject)jaccesslevm["__root"];



            Dig("", jroot, janames, jatypes,ref dict);


            var resulttable = new DataTable ("fields");
            resulttable.Columns.Add("field");
            resulttable.Columns.Add("value");

            foreach(var v in dict )
            {
                // Values found at the root, with an empty path, are shown as "BasicDetail".
                var n = (string.IsNullOrEmpty( v.Key))?"BasicDetail" :v.Key;
                // These access-level groups are left out of the table.
                if(n == ".market.[redfin.search.data.MarketAccessLevel]" 
                    ||n ==  ".dataSource.[redfin.search.data.DataSourceAccessLevel]"
                    ||n == ".visibilityProfile.[redfin.search.data.VisibilityProfile]"
                    ||n == ".[redfin.search.data.AccessLevelWrapper]"
                    )continue;
                foreach (var v2 in v.Value)
                {
                    // Each row's field is the group path and the name joined with a dot.
                    var name= n + "."+ v2.Key;
                    if (name.Contains("__root\":[{\"__atts\""))continue;
                    resulttable.Rows.Add(name, v2.Value);
                }
            }
            return resulttable;
           }

    }
}
