/*
 * Drives the demat transaction add and edit page through a signed-in session and checks the row it
 * stores. Open deletes and reseeds the client, scrip and settlement rows, plus any earlier rows
 * for the given own-account number, then loads the page so that its form is posted back by the
 * next Save. Save clicks the Save button and requires the close-window script in the reply. Row
 * flattens the saved row into one slash-joined string, so each test checks every column with a
 * single comparison. The last test reads the joint holders page for a seeded account instead.
 */
using System.Collections.Generic;
using System.Data;
using Xunit;

public class DematTests
{
    // Client U10CL00003 of branch 7, scrip 1010 with its ISIN, settlement 1010 (2026101/N); rows of account ac.
    static Site Open(string url, int ac)
    {
        // One batch deletes and then inserts, so a rerun starts from the same rows. The account
        // number is concatenated as text, which matches how Row filters
        // DematTransactions_OwnAccountS.
        Site.Sql("delete from Trans_DematTransactions where DematTransactions_OwnAccountS = '" + ac + "';"
            + "delete from tbl_master_contact where cnt_internalId = 'U10CL00003'; delete from Master_Equity where Equity_SeriesID = 1010; delete from Master_Settlements where Settlements_ID = 1010;"
            + "insert into tbl_master_contact (cnt_internalId, cnt_UCC, cnt_firstName, cnt_lastName, cnt_branchid) values ('U10CL00003', 'U1003', 'Mina', 'Shah', 7);"
            + "insert into Master_Equity (Equity_SeriesID, Equity_TickerSymbol, Equity_Series, Equity_ISIN) values (1010, 'UCCTEST', 'EQ', 'INE010A01010');"
            + "insert into Master_Settlements (Settlements_ID, Settlements_Number, Settlements_TypeSuffix, Settlements_ExchangeSegmentID, Settlements_FinYear) values (1010, '2026101', 'N', 1, '2026-2027')");
        // The session comes from UccUploadTests.SignIn. The GET that follows fills its remembered
        // form, and Save posts that form back with its own fields laid over it.
        Site site = UccUploadTests.SignIn();
        site.Get(url);
        return site;
    }

    static string Save(Site site, string url, Dictionary<string, string> fields)
    {
        // Sending the button's name and text makes the post count as a click on Save.
        fields["btnSave"] = "Save";
        string html = site.Post(url, fields);
        // A reply without the script that closes the parent edit window fails the test here. A
        // validation message in its place is one such reply.
        Assert.Contains("parent.editwin.close()", html);
        return html;
    }

    static DataRow Row(int ac)
    {
        // Rows[0] throws when the account has no row, so a save that wrote nothing fails here.
        // Quantity is cast to float8, so 150 prints as 150. The last two columns are joined with
        // no slash, so their values run together at the end of the string.
        return Site.Query("select DematTransactions_ID as id, DematTransactions_FinYear || '/' || DematTransactions_Date::date || '/' || DematTransactions_CompanyID || '/' || DematTransactions_SegmentID || '/' || DematTransactions_CustomerID"
            + " || '/' || DematTransactions_BranchID || '/' || DematTransactions_ProductSeriesID || '/' || DematTransactions_ISIN || '/' || DematTransactions_Type || '/' || DematTransactions_SettlementNumberS || '/' || DematTransactions_SettlementTypeS"
            + " || '/' || DematTransactions_Quantity::float8 || '/' || DematTransactions_Remarks || '/' || DematTransactions_GenerationType || DematTransactions_IsAuthorized as r from Trans_DematTransactions where DematTransactions_OwnAccountS = '" + ac + "'").Rows[0];
    }

    [Fact]
    public void AddTypeCThenEditIt()
    {
        string add = "/management/frmDematAddNew.aspx?id=ADD&type=C&ac=10101";
        Site site = Open(add, 10101);
        // Type C renders the settlement row. Type B, in the next test, must not.
        Assert.Contains("id=\"trSett\"", site.Html);
        Save(site, add, new Dictionary<string, string> { { "txtClient_hidden", "U10CL00003" }, { "txtScrip_hidden", "1010" }, { "txtISIN", "INE010A01010" },
            { "txtSettlementNo_hidden", "1010" }, { "txtQuantity", "150" }, { "TxtRemarks", "opening" } });
        DataRow row = Row(10101);
        // The stored settlement is the settlement's number and suffix, 2026101 and N, and not the
        // id 1010 that the form sent.
        Assert.Equal("2026-2027/2026-04-01/COR0000001/1010/U10CL00003/7/1010/INE010A01010/OP/2026101/N/150/opening/MX", row["r"]);

        // The edit URL puts the saved row's id where ADD was.
        string edit = "/management/frmDematAddNew.aspx?id=" + row["id"] + "&type=C";
        string html = site.Get(edit);
        // The visible boxes get display text: the client name with the UCC in brackets, the ticker
        // with its series, and the settlement number with its suffix. The hidden field keeps the
        // settlement id.
        Assert.Contains("value=\"Mina  Shah[U1003]\"", html);
        Assert.Contains("value=\"UCCTEST [EQ]\"", html);
        Assert.Contains("value=\"2026101[N]\"", html);
        Assert.Contains("id=\"txtSettlementNo_hidden\" type=\"hidden\" value=\"1010\"", html);
        // Only quantity and remarks are given. Client, scrip and settlement go back from the form
        // read on the edit page's load, so the expected row keeps them.
        Save(site, edit, new Dictionary<string, string> { { "txtQuantity", "175" }, { "TxtRemarks", "edited" } });
        Assert.Equal("2026-2027/2026-04-01/COR0000001/1010/U10CL00003/7/1010/INE010A01010/OP/2026101/N/175/edited/MX", Row(10101)["r"]);
    }

