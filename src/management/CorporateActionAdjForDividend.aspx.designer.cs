public partial class management_CorporateActionAdjForDividend
{
    protected global::System.Web.UI.WebControls.TextBox txtAsset_hidden;
    protected global::DevExpress.Web.ASPxEditors.ASPxTextBox txtAdjFact;
    protected global::DevExpress.Web.ASPxEditors.ASPxDateEdit DtExDate;
    protected global::DevExpress.Web.ASPxEditors.ASPxComboBox dllGenerate;
}
