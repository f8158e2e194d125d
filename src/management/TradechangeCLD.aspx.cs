/*
 * Builds a comma-separated trade change file for the chosen trade date and records it in
 * Trans_ExportFiles. Later it lets the user rename the file, mark the listed trades and download
 * it. Generate_Click fills the session-held DataSet from Sp_TradeChangeExport and writes the file.
 * Download_Click reads that same DataSet, so Generate must run first in the session or Tables[3]
 * fails. The file name, disk path and relative path also live in Session, so they survive the
 * postback between the two buttons.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DevExpress.Web.ASPxEditors;
using System.Data.SqlClient;
using System.IO;


public partial class management_TradechangeCLD : System.Web.UI.Page
{
    /// <summary>
    /// The DataSet is created lazily and kept in Session, so one postback's result is still there
    /// on the next. Reset empties it before each refill.
    /// </summary>
    DataSet dsexport
    {
        get
        {
            if (Session["TradechangeCLD_dsexport"] == null)
                Session["TradechangeCLD_dsexport"] = new DataSet();
            return (DataSet)Session["TradechangeCLD_dsexport"];
        }
    }
    string idfilename = string.Empty;
    string idfilepath = string.Empty;
    string filename
    {
        get { return (string)Session["TradechangeCLD_filename"]; }
        set { Session["TradechangeCLD_filename"] = value; }
    }
    string path
    {
        get { return (string)Session["TradechangeCLD_path"]; }
        set { Session["TradechangeCLD_path"] = value; }
    }
    string[] rowString1;
    string savefilepath
    {
        get { return (string)Session["TradechangeCLD_savefilepath"]; }
        set { Session["TradechangeCLD_savefilepath"] = value; }
    }
    string id;
    DBEngine oDBEngine = new DBEngine(System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"]);
    Converter oconverter = new Converter();
    protected void Page_PreInit(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            string url = HttpContext.Current.Request.Url.ToString();
            oDBEngine.Call_CheckPageaccessebility(url);
        }
    } 
    protected void Page_Load(object sender, EventArgs e)
    {
        if (HttpContext.Current.Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
        }
        Page.ClientScript.RegisterStartupScript(this.GetType(), "pageload", "<script>Page_Load();</script>");
        if (!IsPostBack)
        {
            date();
        }
    }

    string[] dateFormats;
    private void date()
    {
        dtFor.EditFormatString = oconverter.GetDateFormat("Date");
        // The third of the format strings for oDBEngine.GetDate() is parsed back to a DateTime, so
        // the picker opens on that date.
        dateFormats = oDBEngine.GetDate().GetDateTimeFormats();
        dtFor.Value = Convert.ToDateTime(dateFormats[2]);
    }

    private void ExportTradeChange()
    {
        string connString = ConfigurationSettings.AppSettings["DBConnectionDefault"];
        using (SqlConnection con = new SqlConnection(connString))
        {
            con.Open();
            using (SqlCommand cmd = new SqlCommand("Sp_TradeChangeExport", con))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                // Company and segment come from Session, and a missing key makes ToString throw
                // before the procedure runs.
                cmd.Parameters.AddWithValue("@Company", Session["LastCompany"].ToString());
                cmd.Parameters.AddWithValue("@Tradedate", dtFor.Value);
                cmd.Parameters.AddWithValue("@segment", Convert.ToInt32(Session["usersegid"].ToString()));
                using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                {
                    dsexport.Reset();
                    da.Fill(dsexport);
                }
            }
        }
        // Table 1 decides whether there is anything to export. The first rows of tables 0 and 3
        // must then exist for the name below.
        if (dsexport.Tables[1].Rows.Count > 0)
        {

            // For example, TMCODE "T", filedate "F" and filecode "C" give "T_CLDF.C".
            filename = dsexport.Tables[0].Rows[0]["TMCODE"].ToString() + "_CLD" + dsexport.Tables[3].Rows[0]["filedate"].ToString() + "." + dsexport.Tables[3].Rows[0]["filecode"].ToString();
            ScriptManager.RegisterStartupScript(this, this.GetType(), "fnalertshow", "alertshow();", true);
            txtname.Text = filename;
            // Both the stored relative path and the disk path append "_<userid>_<filedatetime>" to
            // the shown name. Two users exporting the same name therefore get separate files, and
            // the browser later receives only the plain name.
            savefilepath = "ExportFiles/CLD/" + txtname.Text + '_' + HttpContext.Current.Session["userid"].ToString() + '_' + dsexport.Tables[3].Rows[0]["filedatetime"].ToString();
            path = Server.MapPath("../ExportFiles/CLD/") + filename + '_' + HttpContext.Current.Session["userid"].ToString() + '_' + dsexport.Tables[3].Rows[0]["filedatetime"].ToString();

            if (!Directory.Exists(Server.MapPath("../ExportFiles")))
            {
                Directory.CreateDirectory(Server.MapPath("../ExportFiles"));
            }
            if (!Directory.Exists(Server.MapPath("../ExportFiles/CLD")))
            {
                Directory.CreateDirectory(Server.MapPath("../ExportFiles/CLD"));
            }
            // Passing false overwrites any file already at this path.
            using (StreamWriter sw = new StreamWriter(path, false))
            {
                // Count - 2 leaves out the last two tables, which supply trade IDs and file
                // metadata. With four tables, tables 0 and 1 are written into one file in that
                // order.
                for (int i = 0; i < dsexport.Tables.Count - 2; i++)
                {
                    int columnCount = dsexport.Tables[i].Columns.Count;
                    foreach (DataRow row in dsexport.Tables[i].Rows)
                    {
                        for (int j = 0; j < columnCount; j++)
                        {
                            // A DBNull cell writes neither its value nor its comma. So (A, DBNull,
                            // C) becomes "A,C", and (A, B, DBNull) becomes "A,B,".
                            if (!(Convert.IsDBNull(row[j])))
                            {
                                if (j == columnCount - 1)
                                {
                                    sw.Write(row[j]);
                                }
                                else
                                {
                                    sw.Write(row[j] + ",");
                                }
                            }
                        }
                        sw.Write(sw.NewLine);
                    }
                }
            }
            // The create date is stored as a short date string. Download_Click looks the row up
            // with the current short date, so a download on a later day finds no row.
            oDBEngine.InsurtFieldValue("Trans_ExportFiles", "ExportFiles_Segment,ExportFiles_Type,ExportFiles_Name,ExportFiles_Path,ExportFiles_CreateUser,ExportFiles_CreateDateTime", "'" + Convert.ToInt32(Session["usersegid"].ToString()) + "','CLD','" + txtname.Text + "','" + savefilepath + "','" + Session["userid"].ToString() + "','" + oDBEngine.GetDate().ToShortDateString() + "'");
        }
        else
        {
            ScriptManager.RegisterStartupScript(this, this.GetType(), "norecord", "norecord();", true);
        }
    }
    protected void Generate_Click(object sender, EventArgs e)
    {

        ExportTradeChange();
    }

    protected void Download_Click(object sender, EventArgs e)
    {
        // The text box name may have been edited. It must resolve directly inside ExportFiles/CLD,
        // or the click returns without doing anything.
        if (!IsInExportFolder(txtname.Text + '_' + HttpContext.Current.Session["userid"].ToString() + '_' + dsexport.Tables[3].Rows[0]["filedatetime"].ToString()))
        {
            return;
        }
        // This finds the record written by Generate, using the session's original name and path.
        // When no row matches, id stays null.
        DataTable dtExportFile = oDBEngine.GetDataTable("Trans_ExportFiles", "ExportFiles_ID", "ExportFiles_Segment='" + Convert.ToInt32(Session["usersegid"].ToString()) + "' and ExportFiles_Type='CLD'  and ExportFiles_Name='" + filename + "' and ExportFiles_Path='" + savefilepath + "' and ExportFiles_CreateUser='" + Session["userid"].ToString() + "' and ExportFiles_CreateDateTime='" + oDBEngine.GetDate().ToShortDateString() + "'");
        if (dtExportFile.Rows.Count > 0)
        {
            id = dtExportFile.Rows[0][0].ToString();
        }


        // The old file is removed and the content is rewritten under the text box name, which
        // makes the download a rename. File.Delete does nothing when the file is already gone.
        File.Delete(path);
        string newPath = "ExportFiles/CLD/" + txtname.Text + '_' + HttpContext.Current.Session["userid"].ToString() + '_' + dsexport.Tables[3].Rows[0]["filedatetime"].ToString();
        path = Server.MapPath("../ExportFiles/CLD/") + txtname.Text + '_' + HttpContext.Current.Session["userid"].ToString() + '_' + dsexport.Tables[3].Rows[0]["filedatetime"].ToString();
        oDBEngine.SetFieldValue("Trans_ExportFiles", " ExportFiles_Name='" + txtname.Text.Replace("'", "''") + "',ExportFiles_Path='" + newPath.Replace("'", "''") + "'", "ExportFiles_ID='" + id + "'");
        using (StreamWriter sw = new StreamWriter(path, false))
        {
            for (int i = 0; i < dsexport.Tables.Count - 2; i++)
            {
                int columnCount = dsexport.Tables[i].Columns.Count;
                foreach (DataRow row in dsexport.Tables[i].Rows)
                {
                    for (int j = 0; j < columnCount; j++)
                    {
                        if (!(Convert.IsDBNull(row[j])))
                        {
                            if (j == columnCount - 1)
                            {
                                sw.Write(row[j]);
                            }
                            else
                            {
                                sw.Write(row[j] + ",");
                            }
                        }
                    }
                    sw.Write(sw.NewLine);
                }
            }
        }
        // This reads the name and path back by ID. With no row, both stay empty and the mapped
        // path is the parent folder. DownloadExportFile then sends nothing, because
        // FileInfo.Exists is false for a directory.
        DataTable dtgetfile = oDBEngine.GetDataTable("Trans_ExportFiles", "ExportFiles_Name,ExportFiles_Path", "ExportFiles_Segment='" + Convert.ToInt32(Session["usersegid"].ToString()) + "' and ExportFiles_Type='CLD' and ExportFiles_CreateUser='" + Session["userid"].ToString() + "' and ExportFiles_ID='" + id + "'");
        if (dtgetfile.Rows.Count > 0)
        {
            idfilename = dtgetfile.Rows[0][0].ToString();
            idfilepath = dtgetfile.Rows[0][1].ToString();
        }
        // Each trade listed in table 2 gets the last two characters of the file name; for example,
        // "T_CLDF.C01" gives "01". A name shorter than two characters throws.
        for (int i = 0; i < dsexport.Tables[2].Rows.Count; i++)
        {
            oDBEngine.SetFieldValue("trans_exchangetrades", "exchangetrades_tradechangeacceptedbyexchange='"+txtname.Text.Substring(txtname.Text.Length - 2, 2).Replace("'", "''")+"' ", "exchangetrades_id='"+dsexport.Tables[2].Rows[i]["exchangetrades_id"].ToString()+"'");
        }
            DownloadExportFile();


    }
    private bool IsInExportFolder(string fileName)
    {
        // Trailing separators are trimmed so the folder string matches the form GetDirectoryName
        // returns for a file inside it.
        string exportDir = Path.GetFullPath(Server.MapPath("../ExportFiles/CLD/")).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        string fullPath = Path.GetFullPath(Path.Combine(exportDir, fileName));
        // Only a file placed directly in the folder passes, compared without regard to case. ".."
        // segments or subfolder names change the directory and fail.
        return string.Equals(Path.GetDirectoryName(fullPath), exportDir, StringComparison.OrdinalIgnoreCase);
    }

    protected void DownloadExportFile()
    {
        string filepath = Server.MapPath("..\\" + idfilepath);
        System.IO.FileInfo file = new System.IO.FileInfo(filepath);
        if (file.Exists)
        {
            Response.Clear();
            // Headers go out first, then the file bytes. Response.End stops the request so no page
            // markup follows the file.
            Response.AddHeader("Content-Disposition", "attachment;filename=" + idfilename);
            Response.AddHeader("Content-Length", file.Length.ToString());
            Response.ContentType = "application/octet-stream";
            Response.Flush();
            Response.WriteFile(file.FullName);
            Response.End();

        }
    }   
}
