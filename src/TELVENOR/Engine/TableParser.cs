/*
 * Extracts label/value pairs from HTML tables by treating a short cell as a label and the next
 * non-empty cell in the same table as its value. Cells are read in document order across the rows
 * of each table, so a label in a row's last cell pairs with the next row's first cell. Results go
 * into a two-column Field/Value DataTable, and any exception ends the scan and returns the rows
 * gathered so far.
 */
using System;

using System.Data;
using HtmlAgilityPack;

namespace TELVENOR.Engine
{
    public static class TableParser
    {
        static public DataTable GetTablesValuesFromHTMLDocHorizontal(HtmlDocument doc)
        {
            DataTable tbl = new DataTable("horizontal");
            {
                tbl.Columns.Add("Field");
                tbl.Columns.Add("Value");
            }
            



            try
            {

                string sKey = "";
                string sVal = "";
                // With no table in the document, SelectNodes gives null, the foreach throws, and
                // the catch returns the empty table. sKey is cleared per table, so labels never
                // pair across tables.
                foreach (HtmlNode tableNode in doc.DocumentNode.SelectNodes("//table"))
                {
                    sKey = "";

                    if (tableNode.SelectNodes("tr") != null)
                    {

                        // Only tr elements that are direct children of the table are read.
                        foreach (HtmlNode rowNode in tableNode.SelectNodes("tr"))
                        {

                            if (rowNode.SelectNodes("th|td") != null)
                            {

                                foreach (HtmlNode colNode in rowNode.SelectNodes("th|td"))
                                {
                                    
                                    // Line breaks and &nbsp; become spaces. Only one pass
                                    // collapses double spaces, so runs of three or more are not
                                    // fully reduced.
                                    sVal = colNode.InnerText.Trim().Replace('\r', ' ')
                                                                   .Replace("&nbsp;", " ")
                                                                   .Replace('\n', ' ')
                                                                   .Replace("  "," ")
                                                                   .Trim();
                                    // Cells "Price" then "$5" give the row (Price, $5). A cell of
                                    // 25 or more characters cannot become a label, and an empty
                                    // cell neither completes a pending label nor becomes one.
                                    if (sKey != "" && sVal != "")
                                    {
                                        tbl.Rows.Add(sKey, sVal);
                                        sKey = "";
                                    }
                                    else if (sKey == "" && sVal.Length < 25)
                                    {
                                        sKey = sVal;
                                    }

                                }
                            }

                        }

                    }

                }

            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.Message);
                return tbl;
            }



            return tbl;
        }
    }
}
