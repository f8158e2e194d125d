/*
 * Builds depository batch files from the instructions of a selected account and sends them to the
 * browser. The two export buttons clean up the hidden batch fields and call ExportTransaction.
 * That method parses the hidden account string, picks a stored procedure by file format,
 * transaction type and DP id prefix, and fills the shared DataSet. WriteFile (fixed-text layouts)
 * or CreateXML_Format (XML stripped down to element text) turns the result into a file; both may
 * call EncryptFilefor_CDSL and then log the file through Insert_ExportFiles_Demat. BindGrid then
 * reloads the batch summary into the same DataSet, and anything a later postback needs (file path,
 * extension, DP id, account type) is kept in ViewState because instance fields are rebuilt on
 * every request.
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
using System.IO;
using BusinessLogicLayer;
using System.Diagnostics;
using System.Threading;

public partial class management_frm_ExportNsdlDematTransaction : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    #region Variables
    /// <summary>
    /// Shared result set for the whole request. The export procedures fill it, WriteFile and
    /// CreateXML_Format read its tables by position and then append the logging call's output to
    /// it, and BindGrid resets it to hold the summary. Fill adds tables rather than replacing them,
    /// so code that reads by index relies on the set being empty before the export procedure runs.
    /// </summary>
    DataSet ds = new DataSet();
    /// <summary>
    /// Bare name of the file just produced. It is the name WriteFile logs, and it is replaced by
    /// the encrypted name when encryption runs.
    /// </summary>
    String ExportedFileName = "";
    /// <summary>
    /// Full server path of the produced file. The end of ExportTransaction copies it into ViewState
    /// so that btnDownload_Click can find it on a later postback.
    /// </summary>
    public String ExportedFilePath = "";

    /// <summary>
    /// Built with an empty argument and used for server time (GetDate), the page access check and
    /// ad hoc lookups. The debug-trace branches replace it with a fresh instance before reading the
    /// time.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(string.Empty);
    GenericStoreProcedure oGenericStoreProcedure;
    GenericMethod oGenericMethod;
    /// <summary>
    /// Request-scoped values parsed from txtAccName_hidden and the hidden batch fields by
    /// ExportTransaction and Button1_Click. They do not survive a postback, so each handler parses
    /// them again before an export or BindGrid uses them.
    /// </summary>
    String accid;
    string cmbpid;
    String SourceClientID;
    String dpid;
    String client_id;
    String trans_date;
    String exec_date;
    String batch_num;
    String param_batch;
    String param_batchtrantype;
    String operator_id;
    string[] strParams;
    public string ExportedFilePath_Download;
    /// <summary>
    /// Set by WriteFile or CreateXML_Format, or directly by a branch. At the end of
    /// ExportTransaction it decides between starting a download and showing "Error.". It starts as
    /// false on every request, so a branch that never assigns it ends as an error.
    /// </summary>
    bool FileWritten;
    /// <summary>
    /// Values taken from the clicked summary row and forwarded in the redirect query string by
    /// gridSummary_RowCommand.
    /// </summary>
    string batch_print;
    string slip_print;
    string type;
    string seg;
    /// <summary>
    /// Timestamp in yyyyMMddHHmm form, taken once per NSDLUDIFF export so that the systemdatetime
    /// parameter and the TXN_UPLD file name carry the same value.
    /// </summary>
    string strdateNSDLUDIFF;
    #endregion
    /// <summary>
    /// The access check runs only on the first request. It passes the full request URL, query
    /// string included, to Call_CheckPageaccessebility; postbacks skip it.
    /// </summary>
    protected void Page_PreInit(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            string pagename = HttpContext.Current.Request.Url.ToString();
            oDBEngine.Call_CheckPageaccessebility(pagename);
        }
    }
    /// <summary>
    /// On every request, asks the browser to sign off when the session has no user id and to run
    /// the height script. On the first request only, it focuses the account box, fills both date
    /// pickers and loads the operator id.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Check if session has expired
        if (HttpContext.Current.Session["userid"] == null)
        {
            // Processing does not stop here, so the rest of Page_Load still runs for a session
            // without a user.
            Page.ClientScript.RegisterStartupScript(GetType(), "SignOff", "<script>SignOff();</script>");
        }
        Page.ClientScript.RegisterStartupScript(this.GetType(), "Ht", "<script>height();</script>");

        if (!IsPostBack)
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript", "<script language='javascript'>PageLoad();</script>");
            if (!ClientScript.IsStartupScriptRegistered("Today"))
            {
                ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "Today", "<script>PageLoad();</script>");
            }

            txtAccName.Focus();

            // Both pickers start from one value taken from GetDate, so the transaction date and
            // execution date match on first load.
            DateTime maxdate = oDBEngine.GetDate();

            txtDate.Date = maxdate;
            txtExecDate.Date = maxdate;
            GenericMethod oGeneric = new GenericMethod();
            // The lookup key is the user's segment id and the setting name joined by '~'; segment
            // 5, for example, gives "5~GS_CDSLOPERATORID". The session must hold UserSegID or
            // ToString throws. The returned text goes into a hidden field for client script.
            hdn_OperatorID.Value = oGeneric.CallGeneric_ScalerFunction_String("GetGlobalSettingsNarration", Session["UserSegID"].ToString() + "~GS_CDSLOPERATORID");
        }

    }



    /// <summary>
    /// Checks the batch number and normalizes the transaction-type text before handing off to
    /// ExportTransaction. A blank batch is allowed only when ddlTrans is "3", the slip-number
    /// export that takes no batch. Otherwise the EnterNewBatch client script is queued and nothing
    /// is exported.
    /// </summary>
    protected void btnExport_Click(object sender, EventArgs e)
    {
        batch_num = hidNewBatchNum.Value.Trim();

        if (batch_num == "" && ddlTrans.SelectedValue != "3")
        {
            ScriptManager.RegisterStartupScript(HttpContext.Current.Handler as Page, HttpContext.Current.GetType(), "g", "EnterNewBatch();", true);
            return;
        }

        // hidBatchToGenerate carries the selected instructions that every procedure receives as
        // param_batch. The EKOOL branch expects it as a comma-separated list with '~' fields.
        param_batch = hidBatchToGenerate.Value;
        param_batchtrantype = hidTransactionBatch.Value;

        // Only one suffix is stripped, and NSDL is checked first: "POA-NSDL" becomes "POA", and
        // text with neither suffix passes unchanged. ExportTransaction later uses the cleaned text
        // as the start of the NSDL POA file name.
        if (param_batchtrantype.Contains("-NSDL"))
        {
            param_batchtrantype = param_batchtrantype.Replace("-NSDL", "");
        }
        else if (param_batchtrantype.Contains("-CDSL"))
        {
            param_batchtrantype = param_batchtrantype.Replace("-CDSL", "");
        }

        ExportTransaction();




    }
    /// <summary>
    /// Same checks and normalization as btnExport_Click. The NSDLUDIFF output is selected by
    /// ddlselectfile's text inside ExportTransaction, not by which button was pressed.
    /// </summary>
    protected void btnExportNSDLUDIFF_Click(object sender, EventArgs e)
    {
        batch_num = hidNewBatchNum.Value.Trim();

        if (batch_num == "" && ddlTrans.SelectedValue != "3")
        {
            ScriptManager.RegisterStartupScript(HttpContext.Current.Handler as Page, HttpContext.Current.GetType(), "g", "EnterNewBatch();", true);
            return;
        }

        param_batch = hidBatchToGenerate.Value;
        param_batchtrantype = hidTransactionBatch.Value;

        if (param_batchtrantype.Contains("-NSDL"))
        {
            param_batchtrantype = param_batchtrantype.Replace("-NSDL", "");
        }
        else if (param_batchtrantype.Contains("-CDSL"))
        {
            param_batchtrantype = param_batchtrantype.Replace("-CDSL", "");
        }

        ExportTransaction();
    }
    /// <summary>
    /// Runs the same flow as ExportTransaction with a narrower set of branches. A DP id starting
    /// with "000" selects the NSDL demat procedure, NSDLUDIFF and the ddlTrans "3" slip export are
    /// not handled, NSDL POA files get a fixed "POA_" prefix, and BindGrid runs on every call.
    /// </summary>
    protected void ExportTransaction_old()
    {

        if (Session["userid"] != null)
        {
            // txtAccName_hidden holds "accid~dpid~clientid~cmbpid". With fewer than four '~' parts
            // the read of index 3 throws before any export starts.
            strParams = txtAccName_hidden.Text.Split('~');
            accid = strParams[0];
            dpid = strParams[1];
            this.ViewState["EncryptDPId"] = strParams[1];
            client_id = strParams[2];
            cmbpid = strParams[3];

            trans_date = txtDate.Date.ToString();
            exec_date = txtExecDate.Date.ToString();

            String isBinary = "";
            // Format codes here are "1" for NSDL, "3" for SPEED-E and "4" for SPICE. NSDLUDIFF is
            // not recognised and gets an empty code.
            if (ddlselectfile.Text.Trim() == "NSDL")
            {
                isBinary = "1";
            }
            else if (ddlselectfile.Text.Trim() == "SPEED-E")
            {
                isBinary = "3";
            }
            else if (ddlselectfile.Text.Trim() == "SPICE")
            {
                isBinary = "4";
            }

            if (!Directory.Exists(Server.MapPath("../ExportFiles")))
            {
                Directory.CreateDirectory(Server.MapPath("../ExportFiles"));
            }
            if (!Directory.Exists(Server.MapPath("../ExportFiles/DematBatch")))
            {
                Directory.CreateDirectory(Server.MapPath("../ExportFiles/DematBatch"));
            }

            using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
            {
                if (ddlselectfile.SelectedItem.Text == "NSDL" || ddlselectfile.SelectedItem.Text == "SPICE")
                {

                    if (ddlTrans.SelectedValue == "1")
                    {
                        // In this method a DP id starting with "000" selects the NSDL demat
                        // procedure. Every other DP id goes to the CDSL procedures chosen by
                        // ddlselectfileCDSL.
                        if (dpid.StartsWith("000"))
                        {
                            this.ViewState["FileExt"] = "NSDL";
                            using (SqlDataAdapter adapter = new SqlDataAdapter("sp_Export_NsdlDematTransaction1", con))
                            {
                                adapter.SelectCommand.Parameters.AddWithValue("userid", Session["userid"].ToString());
                                adapter.SelectCommand.Parameters.AddWithValue("accid", accid);
                                adapter.SelectCommand.Parameters.AddWithValue("transdate", trans_date);
                                adapter.SelectCommand.Parameters.AddWithValue("execdate", exec_date);
                                adapter.SelectCommand.Parameters.AddWithValue("param_batch", param_batch);
                                adapter.SelectCommand.Parameters.AddWithValue("batch_num", batch_num);
                                adapter.SelectCommand.Parameters.AddWithValue("slip_MI", (txtMI.Text.Trim() + '~' + ComboDISFrmtMI.Value.ToString().Trim() + '~' + ComboIsLoosedMI.Value.ToString().Trim() + '~' + isBinary));
                                adapter.SelectCommand.Parameters.AddWithValue("slip_Intra", (txtIntra.Text.Trim() + '~' + ComboDISFrmtIntra.Value.ToString().Trim() + '~' + ComboIsLoosedIntra.Value.ToString().Trim() + '~' + isBinary));
                                adapter.SelectCommand.Parameters.AddWithValue("slip_IntraPP", (txtIntraPP.Text.Trim() + '~' + ComboDISFrmtIntraPP.Value.ToString().Trim() + '~' + ComboIsLoosedIntraPP.Value.ToString().Trim() + '~' + isBinary));
                                adapter.SelectCommand.Parameters.AddWithValue("slip_Inter", (txtInter.Text.Trim() + '~' + ComboDISFrmtInter.Value.ToString().Trim() + '~' + ComboIsLoosedInter.Value.ToString().Trim() + '~' + isBinary));
                                adapter.SelectCommand.Parameters.AddWithValue("slip_IS", (txtIS.Text.Trim() + '~' + ComboDISFrmtIS.Value.ToString().Trim() + '~' + ComboIsLoosedIS.Value.ToString().Trim() + '~' + isBinary));
                                adapter.SelectCommand.Parameters.AddWithValue("create_datetime", oDBEngine.GetDate().ToString());
                                adapter.SelectCommand.Parameters.AddWithValue("version", ddlVersion.SelectedValue);
                                adapter.SelectCommand.Parameters.AddWithValue("dpid", dpid);
                                adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
                                adapter.SelectCommand.CommandTimeout = 0;
                                if (con.State == System.Data.ConnectionState.Closed)
                                {
                                    con.Open();
                                }
                                adapter.Fill(ds);
                            }

                            if (ds.Tables[0].Rows[0][0].ToString().Trim() != "BatchNumber Exists")
                            {
                                DateTime edd = oDBEngine.GetDate();
                                string ed = edd.ToString("dd_MMM_yyyy_HH_mm_ss");
                                ExportedFileName = "Trn_" + accid + "_" + Session["userid"].ToString() + "_" + ed;
                                ExportedFilePath = Server.MapPath("../ExportFiles/DematBatch/") + ExportedFileName;

                                if (ds.Tables[ds.Tables.Count - 2].Rows[0]["TotalNo_DetailRecords"].ToString() != "00000")
                                {
                                    FileWritten = WriteFile(ds, ExportedFilePath, "NSDL");
                                }
                                else
                                {
                                    FileWritten = false;
                                    lblMessage.Text = "No Record Found.";
                                }
                                ScriptManager.RegisterStartupScript(HttpContext.Current.Handler as Page, HttpContext.Current.GetType(), "a", "InitializeNsdlSlips();", true);
                            }
                            else
                            {
                                FileWritten = false;

                                ScriptManager.RegisterStartupScript(HttpContext.Current.Handler as Page, HttpContext.Current.GetType(), "aa", "BatchExists();", true);
                            }
                        }
                        else
                        {
                            operator_id = txtOperatorId.Text;
                            String procName = string.Empty;


                            if (ddlselectfileCDSL.SelectedItem.Text == "CDAS" || ddlselectfileCDSL.SelectedItem.Text == "EASIEST")
                            {
                                procName = "sp_Export_CdslDematTransaction";
                                this.ViewState["FileExt"] = ddlselectfileCDSL.SelectedItem.Text == "CDAS" ? "CDAS" : "EASIEST";
                            }

                            if (ddlselectfileCDSL.SelectedItem.Text == "Ekool")
                            {
                                procName = "sp_Export_CdslDematTransaction_Ekool";
                                this.ViewState["FileExt"] = "Ekool";
                            }

                            using (SqlDataAdapter adapter = new SqlDataAdapter(procName, con))
                            {
                                String type_val;
                                if (rbtnInterDP.Checked)
                                {
                                    type_val = "04";
                                }
                                else
                                {
                                    type_val = "05";
                                }

                                adapter.SelectCommand.Parameters.AddWithValue("userid", Session["userid"].ToString());
                                adapter.SelectCommand.Parameters.AddWithValue("accid", accid);
                                adapter.SelectCommand.Parameters.AddWithValue("dpid", dpid);
                                adapter.SelectCommand.Parameters.AddWithValue("clientid", client_id);
                                adapter.SelectCommand.Parameters.AddWithValue("transdate", trans_date);
                                adapter.SelectCommand.Parameters.AddWithValue("execdate", exec_date);
                                adapter.SelectCommand.Parameters.AddWithValue("param_batch", param_batch);
                                adapter.SelectCommand.Parameters.AddWithValue("batch_num", batch_num);
                                adapter.SelectCommand.Parameters.AddWithValue("slip_num", txtSlipCdsl.Text.Trim());
                                adapter.SelectCommand.Parameters.AddWithValue("operatorid", operator_id);

                                if (ddlselectfileCDSL.SelectedItem.Text == "EASIEST")
                                {
                                    adapter.SelectCommand.Parameters.AddWithValue("type", type_val + "~E");
                                }
                                else if (ddlselectfileCDSL.SelectedItem.Text == "CDAS")
                                {
                                    adapter.SelectCommand.Parameters.AddWithValue("type", type_val + "~C");
                                }
                                else
                                {
                                    adapter.SelectCommand.Parameters.AddWithValue("type", type_val);
                                }
                                adapter.SelectCommand.Parameters.AddWithValue("create_datetime", oDBEngine.GetDate().ToString());
                                if (ddlselectfileCDSL.SelectedItem.Text == "CDAS" || ddlselectfileCDSL.SelectedItem.Text == "EASIEST")
                                {
                                    adapter.SelectCommand.Parameters.AddWithValue("ExportType", rbtnCombined.Checked ? "C" : "N");
                                    adapter.SelectCommand.Parameters.AddWithValue("SegmentID", Session["UserSegID"].ToString());
                                }
                                adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
                                adapter.SelectCommand.CommandTimeout = 0;
                                if (con.State == System.Data.ConnectionState.Closed)
                                {
                                    con.Open();
                                }
                                adapter.Fill(ds);
                            }

                            if (ds.Tables[0].Rows[0][0].ToString().Trim() != "BatchNumber Exists")
                            {
                                if ((ddlselectfileCDSL.SelectedItem.Text == "CDAS" && rbtnCombined.Checked) || ddlselectfileCDSL.SelectedItem.Text == "EASIEST")
                                {
                                    if (ds.Tables.Count > 1 && ds.Tables[0].Rows.Count > 0 && ds.Tables[1].Rows.Count > 0)
                                    {
                                        string savepath, filename;
                                        savepath = filename = string.Empty;
                                        string bat = rbtnNewBatch.Checked ? txtBatch.Text : txtNextBatch.Text;
                                        String execdt = oDBEngine.GetDate().ToString("dd/MM/yyyy").Replace("/", "");
                                        if (ddlselectfileCDSL.SelectedItem.Text == "EASIEST")
                                        {
                                            string dpStr = ds.Tables[0].Rows[0][0].ToString().Split('~')[0].ToString();
                                            string dpClear = ds.Tables[0].Rows[0][0].ToString().Split('~')[1].ToString();

                                            ds.Tables[0].Rows[0][0] = dpStr;
                                            ds.AcceptChanges();

                                            filename = 18 + dpClear + '.' + execdt + '.' + bat;
                                            savepath = "../ExportFiles/DematBatch/" + filename;
                                        }
                                        else
                                        {

                                            filename = 18 + ds.Tables[0].Rows[0][0].ToString().Substring(0, 6) + '.' + execdt + '.' + bat;
                                            savepath = "../ExportFiles/DematBatch/" + 18 + ds.Tables[0].Rows[0][0].ToString().Substring(0, 6) + '.' + execdt + '.' + bat;
                                        }
                                        CreateXML_Format(savepath, filename, ds, "CDSL");
                                    }
                                }
                                else
                                {

                                    if (ds.Tables[0].Rows.Count > 0)
                                    {
                                        ExportedFileName = ds.Tables[ds.Tables.Count - 1].Rows[0][0].ToString();
                                        ExportedFilePath = Server.MapPath("../ExportFiles/DematBatch/") + ExportedFileName;
                                        FileWritten = WriteFile(ds, ExportedFilePath, "CDSL");
                                    }
                                    if (ds.Tables[1].Rows.Count == 0)
                                    {
                                        FileWritten = false;
                                        lblMessage.Text = "No Record Found.";
                                    }
                                    ScriptManager.RegisterStartupScript(HttpContext.Current.Handler as Page, HttpContext.Current.GetType(), "b", "InitializeNsdlSlips();", true);
                                }
                            }
                            else
                            {
                                FileWritten = false;

                                ScriptManager.RegisterStartupScript(HttpContext.Current.Handler as Page, HttpContext.Current.GetType(), "bb", "BatchExists();", true);
                            }
                        }
                    }
                    else if (ddlTrans.SelectedValue == "2")
                    {
                        String source_dp;
                        using (SqlDataAdapter adapter = new SqlDataAdapter("sp_Export_POATransaction1", con))
                        {
                            if (rbtnNSDL.Checked)
                            {
                                source_dp = "NSDL";
                            }
                            else
                            {
                                source_dp = "CDSL";
                                if (ddlselectfileCDSL.SelectedIndex == 0)
                                {
                                    this.ViewState["FileExt"] = "CDAS";
                                }
                                else if (ddlselectfileCDSL.SelectedIndex == 1)
                                {
                                    this.ViewState["FileExt"] = "EASIEST";
                                }
                                else
                                {
                                    this.ViewState["FileExt"] = "EKool";
                                }
                            }

                            // CDSL EKool POA calls no procedure. An empty table is added instead,
                            // so the row check further down shows "No Record Found." rather than
                            // reading a missing table.
                            if (source_dp == "CDSL" && this.ViewState["FileExt"].ToString() == "EKool")
                            {
                                ds.Tables.Add("EmptyTable");
                            }
                            else
                            {
                                adapter.SelectCommand.Parameters.AddWithValue("userid", Session["userid"].ToString());
                                adapter.SelectCommand.Parameters.AddWithValue("accid", accid);
                                adapter.SelectCommand.Parameters.AddWithValue("dpid", dpid);
                                adapter.SelectCommand.Parameters.AddWithValue("sourceDP", source_dp);
                                adapter.SelectCommand.Parameters.AddWithValue("transdate", trans_date);
                                adapter.SelectCommand.Parameters.AddWithValue("execdate", exec_date);
                                adapter.SelectCommand.Parameters.AddWithValue("param_batch", param_batch);
                                adapter.SelectCommand.Parameters.AddWithValue("batch_num", batch_num);

                                adapter.SelectCommand.Parameters.AddWithValue("slip_num", (txtSlipCdsl.Text.Trim() + '~' + ComboDISFrmtCDSL.Value.ToString().Trim() + '~' + ComboIsLoosedCDSL.Value.ToString().Trim() + '~' + isBinary));
                                adapter.SelectCommand.Parameters.AddWithValue("operatorid", txtOperatorId.Text.Trim());
                                adapter.SelectCommand.Parameters.AddWithValue("create_datetime", oDBEngine.GetDate().ToString());
                                adapter.SelectCommand.Parameters.AddWithValue("version", ddlVersion.SelectedValue);
                                if (rbtnNSDL.Checked)
                                {
                                    if (ddlselectfile.SelectedItem.Text == "SPICE")
                                    {
                                        adapter.SelectCommand.Parameters.AddWithValue("FileType", "SPICE");
                                    }
                                    else
                                    {
                                        adapter.SelectCommand.Parameters.AddWithValue("FileType", "");
                                    }
                                }
                                else
                                {
                                    adapter.SelectCommand.Parameters.AddWithValue("FileType", this.ViewState["FileExt"].ToString());
                                }

                                adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
                                adapter.SelectCommand.CommandTimeout = 0;
                                adapter.Fill(ds);
                                if (con.State == System.Data.ConnectionState.Closed)
                                {
                                    con.Open();
                                }
                                if (ddlselectfileCDSL.SelectedItem.Text == "CDAS" || ddlselectfileCDSL.SelectedItem.Text == "EASIEST")
                                {
                                    if (source_dp == "CDSL" && ds.Tables.Count > 1 && ds.Tables[0].Rows.Count > 0 && ds.Tables[1].Rows.Count > 0)
                                    {
                                        string filepath, fname;
                                        filepath = fname = null;
                                        string bat = rbtnNewBatch.Checked ? txtBatch.Text : txtNextBatch.Text;
                                        String execdt = oDBEngine.GetDate().ToString("dd/MM/yyyy").Replace("/", "");
                                        if (this.ViewState["FileExt"].ToString() == "CDAS")
                                        {
                                            filepath = "../ExportFiles/DematBatch/" + 18 + ds.Tables[0].Rows[0][0].ToString().Substring(0, 6) + '.' + execdt + '.' + bat;
                                            fname = 18 + ds.Tables[0].Rows[0][0].ToString().Substring(0, 6) + '.' + execdt + '.' + bat;
                                        }
                                        else
                                        {
                                            fname = 18 + ds.Tables[0].Rows[0][0].ToString() + '.' + execdt + '.' + bat;
                                            filepath = "../ExportFiles/DematBatch/" + fname;
                                        }
                                        CreateXML_Format(filepath, fname, ds, "POA-CDSL");
                                        ExportedFileName = fname;
                                    }
                                }
                            }
                        }

                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            if (ds.Tables[0].Rows[0][0].ToString().Trim() != "BatchNumber Exists")
                            {
                                if (source_dp == "NSDL")
                                {
                                    DateTime edd = oDBEngine.GetDate();
                                    string ed = edd.ToString("dd_MMM_yyyy_HH_mm_ss");
                                    // NSDL POA names here are "POA_" followed by account, user and
                                    // a time stamp to the second.
                                    ExportedFileName = "POA_" + accid + "_" + Session["userid"].ToString() + "_" + ed;
                                    ExportedFilePath = Server.MapPath("../ExportFiles/DematBatch/") + ExportedFileName;
                                    if (ddlselectfile.SelectedItem.Text == "SPICE")
                                    {
                                        FileWritten = WriteFile(ds, ExportedFilePath, "SPICE");
                                    }
                                    else
                                    {
                                        FileWritten = WriteFile(ds, ExportedFilePath, "POA-NSDL");
                                    }
                                }
                                ScriptManager.RegisterStartupScript(HttpContext.Current.Handler as Page, HttpContext.Current.GetType(), "c", "InitializeNsdlSlips();", true);
                            }
                            else
                            {
                                FileWritten = false;

                                ScriptManager.RegisterStartupScript(HttpContext.Current.Handler as Page, HttpContext.Current.GetType(), "cc", "BatchExists();", true);
                            }
                        }
                        else
                        {
                            FileWritten = false;
                            lblMessage.Text = "No Record Found.";
                        }
                    }
                }

                else if (ddlselectfile.SelectedItem.Text == "EKOOL")
                {
                    string[] strList = new string[14];
                    string[] nextparam_batch;
                    string SelectionScripCheck = param_batch.Substring(0, param_batch.Length - 1);
                    nextparam_batch = SelectionScripCheck.Split(','); //Separating all the selected Scrips
                    String SelectCheck = String.Empty;
                    String SettNOCheck = String.Empty;
                    bool InRangeChk = false;
                    foreach (string nextBatch in nextparam_batch)
                    {
                        if (SelectCheck == String.Empty)
                        {
                            SelectCheck = nextBatch.Split('~')[2];
                            SettNOCheck = nextBatch.Split('~')[3];
                        }

                        else
                        {
                            if (SelectCheck == nextBatch.Split('~')[2] && SettNOCheck == nextBatch.Split('~')[3])
                                continue;
                            InRangeChk = true;
                            break;
                        }
                    }
                    if (!InRangeChk)
                    {
                        strList[0] = "userid|" + GenericStoreProcedure.ParamDBType.VarChar + "|10|" + Session["userid"].ToString() + "|" + GenericStoreProcedure.ParamType.In;
                        strList[1] = "accid|" + GenericStoreProcedure.ParamDBType.Int + "|" + GenericStoreProcedure.ParamDBNull.Null + "|" + accid + "|" + GenericStoreProcedure.ParamType.In;
                        strList[2] = "transdate|" + GenericStoreProcedure.ParamDBType.VarChar + "|30|" + trans_date + "|" + GenericStoreProcedure.ParamType.In;
                        strList[3] = "execdate|" + GenericStoreProcedure.ParamDBType.VarChar + "|30|" + exec_date + "|" + GenericStoreProcedure.ParamType.In;
                        strList[4] = "param_batch|" + GenericStoreProcedure.ParamDBType.VarChar + "|-1|" + param_batch + "|" + GenericStoreProcedure.ParamType.In;
                        strList[5] = "batch_num|" + GenericStoreProcedure.ParamDBType.VarChar + "|50|" + batch_num + "|" + GenericStoreProcedure.ParamType.In;
                        strList[6] = "slip_MI|" + GenericStoreProcedure.ParamDBType.VarChar + "|50|" + txtMI.Text.Trim() + "|" + GenericStoreProcedure.ParamType.In;
                        strList[7] = "slip_Intra|" + GenericStoreProcedure.ParamDBType.VarChar + "|50|" + txtIntra.Text.Trim() + "|" + GenericStoreProcedure.ParamType.In;
                        strList[8] = "slip_IntraPP|" + GenericStoreProcedure.ParamDBType.VarChar + "|50|" + txtIntraPP.Text.Trim() + "|" + GenericStoreProcedure.ParamType.In;
                        strList[9] = "slip_Inter|" + GenericStoreProcedure.ParamDBType.VarChar + "|50|" + txtInter.Text.Trim() + "|" + GenericStoreProcedure.ParamType.In;
                        strList[10] = "slip_IS|" + GenericStoreProcedure.ParamDBType.VarChar + "|50|" + txtIS.Text.Trim() + "|" + GenericStoreProcedure.ParamType.In;
                        strList[11] = "create_datetime|" + GenericStoreProcedure.ParamDBType.VarChar + "|30|" + oDBEngine.GetDate().ToString() + "|" + GenericStoreProcedure.ParamType.In;
                        strList[12] = "version|" + GenericStoreProcedure.ParamDBType.VarChar + "|10||" + GenericStoreProcedure.ParamType.In;
                        strList[13] = "dpid|" + GenericStoreProcedure.ParamDBType.VarChar + "|8|" + dpid + "|" + GenericStoreProcedure.ParamType.In;
                        oGenericStoreProcedure = new GenericStoreProcedure();
                        oGenericMethod = new GenericMethod();
                        if (oGenericMethod.CallGeneric_ScalerFunction_Int("GetGlobalSettingsValue", Session["UserSegID"].ToString() + "~GS_DEBUGSTATE") == 1)
                        {
                            oDBEngine = new DBEngine(string.Empty);
                            String date2 = oDBEngine.GetDate().ToString("yyyyMMddHHmmss");
                            string fname2 = "../ExportFiles/ServerDebugging/sp_Export_NsdlDematTransaction_EKool" + date2 + ".txt";
                            oGenericMethod.WriteFile(oGenericStoreProcedure.PrepareExecuteSpContent(strList, "sp_Export_NsdlDematTransaction_EKool"), fname2, false);
                        }
                        ds = oGenericStoreProcedure.Procedure_DataSet(strList, "sp_Export_NsdlDematTransaction_EKool");


                        if (ds.Tables.Count > 0)
                        {
                            if (ds.Tables[0].Rows.Count > 0)
                            {
                                if (ds.Tables[0].Rows[0][0].ToString() != "BatchNumber Exists")
                                {


                                    ExportedFileName = ds.Tables[2].Rows[0][0].ToString();
                                    ExportedFilePath = Server.MapPath("../ExportFiles/DematBatch/") + ExportedFileName;
                                    if (ds.Tables[ds.Tables.Count - 2].Rows[0]["TotalNo_DetailRecords"].ToString() != "00000")
                                    {
                                        FileWritten = WriteFile(ds, ExportedFilePath, "NSDL-EKOOL");
                                    }
                                    else
                                    {
                                        FileWritten = false;
                                        lblMessage.Text = "No Record Found.";
                                    }
                                    ScriptManager.RegisterStartupScript(HttpContext.Current.Handler as Page, HttpContext.Current.GetType(), "a", "InitializeNsdlSlips();", true);
                                }
                                else
                                {
                                    FileWritten = false;

                                    ScriptManager.RegisterStartupScript(HttpContext.Current.Handler as Page, HttpContext.Current.GetType(), "aa", "BatchExists();", true);
                                }
                            }

                            else
                            {
                                FileWritten = false;
                                lblMessage.Text = "No Record Found.";
                            }
                        }
                    }
                    else
                    {
                        FileWritten = false;
                        ScriptManager.RegisterStartupScript(HttpContext.Current.Handler as Page, HttpContext.Current.GetType(), "MultipleBatchChecking", "alert('Multiple Transaction Types Are DisAllowed!!!.');", true);
                    }
                }
                else
                {
                    string procName = string.Empty;

                    if (ddlTrans.SelectedValue == "1" && dpid.StartsWith("IN"))
                    {
                        this.ViewState["FileExt"] = "SPEED";

                        if (this.ViewState["AccountType"].ToString() == "[POOL]" || this.ViewState["AccountType"].ToString() == "[PLCUSA]")
                        {
                            procName = "Export_SpeedE_ClearingMember_Transaction";
                        }
                        else
                        {
                            procName = "Export_SpeedE_Transaction1";
                        }

                        using (SqlDataAdapter adapter = new SqlDataAdapter(procName, con))
                        {
                            adapter.SelectCommand.Parameters.AddWithValue("userid", Session["userid"].ToString());
                            adapter.SelectCommand.Parameters.AddWithValue("dpid", dpid);
                            adapter.SelectCommand.Parameters.AddWithValue("accid", accid);
                            if (this.ViewState["AccountType"].ToString() == "[POOL]" || this.ViewState["AccountType"].ToString() == "[PLCUSA]")
                            {
                                adapter.SelectCommand.Parameters.AddWithValue("cmbpid", cmbpid);
                            }
                            adapter.SelectCommand.Parameters.AddWithValue("transdate", Convert.ToDateTime(trans_date).ToString());
                            adapter.SelectCommand.Parameters.AddWithValue("execdate", Convert.ToDateTime(exec_date).ToString());
                            adapter.SelectCommand.Parameters.AddWithValue("param_batch", param_batch);

                            adapter.SelectCommand.Parameters.AddWithValue("batch_num", batch_num);
                            adapter.SelectCommand.Parameters.AddWithValue("slip_MI", txtMI.Text.Trim());
                            adapter.SelectCommand.Parameters.AddWithValue("slip_Intra", txtIntra.Text.Trim());
                            adapter.SelectCommand.Parameters.AddWithValue("slip_IntraPP", txtIntraPP.Text.Trim());
                            adapter.SelectCommand.Parameters.AddWithValue("slip_Inter", txtInter.Text.Trim());
                            adapter.SelectCommand.Parameters.AddWithValue("slip_IS", txtIS.Text.Trim());
                            adapter.SelectCommand.Parameters.AddWithValue("create_datetime", oDBEngine.GetDate().ToString());
                            adapter.SelectCommand.Parameters.AddWithValue("version", ddlVersion.SelectedValue);
                            adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
                            adapter.SelectCommand.CommandTimeout = 0;
                            if (con.State == ConnectionState.Closed)
                            {
                                con.Open();
                            }
                            adapter.Fill(ds);
                        }

                        string valChk = string.Empty;

                        if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                        {
                            valChk = ds.Tables[0].Rows[0][0].ToString().Trim();
                        }

                        if (valChk != "BatchNumber Exists")
                        {
                            string ed = oDBEngine.GetDate().ToString("dd_MMM_yyyy_HH_mm_ss");
                            ExportedFileName = "Trn_" + accid + "_" + Session["userid"].ToString() + "_" + ed;
                            ExportedFilePath = Server.MapPath("../ExportFiles/DematBatch/") + ExportedFileName;

                            if (ds.Tables[ds.Tables.Count - 2].Rows[0]["TotalNo_DetailRecords"].ToString() != "00000")
                            {
                                FileWritten = WriteFile(ds, ExportedFilePath, "NSDL");
                            }
                            else
                            {
                                FileWritten = false;
                                lblMessage.Text = "No Record Found.";
                                ScriptManager.RegisterStartupScript(HttpContext.Current.Handler as Page, HttpContext.Current.GetType(), "v", "alert('Total No Of Detail Records Not Valid');", true);
                            }

                            ScriptManager.RegisterStartupScript(HttpContext.Current.Handler as Page, HttpContext.Current.GetType(), "a", "InitializeNsdlSlips();", true);
                        }
                        else
                        {
                            FileWritten = false;

                            ScriptManager.RegisterStartupScript(HttpContext.Current.Handler as Page, HttpContext.Current.GetType(), "aa", "BatchExists();", true);
                        }
                    }
                }
            }
        }
        // BindGrid runs for every path in this method and replaces the export tables in ds with
        // the summary result.
        BindGrid();
        if (FileWritten)
        {
            if (Session["CheckCDSL"] == "T")
            {
                if (this.ViewState["EncryptDPId"].ToString().StartsWith("IN"))
                {
                    this.ViewState["ExportedFilePath"] = ExportedFilePath;
                    ScriptManager.RegisterStartupScript(HttpContext.Current.Handler as Page, HttpContext.Current.GetType(), "d", "Download();", true);
                }
                else
                {
                    ScriptManager.RegisterStartupScript(HttpContext.Current.Handler as Page, HttpContext.Current.GetType(), "d", "Download();", true);
                }
            }
            else
            {
                this.ViewState["ExportedFilePath"] = ExportedFilePath;
                ScriptManager.RegisterStartupScript(HttpContext.Current.Handler as Page, HttpContext.Current.GetType(), "d", "Download();", true);
            }
        }
        else
        {
            lblMessage.Text = "Error.";
        }
    }

    /// <summary>
    /// Main export path. It parses the account string, derives the slip format code and makes sure
    /// the output folders exist, then branches. When ddlTrans is not "3": NSDL, SPICE and NSDLUDIFF
    /// formats go to the demat procedures (ddlTrans "1") or the POA procedures ("2"); EKOOL goes to
    /// the EKool procedure; any other format goes to the SPEED-E procedures. ddlTrans "3" runs the
    /// eDIS slip export. Each branch sets FileWritten, and the tail refreshes the grid and queues
    /// the Download script or shows "Error.".
    /// </summary>
    protected void ExportTransaction()
    {

        if (Session["userid"] != null)
        {
            // The hidden account value is "accid~dpid~clientid~cmbpid"; for example
            // "12~IN000001~00000001~7" gives accid "12" and DP id "IN000001". It needs at least
            // four parts, or the cmbpid read throws.
            strParams = txtAccName_hidden.Text.Split('~');
            accid = strParams[0];
            dpid = strParams[1];
            // The DP id is copied into ViewState because WriteFile, CreateXML_Format and the
            // download step test its "IN" prefix to decide on encryption and on which path to
            // expose.
            this.ViewState["EncryptDPId"] = strParams[1];
            client_id = strParams[2];
            cmbpid = strParams[3];

            // DateTime.ToString() produces culture-dependent text. The procedures receive that
            // text, and the SPEED-E and slip branches parse it back with Convert.ToDateTime under
            // the same culture.
            trans_date = txtDate.Date.ToString();
            exec_date = txtExecDate.Date.ToString();

            // The format code becomes the fourth '~' field of each slip parameter: "1" for NSDL
            // and NSDLUDIFF, "3" for SPEED-E, "4" for SPICE, and empty otherwise. Slip "101" with
            // DIS format "A" and loose flag "N" under NSDL, for example, gives "101~A~N~1".
            String isBinary = "";
            if (ddlselectfile.Text.Trim() == "NSDL" || ddlselectfile.Text.Trim() == "NSDLUDIFF")
            {
                isBinary = "1";
            }
            else if (ddlselectfile.Text.Trim() == "SPEED-E")
            {

                isBinary = "3";
            }
            else if (ddlselectfile.Text.Trim() == "SPICE")
            {
                isBinary = "4";
            }

            // Every branch writes under ExportFiles/DematBatch, so both folders are created before
            // any procedure runs. Folders that already exist are left alone.
            if (!Directory.Exists(Server.MapPath("../ExportFiles")))
            {
                Directory.CreateDirectory(Server.MapPath("../ExportFiles"));
            }
            if (!Directory.Exists(Server.MapPath("../ExportFiles/DematBatch")))
            {
                Directory.CreateDirectory(Server.MapPath("../ExportFiles/DematBatch"));
            }

            // One connection serves every SqlDataAdapter call in this method. Each branch opens it
            // only while it is closed, and the using block disposes it when the export ends.
            using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
            {
                // ddlTrans "3" is the slip-number export further down; every other value goes
                // through the batch branches.
                if (ddlTrans.SelectedValue != "3")
                {
                    if (ddlselectfile.SelectedItem.Text == "NSDL" || ddlselectfile.SelectedItem.Text == "SPICE" || ddlselectfile.SelectedItem.Text == "NSDLUDIFF")
                    {

                        if (ddlTrans.SelectedValue == "1")
                        {
                            // For demat instructions the DP id prefix picks the depository: "IN"
                            // goes to the NSDL procedure and anything else to the CDSL procedures.
                            if (dpid.StartsWith("IN"))
                            {
                                this.ViewState["FileExt"] = "NSDL";
                                // WriteFile writes this procedure's tables by position, starting
                                // with the one second from last. A first cell of "BatchNumber
                                // Exists" in table 0 means the batch number is already in use.
                                using (SqlDataAdapter adapter = new SqlDataAdapter("sp_Export_NsdlDematTransaction1", con))
                                {
                                    adapter.SelectCommand.Parameters.AddWithValue("userid", Session["userid"].ToString());
                                    adapter.SelectCommand.Parameters.AddWithValue("accid", accid);
                                    adapter.SelectCommand.Parameters.AddWithValue("transdate", trans_date);
                                    adapter.SelectCommand.Parameters.AddWithValue("execdate", exec_date);
                                    adapter.SelectCommand.Parameters.AddWithValue("param_batch", param_batch);
                                    adapter.SelectCommand.Parameters.AddWithValue("batch_num", batch_num);
                                    // Each of the five slip parameters packs the slip number, DIS
                                    // format, loose flag and format code with '~', using one text
                                    // box and two combos per instruction category. A combo with a
                                    // null Value makes ToString throw.
                                    adapter.SelectCommand.Parameters.AddWithValue("slip_MI", (txtMI.Text.Trim() + '~' + ComboDISFrmtMI.Value.ToString().Trim() + '~' + ComboIsLoosedMI.Value.ToString().Trim() + '~' + isBinary));
                                    adapter.SelectCommand.Parameters.AddWithValue("slip_Intra", (txtIntra.Text.Trim() + '~' + ComboDISFrmtIntra.Value.ToString().Trim() + '~' + ComboIsLoosedIntra.Value.ToString().Trim() + '~' + isBinary));
                                    adapter.SelectCommand.Parameters.AddWithValue("slip_IntraPP", (txtIntraPP.Text.Trim() + '~' + ComboDISFrmtIntraPP.Value.ToString().Trim() + '~' + ComboIsLoosedIntraPP.Value.ToString().Trim() + '~' + isBinary));
                                    adapter.SelectCommand.Parameters.AddWithValue("slip_Inter", (txtInter.Text.Trim() + '~' + ComboDISFrmtInter.Value.ToString().Trim() + '~' + ComboIsLoosedInter.Value.ToString().Trim() + '~' + isBinary));
                                    adapter.SelectCommand.Parameters.AddWithValue("slip_IS", (txtIS.Text.Trim() + '~' + ComboDISFrmtIS.Value.ToString().Trim() + '~' + ComboIsLoosedIS.Value.ToString().Trim() + '~' + isBinary));
                                    adapter.SelectCommand.Parameters.AddWithValue("create_datetime", oDBEngine.GetDate().ToString());
                                    adapter.SelectCommand.Parameters.AddWithValue("version", ddlVersion.SelectedValue);
                                    adapter.SelectCommand.Parameters.AddWithValue("dpid", dpid);
                                    adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
                                    // A CommandTimeout of 0 removes the client-side limit, so a
                                    // long batch procedure is never stopped by the adapter.
                                    adapter.SelectCommand.CommandTimeout = 0;
                                    if (con.State == System.Data.ConnectionState.Closed)
                                    {
                                        con.Open();
                                    }
                                    adapter.Fill(ds);
                                }

                                // Table 0 must have at least one row here, because Rows[0] is read
                                // before any count check. The sentinel text is trimmed before it
                                // is compared.
                                if (ds.Tables[0].Rows[0][0].ToString().Trim() != "BatchNumber Exists")
                                {
                                    DateTime edd = oDBEngine.GetDate();
                                    // Names take the form Trn_<accid>_<userid>_<stamp>, with the
                                    // stamp in dd_MMM_yyyy_HH_mm_ss. Two exports for the same
                                    // account and user in the same second get the same name, and
                                    // the later one overwrites the file.
                                    string ed = edd.ToString("dd_MMM_yyyy_HH_mm_ss");
                                    ExportedFileName = "Trn_" + accid + "_" + Session["userid"].ToString() + "_" + ed;
                                    ExportedFilePath = Server.MapPath("../ExportFiles/DematBatch/") + ExportedFileName;

                                    // "00000" in TotalNo_DetailRecords of the table second from
                                    // last means the batch has no detail rows, so no file is
                                    // written and the message is shown instead. The comparison is
                                    // on text, so a value of "0" would not match.
                                    if (ds.Tables[ds.Tables.Count - 2].Rows[0]["TotalNo_DetailRecords"].ToString() != "00000")
                                    {
                                        FileWritten = WriteFile(ds, ExportedFilePath, "NSDL");
                                    }
                                    else
                                    {
                                        FileWritten = false;
                                        lblMessage.Text = "No Record Found.";
                                    }
                                    // InitializeNsdlSlips is queued on every run that passes the
                                    // duplicate-batch check, whether or not a file was written.
                                    ScriptManager.RegisterStartupScript(HttpContext.Current.Handler as Page, HttpContext.Current.GetType(), "a", "InitializeNsdlSlips();", true);
                                }
                                else
                                {
                                    FileWritten = false;

                                    // A reused batch number writes nothing and calls the client
                                    // BatchExists script.
                                    ScriptManager.RegisterStartupScript(HttpContext.Current.Handler as Page, HttpContext.Current.GetType(), "aa", "BatchExists();", true);
                                }
                            }
                            else
                            {
                                operator_id = txtOperatorId.Text;
                                String procName = string.Empty;

                                // The CDSL format text is captured before branching and passed to
                                // CreateXML_Format. There, "CDAS" decides both the encryption step
                                // and which DP id is logged.
                                string ViewStatefileExt = ddlselectfileCDSL.SelectedItem.Text;
                                // CDAS and EASIEST share one procedure and are told apart by the
                                // "~C" or "~E" suffix on the type parameter. Ekool has a procedure
                                // of its own.
                                if (ddlselectfileCDSL.SelectedItem.Text == "CDAS" || ddlselectfileCDSL.SelectedItem.Text == "EASIEST")
                                {
                                    procName = "sp_Export_CdslDematTransaction";
                                    this.ViewState["FileExt"] = ddlselectfileCDSL.SelectedItem.Text == "CDAS" ? "CDAS" : "EASIEST";
                                }

                                if (ddlselectfileCDSL.SelectedItem.Text == "Ekool")
                                {
                                    procName = "sp_Export_CdslDematTransaction_Ekool";
                                    this.ViewState["FileExt"] = "Ekool";
                                }

                                using (SqlDataAdapter adapter = new SqlDataAdapter(procName, con))
                                {
                                    String type_val;
                                    // The type is "04" when the inter-DP radio button is checked
                                    // and "05" otherwise. EASIEST then sends "04~E", CDAS sends
                                    // "04~C" and Ekool sends plain "04".
                                    if (rbtnInterDP.Checked)
                                    {
                                        type_val = "04";
                                    }
                                    else
                                    {
                                        type_val = "05";
                                    }

                                    adapter.SelectCommand.Parameters.AddWithValue("userid", Session["userid"].ToString());
                                    adapter.SelectCommand.Parameters.AddWithValue("accid", accid);
                                    adapter.SelectCommand.Parameters.AddWithValue("dpid", dpid);
                                    adapter.SelectCommand.Parameters.AddWithValue("clientid", client_id);
                                    adapter.SelectCommand.Parameters.AddWithValue("transdate", trans_date);
                                    adapter.SelectCommand.Parameters.AddWithValue("execdate", exec_date);
                                    adapter.SelectCommand.Parameters.AddWithValue("param_batch", param_batch);
                                    adapter.SelectCommand.Parameters.AddWithValue("batch_num", batch_num);
                                    adapter.SelectCommand.Parameters.AddWithValue("slip_num", txtSlipCdsl.Text.Trim());
                                    adapter.SelectCommand.Parameters.AddWithValue("operatorid", operator_id);

                                    if (ddlselectfileCDSL.SelectedItem.Text == "EASIEST")
                                    {
                                        adapter.SelectCommand.Parameters.AddWithValue("type", type_val + "~E");
                                    }
                                    else if (ddlselectfileCDSL.SelectedItem.Text == "CDAS")
                                    {
                                        adapter.SelectCommand.Parameters.AddWithValue("type", type_val + "~C");
                                    }
                                    else
                                    {
                                        adapter.SelectCommand.Parameters.AddWithValue("type", type_val);
                                    }
                                    adapter.SelectCommand.Parameters.AddWithValue("create_datetime", oDBEngine.GetDate().ToString());
                                    // Only CDAS and EASIEST receive ExportType ("C" when
                                    // rbtnCombined is checked, "N" otherwise) and the segment id;
                                    // the Ekool procedure gets neither.
                                    if (ddlselectfileCDSL.SelectedItem.Text == "CDAS" || ddlselectfileCDSL.SelectedItem.Text == "EASIEST")
                                    {
                                        adapter.SelectCommand.Parameters.AddWithValue("ExportType", rbtnCombined.Checked ? "C" : "N");
                                        adapter.SelectCommand.Parameters.AddWithValue("SegmentID", Session["UserSegID"].ToString());
                                    }
                                    adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
                                    adapter.SelectCommand.CommandTimeout = 0;
                                    if (con.State == System.Data.ConnectionState.Closed)
                                    {
                                        con.Open();
                                    }
                                    adapter.Fill(ds);
                                }

                                if (ds.Tables[0].Rows[0][0].ToString().Trim() != "BatchNumber Exists")
                                {
                                    // XML output is produced for combined CDAS and for every
                                    // EASIEST export. Non-combined CDAS and Ekool take the
                                    // flat-text route through WriteFile below.
                                    if ((ddlselectfileCDSL.SelectedItem.Text == "CDAS" && rbtnCombined.Checked) || ddlselectfileCDSL.SelectedItem.Text == "EASIEST")
                                    {
                                        // Needs at least two tables and rows in both of the first
                                        // two; otherwise nothing is written and FileWritten stays
                                        // false.
                                        if (ds.Tables.Count > 1 && ds.Tables[0].Rows.Count > 0 && ds.Tables[1].Rows.Count > 0)
                                        {
                                            string savepath, filename;
                                            savepath = filename = string.Empty;
                                            // The batch part of the file name comes from the
                                            // new-batch box when rbtnNewBatch is checked, and from
                                            // the suggested next batch otherwise.
                                            string bat = rbtnNewBatch.Checked ? txtBatch.Text : txtNextBatch.Text;
                                            // Server date formatted as "dd/MM/yyyy" with the
                                            // slashes removed, giving eight digits in ddMMyyyy
                                            // order.
                                            String execdt = oDBEngine.GetDate().ToString("dd/MM/yyyy").Replace("/", "");
                                            if (ddlselectfileCDSL.SelectedItem.Text == "EASIEST")
                                            {
                                                // For EASIEST the first cell holds two parts joined
                                                // by '~'. The first part replaces the cell, so the
                                                // XML carries only that part, and the second part
                                                // names the file. AcceptChanges commits the edit
                                                // before WriteXml. For example "A~B" leaves "A" in
                                                // the data and names the file
                                                // "18B.<ddMMyyyy>.<batch>".
                                                string dpStr = ds.Tables[0].Rows[0][0].ToString().Split('~')[0].ToString();
                                                string dpClear = ds.Tables[0].Rows[0][0].ToString().Split('~')[1].ToString();

                                                ds.Tables[0].Rows[0][0] = dpStr;
                                                ds.AcceptChanges();

                                                filename = 18 + dpClear + '.' + execdt + '.' + bat;
                                                savepath = "../ExportFiles/DematBatch/" + filename;
                                            }
                                            else
                                            {

                                                // For CDAS the name uses the first six characters of
                                                // the first cell. The expression 18 + string
                                                // concatenates, so cell "123456789" with batch "7"
                                                // gives "18123456.<ddMMyyyy>.7". A cell shorter than
                                                // six characters makes Substring throw.
                                                filename = 18 + ds.Tables[0].Rows[0][0].ToString().Substring(0, 6) + '.' + execdt + '.' + bat;
                                                savepath = "../ExportFiles/DematBatch/" + 18 + ds.Tables[0].Rows[0][0].ToString().Substring(0, 6) + '.' + execdt + '.' + bat;
                                            }
                                            CreateXML_Format(savepath, filename, ds, ViewStatefileExt);
                                        }
                                    }
                                    else
                                    {

                                        // Flat CDSL file: the last table supplies the file name,
                                        // and WriteFile writes the remaining tables in reverse
                                        // order.
                                        if (ds.Tables[0].Rows.Count > 0)
                                        {
                                            ExportedFileName = ds.Tables[ds.Tables.Count - 1].Rows[0][0].ToString();
                                            ExportedFilePath = Server.MapPath("../ExportFiles/DematBatch/") + ExportedFileName;
                                            FileWritten = WriteFile(ds, ExportedFilePath, "CDSL");
                                        }
                                        // Table 1 is checked after the write attempt. An empty
                                        // second table therefore ends with FileWritten false and
                                        // the message, even when a file was produced.
                                        if (ds.Tables[1].Rows.Count == 0)
                                        {
                                            FileWritten = false;
                                            lblMessage.Text = "No Record Found.";
                                        }
                                        ScriptManager.RegisterStartupScript(HttpContext.Current.Handler as Page, HttpContext.Current.GetType(), "b", "InitializeNsdlSlips();", true);
                                    }
                                }
                                else
                                {
                                    FileWritten = false;

                                    ScriptManager.RegisterStartupScript(HttpContext.Current.Handler as Page, HttpContext.Current.GetType(), "bb", "BatchExists();", true);
                                }
                            }
                        }
                        else if (ddlTrans.SelectedValue == "2")
                        {
                            // The UDIFF procedure takes one extra parameter (systemdatetime), so
                            // its mirror list needs 14 slots instead of 13.
                            string[] lstparam;
                            if (ddlselectfile.SelectedItem.Text == "NSDLUDIFF")
                            {
                                lstparam = new string[14];
                            }
                            else
                            {
                                lstparam = new string[13];
                            }


                            string ViewStatefileExt = ddlselectfileCDSL.SelectedItem.Text;

                            string ProcedureName = "";
                            if (ddlselectfile.SelectedItem.Text == "NSDLUDIFF")
                            {
                                // The stamp is taken once here so that the procedure parameter and
                                // the CSV name built later share the same value.
                                ProcedureName = "UDIFF_NSDL_BATCH_POA";
                                strdateNSDLUDIFF = oDBEngine.GetDate().ToString("yyyyMMddHHmm");
                            }
                            else
                            {
                                ProcedureName = "sp_Export_POATransaction1";
                            }
                            String source_dp;
                            using (SqlDataAdapter adapter = new SqlDataAdapter(ProcedureName, con))
                            {
                                // The source depository follows the NSDL radio button. For CDSL,
                                // the selected index of ddlselectfileCDSL maps 0 to CDAS, 1 to
                                // EASIEST and any other index to EKool, and that text is sent as
                                // FileType.
                                if (rbtnNSDL.Checked)
                                {
                                    source_dp = "NSDL";
                                }
                                else
                                {
                                    source_dp = "CDSL";
                                    if (ddlselectfileCDSL.SelectedIndex == 0)
                                    {
                                        this.ViewState["FileExt"] = "CDAS";
                                    }
                                    else if (ddlselectfileCDSL.SelectedIndex == 1)
                                    {
                                        this.ViewState["FileExt"] = "EASIEST";
                                    }
                                    else
                                    {
                                        this.ViewState["FileExt"] = "EKool";
                                    }
                                }

                                // No POA procedure runs for CDSL EKool. An empty table is added
                                // instead, so the row check below shows "No Record Found.".
                                if (source_dp == "CDSL" && this.ViewState["FileExt"].ToString() == "EKool")
                                {
                                    ds.Tables.Add("EmptyTable");
                                }
                                else
                                {
                                    adapter.SelectCommand.Parameters.AddWithValue("userid", Session["userid"].ToString());
                                    adapter.SelectCommand.Parameters.AddWithValue("accid", accid);
                                    adapter.SelectCommand.Parameters.AddWithValue("dpid", dpid);
                                    adapter.SelectCommand.Parameters.AddWithValue("sourceDP", source_dp);
                                    adapter.SelectCommand.Parameters.AddWithValue("transdate", trans_date);
                                    adapter.SelectCommand.Parameters.AddWithValue("execdate", exec_date);
                                    adapter.SelectCommand.Parameters.AddWithValue("param_batch", param_batch);
                                    adapter.SelectCommand.Parameters.AddWithValue("batch_num", batch_num);

                                    adapter.SelectCommand.Parameters.AddWithValue("slip_num", (txtSlipCdsl.Text.Trim() + '~' + ComboDISFrmtCDSL.Value.ToString().Trim() + '~' + ComboIsLoosedCDSL.Value.ToString().Trim() + '~' + isBinary));
                                    adapter.SelectCommand.Parameters.AddWithValue("operatorid", txtOperatorId.Text.Trim());
                                    adapter.SelectCommand.Parameters.AddWithValue("create_datetime", oDBEngine.GetDate().ToString());
                                    adapter.SelectCommand.Parameters.AddWithValue("version", ddlVersion.SelectedValue);
                                    // lstparam repeats the adapter's parameters as
                                    // "name|type|size|value|direction" strings. It only feeds the
                                    // debug trace below, while the adapter makes the real call, so
                                    // any parameter change must be made in both lists.
                                    lstparam[0] = "userid|" + GenericStoreProcedure.ParamDBType.VarChar + "|30|" + Session["userid"].ToString() + "|" + GenericStoreProcedure.ParamType.In;
                                    lstparam[1] = "accid|" + GenericStoreProcedure.ParamDBType.VarChar + "|30|" + accid + "|" + GenericStoreProcedure.ParamType.In;
                                    lstparam[2] = "dpid|" + GenericStoreProcedure.ParamDBType.VarChar + "|30|" + dpid + "|" + GenericStoreProcedure.ParamType.In;
                                    lstparam[3] = "sourceDP|" + GenericStoreProcedure.ParamDBType.VarChar + "|10|" + source_dp + "|" + GenericStoreProcedure.ParamType.In;
                                    lstparam[4] = "transdate|" + GenericStoreProcedure.ParamDBType.VarChar + "|30|" + trans_date + "|" + GenericStoreProcedure.ParamType.In;
                                    lstparam[5] = "execdate|" + GenericStoreProcedure.ParamDBType.VarChar + "|30|" + exec_date + "|" + GenericStoreProcedure.ParamType.In;
                                    lstparam[6] = "param_batch|" + GenericStoreProcedure.ParamDBType.VarChar + "|8000|" + param_batch + "|" + GenericStoreProcedure.ParamType.In;
                                    lstparam[7] = "batch_num|" + GenericStoreProcedure.ParamDBType.VarChar + "|30|" + batch_num + "|" + GenericStoreProcedure.ParamType.In;
                                    lstparam[8] = "slip_num|" + GenericStoreProcedure.ParamDBType.VarChar + "|30|" + txtSlipCdsl.Text.Trim() + '~' + ComboDISFrmtCDSL.Value.ToString().Trim() + '~' + ComboIsLoosedCDSL.Value.ToString().Trim() + '~' + isBinary + "|" + GenericStoreProcedure.ParamType.In;
                                    lstparam[9] = "operatorid|" + GenericStoreProcedure.ParamDBType.VarChar + "|30|" + txtOperatorId.Text.Trim() + "|" + GenericStoreProcedure.ParamType.In;
                                    lstparam[10] = "create_datetime|" + GenericStoreProcedure.ParamDBType.VarChar + "|30|" + oDBEngine.GetDate().ToString() + "|" + GenericStoreProcedure.ParamType.In;
                                    lstparam[11] = "version|" + GenericStoreProcedure.ParamDBType.VarChar + "|10|" + ddlVersion.SelectedValue + "|" + GenericStoreProcedure.ParamType.In;
                                    // FileType is "SPICE" or empty for NSDL, and the CDSL format
                                    // text for CDSL.
                                    if (rbtnNSDL.Checked)
                                    {
                                        if (ddlselectfile.SelectedItem.Text == "SPICE")
                                        {
                                            adapter.SelectCommand.Parameters.AddWithValue("FileType", "SPICE");
                                            lstparam[12] = "FileType|" + GenericStoreProcedure.ParamDBType.VarChar + "|25|SPICE|" + GenericStoreProcedure.ParamType.In;

                                        }
                                        else
                                        {
                                            adapter.SelectCommand.Parameters.AddWithValue("FileType", "");
                                            lstparam[12] = "FileType|" + GenericStoreProcedure.ParamDBType.VarChar + "|25||" + GenericStoreProcedure.ParamType.In;
                                        }
                                    }
                                    else
                                    {
                                        adapter.SelectCommand.Parameters.AddWithValue("FileType", this.ViewState["FileExt"].ToString());
                                        lstparam[12] = "FileType|" + GenericStoreProcedure.ParamDBType.VarChar + "|25|" + this.ViewState["FileExt"].ToString() + "|" + GenericStoreProcedure.ParamType.In;
                                    }
                                    if (ddlselectfile.SelectedItem.Text == "NSDLUDIFF")
                                    {
                                        adapter.SelectCommand.Parameters.AddWithValue("systemdatetime", strdateNSDLUDIFF);
                                        lstparam[13] = "systemdatetime|" + GenericStoreProcedure.ParamDBType.VarChar + "|12|" + strdateNSDLUDIFF + "|" + GenericStoreProcedure.ParamType.In;
                                    }

                                    oGenericStoreProcedure = new GenericStoreProcedure();
                                    oGenericMethod = new GenericMethod();
                                    // When the segment's GS_DEBUGSTATE setting is 1, a text
                                    // rendering of the procedure call is written to
                                    // ExportFiles/ServerDebugging. The file is named after the
                                    // procedure plus a yyyyMMddHHmmss stamp.
                                    if (oGenericMethod.CallGeneric_ScalerFunction_Int("GetGlobalSettingsValue", Session["UserSegID"].ToString() + "~GS_DEBUGSTATE") == 1)
                                    {
                                        oDBEngine = new DBEngine(string.Empty);
                                        String date2 = oDBEngine.GetDate().ToString("yyyyMMddHHmmss");
                                        string fname2 = "../ExportFiles/ServerDebugging/" + ProcedureName + date2 + ".txt";
                                        oGenericMethod.WriteFile(oGenericStoreProcedure.PrepareExecuteSpContent(lstparam, ProcedureName), fname2, false);
                                    }
                                    adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
                                    adapter.SelectCommand.CommandTimeout = 0;
                                    adapter.Fill(ds);
                                    if (con.State == System.Data.ConnectionState.Closed)
                                    {
                                        con.Open();
                                    }
                                    // XML POA output is produced only for CDSL with CDAS or
                                    // EASIEST selected and at least two non-empty tables. NSDL POA
                                    // files are written further down.
                                    if (ddlselectfileCDSL.SelectedItem.Text == "CDAS" || ddlselectfileCDSL.SelectedItem.Text == "EASIEST")
                                    {
                                        if (source_dp == "CDSL" && ds.Tables.Count > 1 && ds.Tables[0].Rows.Count > 0 && ds.Tables[1].Rows.Count > 0)
                                        {
                                            string filepath, fname;
                                            filepath = fname = null;
                                            string bat = rbtnNewBatch.Checked ? txtBatch.Text : txtNextBatch.Text;
                                            String execdt = oDBEngine.GetDate().ToString("dd/MM/yyyy").Replace("/", "");
                                            if (this.ViewState["FileExt"].ToString() == "CDAS")
                                            {
                                                filepath = "../ExportFiles/DematBatch/" + 18 + ds.Tables[0].Rows[0][0].ToString().Substring(0, 6) + '.' + execdt + '.' + bat;
                                                fname = 18 + ds.Tables[0].Rows[0][0].ToString().Substring(0, 6) + '.' + execdt + '.' + bat;
                                            }
                                            else
                                            {
                                                // For EASIEST POA the name comes from the account
                                                // master: trimmed DP id and client id concatenated,
                                                // looked up by accid with single quotes doubled. The
                                                // lookup must return a row, or Rows[0] throws.
                                                DataTable dpidTst = new DataTable();
                                                dpidTst = oDBEngine.GetDataTable("Master_DPAccounts", "ltrim(rtrim(DPAccounts_DPID))+''+ltrim(rtrim(DPAccounts_ClientID)) ", "DPAccounts_ID='" + accid.ToString().Replace("'", "''") + "'");
                                                fname = 18 + dpidTst.Rows[0][0].ToString() + '.' + execdt + '.' + bat;
                                                filepath = "../ExportFiles/DematBatch/" + fname;
                                            }
                                            CreateXML_Format(filepath, fname, ds, ViewStatefileExt);
                                            // Set from the local name after CreateXML_Format
                                            // returns, so it replaces any encrypted name that
                                            // method stored in ExportedFileName.
                                            ExportedFileName = fname;
                                        }
                                    }
                                }
                            }

                            // For POA an empty table 0 means nothing to export. The
                            // duplicate-batch sentinel is checked next. Only NSDL writes files in
                            // this block; CDSL output was already produced above.
                            if (ds.Tables[0].Rows.Count > 0)
                            {
                                if (ds.Tables[0].Rows[0][0].ToString().Trim() != "BatchNumber Exists")
                                {
                                    if (source_dp == "NSDL")
                                    {

                                        if (ddlselectfile.SelectedItem.Text == "NSDLUDIFF")
                                        {
                                            String FileDate = oDBEngine.GetDate().ToString("yyyyMMddHHmm");
                                            ExportedFilePath = "../ExportFiles/DematBatch/";
                                            // The UDIFF name is "TXN_UPLD_" + DP id + "_" + the
                                            // 12-digit stamp + "_" + batch + ".csv". Table 0 is
                                            // written to it with comma separators under
                                            // ExportFiles/DematBatch.
                                            ExportedFileName = "TXN_UPLD_" + dpid + "_" + strdateNSDLUDIFF + "_" + batch_num + ".csv";

                                            oGenericMethod = new GenericMethod();
                                            // The relative folder is checked or created first, and
                                            // any file with the same name is deleted before the
                                            // CSV is written.
                                            oGenericMethod.IsDirectoryExist(ExportedFilePath, true);

                                            var ISINExportdCSVFile = new GenericCsvExport();

                                            oGenericMethod.DeleteExistingFile(ExportedFilePath + ExportedFileName);
                                            var IsISINExportdCSVFile = oGenericMethod.WriteFile(ds.Tables[0], Server.MapPath(ExportedFilePath + ExportedFileName), ",", true);
                                            if (IsISINExportdCSVFile)
                                            {
                                                // The CSV is sent through
                                                // GenericCsvExport.DownloadFile right after it is
                                                // written, not through the Download script. This
                                                // branch does not assign FileWritten.
                                                ISINExportdCSVFile.DownloadFile(Server.MapPath(ExportedFilePath + ExportedFileName), ExportedFileName);
                                            }
                                        }
                                        else
                                        {
                                            DateTime edd = oDBEngine.GetDate();
                                            string ed = edd.ToString("dd_MMM_yyyy_HH_mm_ss");
                                            // Path.GetFileName keeps only the last segment of the
                                            // hidden transaction text after backslashes become
                                            // slashes, so the name cannot carry folders. For
                                            // example "x\POA" becomes "POA", giving
                                            // "POA_<accid>_<userid>_<stamp>".
                                            ExportedFileName = Path.GetFileName(param_batchtrantype.Replace('\\', '/')) + "_" + accid + "_" + Session["userid"].ToString() + "_" + ed;
                                            ExportedFilePath = Server.MapPath("../ExportFiles/DematBatch/") + ExportedFileName;
                                            // SPICE and plain NSDL POA differ only in the
                                            // WriteFile type; the SPICE layout adds "{}" wrapper
                                            // lines.
                                            if (ddlselectfile.SelectedItem.Text == "SPICE")
                                            {
                                                FileWritten = WriteFile(ds, ExportedFilePath, "SPICE");
                                            }
                                            else
                                            {
                                                FileWritten = WriteFile(ds, ExportedFilePath, "POA-NSDL");
                                            }
                                        }
                                    }
                                    ScriptManager.RegisterStartupScript(HttpContext.Current.Handler as Page, HttpContext.Current.GetType(), "c", "InitializeNsdlSlips();", true);
                                }
                                else
                                {
                                    FileWritten = false;

                                    ScriptManager.RegisterStartupScript(HttpContext.Current.Handler as Page, HttpContext.Current.GetType(), "cc", "BatchExists();", true);
                                }
                            }
                            else
                            {
                                FileWritten = false;
                                lblMessage.Text = "No Record Found.";
                            }
                        }
                    }

                    else if (ddlselectfile.SelectedItem.Text == "EKOOL")
                    {
                        string[] strList = new string[14];
                        string[] nextparam_batch;
                        // param_batch must be non-empty and end with one extra character, which is
                        // dropped here. The remaining items are comma-separated, and each needs at
                        // least four '~' fields.
                        string SelectionScripCheck = param_batch.Substring(0, param_batch.Length - 1);
                        nextparam_batch = SelectionScripCheck.Split(','); //Separating all the selected Scrips
                        String SelectCheck = String.Empty;
                        String SettNOCheck = String.Empty;
                        bool InRangeChk = false;
                        // The first item sets the reference values in fields 2 and 3, and every
                        // later item must match both. "a~b~X~S1,a~b~X~S1," passes; a second item
                        // with "Y" in field 2 sets InRangeChk, ends the loop and blocks the export
                        // with an alert.
                        foreach (string nextBatch in nextparam_batch)
                        {
                            if (SelectCheck == String.Empty)
                            {
                                SelectCheck = nextBatch.Split('~')[2];
                                SettNOCheck = nextBatch.Split('~')[3];
                            }

                            else
                            {
                                if (SelectCheck == nextBatch.Split('~')[2] && SettNOCheck == nextBatch.Split('~')[3])
                                    continue;
                                InRangeChk = true;
                                break;
                            }
                        }
                        if (!InRangeChk)
                        {
                            // GenericStoreProcedure parameters are pipe-joined strings of name, DB
                            // type, size, value and direction. accid is sent as Int with
                            // ParamDBNull.Null in the size slot, param_batch with size -1, and
                            // version with an empty value.
                            strList[0] = "userid|" + GenericStoreProcedure.ParamDBType.VarChar + "|10|" + Session["userid"].ToString() + "|" + GenericStoreProcedure.ParamType.In;
                            strList[1] = "accid|" + GenericStoreProcedure.ParamDBType.Int + "|" + GenericStoreProcedure.ParamDBNull.Null + "|" + accid + "|" + GenericStoreProcedure.ParamType.In;
                            strList[2] = "transdate|" + GenericStoreProcedure.ParamDBType.VarChar + "|30|" + trans_date + "|" + GenericStoreProcedure.ParamType.In;
                            strList[3] = "execdate|" + GenericStoreProcedure.ParamDBType.VarChar + "|30|" + exec_date + "|" + GenericStoreProcedure.ParamType.In;
                            strList[4] = "param_batch|" + GenericStoreProcedure.ParamDBType.VarChar + "|-1|" + param_batch + "|" + GenericStoreProcedure.ParamType.In;
                            strList[5] = "batch_num|" + GenericStoreProcedure.ParamDBType.VarChar + "|50|" + batch_num + "|" + GenericStoreProcedure.ParamType.In;
                            strList[6] = "slip_MI|" + GenericStoreProcedure.ParamDBType.VarChar + "|50|" + txtMI.Text.Trim() + "|" + GenericStoreProcedure.ParamType.In;
                            strList[7] = "slip_Intra|" + GenericStoreProcedure.ParamDBType.VarChar + "|50|" + txtIntra.Text.Trim() + "|" + GenericStoreProcedure.ParamType.In;
                            strList[8] = "slip_IntraPP|" + GenericStoreProcedure.ParamDBType.VarChar + "|50|" + txtIntraPP.Text.Trim() + "|" + GenericStoreProcedure.ParamType.In;
                            strList[9] = "slip_Inter|" + GenericStoreProcedure.ParamDBType.VarChar + "|50|" + txtInter.Text.Trim() + "|" + GenericStoreProcedure.ParamType.In;
                            strList[10] = "slip_IS|" + GenericStoreProcedure.ParamDBType.VarChar + "|50|" + txtIS.Text.Trim() + "|" + GenericStoreProcedure.ParamType.In;
                            strList[11] = "create_datetime|" + GenericStoreProcedure.ParamDBType.VarChar + "|30|" + oDBEngine.GetDate().ToString() + "|" + GenericStoreProcedure.ParamType.In;
                            strList[12] = "version|" + GenericStoreProcedure.ParamDBType.VarChar + "|10||" + GenericStoreProcedure.ParamType.In;
                            strList[13] = "dpid|" + GenericStoreProcedure.ParamDBType.VarChar + "|8|" + dpid + "|" + GenericStoreProcedure.ParamType.In;
                            oGenericStoreProcedure = new GenericStoreProcedure();
                            oGenericMethod = new GenericMethod();
                            if (oGenericMethod.CallGeneric_ScalerFunction_Int("GetGlobalSettingsValue", Session["UserSegID"].ToString() + "~GS_DEBUGSTATE") == 1)
                            {
                                oDBEngine = new DBEngine(string.Empty);
                                String date2 = oDBEngine.GetDate().ToString("yyyyMMddHHmmss");
                                string fname2 = "../ExportFiles/ServerDebugging/sp_Export_NsdlDematTransaction_EKool" + date2 + ".txt";
                                oGenericMethod.WriteFile(oGenericStoreProcedure.PrepareExecuteSpContent(strList, "sp_Export_NsdlDematTransaction_EKool"), fname2, false);
                            }
                            // Unlike the adapter branches, this one replaces ds with the
                            // procedure's own DataSet. Table 2 supplies the file name, and the
                            // table second from last carries TotalNo_DetailRecords.
                            ds = oGenericStoreProcedure.Procedure_DataSet(strList, "sp_Export_NsdlDematTransaction_EKool");


                            if (ds.Tables.Count > 0)
                            {
                                if (ds.Tables[0].Rows.Count > 0)
                                {
                                    if (ds.Tables[0].Rows[0][0].ToString() != "BatchNumber Exists")
                                    {


                                        ExportedFileName = ds.Tables[2].Rows[0][0].ToString();
                                        ExportedFilePath = Server.MapPath("../ExportFiles/DematBatch/") + ExportedFileName;
                                        if (ds.Tables[ds.Tables.Count - 2].Rows[0]["TotalNo_DetailRecords"].ToString() != "00000")
                                        {
                                            // The NSDL-EKOOL layout leaves out the serial number
                                            // and the last table; see WriteFile.
                                            FileWritten = WriteFile(ds, ExportedFilePath, "NSDL-EKOOL");
                                        }
                                        else
                                        {
                                            FileWritten = false;
                                            lblMessage.Text = "No Record Found.";
                                        }
                                        ScriptManager.RegisterStartupScript(HttpContext.Current.Handler as Page, HttpContext.Current.GetType(), "a", "InitializeNsdlSlips();", true);
                                    }
                                    else
                                    {
                                        FileWritten = false;

                                        ScriptManager.RegisterStartupScript(HttpContext.Current.Handler as Page, HttpContext.Current.GetType(), "aa", "BatchExists();", true);
                                    }
                                }

                                else
                                {
                                    FileWritten = false;
                                    lblMessage.Text = "No Record Found.";
                                }
                            }
                        }
                        else
                        {
                            FileWritten = false;
                            ScriptManager.RegisterStartupScript(HttpContext.Current.Handler as Page, HttpContext.Current.GetType(), "MultipleBatchChecking", "alert('Multiple Transaction Types Are DisAllowed!!!.');", true);
                        }
                    }
                    else
                    {
                        // SPEED-E, and any other format not matched above, exports only demat
                        // instructions for "IN" DP ids. Every other combination leaves FileWritten
                        // false.
                        string procName = string.Empty;

                        if (ddlTrans.SelectedValue == "1" && dpid.StartsWith("IN"))
                        {
                            this.ViewState["FileExt"] = "SPEED";

                            // AccountType comes from ViewState, which BindGrid fills. The summary
                            // must have loaded on an earlier request, for example through
                            // Button1_Click, or ToString throws. "[POOL]" and "[PLCUSA]" accounts
                            // use the clearing-member procedure, and only that procedure receives
                            // cmbpid.
                            if (this.ViewState["AccountType"].ToString() == "[POOL]" || this.ViewState["AccountType"].ToString() == "[PLCUSA]")
                            {
                                procName = "Export_SpeedE_ClearingMember_Transaction";
                            }
                            else
                            {
                                procName = "Export_SpeedE_Transaction1";
                            }

                            using (SqlDataAdapter adapter = new SqlDataAdapter(procName, con))
                            {
                                adapter.SelectCommand.Parameters.AddWithValue("userid", Session["userid"].ToString());
                                adapter.SelectCommand.Parameters.AddWithValue("dpid", dpid);
                                adapter.SelectCommand.Parameters.AddWithValue("accid", accid);
                                if (this.ViewState["AccountType"].ToString() == "[POOL]" || this.ViewState["AccountType"].ToString() == "[PLCUSA]")
                                {
                                    adapter.SelectCommand.Parameters.AddWithValue("cmbpid", cmbpid);
                                }
                                // The dates are parsed back from their string form and written out
                                // again with ToString, which keeps the same culture-dependent
                                // format.
                                adapter.SelectCommand.Parameters.AddWithValue("transdate", Convert.ToDateTime(trans_date).ToString());
                                adapter.SelectCommand.Parameters.AddWithValue("execdate", Convert.ToDateTime(exec_date).ToString());
                                adapter.SelectCommand.Parameters.AddWithValue("param_batch", param_batch);

                                adapter.SelectCommand.Parameters.AddWithValue("batch_num", batch_num);
                                adapter.SelectCommand.Parameters.AddWithValue("slip_MI", txtMI.Text.Trim());
                                adapter.SelectCommand.Parameters.AddWithValue("slip_Intra", txtIntra.Text.Trim());
                                adapter.SelectCommand.Parameters.AddWithValue("slip_IntraPP", txtIntraPP.Text.Trim());
                                adapter.SelectCommand.Parameters.AddWithValue("slip_Inter", txtInter.Text.Trim());
                                adapter.SelectCommand.Parameters.AddWithValue("slip_IS", txtIS.Text.Trim());
                                adapter.SelectCommand.Parameters.AddWithValue("create_datetime", oDBEngine.GetDate().ToString());
                                adapter.SelectCommand.Parameters.AddWithValue("version", ddlVersion.SelectedValue);
                                adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
                                adapter.SelectCommand.CommandTimeout = 0;
                                if (con.State == ConnectionState.Closed)
                                {
                                    con.Open();
                                }
                                adapter.Fill(ds);
                            }

                            // valChk stays empty when no table or row came back. An empty result
                            // therefore counts as not a duplicate and moves on to the detail-count
                            // check, which needs at least two tables.
                            string valChk = string.Empty;

                            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                            {
                                valChk = ds.Tables[0].Rows[0][0].ToString().Trim();
                            }

                            if (valChk != "BatchNumber Exists")
                            {
                                string ed = oDBEngine.GetDate().ToString("dd_MMM_yyyy_HH_mm_ss");
                                ExportedFileName = "Trn_" + accid + "_" + Session["userid"].ToString() + "_" + ed;
                                ExportedFilePath = Server.MapPath("../ExportFiles/DematBatch/") + ExportedFileName;

                                if (ds.Tables[ds.Tables.Count - 2].Rows[0]["TotalNo_DetailRecords"].ToString() != "00000")
                                {
                                    FileWritten = WriteFile(ds, ExportedFilePath, "NSDL");
                                }
                                else
                                {
                                    FileWritten = false;
                                    lblMessage.Text = "No Record Found.";
                                    // Zero detail records both sets "No Record Found." and raises
                                    // a client alert.
                                    ScriptManager.RegisterStartupScript(HttpContext.Current.Handler as Page, HttpContext.Current.GetType(), "v", "alert('Total No Of Detail Records Not Valid');", true);
                                }

                                ScriptManager.RegisterStartupScript(HttpContext.Current.Handler as Page, HttpContext.Current.GetType(), "a", "InitializeNsdlSlips();", true);
                            }
                            else
                            {
                                FileWritten = false;

                                ScriptManager.RegisterStartupScript(HttpContext.Current.Handler as Page, HttpContext.Current.GetType(), "aa", "BatchExists();", true);
                            }
                        }
                    }
                }
                else
                {
                    // Slip export for ddlTrans "3". It needs a slip number in txtEDIS, takes
                    // company, financial year, segment and exchange segment from the session, and
                    // sends both dates as yyyy-MM-dd.
                    oGenericMethod = new GenericMethod();
                    String edis_slip = txtEDIS.Text;

                    if (edis_slip.Trim() != string.Empty)
                    {
                        using (SqlDataAdapter adapter = new SqlDataAdapter("Export_NSDLeDIS", con))
                        {
                            adapter.SelectCommand.Parameters.AddWithValue("CompanyID", Session["LastCompany"].ToString());
                            adapter.SelectCommand.Parameters.AddWithValue("FinYear", Session["LastFinYear"].ToString());
                            adapter.SelectCommand.Parameters.AddWithValue("SegmentID", Session["usersegid"].ToString());
                            adapter.SelectCommand.Parameters.AddWithValue("PayinDate", Convert.ToDateTime(trans_date).ToString("yyyy-MM-dd"));
                            adapter.SelectCommand.Parameters.AddWithValue("ExecDate", Convert.ToDateTime(exec_date).ToString("yyyy-MM-dd"));
                            adapter.SelectCommand.Parameters.AddWithValue("MasterSegID", Session["ExchangeSegmentID"].ToString().Trim());
                            adapter.SelectCommand.Parameters.AddWithValue("SlipNum", edis_slip);
                            adapter.SelectCommand.Parameters.AddWithValue("CreateUser", Session["userid"].ToString());

                            adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
                            adapter.SelectCommand.CommandTimeout = 0;
                            if (con.State == ConnectionState.Closed)
                            {
                                con.Open();
                            }
                            adapter.Fill(ds);

                            // isObjNull decides whether the result counts as empty. Otherwise
                            // table 1 names the file and table 0 is written to it by
                            // GenericMethod.WriteFile using the relative path.
                            if (oGenericMethod.isObjNull("DS", ds, 1))
                            {
                                FileWritten = false;
                                ScriptManager.RegisterStartupScript(HttpContext.Current.Handler as Page, HttpContext.Current.GetType(), "edis", "alert('No Record Found!!!');", true);
                            }
                            else
                            {
                                string ed = oDBEngine.GetDate().ToString("dd_MMM_yyyy_HH_mm_ss");
                                string acpath = string.Empty;
                                ExportedFileName = ds.Tables[1].Rows[0][0].ToString();
                                acpath = "../ExportFiles/DematBatch/" + ExportedFileName;
                                ExportedFilePath = Server.MapPath("../ExportFiles/DematBatch/") + ExportedFileName;
                                // This path does not go through the class's WriteFile, so no
                                // encryption or Insert_ExportFiles_Demat logging happens here.
                                FileWritten = oGenericMethod.WriteFile(ds.Tables[0], acpath, false);
                            }
                        }
                    }
                    else
                    {
                        FileWritten = false;
                        ScriptManager.RegisterStartupScript(HttpContext.Current.Handler as Page, HttpContext.Current.GetType(), "edis", "alert('Slip No Required!!!');", true);
                    }
                }
            }
        }

        // The grid is not reloaded after a slip export. For the other types BindGrid resets ds and
        // refreshes the next batch number and account type.
        if (ddlTrans.SelectedValue != "3")
        {
            BindGrid();
        }

        // On success the Download client script is queued. The plain export path goes into
        // ViewState except when CheckCDSL is "T" and the DP id is not "IN" or the export is POA.
        // In those cases ViewState keeps whatever path EncryptFilefor_CDSL stored.
        if (FileWritten)
        {
            if (Session["CheckCDSL"] == "T")
            {
                if (this.ViewState["EncryptDPId"].ToString().StartsWith("IN") && ddlTrans.SelectedValue != "2")
                {
                    this.ViewState["ExportedFilePath"] = ExportedFilePath;
                    ScriptManager.RegisterStartupScript(HttpContext.Current.Handler as Page, HttpContext.Current.GetType(), "d", "Download();", true);
                }
                else
                {
                    ScriptManager.RegisterStartupScript(HttpContext.Current.Handler as Page, HttpContext.Current.GetType(), "d", "Download();", true);
                }
            }
            else
            {
                this.ViewState["ExportedFilePath"] = ExportedFilePath;
                ScriptManager.RegisterStartupScript(HttpContext.Current.Handler as Page, HttpContext.Current.GetType(), "d", "Download();", true);
            }
        }
        else
        {
            // Every run that did not write a file ends here, so this text replaces any "No Record
            // Found." set earlier in the same request.
            lblMessage.Text = "Error.";
        }
    }
    /// <summary>
    /// Write data to the export file
    /// </summary>
    /// <param name="ds">Target data source</param>
    /// <param name="ExportedFilePath">Path of export file</param>

    protected bool WriteFile(DataSet ds, string ExportedFilePath, string type)
    {
        // Writes ds in the layout named by type, then may encrypt the file, logs it through
        // Insert_ExportFiles_Demat and returns true. Any exception in writing, encryption or
        // logging returns false.
        try
        {


            // acType is the DP id that gets logged: the account's DP id for the NSDL and CDSL
            // layouts, and the company's NSDL or CDSL TM code for POA and SPICE.
            string acType = string.Empty;

            // With append set to false, StreamWriter overwrites any existing file of the same
            // name.
            using (System.IO.StreamWriter Tex = new System.IO.StreamWriter(ExportedFilePath, false))
            {
                // Write Data To file.(for NSDL & NSDL-EKOOL)
                if (type == "NSDL" || type == "NSDL-EKOOL")
                {
                    acType = dpid;
                    //SSI
                    if (ddlselectfile.SelectedIndex == 1)
                    {
                        // When the second entry of ddlselectfile is selected, the file is framed
                        // by "{}" lines at the start and end.
                        Tex.Write("{}");
                        Tex.Write(Tex.NewLine);
                    }



                    // NSDL layout: the table second from last is written first, one line per row,
                    // with columns run together and nulls skipped. Tables 0 up to the third from
                    // last follow, then the last table. With four tables the order is 2, 0, 1, 3.
                    int ColCount = ds.Tables[ds.Tables.Count - 2].Columns.Count;
                    foreach (DataRow dr in ds.Tables[ds.Tables.Count - 2].Rows)
                    {
                        for (int i = 0; i < ColCount; i++)
                        {
                            if (!Convert.IsDBNull(dr[i]))
                            {
                                Tex.Write(dr[i]);
                            }

                        }
                        Tex.Write(Tex.NewLine);
                    }

                    // The serial width depends on ddlVersion: "DPM(Old)" pads to 5 digits and
                    // "E-DPM" to 6. Any other version leaves the serial empty.
                    string ser_goodform_prefix = "";
                    if (ddlVersion.SelectedValue == "DPM(Old)")
                    {
                        ser_goodform_prefix = "00000";
                    }
                    else if (ddlVersion.SelectedValue == "E-DPM")
                    {
                        ser_goodform_prefix = "000000";
                    }

                    string ser_goodform_full = "";
                    string ser_goodform = "";

                    int index = 0;
                    for (int j = 0; j < ds.Tables.Count - 2; j++)
                    {
                        ColCount = ds.Tables[j].Columns.Count;
                        foreach (DataRow dr in ds.Tables[j].Rows)
                        {
                            if (type != "NSDL-EKOOL")
                            {
                                if (!Convert.IsDBNull(dr[0]))
                                {
                                    // The counter runs across all detail tables and advances only
                                    // on rows with a non-null first column. For row 7, DPM(Old)
                                    // builds "000007" and keeps the last five, "00007"; E-DPM
                                    // builds "0000007" and keeps "000007". Past 99999 the
                                    // five-digit form wraps: 100000 gives "00000".
                                    index = index + 1;
                                    ser_goodform_full = ser_goodform_prefix + Convert.ToString(index);
                                    if (ddlVersion.SelectedValue == "DPM(Old)")
                                    {
                                        ser_goodform = ser_goodform_full.Substring(ser_goodform_full.Length - 5, 5);
                                    }
                                    else if (ddlVersion.SelectedValue == "E-DPM")
                                    {
                                        ser_goodform = ser_goodform_full.Substring(ser_goodform_full.Length - 6, 6);
                                    }
                                    Tex.Write(dr[0]);
                                }
                            }
                            else
                            {
                                // For NSDL-EKOOL the counter never advances, so ser_goodform stays
                                // empty and the writes after columns 0 and 1 add nothing.
                                if (!Convert.IsDBNull(dr[0]))
                                {
                                    Tex.Write(dr[0]);
                                    Tex.Write(ser_goodform);
                                }
                            }

                            // The serial is written right after column 1 of each detail row. A row
                            // with a null column 0 does not advance the counter, so its non-null
                            // column 1 repeats the previous row's serial.
                            if (!Convert.IsDBNull(dr[1]))
                            {
                                Tex.Write(dr[1]);
                                Tex.Write(ser_goodform);
                            }
                            for (int i = 2; i < ColCount; i++)
                            {
                                if (!Convert.IsDBNull(dr[i]))
                                {
                                    Tex.Write(dr[i]);
                                }
                            }
                            Tex.Write(Tex.NewLine);
                        }
                    }



                    // The last table is left out for NSDL-EKOOL.
                    if (type != "NSDL-EKOOL")
                    {
                        ColCount = ds.Tables[ds.Tables.Count - 1].Columns.Count;
                        foreach (DataRow dr in ds.Tables[ds.Tables.Count - 1].Rows)
                        {
                            for (int i = 0; i < ColCount; i++)
                            {
                                if (!Convert.IsDBNull(dr[i]))
                                {
                                    Tex.Write(dr[i]);
                                }
                            }
                            Tex.Write(Tex.NewLine);
                        }
                    }

                    //SSI
                    if (ddlselectfile.SelectedIndex == 1)
                    {
                        Tex.Write("{}");
                        Tex.Write(Tex.NewLine);
                    }
                }

                // Write Data To file.(for CDSL)
                else if (type == "CDSL")
                {
                    // The CDSL layout walks from the table second from last down to table 0; with
                    // three tables it writes table 1, then table 0. The last table, which supplied
                    // the file name, is not written. Lines end with "\n", not NewLine.
                    acType = dpid;
                    for (int j = ds.Tables.Count - 2; j >= 0; j--)
                    {
                        int ColCount = ds.Tables[j].Columns.Count;
                        foreach (DataRow dr in ds.Tables[j].Rows)
                        {

                            for (int i = 0; i < ColCount; i++)
                            {
                                if (!Convert.IsDBNull(dr[i]))
                                {
                                    Tex.Write(dr[i]);
                                }
                            }
                            Tex.Write("\n");
                        }
                    }
                }

                // Write Data To file.(for POA-NSDL)
                else if (type == "POA-NSDL")
                {
                    // Logs the TM code of the current company's NSDL membership as the DP id.
                    // [0,0] is the first returned value, so the company needs such a row.
                    string[,] DPid = oDBEngine.GetFieldValue("tbl_master_companyExchange", "Ltrim(Rtrim(exch_TMCode))", "exch_compId='" + Session["LastCompany"].ToString() + "' and exch_membershipType='NSDL'", 1);
                    acType = DPid[0, 0];
                    // The loop visits tables 1, 0 and 2 in that order: after table 0 the index
                    // drops to -1 and is reset to 2, and the j == 2 check stops the loop after
                    // that table. Tables beyond index 2 are not written.
                    int j = 1;
                    while (j >= 0)
                    {
                        int ColCount = ds.Tables[j].Columns.Count;
                        foreach (DataRow dr in ds.Tables[j].Rows)
                        {
                            for (int i = 0; i < ColCount; i++)
                            {
                                if (!Convert.IsDBNull(dr[i]))
                                    Tex.Write(dr[i]);
                            }
                            Tex.Write(Tex.NewLine);
                        }
                        if (j == 2)
                            break;
                        j--;
                        if (j == -1) { j = 2; }
                    }
                }

                // Write Data To file.(for POA-CDSL)
                else if (type == "POA-CDSL")
                {
                    // The POA-CDSL layout writes table 1 and then table 0 with "\n" line ends, and
                    // logs the company's CDSL TM code.
                    string[,] DPid = oDBEngine.GetFieldValue("tbl_master_companyExchange", "Ltrim(Rtrim(exch_TMCode))", "exch_compId='" + Session["LastCompany"].ToString() + "' and exch_membershipType='CDSL'", 1);
                    acType = DPid[0, 0];
                    for (int j = 1; j >= 0; j--)
                    {
                        int ColCount = ds.Tables[j].Columns.Count;
                        foreach (DataRow dr in ds.Tables[j].Rows)
                        {

                            for (int i = 0; i < ColCount; i++)
                            {
                                if (!Convert.IsDBNull(dr[i]))
                                {
                                    Tex.Write(dr[i]);
                                }
                            }
                            Tex.Write("\n");
                        }
                    }
                }

                // Write Data To file.(for SPICE-NSDL)
                else if (type == "SPICE")
                {
                    // SPICE uses the POA-NSDL table order (1, 0, 2) wrapped in "{}" lines. The
                    // closing "{}" has no line break after it.
                    Tex.Write("{}");
                    Tex.Write(Tex.NewLine);
                    string[,] DPid = oDBEngine.GetFieldValue("tbl_master_companyExchange", "Ltrim(Rtrim(exch_TMCode))", "exch_compId='" + Session["LastCompany"].ToString() + "' and exch_membershipType='NSDL'", 1);
                    acType = DPid[0, 0];
                    int j = 1;
                    while (j >= 0)
                    {
                        int ColCount = ds.Tables[j].Columns.Count;
                        foreach (DataRow dr in ds.Tables[j].Rows)
                        {
                            for (int i = 0; i < ColCount; i++)
                            {
                                if (!Convert.IsDBNull(dr[i]))
                                    Tex.Write(dr[i]);
                            }
                            Tex.Write(Tex.NewLine);
                        }
                        if (j == 2)
                            break;
                        j--;
                        if (j == -1) { j = 2; }
                    }
                    Tex.Write("{}");
                }
            }
            // CheckCDSL is reset on every write. It becomes "T" only when the segment's
            // GS_CDSLENCRYPTION is "1" and the DP id does not start with "IN"; the file is then
            // encrypted, and the encrypted name replaces ExportedFileName for the log entry.
            Session["CheckCDSL"] = "F";

            DataTable dtEncryption = new DataTable();
            dtEncryption = oDBEngine.GetDataTable("select isnull(GlobalSettings_Value,0) from config_globalsettings where GlobalSettings_Name = 'GS_CDSLENCRYPTION' and  GlobalSettings_SegmentID=" + HttpContext.Current.Session["usersegid"].ToString());
            if (dtEncryption.Rows.Count > 0 && dtEncryption.Rows[0][0].ToString() == "1" && !this.ViewState["EncryptDPId"].ToString().StartsWith("IN"))
            {
                Session["CheckCDSL"] = "T";
                ExportedFileName = EncryptFilefor_CDSL(ExportedFileName);
            }

            // The log call uses a new connection, and Fill appends its result to ds. BindGrid
            // later resets ds, so those tables are not read. The values recorded are batch_num and
            // the possibly encrypted name.
            using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
            {
                using (SqlDataAdapter adapter = new SqlDataAdapter("Insert_ExportFiles_Demat", con))
                {
                    adapter.SelectCommand.Parameters.AddWithValue("userid", Session["userid"].ToString());
                    adapter.SelectCommand.Parameters.AddWithValue("segid", HttpContext.Current.Session["usersegid"].ToString());
                    adapter.SelectCommand.Parameters.AddWithValue("file_type", "Demat Batch");
                    adapter.SelectCommand.Parameters.AddWithValue("file_name", ExportedFileName);
                    adapter.SelectCommand.Parameters.AddWithValue("batch_number", batch_num);
                    adapter.SelectCommand.Parameters.AddWithValue("DpID", acType);
                    adapter.SelectCommand.Parameters.AddWithValue("file_path", "ExportFiles/DematBatch/" + ExportedFileName);
                    adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
                    adapter.SelectCommand.CommandTimeout = 0;
                    if (con.State == System.Data.ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    adapter.Fill(ds);
                }
            }

            return true;
        }
        catch (Exception)
        {
            // The false result is the only sign of failure; the caller then shows "Error.".
            return false;
        }
    }
    /// <summary>
    /// Needs ExportedFilePath in ViewState from an earlier export on this page, or ToString throws.
    /// The path may point to the plain export or to the encrypted copy in the encryption folder.
    /// </summary>
    protected void btnDownload_Click(object sender, EventArgs e)
    {
        ExportedFilePath = this.ViewState["ExportedFilePath"].ToString();

        SaveFile(ExportedFilePath);
    }

    /// <summary>
    /// Streams a file as an attachment. A name without ".enc." gets an extension from ViewState
    /// FileExt: none for CDAS and EASIEST, ".spd" for SPEED, and ".txt" for anything else or when
    /// FileExt is unset. Encrypted files keep their own name. If the file is missing, nothing is
    /// sent and the page renders as usual.
    /// </summary>
    protected void SaveFile(string ExportedFilePath)
    {
        System.IO.FileInfo toDownload = new System.IO.FileInfo(ExportedFilePath);
        string FileName = string.Empty;

        if (!ExportedFilePath.Contains(".enc."))
        {
            if (this.ViewState["FileExt"] != null)
            {
                if (this.ViewState["FileExt"].ToString() == "CDAS" || this.ViewState["FileExt"].ToString() == "EASIEST")
                {
                    FileName = toDownload.Name;
                }
                else if (this.ViewState["FileExt"].ToString() == "SPEED")
                {
                    FileName = toDownload.Name + ".spd";
                }
                else
                {
                    FileName = toDownload.Name + ".txt";
                }
            }
            else
            {
                FileName = toDownload.Name + ".txt";
            }

            if (toDownload.Exists)
            {
                Response.Clear();
                Response.AddHeader("Content-Disposition", "attachment;filename=" + FileName);
                Response.AddHeader("Content-Length", toDownload.Length.ToString());
                Response.ContentType = "application/unknown";
                // Flush sends the headers first, and Response.End stops the page after the file is
                // written, so no page markup follows the file content.
                Response.Flush();
                Response.WriteFile(toDownload.FullName);
                Response.End();
            }
        }
        else
        {
            if (toDownload.Exists)
            {
                Response.Clear();
                Response.AddHeader("Content-Disposition", "attachment;filename=" + toDownload.Name);
                Response.AddHeader("Content-Length", toDownload.Length.ToString());
                Response.ContentType = "application/unknown";
                Response.Flush();
                Response.WriteFile(toDownload.FullName);
                Response.End();
            }
        }
    }
    /// <summary>
    /// Loads the batch summary for the current account, DP id, picker date and hidType into a
    /// cleared ds and binds table 0. When rows exist it shows the next-batch row, fills
    /// txtNextBatch from table 1 and stores table 2's account type in ViewState for the SPEED-E
    /// branch. With no rows the box is cleared and AccountType is left unchanged.
    /// </summary>
    protected void BindGrid()
    {
        if (ddlTrans.SelectedValue != "3")
        {
            using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
            {
                using (SqlDataAdapter adapter = new SqlDataAdapter("sp_Show_DematBatchSummary", con))
                {
                    adapter.SelectCommand.Parameters.AddWithValue("accid", accid);
                    adapter.SelectCommand.Parameters.AddWithValue("dpid", dpid);
                    adapter.SelectCommand.Parameters.AddWithValue("transdate", txtDate.Date.ToString());
                    adapter.SelectCommand.Parameters.AddWithValue("type", hidType.Value);

                    adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
                    adapter.SelectCommand.CommandTimeout = 0;
                    if (con.State == System.Data.ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    // Reset removes the export tables so the summary lands at index 0; without it,
                    // table 0 would still be the export's first table.
                    ds.Reset();
                    adapter.Fill(ds);
                }
            }

            gridSummary.DataSource = ds.Tables[0];
            gridSummary.DataBind();

            if (ds.Tables[0].Rows.Count > 0)
            {
                ScriptManager.RegisterStartupScript(HttpContext.Current.Handler as Page, HttpContext.Current.GetType(), "e", "ShowTrTd(trNextBatch);", true);
                txtNextBatch.Text = ds.Tables[1].Rows[0][0].ToString();
                this.ViewState["AccountType"] = ds.Tables[2].Rows[0][0].ToString();
            }
            else
            {
                ScriptManager.RegisterStartupScript(HttpContext.Current.Handler as Page, HttpContext.Current.GetType(), "f", "HideTrTd(trNextBatch);", true);
                txtNextBatch.Text = "";
            }
        }
    }
    /// <summary>
    /// Loads the summary after an account is picked. Text containing "No Record" means no account
    /// matched; any other text must split into at least four '~' parts. Unlike ExportTransaction,
    /// this handler trims each value and ignores the client id.
    /// </summary>
    protected void Button1_Click(object sender, EventArgs e)
    {
        if (!txtAccName_hidden.Text.Contains("No Record"))
        {
            // Gets values from the text box.
            strParams = txtAccName_hidden.Text.Split('~');
            accid = strParams[0].Trim();
            dpid = strParams[1].Trim();
            cmbpid = strParams[3].Trim();

            // Execute function to show the grid.
            BindGrid();
        }
        else
        {
            Page.ClientScript.RegisterStartupScript(GetType(), "alert", "alert('No Record Found!!!.');", true);
            return;
        }
    }
    /// <summary>
    /// Opens frm_Download.aspx for the clicked summary row. For NSDL and NSDL-EKOOL rows the kind
    /// in cell 4 maps the type: both intra kinds to IntraDP-NSDL, then InterDP-NSDL, EarlyPayIn or
    /// InterSettlement-NSDL. Other kinds, and CDSL rows, keep the cell's type.
    /// </summary>
    protected void gridSummary_RowCommand(object sender, GridViewCommandEventArgs e)
    {
        if (e.CommandName == "Select")
        {
            // Convert the row index to an int.
            int index = Convert.ToInt32(e.CommandArgument);

            // Take information from the grid view.
            batch_print = gridSummary.Rows[index].Cells[1].Text.Trim();  // batch number
            slip_print = gridSummary.Rows[index].Cells[2].Text.Trim();   // slip
            type = gridSummary.Rows[index].Cells[3].Text.Trim();         // NSDL, CDSL
            seg = HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim();         // Segment
            string ACID = hidAccId.Value.Trim();
            string date = txtDate.Date.ToString();

            // Convert type to the appropriate name.

            if (type == "NSDL" || type == "NSDL-EKOOL")
            {
                if (gridSummary.Rows[index].Cells[4].Text.Trim() == "Intra-Depository")
                {
                    type = "IntraDP-NSDL";
                }
                else if (gridSummary.Rows[index].Cells[4].Text.Trim() == "PoolToPool Intra-DP")
                {
                    type = "IntraDP-NSDL";
                }
                else if (gridSummary.Rows[index].Cells[4].Text.Trim() == "Inter-Depository")
                {
                    type = "InterDP-NSDL";
                }
                else if (gridSummary.Rows[index].Cells[4].Text.Trim() == "Early PayIn")
                {
                    type = "EarlyPayIn";
                }
                else if (gridSummary.Rows[index].Cells[4].Text.Trim() == "InterSettlement")
                {
                    type = "InterSettlement-NSDL";
                }
            }

            // GridView renders an empty cell as "&nbsp;", so both forms mean no batch has been
            // generated for the row.
            if (batch_print == "" || batch_print == "&nbsp;")
            {
                Page.ClientScript.RegisterStartupScript(GetType(), "batch", "alert('There is no batch generated for these instructions.\\nPlease generate batch, then print.');", true);
                return;
            }

            // Jump to the new page and pass print value with query string.
            Response.Redirect("frm_Download.aspx?f=download&b=" + batch_print + "&s=" + slip_print + "&t=" + type + "&seg=" + seg + "&partype='Other'&ACID=" + ACID + "&Date=" + date + "&ExecDate=" + txtExecDate.Value, true);
        }
    }
    /// <summary>
    /// Turns ds into a tag-stripped text file for the CDSL XML formats, then handles encryption and
    /// logging much as WriteFile does. savepath must resolve inside ExportFiles/DematBatch, and its
    /// last segment must equal filename. Otherwise FileWritten becomes false and nothing is
    /// written; a batch text such as "../x", for example, changes the resolved folder and is
    /// refused.
    /// </summary>
    private void CreateXML_Format(string savepath, string filename, DataSet ds, string type)
    {
        string batchFolder = Path.GetFullPath(Server.MapPath("../ExportFiles/DematBatch/")).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        string targetPath = Path.GetFullPath(Server.MapPath(savepath));
        string targetFolder = (Path.GetDirectoryName(targetPath) ?? string.Empty).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        if (!string.Equals(targetFolder, batchFolder, StringComparison.OrdinalIgnoreCase) || Path.GetFileName(targetPath) != filename)
        {
            FileWritten = false;
            return;
        }
        // WriteXml writes each row as an element named after its table (Table, Table1) inside
        // NewDataSet. The replacements below remove those wrappers, the FileName element, empty
        // Arf elements, the XML declaration, line breaks and xml:space attributes, which leaves
        // the column elements run together.
        ds.WriteXml(Server.MapPath(savepath));
        FileInfo toExport = new System.IO.FileInfo(Server.MapPath(savepath));
        string fileText;
        using (StreamReader sr = new StreamReader(toExport.ToString()))
        {
            fileText = sr.ReadToEnd();
            fileText = fileText.Replace("<Table>", "");
            fileText = fileText.Replace("<FileName>", "");
            fileText = fileText.Replace("<Arf />", "");
            fileText = fileText.Replace("</Table>", "");
            fileText = fileText.Replace("</FileName>", "");
            fileText = fileText.Replace("<NewDataSet>", "");
            fileText = fileText.Replace("</NewDataSet>", "");
            fileText = fileText.Replace("</Table1>", "");
            fileText = fileText.Replace("<Table1>", "");
            fileText = fileText.Replace("<?xml version=\"1.0\" standalone=\"yes\"?>", "");
            fileText = fileText.Replace(Environment.NewLine, "");
            fileText = fileText.Replace(" xml:space=\"preserve\"", "");
        }

        // Spaces are then removed from the text. Each non-empty piece is appended directly, except
        // piece 6 of the split, which keeps one trailing space. Empty pieces from runs of spaces
        // still count toward that index: "a  b" splits into "a", "", "b".
        string[] splitValues = fileText.Split(' ');
        fileText = "";
        for (int i = 0; i < splitValues.Length; i++)
        {
            if (splitValues[i].ToString() != "")
            {
                if (i == 6)
                {
                    fileText = fileText + splitValues[i].ToString() + " ";
                }
                else
                {
                    fileText += splitValues[i].ToString();
                }
            }
        }

        // Finds the start of every "<TP>". positions begins with a comma, so the split gives an
        // empty first entry and the insert loop stops at index 1. Inserting from the last position
        // backwards keeps the earlier positions valid, which puts a line break before each "<TP>".
        int textLength = fileText.Length;
        int searchFrom = 0;
        int searchCount = 0;
        int start = 0;
        string positions = "";
        while (searchFrom <= textLength && start > -1)
        {
            searchCount = textLength - searchFrom;
            start = fileText.IndexOf("<TP>", searchFrom, searchCount);
            if (start == -1) break;
            searchFrom = start + 1;
            positions += ',' + start.ToString();
        }

        string[] tpPositions = positions.Split(',');

        for (int i = tpPositions.Length - 1; i > 0; i--)
        {
            fileText = fileText.Insert(Convert.ToInt32(tpPositions[i]), "\r\n");
        }

        // The second pass finds each "></", the point where an empty element such as "<Ab></Ab>"
        // closes.
        textLength = fileText.Length;
        searchFrom = 0;
        searchCount = 0;
        start = 0;
        positions = "";
        while (searchFrom <= textLength && start > -1)
        {
            searchCount = textLength - searchFrom;
            start = fileText.IndexOf("></", searchFrom, searchCount);
            if (start == -1) break;
            searchFrom = start + 1;
            positions += ',' + start.ToString();
        }

        string[] emptyTagPositions = positions.Split(',');

        for (int i = emptyTagPositions.Length - 1; i > 0; i--)
        {
            String chkstrg = "";
            int replace = 0;
            // Walks left from the '>' to the element's '<'. For "<Ab></Ab>" at index 0 the match
            // is at 3 and replace ends at 4, so the start is 3 - 3 = 0 and the length is 2*3 + 3 =
            // 9, exactly the pair. Every empty pair except "<Arf></Arf>" is removed, working right
            // to left so earlier offsets stay put.
            while (chkstrg != "<")
            {
                chkstrg = fileText.Substring(Convert.ToInt32(emptyTagPositions[i]) - replace, 1);
                replace++;
            }
            if (fileText.Substring(Convert.ToInt32(emptyTagPositions[i]) - (replace - 1), ((2 * (replace - 1)) + 3)) != "<Arf></Arf>")
            {
                fileText = fileText.Remove(Convert.ToInt32(emptyTagPositions[i]) - (replace - 1), ((2 * (replace - 1)) + 3));
            }
        }
        // CRLF breaks become LF, and one trailing LF is added before the file is overwritten with
        // the cleaned text.
        fileText = fileText.Replace("\r\n", "\n");

        fileText = fileText + "\n";
        System.IO.StreamWriter sw = new StreamWriter(Server.MapPath(savepath));
        sw.Write(fileText);
        sw.Close();

        ExportedFilePath = Server.MapPath(savepath);
        FileWritten = true;

        string acType = string.Empty;
        // The logged DP id is the company's CDSL TM code for POA CDAS exports and the account's DP
        // id otherwise.
        if (ddlTrans.SelectedValue == "2" && type == "CDAS")
        {
            string[,] DPid = oDBEngine.GetFieldValue("tbl_master_companyExchange", "Ltrim(Rtrim(exch_TMCode))", "exch_compId='" + Session["LastCompany"].ToString() + "' and exch_membershipType='CDSL'", 1);
            acType = DPid[0, 0];
        }
        else
        {
            acType = dpid;
        }

        Session["CheckCDSL"] = "F";
        // Only CDAS output is encrypted, and only when the segment's GS_CDSLENCRYPTION is "1". For
        // "IN" DP ids the encrypted name goes into ExportedFileName and the plain name is logged;
        // for other DP ids filename itself is replaced, so the encrypted name is logged.
        if (type == "CDAS")
        {
            DataTable dtEncryption = new DataTable();
            dtEncryption = oDBEngine.GetDataTable("select isnull(GlobalSettings_Value,0) from config_globalsettings where GlobalSettings_Name = 'GS_CDSLENCRYPTION' and  GlobalSettings_SegmentID=" + HttpContext.Current.Session["usersegid"].ToString());
            if (dtEncryption.Rows.Count > 0 && dtEncryption.Rows[0][0].ToString() == "1")
            {
                if (this.ViewState["EncryptDPId"].ToString().StartsWith("IN"))
                {
                    Session["CheckCDSL"] = "T";
                    ExportedFileName = EncryptFilefor_CDSL(filename);
                }
                else
                {
                    Session["CheckCDSL"] = "T";
                    filename = EncryptFilefor_CDSL(filename);
                }
            }
        }

        // Logs the file with the same procedure and parameters as WriteFile, appending the result
        // to ds.
        using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        {
            using (SqlDataAdapter adapter = new SqlDataAdapter("Insert_ExportFiles_Demat", con))
            {
                adapter.SelectCommand.Parameters.AddWithValue("userid", Session["userid"].ToString());
                adapter.SelectCommand.Parameters.AddWithValue("segid", HttpContext.Current.Session["usersegid"].ToString());
                adapter.SelectCommand.Parameters.AddWithValue("file_type", "Demat Batch");
                adapter.SelectCommand.Parameters.AddWithValue("file_name", filename);
                adapter.SelectCommand.Parameters.AddWithValue("batch_number", batch_num);
                adapter.SelectCommand.Parameters.AddWithValue("DpID", acType);
                adapter.SelectCommand.Parameters.AddWithValue("file_path", "ExportFiles/DematBatch/" + filename);
                adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
                adapter.SelectCommand.CommandTimeout = 0;
                if (con.State == System.Data.ConnectionState.Closed)
                {
                    con.Open();
                }
                adapter.Fill(ds);
            }
        }
    }
    protected void DropDownList1_SelectedIndexChanged(object sender, EventArgs e)
    {
    }
    /// <summary>
    /// Streams the file under its own name with no extension logic; if the file does not exist
    /// nothing is sent.
    /// </summary>
    protected void SaveFileCDSL(string ExportedFilePath)
    {
        System.IO.FileInfo toDownload = new System.IO.FileInfo(ExportedFilePath);
        string FileName = string.Empty;

        if (toDownload.Exists)
        {
            Response.Clear();
            Response.AddHeader("Content-Disposition", "attachment;filename=" + toDownload.Name);
            Response.AddHeader("Content-Length", toDownload.Length.ToString());
            Response.ContentType = "application/unknown";
            Response.Flush();
            Response.WriteFile(toDownload.FullName);
            Response.End();
        }
    }
    /// <summary>
    /// Runs the program named by Encryption_ExePath on Encryption_FilePath plus the bare file name,
    /// quoting either one when it contains a space, and waits for it to exit. It then searches that
    /// folder for the first file whose name contains the name plus ".enc.", stores folder plus that
    /// name in ViewState ExportedFilePath and returns the name. With no match it returns an empty
    /// string and leaves ViewState unchanged.
    /// </summary>
    private String EncryptFilefor_CDSL(string OnlyFileName)
    {
        String exePath = ConfigurationManager.AppSettings["Encryption_ExePath"].ToString().Trim();
        String nFilePath = ConfigurationManager.AppSettings["Encryption_FilePath"].ToString().Trim();

        if (exePath.Contains(" "))
        {
            exePath = "\"" + exePath + "\"";
        }
        // The folder setting is joined by plain concatenation, so it must end with a directory
        // separator: "Enc\" + "Trn_1" gives "Enc\Trn_1", while "Enc" would give "EncTrn_1".
        nFilePath = nFilePath + OnlyFileName;
        if (nFilePath.Contains(" "))
        {
            nFilePath = "\"" + nFilePath + "\"";
        }

        Process EncryptFile = new Process();
        EncryptFile.StartInfo.FileName = exePath;
        EncryptFile.StartInfo.Arguments = nFilePath;
        EncryptFile.Start();
        EncryptFile.WaitForExit();

        String eFilepath = ConfigurationManager.AppSettings["Encryption_FilePath"].ToString().Trim();
        DirectoryInfo DIR = new DirectoryInfo(eFilepath);
        // Matching is by substring: "Trn_1.enc." is found in "Trn_1.enc.x" but not in
        // "Trn_12.enc.x". When several files match, the order from GetFiles decides which one
        // wins.
        FileInfo[] files = DIR.GetFiles("*.*");
        String ffile = OnlyFileName + ".enc.";
        String NewEncFile = "";
        foreach (FileInfo file in files)
        {
            if (file.Name.Contains(ffile))
            {
                NewEncFile = file.Name;
                this.ViewState["ExportedFilePath"] = Convert.ToString(eFilepath + NewEncFile);
                break;
            }
        }
        return NewEncFile;
    }
}
