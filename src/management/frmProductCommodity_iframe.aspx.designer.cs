public partial class management_frmProductCommodity_iframe
{
    protected global::DevExpress.Web.ASPxEditors.ASPxComboBox cmbExport;
    protected global::System.Web.UI.WebControls.SqlDataSource sqlCommodity;
    protected global::DevExpress.Web.ASPxGridView.ASPxGridView gridCommodities;
    protected global::DevExpress.Web.ASPxGridView.Export.ASPxGridViewExporter exporter;
    protected global::DevExpress.Web.ASPxCallbackPanel.ASPxCallbackPanel ASPxCallbackPanel1;
    protected global::System.Web.UI.WebControls.TextBox txtCycle;
    protected global::System.Web.UI.WebControls.DropDownList ddlDeliveryMode;
    protected global::System.Web.UI.WebControls.HiddenField hdnID;
}
