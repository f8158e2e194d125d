/*
 * Exercises the demat export page from start to finish. Show seeds one DP account with two
 * same-day instructions, id*10+1 intra-depository and id*10+2 inter-depository. It also clears
 * that batch's Trans_ExportFiles rows and the GS_CDSLENCRYPTION setting, then opens a session and
 * posts Show. Export posts both instructions as one batch and overlays per-test fields. Download
 * posts the download button and decodes the body, and Recorded reads the stored file name and DP.
 * Each test calls these in that order on one session, since later posts go to the same page state.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using Xunit;

public class DematExportTests
{
    // One DP account (id) with today's instructions (ids id*10+1, +2) of the given kind (TR or POA).
    static Site Show(int id, string dpid, string client, string kind, string trans)
    {
        // Master_DPAccounts is filled by position with seven values. Removing GS_CDSLENCRYPTION
        // here means the setting is absent unless a test inserts it after calling Show.
        Site.Sql("delete from Trans_DematTransactions where DematTransactions_OwnAccountS = '" + id + "'; delete from Master_DPAccounts where DPAccounts_ID = " + id
            + "; delete from Trans_ExportFiles where ExportFiles_BatchNumber = '" + id + "'; delete from config_globalsettings where GlobalSettings_Name = 'GS_CDSLENCRYPTION'"
            + "; insert into Master_DPAccounts values (" + id + ", 'COR0000001', 'Acc" + id + "', '" + dpid + "', '" + client + "', '[OWN]', '')"
            + "; insert into Trans_DematTransactions (DematTransactions_ID, DematTransactions_Date, DematTransactions_Type, DematTransactions_OwnAccountS, DematTransactions_ISIN, DematTransactions_Quantity,"
            + " DematTransactions_TransactionType, DematTransactions_DPIDT, DematTransactions_ClientIDT, DematTransactions_SettlementNumberS, DematTransactions_SettlementTypeS) values"
            + " (" + (id * 10 + 1) + ", current_date, '" + kind + "', '" + id + "', 'INE001A01036', 100, 'Intra-Depository', 'IN300214', '20000002', '2026001', 'N'),"
            + " (" + (id * 10 + 2) + ", current_date, '" + kind + "', '" + id + "', 'INE002A01018', 5, 'Inter-Depository', '12010600', '00009999', '2026001', 'N')");
        Site site = Site.Start();
        site.Get("/management/frm_ExportNsdlDematTransaction.aspx");
        // The account is passed tilde-joined as id~dpid~client~.
        site.Post("/management/frm_ExportNsdlDematTransaction.aspx", new Dictionary<string, string> { { "txtAccName_hidden", id + "~" + dpid + "~" + client + "~" },
            { "hidType", trans }, { "ddlTrans", trans }, { "Button1", "Show" } });
        return site;
    }

    static string Export(Site site, int id, string dp, string trans, Dictionary<string, string> more)
    {
        // Each instruction is listed as id~dp~type~settlement followed by a comma. By default bt
        // is rbtnNewBatch with hidNewBatchNum equal to the account id.
        Dictionary<string, string> f = new Dictionary<string, string> { { "hidBatchToGenerate", (id * 10 + 1) + "~" + dp + "~Intra-Depository~2026001," + (id * 10 + 2) + "~" + dp + "~Inter-Depository~2026001," },
            { "hidTransactionBatch", "Intra-Depository-" + dp }, { "hidNewBatchNum", id.ToString() }, { "bt", "rbtnNewBatch" }, { "txtBatch", id.ToString() }, { "hidAccId", id.ToString() }, { "ddlTrans", trans }, { "btnExport", "Export" } };
        // Keys in more replace these defaults rather than being added next to them.
        foreach (var m in more) f[m.Key] = m.Value;
        return site.Post("/management/frm_ExportNsdlDematTransaction.aspx", f);
    }

    static string Download(Site site)
    {
        site.Post("/management/frm_ExportNsdlDematTransaction.aspx", new Dictionary<string, string> { { "btnDownload", "Download" } });
        // Body holds the raw bytes of the last response, here the downloaded file.
        return Encoding.UTF8.GetString(site.Body);
    }

    static DataTable Recorded(int id)
    {
        return Site.Query("select ExportFiles_Name, ExportFiles_DPID from Trans_ExportFiles where ExportFiles_BatchNumber = '" + id + "'");
    }

    [Fact]
    public void NsdlBatchSummaryExportDownloadAndBatchExists()
    {
        // Account 9104 shares this DP, so instructions it left from an earlier run are removed
        // before this account's next batch number is read.
        Site.Sql("delete from Trans_DematTransactions where DematTransactions_OwnAccountS = '9104'");
        Site site = Show(9101, "IN300128", "10000001", "TR", "1");
        // Summary rows read id~depository~type~settlement: 91012 is account 9101's
        // inter-depository instruction.
        Assert.Contains("91012~NSDL~Inter-Depository~2026001", site.Html);
        Assert.Contains("INE002A01018", site.Html);
        // The pattern allows other attributes between value and name; 1 is the next batch offered
        // for this DP.
        Assert.Matches("value=\"1\"[^>]*name=\"txtNextBatch\"", site.Html);

        string html = Export(site, 9101, "NSDL", "1", new Dictionary<string, string> { { "ddlselectfile", "NSDL" }, { "txtIntra", "123" }, { "txtInter", "456" } });
        Assert.Contains("Download()", html);
        string[] lines = Download(site).Split(new[] { "\r\n", "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
        // The file has four lines: a header, one line per instruction and a trailer.
        Assert.Equal(4, lines.Length);
        // The header is 01, the DP id, batch 9101 padded to 09101, and the instruction count
        // padded to 00002.
        Assert.StartsWith("01IN300128" + "09101" + "00002", lines[0]);
        // The detail line is 02, the batch, line number 00001, 904 on this intra-depository line,
        // the client and ISIN, then quantity 100 as 000000000100000, which is 100 with three
        // decimal places over fifteen digits.
        Assert.StartsWith("0209101" + "00001" + "904" + "10000001" + "INE001A01036" + "000000000100000", lines[1]);
        // txtIntra 123 ends the intra-depository line, padded to ten digits.
        Assert.EndsWith("0000000123", lines[1]);
        // The inter-depository line is 00002 and carries 925 instead of 904.
        Assert.StartsWith("0209101" + "00002" + "925", lines[2]);
        // The trailer is 99 followed by the count 00002.
        Assert.Equal("9900002", lines[3]);
        DataTable rec = Recorded(9101);
        Assert.Equal("IN300128", rec.Rows[0][1]);
        Assert.StartsWith("Trn_9101_1_", rec.Rows[0][0].ToString());

        // Exporting the same batch again is refused with BatchExists() and stores no second
        // record.
        Assert.Contains("BatchExists()", Export(site, 9101, "NSDL", "1", new Dictionary<string, string> { { "ddlselectfile", "NSDL" } }));
        Assert.Single(Recorded(9101).Rows);

        // Batch numbers are kept per DP: a second account of it gets the next one, an account of another DP may take the same.
        Site second = Show(9104, "IN300128", "10000004", "TR", "1");
        // 9102 follows the 9101 just used on IN300128.
        Assert.Matches("value=\"9102\"[^>]*name=\"txtNextBatch\"", second.Html);
        // Account 9104 asking for 9101 clashes with the batch already used on this DP.
        Assert.Contains("BatchExists()", Export(second, 9104, "NSDL", "1", new Dictionary<string, string> { { "ddlselectfile", "NSDL" }, { "hidNewBatchNum", "9101" } }));
        // With rbtnAvlBatch and 9102 the export goes through, and its header carries 09102.
        Export(second, 9104, "NSDL", "1", new Dictionary<string, string> { { "ddlselectfile", "NSDL" }, { "bt", "rbtnAvlBatch" }, { "hidNewBatchNum", "9102" } });
        Assert.StartsWith("01IN300128" + "09102", Download(second));
        Export(Show(9105, "IN300129", "10000005", "TR", "1"), 9105, "NSDL", "1", new Dictionary<string, string> { { "ddlselectfile", "NSDL" }, { "hidNewBatchNum", "9101" } });

        foreach (Site s in new[] { site, second })
            s.Post("/management/frm_ExportNsdlDematTransaction.aspx", new Dictionary<string, string> { { "__EVENTTARGET", "gridSummary" }, { "__EVENTARGUMENT", "Select$0" } });
        Assert.StartsWith("01IN300128" + "09101", Encoding.UTF8.GetString(site.Body));
        Assert.StartsWith("01IN300128" + "09102", Encoding.UTF8.GetString(second.Body));
    }

    [Fact]
    public void CdslCdasExportPlainAndEncrypted()
    {
        Site site = Show(9102, "12010600", "00001234", "TR", "1");
        Export(site, 9102, "CDSL", "1", new Dictionary<string, string> { { "ddlselectfileCDSL", "CDAS" }, { "txtSlipCdsl", "77" } });
        string file = Download(site);
        // The CDSL header shows DP id 12010600 as 010600, followed by batch 09102 and count 00002.
        Assert.StartsWith("010600" + "09102" + "00002", file);
        // BOID joins DP id and client (1201060000001234), CtrBOID joins IN300214 and 20000002, and
        // the quantity has three decimals.
        Assert.Contains("\n<TP>05</TP><BOID>1201060000001234</BOID><CtrBOID>IN30021420000002</CtrBOID><ISIN>INE001A01036</ISIN><Qty>100.000</Qty>", file);
        // The stored name is 18010600, a dot, eight digits, a dot, and the batch 9102.
        Assert.Matches(@"^18010600\.\d{8}\.9102$", Recorded(9102).Rows[0][0].ToString());

        // Show runs again to delete the batch's earlier export record, and the setting is inserted
        // only after it because Show removes it.
        site = Show(9102, "12010600", "00001234", "TR", "1");
        Site.Sql("insert into config_globalsettings (GlobalSettings_Name, GlobalSettings_SegmentID, GlobalSettings_Value) values ('GS_CDSLENCRYPTION', 1, 1)");
        try
        {
            Export(site, 9102, "CDSL", "1", new Dictionary<string, string> { { "ddlselectfileCDSL", "CDAS" } });
            // Salted__ is the header that OpenSSL's enc command puts before its salt, so this
            // download is the encrypted file.
            Assert.StartsWith("Salted__", Download(site));
            Assert.Matches(@"\.9102\.enc\.\d+$", Recorded(9102).Rows[0][0].ToString());
        }
        finally
        {
            // The setting is removed in finally so that no later export is encrypted by it.
            Site.Sql("delete from config_globalsettings where GlobalSettings_Name = 'GS_CDSLENCRYPTION'");
        }
    }

    [Fact]
    public void PoaNsdlExportAndEdisNeedsSlip()
    {
        // Adds an NSDL membership row with TM code IN300999; the POA export stores that code as
        // its DP rather than the account's IN300126.
        Site.Sql("delete from tbl_master_companyExchange where exch_internalId = 9103; insert into tbl_master_companyExchange (exch_internalId, exch_compId, exch_membershipType, exch_TMCode) values (9103, 'COR0000001', 'NSDL', 'IN300999')");
        Site site = Show(9103, "IN300126", "10000003", "POA", "2");
        Assert.Contains("91031~NSDL~Intra-Depository", site.Html);
        try
        {
            // The membership row is deleted in finally, so the export's effects are checked only
            // after cleanup.
            Export(site, 9103, "NSDL", "2", new Dictionary<string, string> { { "ddlselectfile", "NSDL" }, { "txtSlipCdsl", "55" } });
        }
        finally
        {
            Site.Sql("delete from tbl_master_companyExchange where exch_internalId = 9103");
        }
        string[] lines = Download(site).Split(new[] { "\r\n", "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
        Assert.Equal(4, lines.Length);
        // Under POA the inter-depository line still carries 925.
        Assert.StartsWith("0209103" + "00002" + "925", lines[2]);
        Assert.Equal("IN300999", Recorded(9103).Rows[0][1]);

        // ddlTrans 3 with an empty txtEDIS is refused with Slip No Required!!!
        Assert.Contains("Slip No Required!!!", site.Post("/management/frm_ExportNsdlDematTransaction.aspx",
            new Dictionary<string, string> { { "ddlTrans", "3" }, { "txtEDIS", "" }, { "btnExport", "Export" } }));
    }

    [Fact]
    public void PoaFileNameStaysInBatchFolder()
    {
        Site.Sql("delete from tbl_master_companyExchange where exch_internalId = 9106; insert into tbl_master_companyExchange (exch_internalId, exch_compId, exch_membershipType, exch_TMCode) values (9106, 'COR0000001', 'NSDL', 'IN300999')");
        Site site = Show(9106, "IN300131", "10000006", "POA", "2");
        try
        {
            // hidTransactionBatch is given a leading ../, yet the stored name must start with
            // Intra-Depository_ and not with the path part.
            Export(site, 9106, "NSDL", "2", new Dictionary<string, string> { { "ddlselectfile", "NSDL" }, { "hidTransactionBatch", "../Intra-Depository-NSDL" } });
        }
        finally
        {
            Site.Sql("delete from tbl_master_companyExchange where exch_internalId = 9106");
        }
        Assert.StartsWith("Intra-Depository_9106_1_", Recorded(9106).Rows[0][0].ToString());
    }

    [Fact]
    public void SelectedInterSettlementRowGoesAsInterSettlement()
    {
        Site site = Show(9107, "IN300132", "10000007", "TR", "1");
        // Marks instruction 91072 as already in batch 9107 with type InterSettlement, then posts
        // Show again so the grid lists it.
        Site.Sql("update Trans_DematTransactions set DematTransactions_BatchNumber = '9107', DematTransactions_TransactionType = 'InterSettlement' where DematTransactions_ID = 91072");
        site.Post("/management/frm_ExportNsdlDematTransaction.aspx", new Dictionary<string, string> { { "Button1", "Show" } });
        // Select$1 picks the second summary row. After redirects, RequestMessage is the last
        // request sent, so its URL must carry t=InterSettlement-NSDL.
        site.Post("/management/frm_ExportNsdlDematTransaction.aspx", new Dictionary<string, string> { { "__EVENTTARGET", "gridSummary" }, { "__EVENTARGUMENT", "Select$1" } });
        Assert.Contains("&t=InterSettlement-NSDL&", site.Response.RequestMessage.RequestUri.ToString());
    }
}
