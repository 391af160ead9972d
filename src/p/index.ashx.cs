/*
 * Turns a scanned code into a redirect to the code-check page. The code comes from the pcode value
 * that the root-URL module and the QR handler build, or, when there is none, from the request URL
 * itself. When the code2D setting is "1", that URL goes to the two-dimensional code decoder and
 * its 16-digit result is used; otherwise 16 characters are cut straight from pcode. A valid code
 * is forwarded to the fw address with channelType M, and failures redirect to index.aspx.
 */
using System;
using System.Web;
using System.Text;
using System.Configuration;
using Ellavan.Logger;

namespace ellavan.web.p
{

    /// <summary>
    /// index 的摘要说明
    /// </summary>
    public class index : IHttpHandler
    {

        private static String _baseurl;
        /// <summary>
        /// Cached from the url setting on first use and shared by all requests through the static
        /// field.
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

        private static String _fw;
        /// <summary>
        /// Target address for successful redirects, read from the fw setting and cached the same
        /// way.
        /// </summary>
        private static String fw
        {
            get
            {
                if (string.IsNullOrEmpty(_fw))
                {
                    _fw = ConfigurationManager.AppSettings["fw"].Trim();
                }
                return _fw;
            }
        }


        public void ProcessRequest(HttpContext context)
        {
            try
            {
                String url = HttpContext.Current.Request.Url.AbsoluteUri;
                // Request[...] searches the query string, form, cookies and server variables; the
                // other handlers send "pcode=?" followed by the code, so the value starts with
                // '?'.
                String pcode = context.Request["pcode"] ?? "";
                if (pcode != "")
                {
                    // With pcode "?123" this is baseurl followed by "?123", the text handed to the
                    // decoder.
                    url = baseurl + pcode;
                }
                else
                {
                    // Without pcode, the host and raw path are joined and the last '/' is removed:
                    // host "h" with RawUrl "/p/index.ashx" becomes "h/p/index.ashx" and then
                    // "h/pindex.ashx".
                    url = HttpContext.Current.Request.Url.Host + context.Request.RawUrl;
                    StringBuilder myurl = new StringBuilder(url);
                    int index = url.LastIndexOf("/");
                    myurl = myurl.Replace("/", "", index, 1);
                    url = myurl.ToString();
                }

                String code2D = ConfigurationManager.AppSettings["code2D"].Trim();
                if (code2D == "1")
                {
                    // The decoder receives the rebuilt URL; its result is accepted only when
                    // decoding succeeded and the Digit text is exactly 16 characters long.
                    var QRCode = DRANENEX.Code2D.CodeManager.CreateGetDecoder(url);
                    if (QRCode.Success)
                    {
                        var qcode = QRCode.DecodeEntity.Digit;
                        if (qcode.Length == 16)
                        {
                            context.Response.Redirect(fw + "?code=" + qcode + "&channelType=M", false);
                        }
                        else
                        {
                            AppLog.Write("解码失败--code:" + qcode, AppLog.LogMessageType.Error);
                            // Results of the wrong length, like decoder errors, are logged and
                            // sent to the start page with an empty code.
                            context.Response.Redirect("../index.aspx?code=&channelType=M", false);
                        }
                    }
                    else
                    {
                        AppLog.Write("解码失败--" + QRCode.ErrorMsg, AppLog.LogMessageType.Error);
                        context.Response.Redirect("../index.aspx?code=&channelType=M", false);
                    }
                }
                else
                {
                    //不使用二维码，直接传递参数
                    String passedCode = pcode.Substring(2, 16);
                    // Substring(2, 16) skips the leading '?' and one more character, so
                    // "?A1234567890123456" gives "1234567890123456"; a pcode shorter than 18
                    // characters makes Substring throw, and the catch handles it.
                    if (passedCode.Length == 16)
                    {
                        context.Response.Redirect(fw + "?code=" + passedCode + "&channelType=M", false);
                    }
                    else
                    {
                        AppLog.Write("解码失败--code:" + passedCode, AppLog.LogMessageType.Error);
                        context.Response.Redirect("../index.aspx?&channelType=M", false);
                    }

                }

            }
            catch (Exception ex)
            {
                AppLog.Write(ex.Message + "--" + ex.Source + "--" + ex.StackTrace, AppLog.LogMessageType.Error, ex);
                // Any exception, including one from a missing url, fw or code2D setting, ends in a
                // redirect to the start page rather than an error response.
                context.Response.Redirect("../index.aspx?&channelType=M", false);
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
