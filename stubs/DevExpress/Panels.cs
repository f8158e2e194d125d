// Stand-in for the DevExpress web controls: the callback panel and the popup (plain divs with child controls).
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.ASPxClasses;

namespace DevExpress.Web.ASPxCallbackPanel
{
    public class ASPxCallbackPanel : Panel, IPostBackEventHandler
    {
        ClientSideEvents events = new ClientSideEvents();
        bool callback;

        public string ClientInstanceName { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ClientSideEvents ClientSideEvents
        {
            get { return events; }
        }

        public event CallbackEventHandlerBase Callback;

        public void RaisePostBackEvent(string eventArgument)
        {
            callback = true;
            if (Callback != null)
            {
                Callback(this, new CallbackEventArgsBase(eventArgument.Length > 1 ? eventArgument.Substring(2) : ""));
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            DxClient.Register(this, ClientInstanceName, false, null, events, callback);
        }
    }
}

namespace DevExpress.Web.ASPxPopupControl
{
    public class ASPxPopupControl : Panel
    {
        public string ClientInstanceName { get; set; }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            DxClient.Register(this, ClientInstanceName, false, null, null, false);
        }

        /// <summary>
        /// The position, border and hidden start state are fixed here, whereas DevExpress places
        /// and styles the popup from its own properties.
        /// </summary>
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            writer.AddStyleAttribute("position", "fixed");
            writer.AddStyleAttribute("top", "20%");
            writer.AddStyleAttribute("left", "30%");
            writer.AddStyleAttribute("background", "white");
            writer.AddStyleAttribute("border", "1px solid black");
            writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
        }
    }
}
