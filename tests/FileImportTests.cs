/*
 * Posts upload files to three import pages and checks both the messages shown and the rows
 * written. Files turns a flat list of field name, file name and content triples into the map that
 * Site.PostFiles expects. Click builds a one-field button post, and Scalar reads the first cell of
 * a query. Uploaded tells whether an imported file was left in the site's upload folder. Each test
 * deletes its ZZ-prefixed rows first so that it can be run again.
 */
using System;
using System.Collections.Generic;
using Xunit;

public class FileImportTests
{
    /// <summary>
    /// Reads the arguments three at a time, so a count that is not a multiple of three throws
    /// IndexOutOfRangeException. An empty file name with empty content stands for a file box left
    /// blank. A call with no arguments gives an empty map.
    /// </summary>
    static Dictionary<string, Tuple<string, string>> Files(params string[] fieldNameText)
    {
        Dictionary<string, Tuple<string, string>> files = new Dictionary<string, Tuple<string, string>>();
        for (int i = 0; i < fieldNameText.Length; i += 3)
            files[fieldNameText[i]] = Tuple.Create(fieldNameText[i + 1], fieldNameText[i + 2]);
        return files;
    }

    static Dictionary<string, string> Click(string button, string text)
    {
        return new Dictionary<string, string> { { button, text } };
    }

    static string Scalar(string sql)
    {
        // An empty result throws at Rows[0]. A null aggregate becomes an empty string through
        // DBNull.ToString.
        return Site.Query(sql).Rows[0][0].ToString();
    }

    static bool Uploaded(string name)
    {
        return System.IO.File.Exists(System.IO.Path.Combine(Site.Root, "src", "ExportFiles", "Upload", name));
    }

    [Fact]
    public void IssuedCapitalFilesOfOneDayLandAndOfTwoDaysAreRefused()
    {
        Site.Sql("delete from Trans_IssuedCapital where IssuedCapital_Symbol like 'ZZIC%'");
        string page = "/management/frmupdateissuecapitaliframe.aspx";
        string ix = "Symbol,Series,ISIN,Security Name,Issued Shares,Face Value\r\nZZIC1,EQ,INE000Z01011,Zz One,1000000,10\r\n";
        string ff = "Free float\r\nSymbol,Series,ISIN,Security Name,Issued Shares,Face Value\r\nZZIC2,EQ,INE000Z01022,Zz Two,2000000,5\r\nZZIC3,BE,INE000Z01033,Zz Three,300,1\r\n";
        Site site = Site.Start();

        // The first GET fills the session's form, so the file posts carry the page's state fields.
        site.Get(page);
        // The two file names carry different day parts, so the page refuses the pair and writes no
        // rows.
        site.PostFiles(page, Click("BtnSave", "Import"), Files("IXUpload", "IX150426.csv", ix, "ffIXUpload", "ffIX160426.csv", ff));
        Assert.Contains("Please upload the both files of same day.", site.Html);
        Assert.Equal("0", Scalar("select count(*) from Trans_IssuedCapital where IssuedCapital_Symbol like 'ZZIC%'"));

        // When the day parts match, all three rows land: one from the index file and two from the
        // free float file. The free float file has an extra first line above its header.
        site.PostFiles(page, Click("BtnSave", "Import"), Files("IXUpload", "IX150426.csv", ix, "ffIXUpload", "ffIX150426.csv", ff));
        Assert.Contains("Save all data successfully.", site.Html);
        // The file contents carry no date, so the stored date can only come from the day part of
        // the file names.
        Assert.Equal("ZZIC1 1000000 ZZIC2 2000000 ZZIC3 300", Scalar("select string_agg(IssuedCapital_Symbol || ' ' || IssuedCapital_Shares, ' ' order by 1) from Trans_IssuedCapital where IssuedCapital_Symbol like 'ZZIC%' and IssuedCapital_Date = '2026-04-15'"));

        // With the index box blank, the free float file alone is still imported under its own day.
        site.PostFiles(page, Click("BtnSave", "Import"), Files("IXUpload", "", "", "ffIXUpload", "ffIX170426.csv", "Symbol,Series,ISIN,Security Name,Issued Shares,Face Value\r\nZZIC4,EQ,INE000Z01044,Zz Four,400,1\r\n"));
        Assert.Equal("ZZIC4", Scalar("select string_agg(IssuedCapital_Symbol, ' ') from Trans_IssuedCapital where IssuedCapital_Symbol like 'ZZIC%' and IssuedCapital_Date = '2026-04-17'"));
        // A file that does not end in csv is refused, and it is not left in the upload folder.
        site.PostFiles(page, Click("BtnSave", "Import"), Files("IXUpload", "IX170426.aspx", ix, "ffIXUpload", "", ""));
        Assert.Contains("InValid File Selection!", site.Html);
        Assert.False(Uploaded("IX170426.aspx"));
        // A name with no day part gives some error in lblMsgError. Only a non-empty label is
        // checked.
        site.PostFiles(page, Click("BtnSave", "Import"), Files("IXUpload", "IX.csv", ix, "ffIXUpload", "", ""));
        Assert.Matches("id=\"lblMsgError\"[^>]*>[^<]+<", site.Html);
    }

