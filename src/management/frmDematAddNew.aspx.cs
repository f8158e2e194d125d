/*
 * Adds or edits one opening-stock demat transaction row for a client, chosen by the id query
 * value: "ADD" inserts a new row, and any other value is taken as the id of the row to edit.
 * Page_Load reads the query string on every request into fields that btnSave_Click1 depends on,
 * and on the first load fills the form through populatefields. The settlement number and type
 * suffix stored on the row depend on the type query value: C looks them up in the settlements
 * table, while A and B use fixed pairs. After saving, a startup script closes the edit window held
 * by the parent page.
 */
using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class management_frmDematAddNew : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    DBEngine oDBEngine = new DBEngine(ConfigurationManager.AppSettings["DBConnectionDefault"]);
    Converter objConverter = new Converter();
    /// <summary>
    /// Set only for new rows in Page_Load and read in btnSave_Click1; they are rebuilt on every
    /// request, including the postback that saves, because page fields do not survive between
    /// requests.
    /// </summary>
    String StockDate = "", AccID = "";
    string id = "", stocktype = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        // Each box calls a client-side lookup by the named search on key up, and the save reads
        // keys from the matching hidden fields rather than the display text.
        txtClient.Attributes.Add("onkeyup", "CallList(this,'SearchByCustomerCL',event)");
        txtScrip.Attributes.Add("onkeyup", "CallList1(this,'SearchEquityTicker',event)");
        txtISIN.Attributes.Add("onkeyup", "CallList2(this,'SearchProdISINNumber',event)");
        txtSettlementNo.Attributes.Add("onkeyup", "CallList(this,'SearchBySettlement',event)");
        // Both values are read on every request, postbacks included, and a missing id or type
        // throws here because ToString is called on a null result.
        id = Request.QueryString["id"].ToString();
        stocktype = Request.QueryString["type"].ToString();
        if (!IsPostBack)
        {
            // Only an existing row needs loading, so for ADD the form starts empty.
            if (id != "ADD")
            {
                populatefields(id);
            }

            // The settlement row is shown only for type C, the one type whose settlement comes
            // from the settlements table.
            if (stocktype == "C")
            {
                trSett.Visible = true;
            }
            else
            {
                trSett.Visible = false;
            }

        }
        // This sits outside the IsPostBack check so that AccID and StockDate are set again on the
        // postback that runs the save.
        if (id == "ADD")
        {
            AccID = Request.QueryString["ac"].ToString();
            String sess = HttpContext.Current.Session["LastFinYear"].ToString();
            // The date is April 1 of the part of the session's financial year before the first
            // '-': a value whose first part is YYYY gives YYYY-04-01 00:00:00.000.
            string[] words = sess.Split('-');
            String Year;
            Year = words[0].ToString();
            StockDate = Year + "-04-01 00:00:00.000";
        }
        
    }
    protected void btnSave_Click1(object sender, EventArgs e)
    {
        if (id == "ADD")
        {
            // The client's branch is read from the contact table by internal id; if no row
            // matches, Rows[0] throws and nothing is inserted.
            DataTable d = oDBEngine.GetDataTable(" tbl_master_contact", "cnt_branchid", "cnt_internalId='" + SqlText(txtClient_hidden.Value) + @"' ");
            string Branch = d.Rows[0]["cnt_branchid"].ToString();
            string SetNo = "";
            string SetType = "";
            // Any type other than C, A or B leaves both settlement values empty.
            if (stocktype == "C")
            {
                DataTable ds = oDBEngine.GetDataTable(" master_settlements", "Settlements_Number,Settlements_TypeSuffix", " Settlements_ID='" + SqlText(txtSettlementNo_hidden.Value) + @"' ");
                SetNo = ds.Rows[0]["Settlements_Number"].ToString();
                SetType = ds.Rows[0]["Settlements_TypeSuffix"].ToString();
            }
            else if (stocktype == "A")
            {
                SetNo = "Margin";
                SetType = "M";
            }
            else if (stocktype == "B")
            {
                SetNo = "Own";
                SetType = "O";
            }
            // The values follow the order of the column list below: financial year, company and
            // segment from the session, then client, branch, scrip, ISIN, the fixed type OP,
            // settlement number and type, quantity, remarks, generation type M, the session user,
            // flag X, the account from the query string and the stock date.
            string TableValue = "'"
                   + HttpContext.Current.Session["LastFinYear"] + "','"
                   + HttpContext.Current.Session["LastCompany"] + "','"
                   + HttpContext.Current.Session["userlastsegment"] + "','"
                   + SqlText(txtClient_hidden.Value) + "','"
                   + SqlText(Branch) + "','"
                   + SqlText(txtScrip_hidden.Value) + "','"
                   + SqlText(txtISIN.Text) + "','"
                   + "OP','"
                   + SqlText(SetNo) + "','"
                   + SqlText(SetType) + "','"
                   + SqlText(txtQuantity.Text) + "','"
                   + SqlText(TxtRemarks.Text) + "'"
                   + ",'M"
                   + "','" + HttpContext.Current.Session["userid"] + "'"
                   + ",'X','"
                   + SqlText(AccID) + "','"
                   + StockDate + "'";
            oDBEngine.InsurtFieldValue("Trans_DematTransactions", "DematTransactions_FinYear," +
                "DematTransactions_CompanyID,DematTransactions_SegmentID,DematTransactions_CustomerID," +
                "DematTransactions_BranchID,DematTransactions_ProductSeriesID,DematTransactions_ISIN," +
                "DematTransactions_Type,DematTransactions_SettlementNumberS,DematTransactions_SettlementTypeS," +
                "DematTransactions_Quantity,DematTransactions_Remarks,DematTransactions_GenerationType" +
                ",DematTransactions_GenerateUser,DematTransactions_IsAuthorized,DematTransactions_OwnAccountS,DematTransactions_Date", TableValue);
            // Runs only after the insert call returns, so a failed lookup or insert leaves the
            // window open.
            ClientScript.RegisterStartupScript(this.GetType(), "script1", "<script>parent.editwin.close();</script>");
        }
        else
        {
            // Branch and settlement are worked out exactly as in the add branch.
            DataTable d = oDBEngine.GetDataTable(" tbl_master_contact", "cnt_branchid", "cnt_internalId='" + SqlText(txtClient_hidden.Value) + @"' ");
            string Branch = d.Rows[0]["cnt_branchid"].ToString();
            string SetNo = "";
            string SetType = "";
            if (stocktype == "C")
            {
                DataTable ds = oDBEngine.GetDataTable(" master_settlements", "Settlements_Number,Settlements_TypeSuffix", " Settlements_ID='" + SqlText(txtSettlementNo_hidden.Value) + @"' ");

                SetNo = ds.Rows[0]["Settlements_Number"].ToString();
                SetType = ds.Rows[0]["Settlements_TypeSuffix"].ToString();
            }
            else if (stocktype == "A")
            {
                SetNo = "Margin";
                SetType = "M";
            }
            else if (stocktype == "B")
            {
                SetNo = "Own";
                SetType = "O";
            }
            // Only scrip, ISIN, client, branch, settlement, quantity and remarks are updated.
            // Year, company, segment, type, date, account and the generation fields keep their
            // stored values, and the row is picked by the id from the query string.
            oDBEngine.SetFieldValue("Trans_DematTransactions", "DematTransactions_ProductSeriesID='"
                                       + SqlText(txtScrip_hidden.Value) + @"',DematTransactions_ISIN='"
                                       + SqlText(txtISIN.Text) + @"',DematTransactions_CustomerID='"
                                       + SqlText(txtClient_hidden.Value) + @"',DematTransactions_BranchID='"
                                       + SqlText(Branch) + @"',DematTransactions_SettlementNumberS='"
                                       + SqlText(SetNo) + @"',DematTransactions_SettlementTypeS='"
                                       + SqlText(SetType) + @"',DematTransactions_Quantity='"
                                       + SqlText(txtQuantity.Text) + @"',DematTransactions_Remarks='"
                                       + SqlText(TxtRemarks.Text) + "'", "DematTransactions_ID='" + SqlText(id) + "' ");
            ClientScript.RegisterStartupScript(this.GetType(), "script2", "<script>parent.editwin.close();</script>");
        }
    }
    /// <summary>
    /// Fills both the display text and the hidden keys, so saving without a new lookup writes back
    /// the same client, scrip and ISIN keys.
    /// </summary>
    protected void populatefields(string id)
    {
        DataTable ds = oDBEngine.GetDataTable(" Trans_DematTransactions "
                        , @"DematTransactions_ID,DematTransactions_FinYear,DematTransactions_Date," +
                        "DematTransactions_CompanyID,DematTransactions_SegmentID,DematTransactions_BranchID," +
                        "DematTransactions_CustomerID,DematTransactions_ProductSeriesID,DematTransactions_ISIN," +
                        "DematTransactions_Type,DematTransactions_SettlementNumberS,DematTransactions_SettlementTypeS," +
                        "DematTransactions_Quantity,DematTransactions_OwnAccountS,DematTransactions_Remarks" +
                        ",DematTransactions_GenerationType,DematTransactions_GenerateUser,DematTransactions_IsAuthorized"
                        , "DematTransactions_ID='" + SqlText(id) + "' ");
        string custid = ds.Rows[0]["DematTransactions_CustomerID"].ToString();
        // Builds the display name from the first, middle and last names joined by spaces, followed
        // by the client code in brackets. Each part is trimmed, and nulls become empty text.
        DataTable dt_name = oDBEngine.GetDataTable("tbl_master_contact", "(isnull(ltrim(rtrim(cnt_firstName)),'') +' '+isnull(ltrim(rtrim(cnt_middleName)),'')+' '+isnull(ltrim(rtrim(cnt_lastName)),'') +'['+isnull(ltrim(rtrim(cnt_ucc)),'')+']') as Name "," cnt_internalID= '" + SqlText(custid) + "' ");
        txtClient.Text = dt_name.Rows[0][0].ToString();
        string Scrip = ds.Rows[0]["DematTransactions_ProductSeriesID"].ToString();
        DataTable dtscrip = oDBEngine.GetDataTable("master_equity", "equity_tickersymbol +' ['+ equity_series +']' as scrip", " Equity_SeriesID='" + SqlText(Scrip) + "'");
        txtScrip.Text = dtscrip.Rows[0][0].ToString();
        txtISIN.Text = ds.Rows[0]["DematTransactions_ISIN"].ToString();

        // Shown as number[type], so a stored number N with suffix T displays as N[T].
        txtSettlementNo.Text = ds.Rows[0]["DematTransactions_SettlementNumberS"].ToString() + "[" + ds.Rows[0]["DematTransactions_SettlementTypeS"].ToString() + "]";
        txtQuantity.Text = ds.Rows[0]["DematTransactions_Quantity"].ToString();
        TxtRemarks.Text = ds.Rows[0]["DematTransactions_Remarks"].ToString();
        txtClient_hidden.Value = ds.Rows[0]["DematTransactions_CustomerID"].ToString();
        txtScrip_hidden.Value = ds.Rows[0]["DematTransactions_ProductSeriesID"].ToString();
        txtISIN_hidden.Value = ds.Rows[0]["DematTransactions_ISIN"].ToString();
        if (stocktype == "C")
        {
            string sett = ds.Rows[0]["DematTransactions_SettlementNumberS"].ToString();
            // One settlement number can match several rows, so the row whose trimmed suffix equals
            // the stored type supplies the hidden id. If several rows match, the last one wins; if
            // none match, the hidden field keeps its value.
            DataTable dt_set = oDBEngine.GetDataTable(" master_settlements ", "Settlements_ID,Settlements_TypeSuffix", " Settlements_Number='" + SqlText(sett) + "' ");
            foreach (DataRow set in dt_set.Rows)
            {
                if (set["Settlements_TypeSuffix"].ToString().Trim() == ds.Rows[0]["DematTransactions_SettlementTypeS"].ToString().Trim())
                {
                    txtSettlementNo_hidden.Value = set["Settlements_ID"].ToString();
                }
            }
        }
        else
        {
            // Hides the row again on this path as well as in Page_Load.
            trSett.Visible = false;
        }
    }
    /// <summary>
    /// Doubles single quotes so the value can sit inside a quoted SQL literal, turning ab'c into
    /// ab''c; a null value stays null.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }
}
