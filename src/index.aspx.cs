/*
 * Start page code-behind. On each load it joins the client address, user, server machine, process
 * account and browser details into one string, kept both in the public info field and in
 * Session["info"]. Helper members give the page the stored culture and the code and channelType
 * query values.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Resources;

namespace ellavan.web
{
    public class index : Basepage
    {
        public string info = string.Empty;

        protected void Page_Load(object sender, EventArgs e)
        {
            // The parts are joined with two spaces, in a fixed order that starts with the client
            // address.
            info = Page.Request.UserHostAddress;
            info += "  " + Page.User;
            info = info + "  " + Page.Server.MachineName;
            info = info + "  " + System.Environment.UserDomainName;
            info = info + "  " + System.Environment.UserName;
            info = info + "  " + Request.Browser.Browser;
            info = info + "  " + Request.Browser.Id;
            info = info + "  " + Request.Browser.Version;
            info = info + "  " + Request.Browser.Platform;
            Session["info"] = info;
        }

        protected string Getlanguage()
        {
            String language = null;
            try
            {
                // Returns null instead of throwing when the session has no culture yet: ToString
                // on the missing value throws and the catch swallows it.
                language = Session["PreferredCulture"].ToString();
            }
            catch (Exception)
            {
            }

            return language;
        }

        protected string Request_QR_Code
        {
            get
            {
                // Both query helpers return an empty string, never null, when the parameter is
                // missing or empty.
                if (!string.IsNullOrEmpty(Request.QueryString["code"]))
                {
                    return Request.QueryString["code"];
                }
                return string.Empty;
            }
        }

        protected string channelType
        {
            get
            {
                if (!string.IsNullOrEmpty(Request.QueryString["channelType"]))
                {
                    return Request.QueryString["channelType"];
                }
                return string.Empty;
            }
        }
    }
}
