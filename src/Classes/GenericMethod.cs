/*
 * Collects page helpers: a start-up access check, calls to scalar SQL functions with bound
 * parameters, table reads and updates handed to DBEngine on the default connection, and file
 * output. The file helpers pass every path through MapPath. The DataTable writers turn rows into
 * text through Lines before the string WriteFile writes it.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;

/// <summary>
/// Helpers the pages share: page start, global settings, tables and files.
/// </summary>
public class GenericMethod
{
    public enum WhichCall
    {
        CodesFromDataBase
    }

    /// <summary>
    /// Only the session access check runs; call and codes do not change what happens.
    /// </summary>
    public void PageInitializer(WhichCall call, string[] codes)
    {
        new DBEngine(null).Call_CheckPageaccessebility(HttpContext.Current.Request.Url.ToString());
    }

    #region Database
    public int CallGeneric_ScalerFunction_Int(string function, string arguments)
    {
        // A SQL NULL result comes back as DBNull, which Convert.ToInt32 cannot convert, so this
        // throws; the string variant turns it into an empty string.
        return Convert.ToInt32(ScalerFunction(function, arguments));
    }

    public string CallGeneric_ScalerFunction_String(string function, string arguments)
    {
        return Convert.ToString(ScalerFunction(function, arguments));
    }

    private object ScalerFunction(string function, string arguments)
    {
        // Each '~'-separated piece becomes one string parameter, so ("dbo.f", "12~abc") runs
        // "select dbo.f(@a0, @a1)" with @a0 = "12" and @a1 = "abc". An empty arguments string
        // still passes one empty parameter.
        string[] values = arguments.Split('~');
        using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        {
            SqlCommand cmd = new SqlCommand("select " + function + "(" + string.Join(", ", values.Select((v, i) => "@a" + i)) + ")", con);
            for (int i = 0; i < values.Length; i++)
                cmd.Parameters.AddWithValue("@a" + i, values[i]);
            con.Open();
            return cmd.ExecuteScalar();
        }
    }

    public DataTable GetDataTable(string table, string fields, string where)
    {
        return new DBEngine(null).GetDataTable(table, fields, where);
    }

    public int Update_Table(string table, string set, string where)
    {
        return new DBEngine(null).SetFieldValue(table, set, where);
    }

    public bool isObjNull(string kind, DataSet ds, int tables)
    {
        // The kind argument is ignored, and only the first table's row count is checked.
        return ds == null || ds.Tables.Count < tables || ds.Tables[0].Rows.Count == 0;
    }
    #endregion

    #region Files (paths like "../ExportFiles/..." are relative to the page)
    private static string MapPath(string path)
    {
        // Only paths starting with "." or "~" are mapped, and only during a request; any other
        // path is used as a disk path as given.
        return HttpContext.Current != null && (path.StartsWith(".") || path.StartsWith("~")) ? HttpContext.Current.Server.MapPath(path) : path;
    }

    public bool WriteFile(string text, string path, bool append)
    {
        // With append false the file is overwritten. The folder must already exist, which
        // IsDirectoryExist with create set to true can ensure.
        using (StreamWriter writer = new StreamWriter(MapPath(path), append))
        {
            writer.Write(text);
        }
        return true;
    }

    public bool WriteFile(DataTable dt, string path, bool append)
    {
        return WriteFile(Lines(dt, ",", false), path, append);
    }

    public bool WriteFile(DataTable dt, string path, string separator, bool header)
    {
        return WriteFile(Lines(dt, separator, header), path, false);
    }

    private static string Lines(DataTable dt, string separator, bool header)
    {
        StringBuilder text = new StringBuilder();
        if (header)
            text.Append(string.Join(separator, dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName)) + "\r\n");
        foreach (DataRow row in dt.Rows)
            text.Append(string.Join(separator, row.ItemArray) + "\r\n");
        return text.ToString();
    }

    public bool IsDirectoryExist(string path, bool create)
    {
        path = MapPath(path);
        if (create && !Directory.Exists(path))
            Directory.CreateDirectory(path);
        return Directory.Exists(path);
    }

    public void DeleteExistingFile(string path)
    {
        // File.Delete does nothing when the file is absent, so this can run before each export.
        File.Delete(MapPath(path));
    }
    #endregion
}
