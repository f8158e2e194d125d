/*
 * Lists commodity products in a grid and lets one record's cycle and delivery mode be edited
 * through a callback panel. Every load, callbacks included, reassigns the data source query and
 * rebinds the grid. The grid callback rebinds again after adjusting its filter settings. The panel
 * callback takes a tilde-separated command. Edit loads a row and keeps its series id in a hidden
 * field, and a later Save updates the row named by that field, so Edit must come before Save.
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
using DevExpress.Web.ASPxGridView;
using System.Data.SqlClient; 
using DevExpress.Web.ASPxClasses;
using System.Web.SessionState;
using DevExpress.Data;
public partial class management_frmProductCommodity_iframe : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState 
{
    DBEngine oDBEngine = new DBEngine(ConfigurationManager.AppSettings["DBConnectionDefault"]);
    Converter objConverter = new Converter();

    protected void Page_Load(object sender, EventArgs e)
    {

        
        ScriptManager.RegisterStartupScript(Page, this.GetType(), "JSct", "height();", true);
        FillGridData();


    }
    public void FillGridData()
    {

        // A null delivery mode is shown as 'B'. Rows join on Commodity_ProductID = Products_ID and
        // are ordered newest series id first.
        sqlCommodity.SelectCommand = @"select Commodity_ProductSeriesID,Products_Name,Commodity_TickerCode,Commodity_TickerSymbol,Commodity_Cycle,isnull(Commodity_DeliveryMode,'B')as Commodity_DeliveryMode From Master_Products ,Master_Commodity Where Products_ProductTypeID=10 and Commodity_ExchangeSegmentID=14 AND Commodity_ProductID=Products_ID Order By Commodity_ProductSeriesID Desc";

        this.gridCommodities.DataBind();
    }

    protected void cmbExport_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Values 1 to 4 choose PDF, XLS, RTF or CSV; any other number does nothing, and a
        // non-numeric value makes int.Parse throw.
        int indexValue = int.Parse(cmbExport.SelectedItem.Value.ToString());

        switch (indexValue)
        {
            case 1:
                exporter.WritePdfToResponse();
                break;
            case 2:
                exporter.WriteXlsToResponse();
                break;
            case 3:
                exporter.WriteRtfToResponse();
                break;
            case 4:
                exporter.WriteCsvToResponse();
                break;
        }

    }


    protected void gridCommodities_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        // "s" turns on the filter row and "All" clears the current filter; any other parameter
        // only rebinds.
        if (e.Parameters == "s")
        {
            gridCommodities.Settings.ShowFilterRow = true;
        }
        if (e.Parameters == "All")
        {
            gridCommodities.FilterExpression = string.Empty;
        }
        FillGridData();
    }


    protected void gridCommodities_CustomJSProperties(object sender, ASPxGridViewClientJSPropertiesEventArgs e)
    {
        // The client always receives the fixed string "error" in cpheight.
        e.Properties["cpheight"] = "error";

    }
    protected void ASPxCallbackPanel1_Callback(object source, DevExpress.Web.ASPxClasses.CallbackEventArgsBase e)
    {
        DataTable dt = new DataTable();
        // The parameter has the form "Command~id", e.g. "Edit~42" splits into "Edit" and "42";
        // Edit needs the second part.
        string[] strSplitFrontEnd = e.Parameter.Split('~');

        if (strSplitFrontEnd[0] == "Edit")
        {

            
            // Single quotes in the id are doubled before it is placed in the filter text.
            dt = oDBEngine.GetDataTable("Master_Commodity", "Commodity_ProductSeriesID,Commodity_TickerSymbol,Commodity_Cycle,isnull(Commodity_DeliveryMode,'B')as Commodity_DeliveryMode", "Commodity_ProductSeriesID='" + strSplitFrontEnd[1].Replace("'", "''") + "'");
            // When no row matches, the editors and the hidden id keep their previous values.
            if (dt.Rows.Count > 0)
            {

                txtCycle.Text = dt.Rows[0]["Commodity_Cycle"].ToString();
                ddlDeliveryMode.Text = dt.Rows[0]["Commodity_DeliveryMode"].ToString();
              
                hdnID.Value = strSplitFrontEnd[1].ToString();

            }

        }
        else if (strSplitFrontEnd[0] == "Save")
        {
            // Nothing is saved unless an earlier Edit has put an id into the hidden field.
            if (hdnID.Value != "")
            {
                oDBEngine.SetFieldValue("Master_Commodity", "Commodity_Cycle='" + txtCycle.Text.Replace("'", "''") + "',Commodity_DeliveryMode='" + ddlDeliveryMode.SelectedItem.Value.Replace("'", "''") + "'", "Commodity_ProductSeriesID='" + hdnID.Value.Replace("'", "''") + "'");

            }
        }
    }
}