    [Fact]
    public void TypeBIsOwnWithoutSettlement()
    {
        string add = "/management/frmDematAddNew.aspx?id=ADD&type=B&ac=10102";
        Site site = Open(add, 10102);
        // With type B there is no settlement row at all, so the id must not appear anywhere in the
        // page.
        Assert.DoesNotContain("trSett", site.Html);
        Save(site, add, new Dictionary<string, string> { { "txtClient_hidden", "U10CL00003" }, { "txtScrip_hidden", "1010" }, { "txtISIN", "INE010A01010" }, { "txtQuantity", "20" }, { "TxtRemarks", "own" } });
        // Without a settlement, type B stores Own and O in the settlement number and type columns.
        Assert.Equal("2026-2027/2026-04-01/COR0000001/1010/U10CL00003/7/1010/INE010A01010/OP/Own/O/20/own/MX", Row(10102)["r"]);
    }

    [Fact]
    public void EditTypeCKeepsSettlementType()
    {
        string add = "/management/frmDematAddNew.aspx?id=ADD&type=C&ac=10104";
        Site site = Open(add, 10104);
        // Settlement 1011 has the same number as 1010 but suffix W. The final assertion shows that
        // editing keeps W instead of the N of the other settlement with that number.
        Site.Sql("delete from Master_Settlements where Settlements_ID = 1011; insert into Master_Settlements (Settlements_ID, Settlements_Number, Settlements_TypeSuffix, Settlements_ExchangeSegmentID, Settlements_FinYear) values (1011, '2026101', 'W', 1, '2026-2027')");
        Save(site, add, new Dictionary<string, string> { { "txtClient_hidden", "U10CL00003" }, { "txtScrip_hidden", "1010" }, { "txtISIN", "INE010A01010" }, { "txtSettlementNo_hidden", "1011" }, { "txtQuantity", "10" }, { "TxtRemarks", "t2t" } });
        string edit = "/management/frmDematAddNew.aspx?id=" + Row(10104)["id"] + "&type=C";
        site.Get(edit);
        // Only quantity is posted. The remarks t2t survive because they come back from the loaded
        // form.
        Save(site, edit, new Dictionary<string, string> { { "txtQuantity", "12" } });
        Assert.Equal("2026-2027/2026-04-01/COR0000001/1010/U10CL00003/7/1010/INE010A01010/OP/2026101/W/12/t2t/MX", Row(10104)["r"]);
    }

    [Fact]
    public void EditTypeAKeepsMargin()
    {
        string add = "/management/frmDematAddNew.aspx?id=ADD&type=A&ac=10103";
        Site site = Open(add, 10103);
        Save(site, add, new Dictionary<string, string> { { "txtClient_hidden", "U10CL00003" }, { "txtScrip_hidden", "1010" }, { "txtISIN", "INE010A01010" }, { "txtQuantity", "30" }, { "TxtRemarks", "margin" } });
        string edit = "/management/frmDematAddNew.aspx?id=" + Row(10103)["id"] + "&type=A";
        site.Get(edit);
        Save(site, edit, new Dictionary<string, string> { { "txtQuantity", "35" } });
        // Type A stores Margin and M where type C stores the settlement.
        Assert.Equal("2026-2027/2026-04-01/COR0000001/1010/U10CL00003/7/1010/INE010A01010/OP/Margin/M/35/margin/MX", Row(10103)["r"]);
    }

    [Fact]
    public void JointHoldersShowsSecondAndThirdHolder()
    {
        // The seeded account has second and third holder details only, and the page must show
        // them.
        Site.Sql("delete from Master_NsdlClients where NsdlClients_BenAccountID = 'IN30101010101010';"
            + "insert into Master_NsdlClients (NsdlClients_BenAccountID, NsdlClients_BenSecondHolderName, NsdlClients_SecondHolderPAN, NsdlClients_SecondHolderSMSFlag, NsdlClients_BenThirdHolderName, NsdlClients_ThirdHolderFatherHusbandName, NsdlClients_ThirdHolderEmail)"
            + " values ('IN30101010101010', 'Arun Shah', 'ABCPS1234K', 'Y', 'Leela Shah', 'Arun Shah', 'leela@example.com')");
        // A fresh signed-in session is enough here, since the joint holders page does not use the
        // demat rows that Open resets.
        string html = Site.Start().Get("/management/frmNsdlClients_JointHolders.aspx?Id=IN30101010101010");
        // The patterns allow other attributes between the id and the closing bracket, and
        // whitespace before the text.
        Assert.Matches("id=\"memoSecondName\"[^>]*>\\s*Arun Shah<", html);
        // For these inputs the value attribute comes before the id, so the patterns require that
        // order.
        Assert.Matches("value=\"ABCPS1234K\"[^>]*id=\"txtSecondPAN\"", html);
        Assert.Matches("value=\"Y\"[^>]*id=\"txtSecondSMS\"", html);
        Assert.Matches("id=\"memoThirdName\"[^>]*>\\s*Leela Shah<", html);
        Assert.Matches("id=\"memoThirdFatherHusbandName\"[^>]*>\\s*Arun Shah<", html);
        Assert.Matches("id=\"memoThirdEmail\"[^>]*>\\s*leela@example.com<", html);
    }
}
