/*
 * Renders the admin attachment page as one HTML string. It first calls CheckAuthor, then reads the
 * page number from the "idx" query value and loads the current author's attachments for that page,
 * 15 per page. Each attachment becomes a table row with an edit link, a delete link and an open
 * link. A pager and a form follow, and the form's action changes only when "exe" is "Mod" and a
 * non-empty id is given.
 */
using System.Text;
using Melleto.Core;
using Melleto.Data;

namespace Melleto.Web.Adm {
    /// <summary>
    /// 管理附件
    /// </summary>
    public class AdminManAttach : _AdmBase {
        public void OutWrite() {
            // Called before Author.ID is read when the attachments are selected below.
            CheckAuthor();
            var intCurPage = SiteFun.ParseInt(Request.QueryString["idx"]);
            // A missing, zero or negative page number falls back to page 1, so idx=-3 shows the
            // first page.
            intCurPage = (intCurPage <= 0 ? 1 : intCurPage);            
            var sb = new StringBuilder("<div id=\"AdmManAuthor\">");
            sb.AppendFormat("<h4>{0}</h4>", SiteDat.GetLan("AdmManAttach"));
            var oAttachData = new AttachData();
            var oAttachList = oAttachData.SelectAttach(Author.ID, 0, intCurPage, 15);
            // The pager gets the total count and the same page size of 15 as the query above, so
            // the two numbers must stay equal; {0} in the URL template receives each page index.
            var strPG = FunMPG.Make(oAttachList.Number, 15, intCurPage, "Control.ashx?act=ManAttach&idx={0}");
            sb.Append("<table cellpadding=\"6\" cellspacing=\"1\" width=\"96%\" style=\"background:#CEC8B9; text-align: center;\"><tbody style=\"background:#F1F0EB;\">");
            foreach (AttachItem oAttachItem in oAttachList) {
                var strFile = oAttachItem.Filename + "." + oAttachItem.Suffix;
                // Attachments are stored in one folder per month, named from the publish time as
                // yyMM, and the file name is Prefix, an underscore, then Filename.Suffix.
                var strFileU = SiteDat.Neturl + "Attach/month_" + oAttachItem.Publish.ToString("yyMM") + "/" + oAttachItem.Prefix + "_" + strFile;
                // Placeholder {5}, the attachment ID, feeds both the edit and the delete link, and
                // {4}, the suffix, picks the icon image. The delete link asks for confirmation in
                // the browser before navigating.
                sb.AppendFormat("<tr><td width=\"136\"><a href=\"Control.ashx?act=ManAttach&exe=Mod&id={5}\">编辑文件名</a>&nbsp;|&nbsp;<a href=\"javascript:if(confirm('你是否真的删除这个附件吗？')) location='Control.ashx?act=ManAttach&exe=Del&id={5}'\">删除附件</a></td><td style=\"text-align: left;\"><img src=\"{3}Images/Attach/file_{4}.gif\" /><a href=\"{0}\" title=\"打开附件\">{1}</a></td><td>{2}</td></tr>", strFileU, strFile, oAttachItem.Publish.ToString("yyyy-MM-dd HH:mm"), SiteDat.Relurl, oAttachItem.Suffix, oAttachItem.ID);
            }
            sb.Append("</tbody></table>" + strPG);
            // By default the form posts to exe=Add, and the "AddNew" text labels both the legend
            // and the submit button.
            string urlAct = "Control.ashx?act=ManAttach&exe=Add", urlLan = SiteDat.GetLan("AddNew");
            var userExe = Request.QueryString["exe"];
            if (userExe != null) {
                switch (userExe) {
                    case "Sav":
                    case "Add":
                        break;
                    case "Mod":
                        var strId = SiteFun.ParseStr(Request.QueryString["id"]);
                        // With an empty or missing id the form keeps the Add action.
                        if (!string.IsNullOrEmpty(strId)) {
                            urlAct = "Control.ashx?act=ManAttach&exe=Sav&id=" + strId;
                        }
                        break;
                    case "Del":
                        break;
                }
            }
            sb.AppendFormat("<div id=\"AdmModAuthor\"><form id=\"amAuForm\" method=\"post\" action=\"{0}\"><fieldset>", urlAct);
            sb.AppendFormat("<legend>{0}</legend>", urlLan);
            sb.AppendFormat("<div></div>");
            sb.AppendFormat("<div><label></label><input class=\"Submit\" type=\"submit\" name=\"amAuSubmit\" id=\"amAuSubmit\" value=\"{0}\" /></div>", urlLan);
            sb.Append("</fieldset></form></div></div>");
            Response.Write(sb.ToString());
        }
    }
}
