/*
 * Serves the admin keyword-filter page. A POST with a non-empty amFilter value is saved through
 * SchemeData and ends the request with no output. Any other request renders a form holding the
 * current filter text.
 */
using System.Web;
using System.Text;

using Melleto.Core;
using Melleto.Data;

namespace Melleto.Web.Adm
{
    /// <summary>
    /// 关键词过滤
    /// </summary>
    public class AdmAdsman : _AdmBase
    {
        /// <summary>
        /// 输出渲染
        /// </summary>
        public void OutWrite()
        {
            CheckAuthor();
            if (!string.IsNullOrEmpty(Request.Form["amFilter"]))
            {
                SchemeData oData = new SchemeData();
                oData.UpdateFilter(SiteFun.ParseStr(Request.Form["amFilter"]));
                // Clearing the cached scheme makes the next SiteLoad.Scheme read pick up the saved
                // filter.
                SiteLoad.Scheme = null;
                return;
            }
            StringBuilder strFilter = new StringBuilder("<div id=\"AdmFilters\">");
            strFilter.Append("<form id=\"amFiForm\">");
            // The filter text is HTML-encoded so that markup stored in it stays inside the
            // textarea as plain text.
            strFilter.AppendFormat("<p class=\"iut\"><label>{1}{2}</label><br /><textarea cols=\"108\" rows=\"9\" id=\"amFilter\" name=\"amFilter\">{0}</textarea></p>", SiteFun.HtmlEncode(SiteLoad.Scheme.Filter), SiteDat.GetLan("KeywordFilter"), SiteDat.GetLan("MarksColon"));
            strFilter.AppendFormat("<p class=\"btn\"><input type=\"submit\" id=\"amFiSubmit\" name=\"amFiSubmit\" value=\"{0}\" /></p>", SiteDat.GetLan("Edit"));
            strFilter.Append("</form></div>");
            Response.Write(strFilter.ToString());
        }
    }
}
