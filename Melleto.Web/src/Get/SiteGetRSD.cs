/*
 * Writes an RSD discovery document that advertises a MetaWeblog API at XMLRPC.ashx as the
 * preferred API, named with the site's HTML-encoded caption.
 */
using System;
using System.Web;
using Melleto.Core;
using Melleto.Data;

namespace Melleto.Web.Get
{
    /// <summary>
    /// 生成 RSD服务
    /// </summary>
    public class SiteGetRSD
    {
        /// <summary>
        /// 生成 rsd.aspx 的XML
        /// </summary>
        public void OutWrite()
        {
            HttpResponse cfg_Response = HttpContext.Current.Response;
            cfg_Response.ContentType = "application/xml";

            // Placeholder {1}, the site base URL, is reused for the engine link, the home page and
            // the API link. The blog ID is fixed at 1.
            cfg_Response.Write(String.Format("<?xml version=\"1.0\" encoding=\"utf-8\"?><rsd version=\"1.0\" xmlns=\"http://archipelago.phrasewise.com/rsd\"><service><engineName>{0}</engineName><engineLink>{1}</engineLink><homePageLink>{1}Default.aspx</homePageLink><apis><api name=\"MetaWeblog\" preferred=\"true\" apiLink=\"{1}XMLRPC.ashx\" blogID=\"{2}\"></api></apis></service></rsd>",
                SiteFun.HtmlEncode(SiteLoad.Scheme.Caption), SiteDat.Neturl, 1));
        }
    }
}
