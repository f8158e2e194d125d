/*
 * Drives the trade-change page end to end. Each test seeds rows through Site.Sql, posts the form
 * with a date, and checks the rendered page, the stored export record and the downloaded file.
 * Generate opens a new session, fetches the page and then posts the generate button. The returned
 * Site therefore carries its own session for the later download post. Seeded trades share customer
 * and scrip ids across tests, so every seed deletes its rows before inserting them again.
 */
using System.Collections.Generic;
using Xunit;

public class TradeChangeTests
{
    const string Url = "/management/TradechangeCLD.aspx";

    /// <summary>
    /// Returns the session after the generate post, so callers can read its Html or post Download
    /// in the same session.
    /// </summary>
    static Site Generate(string date)
    {
        Site site = Site.Start();
        site.Get(Url);
        site.Post(Url, new Dictionary<string, string> { { "dtFor", date }, { "btnGenerate", "Generate" } });
        return site;
    }

    /// <summary>
    /// Counts result rows; the tests use it to see whether an export record was added.
    /// </summary>
    static int Count(string sql)
    {
        return Site.Query(sql).Rows.Count;
    }

    [Fact]
    public void ChangedTradesGiveFileAndDownloadMarksThem()
    {
        // Seeds three trades on 23-11-2026. CLD1 and CLD2 swap customers between the two contacts,
        // while CLD3 has no old customer id, so only the first two count as changed.
        Site.Sql("delete from tbl_master_contact where cnt_internalId in ('CLD9051', 'CLD9052');"
            + "insert into tbl_master_contact (cnt_internalId, cnt_UCC) values ('CLD9051', 'U9051'), ('CLD9052', 'U9052');"
            + "delete from Master_Equity where Equity_SeriesID = 905021;"
            + "insert into Master_Equity (Equity_SeriesID, Equity_TickerSymbol, Equity_Series) values (905021, 'CLDSCRIP', 'EQ');"
            + "delete from Trans_ExchangeTrades where ExchangeTrades_CustomerID in ('CLD9051', 'CLD9052');"
            + "insert into Trans_ExchangeTrades (ExchangeTrades_CompanyID, ExchangeTrades_Segment, ExchangeTrades_TradeNumber, ExchangeTrades_TradeDate, ExchangeTrades_CustomerID,"
            + " ExchangeTrades_OldCustomerID, ExchangeTrades_ProductSeriesID, ExchangeTrades_BuySell, ExchangeTrades_Quantity, ExchangeTrades_Price, ExchangeTrades_SettlementNumber, ExchangeTrades_SettlementType) values"
            + " ('COR0000001', 1, 'CLD1', '2026-11-23', 'CLD9052', 'CLD9051', 905021, 'B', 100, 1450.5, '2026001', 'N'),"
            + " ('COR0000001', 1, 'CLD2', '2026-11-23', 'CLD9051', 'CLD9052', 905021, 'S', 10, 1400, '2026001', 'N'),"
            + " ('COR0000001', 1, 'CLD3', '2026-11-23', 'CLD9051', null, 905021, 'S', 5, 1400, '2026001', 'N')");
        string tm = Site.Query("select trim(exch_TMCode) from tbl_master_companyExchange where exch_internalId = 1").Rows[0][0].ToString();
        // The expected name is the trimmed member code, then _CLD, the date as ddMMyyyy and .01;
        // for code TM that gives TM_CLD23112026.01. Taking the count into before lets the test
        // pass when an earlier run left a record of the same name.
        string name = tm + "_CLD23112026.01", files = "select 1 from Trans_ExportFiles where ExportFiles_Type = 'CLD' and ExportFiles_Name = '" + name + "'";
        int before = Count(files);

        Site site = Generate("23-11-2026");
        Assert.Contains("alertshow();", site.Html);
        Assert.Contains("value=\"" + name + "\"", site.Html);
        Assert.Equal(before + 1, Count(files));

        site.Post(Url, new Dictionary<string, string> { { "btnDownload", "Download" } });
        Assert.Equal(name, site.Response.Content.Headers.ContentDisposition.FileName);
        // The header holds the code, the date and the record count 2. Each row prints the price
        // with two decimals, so 1450.5 becomes 1450.50, and gives the old customer's UCC before
        // the new one.
        Assert.Equal(new[] { tm + ",23112026,2", "CLD1,23-11-2026,CLDSCRIP,EQ,B,100,1450.50,U9051,U9052", "CLD2,23-11-2026,CLDSCRIP,EQ,S,10,1400.00,U9052,U9051" },
            site.Html.Trim().Replace("\r", "").Split('\n'));
        // Downloading marks both reported trades with '01', which is why generating the same date
        // again reports no record.
        Assert.Equal(2, Count("select 1 from Trans_ExchangeTrades where ExchangeTrades_ProductSeriesID = 905021 and exchangetrades_tradechangeacceptedbyexchange = '01'"));
        Assert.Contains("norecord();", Generate("23-11-2026").Html);
    }

    [Fact]
    public void DateWithoutChangedTradeSaysNoRecord()
    {
        // Relies on no seeded trade with an old customer id being dated 24-11-2026.
        Site site = Generate("24-11-2026");
        Assert.Contains("norecord();", site.Html);
        Assert.DoesNotContain("alertshow();", site.Html);
    }

    [Fact]
    public void TwoPeopleGeneratingAtOnceEachDownloadTheirOwnTrades()
    {
        Site.Sql("delete from Trans_ExchangeTrades where ExchangeTrades_TradeNumber in ('CLD4', 'CLD5');"
            + "insert into Trans_ExchangeTrades (ExchangeTrades_CompanyID, ExchangeTrades_Segment, ExchangeTrades_TradeNumber, ExchangeTrades_TradeDate, ExchangeTrades_CustomerID,"
            + " ExchangeTrades_OldCustomerID, ExchangeTrades_ProductSeriesID, ExchangeTrades_BuySell, ExchangeTrades_Quantity, ExchangeTrades_Price, ExchangeTrades_SettlementNumber, ExchangeTrades_SettlementType) values"
            + " ('COR0000001', 1, 'CLD4', '2026-11-25', 'CLD9052', 'CLD9051', 905021, 'B', 1, 1, '2026001', 'N'), ('COR0000001', 1, 'CLD5', '2026-11-26', 'CLD9051', 'CLD9052', 905021, 'S', 1, 1, '2026001', 'N')");
        // Two sessions generate different dates before either downloads, yet each download must
        // still hold its own date's trade. The leading newline makes the match fall on a data line
        // after the header.
        Site a = Generate("25-11-2026"), b = Generate("26-11-2026");
        a.Post(Url, new Dictionary<string, string> { { "btnDownload", "Download" } });
        Assert.Contains("\nCLD4,25-11-2026,", a.Html.Replace("\r", ""));
        b.Post(Url, new Dictionary<string, string> { { "btnDownload", "Download" } });
        Assert.Contains("\nCLD5,26-11-2026,", b.Html.Replace("\r", ""));
    }
}
