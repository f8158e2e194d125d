/*
 * Runs a corporate-action dividend adjustment for one selected asset through a stored procedure
 * and shows the procedure's message to the user. The first GET checks page access, then defaults
 * the ex-date to today. The Generate button refuses to run until an asset is chosen. After that it
 * builds the procedure's parameters from session values (year, company, segment, settlement, user)
 * and the form's asset, adjustment factor, ex-date and generate type. The first cell of the result
 * is passed to the client-side RecordDisplay.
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

public partial class management_CorporateActionAdjForDividend : System.Web.UI.Page
{
    /// <summary>
    /// Holds the data returned by the last SPCall. It is reassigned on each call.
    /// </summary>
    DBEngine oDbEngine = new DBEngine(System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"]);
    Converter oconverter = new Converter();
    DataSet ds = new DataSet();

    protected void Page_PreInit(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            string strURL = HttpContext.Current.Request.Url.ToString();
            // Runs only on the first GET, so postbacks skip the access check.
            oDbEngine.Call_CheckPageaccessebility(strURL);
        }
    }
    
    protected void Page_Load(object sender, EventArgs e)
    {

        // Registered on every request, postbacks included, so the client-side Page_Load script
        // runs after each round trip.
        Page.ClientScript.RegisterStartupScript(this.GetType(), "pageload", "<script>Page_Load();</script>");

        if (!IsPostBack)
        {           
            DtExDate.EditFormatString = oconverter.GetDateFormat("Date");
            // The round trip through ToShortDateString drops the time of day, so the default
            // ex-date is today at midnight.
            DtExDate.Value = Convert.ToDateTime(DateTime.Now.ToShortDateString());

        }

    }

    protected void BtnGenerate_Click(object sender, EventArgs e)
    {
        // The asset id lives in a hidden text box. A blank or whitespace-only value blocks the
        // procedure call and shows a prompt.
        if (txtAsset_hidden.Text.ToString().Trim() != "")
        {
            SPCall();
        }
        else
        {
            ScriptManager.RegisterStartupScript(this, this.GetType(), "alertstatus", "RecordDisplay('Please Select Asset!');", true);
        }

    }

    private void SPCall()
    {
        // PName, PDataType and PValue are matched by position, so all three arrays must keep the
        // same order and length. Every parameter is sent with type "V".
        string[] PName = new string[11] { "FinYear", "Companyid", "Segment", "Settno", "SettType", "Assetid", "AdjustmentFactor", "ExDate", "ExchangeSegmentid", "CreatUser", "GenerateType" };
        string[] PDataType = new string[11] { "V", "V", "V", "V", "V", "V", "V", "V", "V","V","V" };
        // LastSettNo must have at least 8 characters, or Substring throws. The first 7 characters
        // become Settno and the 8th becomes SettType; for example, "ABCDEFGH" gives "ABCDEFG" and
        // "H".
        string[] PValue = new string[11] { HttpContext.Current.Session["LastFinYear"].ToString().Trim(), 
                                          HttpContext.Current.Session["LastCompany"].ToString().Trim(), 
                                          HttpContext.Current.Session["usersegid"].ToString().Trim(), 
                                          HttpContext.Current.Session["LastSettNo"].ToString().Trim().Substring(0,7),  
                                          HttpContext.Current.Session["LastSettNo"].ToString().Trim().Substring(7,1), 
                                          txtAsset_hidden.Text.ToString().Trim(),
                                          txtAdjFact.Value.ToString().Trim(),
                                          Convert.ToDateTime(DtExDate.Value).ToString("yyyy-MM-dd"),
                                          HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim(),
                                          HttpContext.Current.Session["userid"].ToString().Trim(),
                                          dllGenerate.SelectedItem.Value.ToString().Trim()
                                         };

        ds = SQLProcedures.SelectProcedureArrDS("[Process_CorporateActionAdjForDividend]", PName, PDataType, PValue);
        // Expects at least one table with one row. The procedure's first cell is placed directly
        // in a JavaScript string literal.
        ScriptManager.RegisterStartupScript(this, this.GetType(), "alertstatus", "RecordDisplay('" + ds.Tables[0].Rows[0][0].ToString().Trim() + "');", true);

    }
}
