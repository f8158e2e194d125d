// Stand-in for SQL Server's client over PostgreSQL: rewrites the T-SQL forms PostgreSQL cannot parse.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text.RegularExpressions;

namespace System.Data.SqlClient
{
    static class TSql
    {
        /// <summary>
        /// Only styles 101, 103 and 106 get a date format in this stub; SQL Server's CONVERT
        /// accepts many more style codes, and here any other style falls through to a plain cast
        /// that drops it.
        /// </summary>
        static readonly Dictionary<string, string> Styles = new Dictionary<string, string> { { "101", "MM/DD/YYYY" }, { "103", "DD/MM/YYYY" }, { "106", "DD Mon YYYY" } };

        public static string Rewrite(string sql)
        {
            List<string> literals = new List<string>();
            string s = Regex.Replace(sql, "'(?:[^']|'')*'", m => { literals.Add(m.Value); return "\u0001" + (literals.Count - 1) + "\u0002"; });
            s = Regex.Replace(s, @"\[([^\]]+)\]", m => Regex.IsMatch(m.Groups[1].Value, @"^\w+$") ? m.Groups[1].Value : "\"" + m.Groups[1].Value + "\"");
            s = Converts(s);
            s = Tops(s);
            return Regex.Replace(s, "\u0001(\\d+)\u0002", m => literals[int.Parse(m.Groups[1].Value)]);
        }

        #region CONVERT(type, expr[, style]) and TOP n
        static string Converts(string s)
        {
            MatchCollection found;
            while ((found = Regex.Matches(s, @"\bconvert\s*\(", RegexOptions.IgnoreCase)).Count > 0)
            {
                Match m = found[found.Count - 1];
                List<string> args = new List<string>();
                int depth = 0, start = m.Index + m.Length, j = start;
                for (; depth >= 0; j++)
                {
                    if (s[j] == '(')
                        depth++;
                    else if (s[j] == ')')
                        depth--;
                    if (depth < 0 || (s[j] == ',' && depth == 0))
                    {
                        args.Add(s.Substring(start, j - start).Trim());
                        start = j + 1;
                    }
                }
                string type = Regex.Replace(args[0], "^n(?=(var)?char)", "", RegexOptions.IgnoreCase), style, result;
                if (args.Count > 2 && Styles.TryGetValue(args[2], out style) && Regex.IsMatch(type, "^(var)?char", RegexOptions.IgnoreCase))
                    result = args[1].StartsWith("\u0001") ? args[1] : "to_char(" + args[1] + ", '" + style + "')";
                else
                    result = "cast(" + args[1] + " as " + type + ")";
                s = s.Substring(0, m.Index) + result + s.Substring(j);
            }
            return s;
        }

        static string Tops(string s)
        {
            Match m;
            while ((m = Regex.Match(s, @"\btop\s*(?:\((\d+)\)|(\d+)\b)", RegexOptions.IgnoreCase)).Success)
            {
                int depth = 0, j = m.Index + m.Length;
                for (; j < s.Length && depth >= 0 && !(s[j] == ';' && depth == 0); j++)
                    depth += s[j] == '(' ? 1 : s[j] == ')' ? -1 : 0;
                if (depth < 0)
                    j--;
                s = s.Insert(j, " limit " + m.Groups[1].Value + m.Groups[2].Value + " ").Remove(m.Index, m.Length);
            }
            return s;
        }
        #endregion

        public static object Text(object value)
        {
            if (value == null || value is DBNull)
                return DBNull.Value;
            if (value is DateTime)
                return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture);
            if (value is bool)
                return (bool)value ? "1" : "0";
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static void Spell(DataTable table, string commandText)
        {
            MatchCollection words = Regex.Matches(commandText, @"\w+");
            foreach (DataColumn column in table.Columns)
                foreach (Match word in words)
                    if (string.Equals(word.Value, column.ColumnName, StringComparison.OrdinalIgnoreCase))
                    {
                        column.ColumnName = word.Value;
                        break;
                    }
        }
    }
}
