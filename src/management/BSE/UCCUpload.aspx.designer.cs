public partial class management_BSE_UCCUpload
{
    protected System.Web.UI.WebControls.RadioButton rdbSegAll;
    protected System.Web.UI.WebControls.RadioButton rdbSegSelected;
    protected System.Web.UI.HtmlControls.HtmlTableCell td_both;
    protected System.Web.UI.WebControls.RadioButton rdInstrumentAll;
    protected System.Web.UI.WebControls.RadioButton rdInstrumentSelected;
    protected DevExpress.Web.ASPxEditors.ASPxDateEdit txtAgreDate;
    protected DevExpress.Web.ASPxEditors.ASPxDateEdit txtFromDate;
    protected System.Web.UI.WebControls.TextBox txtSelectionID;
    protected System.Web.UI.HtmlControls.HtmlGenericControl litSegment;
    protected DevExpress.Web.ASPxEditors.ASPxComboBox cmbType;
    protected System.Web.UI.WebControls.TextBox txtBatch;
    protected System.Web.UI.WebControls.TextBox txtname;
    protected System.Web.UI.HtmlControls.HtmlTableCell tdDownload;
}
