// Stand-in for the DevExpress web controls: the editors (plain inputs, selects and buttons).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.ASPxClasses;

namespace DevExpress.Web.ASPxEditors
{
    public enum EditFormat
    {
        Date,
        DateTime,
        Time,
        Custom
    }

    [ParseChildren(true), PersistChildren(false)]
    public abstract class ASPxEditBase : WebControl, IPostBackDataHandler
    {
        public virtual object Value
        {
            get { return ViewState["v"]; }
            set { ViewState["v"] = value; }
        }

        public string ClientInstanceName { get; set; }

        public bool AutoPostBack { get; set; }

        protected abstract string PostedText { get; }

        protected abstract void LoadPosted(string text);

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string old = PostedText;
            LoadPosted(postCollection[postDataKey]);
            return old != PostedText && (!AutoPostBack || Page.Request.Form["__EVENTTARGET"] == UniqueID);
        }

        /// <summary>
        /// This is empty here, so text and date editors raise no change event on postback, unlike
        /// DevExpress editors, which raise ValueChanged.
        /// </summary>
        public virtual void RaisePostDataChangedEvent()
        {
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            DxClient.Register(this, ClientInstanceName, AutoPostBack, null, null, false);
        }

        /// <summary>
        /// Renders a single plain text input named by UniqueID, unlike DevExpress editors, which
        /// render their own richer markup.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            AddAttributesToRender(writer);
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "text");
            writer.AddAttribute(HtmlTextWriterAttribute.Value, PostedText);
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
        }
    }

    public class ASPxTextBox : ASPxEditBase
    {
        public string Text
        {
            get { return Convert.ToString(Value); }
            set { Value = value; }
        }

        protected override string PostedText
        {
            get { return Text; }
        }

        protected override void LoadPosted(string text)
        {
            Text = text;
        }
    }

    public class ASPxDateEdit : ASPxEditBase
    {
        public string EditFormatString
        {
            get { return (string)ViewState["ef"]; }
            set { ViewState["ef"] = value; }
        }

        public EditFormat EditFormat
        {
            get { return ViewState["e"] == null ? EditFormat.Date : (EditFormat)ViewState["e"]; }
            set { ViewState["e"] = value; }
        }

        public DateTime Date
        {
            get { return Value == null ? DateTime.MinValue : (DateTime)Value; }
            set { Value = value; }
        }

        string Format
        {
            get { return !string.IsNullOrEmpty(EditFormatString) ? EditFormatString : EditFormat == EditFormat.DateTime ? "g" : EditFormat == EditFormat.Time ? "t" : "d"; }
        }

        protected override string PostedText
        {
            get { return Value == null ? "" : Date.ToString(Format, CultureInfo.CurrentCulture); }
        }

        protected override void LoadPosted(string text)
        {
            DateTime d;
            if (DateTime.TryParseExact(text, Format, CultureInfo.CurrentCulture, DateTimeStyles.None, out d) || DateTime.TryParse(text, out d))
            {
                Value = d;
            }
            else
            {
                Value = null;
            }
        }
    }

    public class ListEditItem
    {
        public ListEditItem()
        {
        }

        public ListEditItem(string text, object value)
        {
            Text = text;
            Value = value;
        }

        public string Text { get; set; }

        [TypeConverter(typeof(StringConverter))]
        public object Value { get; set; }
    }

    public class ListEditItemCollection : List<ListEditItem>
    {
        public ListEditItem Add(string text, object value)
        {
            ListEditItem item = new ListEditItem(text, value);
            Add(item);
            return item;
        }

        public ListEditItem FindByValue(object value)
        {
            return Find(i => Convert.ToString(i.Value) == Convert.ToString(value));
        }

        public ListEditItem FindByText(string text)
        {
            return Find(i => i.Text == text);
        }
    }

    public class ASPxComboBox : ASPxEditBase
    {
        ListEditItemCollection items = new ListEditItemCollection();

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ListEditItemCollection Items
        {
            get { return items; }
        }

        /// <summary>
        /// ValueType is stored but not applied here, whereas DevExpress converts the combo box
        /// value to this type.
        /// </summary>
        public string ValueType { get; set; }

        public int SelectedIndex
        {
            get { return ViewState["i"] == null ? -1 : (int)ViewState["i"]; }
            set { ViewState["i"] = value; }
        }

        public ListEditItem SelectedItem
        {
            get { return SelectedIndex >= 0 && SelectedIndex < items.Count ? items[SelectedIndex] : null; }
            set { SelectedIndex = items.IndexOf(value); }
        }

        public override object Value
        {
            get { return SelectedItem == null ? null : SelectedItem.Value; }
            set { SelectedItem = items.FindByValue(value); }
        }

        public string Text
        {
            get { return SelectedItem == null ? "" : SelectedItem.Text; }
            set { SelectedItem = items.FindByText(value); }
        }

        public event EventHandler SelectedIndexChanged;

        protected override string PostedText
        {
            get { return Convert.ToString(Value); }
        }

        protected override void LoadPosted(string text)
        {
            Value = text;
        }

        public override void RaisePostDataChangedEvent()
        {
            if (SelectedIndexChanged != null)
            {
                SelectedIndexChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A plain select is rendered here, unlike the DevExpress combo box, which renders a text
        /// input with a drop-down list.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            AddAttributesToRender(writer);
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.RenderBeginTag(HtmlTextWriterTag.Select);
            for (int i = 0; i < items.Count; i++)
            {
                writer.Write("<option value=\"" + HttpUtility.HtmlAttributeEncode(Convert.ToString(items[i].Value)) + (i == SelectedIndex ? "\" selected=\"selected\">" : "\">")
                    + HttpUtility.HtmlEncode(items[i].Text) + "</option>");
            }
            writer.RenderEndTag();
        }
    }

    [ParseChildren(true), PersistChildren(false)]
    public class ASPxButton : WebControl, IPostBackDataHandler, IPostBackEventHandler
    {
        public ASPxButton()
        {
            AutoPostBack = true;
        }

        public string Text { get; set; }

        public bool AutoPostBack { get; set; }

        public string ClientInstanceName { get; set; }

        public event EventHandler Click;

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            return true;
        }

        public void RaisePostDataChangedEvent()
        {
            RaisePostBackEvent("");
        }

        public void RaisePostBackEvent(string eventArgument)
        {
            if (Click != null)
            {
                Click(this, EventArgs.Empty);
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            DxClient.Register(this, ClientInstanceName, false, null, null, false);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            AddAttributesToRender(writer);
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Type, AutoPostBack ? "submit" : "button");
            writer.AddAttribute(HtmlTextWriterAttribute.Value, Text ?? "");
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
        }
    }
}
