public partial class management_frmProductComEditDetails
{
    protected global::System.Web.UI.WebControls.TextBox txtAssetName;
    protected global::System.Web.UI.WebControls.TextBox txtAssetGroup;
    protected global::System.Web.UI.WebControls.TextBox txtInstrumentType;
    protected global::System.Web.UI.WebControls.TextBox txtOptionType;
    protected global::System.Web.UI.WebControls.TextBox txtExerciseStyle;
    protected global::System.Web.UI.WebControls.DropDownList ddlProductCtt;
    protected global::System.Web.UI.WebControls.DropDownList ddlRMS;
    protected global::System.Web.UI.WebControls.HiddenField hdfldvalue;
    protected global::System.Web.UI.WebControls.Button btnSave;
}
