// One short example of a caller of the two libraries.
//   page <file.html> <url>                         fills the sample project's fields from a page
//   result <handler> <href> <title> <cite> <snip>  parses one search-result entry
//   redfin <file.html>                             reads a property page
//   facts <text>                                   asks the fact analysis service
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using SelnoNia;
using SelnoNia.parsers;
using TELVENOR.Engine;

static class Program
{
    static void Main(string[] args)
    {
        switch (args[0])
        {
            case "page":
                var project = new DataSet();
                project.ReadXml(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "project.xml"));
                DataSet owner = null;
                DataTable fields = Parser.GetProjectForURL(args[2], new List<DataSet> { project }, ref owner);
                if (fields == null)
                {
                    Console.WriteLine("No field table for " + args[2]);
                    return;
                }
                string html = File.ReadAllText(args[1]);
                new Parser(html).ProcessDoc(fields, html, new Uri(args[2]).Host);
                foreach (DataRow row in fields.Rows)
                    Console.WriteLine(row["Field"] + ": " + row["Value"].ToString().TrimEnd());
                break;
            case "result":
                Console.WriteLine(new GoogleResult(args[2], args[3], args[4], args[5], args[1]).ToLongString());
                break;
            case "redfin":
                DataTable table = RedfinParser.Get(File.ReadAllText(args[1]));
                if (table == null)
                {
                    Console.WriteLine("No fields in " + args[1]);
                    return;
                }
                foreach (DataRow row in table.Rows)
                    Console.WriteLine(row["field"] + ": " + row["value"]);
                break;
            case "facts":
                Console.WriteLine(FactExtractor.Extract(args[1]));
                break;
        }
    }
}
