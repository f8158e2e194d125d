using System;
using System.Collections.Generic;
using System.Data;

/// <summary>
/// Runs a stored procedure from parallel arrays of names, types ("V" varchar, "I" int, "D" date) and values;
/// only the entries whose name is set are passed.
/// </summary>
public static class SQLProcedures
{
    public static DataTable SelectProcedureArr(string procedure, string[] names, string[] types, string[] values)
    {
        DataSet ds = SelectProcedureArrDS(procedure, names, types, values);
        return ds.Tables.Count > 0 ? ds.Tables[0] : new DataTable();
    }

    public static DataSet SelectProcedureArrDS(string procedure, string[] names, string[] types, string[] values)
    {
        List<string> entries = new List<string>();
        for (int i = 0; i < names.Length; i++)
            if (names[i] != null)
                entries.Add(names[i] + "|" + (types[i] == "I" ? "Int" : types[i] == "D" ? "DateTime" : "VarChar") + "|-1|" + values[i] + "|In");
        return new GenericStoreProcedure().Procedure_DataSet(entries.ToArray(), procedure);
    }
}
