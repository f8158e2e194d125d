/*
 * Drives grid pages by posting the fields that a grid postback sends, then checks the table rows
 * and the returned HTML. Event builds the __EVENTTARGET and __EVENTARGUMENT pair. Site lays that
 * pair over the fields read from the last page, so the view state goes along with it. Each test
 * seeds rows with 961xx ids and deletes those ids first.
 */
using System.Collections.Generic;
using Xunit;

public class GridPagesTests
{
    static Dictionary<string, string> Event(string target, string argument)
    {
        return new Dictionary<string, string> { { "__EVENTTARGET", target }, { "__EVENTARGUMENT", argument } };
    }

    static string Scalar(string sql)
    {
        return Site.Query(sql).Rows[0][0].ToString();
    }

    [Fact]
    public void DutyRatesListDeleteAndExportCsv()
    {
        // Two rates for one asset run in opposite directions between two seeded exchanges, so each
        // row's from and to columns can be told apart.
        Site.Sql("delete from Trans_IntDutyRates where IntDutyRates_ID in (96101, 96102); delete from Master_Products where Products_ID = 96101; delete from Master_Exchange where Exchange_ID in (96101, 96102);"
            + "insert into Master_Products (Products_ID, Products_Name, Products_ShortName) values (96101, 'Zz Duty Asset', 'ZZDA');"
            + "insert into Master_Exchange (Exchange_ID, Exchange_ShortName) values (96101, 'ZZX1'), (96102, 'ZZX2');"
            + "insert into Trans_IntDutyRates (IntDutyRates_ID, IntDutyRates_Date, IntDutyRates_AssetID, IntDutyRates_ExchangeFrom, IntDutyRates_ExchangeTo, IntDutyRates_Rate, IntDutyRates_ExchangeSegmentID) values (96101, '2026-05-02', 96101, 96101, 96102, 0.25, 1), (96102, '2026-05-03', 96101, 96102, 96101, 0.5, 1)");
        string page = "/management/DutyRatesMaster_Int.aspx";
        Site site = Site.Start();
        site.Get(page);
        // Dates render as day, short month and year. The asset is shown as its name with the short
        // name in brackets, and the rate with four decimals.
        Assert.Contains("<td>96101</td><td>02 May 2026</td><td>Zz Duty Asset [ ZZDA ]</td><td>ZZX1</td><td>ZZX2</td><td>0.2500</td>", site.Html);
        // The quotes around the id in the status link arrive HTML-encoded as &#39;.
        Assert.Contains("Changestatus(&#39;96102&#39;)", site.Html);

        // The argument D:96101 deletes that rate only. The grid in the reply no longer lists it.
        site.Post(page, Event("grid", "D:96101"));
        Assert.Equal("96102", Scalar("select string_agg(IntDutyRates_ID::text, ',') from Trans_IntDutyRates where IntDutyRates_AssetID = 96101"));
        Assert.DoesNotContain("<td>96101</td>", site.Html);

        // Choosing option 4 of cmbExport returns a CSV download instead of a page. Send keeps the
        // previous form for replies that are not HTML.
        site.Post(page, new Dictionary<string, string> { { "__EVENTTARGET", "cmbExport" }, { "cmbExport", "4" } });
        Assert.Equal("DutyRates.csv", site.Response.Content.Headers.ContentDisposition.FileName);
        // Html now holds the CSV text. The row's exchanges come out in its own order, from ZZX2 to
        // ZZX1.
        Assert.Contains("96102,03 May 2026,Zz Duty Asset [ ZZDA ],ZZX2,ZZX1,0.5000", site.Html);
    }

    [Fact]
    public void SettlementDeleteRemovesOneAndRefusesTradedAndActive()
    {
        // 96101 has a trade with its number and suffix, and 96102 has none. 96103 is the one the
        // page refuses as active in the MCX view.
        Site.Sql("delete from Master_Settlements where Settlements_ID between 96101 and 96103; delete from Trans_ExchangeTrades where ExchangeTrades_SettlementNumber = '9906661';"
            + "insert into Master_Settlements (Settlements_ID, Settlements_Type, Settlements_Number, Settlements_TypeSuffix, Settlements_StartDateTime, Settlements_ExchangeSegmentID, Settlements_FinYear) values"
            + " (96101, 'Zz', '9906661', 'N', '2026-06-01', 1, '2026-2027'), (96102, 'Zz', '9906662', 'N', '2026-06-02', 1, '2026-2027'), (96103, 'Zz', '2026001', 'N', '2026-04-01', 1, '2026-2027');"
            + "insert into Trans_ExchangeTrades (ExchangeTrades_SettlementNumber, ExchangeTrades_SettlementType) values ('9906661', 'N')");
        string page = "/management/SettlementCalendar.aspx?requesttype=CM";
        Site site = Site.Start();
        site.Get(page);
        Assert.Contains("<td>Zz</td><td>9906662</td><td>N</td><td>02 Jun 2026</td>", site.Html);

        // Both deletes are tried. Only the untraded settlement goes, and the traded one keeps its
        // delete link.
        site.Post(page, Event("CalendarGrid", "C:Delete~96102"));
        site.Post(page, Event("CalendarGrid", "C:Delete~96101"));
        Assert.Equal("96101,96103", Scalar("select string_agg(Settlements_ID::text, ',' order by 1) from Master_Settlements where Settlements_ID between 96101 and 96103"));
        Assert.Contains("DeleteSettlement('96101')", site.Html);
        Assert.DoesNotContain("DeleteSettlement('96102')", site.Html);

        page = "/management/SettlementCalendar.aspx?requesttype=MCX";
        site = Site.Start();
        site.Get(page);
        // A new session opens the MCX view. The callback reply carries the refusal in
        // cpSameSettlement, and the row stays.
        site.Post(page, Event("CalendarGrid", "C:Delete~96103"));
        Assert.Contains("'cpSameSettlement':'You Can Not Delete The Active Settlement!!!'", site.Html);
        Assert.Equal("1", Scalar("select count(*) from Master_Settlements where Settlements_ID = 96103"));
    }

    [Fact]
    public void SettlementDeleteInOtherSegmentKeepsTheSession()
    {
        Site.Sql("delete from Master_Settlements where Settlements_ID in (96104, 96105); insert into Master_Settlements (Settlements_ID, Settlements_Type, Settlements_Number, Settlements_TypeSuffix,"
            + " Settlements_ExchangeSegmentID, Settlements_FinYear) values (96104, 'Zz', '9906664', 'N', 1, '2026-2027'), (96105, 'Zz', '9906665', 'N', 1, '2026-2027')");
        string page = "/management/SettlementCalendar.aspx?requesttype=MCX";
        Site site = Site.Start();
        site.Get(page);
        // After a delete in the MCX view, a C:All callback in the same session still lists the
        // other settlement. This shows the session and the grid survive the delete.
        site.Post(page, Event("CalendarGrid", "C:Delete~96104"));
        site.Post(page, Event("CalendarGrid", "C:All"));
        Assert.Contains("DeleteSettlement('96105')", site.Html);
        Assert.DoesNotContain("DeleteSettlement('96104')", site.Html);
    }
}
