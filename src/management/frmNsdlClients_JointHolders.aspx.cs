/*
 * Shows the second and third holder details of an NSDL client account on each page load. Page_Load
 * resets the shared parameter arrays, puts the account id from the Id query value into the first
 * slot, and passes the arrays to a stored procedure. When a row comes back, its name, father or
 * husband name, PAN, MAPIN, email, mobile and SMS flag columns fill the matching boxes; otherwise
 * the boxes keep their markup defaults.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data;
using BusinessLogicLayer;

public partial class management_frmNsdlClients_JointHolders : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// These are parallel arrays holding parameter name, type code and value, one stored procedure
    /// parameter per index, and this page sets only index 0.
    /// </summary>
    public string[] InputName = new string[20];
    public string[] InputType = new string[20];
    public string[] InputValue = new string[20];

    #region Page Load
    protected void Page_Load(object sender, EventArgs e)
    {
        ClearArr();
        InputName[0] = "ben_acc_id";
        InputType[0] = "V";
        // A missing Id query value throws here because ToString is called on null.
        InputValue[0] = Request.QueryString["Id"].ToString();

        // Runs on every request, postbacks included, so the boxes are reloaded from the database
        // each time.
        DataTable dt = SQLProcedures.SelectProcedureArr("sp_ShowNsdlClients_JointHolders", InputName, InputType, InputValue);
        if (dt.Rows.Count > 0)
        {
            // Only the first returned row is used.
            memoSecondName.Text = dt.Rows[0]["NsdlClients_BenSecondHolderName"].ToString();
            memoSecondFatherHusbandName.Text = dt.Rows[0]["NsdlClients_SecondHolderFatherHusbandName"].ToString();
            txtSecondPAN.Text = dt.Rows[0]["NsdlClients_SecondHolderPAN"].ToString();
            txtSecondMAPIN.Text = dt.Rows[0]["NsdlClients_SecondHolderMapin"].ToString();
            memoSecondEmail.Text = dt.Rows[0]["NsdlClients_SecondHolderEmail"].ToString();
            memoSecondMobile.Text = dt.Rows[0]["NsdlClients_SecondHolderMobile"].ToString();
            txtSecondSMS.Text = dt.Rows[0]["NsdlClients_SecondHolderSMSFlag"].ToString();

            memoThirdName.Text = dt.Rows[0]["NsdlClients_BenThirdHolderName"].ToString();
            memoThirdFatherHusbandName.Text = dt.Rows[0]["NsdlClients_ThirdHolderFatherHusbandName"].ToString();
            txtThirdPAN.Text = dt.Rows[0]["NsdlClients_ThirdHolderPAN"].ToString();
            txtThirdMAPIN.Text = dt.Rows[0]["NsdlClients_ThirdHolderMapin"].ToString();
            memoThirdEmail.Text = dt.Rows[0]["NsdlClients_ThirdHolderEmail"].ToString();
            memoThirdMobile.Text = dt.Rows[0]["NsdlClients_ThirdHolderMobile"].ToString();
            txtThirdSMS.Text = dt.Rows[0]["NsdlClients_ThirdHolderSMSFlag"].ToString();
        }
    }
    #endregion

    #region Functions
    /// <summary>
    /// Called before index 0 is filled so that earlier entries are set back to null before the
    /// procedure call.
    /// </summary>
    public void ClearArr()
    {
        Array.Clear(InputName, 0, InputName.Length - 1);
        Array.Clear(InputType, 0, InputType.Length - 1);
        Array.Clear(InputValue, 0, InputValue.Length - 1);
    }
    #endregion
}
