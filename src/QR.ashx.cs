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
        private static String _mailurl;
        private static String mailurl
        {
            get
            {
                if (string.IsNullOrEmpty(_mailurl))
                {
                    _mailurl = ConfigurationManager.AppSettings["url"].Trim();
                }
                return _mailurl;
            }
        }
        /// <summary>
        /// Forwards whatever follows the first "?" as pcode, prefixed with "?" that p/index.ashx
        /// strips with Substring(2, ...).
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            String url = HttpContext.Current.Request.Url.AbsoluteUri;
            var strs = url.Split(new char[] { '?' });
            if (strs.Length > 1)
            {
                context.Response.Redirect(mailurl + "p/index.ashx?pcode=?" + strs[1], false);
            }
            else
            {
                context.Response.Redirect(mailurl + "index.aspx", false);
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
