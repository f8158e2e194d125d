/*
 * Lets the user view a product's descriptive fields and set its CTT and RMS fee flags to Y or N.
 * On first load BindTable fills the text boxes and hidden product ID from the id query string,
 * then BindFromDB reads the stored flags for that ID, so it must run second. btnSave_Click writes
 * both flags back and alerts the result.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class management_frmProductComEditDetails : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    #region Properties
    DBEngine oDBEngine = new DBEngine(System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"]);
    Converter objConverter = new Converter();
    #endregion
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            BindTable();
            BindFromDB();
            

        }

    }
    protected void BindTable()
    {
        // The id value is comma-separated: part 0 is the product ID kept in hdfldvalue and parts 1
        // to 5 fill the text boxes, so "7,A,B,C,D,E" stores 7 and shows A to E; fewer than six
        // parts throws.
        string url = Request.QueryString["id"].ToString();
        string[] pass = url.Split(',');
        txtAssetName.Text = pass[1];
        txtAssetGroup.Text = pass[2];
        txtInstrumentType.Text = pass[3];
        txtOptionType.Text = pass[4];
        txtExerciseStyle.Text = pass[5];
        ddlProductCtt.SelectedValue = "2";
        hdfldvalue.Value = pass[0];
    }

    protected void BindFromDB()
    {
        dt = new DataTable();
        oGenericMethod = new GenericMethod();
        // isnull turns a missing CTT into 'Yes' and a missing fee into 'Y'; since only an exact
        // "N" selects option 2, both defaults show as option 1.
        dt = oGenericMethod.GetDataTable("Master_Products", "isnull(Products_CTT,'Yes') as Products_CTT,isnull(Products_RMSFee,'Y') as Products_RMSFee", "Products_ID='" + hdfldvalue.Value.Replace("'", "''") + "'");
        if (dt.Rows.Count > 0)
        {
            string PcCtt = dt.Rows[0]["Products_CTT"].ToString();
            if (PcCtt == "N")
            {
                ddlProductCtt.SelectedValue = "2";
            }
            else
            {
                ddlProductCtt.SelectedValue = "1";
            }
            
            string RMsfee = dt.Rows[0]["Products_RMSFee"].ToString();
            if (RMsfee == "N")
            {
                ddlRMS.SelectedValue = "2";
            }
            else
            {
                ddlRMS.SelectedValue = "1";
            }
        }   
    }


    #region
    private GenericMethod oGenericMethod;
    private DataTable dt;
#endregion
    protected void btnSave_Click(object sender, EventArgs e)
    {
        oGenericMethod = new GenericMethod();
        int nCheck = 0;
        string ProductCtt = ddlProductCtt.SelectedItem.Text;
        string PrCtt = "";
               

        // Option "1" maps to 'Y' and anything else to 'N', so choosing 1 for CTT and 2 for RMS
        // builds "Products_CTT='Y' , Products_RMSFee='N'" as the update text.
        if (ddlProductCtt.SelectedValue.ToString() == "1")
        {
            PrCtt += "Products_CTT='Y'";
        }
        else
        {
            PrCtt += "Products_CTT='N'";
        }

        if (ddlRMS.SelectedValue.ToString() == "1")
        {
            PrCtt += " , Products_RMSFee='Y'";
        }
        else
        {
            PrCtt += " , Products_RMSFee='N'";
        }

        nCheck = oGenericMethod.Update_Table("Master_Products", PrCtt, "Products_ID='" + hdfldvalue.Value.Replace("'", "''") + "'");



        // A positive count from Update_Table is taken as success, which also closes the parent
        // page's editwin window.
        if (nCheck > 0)
            ScriptManager.RegisterStartupScript(this, typeof(Page), this.UniqueID, "alert('Record Updated Successfully');" + "parent.editwin.close();", true);
        else
            ScriptManager.RegisterStartupScript(this, typeof(Page), this.UniqueID, "alert('Record Updation Failed');", true);

    }
}
