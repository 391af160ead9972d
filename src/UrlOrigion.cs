/*
 * HTTP module that inspects each request at BeginRequest and sends short code links at the site
 * root on to the decoding handler.
 */
using DRANENEX.Code2D;
using Ellavan.Logger;
using System;
using System.Web;
using System.Text.RegularExpressions;

namespace ellavan.web
{
    public class UrlOrigion : IHttpModule
    {
        public void Init(HttpApplication app)
        {
            app.BeginRequest += new EventHandler(OnBeginRequest);
        }

        public void Dispose()
        {
        }

        public void OnBeginRequest(object o, EventArgs args)
        {
            HttpApplication app = (HttpApplication)o;

            string currentUrl = app.Context.Request.RawUrl;
            // '=' is removed before matching, so "/?ab=" is tested as "/?ab".
            currentUrl = currentUrl.Replace("=", "");

            string reg1 = @"^\/\?(\d{17})(\w{5})$";
            string reg2 = @"^\/\?(\d{17,100})(\w{5})$";
            // Matches the site root "/?" plus 1 to 100 word characters.
            string reg3 = @"^\/\?(\w{1,100})$";
            // Matching any one pattern is enough; after "/?" there must be 1 to 100 word
            // characters, or 17 or more digits followed by five word characters.
            if (Regex.IsMatch(currentUrl.Trim(), reg1) || Regex.IsMatch(currentUrl.Trim(), reg2) || Regex.IsMatch(currentUrl.Trim(), reg3))
            {
                // Everything after the first '?' becomes pcode, with a leading '?', for the
                // decoding handler to read.
                var scannedCode = currentUrl.Substring(currentUrl.IndexOf('?') + 1);
                app.Context.Response.Redirect("~/p/index.ashx?pcode=?" + scannedCode, false);
            }
        }
    }
}
