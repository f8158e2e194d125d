public partial class management_frmNsdlClients_JointHolders
{
    protected System.Web.UI.WebControls.TextBox memoSecondName;
    protected System.Web.UI.WebControls.TextBox memoSecondFatherHusbandName;
    protected System.Web.UI.WebControls.TextBox txtSecondPAN;
    protected System.Web.UI.WebControls.TextBox txtSecondMAPIN;
    protected System.Web.UI.WebControls.TextBox memoSecondEmail;
    protected System.Web.UI.WebControls.TextBox memoSecondMobile;
    protected System.Web.UI.WebControls.TextBox txtSecondSMS;
    protected System.Web.UI.WebControls.TextBox memoThirdName;
    protected System.Web.UI.WebControls.TextBox memoThirdFatherHusbandName;
    protected System.Web.UI.WebControls.TextBox txtThirdPAN;
    protected System.Web.UI.WebControls.TextBox txtThirdMAPIN;
    protected System.Web.UI.WebControls.TextBox memoThirdEmail;
    protected System.Web.UI.WebControls.TextBox memoThirdMobile;
    protected System.Web.UI.WebControls.TextBox txtThirdSMS;
}
