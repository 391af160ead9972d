/*
 * Redirects a scanned link to the decoding handler and carries the query text along, or redirects
 * to the start page when there is no query.
 */
using DRANENEX.Code2D;
using Ellavan.Logger;
using System;
using System.Configuration;
using System.Web;

namespace ellavan.web
{
    /// <summary>
    /// QR 的摘要说明
    /// </summary>
    public class QR : IHttpHandler
    {
        private static String _baseurl;
        /// <summary>
        /// Read once from the url setting and cached in a static field shared by all requests;
        /// paths are appended to it directly.
        /// </summary>
        private static String baseurl
        {
            get
            {
                if (string.IsNullOrEmpty(_baseurl))
                {
                    _baseurl = ConfigurationManager.AppSettings["url"].Trim();
                }
                return _baseurl;
            }
        }
        public void ProcessRequest(HttpContext context)
        {
            String url = HttpContext.Current.Request.Url.AbsoluteUri;
            // Only the text between the first and second '?' is forwarded; "/QR.ashx?123" goes to
            // baseurl + "p/index.ashx?pcode=?123".
            var strs = url.Split(new char[] { '?' });
            if (strs.Length > 1)
            {
                // Passing false stops Redirect from ending the response with a thread abort.
                context.Response.Redirect(baseurl + "p/index.ashx?pcode=?" + strs[1], false);
            }
            else
            {
                context.Response.Redirect(baseurl + "index.aspx", false);
            }
        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
