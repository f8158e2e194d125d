public partial class management_TradechangeCLD
{
    protected global::DevExpress.Web.ASPxEditors.ASPxDateEdit dtFor;
    protected global::System.Web.UI.WebControls.TextBox txtname;
}
