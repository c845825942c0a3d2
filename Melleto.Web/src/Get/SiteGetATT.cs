/*
 * Writes an HTML table of one admin's attachments in a NatID group, ten per page, with insert
 * links, hover previews and page links. The response is marked uncacheable first. If
 * SiteLoad.GetAdmin gives ID 0, nothing is written after the headers.
 */
using System;
using System.Web;
using Melleto.Core;
using Melleto.Data;

namespace Melleto.Web.Get {
    ///
    /// Attach Get
    ///
    public class SiteGetATT {

        public void OutWrite(Byte bteNatID, Int32 intCurPG) {
            #region 过程
            HttpResponse o_Response = HttpContext.Current.Response;
            o_Response.Cache.SetCacheability(HttpCacheability.NoCache);
            o_Response.Cache.SetNoStore();
            o_Response.ContentType = "text/html";

            int intAdmin = SiteLoad.GetAdmin().ID;
            if (intAdmin == 0) {
                return;
            }

            o_Response.Write("<table cellspacing=\"0\" cellpadding=\"0\"><colgroup><col id=\"Name\" /><col id=\"Date\" /></colgroup><tbody>");

            // Page 0 is read as page 1; any other value is passed on unchanged.
            intCurPG = intCurPG == 0 ? 1 : intCurPG;
            Byte bteAtlMax = 10;
            AttachList oAttachList = new AttachData().SelectAttach(intAdmin, bteNatID, intCurPG, bteAtlMax);
            String strFilButton, strFilUrl;
            foreach (AttachItem oAttachItem in oAttachList) {
                strFilButton = oAttachItem.Filename + "." + oAttachItem.Suffix;
                // The URL is Neturl, then Attach/month_ plus the two-digit year and month of
                // Publish, then Prefix_Filename.Suffix. For example Prefix p1, Filename pic and
                // Suffix jpg end in /p1_pic.jpg.
                strFilUrl = String.Concat(SiteDat.Neturl, "Attach/month_", oAttachItem.Publish.ToString("yyMM"), "/", oAttachItem.Prefix, "_", strFilButton);

                o_Response.Write(string.Format("<tr><td><img src=\"{3}Client/Attach/file_{4}.gif\" onmouseover=\"ShowPic(this,'{0}');\" onmouseout=\"HidePic();\" /><a href=\"javascript:SetUrl('{0}');\" title=\"插入图片\">{1}</a></td><td>{2}</td></tr>", strFilUrl, strFilButton, oAttachItem.Publish.ToString("yyyy-MM-dd HH:mm"), SiteDat.Relurl, oAttachItem.Suffix));
            }

            o_Response.Write("</tbody></table><img id=\"PicPriview\" style=\"display:none;border:#666666 1px solid;padding:5px;position:absolute;\" />");

            // Page links use the list's Number, the same page size of 10 and the normalized page.
            o_Response.Write(FunMPG.Make(oAttachList.Number, bteAtlMax, intCurPG, "javascript:BrowserServer({0})"));
            #endregion
        }

    }
}
