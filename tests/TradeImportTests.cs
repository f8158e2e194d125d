/*
 * Tests the trade import page by uploading CSV text as a file field with a chosen kind and mode.
 * Each test then reads the alerts, the summary cells and the rows left in Trans_ExchangeTrades.
 * Import fetches the page first and posts in the same session, and Trades condenses every ZZTI
 * trade into one string that can be compared.
 */
using System;
using System.Collections.Generic;
using Xunit;

public class TradeImportTests
{
    const string Page = "/management/Frm_INEXTRADES.aspx";
    const string Head = "TradeNumber,TradeDate,ClientCode,Symbol,Series,BuySell,Quantity,Price,SettlementNumber,SettlementType\r\n";

    /// <summary>
    /// The file name defaults to a .csv name; a test passes another name to check the extension
    /// rule.
    /// </summary>
    static string Import(Site site, string kind, string mode, string csv, string name = "zzti_trades.csv")
    {
        site.Get(Page);
        return site.PostFiles(Page, new Dictionary<string, string> { { "ComboChooseFile", kind }, { "ComboReImpOrDel", mode }, { "BtnSave", "Save" } },
            new Dictionary<string, Tuple<string, string>> { { "OFDSelectFile", Tuple.Create(name, csv) } });
    }

    static string Trades()
    {
        // Gives the count, then each trade's number, customer id, buy/sell and quantity joined by
        // spaces, as in "1 ZZTI1ZZTIC00001B100.0000". The coalesce keeps the form "0 " when no
        // trade matches.
        return Site.Query("select count(*) || ' ' || coalesce(string_agg(ExchangeTrades_TradeNumber || ExchangeTrades_CustomerID || ExchangeTrades_BuySell || ExchangeTrades_Quantity, ' '), '')"
            + " from Trans_ExchangeTrades where ExchangeTrades_TradeNumber like 'ZZTI%'").Rows[0][0].ToString();
    }

    [Fact]
    public void OpeningTradesOfKnownClientsLandUnknownAreListedAndReImportLeavesNoDuplicate()
    {
        Site.Sql("delete from Trans_ExchangeTrades where ExchangeTrades_TradeNumber like 'ZZTI%'; delete from tbl_master_contact where cnt_UCC = 'ZZTIU1';"
            + "delete from Master_Equity where Equity_TickerSymbol = 'ZZTISYM'; insert into tbl_master_contact (cnt_internalId, cnt_UCC) values ('ZZTIC00001', 'ZZTIU1');"
            + "insert into Master_Equity (Equity_TickerSymbol, Equity_Series) values ('ZZTISYM', 'EQ')");
        // The rows hold a known client and symbol, an unknown client ZZTIU9 and an unknown symbol
        // ZZTINONE; only the first should be stored.
        string csv = Head + "ZZTI1,2026-06-29,ZZTIU1,ZZTISYM,EQ,B,100,10.5,2026001,N\r\nZZTI2,2026-06-29,ZZTIU9,ZZTISYM,EQ,S,50,11,2026001,N\r\n"
            + "ZZTI3,2026-06-29,ZZTIU1,ZZTINONE,EQ,S,5,11,2026001,N\r\n";
        Site site = Site.Start();

        Import(site, "1", "0", csv);
        Assert.Contains("<td>3</td><td>1</td><td>0</td><td>1</td><td>1</td>", site.Html);
        Assert.Contains("<td>ZZTIU9</td><td>1</td>", site.Html);
        Assert.Contains("<td>ZZTINONE</td><td>EQ</td><td>1</td>", site.Html);
        Assert.Contains("HideShowGrid('2')", site.Html);
        // The client code ZZTIU1 is stored as the contact's internal id, and the quantity is
        // stored with four decimals.
        Assert.Equal("1 ZZTI1ZZTIC00001B100.0000", Trades());

        Import(site, "1", "0", csv);
        // Re-importing the same file moves the third summary cell from 0 to 1, while still only
        // one trade is stored.
        Assert.Contains("<td>3</td><td>1</td><td>1</td><td>1</td><td>1</td>", site.Html);
        Assert.Equal("1 ZZTI1ZZTIC00001B100.0000", Trades());
    }

    [Fact]
    public void EdfTradesOnOrBeforeTheLockDateAreLockedAndLaterOnesExpired()
    {
        Site.Sql("delete from Trans_ExchangeTrades where ExchangeTrades_TradeNumber like 'ZZTE%'");
        string row = "ZZTE1,{0},ZZTIU1,ZZTISYM,EQ,B,100,10.5,2026001,N\r\n";
        Site site = Site.Start();

        // With kind "0", a trade dated 2026-04-01 is refused as locked and one dated 2026-04-02 as
        // expired, whichever mode is chosen.
        Import(site, "0", "0", Head + string.Format(row, "2026-04-01"));
        Assert.Contains("alert('LOCKED: the file holds trades dated on or before 2026-04-01')", site.Html);
        foreach (string mode in new[] { "0", "1", "2" })
        {
            Import(site, "0", mode, Head + string.Format(row, "2026-04-02"));
            Assert.Contains("alert('EXPIRED: the licence does not cover trades after 1900-01-01')", site.Html);
        }
        Assert.Equal("0", Site.Query("select count(*) from Trans_ExchangeTrades where ExchangeTrades_TradeNumber like 'ZZTE%'").Rows[0][0].ToString());
        // A row with a bad date and missing columns gives an alert starting with ERROR.
        Import(site, "1", "0", Head + "ZZTE1,bad-date,ZZTIU1\r\n");
        Assert.Contains("alert('ERROR: ", site.Html);
    }

    [Fact]
    public void AFileOtherThanCsvOrTxtIsRefusedAndAFailedImportSaysWhy()
    {
        Site site = Site.Start();
        Import(site, "1", "0", Head, "zzti_trades.aspx");
        Assert.Contains("alert('InValid File Selection!')", site.Html);
        // An empty upload with no name only needs to produce some alert with a non-empty message.
        Import(site, "1", "0", "", "");
        Assert.Matches(@"alert\('[^']+'\)", site.Html);
    }
}
