/*
 * Runs a corporate-action adjustment for one selected asset and reports the outcome to the user.
 * On first load the ex-date editor gets the configured date format and today's date. The generate
 * button first checks that an asset was chosen. It then fills three parallel eleven-slot arrays
 * from session values and form inputs and passes them to the stored procedure
 * Process_CorporateActionAdjChangeBonusSplit. The first cell of the procedure's first result table
 * is shown through the client-side RecordDisplay script.
 */
using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DevExpress.Web.Data;
using DevExpress.Web.ASPxEditors;
using System.Data.SqlClient;
public partial class management_CorporateActionAdjChangeBonusSplit : System.Web.UI.Page
{
    DBEngine oDbEngine = new DBEngine(ConfigurationManager.AppSettings["DBConnectionDefault"]);
    Converter oconverter = new Converter();
    DataSet ds = new DataSet();
    protected void Page_PreInit(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            string pagename = System.Web.HttpContext.Current.Request.Url.ToString();

            oDbEngine.Call_CheckPageaccessebility(pagename);
        }
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        // This is registered on every request, postbacks included, so the client Page_Load
        // function runs after each round trip.
        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "pageload", "<script>Page_Load();</script>");
        if (!IsPostBack)
        {
            DtExDate.EditFormatString = oconverter.GetDateFormat("Date");
            // Converting through ToShortDateString and back drops the time of day, so the editor
            // starts at midnight of the current date.
            DtExDate.Value = Convert.ToDateTime(System.DateTime.Now.ToShortDateString());
        }


    }

    protected void BtnGenerate_Click(object sender, EventArgs e)
    {
        // The hidden asset field holds the asset id; an empty or all-whitespace value shows a
        // prompt instead of calling the procedure.
        if (txtAsset_hidden.Text.ToString().Trim() != "")
        {
            SPCall();        
        }        
        else {

            ScriptManager.RegisterStartupScript(this, this.GetType(), "alertstatus", "RecordDisplay('Please Select Asset!');", true);
        }

    }

    private void SPCall()
    {
        # region procedure
        // Index i in the names, types and values arrays describes the same parameter, so adding a
        // parameter means growing all three sizes and filling the same slot in each.
        String[] ProcedureParaNames = new String[11];
        String[] ProcedureParaTypes = new String[11];
        String[] ProcedurePara = new String[11];
                    
        ProcedureParaNames[0] = "FinYear";
        ProcedureParaNames[1] = "Companyid";
        ProcedureParaNames[2] = "Segment";
        ProcedureParaNames[3] = "Settno";
        ProcedureParaNames[4] = "SettType";
        ProcedureParaNames[5] = "Assetid";
        ProcedureParaNames[6] = "AdjustmentFactor";
        ProcedureParaNames[7] = "ExDate";
        ProcedureParaNames[8] = "ExchangeSegmentid";
        ProcedureParaNames[9] = "CreatUser";
        ProcedureParaNames[10] = "GenerateType";


        ProcedureParaTypes[0] = "V";
        ProcedureParaTypes[1] = "V";
        ProcedureParaTypes[2] = "V";
        ProcedureParaTypes[3] = "V";
        ProcedureParaTypes[4] = "V";
        ProcedureParaTypes[5] = "V";
        ProcedureParaTypes[6] = "V";
        ProcedureParaTypes[7] = "V";
        ProcedureParaTypes[8] = "V";
        ProcedureParaTypes[9] = "V";
        ProcedureParaTypes[10] = "V";

        ProcedurePara[0] = Session["LastFinYear"].ToString().Trim();
        ProcedurePara[1] = Session["LastCompany"].ToString().Trim();
        ProcedurePara[2] = Session["usersegid"].ToString().Trim();
        // LastSettNo packs two values: the first seven characters are the settlement number and
        // the eighth is the settlement type, e.g. "ABCDEFGH" gives "ABCDEFG" here and "H" below. A
        // value shorter than eight characters makes Substring throw.
        ProcedurePara[3] = Session["LastSettNo"].ToString().Trim().Substring(0, 7);
        ProcedurePara[4] = Session["LastSettNo"].ToString().Trim().Substring(7, 1);
        ProcedurePara[5] = txtAsset_hidden.Text.ToString().Trim();
        ProcedurePara[6] = txtAdjFact.Value.ToString().Trim();
        // The date is sent as yyyy-MM-dd regardless of the editor's display format.
        ProcedurePara[7] = Convert.ToDateTime(DtExDate.Value).ToString("yyyy-MM-dd");
        ProcedurePara[8] = Session["ExchangeSegmentID"].ToString().Trim();
        ProcedurePara[9] = Session["userid"].ToString().Trim();
        ProcedurePara[10] = dllGenerate.SelectedItem.Value.ToString().Trim();
        #endregion
                    
        ds = SQLProcedures.SelectProcedureArrDS("[Process_CorporateActionAdjChangeBonusSplit]", ProcedureParaNames, ProcedureParaTypes, ProcedurePara);

        // This reads row 0, column 0 of table 0, so the procedure must return at least one table
        // with at least one row.
        ScriptManager.RegisterStartupScript(this, this.GetType(), "alertstatus", "RecordDisplay('" + ds.Tables[0].Rows[0][0].ToString().Trim() + "');", true);
                  
    }
   
   
}
