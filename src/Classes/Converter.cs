/*
 * Turns a DataTable into a flat XML string and supplies a fixed date format. ConvertDataTableToXML
 * walks each row, then each column, and writes one element per cell named after the column, with
 * the cell text independent of the server culture and entity-escaped.
 */
using System;
using System.Data;
using System.Globalization;
using System.Security;
using System.Text;

/// <summary>
/// Formats shared by the pages.
/// </summary>
public class Converter
{
    /// <summary>
    /// The kind argument is ignored, so every call returns the same day-first format.
    /// </summary>
    public string GetDateFormat(string kind)
    {
        return "dd-MM-yyyy";
    }

    /// <summary>
    /// &lt;root&gt;&lt;row&gt;&lt;Column&gt;value&lt;/Column&gt;...&lt;/row&gt;...&lt;/root&gt;; dates as yyyy-MM-dd HH:mm:ss, numbers invariant.
    /// </summary>
    public string ConvertDataTableToXML(DataTable dt)
    {
        StringBuilder xml = new StringBuilder("<root>");
        foreach (DataRow row in dt.Rows)
        {
            xml.Append("<row>");
            foreach (DataColumn column in dt.Columns)
            {
                object value = row[column];
                // A DBNull cell becomes an empty element, and a decimal 1234.5 is written as
                // 1234.5 whatever the server culture.
                string text = value is DateTime ? ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss") : Convert.ToString(value, CultureInfo.InvariantCulture);
                xml.Append("<" + column.ColumnName + ">" + SecurityElement.Escape(text) + "</" + column.ColumnName + ">");
            }
            xml.Append("</row>");
        }
        return xml.Append("</root>").ToString();
    }
}
