/*
 * Returns a fixed XML manifest for weblog clients, listing which posting features the blog
 * supports.
 */
using System;
using System.Web;
using Melleto.Core;

namespace Melleto.Web.Get {
    ///
    /// Weblog的Blog
    ///
    public class SiteGetWLW {
        public void OutWrite() {
            #region 过程
            HttpResponse oResponse = HttpContext.Current.Response;
            oResponse.ContentType = "application/xml";
            // Only the image URL varies, built from Neturl. Option values such as 20 recent posts,
            // no scripts and no multiple categories are literals in this string.
            oResponse.Write(String.Format("<?xml version=\"1.0\" encoding=\"utf-8\"?><manifest xmlns=\"http://schemas.microsoft.com/wlw/manifest/weblog\"><weblog><imageUrl>{0}Images/favicon.gif</imageUrl></weblog><options><supportsScripts>No</supportsScripts><supportsTrackbacks>Yes</supportsTrackbacks><supportsKeywords>Yes</supportsKeywords><supportsEmbeds>No</supportsEmbeds><supportsPostAsDraft>Yes</supportsPostAsDraft><supportsHtmlTitles>No</supportsHtmlTitles><supportsEmptyTitles>No</supportsEmptyTitles><maxRecentPosts>20</maxRecentPosts><supportsFileUpload>Yes</supportsFileUpload><supportsCustomDate>Yes</supportsCustomDate><supportsCategories>Yes</supportsCategories><supportsMultipleCategories>No</supportsMultipleCategories><supportsSlug>Yes</supportsSlug></options><views><default>WebLayout</default></views></manifest>", SiteDat.Neturl));
            #endregion
        }
    }
}
