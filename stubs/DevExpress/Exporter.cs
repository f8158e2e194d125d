// Stand-in for the DevExpress web controls: the grid exporter (CSV, XML Spreadsheet 2003, RTF and a plain PDF).
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Web;
using System.Web.UI;

namespace DevExpress.Web.ASPxGridView.Export
{
    public class ASPxGridViewExporter : Control
    {
        public string GridViewID { get; set; }

        public string FileName { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
        }

        /// <summary>
        /// Rows follow the filter row but never a sort, and every value becomes plain
        /// Convert.ToString text, unlike DevExpress, which exports in the grid's sort order with
        /// its display formats.
        /// </summary>
        List<string[]> Rows()
        {
            ASPxGridView grid = (ASPxGridView)(NamingContainer.FindControl(GridViewID) ?? Page.FindControl(GridViewID));
            DataTable table = grid.GetTable();
            List<GridViewDataColumn> cols = new List<GridViewDataColumn>();
            foreach (GridViewColumn c in grid.AllColumns(table))
            {
                if (c is GridViewDataColumn && c.Shown && ((GridViewDataColumn)c).DataItemTemplate == null)
                {
                    cols.Add((GridViewDataColumn)c);
                }
            }
            List<string[]> rows = new List<string[]>();
            rows.Add(cols.ConvertAll(c => c.Caption ?? c.FieldName).ToArray());
            foreach (DataRow row in grid.GetRows(table))
            {
                rows.Add(cols.ConvertAll(c => Convert.ToString(row[c.FieldName])).ToArray());
            }
            return rows;
        }

        void Send(string ext, string type, byte[] body)
        {
            HttpResponse r = HttpContext.Current.Response;
            r.Clear();
            r.ContentType = type;
            r.AddHeader("Content-Disposition", "attachment; filename=" + (FileName ?? GridViewID) + "." + ext);
            r.BinaryWrite(body);
            r.End();
        }

        public void WriteCsvToResponse()
        {
            StringBuilder s = new StringBuilder();
            foreach (string[] row in Rows())
            {
                s.Append(string.Join(",", Array.ConvertAll(row, v => v.IndexOfAny(new[] { ',', '"', '\n', '\r' }) < 0 ? v : "\"" + v.Replace("\"", "\"\"") + "\""))).Append("\r\n");
            }
            Send("csv", "text/csv", Encoding.UTF8.GetBytes(s.ToString()));
        }

        /// <summary>
        /// Writes an XML Spreadsheet 2003 document in which every cell is typed String, though it
        /// is sent under an .xls name; the DevExpress exporter writes a binary Excel workbook with
        /// typed cells instead.
        /// </summary>
        public void WriteXlsToResponse()
        {
            StringBuilder s = new StringBuilder("<?xml version=\"1.0\"?>\r\n<?mso-application progid=\"Excel.Sheet\"?>\r\n"
                + "<Workbook xmlns=\"urn:schemas-microsoft-com:office:spreadsheet\" xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\">"
                + "<Worksheet ss:Name=\"Sheet1\"><Table>\r\n");
            foreach (string[] row in Rows())
            {
                s.Append("<Row>");
                foreach (string v in row)
                {
                    s.Append("<Cell><Data ss:Type=\"String\">").Append(System.Security.SecurityElement.Escape(v)).Append("</Data></Cell>");
                }
                s.Append("</Row>\r\n");
            }
            s.Append("</Table></Worksheet></Workbook>\r\n");
            Send("xls", "application/vnd.ms-excel", Encoding.UTF8.GetBytes(s.ToString()));
        }

        public void WriteRtfToResponse()
        {
            StringBuilder s = new StringBuilder("{\\rtf1\\ansi\\deff0{\\fonttbl{\\f0 Arial;}}\\fs18\r\n");
            foreach (string[] row in Rows())
            {
                s.Append("\\trowd");
                for (int i = 1; i <= row.Length; i++)
                {
                    s.Append("\\cellx").Append(i * 1800);
                }
                s.Append("\r\n");
                foreach (string v in row)
                {
                    s.Append("\\intbl ");
                    foreach (char ch in v)
                    {
                        s.Append(ch == '\\' || ch == '{' || ch == '}' ? "\\" + ch : ch > 127 ? "\\u" + (short)ch + "?" : ch.ToString());
                    }
                    s.Append("\\cell ");
                }
                s.Append("\\row\r\n");
            }
            s.Append("}\r\n");
            Send("rtf", "application/rtf", Encoding.ASCII.GetBytes(s.ToString()));
        }

        /// <summary>
        /// The PDF holds only monospaced Courier text, 55 lines per landscape A4 page, with each
        /// column padded to its longest value plus two spaces; DevExpress lays out the grid's
        /// cells, headers and styles.
        /// </summary>
        public void WritePdfToResponse()
        {
            List<string> lines = new List<string>();
            List<string[]> rows = Rows();
            int[] width = new int[rows[0].Length];
            foreach (string[] row in rows)
            {
                for (int i = 0; i < row.Length; i++)
                {
                    width[i] = Math.Max(width[i], row[i].Length);
                }
            }
            foreach (string[] row in rows)
            {
                StringBuilder l = new StringBuilder();
                for (int i = 0; i < row.Length; i++)
                {
                    l.Append(row[i].PadRight(width[i] + 2));
                }
                lines.Add(l.ToString().TrimEnd().Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)"));
            }
            int pages = Math.Max(1, (lines.Count + 54) / 55);
            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            List<int> offsets = new List<int>();
            StringBuilder kids = new StringBuilder();
            for (int p = 0; p < pages; p++)
            {
                kids.Append(4 + 2 * p).Append(" 0 R ");
            }
            List<string> objs = new List<string>();
            objs.Add("<</Type/Catalog/Pages 2 0 R>>");
            objs.Add("<</Type/Pages/Kids[" + kids + "]/Count " + pages + ">>");
            objs.Add("<</Type/Font/Subtype/Type1/BaseFont/Courier>>");
            for (int p = 0; p < pages; p++)
            {
                StringBuilder text = new StringBuilder("BT /F1 8 Tf 10 TL 30 575 Td\n");
                for (int i = p * 55; i < Math.Min(lines.Count, p * 55 + 55); i++)
                {
                    text.Append("(").Append(lines[i]).Append(") '\n");
                }
                text.Append("ET\n");
                objs.Add("<</Type/Page/Parent 2 0 R/MediaBox[0 0 842 595]/Resources<</Font<</F1 3 0 R>>>>/Contents " + (5 + 2 * p) + " 0 R>>");
                objs.Add("<</Length " + text.Length + ">>\nstream\n" + text + "endstream");
            }
            for (int i = 0; i < objs.Count; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objs[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objs.Count + 1).Append("\n0000000000 65535 f \n");
            foreach (int o in offsets)
            {
                pdf.Append(o.ToString("D10")).Append(" 00000 n \n");
            }
            pdf.Append("trailer\n<</Size ").Append(objs.Count + 1).Append("/Root 1 0 R>>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            Send("pdf", "application/pdf", Encoding.GetEncoding(28591).GetBytes(pdf.ToString()));
        }
    }
}
