public partial class management_frmupdateissuecapitaliframe
{
    protected global::System.Web.UI.WebControls.FileUpload IXUpload;
    protected global::System.Web.UI.WebControls.FileUpload ffIXUpload;
    protected global::System.Web.UI.WebControls.Label lblMsgError;
}
