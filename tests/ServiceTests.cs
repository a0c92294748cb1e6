/*
 * Runs service tests against a local HTTP server that a class fixture starts once and sets as the
 * default proxy, so web requests made during the tests go to it. The tests cover FactExtractor's
 * list output, RedfinParser's flattening of embedded JSON models into field rows, and Parser
 * filling a Fields table for a Trulia page. xUnit creates the fixture before the first test in
 * ServiceTests and disposes it after the last.
 */
using System;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using SelnoNia;
using TELVENOR.Engine;
using Xunit;

/// <summary>
/// Starts the stand-in server on a free port and makes it the proxy of every web request.
/// </summary>
public class StandInServerFixture : IDisposable
{
    readonly HttpListener server;

    public StandInServerFixture()
    {
        // Binding to port 0 lets the OS choose a free port, which is read back and released before
        // the server takes it.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        server = StandInServer.Program.Start(port);
        // The default proxy is process-wide, so every request relying on it reaches the local
        // server; it is set before any test runs.
        WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
    }

    public void Dispose()
    {
        server.Close();
    }
}

public class ServiceTests : IClassFixture<StandInServerFixture>
{
    [Fact]
    public void ExtractReturnsFactsOfText()
    {
        // Each sentence becomes an li element, and the ampersand is HTML-encoded in the output.
        Assert.Equal("<li>The house has a pool &amp; spa.</li><li>Is it for sale?</li>",
            FactExtractor.Extract("The house has a pool & spa. Is it for sale?"));
    }

    [Fact]
    public void RedfinGetReadsModelAndListingData()
    {
        // The JSON models store attribute values by position, and __t_idx picks the list in
        // __att_names that names them and the entry in __types.
        const string html = @"<html><script>var x = {primaryListingId:1001, other:2};
var u = '/home/55501/pingback';
init({rootNodeId:""root"", jsonModelData:{""__att_names"":[[""price"",""beds"",""address""],[""street"",""city""]],
 ""__types"":[""redfin.Home"",""redfin.Address""],
 ""__root"":{""status"":""Active"",""photos"":[""a.jpg"",""b.jpg""],""__t_idx"":0,""__atts"":[250000,3,{""__t_idx"":1,""__atts"":[""Oak St"",""Austin""]}]}},
 jsonAccessLevelData:{""__att_names"":[[""level""],[""region""]],""__types"":[""redfin.search.data.AccessLevelWrapper"",""redfin.search.data.MarketAccessLevel""],
 ""__root"":{""status"":""Hidden"",""viewer"":""public"",""market"":{""__t_idx"":1,""__atts"":[5]},""__t_idx"":0,""__atts"":[2]}}});dojo.getObject(""x"");</script></html>";

        DataTable t = RedfinParser.Get(html);

        Assert.Equal("fields", t.TableName);
        // The first three rows do not appear in the page. BasicDetail takes plain properties from
        // both roots, keeping the model's Active over the later Hidden. Arrays are numbered from
        // 1, positional attributes get a path of parent names and the bracketed type, and the
        // access-level attributes give no rows.
        Assert.Equal(new[] {
                "jsonpost.Heating=\"Forced Air\",\"Gas\"", "jsonpost.Heating & Cooling(2)=\"Central Air\"", "jsonpost.Garage Spaces=\"2\"",
                "BasicDetail.status=Active", "BasicDetail.viewer=public", ".photos.1=a.jpg", ".photos.2=b.jpg",
                ".[redfin.Home].price=250000", ".[redfin.Home].beds=3",
                ".address.[redfin.Address].street=Oak St", ".address.[redfin.Address].city=Austin" },
            t.Rows.Cast<DataRow>().Select(r => r["field"] + "=" + r["value"]).ToArray());
        // Empty input gives null rather than an empty table.
        Assert.Null(RedfinParser.Get(""));
    }

    [Fact]
    public void TruliaSourceGetsTransferLinks()
    {
        const string html = @"<html><body><h1>Home</h1>
<a href=""http://www.trulia.com/transfer.php?url=http://agent.example/one"">Agent One</a>
<a class=""x"" href=""/transfer.php?url=http://agent.example/two"">Agent Two</a></body></html>";
        // Each link adds its text and the url parameter of its transfer href, each on a
        // CRLF-terminated line; absolute and relative hrefs both count.
        const string expected = "Agent One\r\nhttp://agent.example/one\r\nAgent Two\r\nhttp://agent.example/two\r\n";

        // One pass with a Source row and one without shows that a missing Source row is added; a
        // fresh table each pass keeps the results apart.
        foreach (bool hasSource in new[] { true, false })
        {
            var t = new DataTable("Fields");
            t.Columns.Add("Field");
            t.Columns.Add("Value");
            t.Columns.Add("Formula");
            t.Rows.Add("Title", "", "xpath: //h1");
            if (hasSource)
                t.Rows.Add("Source", "", "");

            // The domain selects Trulia handling, and the Title row's xpath formula fills its
            // value from the h1.
            new Parser(html).ProcessDoc(t, html, "www.trulia.com");

            Assert.Equal("Home\r\n", t.Rows[0]["Value"]);
            // Single also fails if a Source row was added twice.
            Assert.Equal(expected, t.Select("Field='Source'").Single()["Value"]);
        }
    }
}
