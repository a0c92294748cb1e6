/*
 * Checks how GoogleResult turns a search hit's link, title, cite and snippet into listing fields,
 * with the parsing rule chosen by a handler name. Each test builds a result through one of its
 * constructors. It compares Mlsid, State, Addressnumber, Address and the derived Key against
 * expected values. KeyOf rebuilds that key from the expected parts. Later tests cover realtor
 * status, price and feature fields, the URL-only constructor, and the text and DataTable views of
 * a parsed entry.
 */
using System.Data;
using System.Linq;
using SelnoNia.parsers;
using SelnoNia.Util;
using Xunit;

public class GoogleResultTests
{
    /// <summary>
    /// Joins the parts in state_mls_number order and hashes the text, so TX, 5678901 and 123 hash
    /// "TX_5678901_123"; any other order would make every key assertion below fail.
    /// </summary>
    static string KeyOf(string state, string mls, string number)
    {
        return StatUtil.GetHashCodeInt64(state + "_" + mls + "_" + number).ToString();
    }

    [Theory]
    // The "MLS ID:" label in the snippet; a street number and state at the start of the title.
    [InlineData("pager", "http://www.example.com/homes/1", "123 Oak St, Austin, TX 78701", "www.example.com/homes/1",
        "Nice house. MLS ID: 5678901.", "5678901", "TX", "123", "123 Oak St, Austin")]
    // An unknown handler name parses as pager; the address comes from the second '|' segment.
    [InlineData("unknown", "http://www.example.com/homes/2", "Home for sale | 456 Elm Ave, Dallas, TX", "www.example.com/homes/2",
        "MLS ID: 7654321", "7654321", "TX", "456", "456 Elm Ave, Dallas")]
    // Only the sitter handler reads an "MLS #" number from the snippet.
    [InlineData("sitter", "http://www.example.com/homes/3", "123 Oak St, Austin, TX 78701", "www.example.com/homes/3",
        "Open house Sunday, MLS# 5678901", "5678901", "TX", "123", "123 Oak St, Austin")]
    // Only the trulia handler takes four letters before the number.
    [InlineData("trulia", "http://www.example.com/homes/4", "Listing - 789 Pine Rd, Houston, TX 77001", "www.example.com/homes/4",
        "MLS/ID: ABCD12345", "ABCD12345", "TX", "789", "789 Pine Rd, Houston")]
    // Without a number in the title, the state comes from the cite, the street number and address from the URL.
    [InlineData("research", "http://www.example.com/homes/123-Oak-Street-Austin-tx-78701/mls-5678901", "Great home for sale",
        "example.com/TX/homes", "A quiet street.", "5678901", "TX", "123", "123 Oak Street Austin tx")]
    // A state code inside an upper-case word is not taken for the state.
    [InlineData("pager", "http://www.example.com/homes/5", "123 OAK ST, HOMESTEAD, FL 33030", "www.example.com/homes/5",
        "MLS ID: 5678901", "5678901", "FL", "123", "123 OAK ST, HOMESTEAD")]
    public void HandlerParsesListingAndKey(string handler, string href, string title, string cite, string snip,
        string mls, string state, string number, string address)
    {
        var r = new GoogleResult(href, title, cite, snip, handler);

        Assert.Equal(mls, r.Mlsid);
        Assert.Equal(state, r.State);
        Assert.Equal(number, r.Addressnumber);
        Assert.Equal(address, r.Address);
        // The key is built from the expected values rather than the parsed ones, so a wrong field
        // also fails here.
        Assert.Equal(KeyOf(state, mls, number), r.Key);
    }

    [Fact]
    public void FourArgumentConstructorUsesDefaultParser()
    {
        // The title carries a bold tag; the Title assertion shows the markup is removed, and the
        // key shows street number 123 is still found without a handler name.
        var r = new GoogleResult("http://www.example.com/listing/12", "<b>123</b> Oak St, Austin, TX 78701",
            "www.example.com/listing/12", "MLS ID: 5678901");

        // Domain is only the host of the link, without scheme or path.
        Assert.Equal("www.example.com", r.Domain);
        Assert.Equal("123 Oak St, Austin, TX 78701", r.Title);
        Assert.Equal(KeyOf("TX", "5678901", "123"), r.Key);
    }

    [Theory]
    // The same digits read as MLS number and street number give no key.
    [InlineData("MLS ID: 12345", "12345 Main St, Austin, TX", null)]
    // Dashes are dropped from the MLS number only after that comparison.
    [InlineData("MLS ID: 12-345", "12345 Main St, Austin, TX", "TX_12345_12345")]
    // No street number gives no key.
    [InlineData("MLS ID: 5678901", "Main St home, Austin, TX", null)]
    public void KeyRule(string snip, string title, string keyInput)
    {
        var r = new GoogleResult("http://www.example.com/p", title, "www.example.com/p", snip, "pager");

        // A null keyInput means no key at all. Otherwise the expected key is the hash of that
        // text: in the second row, 12-345 differs from 12345 at the comparison, so a key exists
        // and uses 12345.
        Assert.Equal(keyInput == null ? null : StatUtil.GetHashCodeInt64(keyInput).ToString(), r.Key);
    }

