// Stand-in for the DevExpress web controls: the grid (a plain HTML table) with its filter row and delete button.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.ASPxClasses;
using DevExpress.Web.Data;

namespace DevExpress.Web.Data
{
    public class ASPxDataDeletingEventArgs : CancelEventArgs
    {
        OrderedDictionary keys = new OrderedDictionary();

        public OrderedDictionary Keys
        {
            get { return keys; }
        }
    }

    public delegate void ASPxDataDeletingEventHandler(object sender, ASPxDataDeletingEventArgs e);
}

namespace DevExpress.Web.ASPxGridView
{
    /// <summary>
    /// Only three row types exist here, while the DevExpress enum also has others such as Group,
    /// Footer and EmptyDataRow.
    /// </summary>
    public enum GridViewRowType
    {
        Data,
        Header,
        Filter
    }

    [ParseChildren(true), PersistChildren(false)]
    public class GridViewColumn
    {
        public GridViewColumn()
        {
            Visible = true;
        }

        public string Caption { get; set; }

        public int VisibleIndex { get; set; }

        public bool Visible { get; set; }

        internal bool Shown
        {
            get { return Visible && VisibleIndex >= 0; }
        }
    }

    public class GridViewDataColumn : GridViewColumn
    {
        public string FieldName { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(GridViewDataItemTemplateContainer))]
        public ITemplate DataItemTemplate { get; set; }
    }

    public class GridViewDataItemTemplateContainer : Control, INamingContainer
    {
        public object KeyValue { get; internal set; }
    }

    public class GridViewDataTextColumn : GridViewDataColumn
    {
    }

    public class GridViewCommandColumnButton
    {
        public bool Visible { get; set; }

        public string Text { get; set; }
    }

    public class GridViewCommandColumn : GridViewColumn
    {
        GridViewCommandColumnButton delete = new GridViewCommandColumnButton();

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public GridViewCommandColumnButton DeleteButton
        {
            get { return delete; }
        }
    }

    public class GridViewColumnCollection : List<GridViewColumn>
    {
    }

    public class ASPxGridViewSettings
    {
        StateBag state;

        internal ASPxGridViewSettings(StateBag state)
        {
            this.state = state;
        }

        public bool ShowFilterRow
        {
            get { return state["sfr"] != null && (bool)state["sfr"]; }
            set { state["sfr"] = value; }
        }
    }

    public class ASPxGridViewCustomCallbackEventArgs : EventArgs
    {
        public ASPxGridViewCustomCallbackEventArgs(string parameters)
        {
            Parameters = parameters;
        }

        public string Parameters { get; private set; }
    }

    public class ASPxGridViewTableRowEventArgs : EventArgs
    {
        DataRow data;

        internal ASPxGridViewTableRowEventArgs(TableRow row, DataRow data)
        {
            Row = row;
            this.data = data;
        }

        /// <summary>
        /// Always Data, because this stub raises HtmlRowCreated only for data rows; DevExpress also
        /// raises it for header, filter and other rows and sets RowType to match.
        /// </summary>
        public GridViewRowType RowType
        {
            get { return GridViewRowType.Data; }
        }

        public TableRow Row { get; private set; }

        public object GetValue(string fieldName)
        {
            return data[fieldName];
        }
    }

    public class ASPxGridViewCommandButtonEventArgs : EventArgs
    {
        public int VisibleIndex { get; internal set; }

        public bool Visible { get; set; }
    }

    public class ASPxGridViewClientJSPropertiesEventArgs : EventArgs
    {
        public Dictionary<string, object> Properties { get; internal set; }
    }

    public class ASPxGridViewRowCommandEventArgs : EventArgs
    {
        public int VisibleIndex { get; internal set; }
    }

    public delegate void ASPxGridViewCustomCallbackEventHandler(object sender, ASPxGridViewCustomCallbackEventArgs e);

    public delegate void ASPxGridViewTableRowEventHandler(object sender, ASPxGridViewTableRowEventArgs e);

    public delegate void ASPxGridViewCommandButtonEventHandler(object sender, ASPxGridViewCommandButtonEventArgs e);

    public delegate void ASPxGridViewClientJSPropertiesEventHandler(object sender, ASPxGridViewClientJSPropertiesEventArgs e);

    public delegate void ASPxGridViewRowCommandEventHandler(object sender, ASPxGridViewRowCommandEventArgs e);

    [ParseChildren(true), PersistChildren(false)]
    public class ASPxGridView : WebControl, IPostBackDataHandler, IPostBackEventHandler
    {
        /// <summary>
        /// Only terms of the form [Field] like '%value%' are understood, each as a case-insensitive
        /// contains test, and all of them must hold; any other filter syntax is skipped. DevExpress
        /// parses its full criteria language instead.
        /// </summary>
        static readonly Regex Term = new Regex(@"\[([^\]]+)\]\s+like\s+'%?((?:[^']|'')*?)%?'", RegexOptions.IgnoreCase);
        GridViewColumnCollection columns = new GridViewColumnCollection();
        ClientSideEvents events = new ClientSideEvents();
        Dictionary<string, object> jsProperties = new Dictionary<string, object>();
        ASPxGridViewSettings settings;
        bool callback;

        public ASPxGridView()
        {
            settings = new ASPxGridViewSettings(ViewState);
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public GridViewColumnCollection Columns
        {
            get { return columns; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ASPxGridViewSettings Settings
        {
            get { return settings; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ClientSideEvents ClientSideEvents
        {
            get { return events; }
        }

        public Dictionary<string, object> JSProperties
        {
            get { return jsProperties; }
        }

        public object DataSource { get; set; }

        public string DataSourceID { get; set; }

        public string KeyFieldName { get; set; }

        public string ClientInstanceName { get; set; }

        public string FilterExpression
        {
            get { return (string)ViewState["f"] ?? ""; }
            set { ViewState["f"] = value; }
        }

        public event ASPxGridViewCustomCallbackEventHandler CustomCallback;

        public event ASPxDataDeletingEventHandler RowDeleting;

        public event ASPxGridViewTableRowEventHandler HtmlRowCreated;

        public event ASPxGridViewCommandButtonEventHandler CommandButtonInitialize;

        public event ASPxGridViewClientJSPropertiesEventHandler CustomJSProperties;

        /// <summary>
        /// This stub never raises RowCommand, unlike DevExpress.
        /// </summary>
        public event ASPxGridViewRowCommandEventHandler RowCommand;

        /// <summary>
        /// Does nothing here, since the stub reads DataSource or DataSourceID again on every
        /// Render; in DevExpress this call is what binds the data.
        /// </summary>
        public override void DataBind()
        {
        }

        /// <summary>
        /// An empty body, since this stub never sorts.
        /// </summary>
        public void ClearSort()
        {
        }

        internal List<GridViewColumn> AllColumns(DataTable table)
        {
            List<GridViewColumn> list = new List<GridViewColumn>(columns);
            if (columns.Count == 0 && table != null)
            {
                foreach (DataColumn c in table.Columns)
                {
                    list.Add(new GridViewDataTextColumn { FieldName = c.ColumnName });
                }
            }
            return list;
        }

        internal DataTable GetTable()
        {
            object data = DataSource;
            if (!string.IsNullOrEmpty(DataSourceID))
            {
                IDataSource source = (IDataSource)(NamingContainer.FindControl(DataSourceID) ?? Page.FindControl(DataSourceID));
                source.GetView("").Select(DataSourceSelectArguments.Empty, d => data = d);
            }
            DataView view = data as DataView;
            return view != null ? view.ToTable() : data as DataTable;
        }

        internal List<DataRow> GetRows(DataTable table)
        {
            List<DataRow> rows = new List<DataRow>();
            if (table == null)
            {
                return rows;
            }
            MatchCollection terms = Term.Matches(FilterExpression);
            foreach (DataRow row in table.Rows)
            {
                bool keep = true;
                foreach (Match m in terms)
                {
                    keep &= Convert.ToString(row[m.Groups[1].Value]).IndexOf(m.Groups[2].Value.Replace("''", "'"), StringComparison.OrdinalIgnoreCase) >= 0;
                }
                if (keep)
                {
                    rows.Add(row);
                }
            }
            return rows;
        }

        string FilterValue(string field)
        {
            foreach (Match m in Term.Matches(FilterExpression))
            {
                if (string.Equals(m.Groups[1].Value, field, StringComparison.OrdinalIgnoreCase))
                {
                    return m.Groups[2].Value.Replace("''", "'");
                }
            }
            return "";
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            List<string> terms = new List<string>();
            foreach (string key in postCollection.AllKeys)
            {
                if (key != null && key.StartsWith(UniqueID + "$f:") && postCollection[key].Length > 0)
                {
                    terms.Add("[" + key.Substring(UniqueID.Length + 3) + "] like '%" + postCollection[key].Replace("'", "''") + "%'");
                }
            }
            if (Settings.ShowFilterRow)
            {
                FilterExpression = string.Join(" and ", terms.ToArray());
            }
            return false;
        }

        public void RaisePostDataChangedEvent()
        {
        }

        public void RaisePostBackEvent(string eventArgument)
        {
            string arg = eventArgument.Length > 1 ? eventArgument.Substring(2) : "";
            if (eventArgument.StartsWith("C:"))
            {
                callback = true;
                if (CustomCallback != null)
                {
                    CustomCallback(this, new ASPxGridViewCustomCallbackEventArgs(arg));
                }
            }
            else if (eventArgument.StartsWith("D:") && RowDeleting != null)
            {
                ASPxDataDeletingEventArgs e = new ASPxDataDeletingEventArgs();
                // The key is the posted string, not the typed column value. Only the event is
                // raised: e.Cancel is never read and nothing is deleted, whereas DevExpress
                // deletes through its data source unless the handler cancels.
                e.Keys[KeyFieldName] = arg;
                RowDeleting(this, e);
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Page.RegisterRequiresPostBack(this);
            ASPxGridViewClientJSPropertiesEventArgs args = new ASPxGridViewClientJSPropertiesEventArgs { Properties = jsProperties };
            if (CustomJSProperties != null)
            {
                CustomJSProperties(this, args);
            }
            DxClient.Register(this, ClientInstanceName, false, jsProperties, events, callback);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            DataTable table = GetTable();
            List<GridViewColumn> cols = AllColumns(table);
            List<DataRow> rows = GetRows(table);
            Table grid = new Table();
            grid.ID = ClientID;
            grid.ApplyStyle(ControlStyle);
            grid.GridLines = GridLines.Both;
            grid.CellPadding = 3;
            TableRow header = new TableRow();
            TableRow filter = new TableRow();
            grid.Rows.Add(header);
            foreach (GridViewColumn c in cols)
            {
                GridViewDataColumn dc = c as GridViewDataColumn;
                header.Cells.Add(new TableHeaderCell { Text = HttpUtility.HtmlEncode(c.Caption ?? (dc == null ? "" : dc.FieldName)), Visible = c.Shown });
                filter.Cells.Add(new TableCell
                {
                    Visible = c.Shown,
                    Text = dc == null ? "" : "<input type=\"text\" name=\"" + UniqueID + "$f:" + dc.FieldName + "\" value=\"" + HttpUtility.HtmlAttributeEncode(FilterValue(dc.FieldName))
                        + "\" onchange=\"__doPostBack('" + UniqueID + "','F:')\" />"
                });
            }
            if (Settings.ShowFilterRow)
            {
                grid.Rows.Add(filter);
            }
            // Every filtered row is written with no paging, unlike DevExpress, which shows 10 rows
            // per page by default.
            for (int i = 0; i < rows.Count; i++)
            {
                TableRow row = new TableRow();
                foreach (GridViewColumn c in cols)
                {
                    GridViewDataColumn dc = c as GridViewDataColumn;
                    GridViewCommandColumn cc = c as GridViewCommandColumn;
                    TableCell cell = new TableCell { Visible = c.Shown };
                    if (dc != null && dc.DataItemTemplate != null)
                    {
                        GridViewDataItemTemplateContainer tc = new GridViewDataItemTemplateContainer { KeyValue = rows[i][KeyFieldName] };
                        dc.DataItemTemplate.InstantiateIn(tc);
                        tc.DataBind();
                        cell.Controls.Add(tc);
                    }
                    else if (dc != null)
                    {
                        cell.Text = HttpUtility.HtmlEncode(Convert.ToString(rows[i][dc.FieldName]));
                    }
                    else if (cc != null && cc.DeleteButton.Visible)
                    {
                        ASPxGridViewCommandButtonEventArgs be = new ASPxGridViewCommandButtonEventArgs { VisibleIndex = i, Visible = true };
                        if (CommandButtonInitialize != null)
                        {
                            CommandButtonInitialize(this, be);
                        }
                        string key = HttpUtility.JavaScriptStringEncode(Convert.ToString(rows[i][KeyFieldName]));
                        cell.Text = be.Visible ? "<a href=\"javascript:__doPostBack('" + UniqueID + "','D:" + HttpUtility.HtmlAttributeEncode(key) + "')\">"
                            + (cc.DeleteButton.Text ?? "Delete") + "</a>" : "";
                    }
                    row.Cells.Add(cell);
                }
                grid.Rows.Add(row);
                if (HtmlRowCreated != null)
                {
                    HtmlRowCreated(this, new ASPxGridViewTableRowEventArgs(row, rows[i]));
                }
            }
            if (rows.Count == 0)
            {
                TableRow empty = new TableRow();
                empty.Cells.Add(new TableCell { Text = "No data to display", ColumnSpan = Math.Max(cols.FindAll(c => c.Shown).Count, 1) });
                grid.Rows.Add(empty);
            }
            grid.RenderControl(writer);
        }
    }
}
