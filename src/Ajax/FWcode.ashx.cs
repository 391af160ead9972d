/*
 * Receives a posted code with language, browser info and channel, screens it, has a remote service
 * check it, and writes that service's raw reply back as plain text. Form fields and app settings
 * are read and logged first. The code then goes through Utility.CheckParamKey and a 16-digit
 * pattern, and only a code passing both reaches the remote step. That step resolves the client IP
 * through Utility.GetClientIP and Utility.Extract, gets an access token from TokenManager, and
 * posts everything with RestSharp as a URL-encoded form. Every path ends by writing the reply
 * string, which stays null when an exception escapes, so the client then receives an empty body.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Configuration;
using DRANENEX.Sup8.OAuth.ClientSdk;
using System.Text.RegularExpressions;
using RestSharp;
using Ellavan.Logger;
using Newtonsoft.Json;

namespace ellavan.web.Ajax
{
    /// <summary>
    /// FWcode 的摘要说明
    /// </summary>
    public class FWcode : IHttpHandler, IRequiresSessionState
    {

        /// <summary>
        /// 处理输出信息
        /// </summary>
        /// <param name="context"></param>
        public void ProcessRequest(HttpContext context)
        {
            String reply = null;
            // Per-request id that tags each log line of this call; it is separate from event_id,
            // which is the value sent to the remote service.
            String guid = Guid.NewGuid().ToString().Replace("-", "").Trim();
            // Taken in UTC on entry so the OUT log line reports the whole handling time, including
            // the token fetch and the remote call.
            DateTime requestTime = DateTime.Now.ToUniversalTime();//记录接收到请求的时间
            try
            {
                context.Response.ContentType = "text/plain";
                String language = context.Request.Form["language"];
                String accode = context.Request.Form["accode"];
                String info = context.Request.Form["info"];
                String channelType = context.Request.Form["channelType"];
                String ipResult = string.Empty;
                String ipAddress = string.Empty;
                // The pattern is unanchored, so any run of 16 consecutive digits anywhere in
                // accode passes; both "1234567890123456" and "x1234567890123456y" match.
                Regex regex = new Regex(@"(\d{16})");
                var event_id = Guid.NewGuid().ToString().Replace("-", "").Trim();    //调用方自定义唯一标识（和OAuth的uuid不是一回事），建议是guid,必传
                String tokenurl = ConfigurationManager.AppSettings["tokenurl"].Trim();
                String fwurl = ConfigurationManager.AppSettings["fwurl"].Trim();
                String accessKey = ConfigurationManager.AppSettings["accessKey"].Trim();
                String accessSecret = ConfigurationManager.AppSettings["accessSecret"].Trim();
                String app_key = ConfigurationManager.AppSettings["app_key"].Trim();
                String v = ConfigurationManager.AppSettings["v"].Trim();
                String EnterpriseNo = ConfigurationManager.AppSettings["EnterpriseNo"].Trim();
                // Only an empty posted value falls back to the configured channelType; an absent
                // field arrives as null and is passed on as null.
                if (channelType == "")
                {
                    channelType = ConfigurationManager.AppSettings["channelType"].Trim();
                }
                String method = ConfigurationManager.AppSettings["method"].Trim();
                String ToInfo = ConfigurationManager.AppSettings["ToInfo"].Trim();
                // The secret is masked in the log, while the other settings and inputs are written
                // as received.
                AppLog.Write("IN1-[guid:" + guid + "][tokenurl:" + tokenurl + "] [accessKey:" + accessKey + "] [acCode:" + accode + "] [accessSecret:******] [language:" + language + "] [app_key:" + app_key + "] [channeltype:" + channelType + "][ EnterpriseNo:" + EnterpriseNo + "] [v:" + v + "][event_id:" + event_id + "][WebBrowser:" + info + "]");

                // CheckParamKey returns true when it finds a keyword, so this branch is the
                // accepted case. A null language or accode makes the regex call inside it throw;
                // the outer catch logs that and reply stays null.
                if (!Utility.CheckParamKey(language, accode))
                {
                    if (regex.IsMatch(accode))
                    {
                        try
                        {
                            // Takes the first dotted IPv4 address out of what GetClientIP
                            // returned; when none is found the result is an empty string and ip is
                            // sent empty.
                            ipResult = Utility.Extract(1, Utility.GetClientIP());
                            AppLog.Write(" ipResult address：" + ipResult.Trim());

                            ipAddress = ipResult.Trim();

                            TokenManager tokenManager = new TokenManager(tokenurl, accessKey, accessSecret);
                            String token = tokenManager.GetToken();
                            String message = tokenManager.Message;
                            // An empty token is only logged together with TokenManager's message;
                            // the request below is still built and sent with it.
                            if (string.IsNullOrEmpty(token))
                            {
                                AppLog.Write("[message:" + message + "]");
                            }

                            var client = new RestClient(fwurl);
                            var request = new RestRequest(Method.POST);
                            request.AddHeader("Content-Type", "application/x-www-form-urlencoded");
                            // The app_key form parameter is filled from the accessKey setting.
                            request.AddParameter("app_key", accessKey);
                            request.AddParameter("access_token", token);
                            request.AddParameter("event_id", event_id);
                            request.AddParameter("method", method);
                            // The business fields travel as one JSON string in the bizparams form
                            // field, with property names exactly as declared here, e.g. AcCode and
                            // txt_WebBrowser.
                            var bizparams = new
                            {
                                ToInfo = ToInfo,
                                ip = ipAddress,
                                txt_WebBrowser = info,
                                channelType = channelType,
                                language = language,
                                AcCode = accode
                            };

                            request.AddParameter("bizparams", JsonConvert.SerializeObject(bizparams));
                            var restResponse = client.Execute(request);
                            // The response content becomes the handler's reply unchanged; no
                            // status code is checked.
                            reply = restResponse.Content;
                            DateTime replyTime = DateTime.Now.ToUniversalTime();//记录返回时间
                            TimeSpan ts = replyTime.Subtract(requestTime);
                            // Elapsed time is logged as whole seconds plus the millisecond part,
                            // so 1.234 s is written as "T1-234".
                            AppLog.Write("OUT-[guid:" + guid + "][reply:" + reply + "] T" + (int)ts.TotalSeconds + "-" + ts.Milliseconds);
                        }
                        catch (Exception ex)
                        {
                            AppLog.Write("[guid:" + guid + "] AC Code:" + accode + "--event_id:" + event_id + ex.Message + "--" + ex.Source + "--" + ex.StackTrace, AppLog.LogMessageType.Error, ex);
                            // Rethrowing passes the exception to the outer catch, so it is logged
                            // a second time and reply stays null.
                            throw;
                        }
                    }
                    else
                    {
                        // A code without 16 consecutive digits gets this fixed rejection text
                        // instead of a remote call.
                        reply = "code is invalid 【非正常提交】";

                        AppLog.Write("[guid:" + guid + "]AC Code:" + accode + "--event_id:" + event_id + "-result:" + reply);
                    }
                }
                else
                {
                    // Reply used when CheckParamKey found a keyword in language or accode.
                    reply = "参数存在关键字";

                    AppLog.Write("[guid:" + guid + "]AC Code:" + accode + "--event_id" + event_id + "-result:" + reply);
                }
            }
            catch (Exception ex)
            {
                // Catches every failure so that the write below still runs.
                AppLog.Write(ex.StackTrace + ex.Message, AppLog.LogMessageType.Fatal);
            }
            // Runs on every path; a null reply writes nothing, which gives an empty text/plain
            // body.
            context.Response.Write(reply);
        }



        /// <summary>
        /// 是否可以被再次使用
        /// </summary>
        public bool IsReusable
        {
            get
            {
                // False makes ASP.NET create a new handler instance for each request.
                return false;
            }
        }
    }
}
