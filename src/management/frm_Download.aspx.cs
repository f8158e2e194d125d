/*
 * Finds the stored export path of a demat batch for an account and streams that file as an
 * attachment, or writes a short message when nothing matches. The query prefers a file recorded
 * under the account's own DP ID over one under the company's depository code, then the highest
 * ExportFiles_ID. Only the first row is used.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

/// <summary>Sends the file last exported for a demat batch of an account (frm_Download.aspx?f=download&amp;b=BATCH...&amp;ACID=ACCOUNT...).</summary>
public class management_frm_Download : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        DataTable dt = new DataTable();
        using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        {
            // The batch's file of the account's DP (a POA batch is recorded under the company's depository code).
            SqlCommand cmd = new SqlCommand("select ExportFiles_Path from Trans_ExportFiles, Master_DPAccounts where ExportFiles_Type='Demat Batch' and ExportFiles_BatchNumber=@b"
                + " and DPAccounts_ID=@acid and (ExportFiles_DPID=DPAccounts_DPID or ExportFiles_DPID in (select exch_TMCode from tbl_master_companyExchange"
                + " where exch_compId=DPAccounts_CompanyID and exch_membershipType in ('NSDL','CDSL'))) order by ExportFiles_DPID=DPAccounts_DPID desc, ExportFiles_ID desc", con);
            cmd.Parameters.AddWithValue("@b", Request.QueryString["b"] ?? "");
            // A missing or non-numeric ACID binds 0, and a missing b binds an empty string.
            cmd.Parameters.AddWithValue("@acid", int.TryParse(Request.QueryString["ACID"], out int acid) ? acid : 0);
            new SqlDataAdapter(cmd).Fill(dt);
        }
        if (dt.Rows.Count == 0)
        {
            Response.Write("No file for this batch.");
            return;
        }
        // The stored path is taken as relative to the application root, so "ExportFiles/x.txt" is
        // mapped from "~/ExportFiles/x.txt".
        string path = Server.MapPath("~/" + dt.Rows[0][0]);
        Response.ContentType = "application/octet-stream";
        Response.AddHeader("Content-Disposition", "attachment;filename=" + System.IO.Path.GetFileName(path));
        Response.WriteFile(path);
        Response.End();
    }
}
