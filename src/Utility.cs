/*
 * Static helpers for request handling: client IP lookup from server variables, IPv4 extraction
 * from text, cookie writing, reading and clearing, a keyword screen for input values, and random
 * hex codes. GetClientIP reads one configured header and trims it to its first entry. GetIPAddress
 * walks the forwarded list for a non-private address before falling back to the connection
 * address. The cookie writers call CheckParamKey first and skip, without any error, a key or value
 * it flags.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using Ellavan.Logger;

namespace ellavan.web
{
    public class Utility
    {
        private static readonly Regex extractIpText =
            new Regex(@"([\d]{1,3}\.[\d]{1,3}\.[\d]{1,3}\.[\d]{1,3}(?![\d])*)+", RegexOptions.Multiline);

        /// <summary>
        /// Returns the first length hex characters of a new GUID with its dashes removed, so 10 to
        /// 32 characters from 0-9 and a-f; any length outside that range gives an empty string.
        /// </summary>
        public static string DigitCode(int length)
        {
            String digitcode = "";
            if (10 <= length && length <= 32)
            {
                digitcode = Guid.NewGuid().ToString().Replace("-", "").Substring(0, length);

            }
            return digitcode;
        }

        /// <summary>
        /// 提取IP地址
        /// </summary>
        public static string Extract(int index, string iptext)
        {
            // index is 1-based, so 1 returns the first address found. An index past the match
            // count returns an empty string. index must still be at least 1, and iptext must not
            // be null, or Matches throws.
            var matchCollection = extractIpText.Matches(iptext);

            if (index - 1 >= matchCollection.Count)
            {
                return string.Empty;
            }

            return matchCollection[index - 1].Value;
        }

        /// <summary>
        /// 写cookie值
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void SetCookie(string key, string value, int expiresMonth)
        {
            // Both key and value must pass the keyword screen; if either one is flagged, no cookie
            // is written.
            if (!CheckParamKey(key) && !CheckParamKey(value))
            {
                HttpCookie _Cookie = new HttpCookie(key);
                _Cookie.Value = value;
                // Lifetimes under one month are raised to one, so 0 or -3 both give a cookie that
                // expires one month from now.
                if (expiresMonth<1)
                {
                    expiresMonth = 1;
                }
                _Cookie.Expires = DateTime.Now.AddMonths(expiresMonth);
                HttpContext.Current.Response.Cookies.Add(_Cookie);

            }
        }
        /// <summary>
        /// 读cookie值
        /// </summary>
        /// <param name="key"></param>
        /// <returns>cookie值</returns>
        public static string getCookie(string key)
        {
            try
            {
                // A missing cookie yields null here and the dereference throws, so the catch turns
                // an absent cookie into an empty string.
                return HttpContext.Current.Request.Cookies[key].Value;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }


        /// <summary>
        /// 清除cookie值
        /// </summary>
        /// <param name="key"></param>
        public static void clearCookie(string key)
        {
            if (!CheckParamKey(key))
            {
                HttpCookie _Cookie = new HttpCookie(key);

                // An expiry date in the past tells the browser to delete the cookie; sending a new
                // cookie with the same name replaces the old one.
                _Cookie.Expires = DateTime.Now.AddDays(-1);

                _Cookie.Value = string.Empty;

                HttpContext.Current.Response.Cookies.Add(_Cookie);
            }
        }
        
        
        /// <summary>
        /// 检查参数中是否存在非法字符
        /// </summary>
        /// <param name="str"></param>
        /// <returns>true:存在非法字符 false:不存在非法字符</returns>
        public static bool CheckParamKey(params object[] str)
        {

            // Each argument is cast to string, so a non-string argument throws
            // InvalidCastException and a null one makes IsMatch throw ArgumentNullException.
            foreach (string s in str)
            {
                // Matching is case-insensitive and unanchored: a listed word, ':' or '"' anywhere
                // in a value counts as a hit, so "zh:cn" returns true and "en-us" returns false.
                var keywords = @"select|insert|delete|from|count\(|drop table|update|truncate|asc\(|mid\(|char\(|xp_cmdshell|exec   master|netlocalgroup administrators|:|net user|""|or|and";

                if (System.Text.RegularExpressions.Regex.IsMatch(s, keywords, System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                {
                    // Stops at the first flagged value; true means a keyword was found.
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 取客户端的IP地址
        /// </summary>
        /// <returns>客户端IP</returns>
        public static string GetClientIP()
        {
            string clientIP = string.Empty;
            try
            {
                System.Collections.Specialized.NameValueCollection header = HttpContext.Current.Request.ServerVariables;
                string ipGetType = string.Empty;
                try
                {
                    // The header to read comes from the ipgetType setting and defaults to
                    // X-Forwarded-For; a setting of REMOTE_ADDR would read the connection address
                    // instead.
                    ipGetType = System.Configuration.ConfigurationManager.AppSettings["ipgetType"] ?? "HTTP_X_FORWARDED_FOR";
                }
                catch (Exception)
                {
                    ipGetType = "HTTP_X_FORWARDED_FOR";
                }
                // All three candidate sources are logged on every call, so the chosen header can
                // be compared with the others.
                AppLog.Write("GetClientIP：" + "[ClientIPGetType:" + ipGetType + "][REMOTE_ADDR:" + header.Get("REMOTE_ADDR") + "][HTTP_X_FORWARDED_FOR:" + header.Get("HTTP_X_FORWARDED_FOR") + "] [HTTP_CLIENT_IP:" + header.Get("HTTP_CLIENT_IP") + "]");
                // Null when the chosen header is absent, and that null is returned as it is.
                clientIP = header.Get(ipGetType);
                if (!string.IsNullOrEmpty(clientIP))
                {
                    // Keeps the first entry of a forwarded list; a single ':' is an IPv4 port and is
                    // trimmed, while an IPv6 address is kept whole.
                    if (clientIP.Contains(',')) clientIP = clientIP.Split(',')[0].Trim();
                    else if (clientIP.Contains(' ')) clientIP = clientIP.Split(' ')[0].Trim();
                    else if (clientIP.Count(c => c == ':') == 1) clientIP = clientIP.Split(':')[0].Trim();
                }

            }
            catch (Exception e)
            {
                // Failures are logged and an empty string is returned instead of an exception.
                AppLog.Write("GetClientIP--" + e.Message + "--" + e.Source + "--" + e.StackTrace + "--" + e.TargetSite, AppLog.LogMessageType.Fatal);
            }

            return clientIP;
        }
        /// <summary>
        /// 经过负载均衡获取真实IP
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public static string GetClientIPLoadBalance(HttpContext ctx)
        {
            // Returns the raw X-Forwarded-For value, possibly a comma list, or null when it is
            // absent; nothing is split or checked.
            System.Collections.Specialized.NameValueCollection header = ctx.Request.ServerVariables;
            return header.Get("HTTP_X_FORWARDED_FOR");

        }

        /// <summary>
        /// 获取IP
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public static string GetClientIP(HttpContext ctx)
        {
            // Returns REMOTE_ADDR as it is, without parsing.
            System.Collections.Specialized.NameValueCollection header = ctx.Request.ServerVariables;
            return header.Get("REMOTE_ADDR");
        }

        /// <summary>
        /// 获得用户端IP地址的方法2
        /// </summary>
        /// <returns></returns>
        public static string GetClientIP2(HttpContext ctx)
        {
            // Returns the HTTP_CLIENT_IP server variable, which is null when the client sent no
            // such header.
            System.Collections.Specialized.NameValueCollection header = ctx.Request.ServerVariables;
            return header.Get("HTTP_CLIENT_IP");
        }

        /// <summary>
        /// 获取IP(启用较少，使用GetClientIP)
        /// </summary>
        /// <returns></returns>
        public static string GetIPAddress()
        {
            string strIPAddress = string.Empty; //用户IP
            try
            {
                //查看是否有代理
                strIPAddress = HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
                //如果有代理则取第一个非内网地址，否则直接取IP值
                if (strIPAddress != null && strIPAddress != string.Empty)
                {
                    // A forwarded value without a dot holds no IPv4 address and is dropped, so the
                    // fallbacks below apply.
                    if (strIPAddress.IndexOf(".") == -1)
                    {
                        strIPAddress = null;
                    }
                    else if (strIPAddress.IndexOf(".") != -1)
                    {
                        strIPAddress = strIPAddress.Replace(" ", "").Replace("'", "");
                        string[] forwardedIPs = strIPAddress.Split(",;".ToCharArray());
                        for (int i = 0; i < forwardedIPs.Length; i++)
                        {
                            if (IsIPAddress(forwardedIPs[i])
                                && forwardedIPs[i].Substring(0, 3) != "10."
                                && forwardedIPs[i].Substring(0, 7) != "192.168"
                                && forwardedIPs[i].Substring(0, 7) != "172.16.")
                            {
                                return forwardedIPs[i]; //找到不是内网的地址
                            }
                        }
                        strIPAddress = null; // only private or invalid addresses: REMOTE_ADDR is taken below
                    }
                    else if (IsIPAddress(strIPAddress)) //代理即是IP格式
                    {
                        return strIPAddress;
                    }
                    else
                    {
                        strIPAddress = null; //代理中的内容非IP，取IP
                    }

                }

                if (strIPAddress == null || strIPAddress == string.Empty)
                {
                    // Connection address, used when the forwarded header gave nothing usable.
                    strIPAddress = HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];
                }

                //最后判断获取是否成功，并检查IP地址的格式（检查其格式非常重要）
                if (strIPAddress == null || strIPAddress == string.Empty)
                {
                    // Last fallback, used when REMOTE_ADDR is empty too.
                    strIPAddress = HttpContext.Current.Request.UserHostAddress;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged, and whatever strIPAddress held at that point is returned,
                // possibly null.
                AppLog.Write("GetIPAddress：如果有代理则取第一个非内网地址" + ex.Message, AppLog.LogMessageType.Error, ex);
            }
            return strIPAddress;
        }


        ///<summary>   
        ///检查IP地址格式   
        ///</summary>   
        ///<param name="strIP">待检查的IP地址</param>   
        ///<returns>true or false</returns>   
        private static bool IsIPAddress(string strIp)
        {
            if (strIp == null || strIp == string.Empty || strIp.Length < 7 || strIp.Length > 15) return false;

            string regformat = @"^\d{1,3}[.]\d{1,3}[.]\d{1,3}[.]\d{1,3}$";

            Regex regex = new Regex(regformat, RegexOptions.IgnoreCase);
            // Only the shape is checked: four groups of one to three digits separated by dots.
            return regex.IsMatch(strIp);
        }
    }
}
