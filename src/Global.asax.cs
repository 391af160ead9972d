/*
 * Application hooks, of which only startup does work: it sets up AppLog and writes one start
 * message, while the end, error and session handlers are empty.
 */
using System;
using DRANENEX.Code2D;
using Ellavan.Logger;

namespace ellavan.web
{
    public class Global : System.Web.HttpApplication
    {

        void Application_Start(object sender, EventArgs e)
        {
            // 在应用程序启动时运行的代码
            AppLog.Init();
            // Written after AppLog.Init, so logging is set up before its first use.
            AppLog.Write("Ellavan.web 项目启动……");
        }

        void Application_End(object sender, EventArgs e)
        {

            
        }

        void Application_Error(object sender, EventArgs e)
        {
            // 在出现未处理的错误时运行的代码
        }

        void Session_Start(object sender, EventArgs e)
        {

        }

        void Session_End(object sender, EventArgs e)
        {
     
        }
    }
}
