using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

/// <summary>Sends the file last exported for a demat batch (frm_Download.aspx?f=download&amp;b=BATCH...).</summary>
public class management_frm_Download : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        DataTable dt = new DataTable();
        using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        {
            SqlCommand cmd = new SqlCommand("select ExportFiles_Path from Trans_ExportFiles where ExportFiles_Type='Demat Batch' and ExportFiles_BatchNumber=@b order by ExportFiles_ID desc", con);
            cmd.Parameters.AddWithValue("@b", Request.QueryString["b"] ?? "");
            new SqlDataAdapter(cmd).Fill(dt);
        }
        if (dt.Rows.Count == 0)
        {
            Response.Write("No file for this batch.");
            return;
        }
        string path = Server.MapPath("~/" + dt.Rows[0][0]);
        Response.ContentType = "application/octet-stream";
        Response.AddHeader("Content-Disposition", "attachment;filename=" + System.IO.Path.GetFileName(path));
        Response.WriteFile(path);
        Response.End();
    }
}
