/*
 * Imports one or two uploaded bank fund files into cash-bank records for the company, exchange
 * segment and financial year held in session. Page_Load fills a drop-down with the company's
 * clearing bank accounts for the segment. On save, each uploaded file (first control, then second)
 * is checked for a .csv or .txt extension, saved under the SaveCSV folder and copied to the
 * SaveCSVsql folder. The copy's path, the selected account and a mode of BK01 or BK02 go to
 * SP_INSUP_FUNDFILESFO; its rows are sent as XML to xmlCashBankInsert, and both copies are then
 * deleted. Path, file-name and parameter-array fields are shared by both branches and the error
 * handler, so each branch resets them first.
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
using System.Data.SqlClient;
using BusinessLogicLayer;
using System.IO;
using DevExpress.Web.ASPxClasses;
using DevExpress.Web.ASPxEditors;

/// <summary>
/// Page for the fund file import; every handler reads user, company, segment and financial-year
/// values from session state.
/// </summary>
public class management_frmFundFilesFO : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected HtmlHead Head1;
    protected FileUpload BK01File;
    protected FileUpload BK02File;
    protected DropDownList ddlBank;
    protected TextBox txtBank_hidden;
    protected Button BtnSave;
    protected HiddenField hdnfile;
    protected HtmlTable tbl_main;
    protected Panel Panelmain;
    protected HtmlForm form1;

    string strbankname = "";
    string path = "";
    string path1 = "";
    string BK01FileName = "";
    string BK02FileName = "";
    string s = "";
    string time = "";
    string cannotParse = "";
    /// <summary>
    /// Parallel arrays: entry i of each holds one parameter's name, type code and value for
    /// SQLProcedures.SelectProcedureArr, so the three must stay aligned by index.
    /// </summary>
    public String[] InputName = new String[20];
    public String[] InputType = new String[20];
    public String[] InputValue = new String[20];
    public String[] InputName1 = new String[20];
    public String[] InputType1 = new String[20];
    public String[] InputValue1 = new String[20];
    Converter oconverter = new Converter();
    DataTable dt1 = new DataTable();
    DataTable dt2 = new DataTable();
    DataTable dt3 = new DataTable();
    DBEngine oDBEngine = new DBEngine(System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"]);
    string BK01mode = "";
    string BK02mode = "";
    int BRS = 2;

    /// <summary>
    /// Without a user id, only the SignOff script is registered and the method returns before any
    /// database work.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {

        if (Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
            return;
        }

        Page.ClientScript.RegisterStartupScript(this.GetType(), "heightL", "<script>height();</script>");
        // Runs on every request, postbacks included, because BtnSave_Click decides from dt2
        // whether any bank exists. The label combines code, name and bank account number, e.g.
        // code A1, name Main and number 123 give "A1 - Main [123]". Single quotes in the company
        // value are doubled before it is embedded in the filter.
        dt2 = oDBEngine.GetDataTable("master_mainaccount", "MainAccount_AccountCode,MainAccount_AccountCode+' - '+MainAccount_Name+' ['+MainAccount_BankAcNumber+']' as AccountNumber", "mainaccount_bankcashtype='Bank' and mainaccount_bankaccounttype='Clearing' and mainaccount_bankcompany='" + HttpContext.Current.Session["LastCompany"].ToString().Replace("'", "''") + "' and  mainaccount_exchangesegment=" + HttpContext.Current.Session["usersegid"].ToString().Trim() + "");
        // Binds only on the first request, so the user's selection is kept across the save
        // postback.
        if (!IsPostBack)
        {
            ddlBank.DataSource = dt2;
            ddlBank.DataTextField = "AccountNumber";
            ddlBank.DataValueField = "MainAccount_AccountCode";
            ddlBank.DataBind();
        }

    }

    /// <summary>
    /// The first file is processed fully (upload, procedure call, insert, cleanup) before the
    /// second is looked at. An error in either one jumps to the catch block, and files already
    /// imported are not rolled back.
    /// </summary>
    protected void BtnSave_Click(object sender, EventArgs e)
    {
        try
        {
            if (dt2 != null)
            {
                if (dt2.Rows.Count > 0)
                {

                    #region Branch 01
                    // Runs only when the first upload has content and a bank account is selected.
                    if (BK01File.FileContent.Length > 0 && ddlBank.SelectedValue.ToString() != "")
                    {
                        // Clears shared state so the catch block only deletes files named during
                        // this attempt.
                        path = string.Empty;
                        path1 = string.Empty;
                        BK01FileName = string.Empty;
                        BK02FileName = string.Empty;
                        s = string.Empty;
                        time = string.Empty;
                        cannotParse = string.Empty;

                        string FilePath1 = Path.GetFullPath(BK01File.PostedFile.FileName);
                        string FilePath2 = Path.GetFileName(BK02File.PostedFile.FileName);

                        //Place the file into the folder and get the file path
                        BK01FileName = Path.GetFileName(BK01File.PostedFile.FileName);
                        // The SaveCSV setting is concatenated rather than combined, so it must end
                        // with a path separator for the file to land inside that folder.
                        string Temp_FilePath = Server.MapPath(ConfigurationManager.AppSettings["SaveCSV"].ToString() + BK01FileName);

                        string Temp_FilePath1 = Server.MapPath(ConfigurationManager.AppSettings["SaveCSV"].ToString() + BK02FileName);

                        // The extension check ignores case. Returning here also skips the second
                        // file and the blank-file checks.
                        if (Path.GetExtension(BK01FileName).ToLower() != ".csv" && Path.GetExtension(BK01FileName).ToLower() != ".txt")
                        {
                            Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript6", "<script language='javascript'>alert('InValid File Selection!');</script>");
                            return;
                        }

                        // The same-named file in the SaveCSVsql folder is overwritten. The path of
                        // that copy, not the temporary one, is what the procedure receives as
                        // FilePath.
                        BK01File.PostedFile.SaveAs(Temp_FilePath);
                        path = System.IO.Path.Combine(ConfigurationManager.AppSettings["SaveCSVsql"], BK01FileName);
                        BK01mode = "BK01";
                        System.IO.File.Copy(Temp_FilePath, path, true);

                        // When the full path contains BK01, ReadFile also stores it in hdnfile.
                        ReadFile(path);

                        //End Here

                        strbankname = ddlBank.SelectedValue.ToString();

                        // Blanks the arrays so this call starts without entries from an earlier
                        // call in the same request.
                        ClearArray();

                        DBEngine obj = new DBEngine(System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"]);

                        InputName[0] = "Module";
                        InputName[1] = "ModifyUser";
                        InputName[2] = "ExcSegmt";
                        InputName[3] = "ExchangeSegmentID";
                        InputName[4] = "CashBankAccount";
                        InputName[5] = "FilePath";
                        InputName[6] = "ExchangeTrades_CompanyID";
                        InputName[7] = "FinYear";
                        InputName[8] = "Mode";

                        // Type codes follow SQLProcedures' convention: ModifyUser and the two
                        // segment fields use I, the rest use V.
                        InputType[0] = "V";
                        InputType[1] = "I";
                        InputType[2] = "I";
                        InputType[3] = "I";
                        InputType[4] = "V";
                        InputType[5] = "V";
                        InputType[6] = "V";
                        InputType[7] = "V";
                        InputType[8] = "V";

                        InputValue[0] = "InsertTradeData";
                        InputValue[1] = Session["userid"].ToString();
                        InputValue[2] = HttpContext.Current.Session["usersegid"].ToString().Trim();
                        InputValue[3] = HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim();
                        InputValue[4] = strbankname.ToString();
                        InputValue[5] = path.ToString().Trim();
                        InputValue[6] = HttpContext.Current.Session["LastCompany"].ToString().Trim();
                        InputValue[7] = HttpContext.Current.Session["LastFinYear"].ToString().Trim();
                        InputValue[8] = BK01mode.ToString();

                        DataTable dtSel = new DataTable();
                        // If no rows come back, nothing is inserted and no success alert is
                        // registered, but the copied files are still deleted below.
                        dtSel = SQLProcedures.SelectProcedureArr("[SP_INSUP_FUNDFILESFO]", InputName, InputType, InputValue);

                        string CashBank_InstrumentDate = "";
                        string StartDate = "";
                        string EndDate = "";

                        // Convert.ToDateTime(null) gives DateTime.MinValue, which serves as the
                        // "not set" marker tested further down.
                        DateTime CashBankEntryDate = Convert.ToDateTime(null);
                        DateTime Dfstartdate = Convert.ToDateTime(null);
                        DateTime DfEndDate = Convert.ToDateTime(null);
                        if (dtSel.Rows.Count > 0)
                        {
                            // Only the first row's instrument date is used. It is parsed with the
                            // current culture and normalised to yyyy-MM-dd.
                            CashBank_InstrumentDate = dtSel.Rows[0]["CashBank_InstrumentDate"].ToString();
                            if (dtSel.Rows[0]["CashBank_InstrumentDate"].ToString() != "")
                            {
                                DateTime CashInsDate = Convert.ToDateTime(dtSel.Rows[0]["CashBank_InstrumentDate"].ToString());
                                CashBank_InstrumentDate = CashInsDate.ToString("yyyy-MM-dd");
                                CashBankEntryDate = Convert.ToDateTime(CashBank_InstrumentDate.ToString());
                            }
                            else
                            {
                                CashBank_InstrumentDate = "";
                            }

                            // The financial-year bounds come from session and are normalised the
                            // same way. An empty value leaves the MinValue marker in place, which
                            // forces BRS to 2.
                            if (HttpContext.Current.Session["FinYearStart"].ToString() != "")
                            {
                                DateTime StartYear = Convert.ToDateTime(HttpContext.Current.Session["FinYearStart"].ToString());
                                StartDate = StartYear.ToString("yyyy-MM-dd");
                                Dfstartdate = Convert.ToDateTime(StartDate);
                            }
                            else
                            {
                                StartDate = "";
                            }

                            if (HttpContext.Current.Session["FinYearEnd"].ToString() != "")
                            {
                                DateTime EndYear = Convert.ToDateTime(HttpContext.Current.Session["FinYearEnd"].ToString());
                                EndDate = EndYear.ToString("yyyy-MM-dd");
                                DfEndDate = Convert.ToDateTime(EndDate);
                            }
                            else
                            {
                                EndDate = "";
                            }

                            //check Entry Date  availble within financial year
                            if (CashBankEntryDate != Convert.ToDateTime(null) && Dfstartdate != Convert.ToDateTime(null) && DfEndDate != Convert.ToDateTime(null))
                            {
                                if (CashBankEntryDate >= Dfstartdate && CashBankEntryDate <= DfEndDate)
                                {
                                    BRS = 0;
                                }
                                else
                                {
                                    BRS = 1;
                                }
                            }
                            else
                            {
                                BRS = 2;
                            }
                            //End here

                            //Transfer Data from Trade File and Insert into The Cash-Bank directly
                            string cashBankData = oconverter.ConvertDataTableToXML(dtSel);
                            // A separate connection from the DBConnectionDefault setting is used
                            // for the insert. The using block disposes it if ExecuteNonQuery
                            // throws.
                            string connectmsg = ConfigurationManager.AppSettings["DBConnectionDefault"];
                            using (SqlConnection con1 = new SqlConnection(connectmsg))
                            {
                                con1.Open();
                                SqlCommand cmd = new SqlCommand("xmlCashBankInsert", con1);
                                cmd.CommandType = CommandType.StoredProcedure;
                                // Add Parameters to the SqlCommand Object.
                                cmd.Parameters.AddWithValue("@cashBankData", cashBankData);
                                cmd.Parameters.AddWithValue("@createuser", Session["userid"].ToString());
                                cmd.Parameters.AddWithValue("@finyear", Session["LastFinYear"].ToString());
                                cmd.Parameters.AddWithValue("@compID", HttpContext.Current.Session["LastCompany"].ToString().Trim());
                                // The cash-bank name is taken from the hidden text box, not from
                                // the drop-down selection.
                                cmd.Parameters.AddWithValue("@CashBankName", txtBank_hidden.Text.ToString());
                                // Sends the date reformatted as yyyy-MM-dd, or DBNull when the
                                // first row had no instrument date.
                                cmd.Parameters.AddWithValue("@TDate", CashBank_InstrumentDate != "" ? (object)Convert.ToDateTime(CashBank_InstrumentDate).ToString("yyyy-MM-dd") : DBNull.Value);
                                cmd.Parameters.AddWithValue("@BRS", BRS);
                                cmd.ExecuteNonQuery();
                                con1.Close();
                            }
                            // Both branches register this alert under the same type and key.
                            // ClientScriptManager keeps only the first registration, so importing
                            // two files shows one alert.
                            Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript", "<script language='javascript'>alert('Import Successfully!');</script>");
                        }

                        //Delete File From Windows System and SQL Server
                        if (File.Exists(Temp_FilePath))
                        {
                            // This cleanup runs only on the normal path; failures are cleaned up
                            // in the catch block.
                            File.Delete(Temp_FilePath);
                        }
                        if (File.Exists(path))
                        {
                            File.Delete(path);
                        }
                    }
                    #endregion

                    #region Branch 02
                    // Runs only when the second upload has content and a bank account is selected,
                    // whether or not the first file was processed.
                    if (BK02File.FileContent.Length > 0 && ddlBank.SelectedValue.ToString() != "")
                    {
                        path = string.Empty;
                        path1 = string.Empty;
                        BK01FileName = string.Empty;
                        BK02FileName = string.Empty;
                        s = string.Empty;
                        time = string.Empty;
                        cannotParse = string.Empty;

                        string FilePath2 = Path.GetFullPath(BK02File.PostedFile.FileName);

                        //Place the file into the folder and get the file path
                        BK01FileName = Path.GetFileName(BK01File.PostedFile.FileName);

                        // BK01FileName is refilled from the first upload just above. If this
                        // branch fails, the catch block therefore also tries that file's temporary
                        // path.
                        BK02FileName = Path.GetFileName(BK02File.PostedFile.FileName);
                        string Temp_FilePath1 = Server.MapPath(ConfigurationManager.AppSettings["SaveCSV"].ToString() + BK02FileName);

                        // Returning here after a successful first import leaves that import in
                        // place and skips the blank-file check.
                        if (Path.GetExtension(BK02FileName).ToLower() != ".csv" && Path.GetExtension(BK02FileName).ToLower() != ".txt")
                        {
                            Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript6", "<script language='javascript'>alert('InValid File Selection!');</script>");
                            return;
                        }

                        BK02File.PostedFile.SaveAs(Temp_FilePath1);
                        path1 = System.IO.Path.Combine(ConfigurationManager.AppSettings["SaveCSVsql"], BK02FileName);
                        BK02mode = "BK02";
                        System.IO.File.Copy(Temp_FilePath1, path1, true);

                        // When the full path contains BK02, ReadFile reads the copy line by line
                        // and reshapes matching lines.
                        ReadFile(path1);

                        //End Here

                        strbankname = ddlBank.SelectedValue.ToString();

                        ClearArray();

                        DBEngine obj = new DBEngine(System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"]);

                        InputName[0] = "Module";
                        InputName[1] = "ModifyUser";
                        InputName[2] = "ExcSegmt";
                        InputName[3] = "ExchangeSegmentID";
                        InputName[4] = "CashBankAccount";
                        InputName[5] = "FilePath";
                        InputName[6] = "ExchangeTrades_CompanyID";
                        InputName[7] = "FinYear";
                        InputName[8] = "Mode";

                        InputType[0] = "V";
                        InputType[1] = "I";
                        InputType[2] = "I";
                        InputType[3] = "I";
                        InputType[4] = "V";
                        InputType[5] = "V";
                        InputType[6] = "V";
                        InputType[7] = "V";
                        InputType[8] = "V";

                        InputValue[0] = "InsertTradeData";
                        InputValue[1] = Session["userid"].ToString();
                        InputValue[2] = HttpContext.Current.Session["usersegid"].ToString().Trim();
                        InputValue[3] = HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim();
                        InputValue[4] = strbankname.ToString();
                        InputValue[5] = path1.ToString().Trim();
                        InputValue[6] = HttpContext.Current.Session["LastCompany"].ToString().Trim();
                        InputValue[7] = HttpContext.Current.Session["LastFinYear"].ToString().Trim();
                        InputValue[8] = BK02mode.ToString();
                        DataTable dtSel = new DataTable();
                        // Same parameters as the first branch, except that FilePath is the second
                        // copy and Mode is BK02.
                        dtSel = SQLProcedures.SelectProcedureArr("[SP_INSUP_FUNDFILESFO]", InputName, InputType, InputValue);

                        // This branch does no financial-year check. @BRS gets the field as it
                        // stands: 2 unless the first branch set it earlier in this request.
                        if (dtSel.Rows.Count > 0)
                        {
                            //Transfer Data from Trade File and Insert into The Cash-Bank directly
                            string CashBank_InstrumentDate = dtSel.Rows[0]["CashBank_InstrumentDate"].ToString();
                            string cashBankData = oconverter.ConvertDataTableToXML(dtSel);
                            string connectmsg = ConfigurationManager.AppSettings["DBConnectionDefault"];
                            using (SqlConnection con1 = new SqlConnection(connectmsg))
                            {
                                con1.Open();
                                SqlCommand cmd = new SqlCommand("xmlCashBankInsert", con1);
                                cmd.CommandType = CommandType.StoredProcedure;
                                // Add Parameters to the SqlCommand Object.
                                cmd.Parameters.AddWithValue("@cashBankData", cashBankData);
                                cmd.Parameters.AddWithValue("@createuser", Session["userid"].ToString());
                                cmd.Parameters.AddWithValue("@finyear", Session["LastFinYear"].ToString());
                                cmd.Parameters.AddWithValue("@compID", HttpContext.Current.Session["LastCompany"].ToString().Trim());
                                cmd.Parameters.AddWithValue("@CashBankName", txtBank_hidden.Text.ToString());
                                // The raw first-row date is parsed and reformatted here; an
                                // unparsable value throws into the catch block.
                                cmd.Parameters.AddWithValue("@TDate", CashBank_InstrumentDate != "" ? (object)Convert.ToDateTime(CashBank_InstrumentDate).ToString("yyyy-MM-dd") : DBNull.Value);
                                cmd.Parameters.AddWithValue("@BRS", BRS);
                                cmd.ExecuteNonQuery();
                                con1.Close();
                            }
                            Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript", "<script language='javascript'>alert('Import Successfully!');</script>");
                        }

                        //Delete File From Windows System and SQL Server
                        if (File.Exists(Temp_FilePath1))
                        {
                            File.Delete(Temp_FilePath1);
                        }
                        if (File.Exists(path1))
                        {
                            File.Delete(path1);
                        }
                    }
                    #endregion

                    // Shows the blank-file alert only when neither upload has content.
                    if (BK01File.FileContent.Length == 0 && BK02File.FileContent.Length == 0)
                    {
                        Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript3", "<script language='javascript'>alert('Selected File Cannot Be Blank!');</script>");
                    }
                }
                else
                {
                    // Reached only when dt2 has no rows, that is, when no clearing bank account
                    // exists for the company and segment.
                    if (dt2.Rows.Count == 0 || dt2 == null)
                    {
                        Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript3", "<script language='javascript'>alert('Please enter bank!');</script>");
                    }
                    else if (ddlBank.SelectedValue.ToString() == "")
                    {
                        Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript3", "<script language='javascript'>alert('Please enter bank!');</script>");
                    }

                    // Every case with at least one empty upload gives the same text. The different
                    // keys let each case register its own script; when both files have content no
                    // alert is added.
                    if (BK01File.FileContent.Length == 0 && BK02File.FileContent.Length == 0)
                    {
                        Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript3", "<script language='javascript'>alert('Selected File Cannot Be Blank!');</script>");
                    }
                    else if (BK01File.FileContent.Length != 0 && BK02File.FileContent.Length == 0)
                    {
                        Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript4", "<script language='javascript'>alert('Selected File Cannot Be Blank!');</script>");
                    }
                    else if (BK01File.FileContent.Length == 0 && BK02File.FileContent.Length != 0)
                    {
                        Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript5", "<script language='javascript'>alert('Selected File Cannot Be Blank!');</script>");
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Tries both temporary paths and both copy paths. Empty names map to the SaveCSV
            // folder itself, and empty paths are also skipped because File.Exists returns false
            // for directories and empty strings.
            foreach (string TempFile in new string[] { Server.MapPath(ConfigurationManager.AppSettings["SaveCSV"].ToString() + BK01FileName), Server.MapPath(ConfigurationManager.AppSettings["SaveCSV"].ToString() + BK02FileName), path, path1 })
            {
                if (File.Exists(TempFile))
                {
                    File.Delete(TempFile);
                }
            }
            // The exception message is JavaScript-encoded so quotes or line breaks in it cannot
            // break the alert string.
            Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript7", "<script language='javascript'>alert('" + HttpUtility.JavaScriptStringEncode(ex.Message) + "');</script>");
        }
    }
    /// <summary>
    /// Called before each procedure call to blank the shared parameter arrays.
    /// </summary>
    public void ClearArray()
    {
        Array.Clear(InputName, 0, InputName.Length - 1);
        Array.Clear(InputType, 0, InputType.Length - 1);
        Array.Clear(InputValue, 0, InputValue.Length - 1);
    }
    /// <summary>
    /// Chooses its handling by whether the full path, folder part included, contains BK01 or BK02;
    /// any other path returns an empty string. The first physical line is treated as a header.
    /// IOException is swallowed and the text read so far is returned. Parsing or index errors in
    /// the BK02 branch propagate to the caller.
    /// </summary>
    public string ReadFile(string Filename)
    {
        string strLine = "";

        #region Specific for Branch 01
        if (Filename.Contains("BK01"))
        {
            try
            {
                // Keeps the copied file's path in the hidden field for the rendered page.
                hdnfile.Value = Filename;
                StreamReader sr = null;
                int lineCounter = 0;
                sr = File.OpenText(Filename);
                while (!sr.EndOfStream)
                {
                    lineCounter++;
                    string line = "";
                    line = sr.ReadLine().ToString();
                    // Drops the header line; each later line overwrites strLine, so the last line
                    // read is returned.
                    if (lineCounter <= 1)
                    {
                        line = "";
                    }

                    else
                    {
                        strLine = line.ToString().Trim();



                    }



                }
                sr.Close();
            }
            catch (IOException e)
            {

            }
        }
        #endregion

        #region Specific For Branch 02

        else if (Filename.Contains("BK02"))
        {
            try
            {
                StreamReader sr = null;
                int lineCounter = 0;
                using (sr = File.OpenText(Filename))
                {
                    while (!sr.EndOfStream)
                    {
                        lineCounter++;
                        string line = "";
                        line = sr.ReadLine().ToString();
                        // lineCounter counts blank lines too, so only the physical first line is
                        // skipped as a header, even when it is empty.
                        if (line != "")
                        {
                            if (lineCounter <= 1)
                            {
                                line = "";
                            }

                            else
                            {
                                strLine = line.ToString().Trim();

                                string DateString = "";
                                string day = "";
                                string month = "";
                                string year = "";
                                string FormattedDate = "";

                                // Only lines containing the substring 1437 are reshaped; other
                                // lines keep their trimmed text.
                                if (strLine.Contains("1437"))
                                {
                                    string[] Splitarray = strLine.Split(',');


                                    // The first field's first eight characters are read as
                                    // ddMMyyyy and its characters 8 to 13 as a separate
                                    // six-character value. A shorter first field or a line with
                                    // fewer than seven fields throws.
                                    DateString = Splitarray[0].Substring(0, 8).ToString();
                                    day = DateString.Substring(0, 2);
                                    month = DateString.Substring(2, 2);
                                    year = DateString.Substring(4, 4);
                                    // The parts are rebuilt as year-month-day before parsing; an
                                    // impossible date throws FormatException, which is not caught
                                    // here.
                                    DateTime dtinRightFormat = Convert.ToDateTime(year + '-' + month + '-' + day);
                                    FormattedDate = dtinRightFormat.ToString("dd-MMM-yyyy");

                                    // Output layout: date as dd-MMM-yyyy, an empty field, the six
                                    // characters, fields 1 and 6 of the source line, then a fixed
                                    // 0.00.
                                    strLine = FormattedDate + ",,"
                                            + Splitarray[0].Substring(8, 6).ToString() + ","
                                            + Splitarray[1].ToString() + ","
                                            + Splitarray[6].ToString() + ",0.00";
                                }

                            }

                        }


                    }
                    sr.Close();
                }
            }
            catch (IOException e)
            {

            }
        }
        #endregion

        // Returns the last processed line, or an empty string when the file had only a header or
        // nothing was read.
        return strLine;

    }
}
