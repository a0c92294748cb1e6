/*
 * Parses one search result (its link, title, cite text and snippet) into listing fields: an
 * identifier, a two-letter state code, a street number and a street address, and on one path also
 * status, price, beds, size and year built. A constructor picks one of five extract methods by a
 * handler string. Each cleans the inputs, then runs the steps in broadly the same order:
 * identifier first, then street number and state from the title, then state fallbacks from cite,
 * href and title, then href-based street number and pattern-based address, which both need the
 * identifier found earlier. When state, identifier and street number are all present and the
 * identifier differs from the number, the three are joined with underscores and hashed by
 * StatUtil.GetHashCodeInt64 into Key; otherwise a diagnostic line goes to Debug output. A
 * one-argument constructor instead reads the fields straight out of a single detail-page URL, and
 * the remaining members format the fields as text or as a two-column DataTable.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Data;
using SelnoNia.Util;
using System.Diagnostics;

namespace SelnoNia.parsers
{
    /// <summary>
    /// All parsed values live as mutable state on the instance, and each extract method writes
    /// properties that its own later steps read back, so the steps inside a method depend on their
    /// order.
    /// </summary>
    public class GoogleResult
    {

        /// <summary>
        /// Up to two letters, then 5 to 11 digits or hyphens, captured as group 1; for 'MLS ID:
        /// AB12345' the capture is 'AB12345'. Every use puts a context prefix such as 'MLS ?#? ?',
        /// 'mls.?' or '/' in front and reads Groups[1]. Only ExtractValuesResearch reads this
        /// field; the other extract methods declare a local of the same name that hides it.
        /// </summary>
        private static string mlspattern = "([A-Za-z]{0,2}[\\d-]{5,11})";
        /// <summary>
        /// Used inside "\\b" + statespattern + "\\b" and "_" + statespattern + "_". The
        /// alternatives are wrapped in a group, so the text around them applies to every code.
        /// </summary>
        private static string statespattern = "(AL|AK|AS|AZ|AR|CA|CO|CT|DE|DC|FM|FL|GA|GU|HI|ID|IL|IN|IA|KS|KY|LA|ME|MH|MD|MA|MI|MN|MS|MO|MT|NE|NV|NH|NJ|NM|NY|NC|ND|MP|OH|OK|OR|PW|PA|PR|RI|SC|SD|TN|TX|UT|VT|VI|VA|WA|WV|WI|WY)";
        /// <summary>
        /// Matches 1 to 5 digits, 3 to 15 non-digits, one street or unit word from the list, an
        /// optional comma, and 3 to 15 characters that are not digits, commas or slashes. Callers
        /// pass IgnoreCase, so 'Rd' matches RD. In '12 Oak Rd, Town' the greedy middle part backs
        /// off until 'RD' fits, and the whole text is the match. Only ExtractValuesResearch reads
        /// this field.
        /// </summary>
        private static string addresspattern = "\\d{1,5}[^\\d]{3,15}(APARTMENT|APT|BASEMENT|BSMT|BUILDING|BLDG|DEPARTMENT|DEPT|FLOOR|FRONT|FRNT|HANGAR|NGR|LOBBY|BBY|LOT|LOT|LOWER|LOWR|OFFICE|OFC|PENTHOUSE|PIER|PIER|REAR|REAR|ROOM|RM|SIDE|SIDE|SLIP|SLIP|SPACE|SPC|STOP|STOP|SUITE|STE|TRAILER|TRLR|UNIT|UNIT|UPPER|UPPR|ALLEY|ALLEE|ALY|ALLY|ALY|ANNEX|ANEX|ANX|ARCADE|ARC|AVENUE|AV|AVE|AVEN|BAYOO|BYU|BAYOU|BYU|BEACH|BCH|BEND|BND|BLUFF|BLF|BLUF|BLUFFS|BLFS|BOTTOM|BOT|BTM|BOTTM|BOULEVARD|BLVD|BOUL|BLVD|BOULV|BRANCH|BRANCH|BRNCH|BR|BRIDGE|BRDGE|BRG|BROOK|BRK|BROOKS|BRKS|BURG|BURGS|BGS|BYPASS|BYP|BYPA|BYPAS|BYPASS|BYPS|CAMP|CAMP|CMP|CAMP|CANYON|CANYN|CYN|CNYN|CYN|CAPE|CPE|CAUSEWAY|CSWY|CENTER|CEN|CTR|CENT|CENTR|CENTRE|CNTR|CTR|CENTERS|CTRS|CIRCLE|CIR|CIRC|CIRCL|CRCL|CIR|CRCLE|CIRCLES|CIRS|CLIFF|CLF|CLIFFS|CLFS|CLUB|CLB|COMMON|CMN|CORNER|COR|CORNERS|CORS|COURSE|CRSE|COURT|CRT|COURTS|CTS|COVE|COVES|CVS|CREEK|CRK|CRESCENT|CRECENT|CRES|CRSCNT|CRSNT|CRST|CROSSING|XING|CRSSING|CRSSNG|CROSSROAD|XRD|CURVE|CURV|DALE|DAM|DIVIDE|DIV|DVD|DRIVE|DRIV|DR|DRV|DRIVES|DRS|EST|ESTATES|ESTS|EXPRESSWAY|EXP|EXPY|EXPR|EXPRESS|EXPW|EXTENSION|EXT|EXTN|EXTNSN|EXTENSIONS|EXTENSIONS|EXTS|FALL|FALLS|FLS|FERRY|FRY|FRRY|FIELD|FLD|FIELDS|FLDS|FLAT|FLT|FLATS|FLTS|FORD|FRD|FORDS|FRDS|FOREST|FRST|FORGE|FORG|FRG|FORGES|FRGS|FORK|FRK|FORKS|FRKS|FORT|FRT|FREEWAY|FWY|FREEWY|FRWAY|FRWY|GARDEN|GDN|GARDN|GRDN|GARDENS|GDNS|GATEWAY|GTWY|GTWAY|GTWY|GLEN|GLN|GLN|GLENS|GLNS|GREEN|GRN|GREENS|GRNS|GROVE|GROV|GRV|GROVES|GRVS|HARBOR|HARB|HBR|HARBR|HARBORS|HBRS|HAVEN|HVN|HAVN|HEIGHTS|HEIGHT|HTS|HIGHWAY|HWY|HIGHWY|HIWAY|HIWY|HWAY|HILL|HILLS|HLS|HOLLOW|HLLW|HOLW|HOLLOWS|HOLW|HOLWS|INLET|INLT|ISLAND|ISLND|ISLANDS|ISS|ISLNDS|ISLE|ISLES|JUNCTION|JCT|JCTION|JCTN|JUNCTIONS|JCTNS|JCTS|KEYS|KYS|KNOLL|KNL|KNOL|KNOLLS|KNLS|LAKE|LK|LAKES|LKS|LAND|LANDING|LNDG|LNDNG|LAN|LN|LANE|LANES|LIGHT|LGT|LIGHTS|LGTS|LOAF|LOCK|LCK|LOCKS|LCKS|LODGE|LDG|LDGE|LODG|LOOP|LOOPS|MALL|MANOR|MNR|MANORS|MNRS|MANORS|MNRS|MEADOW|MDW|MEADOWS|MDWS|MEDOWS|MEWS|MILL|MILLS|MLS|MISSION|MISSN|MSSN|MOTORWAY|MTWY|MOUNT|MNT|MT|MOUNTAIN|MNTAIN|MTN|MNTN|MOUNTIN|MTIN|MOUNTAINS|MNTNS|MTNS|NECK|NCK|ORCHARD|ORCH|ORCHRD|OVAL|OVL|OVERPASS|OPAS|PARK|PRK|PARKS|PARKWAY|PKWY|PARKWY|PKWAY|PKY|PARKWAYS|PKWYS|PKWY|PASS|PASSAGE|PSGE|PATH|PATHS|PIKE|PIKES|PINE|PNE|PINES|PNES|PLACE|PLAIN|PLN|PLAINS|PLAINES|PLNS|PLAZA|PLZ|PLZA|POINT|PT|POINTS|PTS|PORT|PRT|PORTS|PRTS|PORTS|PRTS|PRTS|PRAIRIE|PRARIE|PRR|RADIAL|RAD|RADL|RADIEL|RADIAL|RAMP|RANCH|RNCH|RANCHES|RNCHS|RAPID|RPD|RAPIDS|RPDS|RPDS|REST|RST|RIDGE|RDG|RDGE|RIDGES|RDGS|RIVER|RIV|RIVR|RVR|ROAD|RD|ROADS|RDS|ROUTE|RTE|ROW|ROW|RUE|RUN|SHOAL|SHL|SHOALS|SHLS|SHORE|SHOAR|SHR|SHORES|SHRS|SKYWAY|SKWY|SPRING|SPG|SPNG|SPRNG|SPRINGS|SPGS|SPNGS|SPRNGS|SPUR|SPURS|SQUARE|SQ|SQR|SQRE|SQUARE|SQU|SQUARES|SQRS|SQS|STATION|STA|STATN|STN|STRAVENUE|STRA|STRAV|STRAVE|STRAVEN|STRAVN|STRVN|STRVNUE|STREAM|STRM|STREME|STRM|STREET|ST|STR|STRT|STREETS|STREETS|STS|SUMMIT|SMT|SUMIT|TERRACE|TER|TERR|THROUGHWAY|TRWY|TRACE|TRCE|TRACES|TRACK|TRAK|TRACKS|TRK|TRKS|TRAFFICWAY|TRFY|TRAIL|TRL|TRAILS|TRLS|TRL|TUNNEL|TUNEL|TUNL|TUNLS|TUNNELS|TURNPIKE|TPK|TPKE|TRNPK|TRPK|TURNPK|UNDERPASS|UPAS|UNION|UNIONS|UNS|VALLEY|VLY|VALLY|VLLY|VALLEYS|VLYS|VIADUCT|VDCT|VIA|VIADCT|VIA|VIEW|VIEWS|VWS|VILLAGE|VILL|VLG|VILLAG|VILLG|VILLIAGE|VILLAGES|VLGS|VILLE|VISTA|VIS|VIST|VISTA|VST|VSTA|VIS|WALK|WALKS|WALL|WAY|WY|WAYS|WELL|WELLS|WLS),?[^\\d,/]{3,15}";


        /// <summary>
        /// Href, Title, Cite and Snip hold the cleaned inputs. The extract methods may overwrite
        /// Title with a shorter piece when the address sits after a '|' or '-' separator, and later
        /// steps then read that piece.
        /// </summary>
        public string Href { get { return _href; } set { _href = value; } }
        private string _href;
        public string Title { get { return _title; } set { _title = value; } }
        private string _title;
        /// <summary>
        /// Cite has its bold tags removed but keeps page extensions; the extension-free form exists
        /// only as a local inside each extract method.
        /// </summary>
        public string Cite { get { return _cite; } set { _cite = value; } }
        private string _cite;
        /// <summary>
        /// Snip keeps its '&lt;br&gt;' variants; only the temporary copies built for 'MLS ID:'
        /// matching drop them, and ToLongString and GetDataTable turn '&lt;br/&gt;' and
        /// '&lt;br&gt;' into line breaks.
        /// </summary>
        public string Snip { get { return _snip; } set { _snip = value; } }
        private string _snip;
        /// <summary>
        /// Backing fields for the parsed values. The default constructor sets _addressnumber and
        /// _address to empty through their properties, while _mlsid, _state and _key start null.
        /// </summary>
        private string _mlsid;
        private string _key;
        private string _addressnumber;
        private string _address;
        private string _state;
        private string _domain;



        /// <summary>
        /// Status, Price, Beds, SqFt and Built are filled only by ExtractValuesRealtor. No method
        /// here assigns Size.
        /// </summary>
        public string Status { get; set; }
        public string Price { get; set; }
        public string Beds { get; set; }
        public string Size { get; set; }
        public string SqFt { get; set; }
        public string Built { get; set; }

        public string Domain
        {
            get { return _domain; }
            set { _domain = value; }
        }

        /// <summary>
        /// Two-letter code from statespattern. It is uppercase when it comes from the whole-word
        /// matches, and may be lowercase when it comes from the '_xx_' or '-xx-' fallbacks, which
        /// use IgnoreCase.
        /// </summary>
        public string State
        {
            get { return _state; }
            set { _state = value; }
        }

        public string Address
        {
            get { return _address; }
            set { _address = value; }
        }

        /// <summary>
        /// Holds digits only when set by the title or href steps, at most five of them, e.g. '45'.
        /// </summary>
        public string Addressnumber
        {
            get { return _addressnumber; }
            set { _addressnumber = value; }
        }

        /// <summary>
        /// String form of the StatUtil.GetHashCodeInt64 result for State_Mlsid_Addressnumber. Only
        /// the completeness branch of each extract method and the one-argument constructor assign
        /// it.
        /// </summary>
        public string Key
        {
            get { return _key; }
            set { _key = value; }
        }

        /// <summary>
        /// May contain hyphens until a key is built; then '12-345' is rewritten to '12345' on this
        /// property as well.
        /// </summary>
        public string Mlsid
        {
            get { return _mlsid; }
            set { _mlsid = value; }
        }
/// <summary>
/// Fills the fields from one result using the static patterns. Identifier sources are tried in a
/// fixed order and the first match wins: the snippet's 'MLS ID:' label, an 'MLS #' in the title,
/// 'mls' in the href, an identifier ending the cite after '/' or '-', 'mls…_' in the cite, then
/// href segments at the end of the URL, between slashes, or before a hyphen. Later steps reuse
/// Title, Mlsid and State exactly as earlier steps left them.
/// </summary>
public void ExtractValuesResearch(string href,string title,string cite,string snip)
        {

            // Removes the '/url?q=' wrapper and keeps the text before the first '&amp;', so any
            // later '&amp;'-separated parameters are dropped: '/url?q=X&amp;sa=U' becomes 'X'.
            this.Href = href.Replace("/url?q=", "").Split(new string[] { "&amp;" }, StringSplitOptions.None)[0];
            // '<b>...</b>' is removed before the single tags. If the single tags went first, a
            // bare '...' would be left in the text.
            this.Title = title.Replace("<b>...</b>","").Replace("<b>","").Replace("</b>","");
            this.Cite = cite.Replace("<b>...</b>","").Replace("<b>","").Replace("</b>","");
            this.Snip = snip.Replace("<b>...</b>","").Replace("<b>","").Replace("</b>","");

            Uri uri;
            Uri.TryCreate(this.Href, UriKind.Absolute, out uri);
            // Domain is the host only; path, scheme and query are not part of it.
            this.Domain = uri.Host;

            // Only this local cite loses page extensions, and it still holds any '<b>' tags
            // because it comes from the parameter, not from Cite. The '$'-anchored cite checks
            // below read it, so a cite ending '/1234567.html' ends in '1234567'. '.html' is
            // stripped before '.htm', and '.aspx' before '.asp'; the other order would leave a
            // trailing 'l' or 'x'.
            cite = cite.Replace(".html", "").Replace(".htm", "").Replace(".aspx", "").Replace(".asp", "").Replace(".php", "").Trim();



            // The snippet copy has its breaks removed, doubled spaces collapsed and 'MLS. MLS'
            // merged before matching. 'MLS.?.?ID.?.?:' allows up to two characters between MLS, ID
            // and the colon, then up to four characters that are neither digits nor letters;
            // IgnoreCase widens [A-Z] to both cases. For 'MLS ID #: 1234567' the capture is
            // '1234567'.
            if (Regex.IsMatch(this.Snip.Replace("<br>", "").Replace("<br/>", "").Replace("<br />", "").Replace("  ", " ").Replace("MLS. MLS", "MLS"), "MLS.?.?ID.?.?:[^\\dA-Z]{0,4}" + mlspattern, RegexOptions.IgnoreCase))
                this.Mlsid = Regex.Match(this.Snip.Replace("<br>", "").Replace("<br/>", "").Replace("<br />", "").Replace("  ", " ").Replace("MLS. MLS", "MLS"),
                                         "MLS.?.?ID.?.?:[^\\dA-Z]{0,4}" + mlspattern, RegexOptions.IgnoreCase).Groups[1].Captures[0].Value;
            else if (Regex.IsMatch(this.Title, "MLS ?#? ?" + mlspattern, RegexOptions.IgnoreCase))
                this.Mlsid = Regex.Match(this.Title, "MLS ?#? ?" + mlspattern, RegexOptions.IgnoreCase).Groups[1].Captures[0].Value;
            else if (Regex.IsMatch(this.Href, "mls.?" + mlspattern, RegexOptions.IgnoreCase))
                this.Mlsid = Regex.Match(this.Href, "mls.?" + mlspattern, RegexOptions.IgnoreCase).Groups[1].Captures[0].Value;
            else if (Regex.IsMatch(cite, "/" + mlspattern + "$"))
                this.Mlsid = Regex.Match(cite, "/" + mlspattern + "$").Groups[1].Captures[0].Value;
            else if (Regex.IsMatch(cite, "-" + mlspattern + "$"))
                this.Mlsid = Regex.Match(cite, "-" + mlspattern + "$").Groups[1].Captures[0].Value;
            else if (Regex.IsMatch(this.Cite, "mls.?" + mlspattern + "_", RegexOptions.IgnoreCase))
                this.Mlsid = Regex.Match(this.Cite, "mls.?" + mlspattern + "_", RegexOptions.IgnoreCase).Groups[1].Captures[0].Value;
            else if (Regex.IsMatch(this.Href, "/" + mlspattern + "$"))
                this.Mlsid = Regex.Match(this.Href, "/" + mlspattern + "$").Groups[1].Captures[0].Value;
            else if (Regex.IsMatch(this.Href, "/" + mlspattern + "/"))
                this.Mlsid = Regex.Match(this.Href, "/" + mlspattern + "/").Groups[1].Captures[0].Value;
            else if (Regex.IsMatch(this.Href, "/" + mlspattern + "-"))
                this.Mlsid = Regex.Match(this.Href, "/" + mlspattern + "-").Groups[1].Captures[0].Value;


            // A title opening with 1 to 5 digits is treated as an address line. Those digits
            // become Addressnumber. If an uppercase two-letter code appears as a whole word, it
            // becomes State and the text before it becomes Address: '12 Oak Rd, Town, TX 75001'
            // gives '12', 'TX' and '12 Oak Rd, Town'. The state match here is case-sensitive,
            // unlike the cite and href fallbacks below.
            if (Regex.IsMatch(this.Title, "^(\\d{1,5})"))
            {

                // A title starting '123456' yields '12345', because the pattern only anchors the
                // start and needs no non-digit after the five digits.
                this.Addressnumber = Regex.Match(this.Title, "^(\\d{1,5})", RegexOptions.IgnoreCase).Groups[1].Captures[0].Value;
                if (Regex.IsMatch(this.Title, "\\b" + statespattern + "\\b"))
                {
                    this.State = Regex.Match(this.Title, "\\b" + statespattern + "\\b").Value;
                    // Element 0 of Regex.Split is the text before the first code. Trimming spaces
                    // and then commas removes the ', ' in front of the state. A capitalised word
                    // such as 'IN' earlier in the title would be taken as the state, and the split
                    // would happen there.
                    this.Address = Regex.Split(this.Title, "\\b" + statespattern + "\\b")[0].Trim().Trim(new Char[] { ',' });
                }
            }
            else
            {
                // Next the second '|'-separated piece is tried; Contains guarantees index 1
                // exists. 'Homes | 12 Oak Rd, Town, TX' turns Title into '12 Oak Rd, Town, TX',
                // which is then parsed like a leading-digit title. Title stays shortened, so the
                // later fallbacks see only that piece.
                if (this.Title.Contains("|") && Regex.IsMatch(this.Title.Split('|')[1].Trim(), "^(\\d{1,5})"))
                {
                    this.Title = this.Title.Split('|')[1].Trim();

                    this.Addressnumber = Regex.Match(this.Title, "^(\\d{1,5})", RegexOptions.IgnoreCase).Groups[1].Captures[0].Value;
                    if (Regex.IsMatch(this.Title, "\\b" + statespattern + "\\b"))
                    {
                        this.State = Regex.Match(this.Title, "\\b" + statespattern + "\\b").Value;
                        this.Address = Regex.Split(this.Title, "\\b" + statespattern + "\\b")[0].Trim().Trim(new Char[] { ',' });
                    }
                }
                else if (this.Title.Contains("-") && Regex.IsMatch(this.Title.Split('-')[1].Trim(), "^(\\d{1,5})"))
                {
                    // The second '-'-separated piece is cut at the next hyphen. 'Sale - 12 Oak Rd,
                    // Town TX - Site' leaves Title as '12 Oak Rd, Town TX', and a hyphenated
                    // street number would be cut as well.
                    this.Title = this.Title.Split('-')[1].Trim();
                    this.Addressnumber = Regex.Match(this.Title, "^(\\d{1,5})").Groups[1].Captures[0].Value;
                    if (Regex.IsMatch(this.Title, "\\b" + statespattern + "\\b"))
                    {
                        this.State = Regex.Match(this.Title, "\\b" + statespattern + "\\b").Value;
                        this.Address = Regex.Split(this.Title, "\\b" + statespattern + "\\b")[0].Trim().Trim(new Char[] { ',' });
                    }
                }
                else if (this.Title.Split('-').Count() > 2)
                {
                    // Reached only when the second hyphen piece does not start with digits but
                    // there are at least three pieces; then the third piece is tested. 'Agent -
                    // Homes - 12 Oak Rd TX' gives Addressnumber '12'. Unlike the branches above,
                    // Title is left whole, the state is searched in the whole title, and Address
                    // comes from the third piece only.
                    string possible_address = this.Title.Split('-')[2].Trim();
                    if (Regex.IsMatch(possible_address, "^(\\d{1,5})"))
                    {
                        this.Addressnumber = Regex.Match(possible_address, "^(\\d{1,5})").Value;
                        if (Regex.IsMatch(this.Title, "\\b" + statespattern + "\\b"))
                        {
                            this.State = Regex.Match(this.Title, "\\b" + statespattern + "\\b").Value;
                            this.Address = Regex.Split(possible_address, "\\b" + statespattern + "\\b")[0].Trim().Trim(new Char[] { ',' });
                        }

                    }
                }
            }

            // Each state fallback runs only while State is still empty, in this order: a
            // whole-word uppercase code in Cite, '_xx_' in Cite, '-xx-' in Href, a whole-word
            // uppercase code in Href, then a whole-word code in Title.
            if (String.IsNullOrEmpty(this.State))
            {
                if (Regex.IsMatch(this.Cite, "\\b" + statespattern + "\\b"))
                {
                    this.State = Regex.Match(this.Cite, "\\b" + statespattern + "\\b").Value;
                }
            }

            if (String.IsNullOrEmpty(this.State))
            {
                // '_' is a word character, so 'Town_TX_75001' has no \b around TX and only this
                // check finds it. With IgnoreCase, '_tx_' yields lowercase 'tx', and that text
                // enters the key unchanged.
                if (Regex.IsMatch(this.Cite, "_" + statespattern + "_", RegexOptions.IgnoreCase))
                {
                    this.State = Regex.Match(this.Cite, "_" + statespattern + "_", RegexOptions.IgnoreCase).Value.Trim(new Char[] { '_' });
                }
            }
            if (String.IsNullOrEmpty(this.State))
            {
                // In a path like '/12-Oak-Rd-Town-TX-75001' this gives 'TX' once the surrounding
                // hyphens are trimmed. Lowercase codes between hyphens match too.
                if (Regex.IsMatch(this.Href, "-" + statespattern + "-", RegexOptions.IgnoreCase))
                    this.State = Regex.Match(this.Href, "-" + statespattern + "-", RegexOptions.IgnoreCase).Value.Trim(new Char[] { '-' });
            }

            if (String.IsNullOrEmpty(this.State))
            {

                // A case-sensitive whole-word match anywhere in Href, including host and query,
                // such as a '/TX/' segment.
                if (Regex.IsMatch(this.Href, "\\b" + statespattern + "\\b"))
                {
                    this.State = Regex.Match(this.Href, "\\b" + statespattern + "\\b").Value;
                }
            }
            if (String.IsNullOrEmpty(this.State))
            {
                // The last resort reads Title, which may already be shortened by the '|' or '-'
                // branch above.
                if (Regex.IsMatch(this.Title, "\\b" + statespattern + "\\b"))
                {
                    this.State = Regex.Match(this.Title, "\\b" + statespattern + "\\b").Value;
                }
            }

            // Runs only when an identifier was found but no street number. The identifier is
            // removed from Href first, so its digits are not read as the number. '/123-Oak-Rd'
            // gives '/123-', which is trimmed to '123'. '/Lot-45-Oak' gives '/Lot-45-', then
            // 'Lot-45', then '45'.
            if (!String.IsNullOrEmpty(this.Mlsid) && String.IsNullOrEmpty(this.Addressnumber))
            {
                if (Regex.IsMatch(this.Href.Replace(this.Mlsid, ""), "/(Lot-)?\\d{1,5}-"))
                {
                    string a = Regex.Match(this.Href.Replace(this.Mlsid, ""), "/(Lot-)?\\d{1,5}-").Value;
                    a = a.Trim(new Char[] { '-' });
                    this.Addressnumber = a.Trim(new Char[] { '/' });
                    if (this.Addressnumber.StartsWith("Lot-"))
                        this.Addressnumber = this.Addressnumber.Replace("Lot-", "");
                }
            }

            // Runs only with an identifier and a state but no address. Href, title, snippet and
            // cite are tried in that order, each with the identifier removed so its digits cannot
            // start a match. Regex.Match returns an empty Value when nothing fits, so Address ends
            // empty rather than null.
            if (!String.IsNullOrEmpty(this.Mlsid) && !String.IsNullOrEmpty(this.State) && String.IsNullOrEmpty(this.Address))
            {
                this.Address = Regex.Match(this.Href.Replace(this.Mlsid, ""), addresspattern, RegexOptions.IgnoreCase).Value;
                if (String.IsNullOrEmpty(this.Address))
                    this.Address = Regex.Match(this.Title.Replace(this.Mlsid, ""), addresspattern, RegexOptions.IgnoreCase).Value;
                if (String.IsNullOrEmpty(this.Address))
                    this.Address = Regex.Match(this.Snip.Replace(this.Mlsid, ""), addresspattern, RegexOptions.IgnoreCase).Value;
                if (String.IsNullOrEmpty(this.Address))
                    this.Address = Regex.Match(this.Cite.Replace(this.Mlsid, ""), addresspattern, RegexOptions.IgnoreCase).Value;

                // Hyphens and then slashes are trimmed from the ends, and inner hyphens become
                // spaces. From '/12-Oak-Rd-Town-TX-75001' the match is '12-Oak-Rd-Town-TX-',
                // because the tail stops at the digits, and it becomes '12 Oak Rd Town TX'.
                string a = this.Address.Trim(new Char[] { '-' });
                this.Address = a.Trim(new Char[] { '/' }).Replace("-", " ");
            }



            // A key needs State, Mlsid and Addressnumber, and Mlsid must differ from
            // Addressnumber, which rejects results where one value was read for both. Hyphens
            // leave Mlsid only after that comparison: State 'TX', Mlsid '12-345' and number '45'
            // give the text 'TX_12345_45', whose hash is stored as a string.
            if (!String.IsNullOrEmpty(this.State) && !String.IsNullOrEmpty(this.Mlsid) && !String.IsNullOrEmpty(this.Addressnumber) && this.Mlsid != this.Addressnumber)
            {
                this.Mlsid = this.Mlsid.Replace("-", "");

                this.Key = StatUtil.GetHashCodeInt64(this.State + "_" + this.Mlsid + "_" + this.Addressnumber).ToString();
            }
            else 
            {
                // An incomplete result writes one line to Debug output, unless the host is one of
                // the three listed or the raw title argument contains 'Unaddressed' or 'Address
                // Not'. Debug.WriteLine calls are compiled only when DEBUG is defined. Key is not
                // assigned on this path.
                if (Domain != "www.yellowkeyrealty.com" && Domain != "my.swtexas.com" && !title.Contains("Unaddressed")
                    && !title.Contains("Address Not") && Domain != "www.news10.net")
                    Debug.WriteLine("###ERROR Incomplete snip: state: " + this.State + ", mls: " + this.Mlsid + " addr: " + this.Addressnumber + " address: " + this.Address);
            }
        }


        /// <summary>
        /// Follows the same steps as ExtractValuesResearch, except that the identifier is looked
        /// for only in the snippet and the title, the snippet copy also has '/' turned into a
        /// space, and a snippet showing an empty MLS/ID entry stops the method early.
        /// </summary>
        public void ExtractValuesTrulia(string href, string title, string cite, string snip)
        {

            this.Href = href.Replace("/url?q=", "").Split(new string[] { "&amp;" }, StringSplitOptions.None)[0];
            this.Title = title.Replace("<b>...</b>", "").Replace("<b>", "").Replace("</b>", "");
            this.Cite = cite.Replace("<b>...</b>", "").Replace("<b>", "").Replace("</b>", "");
            this.Snip = snip.Replace("<b>...</b>", "").Replace("<b>", "").Replace("</b>", "");

            Uri uri;
            Uri.TryCreate(this.Href, UriKind.Absolute, out uri);
            this.Domain = uri.Host;

            cite = cite.Replace(".html", "").Replace(".htm", "").Replace(".aspx", "").Replace(".asp", "").Replace(".php", "").Trim();


            // Hides the static mlspattern inside this method and allows up to four leading
            // letters, so 'ABCD12345' is captured whole where the static form would skip the first
            // two letters.
            string mlspattern = "([A-Za-z]{0,4}[\\d-]{5,11})";
            // Local street-address pattern read by the address fallback below instead of the
            // static addresspattern.
            string address_pattern = "\\d{1,5}[^\\d]{3,15}(APARTMENT|APT|BASEMENT|BSMT|BUILDING|BLDG|DEPARTMENT|DEPT|FLOOR|FRONT|FRNT|HANGAR|NGR|LOBBY|BBY|LOT|LOT|LOWER|LOWR|OFFICE|OFC|PENTHOUSE|PIER|PIER|REAR|REAR|ROOM|RM|SIDE|SIDE|SLIP|SLIP|SPACE|SPC|STOP|STOP|SUITE|STE|TRAILER|TRLR|UNIT|UNIT|UPPER|UPPR|ALLEY|ALLEE|ALY|ALLY|ALY|ANNEX|ANEX|ANX|ARCADE|ARC|AVENUE|AV|AVE|AVEN|BAYOO|BYU|BAYOU|BYU|BEACH|BCH|BEND|BND|BLUFF|BLF|BLUF|BLUFFS|BLFS|BOTTOM|BOT|BTM|BOTTM|BOULEVARD|BLVD|BOUL|BLVD|BOULV|BRANCH|BRANCH|BRNCH|BR|BRIDGE|BRDGE|BRG|BROOK|BRK|BROOKS|BRKS|BURG|BURGS|BGS|BYPASS|BYP|BYPA|BYPAS|BYPASS|BYPS|CAMP|CAMP|CMP|CAMP|CANYON|CANYN|CYN|CNYN|CYN|CAPE|CPE|CAUSEWAY|CSWY|CENTER|CEN|CTR|CENT|CENTR|CENTRE|CNTR|CTR|CENTERS|CTRS|CIRCLE|CIR|CIRC|CIRCL|CRCL|CIR|CRCLE|CIRCLES|CIRS|CLIFF|CLF|CLIFFS|CLFS|CLUB|CLB|COMMON|CMN|CORNER|COR|CORNERS|CORS|COURSE|CRSE|COURT|CRT|COURTS|CTS|COVE|COVES|CVS|CREEK|CRK|CRESCENT|CRECENT|CRES|CRSCNT|CRSNT|CRST|CROSSING|XING|CRSSING|CRSSNG|CROSSROAD|XRD|CURVE|CURV|DALE|DAM|DIVIDE|DIV|DVD|DRIVE|DRIV|DR|DRV|DRIVES|DRS|EST|ESTATES|ESTS|EXPRESSWAY|EXP|EXPY|EXPR|EXPRESS|EXPW|EXTENSION|EXT|EXTN|EXTNSN|EXTENSIONS|EXTENSIONS|EXTS|FALL|FALLS|FLS|FERRY|FRY|FRRY|FIELD|FLD|FIELDS|FLDS|FLAT|FLT|FLATS|FLTS|FORD|FRD|FORDS|FRDS|FOREST|FRST|FORGE|FORG|FRG|FORGES|FRGS|FORK|FRK|FORKS|FRKS|FORT|FRT|FREEWAY|FWY|FREEWY|FRWAY|FRWY|GARDEN|GDN|GARDN|GRDN|GARDENS|GDNS|GATEWAY|GTWY|GTWAY|GTWY|GLEN|GLN|GLN|GLENS|GLNS|GREEN|GRN|GREENS|GRNS|GROVE|GROV|GRV|GROVES|GRVS|HARBOR|HARB|HBR|HARBR|HARBORS|HBRS|HAVEN|HVN|HAVN|HEIGHTS|HEIGHT|HTS|HIGHWAY|HWY|HIGHWY|HIWAY|HIWY|HWAY|HILL|HILLS|HLS|HOLLOW|HLLW|HOLW|HOLLOWS|HOLW|HOLWS|INLET|INLT|ISLAND|ISLND|ISLANDS|ISS|ISLNDS|ISLE|ISLES|JUNCTION|JCT|JCTION|JCTN|JUNCTIONS|JCTNS|JCTS|KEYS|KYS|KNOLL|KNL|KNOL|KNOLLS|KNLS|LAKE|LK|LAKES|LKS|LAND|LANDING|LNDG|LNDNG|LAN|LN|LANE|LANES|LIGHT|LGT|LIGHTS|LGTS|LOAF|LOCK|LCK|LOCKS|LCKS|LODGE|LDG|LDGE|LODG|LOOP|LOOPS|MALL|MANOR|MNR|MANORS|MNRS|MANORS|MNRS|MEADOW|MDW|MEADOWS|MDWS|MEDOWS|MEWS|MILL|MILLS|MLS|MISSION|MISSN|MSSN|MOTORWAY|MTWY|MOUNT|MNT|MT|MOUNTAIN|MNTAIN|MTN|MNTN|MOUNTIN|MTIN|MOUNTAINS|MNTNS|MTNS|NECK|NCK|ORCHARD|ORCH|ORCHRD|OVAL|OVL|OVERPASS|OPAS|PARK|PRK|PARKS|PARKWAY|PKWY|PARKWY|PKWAY|PKY|PARKWAYS|PKWYS|PKWY|PASS|PASSAGE|PSGE|PATH|PATHS|PIKE|PIKES|PINE|PNE|PINES|PNES|PLACE|PLAIN|PLN|PLAINS|PLAINES|PLNS|PLAZA|PLZ|PLZA|POINT|PT|POINTS|PTS|PORT|PRT|PORTS|PRTS|PORTS|PRTS|PRTS|PRAIRIE|PRARIE|PRR|RADIAL|RAD|RADL|RADIEL|RADIAL|RAMP|RANCH|RNCH|RANCHES|RNCHS|RAPID|RPD|RAPIDS|RPDS|RPDS|REST|RST|RIDGE|RDG|RDGE|RIDGES|RDGS|RIVER|RIV|RIVR|RVR|ROAD|RD|ROADS|RDS|ROUTE|RTE|ROW|ROW|RUE|RUN|SHOAL|SHL|SHOALS|SHLS|SHORE|SHOAR|SHR|SHORES|SHRS|SKYWAY|SKWY|SPRING|SPG|SPNG|SPRNG|SPRINGS|SPGS|SPNGS|SPRNGS|SPUR|SPURS|SQUARE|SQ|SQR|SQRE|SQUARE|SQU|SQUARES|SQRS|SQS|STATION|STA|STATN|STN|STRAVENUE|STRA|STRAV|STRAVE|STRAVEN|STRAVN|STRVN|STRVNUE|STREAM|STRM|STREME|STRM|STREET|ST|STR|STRT|STREETS|STREETS|STS|SUMMIT|SMT|SUMIT|TERRACE|TER|TERR|THROUGHWAY|TRWY|TRACE|TRCE|TRACES|TRACK|TRAK|TRACKS|TRK|TRKS|TRAFFICWAY|TRFY|TRAIL|TRL|TRAILS|TRLS|TRL|TUNNEL|TUNEL|TUNL|TUNLS|TUNNELS|TURNPIKE|TPK|TPKE|TRNPK|TRPK|TURNPK|UNDERPASS|UPAS|UNION|UNIONS|UNS|VALLEY|VLY|VALLY|VLLY|VALLEYS|VLYS|VIADUCT|VDCT|VIA|VIADCT|VIA|VIEW|VIEWS|VWS|VILLAGE|VILL|VLG|VILLAG|VILLG|VILLIAGE|VILLAGES|VLGS|VILLE|VISTA|VIS|VIST|VISTA|VST|VSTA|VIS|WALK|WALKS|WALL|WAY|WY|WAYS|WELL|WELLS|WLS),?[^\\d,/]{3,15}";



            // A snippet containing 'MLS/ID: —.' makes the method return at the next check. That
            // happens after the cleaned inputs and Domain are set but before any title, state,
            // address or key work, so Key stays unassigned and no diagnostic is written.
            if (Regex.IsMatch(this.Snip.Replace("<br>", "").Replace("<br/>", "").Replace("<br />", "").Replace("/"," ").Replace("  ", " ").Replace("MLS. MLS", "MLS"),
                "MLS.?.?ID.?.?:[^\\dA-Z]{0,4}" + mlspattern, RegexOptions.IgnoreCase))
                this.Mlsid = Regex.Match(this.Snip.Replace("<br>", "").Replace("<br/>", "").Replace("<br />", "").Replace("/"," ").Replace("  ", " ").Replace("MLS. MLS", "MLS"),
                                         "MLS.?.?ID.?.?:[^\\dA-Z]{0,4}" + mlspattern, RegexOptions.IgnoreCase).Groups[1].Captures[0].Value;
            else if (this.Snip.Contains("MLS/ID: —."))
                return;
            else if (Regex.IsMatch(this.Title, "MLS ?#? ?" + mlspattern, RegexOptions.IgnoreCase))
                this.Mlsid = Regex.Match(this.Title, "MLS ?#? ?" + mlspattern, RegexOptions.IgnoreCase).Groups[1].Captures[0].Value;

            // From here on the title, state, street-number and address steps match
            // ExtractValuesResearch, so a change to one copy needs the same change in the others.
            // For example, '4521 Pine Ct Town, WA' gives '4521', 'WA' and '4521 Pine Ct Town'.
            if (Regex.IsMatch(this.Title, "^(\\d{1,5})"))
            {

                this.Addressnumber = Regex.Match(this.Title, "^(\\d{1,5})", RegexOptions.IgnoreCase).Groups[1].Captures[0].Value;
                if (Regex.IsMatch(this.Title, "\\b" + statespattern + "\\b"))
                {
                    this.State = Regex.Match(this.Title, "\\b" + statespattern + "\\b").Value;
                    this.Address = Regex.Split(this.Title, "\\b" + statespattern + "\\b")[0].Trim().Trim(new Char[] { ',' });
                }
            }
            else
            {
                if (this.Title.Contains("|") && Regex.IsMatch(this.Title.Split('|')[1].Trim(), "^(\\d{1,5})"))
                {
                    this.Title = this.Title.Split('|')[1].Trim();

                    this.Addressnumber = Regex.Match(this.Title, "^(\\d{1,5})", RegexOptions.IgnoreCase).Groups[1].Captures[0].Value;
                    if (Regex.IsMatch(this.Title, "\\b" + statespattern + "\\b"))
                    {
                        this.State = Regex.Match(this.Title, "\\b" + statespattern + "\\b").Value;
                        this.Address = Regex.Split(this.Title, "\\b" + statespattern + "\\b")[0].Trim().Trim(new Char[] { ',' });
                    }
                }
                else if (this.Title.Contains("-") && Regex.IsMatch(this.Title.Split('-')[1].Trim(), "^(\\d{1,5})"))
                {
                    this.Title = this.Title.Split('-')[1].Trim();
                    this.Addressnumber = Regex.Match(this.Title, "^(\\d{1,5})").Groups[1].Captures[0].Value;
                    if (Regex.IsMatch(this.Title, "\\b" + statespattern + "\\b"))
                    {
                        this.State = Regex.Match(this.Title, "\\b" + statespattern + "\\b").Value;
                        this.Address = Regex.Split(this.Title, "\\b" + statespattern + "\\b")[0].Trim().Trim(new Char[] { ',' });
                    }
                }
                else if (this.Title.Split('-').Count() > 2)
                {
                    string possible_address = this.Title.Split('-')[2].Trim();
                    if (Regex.IsMatch(possible_address, "^(\\d{1,5})"))
                    {
                        this.Addressnumber = Regex.Match(possible_address, "^(\\d{1,5})").Value;
                        if (Regex.IsMatch(this.Title, "\\b" + statespattern + "\\b"))
                        {
                            this.State = Regex.Match(this.Title, "\\b" + statespattern + "\\b").Value;
                            this.Address = Regex.Split(possible_address, "\\b" + statespattern + "\\b")[0].Trim().Trim(new Char[] { ',' });
                        }

                    }
                }
            }

            // State fallbacks read Cite, the bold-stripped property, not the extension-stripped
            // local.
            if (String.IsNullOrEmpty(this.State))
            {
                if (Regex.IsMatch(this.Cite, "\\b" + statespattern + "\\b"))
                {
                    this.State = Regex.Match(this.Cite, "\\b" + statespattern + "\\b").Value;
                }
            }

            if (String.IsNullOrEmpty(this.State))
            {
                if (Regex.IsMatch(this.Cite, "_" + statespattern + "_", RegexOptions.IgnoreCase))
                {
                    this.State = Regex.Match(this.Cite, "_" + statespattern + "_", RegexOptions.IgnoreCase).Value.Trim(new Char[] { '_' });
                }
            }
            if (String.IsNullOrEmpty(this.State))
            {
                if (Regex.IsMatch(this.Href, "-" + statespattern + "-", RegexOptions.IgnoreCase))
                    this.State = Regex.Match(this.Href, "-" + statespattern + "-", RegexOptions.IgnoreCase).Value.Trim(new Char[] { '-' });
            }

            if (String.IsNullOrEmpty(this.State))
            {

                if (Regex.IsMatch(this.Href, "\\b" + statespattern + "\\b"))
                {
                    this.State = Regex.Match(this.Href, "\\b" + statespattern + "\\b").Value;
                }
            }
            if (String.IsNullOrEmpty(this.State))
            {
                if (Regex.IsMatch(this.Title, "\\b" + statespattern + "\\b"))
                {
                    this.State = Regex.Match(this.Title, "\\b" + statespattern + "\\b").Value;
                }
            }

            // The same Lot handling applies here: '/Lot-7-Creek' in the href gives '7' once the
            // identifier text is removed.
            if (!String.IsNullOrEmpty(this.Mlsid) && String.IsNullOrEmpty(this.Addressnumber))
            {
                if (Regex.IsMatch(this.Href.Replace(this.Mlsid, ""), "/(Lot-)?\\d{1,5}-"))
                {
                    string a = Regex.Match(this.Href.Replace(this.Mlsid, ""), "/(Lot-)?\\d{1,5}-").Value;
                    a = a.Trim(new Char[] { '-' });
                    this.Addressnumber = a.Trim(new Char[] { '/' });
                    if (this.Addressnumber.StartsWith("Lot-"))
                        this.Addressnumber = this.Addressnumber.Replace("Lot-", "");
                }
            }

            if (!String.IsNullOrEmpty(this.Mlsid) && !String.IsNullOrEmpty(this.State) && String.IsNullOrEmpty(this.Address))
            {
                this.Address = Regex.Match(this.Href.Replace(this.Mlsid, ""), address_pattern, RegexOptions.IgnoreCase).Value;
                if (String.IsNullOrEmpty(this.Address))
                    this.Address = Regex.Match(this.Title.Replace(this.Mlsid, ""), address_pattern, RegexOptions.IgnoreCase).Value;
                if (String.IsNullOrEmpty(this.Address))
                    this.Address = Regex.Match(this.Snip.Replace(this.Mlsid, ""), address_pattern, RegexOptions.IgnoreCase).Value;
                if (String.IsNullOrEmpty(this.Address))
                    this.Address = Regex.Match(this.Cite.Replace(this.Mlsid, ""), address_pattern, RegexOptions.IgnoreCase).Value;

                string a = this.Address.Trim(new Char[] { '-' });
                this.Address = a.Trim(new Char[] { '/' }).Replace("-", " ");
            }


            // With Mlsid 'ABCD12345', State 'WA' and number '4521', the hashed text is
            // 'WA_ABCD12345_4521'.
            if (!String.IsNullOrEmpty(this.State) && !String.IsNullOrEmpty(this.Mlsid) && !String.IsNullOrEmpty(this.Addressnumber) && this.Mlsid != this.Addressnumber)
            {
                this.Mlsid = this.Mlsid.Replace("-", "");

                this.Key = StatUtil.GetHashCodeInt64(this.State + "_" + this.Mlsid + "_" + this.Addressnumber).ToString();
            }
            else
            {
                // This variant prints title, snippet, address, domain and cite on separate lines.
                // Title here may be the shortened piece, while the 'Unaddressed' and 'Address Not'
                // tests read the original title argument.
                if (Domain != "www.yellowkeyrealty.com" && Domain != "my.swtexas.com" && !title.Contains("Unaddressed") && !title.Contains("Address Not") && Domain != "www.news10.net")
                    Debug.WriteLine("ERROR: +++ state:" + this.State + ", mls:" + this.Mlsid + ", addr:" + this.Addressnumber + "; \r\n+++++++title: " + this.Title + "; \r\n++++snip: " + this.Snip + ", \r\n+++++addr: " + this.Address + ", \r\n++++domain: " + this.Domain + "\r\n++++cite: " + this.Cite);
            }

        }

        /// <summary>
        /// Reads status, price, beds, size and year from the raw snippet first, while its
        /// '&lt;b&gt;' labels are still present. It then runs the same identifier, title, state,
        /// street-number and address steps as ExtractValues.
        /// </summary>
        public void ExtractValuesRealtor(string href, string title, string cite, string snip)
        {
            // Used only as the parse target for TryParse; Price itself keeps the text form.
            int intPrice = 0;
            // retsnip turns the bold 'Price' label into plain text and drops breaks and doubled
            // spaces. Only the status checks read it; the price patterns below read the unchanged
            // snip, which still has its '<b>Price</b>' label.
            string retsnip = snip.Replace("<b>Price</b>", "Price").Replace("<br/>", "").Replace("<br>", "").Replace("  "," ");
            // The case-insensitive 'back on market' test comes before any '<b>Status</b>' label.
            if (retsnip.ToLower().Contains("back on market"))
                this.Status = "back on market";
            else if (Regex.IsMatch(retsnip, "<b>Status</b>\\s?:?\\s?(.[a-z]+)"))
            {
                // The group takes one character of any kind and then lowercase letters, so
                // '<b>Status</b>: Active' yields 'Active' and 'Not for sale' yields 'Not'. A colon
                // taken as that first character is removed by the Replace.
                this.Status = Regex.Match(retsnip, "<b>Status</b>\\s?:?\\s?(.[a-z]+)").Groups[1].Value.Replace(":", "");
                // Restores the full phrase for the one case mapped here; other multi-word statuses
                // keep only their first word, e.g. 'Under contract' stays 'Under'.
                if (this.Status == "Not")
                    this.Status = "Not for sale";
            }
            else if (snip.Contains("<b>Sold for</b>"))
                this.Status = "Sold";

            // The first matching branch sets Price: a '<b>Price</b>' label, then a '<b>Sold
            // for</b>' label, then any '$' amount. Between the label and the digits, up to three
            // non-digits may appear, so '<b>Price</b>: $1,250,000' gives group 1 '1,250,000'.
            if (Regex.IsMatch(snip, "<b>Price</b>[^0-9]{0,3}([0-9,]+)"))
            {
                // Groups[0] is the whole match, label included. When it does not parse as an
                // Int32, Price comes from group 1 with commas and colons removed, e.g. '1250000'.
                string firstMatch = Regex.Match(snip, "<b>Price</b>[^0-9]{0,3}([0-9,]+)").Groups[0].Value.Replace(",", "").Replace(":", "").Trim();
                if (Int32.TryParse(firstMatch, out intPrice))
                    Price = firstMatch;
                else
                    Price = Regex.Match(snip, "<b>Price</b>[^0-9]{0,3}([0-9,]+)").Groups[1].Value.Replace(",", "").Replace(":", "").Trim();
            }
            else if (Regex.IsMatch(snip, "<b>Sold for</b>[^0-9]{0,3}([0-9,]+)"))
            {
                // '<b>Sold for</b> $315,000' yields '315000' the same way. Status became 'Sold'
                // above only if neither 'back on market' nor a status label matched first.
                string firstMatch = Regex.Match(snip, "<b>Sold for</b>[^0-9]{0,3}([0-9,]+)").Groups[0].Value.Replace(",", "").Replace(":", "").Trim();
                if (Int32.TryParse(firstMatch, out intPrice))
                    Price = firstMatch;
                else
                    Price = Regex.Match(snip, "<b>Sold for</b>[^0-9]{0,3}([0-9,]+)").Groups[1].Value.Replace(",", "").Replace(":", "").Trim();
            }
            else if (Regex.IsMatch(snip, "\\$([\\d,]){4,10}"))
            {
                // The whole match, such as '$4,500', loses its commas and '$' to become '4500'. It
                // is kept only if it parses as an Int32 above 1000, so '$1,000' leaves Price
                // unset. The {4,10} counts characters, commas included.
                string firstMatch = Regex.Match(snip, "\\$([\\d,]){4,10}").Groups[0].Value.Replace(",", "").Replace(":", "").Replace("$", "").Trim();
                if (Int32.TryParse(firstMatch, out intPrice) && intPrice > 1000)
                    Price = firstMatch;
            }

            // The one character after the label, such as a space, is skipped before the digits.
            if (Regex.IsMatch(snip, "Beds:?.([0-9]+)"))
            {
                // 'Beds:3' still gives '3': ':?' backs off and the dot takes the colon.
                Beds = Regex.Match(snip, "Beds:?.([0-9]+)").Groups[1].Value.Replace(":", "");
            }

            if (Regex.IsMatch(snip, "Size:?.([0-9,]+)"))
            {
                // The 'Size' label fills SqFt with any commas kept, so 'Size: 1,850' gives
                // '1,850'.
                SqFt = Regex.Match(snip, "Size:?.([0-9,]+)").Groups[1].Value.Replace(":", "");
            }

            if (Regex.IsMatch(snip, "Built:?.([0-9]+)"))
            {
                // 'Built: 1998' and 'Built 1998' both give '1998', because the colon is optional.
                Built = Regex.Match(snip, "Built:?.([0-9]+)").Groups[1].Value.Replace(":", "");
            }

            // The shared cleanup runs only after the listing details, which needed the raw snip
            // with its tags.
            this.Href = href.Replace("/url?q=", "").Split(new string[] { "&amp;" }, StringSplitOptions.None)[0];
            this.Title = title.Replace("<b>...</b>","").Replace("<b>","").Replace("</b>","");
            this.Cite = cite.Replace("<b>...</b>","").Replace("<b>","").Replace("</b>","");
            this.Snip = snip.Replace("<b>...</b>","").Replace("<b>","").Replace("</b>","");

            Uri uri;
            Uri.TryCreate(this.Href, UriKind.Absolute, out uri);
            this.Domain = uri.Host;

            cite = cite.Replace(".html", "").Replace(".htm", "").Replace(".aspx", "").Replace(".asp", "").Replace(".php", "").Trim();


            // Same text as the static field, which this local hides inside the method.
            string mlspattern = "([A-Za-z]{0,2}[\\d-]{5,11})";
            string address_pattern = "\\d{1,5}[^\\d]{3,15}(APARTMENT|APT|BASEMENT|BSMT|BUILDING|BLDG|DEPARTMENT|DEPT|FLOOR|FRONT|FRNT|HANGAR|NGR|LOBBY|BBY|LOT|LOT|LOWER|LOWR|OFFICE|OFC|PENTHOUSE|PIER|PIER|REAR|REAR|ROOM|RM|SIDE|SIDE|SLIP|SLIP|SPACE|SPC|STOP|STOP|SUITE|STE|TRAILER|TRLR|UNIT|UNIT|UPPER|UPPR|ALLEY|ALLEE|ALY|ALLY|ALY|ANNEX|ANEX|ANX|ARCADE|ARC|AVENUE|AV|AVE|AVEN|BAYOO|BYU|BAYOU|BYU|BEACH|BCH|BEND|BND|BLUFF|BLF|BLUF|BLUFFS|BLFS|BOTTOM|BOT|BTM|BOTTM|BOULEVARD|BLVD|BOUL|BLVD|BOULV|BRANCH|BRANCH|BRNCH|BR|BRIDGE|BRDGE|BRG|BROOK|BRK|BROOKS|BRKS|BURG|BURGS|BGS|BYPASS|BYP|BYPA|BYPAS|BYPASS|BYPS|CAMP|CAMP|CMP|CAMP|CANYON|CANYN|CYN|CNYN|CYN|CAPE|CPE|CAUSEWAY|CSWY|CENTER|CEN|CTR|CENT|CENTR|CENTRE|CNTR|CTR|CENTERS|CTRS|CIRCLE|CIR|CIRC|CIRCL|CRCL|CIR|CRCLE|CIRCLES|CIRS|CLIFF|CLF|CLIFFS|CLFS|CLUB|CLB|COMMON|CMN|CORNER|COR|CORNERS|CORS|COURSE|CRSE|COURT|CRT|COURTS|CTS|COVE|COVES|CVS|CREEK|CRK|CRESCENT|CRECENT|CRES|CRSCNT|CRSNT|CRST|CROSSING|XING|CRSSING|CRSSNG|CROSSROAD|XRD|CURVE|CURV|DALE|DAM|DIVIDE|DIV|DVD|DRIVE|DRIV|DR|DRV|DRIVES|DRS|EST|ESTATES|ESTS|EXPRESSWAY|EXP|EXPY|EXPR|EXPRESS|EXPW|EXTENSION|EXT|EXTN|EXTNSN|EXTENSIONS|EXTENSIONS|EXTS|FALL|FALLS|FLS|FERRY|FRY|FRRY|FIELD|FLD|FIELDS|FLDS|FLAT|FLT|FLATS|FLTS|FORD|FRD|FORDS|FRDS|FOREST|FRST|FORGE|FORG|FRG|FORGES|FRGS|FORK|FRK|FORKS|FRKS|FORT|FRT|FREEWAY|FWY|FREEWY|FRWAY|FRWY|GARDEN|GDN|GARDN|GRDN|GARDENS|GDNS|GATEWAY|GTWY|GTWAY|GTWY|GLEN|GLN|GLN|GLENS|GLNS|GREEN|GRN|GREENS|GRNS|GROVE|GROV|GRV|GROVES|GRVS|HARBOR|HARB|HBR|HARBR|HARBORS|HBRS|HAVEN|HVN|HAVN|HEIGHTS|HEIGHT|HTS|HIGHWAY|HWY|HIGHWY|HIWAY|HIWY|HWAY|HILL|HILLS|HLS|HOLLOW|HLLW|HOLW|HOLLOWS|HOLW|HOLWS|INLET|INLT|ISLAND|ISLND|ISLANDS|ISS|ISLNDS|ISLE|ISLES|JUNCTION|JCT|JCTION|JCTN|JUNCTIONS|JCTNS|JCTS|KEYS|KYS|KNOLL|KNL|KNOL|KNOLLS|KNLS|LAKE|LK|LAKES|LKS|LAND|LANDING|LNDG|LNDNG|LAN|LN|LANE|LANES|LIGHT|LGT|LIGHTS|LGTS|LOAF|LOCK|LCK|LOCKS|LCKS|LODGE|LDG|LDGE|LODG|LOOP|LOOPS|MALL|MANOR|MNR|MANORS|MNRS|MANORS|MNRS|MEADOW|MDW|MEADOWS|MDWS|MEDOWS|MEWS|MILL|MILLS|MLS|MISSION|MISSN|MSSN|MOTORWAY|MTWY|MOUNT|MNT|MT|MOUNTAIN|MNTAIN|MTN|MNTN|MOUNTIN|MTIN|MOUNTAINS|MNTNS|MTNS|NECK|NCK|ORCHARD|ORCH|ORCHRD|OVAL|OVL|OVERPASS|OPAS|PARK|PRK|PARKS|PARKWAY|PKWY|PARKWY|PKWAY|PKY|PARKWAYS|PKWYS|PKWY|PASS|PASSAGE|PSGE|PATH|PATHS|PIKE|PIKES|PINE|PNE|PINES|PNES|PLACE|PLAIN|PLN|PLAINS|PLAINES|PLNS|PLAZA|PLZ|PLZA|POINT|PT|POINTS|PTS|PORT|PRT|PORTS|PRTS|PORTS|PRTS|PRTS|PRAIRIE|PRARIE|PRR|RADIAL|RAD|RADL|RADIEL|RADIAL|RAMP|RANCH|RNCH|RANCHES|RNCHS|RAPID|RPD|RAPIDS|RPDS|RPDS|REST|RST|RIDGE|RDG|RDGE|RIDGES|RDGS|RIVER|RIV|RIVR|RVR|ROAD|RD|ROADS|RDS|ROUTE|RTE|ROW|ROW|RUE|RUN|SHOAL|SHL|SHOALS|SHLS|SHORE|SHOAR|SHR|SHORES|SHRS|SKYWAY|SKWY|SPRING|SPG|SPNG|SPRNG|SPRINGS|SPGS|SPNGS|SPRNGS|SPUR|SPURS|SQUARE|SQ|SQR|SQRE|SQUARE|SQU|SQUARES|SQRS|SQS|STATION|STA|STATN|STN|STRAVENUE|STRA|STRAV|STRAVE|STRAVEN|STRAVN|STRVN|STRVNUE|STREAM|STRM|STREME|STRM|STREET|ST|STR|STRT|STREETS|STREETS|STS|SUMMIT|SMT|SUMIT|TERRACE|TER|TERR|THROUGHWAY|TRWY|TRACE|TRCE|TRACES|TRACK|TRAK|TRACKS|TRK|TRKS|TRAFFICWAY|TRFY|TRAIL|TRL|TRAILS|TRLS|TRL|TUNNEL|TUNEL|TUNL|TUNLS|TUNNELS|TURNPIKE|TPK|TPKE|TRNPK|TRPK|TURNPK|UNDERPASS|UPAS|UNION|UNIONS|UNS|VALLEY|VLY|VALLY|VLLY|VALLEYS|VLYS|VIADUCT|VDCT|VIA|VIADCT|VIA|VIEW|VIEWS|VWS|VILLAGE|VILL|VLG|VILLAG|VILLG|VILLIAGE|VILLAGES|VLGS|VILLE|VISTA|VIS|VIST|VISTA|VST|VSTA|VIS|WALK|WALKS|WALL|WAY|WY|WAYS|WELL|WELLS|WLS),?[^\\d,/]{3,15}";


            // The identifier chain matches ExtractValues. In the href step, a link containing
            // 'mls-AB1234567' yields 'AB1234567', because 'mls.?' allows one separator before the
            // capture.
            if (Regex.IsMatch(this.Snip.Replace("<br>", "").Replace("<br/>", "").Replace("<br />", "").Replace("  ", " ").Replace("MLS. MLS", "MLS"),
                "MLS.?.?ID.?.?:[^\\dA-Z]{0,4}" + mlspattern, RegexOptions.IgnoreCase))
                this.Mlsid = Regex.Match(this.Snip.Replace("<br>", "").Replace("<br/>", "").Replace("<br />", "").Replace("  ", " ").Replace("MLS. MLS", "MLS"),
                                         "MLS.?.?ID.?.?:[^\\dA-Z]{0,4}" + mlspattern, RegexOptions.IgnoreCase).Groups[1].Captures[0].Value;
            else if (Regex.IsMatch(this.Title, "MLS ?#? ?" + mlspattern, RegexOptions.IgnoreCase))
                this.Mlsid = Regex.Match(this.Title, "MLS ?#? ?" + mlspattern, RegexOptions.IgnoreCase).Groups[1].Captures[0].Value;
            else if (Regex.IsMatch(this.Href, "mls.?" + mlspattern, RegexOptions.IgnoreCase))
                this.Mlsid = Regex.Match(this.Href, "mls.?" + mlspattern, RegexOptions.IgnoreCase).Groups[1].Captures[0].Value;
            else if (Regex.IsMatch(cite, "/" + mlspattern + "$"))
                this.Mlsid = Regex.Match(cite, "/" + mlspattern + "$").Groups[1].Captures[0].Value;
            else if (Regex.IsMatch(cite, "-" + mlspattern + "$"))
                this.Mlsid = Regex.Match(cite, "-" + mlspattern + "$").Groups[1].Captures[0].Value;
            else if (Regex.IsMatch(this.Cite, "mls.?" + mlspattern + "_", RegexOptions.IgnoreCase))
                this.Mlsid = Regex.Match(this.Cite, "mls.?" + mlspattern + "_", RegexOptions.IgnoreCase).Groups[1].Captures[0].Value;
            else if (Regex.IsMatch(this.Href, "/" + mlspattern + "$"))
                this.Mlsid = Regex.Match(this.Href, "/" + mlspattern + "$").Groups[1].Captures[0].Value;
            else if (Regex.IsMatch(this.Href, "/" + mlspattern + "/"))
                this.Mlsid = Regex.Match(this.Href, "/" + mlspattern + "/").Groups[1].Captures[0].Value;
            else if (Regex.IsMatch(this.Href, "/" + mlspattern + "-"))
                this.Mlsid = Regex.Match(this.Href, "/" + mlspattern + "-").Groups[1].Captures[0].Value;


            // For example, '901 Bay St Town FL 33101' gives '901', 'FL' and '901 Bay St Town'; the
            // mixed-case 'St' does not count as a state.
            if (Regex.IsMatch(this.Title, "^(\\d{1,5})"))
            {

                this.Addressnumber = Regex.Match(this.Title, "^(\\d{1,5})", RegexOptions.IgnoreCase).Groups[1].Captures[0].Value;
                if (Regex.IsMatch(this.Title, "\\b" + statespattern + "\\b"))
                {
                    this.State = Regex.Match(this.Title, "\\b" + statespattern + "\\b").Value;
                    this.Address = Regex.Split(this.Title, "\\b" + statespattern + "\\b")[0].Trim().Trim(new Char[] { ',' });
                }
            }
            else
            {
                if (this.Title.Contains("|") && Regex.IsMatch(this.Title.Split('|')[1].Trim(), "^(\\d{1,5})"))
                {
                    this.Title = this.Title.Split('|')[1].Trim();

                    this.Addressnumber = Regex.Match(this.Title, "^(\\d{1,5})", RegexOptions.IgnoreCase).Groups[1].Captures[0].Value;
                    if (Regex.IsMatch(this.Title, "\\b" + statespattern + "\\b"))
                    {
                        this.State = Regex.Match(this.Title, "\\b" + statespattern + "\\b").Value;
                        this.Address = Regex.Split(this.Title, "\\b" + statespattern + "\\b")[0].Trim().Trim(new Char[] { ',' });
                    }
                }
                else if (this.Title.Contains("-") && Regex.IsMatch(this.Title.Split('-')[1].Trim(), "^(\\d{1,5})"))
                {
                    this.Title = this.Title.Split('-')[1].Trim();
                    this.Addressnumber = Regex.Match(this.Title, "^(\\d{1,5})").Groups[1].Captures[0].Value;
                    if (Regex.IsMatch(this.Title, "\\b" + statespattern + "\\b"))
                    {
                        this.State = Regex.Match(this.Title, "\\b" + statespattern + "\\b").Value;
                        this.Address = Regex.Split(this.Title, "\\b" + statespattern + "\\b")[0].Trim().Trim(new Char[] { ',' });
                    }
                }
                else if (this.Title.Split('-').Count() > 2)
                {
                    string possible_address = this.Title.Split('-')[2].Trim();
                    if (Regex.IsMatch(possible_address, "^(\\d{1,5})"))
                    {
                        this.Addressnumber = Regex.Match(possible_address, "^(\\d{1,5})").Value;
                        if (Regex.IsMatch(this.Title, "\\b" + statespattern + "\\b"))
                        {
                            this.State = Regex.Match(this.Title, "\\b" + statespattern + "\\b").Value;
                            this.Address = Regex.Split(possible_address, "\\b" + statespattern + "\\b")[0].Trim().Trim(new Char[] { ',' });
                        }

                    }
                }
            }

            if (String.IsNullOrEmpty(this.State))
            {
                if (Regex.IsMatch(this.Cite, "\\b" + statespattern + "\\b"))
                {
                    this.State = Regex.Match(this.Cite, "\\b" + statespattern + "\\b").Value;
                }
            }

            if (String.IsNullOrEmpty(this.State))
            {
                if (Regex.IsMatch(this.Cite, "_" + statespattern + "_", RegexOptions.IgnoreCase))
                {
                    this.State = Regex.Match(this.Cite, "_" + statespattern + "_", RegexOptions.IgnoreCase).Value.Trim(new Char[] { '_' });
                }
            }
            if (String.IsNullOrEmpty(this.State))
            {
                if (Regex.IsMatch(this.Href, "-" + statespattern + "-", RegexOptions.IgnoreCase))
                    this.State = Regex.Match(this.Href, "-" + statespattern + "-", RegexOptions.IgnoreCase).Value.Trim(new Char[] { '-' });
            }

            if (String.IsNullOrEmpty(this.State))
            {

                if (Regex.IsMatch(this.Href, "\\b" + statespattern + "\\b"))
                {
                    this.State = Regex.Match(this.Href, "\\b" + statespattern + "\\b").Value;
                }
            }
            if (String.IsNullOrEmpty(this.State))
            {
                if (Regex.IsMatch(this.Title, "\\b" + statespattern + "\\b"))
                {
                    this.State = Regex.Match(this.Title, "\\b" + statespattern + "\\b").Value;
                }
            }

            if (!String.IsNullOrEmpty(this.Mlsid) && String.IsNullOrEmpty(this.Addressnumber))
            {
                if (Regex.IsMatch(this.Href.Replace(this.Mlsid, ""), "/(Lot-)?\\d{1,5}-"))
                {
                    string a = Regex.Match(this.Href.Replace(this.Mlsid, ""), "/(Lot-)?\\d{1,5}-").Value;
                    a = a.Trim(new Char[] { '-' });
                    this.Addressnumber = a.Trim(new Char[] { '/' });
                    if (this.Addressnumber.StartsWith("Lot-"))
                        this.Addressnumber = this.Addressnumber.Replace("Lot-", "");
                }
            }

            if (!String.IsNullOrEmpty(this.Mlsid) && !String.IsNullOrEmpty(this.State) && String.IsNullOrEmpty(this.Address))
            {
                this.Address = Regex.Match(this.Href.Replace(this.Mlsid, ""), address_pattern, RegexOptions.IgnoreCase).Value;
                if (String.IsNullOrEmpty(this.Address))
                    this.Address = Regex.Match(this.Title.Replace(this.Mlsid, ""), address_pattern, RegexOptions.IgnoreCase).Value;
                if (String.IsNullOrEmpty(this.Address))
                    this.Address = Regex.Match(this.Snip.Replace(this.Mlsid, ""), address_pattern, RegexOptions.IgnoreCase).Value;
                if (String.IsNullOrEmpty(this.Address))
                    this.Address = Regex.Match(this.Cite.Replace(this.Mlsid, ""), address_pattern, RegexOptions.IgnoreCase).Value;

                string a = this.Address.Trim(new Char[] { '-' });
                this.Address = a.Trim(new Char[] { '/' }).Replace("-", " ");
            }


            // Same completeness rule as the other extract methods. A Realtor result can carry
            // Price and Status and still have no Key.
            if (!String.IsNullOrEmpty(this.State) && !String.IsNullOrEmpty(this.Mlsid) && !String.IsNullOrEmpty(this.Addressnumber) && this.Mlsid != this.Addressnumber)
            {
                this.Mlsid = this.Mlsid.Replace("-", "");

                this.Key = StatUtil.GetHashCodeInt64(this.State + "_" + this.Mlsid + "_" + this.Addressnumber).ToString();
            }
            else
            {
                // Values are wrapped in quotes in the message, so empty fields show as ''.
                if (Domain != "www.yellowkeyrealty.com" && Domain != "my.swtexas.com" && !title.Contains("Unaddressed") && !title.Contains("Address Not") && Domain != "www.news10.net")
                    Debug.WriteLine("ERROR: +++ state:'" + this.State + "', mls:'" + this.Mlsid + "', addr:'" + this.Addressnumber + "'; \r\n+++++++title: " + this.Title + "; \r\n++++snip: " + this.Snip + ", \r\n+++++addr: " + this.Address + ", \r\n++++domain: " + this.Domain + "\r\n++++cite: " + this.Cite);
            }
        }

        /// <summary>
        /// Differs from ExtractValues in two ways: the snippet identifier is found with the
        /// title-style 'MLS ?#? ?' pattern on the uncleaned Snip instead of an 'MLS ID:' label, and
        /// the diagnostic filter checks only hosts, not the title.
        /// </summary>
        public void ExtractValuesSitter(string href, string title, string cite, string snip)
        {

            this.Href = href.Replace("/url?q=", "").Split(new string[] { "&amp;" }, StringSplitOptions.None)[0];
            this.Title = title.Replace("<b>...</b>","").Replace("<b>","").Replace("</b>","");
            this.Cite = cite.Replace("<b>...</b>","").Replace("<b>","").Replace("</b>","");
            this.Snip = snip.Replace("<b>...</b>","").Replace("<b>","").Replace("</b>","");

            Uri uri;
            Uri.TryCreate(this.Href, UriKind.Absolute, out uri);
            this.Domain = uri.Host;

            cite = cite.Replace(".html", "").Replace(".htm", "").Replace(".aspx", "").Replace(".asp", "").Replace(".php", "").Trim();


            string mlspattern = "([A-Za-z]{0,2}[\\d-]{5,11})";
            string address_pattern = "\\d{1,5}[^\\d]{3,15}(APARTMENT|APT|BASEMENT|BSMT|BUILDING|BLDG|DEPARTMENT|DEPT|FLOOR|FRONT|FRNT|HANGAR|NGR|LOBBY|BBY|LOT|LOT|LOWER|LOWR|OFFICE|OFC|PENTHOUSE|PIER|PIER|REAR|REAR|ROOM|RM|SIDE|SIDE|SLIP|SLIP|SPACE|SPC|STOP|STOP|SUITE|STE|TRAILER|TRLR|UNIT|UNIT|UPPER|UPPR|ALLEY|ALLEE|ALY|ALLY|ALY|ANNEX|ANEX|ANX|ARCADE|ARC|AVENUE|AV|AVE|AVEN|BAYOO|BYU|BAYOU|BYU|BEACH|BCH|BEND|BND|BLUFF|BLF|BLUF|BLUFFS|BLFS|BOTTOM|BOT|BTM|BOTTM|BOULEVARD|BLVD|BOUL|BLVD|BOULV|BRANCH|BRANCH|BRNCH|BR|BRIDGE|BRDGE|BRG|BROOK|BRK|BROOKS|BRKS|BURG|BURGS|BGS|BYPASS|BYP|BYPA|BYPAS|BYPASS|BYPS|CAMP|CAMP|CMP|CAMP|CANYON|CANYN|CYN|CNYN|CYN|CAPE|CPE|CAUSEWAY|CSWY|CENTER|CEN|CTR|CENT|CENTR|CENTRE|CNTR|CTR|CENTERS|CTRS|CIRCLE|CIR|CIRC|CIRCL|CRCL|CIR|CRCLE|CIRCLES|CIRS|CLIFF|CLF|CLIFFS|CLFS|CLUB|CLB|COMMON|CMN|CORNER|COR|CORNERS|CORS|COURSE|CRSE|COURT|CRT|COURTS|CTS|COVE|COVES|CVS|CREEK|CRK|CRESCENT|CRECENT|CRES|CRSCNT|CRSNT|CRST|CROSSING|XING|CRSSING|CRSSNG|CROSSROAD|XRD|CURVE|CURV|DALE|DAM|DIVIDE|DIV|DVD|DRIVE|DRIV|DR|DRV|DRIVES|DRS|EST|ESTATES|ESTS|EXPRESSWAY|EXP|EXPY|EXPR|EXPRESS|EXPW|EXTENSION|EXT|EXTN|EXTNSN|EXTENSIONS|EXTENSIONS|EXTS|FALL|FALLS|FLS|FERRY|FRY|FRRY|FIELD|FLD|FIELDS|FLDS|FLAT|FLT|FLATS|FLTS|FORD|FRD|FORDS|FRDS|FOREST|FRST|FORGE|FORG|FRG|FORGES|FRGS|FORK|FRK|FORKS|FRKS|FORT|FRT|FREEWAY|FWY|FREEWY|FRWAY|FRWY|GARDEN|GDN|GARDN|GRDN|GARDENS|GDNS|GATEWAY|GTWY|GTWAY|GTWY|GLEN|GLN|GLN|GLENS|GLNS|GREEN|GRN|GREENS|GRNS|GROVE|GROV|GRV|GROVES|GRVS|HARBOR|HARB|HBR|HARBR|HARBORS|HBRS|HAVEN|HVN|HAVN|HEIGHTS|HEIGHT|HTS|HIGHWAY|HWY|HIGHWY|HIWAY|HIWY|HWAY|HILL|HILLS|HLS|HOLLOW|HLLW|HOLW|HOLLOWS|HOLW|HOLWS|INLET|INLT|ISLAND|ISLND|ISLANDS|ISS|ISLNDS|ISLE|ISLES|JUNCTION|JCT|JCTION|JCTN|JUNCTIONS|JCTNS|JCTS|KEYS|KYS|KNOLL|KNL|KNOL|KNOLLS|KNLS|LAKE|LK|LAKES|LKS|LAND|LANDING|LNDG|LNDNG|LAN|LN|LANE|LANES|LIGHT|LGT|LIGHTS|LGTS|LOAF|LOCK|LCK|LOCKS|LCKS|LODGE|LDG|LDGE|LODG|LOOP|LOOPS|MALL|MANOR|MNR|MANORS|MNRS|MANORS|MNRS|MEADOW|MDW|MEADOWS|MDWS|MEDOWS|MEWS|MILL|MILLS|MLS|MISSION|MISSN|MSSN|MOTORWAY|MTWY|MOUNT|MNT|MT|MOUNTAIN|MNTAIN|MTN|MNTN|MOUNTIN|MTIN|MOUNTAINS|MNTNS|MTNS|NECK|NCK|ORCHARD|ORCH|ORCHRD|OVAL|OVL|OVERPASS|OPAS|PARK|PRK|PARKS|PARKWAY|PKWY|PARKWY|PKWAY|PKY|PARKWAYS|PKWYS|PKWY|PASS|PASSAGE|PSGE|PATH|PATHS|PIKE|PIKES|PINE|PNE|PINES|PNES|PLACE|PLAIN|PLN|PLAINS|PLAINES|PLNS|PLAZA|PLZ|PLZA|POINT|PT|POINTS|PTS|PORT|PRT|PORTS|PRTS|PORTS|PRTS|PRTS|PRAIRIE|PRARIE|PRR|RADIAL|RAD|RADL|RADIEL|RADIAL|RAMP|RANCH|RNCH|RANCHES|RNCHS|RAPID|RPD|RAPIDS|RPDS|RPDS|REST|RST|RIDGE|RDG|RDGE|RIDGES|RDGS|RIVER|RIV|RIVR|RVR|ROAD|RD|ROADS|RDS|ROUTE|RTE|ROW|ROW|RUE|RUN|SHOAL|SHL|SHOALS|SHLS|SHORE|SHOAR|SHR|SHORES|SHRS|SKYWAY|SKWY|SPRING|SPG|SPNG|SPRNG|SPRINGS|SPGS|SPNGS|SPRNGS|SPUR|SPURS|SQUARE|SQ|SQR|SQRE|SQUARE|SQU|SQUARES|SQRS|SQS|STATION|STA|STATN|STN|STRAVENUE|STRA|STRAV|STRAVE|STRAVEN|STRAVN|STRVN|STRVNUE|STREAM|STRM|STREME|STRM|STREET|ST|STR|STRT|STREETS|STREETS|STS|SUMMIT|SMT|SUMIT|TERRACE|TER|TERR|THROUGHWAY|TRWY|TRACE|TRCE|TRACES|TRACK|TRAK|TRACKS|TRK|TRKS|TRAFFICWAY|TRFY|TRAIL|TRL|TRAILS|TRLS|TRL|TUNNEL|TUNEL|TUNL|TUNLS|TUNNELS|TURNPIKE|TPK|TPKE|TRNPK|TRPK|TURNPK|UNDERPASS|UPAS|UNION|UNIONS|UNS|VALLEY|VLY|VALLY|VLLY|VALLEYS|VLYS|VIADUCT|VDCT|VIA|VIADCT|VIA|VIEW|VIEWS|VWS|VILLAGE|VILL|VLG|VILLAG|VILLG|VILLIAGE|VILLAGES|VLGS|VILLE|VISTA|VIS|VIST|VISTA|VST|VSTA|VIS|WALK|WALKS|WALL|WAY|WY|WAYS|WELL|WELLS|WLS),?[^\\d,/]{3,15}";

            // 'MLS# 1234567' and 'mls 1234567' yield '1234567'. At most one space, one '#' and one
            // space may sit between MLS and the identifier, so 'MLS: 1234567' fails here and the
            // title and href steps are tried next.
            if (Regex.IsMatch(this.Snip, "MLS ?#? ?" + mlspattern, RegexOptions.IgnoreCase))
                this.Mlsid = Regex.Match(this.Snip, "MLS ?#? ?" + mlspattern, RegexOptions.IgnoreCase).Groups[1].Captures[0].Value;
            else if (Regex.IsMatch(this.Title, "MLS ?#? ?" + mlspattern, RegexOptions.IgnoreCase))
                this.Mlsid = Regex.Match(this.Title, "MLS ?#? ?" + mlspattern, RegexOptions.IgnoreCase).Groups[1].Captures[0].Value;
            else if (Regex.IsMatch(this.Href, "mls.?" + mlspattern, RegexOptions.IgnoreCase))
                this.Mlsid = Regex.Match(this.Href, "mls.?" + mlspattern, RegexOptions.IgnoreCase).Groups[1].Captures[0].Value;
            else if (Regex.IsMatch(cite, "/" + mlspattern + "$"))
                this.Mlsid = Regex.Match(cite, "/" + mlspattern + "$").Groups[1].Captures[0].Value;
            else if (Regex.IsMatch(cite, "-" + mlspattern + "$"))
                this.Mlsid = Regex.Match(cite, "-" + mlspattern + "$").Groups[1].Captures[0].Value;
            else if (Regex.IsMatch(this.Cite, "mls.?" + mlspattern + "_", RegexOptions.IgnoreCase))
                this.Mlsid = Regex.Match(this.Cite, "mls.?" + mlspattern + "_", RegexOptions.IgnoreCase).Groups[1].Captures[0].Value;
            else if (Regex.IsMatch(this.Href, "/" + mlspattern + "$"))
                this.Mlsid = Regex.Match(this.Href, "/" + mlspattern + "$").Groups[1].Captures[0].Value;
            else if (Regex.IsMatch(this.Href, "/" + mlspattern + "/"))
                this.Mlsid = Regex.Match(this.Href, "/" + mlspattern + "/").Groups[1].Captures[0].Value;
            else if (Regex.IsMatch(this.Href, "/" + mlspattern + "-"))
                this.Mlsid = Regex.Match(this.Href, "/" + mlspattern + "-").Groups[1].Captures[0].Value;


            if (Regex.IsMatch(this.Title, "^(\\d{1,5})"))
            {

                this.Addressnumber = Regex.Match(this.Title, "^(\\d{1,5})", RegexOptions.IgnoreCase).Groups[1].Captures[0].Value;
                if (Regex.IsMatch(this.Title, "\\b" + statespattern + "\\b"))
                {
                    this.State = Regex.Match(this.Title, "\\b" + statespattern + "\\b").Value;
                    this.Address = Regex.Split(this.Title, "\\b" + statespattern + "\\b")[0].Trim().Trim(new Char[] { ',' });
                }
            }
            else
            {
                if (this.Title.Contains("|") && Regex.IsMatch(this.Title.Split('|')[1].Trim(), "^(\\d{1,5})"))
                {
                    this.Title = this.Title.Split('|')[1].Trim();

                    this.Addressnumber = Regex.Match(this.Title, "^(\\d{1,5})", RegexOptions.IgnoreCase).Groups[1].Captures[0].Value;
                    if (Regex.IsMatch(this.Title, "\\b" + statespattern + "\\b"))
                    {
                        this.State = Regex.Match(this.Title, "\\b" + statespattern + "\\b").Value;
                        this.Address = Regex.Split(this.Title, "\\b" + statespattern + "\\b")[0].Trim().Trim(new Char[] { ',' });
                    }
                }
                else if (this.Title.Contains("-") && Regex.IsMatch(this.Title.Split('-')[1].Trim(), "^(\\d{1,5})"))
                {
                    this.Title = this.Title.Split('-')[1].Trim();
                    this.Addressnumber = Regex.Match(this.Title, "^(\\d{1,5})").Groups[1].Captures[0].Value;
                    if (Regex.IsMatch(this.Title, "\\b" + statespattern + "\\b"))
                    {
                        this.State = Regex.Match(this.Title, "\\b" + statespattern + "\\b").Value;
                        this.Address = Regex.Split(this.Title, "\\b" + statespattern + "\\b")[0].Trim().Trim(new Char[] { ',' });
                    }
                }
                else if (this.Title.Split('-').Count() > 2)
                {
                    string possible_address = this.Title.Split('-')[2].Trim();
                    if (Regex.IsMatch(possible_address, "^(\\d{1,5})"))
                    {
                        // In this third-piece branch the state can come from any part of the full
                        // title, even a piece before the address.
                        this.Addressnumber = Regex.Match(possible_address, "^(\\d{1,5})").Value;
                        if (Regex.IsMatch(this.Title, "\\b" + statespattern + "\\b"))
                        {
                            this.State = Regex.Match(this.Title, "\\b" + statespattern + "\\b").Value;
                            this.Address = Regex.Split(possible_address, "\\b" + statespattern + "\\b")[0].Trim().Trim(new Char[] { ',' });
                        }

                    }
                }
            }

            if (String.IsNullOrEmpty(this.State))
            {
                if (Regex.IsMatch(this.Cite, "\\b" + statespattern + "\\b"))
                {
                    this.State = Regex.Match(this.Cite, "\\b" + statespattern + "\\b").Value;
                }
            }

            if (String.IsNullOrEmpty(this.State))
            {
                if (Regex.IsMatch(this.Cite, "_" + statespattern + "_", RegexOptions.IgnoreCase))
                {
                    this.State = Regex.Match(this.Cite, "_" + statespattern + "_", RegexOptions.IgnoreCase).Value.Trim(new Char[] { '_' });
                }
            }
            if (String.IsNullOrEmpty(this.State))
            {
                if (Regex.IsMatch(this.Href, "-" + statespattern + "-", RegexOptions.IgnoreCase))
                    this.State = Regex.Match(this.Href, "-" + statespattern + "-", RegexOptions.IgnoreCase).Value.Trim(new Char[] { '-' });
            }

            if (String.IsNullOrEmpty(this.State))
            {

                if (Regex.IsMatch(this.Href, "\\b" + statespattern + "\\b"))
                {
                    this.State = Regex.Match(this.Href, "\\b" + statespattern + "\\b").Value;
                }
            }
            if (String.IsNullOrEmpty(this.State))
            {
                if (Regex.IsMatch(this.Title, "\\b" + statespattern + "\\b"))
                {
                    this.State = Regex.Match(this.Title, "\\b" + statespattern + "\\b").Value;
                }
            }

            // Runs only after the identifier chain set Mlsid; a result with no identifier keeps
            // whatever street number the title gave, possibly empty.
            if (!String.IsNullOrEmpty(this.Mlsid) && String.IsNullOrEmpty(this.Addressnumber))
            {
                if (Regex.IsMatch(this.Href.Replace(this.Mlsid, ""), "/(Lot-)?\\d{1,5}-"))
                {
                    string a = Regex.Match(this.Href.Replace(this.Mlsid, ""), "/(Lot-)?\\d{1,5}-").Value;
                    a = a.Trim(new Char[] { '-' });
                    this.Addressnumber = a.Trim(new Char[] { '/' });
                    if (this.Addressnumber.StartsWith("Lot-"))
                        this.Addressnumber = this.Addressnumber.Replace("Lot-", "");
                }
            }

            if (!String.IsNullOrEmpty(this.Mlsid) && !String.IsNullOrEmpty(this.State) && String.IsNullOrEmpty(this.Address))
            {
                this.Address = Regex.Match(this.Href.Replace(this.Mlsid, ""), address_pattern, RegexOptions.IgnoreCase).Value;
                if (String.IsNullOrEmpty(this.Address))
                    this.Address = Regex.Match(this.Title.Replace(this.Mlsid, ""), address_pattern, RegexOptions.IgnoreCase).Value;
                if (String.IsNullOrEmpty(this.Address))
                    this.Address = Regex.Match(this.Snip.Replace(this.Mlsid, ""), address_pattern, RegexOptions.IgnoreCase).Value;
                if (String.IsNullOrEmpty(this.Address))
                    this.Address = Regex.Match(this.Cite.Replace(this.Mlsid, ""), address_pattern, RegexOptions.IgnoreCase).Value;

                string a = this.Address.Trim(new Char[] { '-' });
                this.Address = a.Trim(new Char[] { '/' }).Replace("-", " ");
            }



            // The key text has the same State_Mlsid_Addressnumber shape as in the other extract
            // methods, so equal parses from different handlers produce the same key text.
            if (!String.IsNullOrEmpty(this.State) && !String.IsNullOrEmpty(this.Mlsid) && !String.IsNullOrEmpty(this.Addressnumber) && this.Mlsid != this.Addressnumber)
            {
                this.Mlsid = this.Mlsid.Replace("-", "");

                this.Key = StatUtil.GetHashCodeInt64(this.State + "_" + this.Mlsid + "_" + this.Addressnumber).ToString();
            }
            else
            {
                // Unlike the other extract methods, a title containing 'Unaddressed' or 'Address
                // Not' still produces the diagnostic line here.
                if (Domain != "www.yellowkeyrealty.com" && Domain != "my.swtexas.com" && Domain != "www.news10.net")
                    Debug.WriteLine("ERROR: +++ state:" + this.State + ", mls:" + this.Mlsid + ", addr:" + this.Addressnumber + "; \r\n+++++++title: " + this.Title + "; \r\n++++snip: " + this.Snip + ", \r\n+++++addr: " + this.Address + ", \r\n++++domain: " + this.Domain + "\r\n++++cite: " + this.Cite);
            }
        }

        /// <summary>
        /// Default extraction, used by the four-argument constructor and by the handler constructor
        /// for 'pager' or any unrecognised handler. Its steps match ExtractValuesResearch, except
        /// that the patterns are the locals declared below.
        /// </summary>
        public void ExtractValues(string href, string title, string cite, string snip)
        {

            this.Href = href.Replace("/url?q=", "").Split(new string[] { "&amp;" }, StringSplitOptions.None)[0];
            this.Title = title.Replace("<b>...</b>","").Replace("<b>","").Replace("</b>","");
            this.Cite = cite.Replace("<b>...</b>","").Replace("<b>","").Replace("</b>","");
            this.Snip = snip.Replace("<b>...</b>","").Replace("<b>","").Replace("</b>","");

            Uri uri;
            Uri.TryCreate(this.Href, UriKind.Absolute, out uri);
            this.Domain = uri.Host;

            cite = cite.Replace(".html", "").Replace(".htm", "").Replace(".aspx", "").Replace(".asp", "").Replace(".php", "").Trim();


            string mlspattern = "([A-Za-z]{0,2}[\\d-]{5,11})";
		
		// Local street-address pattern read by the address fallback below.
		string address_pattern =    "\\d{1,5}[^\\d]{3,15}(APARTMENT|APT|BASEMENT|BSMT|BUILDING|BLDG|DEPARTMENT|DEPT|FLOOR|FRONT|FRNT|HANGAR|NGR|LOBBY|BBY|LOT|LOT|LOWER|LOWR|OFFICE|OFC|PENTHOUSE|PIER|PIER|REAR|REAR|ROOM|RM|SIDE|SIDE|SLIP|SLIP|SPACE|SPC|STOP|STOP|SUITE|STE|TRAILER|TRLR|UNIT|UNIT|UPPER|UPPR|ALLEY|ALLEE|ALY|ALLY|ALY|ANNEX|ANEX|ANX|ARCADE|ARC|AVENUE|AV|AVE|AVEN|BAYOO|BYU|BAYOU|BYU|BEACH|BCH|BEND|BND|BLUFF|BLF|BLUF|BLUFFS|BLFS|BOTTOM|BOT|BTM|BOTTM|BOULEVARD|BLVD|BOUL|BLVD|BOULV|BRANCH|BRANCH|BRNCH|BR|BRIDGE|BRDGE|BRG|BROOK|BRK|BROOKS|BRKS|BURG|BURGS|BGS|BYPASS|BYP|BYPA|BYPAS|BYPASS|BYPS|CAMP|CAMP|CMP|CAMP|CANYON|CANYN|CYN|CNYN|CYN|CAPE|CPE|CAUSEWAY|CSWY|CENTER|CEN|CTR|CENT|CENTR|CENTRE|CNTR|CTR|CENTERS|CTRS|CIRCLE|CIR|CIRC|CIRCL|CRCL|CIR|CRCLE|CIRCLES|CIRS|CLIFF|CLF|CLIFFS|CLFS|CLUB|CLB|COMMON|CMN|CORNER|COR|CORNERS|CORS|COURSE|CRSE|COURT|CRT|COURTS|CTS|COVE|COVES|CVS|CREEK|CRK|CRESCENT|CRECENT|CRES|CRSCNT|CRSNT|CRST|CROSSING|XING|CRSSING|CRSSNG|CROSSROAD|XRD|CURVE|CURV|DALE|DAM|DIVIDE|DIV|DVD|DRIVE|DRIV|DR|DRV|DRIVES|DRS|EST|ESTATES|ESTS|EXPRESSWAY|EXP|EXPY|EXPR|EXPRESS|EXPW|EXTENSION|EXT|EXTN|EXTNSN|EXTENSIONS|EXTENSIONS|EXTS|FALL|FALLS|FLS|FERRY|FRY|FRRY|FIELD|FLD|FIELDS|FLDS|FLAT|FLT|FLATS|FLTS|FORD|FRD|FORDS|FRDS|FOREST|FRST|FORGE|FORG|FRG|FORGES|FRGS|FORK|FRK|FORKS|FRKS|FORT|FRT|FREEWAY|FWY|FREEWY|FRWAY|FRWY|GARDEN|GDN|GARDN|GRDN|GARDENS|GDNS|GATEWAY|GTWY|GTWAY|GTWY|GLEN|GLN|GLN|GLENS|GLNS|GREEN|GRN|GREENS|GRNS|GROVE|GROV|GRV|GROVES|GRVS|HARBOR|HARB|HBR|HARBR|HARBORS|HBRS|HAVEN|HVN|HAVN|HEIGHTS|HEIGHT|HTS|HIGHWAY|HWY|HIGHWY|HIWAY|HIWY|HWAY|HILL|HILLS|HLS|HOLLOW|HLLW|HOLW|HOLLOWS|HOLW|HOLWS|INLET|INLT|ISLAND|ISLND|ISLANDS|ISS|ISLNDS|ISLE|ISLES|JUNCTION|JCT|JCTION|JCTN|JUNCTIONS|JCTNS|JCTS|KEYS|KYS|KNOLL|KNL|KNOL|KNOLLS|KNLS|LAKE|LK|LAKES|LKS|LAND|LANDING|LNDG|LNDNG|LAN|LN|LANE|LANES|LIGHT|LGT|LIGHTS|LGTS|LOAF|LOCK|LCK|LOCKS|LCKS|LODGE|LDG|LDGE|LODG|LOOP|LOOPS|MALL|MANOR|MNR|MANORS|MNRS|MANORS|MNRS|MEADOW|MDW|MEADOWS|MDWS|MEDOWS|MEWS|MILL|MILLS|MLS|MISSION|MISSN|MSSN|MOTORWAY|MTWY|MOUNT|MNT|MT|MOUNTAIN|MNTAIN|MTN|MNTN|MOUNTIN|MTIN|MOUNTAINS|MNTNS|MTNS|NECK|NCK|ORCHARD|ORCH|ORCHRD|OVAL|OVL|OVERPASS|OPAS|PARK|PRK|PARKS|PARKWAY|PKWY|PARKWY|PKWAY|PKY|PARKWAYS|PKWYS|PKWY|PASS|PASSAGE|PSGE|PATH|PATHS|PIKE|PIKES|PINE|PNE|PINES|PNES|PLACE|PLAIN|PLN|PLAINS|PLAINES|PLNS|PLAZA|PLZ|PLZA|POINT|PT|POINTS|PTS|PORT|PRT|PORTS|PRTS|PORTS|PRTS|PRTS|PRAIRIE|PRARIE|PRR|RADIAL|RAD|RADL|RADIEL|RADIAL|RAMP|RANCH|RNCH|RANCHES|RNCHS|RAPID|RPD|RAPIDS|RPDS|RPDS|REST|RST|RIDGE|RDG|RDGE|RIDGES|RDGS|RIVER|RIV|RIVR|RVR|ROAD|RD|ROADS|RDS|ROUTE|RTE|ROW|ROW|RUE|RUN|SHOAL|SHL|SHOALS|SHLS|SHORE|SHOAR|SHR|SHORES|SHRS|SKYWAY|SKWY|SPRING|SPG|SPNG|SPRNG|SPRINGS|SPGS|SPNGS|SPRNGS|SPUR|SPURS|SQUARE|SQ|SQR|SQRE|SQUARE|SQU|SQUARES|SQRS|SQS|STATION|STA|STATN|STN|STRAVENUE|STRA|STRAV|STRAVE|STRAVEN|STRAVN|STRVN|STRVNUE|STREAM|STRM|STREME|STRM|STREET|ST|STR|STRT|STREETS|STREETS|STS|SUMMIT|SMT|SUMIT|TERRACE|TER|TERR|THROUGHWAY|TRWY|TRACE|TRCE|TRACES|TRACK|TRAK|TRACKS|TRK|TRKS|TRAFFICWAY|TRFY|TRAIL|TRL|TRAILS|TRLS|TRL|TUNNEL|TUNEL|TUNL|TUNLS|TUNNELS|TURNPIKE|TPK|TPKE|TRNPK|TRPK|TURNPK|UNDERPASS|UPAS|UNION|UNIONS|UNS|VALLEY|VLY|VALLY|VLLY|VALLEYS|VLYS|VIADUCT|VDCT|VIA|VIADCT|VIA|VIEW|VIEWS|VWS|VILLAGE|VILL|VLG|VILLAG|VILLG|VILLIAGE|VILLAGES|VLGS|VILLE|VISTA|VIS|VIST|VISTA|VST|VSTA|VIS|WALK|WALKS|WALL|WAY|WY|WAYS|WELL|WELLS|WLS),?[^\\d,/]{3,15}";



            // The later href steps catch identifiers with no 'mls' text: '/listing/AB123456/' is
            // taken by the '/…/' step, and '/AB123456-Oak-Rd' by the '/…-' step, where the greedy
            // run backs off to leave the hyphen.
            if (Regex.IsMatch(this.Snip.Replace("<br>","").Replace("<br/>","").Replace("<br />","").Replace("  "," ").Replace("MLS. MLS","MLS"),
                "MLS.?.?ID.?.?:[^\\dA-Z]{0,4}" + mlspattern, RegexOptions.IgnoreCase))
                this.Mlsid = Regex.Match(this.Snip.Replace("<br>","").Replace("<br/>","").Replace("<br />","").Replace("  "," ").Replace("MLS. MLS","MLS"),
                                         "MLS.?.?ID.?.?:[^\\dA-Z]{0,4}" + mlspattern, RegexOptions.IgnoreCase).Groups[1].Captures[0].Value;
            else if (Regex.IsMatch(this.Title, "MLS ?#? ?" + mlspattern, RegexOptions.IgnoreCase))
                this.Mlsid = Regex.Match(this.Title, "MLS ?#? ?" + mlspattern, RegexOptions.IgnoreCase).Groups[1].Captures[0].Value;
            else if (Regex.IsMatch(this.Href, "mls.?" + mlspattern, RegexOptions.IgnoreCase))
                this.Mlsid = Regex.Match(this.Href, "mls.?" + mlspattern, RegexOptions.IgnoreCase).Groups[1].Captures[0].Value;
            else if (Regex.IsMatch(cite, "/" + mlspattern + "$"))
                this.Mlsid = Regex.Match(cite, "/" + mlspattern + "$").Groups[1].Captures[0].Value;
            else if (Regex.IsMatch(cite, "-" + mlspattern + "$"))
                this.Mlsid = Regex.Match(cite, "-" + mlspattern + "$").Groups[1].Captures[0].Value;
            else if (Regex.IsMatch(this.Cite, "mls.?" + mlspattern + "_", RegexOptions.IgnoreCase))
                this.Mlsid = Regex.Match(this.Cite, "mls.?" + mlspattern + "_", RegexOptions.IgnoreCase).Groups[1].Captures[0].Value;
            else if (Regex.IsMatch(this.Href, "/" + mlspattern + "$"))
                this.Mlsid = Regex.Match(this.Href, "/" + mlspattern + "$").Groups[1].Captures[0].Value;
            else if (Regex.IsMatch(this.Href, "/" + mlspattern + "/"))
                this.Mlsid = Regex.Match(this.Href, "/" + mlspattern + "/").Groups[1].Captures[0].Value;
            else if (Regex.IsMatch(this.Href, "/" + mlspattern + "-"))
                this.Mlsid = Regex.Match(this.Href, "/" + mlspattern + "-").Groups[1].Captures[0].Value;


            if (Regex.IsMatch(this.Title, "^(\\d{1,5})"))
            {

                this.Addressnumber = Regex.Match(this.Title, "^(\\d{1,5})", RegexOptions.IgnoreCase).Groups[1].Captures[0].Value;
                if (Regex.IsMatch(this.Title, "\\b" + statespattern + "\\b"))
                {
                    this.State = Regex.Match(this.Title, "\\b" + statespattern + "\\b").Value;
                    this.Address = Regex.Split(this.Title, "\\b" + statespattern + "\\b")[0].Trim().Trim(new Char[] { ',' });
                }
            }
            else
            {
                // '|' is checked before '-', so a title with both separators uses the '|' piece
                // whenever that piece starts with digits.
                if (this.Title.Contains("|") && Regex.IsMatch(this.Title.Split('|')[1].Trim(),"^(\\d{1,5})"))
                {
                    this.Title = this.Title.Split('|')[1].Trim();

                    this.Addressnumber = Regex.Match(this.Title, "^(\\d{1,5})", RegexOptions.IgnoreCase).Groups[1].Captures[0].Value;
                    if (Regex.IsMatch(this.Title, "\\b" + statespattern + "\\b"))
                    {
                        this.State = Regex.Match(this.Title, "\\b" + statespattern + "\\b").Value;
                        this.Address = Regex.Split(this.Title, "\\b" + statespattern + "\\b")[0].Trim().Trim(new Char[] { ',' });
                    }
                }
                else if (this.Title.Contains("-") && Regex.IsMatch(this.Title.Split('-')[1].Trim(), "^(\\d{1,5})"))
                {
                    this.Title = this.Title.Split('-')[1].Trim();
                    this.Addressnumber = Regex.Match(this.Title, "^(\\d{1,5})").Groups[1].Captures[0].Value;
                    if (Regex.IsMatch(this.Title, "\\b" + statespattern + "\\b"))
                    {
                        this.State = Regex.Match(this.Title, "\\b" + statespattern + "\\b").Value;
                        this.Address = Regex.Split(this.Title, "\\b" + statespattern + "\\b")[0].Trim().Trim(new Char[] { ',' });
                    }
                }
                else if (this.Title.Split('-').Count() > 2)
                {
                    string possible_address = this.Title.Split('-')[2].Trim();
                    if (Regex.IsMatch(possible_address, "^(\\d{1,5})"))
                    {
                        this.Addressnumber = Regex.Match(possible_address, "^(\\d{1,5})").Value;
                        if (Regex.IsMatch(this.Title, "\\b" + statespattern + "\\b"))
                        {
                            this.State = Regex.Match(this.Title, "\\b" + statespattern + "\\b").Value;
                            this.Address = Regex.Split(possible_address, "\\b" + statespattern + "\\b")[0].Trim().Trim(new Char[] { ',' });
                        }

                    }
                }
            }

            if (String.IsNullOrEmpty(this.State))
            {
                if (Regex.IsMatch(this.Cite, "\\b" + statespattern + "\\b"))
                {
                    this.State = Regex.Match(this.Cite, "\\b" + statespattern + "\\b").Value;
                }
            }

            if (String.IsNullOrEmpty(this.State))
            {
                if (Regex.IsMatch(this.Cite, "_" + statespattern + "_", RegexOptions.IgnoreCase))
                {
                    this.State = Regex.Match(this.Cite, "_" + statespattern + "_", RegexOptions.IgnoreCase).Value.Trim(new Char[] { '_' });
                }
            }
            if (String.IsNullOrEmpty(this.State))
            {
                if (Regex.IsMatch(this.Href, "-" + statespattern + "-", RegexOptions.IgnoreCase))
                    this.State = Regex.Match(this.Href, "-" + statespattern + "-", RegexOptions.IgnoreCase).Value.Trim(new Char[] { '-' });
            }

            if (String.IsNullOrEmpty(this.State))
            {

                if (Regex.IsMatch(this.Href, "\\b" + statespattern + "\\b"))
                {
                    this.State = Regex.Match(this.Href, "\\b" + statespattern + "\\b").Value;
                }
            }
            if (String.IsNullOrEmpty(this.State))
            {
                if (Regex.IsMatch(this.Title, "\\b" + statespattern + "\\b"))
                {
                    this.State = Regex.Match(this.Title, "\\b" + statespattern + "\\b").Value;
                }
            }

            // The identifier is removed before searching, so an identifier segment such as
            // '/12345-' in the path is not read as a street number.
            if (!String.IsNullOrEmpty(this.Mlsid) && String.IsNullOrEmpty(this.Addressnumber))
            {
                if (Regex.IsMatch(this.Href.Replace(this.Mlsid, ""), "/(Lot-)?\\d{1,5}-"))
                {
                    string a = Regex.Match(this.Href.Replace(this.Mlsid, ""), "/(Lot-)?\\d{1,5}-").Value;
                    a = a.Trim(new Char[] { '-' });
                    this.Addressnumber = a.Trim(new Char[] { '/' });
                    if (this.Addressnumber.StartsWith("Lot-"))
                        this.Addressnumber = this.Addressnumber.Replace("Lot-", "");
                }
            }

            if (!String.IsNullOrEmpty(this.Mlsid) && !String.IsNullOrEmpty(this.State) && String.IsNullOrEmpty(this.Address))
            {
                this.Address = Regex.Match(this.Href.Replace(this.Mlsid, ""), address_pattern, RegexOptions.IgnoreCase).Value;
               if (String.IsNullOrEmpty(this.Address))
                this.Address = Regex.Match(this.Title.Replace(this.Mlsid, ""), address_pattern, RegexOptions.IgnoreCase).Value;
               if (String.IsNullOrEmpty(this.Address))
                this.Address = Regex.Match(this.Snip.Replace(this.Mlsid, ""), address_pattern, RegexOptions.IgnoreCase).Value;
               if (String.IsNullOrEmpty(this.Address))
                this.Address = Regex.Match(this.Cite.Replace(this.Mlsid, ""), address_pattern, RegexOptions.IgnoreCase).Value;

                string a = this.Address.Trim(new Char[] { '-' });
                this.Address = a.Trim(new Char[] { '/' }).Replace("-", " ");
            }



            // Mlsid keeps its hyphens until this point. A result that fails the check keeps them
            // in the diagnostic output and in ToString.
            if (!String.IsNullOrEmpty(this.State) && !String.IsNullOrEmpty(this.Mlsid) && !String.IsNullOrEmpty(this.Addressnumber) && this.Mlsid != this.Addressnumber)
            {
                this.Mlsid = this.Mlsid.Replace("-", "");

                this.Key = StatUtil.GetHashCodeInt64(this.State + "_" + this.Mlsid + "_" + this.Addressnumber).ToString();
            }
            else 
            {
                // Same mute list as ExtractValuesResearch; the title tests read the original
                // argument, not the possibly shortened Title.
                if (Domain != "www.yellowkeyrealty.com" && Domain != "my.swtexas.com" && !title.Contains("Unaddressed") 
                    && !title.Contains("Address Not") && Domain != "www.news10.net")
                    Debug.WriteLine("ERROR: +++ state:'" + this.State + "', mls:'" + this.Mlsid + "', addr:'" + this.Addressnumber + "'; \r\n+++++++title: " + this.Title + "; \r\n++++snip: " + this.Snip + ", \r\n+++++addr: " + this.Address + ", \r\n++++domain: " + this.Domain + "\r\n++++cite: " + this.Cite);
            }
        }

        /// <summary>
        /// Returns the same value as Key, which is null unless a key was assigned.
        /// </summary>
        internal string getKey()
        {
            return Key;
        }
        /// <summary>
        /// One-line summary of the parsed fields; null fields print as empty text, because string
        /// concatenation treats null as empty.
        /// </summary>
        public override string ToString()
        {

            return Domain.Replace("http://www.", "") + ", mls: " + Mlsid + ", state: " + State + ", address num: " + Addressnumber + ", \r\naddress: " + Address;
        }

        /// <summary>
        /// Tab-separated, multi-line form that also shows the snippet, with '&lt;br/&gt;' and
        /// '&lt;br&gt;' turned into line breaks.
        /// </summary>
        public string ToLongString()
        {

            return "key: \t" + Key + ", \tmls: \t" + Mlsid + ", \tstate: \t" + State + ", \taddress num: \t" + Addressnumber + "\r\naddress: \t" + Address + "\r\nsnippet: \t" + Snip.Replace("<br/>","\r\n").Replace("<br>","\r\n");
        }


        /// <summary>
        /// Builds a new two-column table named by the caller, with one row per field in a fixed
        /// order: key, mls, state, address num, address, href, snippet. Both columns are
        /// string-typed, because DataColumnCollection.Add with only a name creates a string column.
        /// </summary>
        public DataTable GetDataTable(string name)
        {
            DataTable dtable = new DataTable(name);
            dtable.Columns.Add("key");
            dtable.Columns.Add("value");

            dtable.Rows.Add(new Object[] { "key", Key });
            dtable.Rows.Add(new Object[] { "mls", Mlsid });
            dtable.Rows.Add(new Object[] { "state", State });
            dtable.Rows.Add(new Object[] { "address num", Addressnumber });
            dtable.Rows.Add(new Object[] { "address", Address });
            dtable.Rows.Add(new Object[] { "href", Href });
            dtable.Rows.Add(new Object[] { "snippet", Snip.Replace("<br/>", "\r\n").Replace("<br>", "\r\n") });

            return dtable;
        }
        /// <summary>
        /// Recomputed from Href on every read, so it follows any later change to Href; unlike Key,
        /// it is returned as a number.
        /// </summary>
        public long HrefKey
        {
            get
            {
                return StatUtil.GetHashCodeInt64(Href);
            }
        }

        /// <summary>
        /// Sets the text fields to empty strings, while State, Mlsid, Key and the Realtor-only
        /// fields stay null. The four- and five-argument constructors do not chain here, so on
        /// those paths any field their extract method does not reach stays null.
        /// </summary>
        public GoogleResult()
        {
            this.Href = "";
            this.Title = "";
            this.Cite = "";
            this.Snip = "";
            this.Domain = "";
            this.Addressnumber = "";
            this.Address = "";
        }



        //overload for those valueless hrefs
        public GoogleResult(string href) : this()
        {
            // Chains to the default constructor first, so unset text fields are empty. Href is
            // stored as given, without the '/url?q=' cleanup the extract methods apply.
            this.Href = href;

            Uri uri;
            // When the href is not an absolute URL, every field except Href keeps the value the
            // default constructor gives it.
            if (Uri.TryCreate(href, UriKind.Absolute, out uri))
            {
                // Host of the absolute href, used in the same way as on the extract paths.
                this.Domain = uri.Host;


                // Title is the last path segment with '_' and '-' turned into spaces and the
                // leading slash trimmed: '/homes/12-Oak-Rd_Town_TX' gives '12 Oak Rd Town TX'.
                // PathAndQuery includes the query, so text after '?' stays in, and a slash inside
                // the query moves the cut point. Cite, Snip and Address get the same string.
                this.Title = uri.PathAndQuery.Substring(uri.PathAndQuery.LastIndexOf("/")).Replace("_"," ").Replace("-"," ").Trim(new Char[] { '/' });
                this.Cite = this.Title;
                this.Snip = this.Title;
                this.Address = this.Title;

                // Local pattern that hides the static addresspattern. After the
                // 'realestateandhomes-detail/' marker it captures the leading 1 to 5 digits, a
                // two-letter uppercase code between underscores, and 5 to 11 uppercase letters or
                // digits right before a hyphen and 5 to 11 more digits.
                // 'realestateandhomes-detail/123-Oak-Rd_Town_TX_75001_M12345-67890' gives '123',
                // 'TX' and 'M12345'.
                string addresspattern = "realestateandhomes-detail/(\\d{1,5})[^\"]*_([A-Z]{2,2})_[^\"]*_([A-Z0-9]{5,11})-[0-9]{5,11}";

                if (Regex.IsMatch(href, addresspattern))
                {
                    MatchCollection addressmatches = Regex.Matches(href, addresspattern);
                    foreach (Match addressmatch in addressmatches)
                    {
                        // Group 1 is required by the pattern, so any match has a capture. The loop
                        // reads only the first match and then breaks.
                        if (addressmatch.Groups[1].Captures.Count > 0)
                        {
                            this.Addressnumber = addressmatch.Groups[1].Captures[0].Value;
                            this.State = addressmatch.Groups[2].Captures[0].Value;
                            this.Mlsid = addressmatch.Groups[3].Captures[0].Value;
                        }
                        break;
                    }

                    // Same completeness rule as the extract methods. Group 3 holds no hyphens, so
                    // the identifier is unchanged here and the example above hashes
                    // 'TX_M12345_123'.
                    if (!String.IsNullOrEmpty(this.State) && !String.IsNullOrEmpty(this.Mlsid) && !String.IsNullOrEmpty(this.Addressnumber) && this.Mlsid != this.Addressnumber)
                    {
                        this.Mlsid = this.Mlsid.Replace("-", "");
                        this.Key = StatUtil.GetHashCodeInt64(this.State + "_" + this.Mlsid + "_" + this.Addressnumber).ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the extraction by exact, case-sensitive handler text: 'sitter', 'realtor',
        /// 'trulia' and 'research' have their own methods, while 'pager', null and any other value
        /// go to ExtractValues. This constructor does not call the default one, so fields the
        /// chosen method does not set stay null.
        /// </summary>
        public GoogleResult(string href, string title, string cite, string snip, string handler)
        {
            switch (handler)
            {
                case "sitter":
                    ExtractValuesSitter(href, title, cite, snip);
                    break;
                case "realtor":
                    ExtractValuesRealtor(href, title, cite, snip);
                    break;
                case "trulia":
                    ExtractValuesTrulia(href, title, cite, snip);
                    break;
                case "research":
                    ExtractValuesResearch(href, title, cite, snip);
                    break;
                case "pager":
                default:
                    ExtractValues(href, title, cite, snip);
                    break;
            }
        }

        /// <summary>
        /// Same as passing 'pager' to the handler constructor, and it also skips the default
        /// constructor's empty-string setup.
        /// </summary>
        public GoogleResult(string href,string title,string cite,string snip)
        {
            ExtractValues(href, title, cite, snip);
        }
    }
}
