/*
 * Tests the client code upload page for segment 1010. It builds a full client fixture in SQL,
 * signs in as user 1010 and posts the page's callback and save buttons. Clients resets every table
 * it touches, so each test starts from the same two clients registered on 10-04-2026, with only
 * the first holding a PAN. Pick sends the client list through the page callback and reloads, and
 * Save posts a fixed from-date and a batch number. The Download post returns the generated text,
 * which is compared field by field against Line.
 */
using System.Collections.Generic;
using System.Text;
using Xunit;

public class UccUploadTests
{
    const string Page = "/management/BSE/UCCUpload.aspx";

    // User 1010 works on BSE-CM (segment 1010); clients U10CL00001 (complete) and U10CL00002 (no PAN) registered there on 10-04-2026.
    public static Site SignIn()
    {
        // The on conflict do nothing lets every test call this. A second session of the same user,
        // as in the two-person test, then signs in against the one row.
        Site.Sql("insert into tbl_master_user values (1010, 'ucc', 'COR0000001', '2026-2027', '2026-04-01', '2027-03-31', 1010, '1010', 1, '2026001N', '2026-04-01') on conflict do nothing");
        Site site = Site.Start();
        site.Post("/Login.aspx", new Dictionary<string, string> { { "txtUserId", "1010" }, { "btnSignIn", "Sign in" } });
        return site;
    }

    static Site Clients()
    {
        // generate_series(1, 2) with c yields the ids U10CL00001 and U10CL00002, so each select
        // below inserts one row per client.
        string ids = "from generate_series(1, 2) i", c = "'U10CL0000' || i";
        Site.Sql("delete from tbl_master_Exchange where exh_id = 1010; delete from tbl_master_companyExchange where exch_internalId = 1010; delete from tbl_master_segment where seg_id = 1010;"
            + "delete from tbl_master_contact where cnt_internalId in ('U10CL00001', 'U10CL00002'); delete from Trans_ExportFiles where ExportFiles_Segment = 1010;"
            + "delete from tbl_master_City where city_id = 1010; delete from tbl_master_state where id = 1010; delete from tbl_master_country where cou_id = 1010; delete from tbl_master_Bank where bnk_id = 1010;"
            + "insert into tbl_master_Exchange values (1010, 'EXU1010', 'BSE'); insert into tbl_master_segment values (1010, 'BSE-CM'); insert into tbl_master_companyExchange values (1010, 'COR0000001', 'EXU1010', 'CM', 'BSE', 'TM1010', 'CM1010');"
            + "insert into tbl_master_legalstatus values (1, 'Individual') on conflict do nothing; insert into tbl_master_City values (1010, 'Mumbai'); insert into tbl_master_state values (1010, 'Maharashtra');"
            + "insert into tbl_master_country values (1010, 'India'); insert into tbl_master_Bank values (1010, 'State Bank', 'Fort', '400002000');"
            + "insert into tbl_master_contact (cnt_internalId, cnt_UCC, cnt_firstName, cnt_middleName, cnt_lastName, cnt_clienttype, cnt_legalStatus, cnt_dOB) values"
            + " ('U10CL00001', 'U1001', 'Asha', 'K', 'Rao', '', 1, '1980-05-06'), ('U10CL00002', 'U1002', 'Ravi', 'S', 'Kumar', '', 1, '1975-01-02');");
        // Each entry names a table and its client column; appending like 'U10CL%' clears both
        // clients' rows.
        foreach (string t in new[] { "contactRegistration where crg_cntID", "contactexchange where crg_cntID", "email where eml_cntId", "address where add_cntId", "phonefax where phf_cntId", "contactDPDetails where dpd_cntID" })
            Site.Sql("delete from tbl_master_" + t + " like 'U10CL%'");
        // The phonefax insert cross joins the two value rows, giving each client an Office and a
        // Mobile number. The bank account and DP client id append i, so the first client gets
        // 1234567891 and 10000001.
        Site.Sql("delete from tbl_trans_contactBankDetails where cbd_cntId like 'U10CL%';"
            + "insert into tbl_master_contactRegistration (crg_cntID, crg_type, crg_Number) values ('U10CL00001', 'Pancard', 'ABCDE1234F');"
            + "insert into tbl_master_contactexchange (crg_cntID, crg_exchange, crg_regisDate, crg_ParticipantSchemeCode) select " + c + ", 'BSE - CM', '2026-04-10', '' " + ids + ";"
            + "insert into tbl_master_email (eml_cntId, eml_type, eml_email) select " + c + ", 'Official', 'c' || i || '@example.com' " + ids + ";"
            + "insert into tbl_master_address (add_cntId, add_address1, add_address2, add_address3, add_City, add_state, add_country, add_pin) select " + c + ", 'Line 1', 'Line 2', 'Fort', 1010, 1010, 1010, '400001' " + ids + ";"
            + "insert into tbl_master_phonefax (phf_cntId, phf_type, phf_countryCode, phf_areaCode, phf_phoneNumber, phf_SMSFacility) select " + c + ", t, '91', '22', n, '1' " + ids + ", (values ('Office', '22001100'), ('Mobile', '9800000001')) p(t, n);"
            + "insert into tbl_master_contactDPDetails (dpd_cntID, dpd_dpCode, dpd_ClientId, dpd_accounttype) select " + c + ", 'IN300126', '1000000' || i, 'Default' " + ids + ";"
            + "insert into tbl_trans_contactBankDetails (cbd_cntId, cbd_bankCode, cbd_accountType, cbd_accountNumber, cbd_accountCategory) select " + c + ", 1010, 'Saving', '123456789' || i, 'Default' " + ids);
        Site site = SignIn();
        site.Get(Page);
        return site;
    }

