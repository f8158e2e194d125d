/*
 * Runs a stored procedure on the default connection from parameter entries packed as
 * pipe-separated strings, or renders the same entries as exec text. Procedure_DataSet skips null
 * entries and converts each remaining one through Parameter. It then fills a DataSet with every
 * result set the procedure returns.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

/// <summary>
/// Runs a stored procedure from entries "name|type|size|value|direction".
/// </summary>
public class GenericStoreProcedure
{
    public enum ParamDBType
    {
        String,
        Varchar,
        VarChar,
        DateTime,
        Int
    }

    public enum ParamType
    {
        Input,
        In
    }

    public enum ParamDBNull
    {
        Null
    }

    public DataSet Procedure_DataSet(string[] entries, string procedure)
    {
        DataSet ds = new DataSet();
        using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        {
            SqlCommand cmd = new SqlCommand(procedure, con);
            cmd.CommandType = CommandType.StoredProcedure;
            // Zero removes the command timeout, so a long-running procedure is not cut off.
            cmd.CommandTimeout = 0;
            foreach (string entry in entries.Where(e => e != null))
                cmd.Parameters.Add(Parameter(entry));
            new SqlDataAdapter(cmd).Fill(ds);
        }
        return ds;
    }

    private static SqlParameter Parameter(string entry)
    {
        string[] parts = entry.Split('|');
        // The parts between the size and the last part are rejoined, so "N|VarChar|-1|a|b|In"
        // keeps the value "a|b".
        string value = string.Join("|", parts, 3, parts.Length - 4);
        // Only "DateTime" and "Int" are matched exactly; any other type name, such as "String",
        // becomes VarChar.
        SqlDbType type = parts[1] == "DateTime" ? SqlDbType.DateTime : parts[1] == "Int" ? SqlDbType.Int : SqlDbType.VarChar;
        SqlParameter parameter = new SqlParameter("@" + parts[0], type);
        int size;
        if (int.TryParse(parts[2], out size))
            parameter.Size = size;
        // A VarChar parameter keeps an empty value as an empty string. For Int and DateTime, an
        // empty value becomes DBNull and any other text is parsed, which throws if the text does
        // not parse.
        if (type == SqlDbType.VarChar)
            parameter.Value = value;
        else if (value == "")
            parameter.Value = DBNull.Value;
        else if (type == SqlDbType.Int)
            parameter.Value = Convert.ToInt32(value);
        else
            parameter.Value = Convert.ToDateTime(value);
        return parameter;
    }

    public string PrepareExecuteSpContent(string[] entries, string procedure)
    {
        return "exec " + procedure + " " + string.Join(",", entries.Where(e => e != null).Select(e =>
        {
            string[] parts = e.Split('|');
            // Every value is quoted as text with its apostrophes doubled, so the value it's gives
            // @N='it''s'.
            return "@" + parts[0] + "='" + string.Join("|", parts, 3, parts.Length - 4).Replace("'", "''") + "'";
        }));
    }
}