    [Fact]
    public void FundFilesLandAsCashBankEntries()
    {
        // Seeds the clearing bank account that the import books against and removes any earlier
        // entries for sub-account ZZFU1.
        Site.Sql("delete from Trans_CashBank where CashBank_SubAccount = 'ZZFU1'; delete from Master_MainAccount where MainAccount_AccountCode = 'ZZFB1';"
            + "insert into Master_MainAccount (MainAccount_AccountCode, MainAccount_Name, MainAccount_BankAcNumber, MainAccount_BankCashType, MainAccount_BankAccountType, MainAccount_BankCompany, MainAccount_ExchangeSegment) values ('ZZFB1', 'Zz Clearing', '999', 'Bank', 'Clearing', 'COR0000001', 1)");
        string page = "/management/frmFundFilesFO.aspx";
        Site site = Site.Start();
        // A plain HttpClient has none of the session's cookies, so this request gets the sign-off
        // script instead of the page.
        Assert.Contains("SignOff();", new System.Net.Http.HttpClient().GetStringAsync(new Uri(site.Response.RequestMessage.RequestUri, page)).Result);
        site.Get(page);
        // Each bank appears in the list as its code, its name and its account number in brackets.
        Assert.Contains("ZZFB1 - Zz Clearing [999]", site.Html);
        // ddlBank picks the seeded account. txtBank_hidden gives the bank name that the final
        // query filters on.
        site.PostFiles(page, new Dictionary<string, string> { { "BtnSave", "Import" }, { "ddlBank", "ZZFB1" }, { "txtBank_hidden", "Zz Bank" } },
            Files("BK01File", "F_BK01_150426.csv", "Date,Client,Instrument,Amount\r\n15-04-2026,ZZFU1,000123,25000.00\r\n",
                  "BK02File", "F_BK02_150426.csv", "Header\r\n15042026000456,ZZFU1,Zz,Bank,1,IFSC,1437.50\r\n"));
        Assert.Contains("Import Successfully!", site.Html);
        // Both file boxes are sent with empty names, which the page rejects before reading
        // anything.
        site.PostFiles(page, new Dictionary<string, string> { { "BtnSave", "Import" } }, Files("BK01File", "", "", "BK02File", "", ""));
        Assert.Contains("alert('Selected File Cannot Be Blank!')", site.Html);
        site.PostFiles(page, new Dictionary<string, string> { { "BtnSave", "Import" } }, Files("BK01File", "F_BK01_160426.aspx", "Date\r\n", "BK02File", "", ""));
        Assert.Contains("alert('InValid File Selection!')", site.Html);
        // A non-numeric amount must raise some alert other than the success text, which the
        // negative lookahead excludes.
        site.PostFiles(page, new Dictionary<string, string> { { "BtnSave", "Import" } }, Files("BK01File", "F_BK01_160426.csv", "Date\r\n16-04-2026,ZZFU1,000789,abc\r\n", "BK02File", "", ""));
        Assert.Matches(@"alert\('(?!Import Successfully)[^']+'\)", site.Html);
        // Only the first import's two rows exist, so the failed import added nothing. BK01 gives a
        // deposit with instrument 000123, and BK02 a withdrawal whose leading field ends in the
        // instrument 000456. CashBank_BRS is 0 on both rows.
        Assert.Equal("2026-04-15 000123 25000.0000 0.0000 0|2026-04-15 000456 0.0000 1437.5000 0", Scalar("select string_agg(to_char(CashBank_InstrumentDate, 'YYYY-MM-DD') || ' ' || CashBank_InstrumentNumber || ' ' || CashBank_AmountDeposit || ' ' || CashBank_AmountWithdrawl || ' ' || CashBank_BRS, '|' order by CashBank_InstrumentNumber) from Trans_CashBank where CashBank_SubAccount = 'ZZFU1' and CashBank_MainAccount = 'ZZFB1' and CashBank_BankName = 'Zz Bank'"));
    }

