/*
 * ProcessRequest looks up the SQL for the requested search name. It binds @q, plus whichever
 * session parameters AddSessionValue finds named in that SQL, and then streams the rows back. An
 * unknown or missing name ends with an empty text/plain response. The only shared state is the
 * static, read-only query table.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;

/// <summary>
/// Answers the pages' search-as-you-type lists (Search.ashx?search=NAME&amp;q=TEXT): one parameterised
/// query per search name, each giving id and text; one line "id|text" per row.
/// The queries may name @q (the text typed, with % around it) and the session's @company, @segment,
/// @exchangesegment and @finyear.
/// </summary>
public class SearchHandler : IHttpHandler, IRequiresSessionState
{
    /// <summary>
    /// Each query must return the id as its first column and the display text as its second,
    /// because ProcessRequest reads row[0] and row[1]. SearchDPAccounts packs four account fields
    /// into its id joined by '~', using an empty string for a null CMBPID.
    /// </summary>
    static readonly Dictionary<string, string> Searches = new Dictionary<string, string>
    {
        { "SearchExchangeClients", "select c.cnt_internalId, concat_ws(' ', c.cnt_firstName, c.cnt_middleName, c.cnt_lastName) || ' [' || coalesce(c.cnt_UCC, '') || ']' from tbl_master_contact c where concat_ws(' ', c.cnt_firstName, c.cnt_middleName, c.cnt_lastName) || ' [' || coalesce(c.cnt_UCC, '') || ']' ilike @q and exists (select 1 from tbl_master_contactexchange x, tbl_master_companyExchange e, tbl_master_Exchange h where x.crg_cntID = c.cnt_internalId and e.exch_internalId = cast(@segment as int) and e.exch_compId = @company and h.exh_cntId = e.exch_exchId and x.crg_exchange = h.exh_shortName || ' - ' || e.exch_segmentId) order by 2 limit 20" },
        { "SearchByCustomerCL", "select c.cnt_internalId, concat_ws(' ', c.cnt_firstName, c.cnt_middleName, c.cnt_lastName) || ' [' || coalesce(c.cnt_UCC, '') || ']' from tbl_master_contact c where concat_ws(' ', c.cnt_firstName, c.cnt_middleName, c.cnt_lastName) || ' [' || coalesce(c.cnt_UCC, '') || ']' ilike @q order by 2 limit 20" },
        { "SearchProdISINNumber", "select distinct Equity_ISIN, Equity_ISIN from Master_Equity where Equity_ISIN ilike @q order by 1 limit 20" },
        { "SearchBySettlement", "select Settlements_ID, Settlements_Number || '[' || Settlements_TypeSuffix || ']' from Master_Settlements where Settlements_ExchangeSegmentID = cast(@exchangesegment as int) and Settlements_Number || Settlements_TypeSuffix ilike @q order by Settlements_Number desc limit 20" },
        { "SearchEquityTicker", "select Equity_SeriesID, Equity_TickerSymbol || ' [' || Equity_Series || ']' from Master_Equity where Equity_TickerSymbol ilike @q order by 2 limit 20" },
        { "SearchDPAccounts", "select DPAccounts_ID || '~' || DPAccounts_DPID || '~' || DPAccounts_ClientID || '~' || coalesce(DPAccounts_CMBPID, ''), DPAccounts_ShortName || ' [' || DPAccounts_DPID || DPAccounts_ClientID || ']' from Master_DPAccounts where DPAccounts_CompanyID = @company and DPAccounts_ShortName || DPAccounts_DPID || DPAccounts_ClientID ilike @q order by 2 limit 20" },
        { "SearchBankName", "select bnk_bankName, bnk_bankName || ' - ' || coalesce(bnk_branchName, '') from tbl_master_Bank where bnk_bankName ilike @q order by 2 limit 20" },
    };

    public bool IsReusable
    {
        // One instance may serve many requests; it holds no per-request fields, only the static
        // query table.
        get { return true; }
    }

    public void ProcessRequest(HttpContext context)
    {
        // This is set before the lookup, so an unknown search still answers with an empty
        // text/plain body.
        context.Response.ContentType = "text/plain";
        string sql;
        if (!Searches.TryGetValue(context.Request.QueryString["search"] ?? "", out sql))
            return;
        using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        {
            SqlCommand cmd = new SqlCommand(sql, con);
            // A missing q gives "%%", which matches every row up to each query's limit. Any % or _
            // the user types acts as a wildcard.
            cmd.Parameters.AddWithValue("@q", "%" + context.Request.QueryString["q"] + "%");
            AddSessionValue(cmd, context, "@company", "LastCompany");
            AddSessionValue(cmd, context, "@segment", "usersegid");
            AddSessionValue(cmd, context, "@exchangesegment", "ExchangeSegmentID");
            AddSessionValue(cmd, context, "@finyear", "LastFinYear");
            DataTable dt = new DataTable();
            new SqlDataAdapter(cmd).Fill(dt);
            foreach (DataRow row in dt.Rows)
                context.Response.Write(row[0] + "|" + HttpUtility.HtmlEncode(row[1].ToString()) + "\n");
        }
    }

    void AddSessionValue(SqlCommand cmd, HttpContext context, string name, string key)
    {
        // The name is searched for in the SQL without regard to case, so a query only gets the
        // parameters it names. A missing session key binds an empty string.
        if (cmd.CommandText.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0)
            cmd.Parameters.AddWithValue(name, Convert.ToString(context.Session[key]));
    }
}