    static string Save(Site site, Dictionary<string, string> fields)
    {
        // The file name carries this date as yyyyMMdd and the batch after N, so batch 1010 gives
        // UCI_20260514_N1010.txt.
        fields["txtFromDate"] = "14-05-2026";
        fields["btnSave"] = "Save";
        return site.Post(Page, fields);
    }

    static void Pick(Site site, string clients)
    {
        // The parameter is Client~ followed by comma-separated id;label pairs. The reload
        // afterwards lets the next save post a freshly served page.
        site.Post(Page, new Dictionary<string, string> { { "__CALLBACKID", "__Page" }, { "__CALLBACKPARAM", "Client~" + clients } });
        site.Get(Page);
    }

    /// <summary>
    /// Expected line for the first client: batch 1010, the address lines joined with spaces, the
    /// office and mobile numbers, bank and DP details, and the birth and registration dates as
    /// dd/MM/yyyy, so 1980-05-06 becomes 06/05/1980.
    /// </summary>
    const string Line = "N|1010|Y|N||N|N|U1001|CL|I|Asha K Rao|Rao|Asha|K|Line 1 Line 2 Fort|Mumbai|Maharashtra|India|400001|22|22001100|c1@example.com|9800000001|ABCDE1234F"
        + "||||" + "|||" + "|||" + "|||" + "|||" + "|State Bank|State Bank Fort 400002000|Saving|1234567891" + "|NSDL|IN300126|10000001|" + "||" + "|06/05/1980|10/04/2026" + "|1|Y||||||N";

    [Fact]
    public void PickedClientsGiveOneLineAndNameTheClientWithoutPan()
    {
        Site site = Clients();
        Assert.Contains(">BSE-CM<", site.Html);
        site.Post(Page, new Dictionary<string, string> { { "__CALLBACKID", "__Page" }, { "__CALLBACKPARAM", "Client~U10CL00001;Asha K Rao [U1001],U10CL00002;Ravi S Kumar [U1002]" } });
        // The callback answers 0 followed by the picked internal ids.
        Assert.Equal("0|U10CL00001,U10CL00002", site.Html);
        site.Get(Page);
        string html = Save(site, new Dictionary<string, string> { { "grpClient", "rdInstrumentSelected" }, { "txtBatch", "1010" } });
        // The client without a PAN is named in the alert, yet the file is still written for the
        // other client.
        Assert.Contains("alert('Could not generate Ravi S Kumar[U1002] UCCFollowing information is required.\\n Pan No\\n')", html);
        Assert.Contains("value=\"UCI_20260514_N1010.txt\"", html);
        Assert.Equal(1, Site.Query("select 1 from Trans_ExportFiles where ExportFiles_Segment = 1010 and ExportFiles_Type = 'UCI' and ExportFiles_Path = 'ExportFiles/UCI/UCI_20260514_N1010.txt'").Rows.Count);

        site.Post(Page, new Dictionary<string, string> { { "btnDownload", "Download" } });
        Assert.Equal("UCI_20260514_N1010.txt", site.Response.Content.Headers.ContentDisposition.FileName);
        Assert.Equal(Line, Encoding.UTF8.GetString(site.Body).TrimEnd());
    }

