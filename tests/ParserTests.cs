/*
 * Tests for the formula-driven field filler, the URL-to-field-table lookup, the JSON tree builder
 * and the horizontal table reader. Fields builds a Field/Value/Formula table whose values start as
 * "old". Resolve runs one ProcessDoc pass over the shared Page and reads the values back. The
 * assertions show each formula replacing "old", even when it finds nothing. The other tests build
 * their own DataSets, JSON or HTML and check the shapes that come back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using HtmlDocument = HtmlAgilityPack.HtmlDocument;
using Newtonsoft.Json;
using TELVENOR.Engine;
using Xunit;

public class ParserTests
{
    /// <summary>
    /// The page holds two scripts, repeated list items that differ only in case, two tables that
    /// both name Beds, a Baths label whose value sits in the next row, a hidden input, a relative
    /// image and link, and text for the regexp lines.
    /// </summary>
    const string Page = @"<html><head><script>var data = {""price"": 250000, ""agent"": {""name"": ""Ann""}};
var city = 'Austin';</script><script>var more = {""price"": -1};</script></head><body>
<h1>123 Oak St</h1><p class='listed'>Listed on 3/15/2024 by the owner</p><p class='age'>On the market 3 days</p>
<ul><li>Pool</li><li>POOL</li><li>Garage</li></ul>
<table><tr><td>Beds</td><td>3</td></tr><tr><td>Baths</td></tr><tr><td>2</td></tr></table>
<table><tr><td>Beds</td><td>4</td></tr></table>
<input id='zip' name='zip' type='hidden' value='78701'/>
<img src=""/photos/front.jpg""/> <a href=""/homes/123-oak-st?x=1"">Oak</a>
<span>Price: $1,250.50 total</span> Phone: 555-1234
</body></html>";

    /// <summary>
    /// Rows are named F0, F1 and so on in formula order. A formula may hold several "kind:
    /// argument" lines joined by \r\n.
    /// </summary>
    static DataTable Fields(params string[] formulas)
    {
        var t = new DataTable("Fields");
        t.Columns.Add("Field");
        t.Columns.Add("Value");
        t.Columns.Add("Formula");
        for (int i = 0; i < formulas.Length; i++)
            t.Rows.Add("F" + i, "old", formulas[i]);
        return t;
    }

    static string[] Resolve(params string[] formulas)
    {
        // The host given to ProcessDoc is the base that the expected absolute image and link URLs
        // are built on.
        var t = Fields(formulas);
        new Parser(Page).ProcessDoc(t, Page, "www.example.com");
        return t.Rows.Cast<DataRow>().Select(r => r["Value"].ToString()).ToArray();
    }

    [Fact]
    public void ProcessDocFillsFieldsFromEachFormulaKind()
    {
        // The empty last formula shows a field with no lines ending up empty, not keeping "old".
        var t = Fields(
            "xpath: //h1",
            "json: .JSON.{}.agent.{}.name",
            "formfields: input_zip_hidden_-",
            "tableh: Baths",
            "javascript: city",
            "images: front",
            "urls: oak",
            "regexp: Phone: ([\\d-]+)",
            "xpath: //span\r\nregexp: \\$([\\d,.]+)\r\nmodule: number",
            "xpath: //p[@class='listed']\r\nmodule: date",
            "xpath: //nothing\r\ndefault: none",
            "");
        var parser = new Parser(Page);
        parser.ProcessDoc(t, Page, "www.example.com");

        // Extracted values end in \r\n, but module and default results don't. "$1,250.50" is cut
        // to "1,250.50" by the regexp line, then the number module drops the comma to give
        // "1250.50". The urls line drops the "?x=1" query, and tableh finds Baths' value "2" in
        // the row below.
        Assert.Equal(new[] { "123 Oak St\r\n", "Ann\r\n", "78701\r\n", "2\r\n", "Austin\r\n",
            "http://www.example.com/photos/front.jpg\r\n", "http://www.example.com/homes/123-oak-st\r\n", "555-1234\r\n",
            "1250.50", "2024-03-15 00:00:00", "none", "" },
            t.Rows.Cast<DataRow>().Select(r => r["Value"].ToString()).ToArray());
        // During the pass the parser also keeps the sources it read under these keys. The second
        // script's object is row 1 of jsonStrings.
        Assert.Equal(new[] { "json", "tableh", "formfields", "javascript", "jsonStrings", "images", "urls" },
            parser.ExtructedFields.Keys.ToArray());
        Assert.Equal("{\"price\": -1}", parser.ExtructedFields["jsonStrings"].Rows[1][0]);
    }

    [Theory]
    // Values already held, ignoring case and markup, are not added again.
    [InlineData("xpath: //li", "Pool\r\nGarage\r\n")]
    // A -1 is not added once the field holds a value.
    [InlineData("json: .JSON.{}.price", "250000\r\n")]
    [InlineData("json: .JSON.{}.missing", "")]
    // Only the first table cell that matches is used.
    [InlineData("tableh: Beds", "3\r\n")]
    // A wrong pattern matches nothing, so the default is used.
    [InlineData("urls: (\r\ndefault: none", "none")]
    [InlineData("regexp: (\r\ndefault: none", "none")]
    [InlineData("xpath: //nothing\r\nmodule: number\r\nmodule: date\r\ndefault: none", "none")]
    // A default is not used when a line filled the field.
    [InlineData("default: none\r\nxpath: //h1", "123 Oak St\r\n")]
    // A later regexp line filters the value built so far.
    [InlineData("xpath: //h1\r\nregexp: (Oak)", "Oak\r\n")]
    [InlineData("xpath: //p[@class='age']\r\nmodule: number", "3")]
    [InlineData("xpath: //h1\r\nmodule: date", "123 Oak St\r\n")]
    [InlineData("xpath: //h1\r\nmodule: other", "123 Oak St\r\n")]
    public void FormulaRules(string formula, string expected)
    {
        // Each theory has one formula, so its value is row 0.
        Assert.Equal(expected, Resolve(formula)[0]);
    }

    [Fact]
    public void DateModuleCountsDaysBack()
    {
        // "On the market 3 days" becomes today minus three days, so only the date part is
        // compared.
        string expected = DateTime.Now.AddDays(-3).ToString("yyyy-MM-dd");
        Assert.StartsWith(expected, Resolve("xpath: //p[@class='age']\r\nmodule: date")[0]);
    }

    /// <summary>
    /// FieldsMatch pairs each page group with a URL regexp. "Items Page" owns the table "Fields",
    /// and every other group owns "Fields_" plus its name.
    /// </summary>
    static DataSet Project(string name, params string[] groupAndRegexp)
    {
        var ds = new DataSet(name);
        var match = ds.Tables.Add("FieldsMatch");
        match.Columns.Add("pagegroup");
        match.Columns.Add("regexp");
        for (int i = 0; i < groupAndRegexp.Length; i += 2)
        {
            match.Rows.Add(groupAndRegexp[i], groupAndRegexp[i + 1]);
            ds.Tables.Add(groupAndRegexp[i] == "Items Page" ? "Fields" : "Fields_" + groupAndRegexp[i]);
        }
        return ds;
    }

    [Fact]
    public void PicksFieldTableForUrl()
    {
        var homes = Project("homes", "Items Page", "/homes/\\d+", "Search", "/search");
        var agents = Project("agents", "Agent", "/agents/", "Missing", "/homes/");
        // "Missing" still matches /homes/ but has no table, so such URLs must fall through to the
        // homes project even though agents is listed first.
        agents.Tables.Remove("Fields_Missing");

        Assert.Equal("Fields", Parser.GetFieldsForURL("http://x.com/homes/12", homes).TableName);
        Assert.Equal("Fields_Search", Parser.GetFieldsForURL("http://x.com/search?q=1", homes).TableName);
        Assert.Null(Parser.GetFieldsForURL("http://x.com/other", homes));

        DataSet owner = null;
        var projects = new List<DataSet> { agents, homes };
        Assert.Equal("Fields", Parser.GetProjectForURL("http://x.com/homes/12", projects, ref owner).TableName);
        Assert.Same(homes, owner);
        Assert.Equal("Fields_Agent", Parser.GetProjectForURL("http://x.com/agents/7", projects, ref owner).TableName);
        Assert.Same(agents, owner);
        // A URL that no project matches returns null and leaves owner as it was.
        Assert.Null(Parser.GetProjectForURL("http://x.com/other", projects, ref owner));
        Assert.Same(agents, owner);
    }

    [Fact]
    public void NewNodeBuildsTreeAndRows()
    {
        var tbl = new DataTable();
        tbl.Columns.Add("Field");
        tbl.Columns.Add("Value");
        var json = JsonConvert.DeserializeObject("{\"a\": {\"b\": 1}, \"list\": [{\"c\": \"x\"}, 2], \"n\": null}");

        // Each object or array value gets its own "{}" or "[]" child node, so a→{}→b is three
        // levels deep. Paths add ".{}" or ".[]" for these levels. Each leaf adds a path/value row
        // to tbl, and a null gives an empty value.
        TreeNode root = new Parser("").newNode("JSON", json, "", tbl);

        Assert.Equal("JSON", root.Text);
        Assert.Equal(3, root.Nodes.Count);
        TreeNode leaf = root.Nodes[0].Nodes[0].Nodes[0];
        Assert.Equal("b :1", leaf.Text);
        Assert.Equal(".JSON.{}.a.{}.b", leaf.Tag);
        Assert.Equal("Path:.JSON.{}.a.{}.b", leaf.ToolTipText);
        Assert.Equal("2", root.Nodes[1].Nodes[0].Nodes[1].Text);
        Assert.Equal(new[] { ".JSON.{}.a.{}.b=1", ".JSON.{}.list.[].{}.c=x", ".JSON.{}.n=" },
            tbl.Rows.Cast<DataRow>().Select(r => r[0] + "=" + r[1]).ToArray());
    }

    [Fact]
    public void HorizontalTablesPairCells()
    {
        var doc = new HtmlDocument();
        // Cells pair across row breaks: Baths takes the first cell of the next row. The over-long
        // label and the empty cell are skipped, &nbsp; becomes a space, and the table wrapped in
        // tbody yields no rows.
        doc.LoadHtml("<table><tr><th>Beds</th><td>3</td><td>Baths</td></tr><tr><td>2</td><td>A label of more than twenty-five chars</td></tr>"
            + "<tr><td>Year&nbsp;built</td><td></td><td>1999</td></tr></table>"
            + "<table><tbody><tr><td>Hidden</td><td>1</td></tr></tbody></table>");

        DataTable t = TableParser.GetTablesValuesFromHTMLDocHorizontal(doc);

        Assert.Equal(new[] { "Beds=3", "Baths=2", "Year built=1999" },
            t.Rows.Cast<DataRow>().Select(r => r["Field"] + "=" + r["Value"]).ToArray());

        doc.LoadHtml("<p>no table</p>");
        // A page with no table gives an empty table, not null.
        Assert.Equal(0, TableParser.GetTablesValuesFromHTMLDocHorizontal(doc).Rows.Count);
    }
}
