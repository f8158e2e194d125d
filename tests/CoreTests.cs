/*
 * Checks two rules of Site.dll's data-access classes by reflection, against the database that
 * Site.Sql writes to. Call loads a type by name from the assembly under Site.Root and builds a
 * fresh instance on each call: DBEngine gets one empty-string argument and any other type gets
 * none. It then invokes a public method by name. Each test first seeds its row or function through
 * Site.Sql, then checks only what the call returns.
 */
using System;
using System.Data;
using System.IO;
using System.Reflection;
using Xunit;

/// <summary>
/// Rules of the project's data-access classes (in src/bin/Site.dll) that the pages rest on.
/// </summary>
public class CoreTests
{
    static readonly Assembly SiteDll = Assembly.LoadFrom(Path.Combine(Site.Root, "src", "bin", "Site.dll"));

    static object Call(string type, string method, params object[] args)
    {
        // GetMethod with a name alone throws AmbiguousMatchException if the type overloads that
        // name.
        object target = Activator.CreateInstance(SiteDll.GetType(type), type == "DBEngine" ? new object[] { "" } : new object[0]);
        return target.GetType().GetMethod(method).Invoke(target, args);
    }

    [Fact]
    public void FieldValueIsNWhenNoRowMatches()
    {
        // Deleting first keeps the seed repeatable, so there is exactly one CORE_TEST row even
        // after a failed run.
        Site.Sql("delete from config_globalsettings where GlobalSettings_Name = 'CORE_TEST'; insert into config_globalsettings (GlobalSettings_SegmentID, GlobalSettings_Name, GlobalSettings_Value) values (990, 'CORE_TEST', 7)");
        string[,] none = (string[,])Call("DBEngine", "GetFieldValue", "config_globalsettings", "GlobalSettings_Value", "GlobalSettings_Name = 'CORE_NONE'", 1);
        string[,] one = (string[,])Call("DBEngine", "GetFieldValue", "config_globalsettings", "GlobalSettings_Value", "GlobalSettings_Name = 'CORE_TEST'", 1);
        Assert.Equal("n", none[0, 0]);
        Assert.Equal("7", one[0, 0]);
    }

    [Fact]
    public void ProcedureEntriesBecomeTypedArgumentsAndCursorsBecomeTables()
    {
        Site.Sql(@"create or replace function core_test_proc(d date, n int, s varchar) returns setof refcursor language plpgsql as $$
            declare a refcursor := 'core_a'; b refcursor := 'core_b';
            begin open a for select d + n as later; return next a; open b for select s as said union all select 'second'; return next b; end $$");
        // Entries are pipe-separated into five fields, and the array ends with a null entry. The
        // date 2026-04-01 plus n = 3 gives the 2026-04-04 checked below. The value it's, with its
        // quote, must come back unchanged, and the bracketed name must still reach core_test_proc.
        DataSet ds = (DataSet)Call("GenericStoreProcedure", "Procedure_DataSet", new[] { "d|DateTime|20|2026-04-01|Input", "n|Int|Null|3|In", "s|VarChar|10|it's|In", null }, "[core_test_proc]");
        // The function returns one refcursor per opened query, so its two cursors must give two
        // tables in the same order.
        Assert.Equal(2, ds.Tables.Count);
        Assert.Equal(new DateTime(2026, 4, 4), ds.Tables[0].Rows[0]["later"]);
        Assert.Equal(new object[] { "it's", "second" }, new[] { ds.Tables[1].Rows[0][0], ds.Tables[1].Rows[1][0] });
    }
}
