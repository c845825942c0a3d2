using System;
using System.Web;
using Melleto.Core;
using Melleto.Data;

namespace Melleto.Web
{
    /// <summary>
    /// IIS系统处理类……
    /// </summary>
    public class _Globals : HttpApplication 
    {
        public _Globals()
        {
        }

        /// <summary>
        /// IIS系统开启……
        /// </summary>
        protected void Application_Start()
        {
            SiteSQL.Conn = SiteDat.SQLStr;
            SiteDat.LanName = SiteLoad.Scheme.Locale;
        }

        /// <summary>
        /// IIS全局异常处理……
        /// </summary>
        /// <param name="sender">Global.asax</param>
        /// <param name="e">Application_Error</param>
        protected void Application_Error(object sender, EventArgs e)
        {
            Exception varExc = Server.GetLastError();
            // Save ends the response, so the error is cleared before it.
            Server.ClearError();
            new FunERR().Save( varExc );
        }
    }
}
