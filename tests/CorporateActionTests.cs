/*
 * Drives the bonus/split and dividend pages through a fresh Site session for each post. Each test
 * seeds three trades on its own product series, so tests don't touch each other's rows. It then
 * posts the generate form with an asset, factor, ex-date and G or U mode, and checks both the
 * page's RecordDisplay message and the quantity/price that Trade reads back from the database.
 */
using System.Collections.Generic;
using Xunit;

public class CorporateActionTests
{
    static Site Adjust(string page, string asset, string factor, string generate)
    {
        Site site = Site.Start();
        string url = "/management/" + page + ".aspx";
        site.Get(url);
        // DtExDate is day-first, so 10-04-2026 is 10 April 2026: CA1 (2 April) falls before it and
        // CA2 (15 April) after it.
        site.Post(url, new Dictionary<string, string> { { "txtAsset_hidden", asset }, { "txtAdjFact", factor }, { "DtExDate", "10-04-2026" }, { "dllGenerate", generate }, { "BtnGenerate", "Generate" } });
        return site;
    }

    // Trades of series s: CA1 before the ex-date, CA2 after it, CA3 before it in another settlement.
    static void Trades(int s)
    {
        // Adjustment records are deleted before the trades they refer to, so every run starts from
        // the same three trades.
        Site.Sql("delete from Trans_CorporateActionAdj where CorporateActionAdj_TradeID in (select ExchangeTrades_ID from Trans_ExchangeTrades where ExchangeTrades_ProductSeriesID = " + s + ");"
            + "delete from Trans_ExchangeTrades where ExchangeTrades_ProductSeriesID = " + s + ";"
            + "insert into Trans_ExchangeTrades (ExchangeTrades_CompanyID, ExchangeTrades_Segment, ExchangeTrades_TradeNumber, ExchangeTrades_TradeDate, ExchangeTrades_CustomerID,"
            + " ExchangeTrades_ProductSeriesID, ExchangeTrades_BuySell, ExchangeTrades_Quantity, ExchangeTrades_Price, ExchangeTrades_SettlementNumber, ExchangeTrades_SettlementType) values"
            + " ('COR0000001', 1, 'CA1', '2026-04-02', 'CA', " + s + ", 'B', 100, 1450.5, '2026001', 'N'),"
            + " ('COR0000001', 1, 'CA2', '2026-04-15', 'CA', " + s + ", 'S', 10, 1400, '2026001', 'N'),"
            + " ('COR0000001', 1, 'CA3', '2026-04-02', 'CA', " + s + ", 'B', 100, 1450.5, '2026002', 'N')");
    }

    static string Trade(int s, string no)
    {
        // Casting to float8 gives text such as 200/725.25, without padded decimals, which the
        // asserts compare as plain strings.
        return Site.Query("select ExchangeTrades_Quantity::float8 || '/' || ExchangeTrades_Price::float8 from Trans_ExchangeTrades where ExchangeTrades_ProductSeriesID = "
            + s + " and ExchangeTrades_TradeNumber = '" + no + "'").Rows[0][0].ToString();
    }

    [Fact]
    public void BonusSplitAdjustsTradesBeforeExDateOnceAndTakesItBack()
    {
        Trades(905011);
        // Factor 2 doubles CA1's quantity and halves its price: 100 at 1450.5 becomes 200 at
        // 725.25.
        Assert.Contains("RecordDisplay('Bonus/Split adjustment done for 1 trade(s).')", Adjust("CorporateActionAdjChangeBonusSplit", "905011", "2", "G").Html);
        Assert.Equal("200/725.25", Trade(905011, "CA1"));
        Assert.Equal("10/1400", Trade(905011, "CA2"));
        Assert.Equal("100/1450.5", Trade(905011, "CA3"));
        // A second generate finds nothing, so each trade is adjusted once; the U run below then
        // restores 100/1450.5.
        Assert.Contains("RecordDisplay('No trades found to adjust!')", Adjust("CorporateActionAdjChangeBonusSplit", "905011", "2", "G").Html);
        Assert.Equal("200/725.25", Trade(905011, "CA1"));
        Assert.Contains("RecordDisplay('Adjustment taken back for 1 trade(s).')", Adjust("CorporateActionAdjChangeBonusSplit", "905011", "2", "U").Html);
        Assert.Equal("100/1450.5", Trade(905011, "CA1"));
    }

    [Fact]
    public void DividendAdjustsPriceOfTradesBeforeExDate()
    {
        Trades(905012);
        // Factor 0.98 scales only the price: 1450.5 × 0.98 = 1421.49, while the quantity stays
        // 100.
        Assert.Contains("RecordDisplay('Dividend adjustment done for 1 trade(s).')", Adjust("CorporateActionAdjForDividend", "905012", "0.98", "G").Html);
        Assert.Equal("100/1421.49", Trade(905012, "CA1"));
        Assert.Equal("10/1400", Trade(905012, "CA2"));
    }

    [Fact]
    public void WithoutAssetAsksForIt()
    {
        // No trades are seeded because the page stops at the empty asset.
        Assert.Contains("RecordDisplay('Please Select Asset!')", Adjust("CorporateActionAdjForDividend", "", "2", "G").Html);
    }
}
