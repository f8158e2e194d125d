/*
 * Lists one exchange segment's settlements for the session's financial year in a grid, exports
 * that grid, and deletes a settlement through a grid callback. Page_Load rebuilds the grid's
 * select command from Session values and rebinds on every request. The callback handler rebinds
 * again after a delete, so a removed row disappears in the same round trip. A refused delete is
 * reported to the browser through the cpSameSettlement client property. Page access is checked
 * once, on the first request, before the page loads.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DevExpress.Web.Data;
using DevExpress.Data;
using DevExpress.Web.ASPxClasses;
using DevExpress.Web.ASPxGridView;
using DevExpress.Web.ASPxGridView.Export;
using DevExpress.Web.ASPxEditors;

public partial class management_SettlementCalendar : System.Web.UI.Page
{
    DBEngine oDBEngine = new DBEngine(string.Empty);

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
        // A missing userid only queues the client SignOff script. The rest of Page_Load still
        // runs, so the Session values used below must be present or ToString throws.
        if (HttpContext.Current.Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
        }
        Page.ClientScript.RegisterStartupScript(this.GetType(), "heightL", "<script>height();</script>");

        // Style 106 of SQL Server's convert gives day, abbreviated month name and year. The three
        // date columns therefore reach the grid as text of at most 12 characters and sort as text,
        // not as dates. The newest settlement IDs come first.
        CalendarDataSource.SelectCommand="select Settlements_ID,Settlements_Type,Settlements_Number,Settlements_TypeSuffix,convert(varchar(12),Settlements_StartDateTime,106) as Settlements_StartDateTime,convert(varchar(12),Settlements_EndDateTime,106) as Settlements_EndDateTime,convert (varchar(12),Settlements_DeliveryPayout,106) as Settlements_DeliveryPayout from Master_Settlements where Settlements_ExchangeSegmentID=" + Session["ExchangeSegmentID"].ToString() + "  and settlements_FinYear='"+Session["LastFinYear"].ToString()+"' order by Settlements_ID desc ";
        CalendarGrid.DataBind();

    }
    protected void cmbExport_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Item values 1 to 4 pick PDF, XLS, RTF and CSV. Any other number writes nothing, and a
        // non-numeric value makes int.Parse throw.
        int i = int.Parse(cmbExport.SelectedItem.Value.ToString());
        switch (i)
        {
            case 1:
                exporter.WritePdfToResponse(); break;
            case 2:
                exporter.WriteXlsToResponse(); break;
            case 3:
                exporter.WriteRtfToResponse(); break;
            case 4:
                exporter.WriteCsvToResponse(); break;
        }
    }

    protected void CalendarGrid_CustomCallback(object sender, DevExpress.Web.ASPxGridView.ASPxGridViewCustomCallbackEventArgs e)
    {
        // This is cleared on every callback, so the warning reaches the client only on the
        // callback that set it.
        CalendarGrid.JSProperties["cpSameSettlement"] = null;
        // Parameter "s" turns on the filter row, "All" drops any filter, and "Delete~<id>" removes
        // a settlement.
        if (e.Parameters == "s")
        {
            CalendarGrid.Settings.ShowFilterRow = true;
        }
        if (e.Parameters == "All")
        {
            CalendarGrid.FilterExpression = String.Empty;
        }

        if (e.Parameters.Split('~')[0] == "Delete")
        {
            string Exchange = Request.QueryString["requesttype"].ToString();
            long settlementId;
            // A non-numeric ID becomes "0", so the queries below run against ID 0 instead of
            // failing. For example, "Delete~42" gives "42" and "Delete~x" gives "0".
            string SettNo = long.TryParse(e.Parameters.Split('~')[1], out settlementId) ? settlementId.ToString() : "0";
            // CM and CMB check Trans_ExchangeTrades. Every other requesttype checks
            // Trans_ComExchangeTrades, with the same steps. A missing requesttype makes ToString
            // throw.
            if (Exchange == "CM" || Exchange == "CMB")
            {
                string[,] DependedRec = oDBEngine.GetFieldValue("Trans_ExchangeTrades,\r\n(Select Settlements_Number,Settlements_TypeSuffix From Master_Settlements Where Settlements_ID=" + SettNo + ") as T1\r\nWhere Settlements_Number=ExchangeTrades_SettlementNumber and \r\nSettlements_TypeSuffix=ExchangeTrades_SettlementType", "1", null, 1);
                // Only a first cell of "n" lets the delete go on. Any other result leaves the
                // settlement in place and sends no message.
                if (DependedRec[0,0] == "n")
                {
                    string[,] Settlement = oDBEngine.GetFieldValue("Master_Settlements", "Ltrim(Rtrim(Settlements_Number))+Ltrim(Rtrim(Settlements_TypeSuffix))", "Settlements_ID=" + SettNo, 1);
                    // The settlement is matched as trimmed number plus trimmed type suffix, so
                    // number "101 " and suffix " N" give "101N". The active one in
                    // Session["LastSettNo"] is never deleted.
                    if (Session["LastSettNo"].ToString().Trim() == Settlement[0, 0].Trim())
                    {
                        CalendarGrid.JSProperties["cpSameSettlement"] = "You Can Not Delete The Active Settlement!!!";
                    }
                    else
                    {
                        oDBEngine.DeleteValue("Master_Settlements", "Settlements_ID=" + SettNo + "");
                    }
                }
            }
            else
            {
                string[,] DependedRec = oDBEngine.GetFieldValue("Trans_ComExchangeTrades,\r\n(Select Settlements_Number,Settlements_TypeSuffix From Master_Settlements Where Settlements_ID=" + SettNo + ") as T1\r\nWhere Settlements_Number=ComExchangeTrades_SettlementNumber and \r\nSettlements_TypeSuffix=ComExchangeTrades_SettlementType", "1", null, 1);
                if (DependedRec[0, 0] == "n")
                {
                    string[,] Settlement = oDBEngine.GetFieldValue("Master_Settlements", "Ltrim(Rtrim(Settlements_Number))+Ltrim(Rtrim(Settlements_TypeSuffix))", "Settlements_ID=" + SettNo, 1);
                    if (Session["LastSettNo"].ToString() == Settlement[0, 0].Trim())
                    {
                        CalendarGrid.JSProperties["cpSameSettlement"] = "You Can Not Delete The Active Settlement!!!";
                    }
                    else
                    {
                        oDBEngine.DeleteValue("Master_Settlements", "Settlements_ID=" + SettNo + "");
                    }
                }
            }
        }
        // The sort is cleared and the grid rebound after every callback, whatever the parameter.
        CalendarGrid.ClearSort();
        CalendarGrid.DataBind();
}

    protected void CalendarGrid_CustomJSProperties(object sender, DevExpress.Web.ASPxGridView.ASPxGridViewClientJSPropertiesEventArgs e)
    { 
          // This is sent with the grid's client properties on each render or callback, so client
          // script can read cpEND as "2".
          e.Properties["cpEND"] = "2";
    }
    protected void CalendarGrid_RowDeleting(object sender, DevExpress.Web.Data.ASPxDataDeletingEventArgs e)
    {
    
    }
    protected void CalendarGrid_RowCommand(object sender, DevExpress.Web.ASPxGridView.ASPxGridViewRowCommandEventArgs e)
    {
    
    }
}
