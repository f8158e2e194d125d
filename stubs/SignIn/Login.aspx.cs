// Stand-in for the product's sign-in page (not in the first commit): takes a user id, reads that user's row and sets the
// Session keys the pages read. ExpireDate is the product's expiry date: this stand-in is a licence stand-in for it and always
// refuses, with a date that no trade passes.
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI.WebControls;

public class SignIn : System.Web.UI.Page
{
    protected TextBox txtUserId;
    protected Label lblMessage;

    protected void btnSignIn_Click(object sender, EventArgs e)
    {
        DataTable user = new DataTable();
        using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        {
            SqlCommand cmd = new SqlCommand("select * from tbl_master_user where user_id=@id", con);
            cmd.Parameters.AddWithValue("@id", txtUserId.Text.Trim());
            new SqlDataAdapter(cmd).Fill(user);
        }
        if (user.Rows.Count == 0)
        {
            lblMessage.Text = "No such user.";
            return;
        }
        DataRow row = user.Rows[0];
        Session["userid"] = row["user_id"].ToString();
        Session["LastCompany"] = row["user_company"].ToString();
        Session["LastFinYear"] = row["user_finyear"].ToString();
        Session["FinYearStart"] = Convert.ToDateTime(row["user_finyearstart"]).ToShortDateString();
        Session["FinYearEnd"] = Convert.ToDateTime(row["user_finyearend"]).ToShortDateString();
        Session["usersegid"] = row["user_segment"].ToString();
        Session["userlastsegment"] = row["user_lastsegment"].ToString();
        Session["ExchangeSegmentID"] = row["user_exchangesegmentid"].ToString();
        Session["LastSettNo"] = row["user_settno"].ToString();
        Session["LCKTRADE"] = Convert.ToDateTime(row["user_lcktrade"]).ToShortDateString();
        Session["ExpireDate"] = new DateTime(1900, 1, 1).ToShortDateString();
        Response.Redirect(Request.QueryString["ReturnUrl"] ?? "Login.aspx");
    }
}