    [Fact]
    public void AllClientsSinceTheAgreementDate()
    {
        Site site = Clients();
        // Both clients registered on 10-04-2026. An agreement date of 11-04-2026 therefore finds
        // none, while 10-04-2026 finds both and again names the one without a PAN.
        Assert.Contains("alert('Client not found!..Please Try again')", Save(site, new Dictionary<string, string> { { "txtAgreDate", "11-04-2026" }, { "txtBatch", "1011" } }));
        Assert.Contains("Ravi S Kumar[U1002]", Save(site, new Dictionary<string, string> { { "txtAgreDate", "10-04-2026" }, { "txtBatch", "1011" } }));
        site.Post(Page, new Dictionary<string, string> { { "btnDownload", "Download" } });
        // The download holds the same line as the picked case, with batch 1011 in the second
        // field.
        Assert.Contains(Line.Replace("N|1010|", "N|1011|"), Encoding.UTF8.GetString(site.Body));
    }

    [Fact]
    public void EachPersonSavesTheirOwnPickAndTheAlertKeepsAnApostrophe()
    {
        Site a = Clients(), b = SignIn();
        Site.Sql("update tbl_master_contact set cnt_lastName = 'D''Souza' where cnt_internalId = 'U10CL00002'");
        b.Get(Page);
        Pick(a, "U10CL00002;Ravi");
        Pick(b, "U10CL00001;Asha");
        Assert.Contains("alert('Could not generate Ravi S D\\u0027Souza[U1002] UCC", Save(a, new Dictionary<string, string> { { "grpClient", "rdInstrumentSelected" }, { "txtBatch", "1012" } }));
    }

    [Fact]
    public void StalePickBlankCmCodeClientOffTheSegmentAndIndividualWithoutLastName()
    {
        Site site = Clients();
        Dictionary<string, string> picked = new Dictionary<string, string> { { "grpClient", "rdInstrumentSelected" }, { "txtBatch", "1013" } };
        Pick(site, "U10CL00001;Asha");
        // A save by agreement date ignores the earlier pick and still finds no client after
        // 10-04-2026.
        Assert.Contains("alert('Client not found!..Please Try again')", Save(site, new Dictionary<string, string> { { "txtAgreDate", "11-04-2026" }, { "txtBatch", "1013" } }));
        // With exch_cmcode cleared, the participant scheme code PSC fills the field after Y near
        // the end of the line.
        Site.Sql("update tbl_master_companyExchange set exch_cmcode = null where exch_internalId = 1010; update tbl_master_contactexchange set crg_ParticipantSchemeCode = 'PSC' where crg_cntID = 'U10CL00001'");
        Pick(site, "U10CL00001;Asha");
        Save(site, picked);
        site.Post(Page, new Dictionary<string, string> { { "btnDownload", "Download" } });
        Assert.EndsWith("|1|Y|PSC|||||N", Encoding.UTF8.GetString(site.Body).TrimEnd());
        // After the client's registration moves to another segment, the test only checks that the
        // page still carries the 1013 file name.
        Site.Sql("update tbl_master_contactexchange set crg_exchange = 'BSE - FO' where crg_cntID = 'U10CL00001'");
        Pick(site, "U10CL00001;Asha");
        Assert.Contains("value=\"UCI_20260514_N1013.txt\"", Save(site, picked));
        // A blank last name and a missing birth date are each listed as required for an individual
        // client.
        Site.Sql("update tbl_master_contact set cnt_lastName = '', cnt_dOB = null where cnt_internalId = 'U10CL00001'");
        Pick(site, "U10CL00001;Asha");
        Assert.Contains("\\nLast Name\\nDate Of Birth\\n')", Save(site, picked));
    }
}
