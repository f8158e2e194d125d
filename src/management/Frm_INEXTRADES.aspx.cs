/*
 * Imports an uploaded CSV or text file of trades through a stored procedure and shows what it
 * returns. BtnSave_Click checks the extension and saves the upload under the SaveCSV folder. It
 * copies the file to the SaveCSVsql location and passes that copy's path, with session values and
 * the re-import/delete choice, to one of two procedures picked by ComboChooseFile. The returned
 * tables either fill the summary, missing-client and missing-product grids or become an alert.
 * Both file copies are then deleted, on errors too, and Page_Load only registers client startup
 * scripts.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DevExpress.Web.ASPxGridView;
using DevExpress.Data;
using System.Web.Configuration;
using System.IO;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using DevExpress.Web.ASPxEditors;

public partial class management_Frm_INEXTRADES : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    Converter oconverter = new Converter();

    public string[] InputName = new string[8];
    public string[] InputType = new string[8];
    public string[] InputValue = new string[8];

    #region Defined Variable

    string path = "";
    string[] arrobj = new string[2];
    string[] farr = new string[2];
    string[] srrd = new string[4];

    string[] yy1 = new string[4];
    DataTable dt1 = new DataTable();
    string stringdate = "";

    DataTable dt = new DataTable();

    #endregion

    /// <summary>
    /// Runs on every request, postbacks included; SignOff is added only when the session has no
    /// userid, while PageLoad is added every time, so both can be emitted on the same response.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        if (System.Web.HttpContext.Current.Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
        }
        Page.ClientScript.RegisterStartupScript(this.GetType(), "PageLoad", "<script>PageLoad();</script>");
        

    }

    /// <summary>
    /// Built with an empty connection string; inside BtnSave_Click a local DBEngine of the same
    /// name shadows it, so the debug timestamp there comes from the local instance.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(String.Empty);

 
  
    #region Defined_Variable
    private FileInfo FFIXCSV;
    private FileInfo scriptxt;
    private string OutPut;
    /// <summary>
    /// Null until BtnSave_Click maps it, so if an exception occurs before that the catch block's
    /// File.Exists check returns false and nothing is deleted.
    /// </summary>
    private string UploadPath;
    private GenericStoreProcedure oGenericStoreProcedure;
    private GenericMethod oGenericMethod;
    #endregion
    /// <summary>
    /// Once the upload is saved, both copies are deleted at the end of the HasFile block and again
    /// in the catch, so a failure in the procedure call or result handling leaves no files behind.
    /// </summary>
    protected void BtnSave_Click(object sender, EventArgs e)
    {
        // Declared before the try so the catch can test and delete the second copy; it stays empty
        // if the failure comes before the copy path is built, and File.Exists on an empty string
        // returns false.
        string savecsvpath = string.Empty;
        try
        {
            string FileExtension = Path.GetExtension(OFDSelectFile.FileName);
            string fileLocation = Path.GetFullPath(OFDSelectFile.PostedFile.FileName);
            string FileName = Path.GetFileName(OFDSelectFile.PostedFile.FileName);
            // The extension is lowercased before comparing, so ".CSV" or ".Txt" pass; any other
            // extension alerts and returns before anything is written to disk.
            if (FileExtension.ToLower() != ".csv" && FileExtension.ToLower() != ".txt")
            {
                Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript19", "<script language='javascript'>alert('InValid File Selection!');</script>");
                return;
            }

            // The SaveCSV setting is joined to the file name by plain concatenation, so it needs
            // its own trailing separator, unlike SaveCSVsql below, which goes through
            // Path.Combine.
            UploadPath = Server.MapPath(ConfigurationManager.AppSettings["SaveCSV"].ToString() + FileName);

            OFDSelectFile.PostedFile.SaveAs(UploadPath);
            FileInfo fileVar = new FileInfo(UploadPath);
            savecsvpath = Path.Combine(ConfigurationManager.AppSettings["SaveCSVsql"], FileName);
           
            FFIXCSV = new FileInfo(UploadPath);
            string[] strSplitArr = new string[8];
            string SPName = string.Empty;


            // Overwrite is true, so an earlier file with the same name at the SaveCSVsql location
            // is replaced; the procedure reads this copy through its FilePath parameter.
            File.Copy(UploadPath, savecsvpath, true);
            if (OFDSelectFile.HasFile)
            {

                ExportCSV.Classes.ClsSQLCSV oExportToCSV = new ExportCSV.Classes.ClsSQLCSV();
                DBEngine oDBEngine = new DBEngine(ConfigurationSettings.AppSettings["DBConnectionDefault"]);


                if (Session["userid"] != null)
                {
                    string LockTradeDate = string.Empty;
                    string ReImport = string.Empty;
                    string Delete = string.Empty;
                    #region ReImport or Delete Value
                    // Value "0" gives ReImport N and Delete N, "1" gives ReImport Y and Delete N,
                    // and any other value gives ReImport N and Delete Y, so the two flags are
                    // never both Y; Delete also decides how results are shown below.
                    if (ComboReImpOrDel.SelectedItem.Value.ToString() == "0")
                    {
                        ReImport = "N";
                        Delete = "N";

                    }
                    else if (ComboReImpOrDel.SelectedItem.Value.ToString() == "1")
                    {
                        ReImport = "Y";
                        Delete = "N";

                    }
                    else
                    {
                        ReImport = "N";
                        Delete = "Y";

                    }
                    #endregion


                    DataSet dsResult;

                    // A session lock date is reformatted to yyyy-MM-dd, otherwise 1900-01-01 is
                    // used; the value only reaches the trade import procedure.
                    if (Session["LCKTRADE"] != null)
                    {
                        DateTime objDate = Convert.ToDateTime(Session["LCKTRADE"]);
                        LockTradeDate = objDate.ToString("yyyy-MM-dd");
                    }
                    else
                    {
                        LockTradeDate = "1900-01-01";
                    }

                    // Each parameter is one string of name, database type, size, value and
                    // direction joined by '|'; reading usersegid, LastCompany or ExpireDate throws
                    // when that session entry is missing, which ends in the catch block.
                    if (ComboChooseFile.SelectedItem.Value.ToString() == "0")
                    {
                        SPName = "Import_EDF_Trades";
                        strSplitArr[0] = "FilePath|" + GenericStoreProcedure.ParamDBType.String + "|250|" + savecsvpath.ToString().Trim() + "|" + GenericStoreProcedure.ParamType.Input;
                        strSplitArr[1] = "ModifyUser|" + GenericStoreProcedure.ParamDBType.String + "|50|" + Session["userid"].ToString() + "|" + GenericStoreProcedure.ParamType.Input;
                        strSplitArr[2] = "ExcSegmt|" + GenericStoreProcedure.ParamDBType.Varchar + "|250|" + System.Web.HttpContext.Current.Session["usersegid"].ToString() + "|" + GenericStoreProcedure.ParamType.Input;//For ExcSegmt
                        strSplitArr[3] = "CompanyID|" + GenericStoreProcedure.ParamDBType.String + "|15|" + System.Web.HttpContext.Current.Session["LastCompany"].ToString().Trim() + "|" + GenericStoreProcedure.ParamType.Input;
                        strSplitArr[4] = "LckTradeDate|" + GenericStoreProcedure.ParamDBType.DateTime + "|20|" + LockTradeDate + "|" + GenericStoreProcedure.ParamType.Input;
                        strSplitArr[5] = "ExpireDate|" + GenericStoreProcedure.ParamDBType.DateTime + "|50|" + Convert.ToDateTime(Session["ExpireDate"].ToString()).ToString("yyyy-MM-dd") + "|" + GenericStoreProcedure.ParamType.Input;
                        strSplitArr[6] = "ReImport|" + GenericStoreProcedure.ParamDBType.String + "|1|" + ReImport + "|" + GenericStoreProcedure.ParamType.Input;
                        strSplitArr[7] = "Delete|" + GenericStoreProcedure.ParamDBType.String + "|1|" + Delete + "|" + GenericStoreProcedure.ParamType.Input;

                    }
                    else
                    {
                        // The opening-trades procedure takes four parameters, so array entries 4
                        // to 7 stay null, and it receives neither the lock or expiry dates nor the
                        // ReImport and Delete flags.
                        SPName = "Import_OpeningTrades_EDF";
                        strSplitArr[0] = "FilePath|" + GenericStoreProcedure.ParamDBType.String + "|255|" + savecsvpath.ToString().Trim() + "|" + GenericStoreProcedure.ParamType.Input;
                        strSplitArr[1] = "CompanyID|" + GenericStoreProcedure.ParamDBType.String + "|10|" + System.Web.HttpContext.Current.Session["LastCompany"].ToString().Trim() + "|" + GenericStoreProcedure.ParamType.Input;
                        strSplitArr[2] = "SegmentID|" + GenericStoreProcedure.ParamDBType.Varchar + "|250|" + System.Web.HttpContext.Current.Session["usersegid"].ToString() + "|" + GenericStoreProcedure.ParamType.Input;
                        strSplitArr[3] = "ModifyUser|" + GenericStoreProcedure.ParamDBType.Varchar + "|50|" + Session["userid"].ToString() + "|" + GenericStoreProcedure.ParamType.Input;
                    }

                    oGenericStoreProcedure = new GenericStoreProcedure();
                    dsResult = oGenericStoreProcedure.Procedure_DataSet(strSplitArr, SPName);

                    oGenericMethod = new GenericMethod();

                    // When the GS_DEBUGSTATE setting for the session's segment equals 1, the
                    // prepared procedure call is written to a text file named after the procedure
                    // plus a 14-digit yyyyMMddHHmmss timestamp; this happens after the procedure
                    // has already run.
                    if (oGenericMethod.CallGeneric_ScalerFunction_Int("GetGlobalSettingsValue", Session["UserSegID"].ToString() + "~GS_DEBUGSTATE") == 1)
                    {
                        string strCurdttmtxt = oDBEngine.GetDate().ToString("yyyyMMddHHmmss");
                        string logFilepath = "../ExportFiles/ServerDebugging/" + SPName + strCurdttmtxt + ".txt";
                        oGenericMethod.WriteFile(oGenericStoreProcedure.PrepareExecuteSpContent(strSplitArr, SPName), logFilepath, false);
                    }


                    if (Delete == "N")
                    {
                        #region Incase of not delete
                        if (dsResult.Tables.Count > 0)
                        {
                            // The first cell of the first table counts as a status message when,
                            // uppercased, it contains LOCKED, EXPIRED or ERROR; it is then alerted
                            // and the summary grid is not bound.
                            if (dsResult.Tables[0].Rows.Count > 0 && (dsResult.Tables[0].Rows[0][0].ToString().ToUpper().Contains("LOCKED") || dsResult.Tables[0].Rows[0][0].ToString().ToUpper().Contains("EXPIRED") || dsResult.Tables[0].Rows[0][0].ToString().ToUpper().Contains("ERROR")))
                            {
                                Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript14", "<script language='javascript'>alert('" + dsResult.Tables[0].Rows[0][0].ToString() + "');</script>");
                            }
                            else if (dsResult.Tables[0].Rows.Count > 0)
                            {
                                GvImportSummary.DataSource = dsResult.Tables[0];
                                GvImportSummary.DataBind();

                                Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript15", "<script language='javascript'>HideShowGrid('0');</script>");

                            }

                            // Tables 1 and 2 are indexed whenever any table came back, so fewer
                            // than three result sets throws here and ends in the catch block's
                            // alert; each non-empty one binds its grid and reveals it through
                            // HideShowGrid with its index.
                            if (dsResult.Tables[1].Rows.Count > 0)
                            {
                                GvMissingClients.DataSource = dsResult.Tables[1];
                                GvMissingClients.DataBind();
                                Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript16", "<script language='javascript'>HideShowGrid('1');</script>");

                            }
                            if (dsResult.Tables[2].Rows.Count > 0)
                            {
                                GvMissingProducts.DataSource = dsResult.Tables[2];
                                GvMissingProducts.DataBind();
                                Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript17", "<script language='javascript'>HideShowGrid('2');</script>");

                            }
                        }
                        #endregion

                    }
                    else
                    {
                        #region Incase of delete
                        // In delete mode no grid is bound; only the first cell of the first table
                        // is shown as an alert.
                        if (dsResult.Tables.Count > 0)
                        {
                            if (dsResult.Tables[0].Rows.Count > 0)
                            {
                                Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript18", "<script language='javascript'>alert('" + dsResult.Tables[0].Rows[0][0].ToString() + "');</script>");

                            }
                        }
                        #endregion

                    }
                }
                // Reached with or without a session userid, so the saved copies are removed even
                // when no procedure ran.
                if (File.Exists(UploadPath))
                {
                    File.Delete(UploadPath);
                }
                if (File.Exists(savecsvpath))
                {
                    File.Delete(savecsvpath);
                }
            }
        }
        catch (Exception ex)
        {
            if (File.Exists(UploadPath))
            {
                File.Delete(UploadPath);
            }
            if (File.Exists(savecsvpath))
            {
                File.Delete(savecsvpath);
            }
            // The message is JavaScript-encoded so quotes or line breaks in it cannot end the
            // alert string early.
            Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript20", "<script language='javascript'>alert('" + HttpUtility.JavaScriptStringEncode(ex.Message) + "');</script>");
        }
    }

   
}
