// Stand-in for the DevExpress web controls: the client object each control gets in the page (window[name]).
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Web;
using System.Web.UI;

namespace DevExpress.Web.ASPxClasses
{
    public class CallbackEventArgsBase : System.EventArgs
    {
        public CallbackEventArgsBase(string parameter)
        {
            Parameter = parameter;
        }

        public string Parameter { get; private set; }
    }

    public delegate void CallbackEventHandlerBase(object source, CallbackEventArgsBase e);

    public class ClientSideEvents
    {
        public string EndCallback { get; set; }
    }

    public static class DxClient
    {
        /// <summary>
        /// PerformCallback here posts the form back through __doPostBack with a "C:" argument,
        /// unlike DevExpress, whose PerformCallback sends a callback request without posting the
        /// page back.
        /// </summary>
        const string Lib = @"function dxObj(n,id,u,ap,p,ev,cb){var e=document.getElementById(id),o={
PerformCallback:function(a){__doPostBack(u,'C:'+(a==null?'':a))},
GetValue:function(){return e.value},SetValue:function(v){e.value=v==null?'':v},
GetText:function(){return e.tagName=='SELECT'?(e.selectedIndex<0?'':e.options[e.selectedIndex].text):e.value},SetText:function(v){e.value=v},
Show:function(){e.style.display='block'},Hide:function(){e.style.display='none'}};
for(var k in p)o[k]=p[k];window[n]=o;
if(ap)e.addEventListener('change',function(){__doPostBack(u,'')});
if(cb&&ev.EndCallback)ev.EndCallback(o,{});return o}";

        public static void Register(Control c, string name, bool autoPostBack, IDictionary<string, object> props, ClientSideEvents events, bool callback)
        {
            Page page = c.Page;
            page.ClientScript.GetPostBackEventReference(c, "");
            bool ajax = ScriptManager.GetCurrent(page) != null;
            if (ajax)
            {
                ScriptManager.RegisterClientScriptBlock(c, typeof(DxClient), "dx", Lib, true);
            }
            page.ClientScript.RegisterClientScriptBlock(typeof(DxClient), "dx", Lib, true);
            StringBuilder p = new StringBuilder("{");
            if (props != null)
            {
                foreach (KeyValuePair<string, object> kv in props)
                {
                    p.Append(p.Length > 1 ? "," : "").Append(Js(kv.Key)).Append(':').Append(Js(kv.Value));
                }
            }
            string ev = events == null || string.IsNullOrEmpty(events.EndCallback) ? "{" : "{EndCallback:" + events.EndCallback;
            // EndCallback runs once, right after the client object is built, when callback is set;
            // DevExpress instead runs it after each callback round-trip.
            string script = "dxObj(" + Js(string.IsNullOrEmpty(name) ? c.ClientID : name) + "," + Js(c.ClientID) + "," + Js(c.UniqueID) + ","
                + (autoPostBack ? "1" : "0") + "," + p + "}," + ev + "}," + (callback ? "1" : "0") + ");";
            if (ajax)
            {
                ScriptManager.RegisterStartupScript(c, typeof(DxClient), c.UniqueID, script, true);
            }
            page.ClientScript.RegisterStartupScript(typeof(DxClient), c.UniqueID, script, true);
        }

        static string Js(object v)
        {
            if (v == null)
            {
                return "null";
            }
            if (v is bool)
            {
                return (bool)v ? "true" : "false";
            }
            if (v is int || v is long || v is decimal || v is double)
            {
                return System.Convert.ToString(v, CultureInfo.InvariantCulture);
            }
            return "'" + HttpUtility.JavaScriptStringEncode(v.ToString()) + "'";
        }
    }
}
