/*
 * Runs SQL Server statements built by string concatenation, opening a fresh connection for each
 * call on a connection string fixed at construction. Reads all go through GetDataTable(string),
 * which the table/fields/where overload, GetFieldValue and GetDate build on. Writes all go through
 * Execute, which the insert, update and delete helpers use. Call_CheckPageaccessebility reads the
 * current web session instead of the database.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Web;

/// <summary>
/// The pages' plain database access: string-built statements over the connection string given
/// (empty means appSettings DBConnectionDefault).
/// </summary>
public class DBEngine
{
    private readonly string connectionString;

    public DBEngine(string connection)
    {
        connectionString = string.IsNullOrEmpty(connection) ? ConfigurationManager.AppSettings["DBConnectionDefault"] : connection;
    }

    #region Reading
    public DataTable GetDataTable(string sql)
    {
        DataTable dt = new DataTable();
        using (SqlConnection con = new SqlConnection(connectionString))
        {
            // Fill opens and closes the connection itself, so no Open call is needed here.
            new SqlDataAdapter(sql, con).Fill(dt);
        }
        return dt;
    }

    public DataTable GetDataTable(string table, string fields, string where)
    {
        // The where clause is dropped when it is null or empty, so ("T", "a,b", null) gives
        // "select a,b from T".
        return GetDataTable("select " + fields + " from " + table + (string.IsNullOrEmpty(where) ? "" : " where " + where));
    }

    public string[,] GetFieldValue(string table, string fields, string where, int count)
    {
        DataTable dt = GetDataTable(table, fields, where);
        if (dt.Rows.Count == 0)
            return new string[,] { { "n" } };
        string[,] values = new string[dt.Rows.Count, count];
        for (int i = 0; i < dt.Rows.Count; i++)
            for (int j = 0; j < count; j++)
                values[i, j] = dt.Rows[i][j].ToString();
        return values;
    }

    public DateTime GetDate()
    {
        // Reads the database server's clock, not the web server's.
        return (DateTime)GetDataTable("select getdate()").Rows[0][0];
    }
    #endregion

    #region Writing
    public int Execute(string sql)
    {
        using (SqlConnection con = new SqlConnection(connectionString))
        {
            con.Open();
            return new SqlCommand(sql, con).ExecuteNonQuery();
        }
    }

    public int InsurtFieldValue(string table, string fields, string values)
    {
        return Execute("insert into " + table + " (" + fields + ") values (" + values + ")");
    }

    public int SetFieldValue(string table, string set, string where)
    {
        // The where text is appended unconditionally, so it must be non-empty to form a statement;
        // the same holds for DeleteValue.
        return Execute("update " + table + " set " + set + " where " + where);
    }

    public int DeleteValue(string table, string where)
    {
        return Execute("delete from " + table + " where " + where);
    }
    #endregion

    public void Call_CheckPageaccessebility(string url)
    {
        // Only a missing session userid triggers the redirect to the login page; the url argument
        // is not consulted.
        if (HttpContext.Current.Session["userid"] == null)
            HttpContext.Current.Response.Redirect("/Login.aspx");
    }
}