    [Theory]
    [InlineData("<b>Status</b>: Active <b>Price</b>: 250,000 Beds: 3 Size: 1,500 Built: 1999", "Active", "250000")]
    [InlineData("<b>Status</b>: Not for sale", "Not for sale", null)]
    [InlineData("Back on market! <b>Sold for</b>: 199,000", "back on market", "199000")]
    [InlineData("<b>Sold for</b> $310,500", "Sold", "310500")]
    [InlineData("Only $1,000 down, was $12,500", null, null)]
    [InlineData("Asking $2,400,500 today", null, "2400500")]
    public void RealtorReadsStatusAndPrice(string snip, string status, string price)
    {
        // Every snippet starts with the same MLS label, so the key stays fixed and only status and
        // price vary between rows.
        var r = new GoogleResult("http://www.realtor.com/p/1", "123 Oak St, Austin, TX 78701", "www.realtor.com/p/1",
            "MLS ID: 5678901 " + snip, "realtor");

        // Prices come back without commas. The rows with bare dollar amounts show that not every
        // amount in a snippet is taken as the price.
        Assert.Equal(status, r.Status);
        Assert.Equal(price, r.Price);
        Assert.Equal(KeyOf("TX", "5678901", "123"), r.Key);
    }

    [Fact]
    public void RealtorReadsFeatures()
    {
        var r = new GoogleResult("http://www.realtor.com/p/1", "123 Oak St, Austin, TX 78701", "www.realtor.com/p/1",
            "Beds: 3 Size: 1,500 Built: 1999", "realtor");

        // SqFt keeps its comma, unlike Price, and Size stays null although the snippet has a Size
        // label, because that label fills SqFt.
        Assert.Equal("3", r.Beds);
        Assert.Equal("1,500", r.SqFt);
        Assert.Equal("1999", r.Built);
        Assert.Null(r.Size);
    }

    [Fact]
    public void AddressOnlyConstructorReadsDetailUrl()
    {
        // With only a URL, every field comes from the detail path. Dashes and underscores become
        // spaces in Address, and the segment starting with M after the zip, cut at its dash,
        // becomes the MLS number.
        var r = new GoogleResult("http://www.realtor.com/realestateandhomes-detail/123-Oak-St_Austin_TX_78701_M12345-67890");

        Assert.Equal("www.realtor.com", r.Domain);
        Assert.Equal("123 Oak St Austin TX 78701 M12345 67890", r.Address);
        Assert.Equal("123", r.Addressnumber);
        Assert.Equal("TX", r.State);
        Assert.Equal("M12345", r.Mlsid);
        Assert.Equal(KeyOf("TX", "M12345", "123"), r.Key);

        // A path outside the detail pattern yields no key.
        Assert.Null(new GoogleResult("http://www.realtor.com/homes/123-Oak-St").Key);
        // An unparseable string still builds a result: ToString shows empty fields after an empty
        // domain, and row 5 of the table, the href row, holds the raw input.
        var bare = new GoogleResult("not a url");
        Assert.Equal(", mls: , state: , address num: , \r\naddress: ", bare.ToString());
        Assert.Equal("not a url", bare.GetDataTable("entry").Rows[5]["value"]);
    }

    [Fact]
    public void ShowsParsedEntry()
    {
        // The link is a redirect wrapper; Href shows that the target is taken from the q parameter
        // and cut at the encoded ampersand.
        var r = new GoogleResult("/url?q=http://www.example.com/homes/1&amp;sa=U", "123 Oak St, Austin, TX 78701",
            "www.example.com/homes/1", "MLS ID: 5678901<br/>Pool", "pager");

        Assert.Equal("http://www.example.com/homes/1", r.Href);
        // ToString puts the domain first and the address on its own line. ToLongString starts with
        // the key, separates labels and values with tabs, and appends the snippet with its br tag
        // turned into a line break.
        Assert.Equal("www.example.com, mls: 5678901, state: TX, address num: 123, \r\naddress: 123 Oak St, Austin", r.ToString());
        Assert.Equal("key: \t" + r.Key + ", \tmls: \t5678901, \tstate: \tTX, \taddress num: \t123\r\naddress: \t123 Oak St, Austin"
            + "\r\nsnippet: \tMLS ID: 5678901\r\nPool", r.ToLongString());
        // HrefKey holds the raw hash of the unwrapped link, while Key holds a string.
        Assert.Equal(StatUtil.GetHashCodeInt64("http://www.example.com/homes/1"), r.HrefKey);

        DataTable t = r.GetDataTable("entry");
        Assert.Equal("entry", t.TableName);
        // The table has one key/value row per field in a fixed order, so a field can be read by
        // row index, as the address-only test does with href.
        Assert.Equal(new[] { "key", "mls", "state", "address num", "address", "href", "snippet" },
            new[] { 0, 1, 2, 3, 4, 5, 6 }.Select(i => (string)t.Rows[i]["key"]).ToArray());
        Assert.Equal("TX", t.Rows[2]["value"]);
        Assert.Equal("MLS ID: 5678901\r\nPool", t.Rows[6]["value"]);
    }
}
