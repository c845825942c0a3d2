/*
 * HTTP module that compresses each response according to the request's Accept-Encoding header. It
 * wraps the response filter at the start of the request and declares the chosen encoding in
 * Content-encoding.
 */
using System;
using System.Web;
using System.IO.Compression;

namespace Melleto.Core
{
    public class UrlDeflate : IHttpModule {
        void IHttpModule.Dispose() {
        }

        void IHttpModule.Init(HttpApplication context) {
            context.BeginRequest += context_BeginRequest;
        }

        private void context_BeginRequest(object sender, EventArgs e) {
            HttpApplication app = sender as HttpApplication;
            string strEncoding = app.Request.Headers.Get("Accept-encoding");
            if (String.IsNullOrEmpty(strEncoding))
                return;
            // A plain substring test, so deflate wins whenever both are listed; a missing header,
            // or one with neither value, leaves the response uncompressed.
            if (strEncoding.Contains("deflate")) {
                app.Response.Filter = new DeflateStream(app.Response.Filter, CompressionMode.Compress, true);
                app.Response.AddHeader("Content-encoding", "deflate");
            } else if (strEncoding.Contains("gzip")) {
                app.Response.Filter = new GZipStream(app.Response.Filter, CompressionMode.Compress, true);
                app.Response.AddHeader("Content-encoding", "gzip");
            }
        }
    }
}
