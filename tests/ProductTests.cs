/*
 * Checks two commodity product pages. One is a callback panel that edits a row's cycle and
 * delivery mode. The other is a details page that saves product flags for the product named in its
 * query string. Scalar reads one cell of a query.
 */
using System.Collections.Generic;
using Xunit;

public class ProductTests
{
    static string Scalar(string sql)
    {
        return Site.Query(sql).Rows[0][0].ToString();
    }

    [Fact]
    public void CallbackPanelEditsCycleAndDeliveryMode()
    {
        // The commodity row is seeded without a delivery mode.
        Site.Sql("delete from Master_Commodity where Commodity_ProductSeriesID = 96101; delete from Master_Products where Products_ID = 96111;"
            + "insert into Master_Products (Products_ID, Products_Name, Products_ProductTypeID) values (96111, 'Zz Gold', 10);"
            + "insert into Master_Commodity (Commodity_ProductSeriesID, Commodity_ProductID, Commodity_TickerCode, Commodity_TickerSymbol, Commodity_Cycle, Commodity_ExchangeSegmentID) values (96101, 96111, 'ZZG1', 'ZZGOLD', 'Monthly', 14)");
        string page = "/management/frmProductCommodity_iframe.aspx";
        Site site = Site.Start();
        site.Get(page);
        // A row with no delivery mode set shows B in that column.
        Assert.Contains("<td>Zz Gold</td><td>ZZG1</td><td>ZZGOLD</td><td>Monthly</td><td>B</td><td><a href=\"javascript:EditRow('96101')\">", site.Html);

        // C:Edit~96101 loads the row into the edit boxes, which Site then keeps as form fields.
        site.Post(page, new Dictionary<string, string> { { "__EVENTTARGET", "ASPxCallbackPanel1" }, { "__EVENTARGUMENT", "C:Edit~96101" } });
        Assert.Contains("value=\"Monthly\" name=\"txtCycle\"", site.Html);
        Assert.Contains("name=\"hdnID\" value=\"96101\"", site.Html);

        // Only cycle and mode are given. hdnID goes back from the kept form, and that field
        // identifies the row being saved.
        site.Post(page, new Dictionary<string, string> { { "__EVENTTARGET", "ASPxCallbackPanel1" }, { "__EVENTARGUMENT", "C:Save" }, { "txtCycle", "Weekly" }, { "ddlDeliveryMode", "D" } });
        Assert.Equal("Weekly D", Scalar("select Commodity_Cycle || ' ' || Commodity_DeliveryMode from Master_Commodity where Commodity_ProductSeriesID = 96101"));
        Assert.Contains("<td>Zz Gold</td><td>ZZG1</td><td>ZZGOLD</td><td>Weekly</td><td>D</td>", site.Html);
    }

    [Fact]
    public void FlagsSaveChangesProductAndUnknownProductFails()
    {
        Site.Sql("delete from Master_Products where Products_ID in (96112, 96199); insert into Master_Products (Products_ID, Products_Name) values (96112, 'Zz Flags')");
        // The id parameter is a comma list, and its third item appears as a field value on the
        // page.
        string page = "/management/frmProductComEditDetails.aspx?id=96112,Zz Flags,Bullion,FUTCOM,XX,E";
        Site site = Site.Start();
        site.Get(page);
        Assert.Contains("value=\"Bullion\"", site.Html);
        // Dropdown values 2 and 1 are stored as N in Products_CTT and Y in Products_RMSFee.
        site.Post(page, new Dictionary<string, string> { { "ddlProductCtt", "2" }, { "ddlRMS", "1" }, { "btnSave", "Save" } });
        Assert.Contains("alert('Record Updated Successfully');parent.editwin.close();", site.Html);
        Assert.Equal("N Y", Scalar("select Products_CTT || ' ' || Products_RMSFee from Master_Products where Products_ID = 96112"));

        // Product 96199 is deleted above and never inserted, so the save has no row to update and
        // reports failure.
        page = "/management/frmProductComEditDetails.aspx?id=96199,Zz None,,,,";
        site.Get(page);
        site.Post(page, new Dictionary<string, string> { { "btnSave", "Save" } });
        Assert.Contains("alert('Record Updation Failed');", site.Html);
    }
}
