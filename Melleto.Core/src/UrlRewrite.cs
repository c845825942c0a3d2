/*
 * HTTP module that passes each request path through the SiteDat rewrite rules at the start of the
 * request and rewrites it internally when a rule matches; other paths are left untouched.
 */
using System;
using System.Web;

namespace Melleto.Core
{
    public class UrlRewrite : IHttpModule {
        void IHttpModule.Dispose() {
        }

        public void Init(HttpApplication objApp) {
            objApp.BeginRequest += new EventHandler(this.Rewrite_BeginRequest);
        }

        private void Rewrite_BeginRequest(object sender, EventArgs e) {
            HttpApplication objApp = sender as HttpApplication;
            string urlVal = SiteDat.GetUrl(objApp.Context.Request.Path);
            if (!String.IsNullOrEmpty(urlVal))
                objApp.Context.RewritePath(urlVal);
        }
    }
}
