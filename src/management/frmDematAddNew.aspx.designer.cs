public partial class management_frmDematAddNew
{
    protected System.Web.UI.WebControls.TextBox txtClient;
    protected System.Web.UI.HtmlControls.HtmlInputHidden txtClient_hidden;
    protected System.Web.UI.WebControls.TextBox txtScrip;
    protected System.Web.UI.HtmlControls.HtmlInputHidden txtScrip_hidden;
    protected System.Web.UI.WebControls.TextBox txtISIN;
    protected System.Web.UI.HtmlControls.HtmlInputHidden txtISIN_hidden;
    protected System.Web.UI.WebControls.TextBox txtSettlementNo;
    protected System.Web.UI.HtmlControls.HtmlInputHidden txtSettlementNo_hidden;
    protected System.Web.UI.HtmlControls.HtmlTableRow trSett;
    protected System.Web.UI.WebControls.TextBox txtQuantity;
    protected System.Web.UI.WebControls.TextBox TxtRemarks;
}
