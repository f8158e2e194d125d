/*
 * Imports an uploaded .csv or .txt file through the Import_STT_MCXCM procedure. On save, the file
 * is saved under the SaveCSV folder and copied to the SaveCSVsql folder. The copy's path is sent
 * with the InsertSTT module value, the user, segment and company from session, and both copies are
 * then deleted. PreInit checks page access on the first request, and Page_Load checks the session
 * and hides the Yes/No row on every request. btnYes_Click repeats the import using the file name
 * kept in the hidden field, and btnNo_Click only hides the row.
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
using System.IO;
using BusinessLogicLayer;
using System.Data.SqlClient;

/// <summary>
/// Page for the file import; handlers read user, segment and company from session state.
/// </summary>
public class management_sttcmiframe_MCXSX : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected HtmlHead Head1;
    protected FileUpload MarketStatsSelectFile;
    protected Button BtnSave;
    protected Label lblMessage;
    protected Button btnYes;
    protected Button btnNo;
    protected HtmlTableRow trYesNo;
    protected HiddenField hdfname;
    protected Panel Panelmain;
    protected HtmlForm form1;

    #region Global Declaration
    DataTable dt1 = new DataTable();
    string FilePath = "";
    #endregion Global Declaration

    #region Global declaration for Database operations

    /// <summary>
    /// Built with an empty connection string; in the code shown it is used only for the page access
    /// check.
    /// </summary>
    private DBEngine oDBEngine = new DBEngine(string.Empty);

    /// <summary>
    /// Parallel arrays: entry i of each holds one procedure parameter's name, type code and value,
    /// and they must stay aligned by index.
    /// </summary>
    public String[] InputName = new String[20];
    public String[] InputType = new String[20];
    public String[] InputValue = new String[20];
    public String[] InputName1 = new String[20];
    public String[] InputType1 = new String[20];
    public String[] InputValue1 = new String[20];

    #endregion


    /// <summary>
    /// On the first request only, the full request URL is passed to the page access check.
    /// </summary>
    protected void Page_PreInit(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            string path = HttpContext.Current.Request.Url.ToString();

            oDBEngine.Call_CheckPageaccessebility(path);
        }
    }

    /// <summary>
    /// Registers the SignOff script when there is no user id, without returning.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        if (HttpContext.Current.Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");

        }
        Page.ClientScript.RegisterStartupScript(this.GetType(), "heightL", "<script>height();</script>");
        
        // Hidden on every request, so the row only shows if something later in the same request
        // makes it visible.
        trYesNo.Visible = false;
        if (!IsPostBack)
        {
            // On first load, asks the parent frame to navigate via URL() when the segment is
            // missing or the company is blank.
            if (HttpContext.Current.Session["usersegid"] == null || HttpContext.Current.Session["LastCompany"].ToString().Trim() == "")
            {
                Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript", "<script language='javascript'>parent.URL();</script>");
            }



        }
    }


    #region Global Declaration for import File
    /// <summary>
    /// Shared by BtnSave_Click, btnYes_Click and the catch block, which deletes the files named by
    /// FileName and path.
    /// </summary>
    string path;
    string path1;
    string[] lineSplit;
    string FileName;
    string s;
    string BenAccountNumber;
    string dpId;
    string date;
    string isin;
    string settlementId;
    string time;
    string cannotParse;
    FileInfo FIICXCSV;
    string TableName;
    string t1;
    FileInfo securitytxt;
    string pathHolding;
    string pathRemat;
    #endregion
    protected void BtnSave_Click(object sender, EventArgs e)
    {
        try
        {
            if (MarketStatsSelectFile.FileContent.Length != 0)
            {
                // Clears shared state so the catch block only sees file names from this attempt.
                path = string.Empty;
                path1 = string.Empty;
                FileName = string.Empty;
                s = string.Empty;
                time = string.Empty;
                cannotParse = string.Empty;

                TransctionDescription obj = new TransctionDescription();
                // Only the file name part of the client-supplied name is kept below.
                FilePath = Path.GetFullPath(MarketStatsSelectFile.PostedFile.FileName);

                //Place the file into the folder and get the file path
                FileName = Path.GetFileName(FilePath);

                // Keeps the name in a hidden field so btnYes_Click can reuse it on a later
                // postback.
                hdfname.Value = FileName;
                if (Path.GetExtension(FileName).ToLower() != ".csv" && Path.GetExtension(FileName).ToLower() != ".txt")
                {
                    Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript", "<script language='javascript'>alert('InValid File Selection!');</script>");
                    return;
                }

                // SaveCSV is concatenated with the name, so the setting must end with a path
                // separator.
                string Temp_FilePath = Server.MapPath(ConfigurationManager.AppSettings["SaveCSV"].ToString() + FileName);
                MarketStatsSelectFile.PostedFile.SaveAs(Temp_FilePath);
                FileInfo FI = new FileInfo(Temp_FilePath);
                path = System.IO.Path.Combine(ConfigurationManager.AppSettings["SaveCSVsql"], FileName);
                FIICXCSV = new FileInfo(Temp_FilePath);
                // Overwrites any same-named file in the SaveCSVsql folder; that copy's path is
                // what the procedure receives.
                System.IO.File.Copy(Temp_FilePath, path, true);
                //End Here

                ClearArray();

                DBEngine obj1 = new DBEngine(System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"]);

                // Names are set out of index order (1 is FilePath, 2 is ModifyUser); the types and
                // values below use the same indexes and must match.
                InputName[0] = "Module";
                InputName[2] = "ModifyUser";
                InputName[1] = "FilePath";
                InputName[3] = "ExcSegmt";
                InputName[4] = "ExchangeTrades_CompanyID";

                InputType[0] = "V";
                InputType[2] = "I";
                InputType[1] = "V";
                InputType[3] = "I";
                InputType[4] = "V";

                InputValue[0] = "InsertSTT";
                InputValue[2] = Session["userid"].ToString();
                InputValue[1] = path.ToString().Trim();
                InputValue[3] = HttpContext.Current.Session["usersegid"].ToString().Trim();
                InputValue[4] = HttpContext.Current.Session["LastCompany"].ToString().Trim();

                DataTable dtSel = new DataTable();
                // The returned table is not inspected, so the success alert follows any call that
                // does not throw.
                dtSel = SQLProcedures.SelectProcedureArr("[Import_STT_MCXCM]", InputName, InputType, InputValue);

                //End Here

                if (File.Exists(Temp_FilePath))
                {
                    // Both copies are deleted on the normal path; the catch block handles
                    // failures.
                    File.Delete(Temp_FilePath);
                }
                if (File.Exists(path))
                {
                    File.Delete(path);
                }

                Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript", "<script language='javascript'>alert('STT File Imported Successfully!');</script>");


            }
            else
            {
                Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript", "<script language='javascript'>alert('Selected File Cannot Be Blank!');</script>");
            }

        }
        catch (Exception ex)
        {
            // FileName and path hold whatever this attempt had set when the error occurred; empty
            // values are skipped because File.Exists returns false for them.
            if (File.Exists(Server.MapPath(ConfigurationManager.AppSettings["SaveCSV"].ToString() + FileName)))
            {
                File.Delete(Server.MapPath(ConfigurationManager.AppSettings["SaveCSV"].ToString() + FileName));
            }
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript", "<script language='javascript'>alert('" + HttpUtility.JavaScriptStringEncode(ex.Message) + "');</script>");
        }

    }
    /// <summary>
    /// Blanks the shared parameter arrays before they are filled for a call.
    /// </summary>
    public void ClearArray()
    {
        Array.Clear(InputName, 0, InputName.Length - 1);
        Array.Clear(InputType, 0, InputType.Length - 1);
        Array.Clear(InputValue, 0, InputValue.Length - 1);
    }
    /// <summary>
    /// Deletes any temporary file with the hidden field's name, then saves whatever upload arrives
    /// with this postback under that name and runs the same import. Nothing here catches
    /// exceptions.
    /// </summary>
    protected void btnYes_Click(object sender, EventArgs e)
    {
        #region Delete File if it Exist (directly without any confirmation)

        FileName = Path.GetFileName(hdfname.Value);
        if (File.Exists(Server.MapPath(ConfigurationManager.AppSettings["SaveCSV"].ToString() + FileName)))
        {
            File.Delete(Server.MapPath(ConfigurationManager.AppSettings["SaveCSV"].ToString() + FileName));
        }
            path = string.Empty;
            path1 = string.Empty;
            FileName = string.Empty;
            s = string.Empty;
            time = string.Empty;
            cannotParse = string.Empty;

            TransctionDescription obj = new TransctionDescription();

            //Place the file into the folder and get the file path
            FileName = Path.GetFileName(hdfname.Value);
            // Checked again because the name comes back from the browser in the hidden field.
            if (Path.GetExtension(FileName).ToLower() != ".csv" && Path.GetExtension(FileName).ToLower() != ".txt")
            {
                Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript", "<script language='javascript'>alert('InValid File Selection!');</script>");
                return;
            }

            string Temp_FilePath = Server.MapPath(ConfigurationManager.AppSettings["SaveCSV"].ToString() + FileName);
            MarketStatsSelectFile.PostedFile.SaveAs(Temp_FilePath);
            FileInfo FI = new FileInfo(Temp_FilePath);
            path = Path.Combine(ConfigurationManager.AppSettings["SaveCSVsql"], FileName);
            FIICXCSV = new FileInfo(Temp_FilePath);
            System.IO.File.Copy(Temp_FilePath, path, true);
            //End Here

            ClearArray();

            DBEngine obj1 = new DBEngine(System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"]);

            InputName[0] = "Module";
            InputName[2] = "ModifyUser";
            InputName[1] = "FilePath";
            InputName[3] = "ExcSegmt";
            InputName[4] = "ExchangeTrades_CompanyID";

            InputType[0] = "V";
            InputType[2] = "I";
            InputType[1] = "V";
            InputType[3] = "I";
            InputType[4] = "V";

            InputValue[0] = "InsertSTT";
            InputValue[2] = Session["userid"].ToString();
            InputValue[1] = path.ToString().Trim();
            InputValue[3] = HttpContext.Current.Session["usersegid"].ToString().Trim();
            InputValue[4] = HttpContext.Current.Session["LastCompany"].ToString().Trim();

            // Same parameters as BtnSave_Click; the result is discarded.
            SQLProcedures.SelectProcedureArr("[Import_STT_MCXCM]", InputName, InputType, InputValue);

            if (File.Exists(Temp_FilePath))
            {
                File.Delete(Temp_FilePath);
            }
            if (File.Exists(path))
            {
                File.Delete(path);
            }

            // Hides the confirmation row once the import completes.
            trYesNo.Visible = false;


            Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript", "<script language='javascript'>alert('Import Successfully!');</script>");


        #endregion

    }
    /// <summary>
    /// Only hides the confirmation row; no file or database work happens.
    /// </summary>
    protected void btnNo_Click(object sender, EventArgs e)
    {
        trYesNo.Visible = false;
    }
}