    [Fact]
    public void SttFileLandsAndReImportReplacesIt()
    {
        Site.Sql("delete from Trans_STTMCXSX where STT_ClientCode = 'ZZSU1'");
        string page = "/management/sttcmiframe_MCXSX.aspx";
        Site site = Site.Start();
        site.Get(page);
        // Files() sends no file part at all, which the page reports as a blank selection.
        site.PostFiles(page, Click("BtnSave", "Import STT"), Files());
        Assert.Contains("Selected File Cannot Be Blank!", site.Html);

        site.PostFiles(page, Click("BtnSave", "Import STT"), Files("MarketStatsSelectFile", "stt150426.csv", "Trade Date,Client,Taxable Value,STT\r\n15-04-2026,ZZSU1,100000,25\r\n"));
        Assert.Contains("STT File Imported Successfully!", site.Html);
        // The trade date and both amounts are stored from the one data row, for company
        // COR0000001.
        Assert.Equal("2026-04-15 100000.0000 25.0000", Scalar("select to_char(STT_Date, 'YYYY-MM-DD') || ' ' || STT_TaxableValue || ' ' || STT_Amount from Trans_STTMCXSX where STT_ClientCode = 'ZZSU1' and STT_CompanyID = 'COR0000001'"));

        // Re-import uses a different button and gives the file name in hdfname. The count of 1
        // shows that the row was replaced and not added. The copy in the upload folder is gone
        // afterwards.
        site.PostFiles(page, new Dictionary<string, string> { { "btnYes", "Re-import STT" }, { "hdfname", "stt150426.csv" } }, Files("MarketStatsSelectFile", "stt150426.csv", "Trade Date,Client,Taxable Value,STT\r\n15-04-2026,ZZSU1,200000,50\r\n"));
        Assert.Contains("Import Successfully!", site.Html);
        Assert.Equal("1 50.0000", Scalar("select count(*) || ' ' || max(STT_Amount) from Trans_STTMCXSX where STT_ClientCode = 'ZZSU1' and STT_CompanyID = 'COR0000001'"));
        Assert.False(Uploaded("stt150426.csv"));

        site.PostFiles(page, Click("BtnSave", "Import STT"), Files("MarketStatsSelectFile", "stt160426.aspx", "Trade Date\r\n"));
        Assert.Contains("alert('InValid File Selection!')", site.Html);
        site.PostFiles(page, Click("BtnSave", "Import STT"), Files("MarketStatsSelectFile", "stt160426.csv", "Trade Date\r\n16-04-2026,ZZSU1,abc,1\r\n"));
        // A taxable value of abc must raise some alert other than success, and no uploaded copy
        // may remain.
        Assert.Matches(@"alert\('(?!STT File Imported)[^']+'\)", site.Html);
        Assert.False(Uploaded("stt160426.csv"));
    }
}
