/*
 * Handles admin actions on comments, chosen by the numeric "exe" query value. Values 1, 2 and 3
 * call DeleteComment, ShieldComment and CancelComment on RemarkData with the "var" id and the
 * author's ID, then reset SiteLoad.Scheme and SiteLoad.RecentComment. Any other value renders a
 * paged HTML table of the author's comments, five per page. Each row carries links that pass the
 * same action numbers back as the second argument of $.Run.
 */
using System.Web;

using Melleto.Core;
using Melleto.Data;

namespace Melleto.Web.Adm
{
    public class AdmRemtab : _AdmBase
    {
        public void OutWrite()
        {
            CheckAuthor();
            // The links written in the default branch use 1 for delete, 2 for shield and 3 for
            // unshield, matching the cases below.
            int exe = SiteFun.ParseInt(Request.QueryString["exe"]);
            switch (exe)
            {
                case 1:
                    int dID = SiteFun.ParseInt(Request.QueryString["var"]);
                    new RemarkData().DeleteComment(dID, Author.ID);
                    // Each of the three actions resets these same two SiteLoad values after
                    // changing a comment. RecentComment feeds the sidebar list built in
                    // SitePans.RecentCommentPanel.
                    SiteLoad.Scheme = null;
                    SiteLoad.RecentComment = null;
                    break;
                case 2:
                    int sID = SiteFun.ParseInt(Request.QueryString["var"]);
                    new RemarkData().ShieldComment(sID, Author.ID);
                    SiteLoad.Scheme = null;
                    SiteLoad.RecentComment = null;
                    break;
                case 3:
                    int uID = SiteFun.ParseInt(Request.QueryString["var"]);
                    new RemarkData().CancelComment(uID, Author.ID);
                    SiteLoad.Scheme = null;
                    SiteLoad.RecentComment = null;
                    break;
                default:
                    // Any nonzero sid sets the boolean filter argument of AdminsComment. The
                    // caption link passes 1 in this position, and the pager keeps whatever sid it
                    // got.
                    int oSid = SiteFun.ParseInt(Request.QueryString["sid"]);
                    int oIdx = SiteFun.ParseInt(Request.QueryString["idx"]);
                    // A page index of zero or below is replaced by 1, so a missing "idx" shows the
                    // first page.
                    oIdx = (oIdx <= 0) ? 1 : oIdx;
                    // Five rows per page. The same value goes to FunMPG, so the pager's page count
                    // matches the rows fetched.
                    byte rPage = 5;

                    Response.Write("<div id=\"AdmRemtab\"><table class=\"oTable eTable\" cellpadding=\"0\" cellspacing=\"0\">");

                    Response.Write("<caption><a href=\"javascript:$.Run(4,0,1,0);\">只显示被屏蔽的评论</a></caption>");

                    RemarkList aList = new RemarkData().AdminsComment(Author.ID, (oSid != 0), oIdx, rPage);

                    string oOptions = string.Empty, oLabel = string.Empty;
                    foreach (RemarkItem oAV in aList)
                    {
                        // Shielded comments get an unshield link (action 3) with class "can"; the
                        // rest get a shield link (action 2) with class "sed".
                        oOptions = (oAV.Shield) ?
                            string.Format("<a id=\"cvOS_{0}\" class=\"can\" href=\"javascript:$.Run(4,3,{0})\" title=\"{1}\">{2}</a>",
                            oAV.ID, SiteDat.GetLan("UnShiledCommentTip"), SiteDat.GetLan("UnShiledCommentBtn")) :
                            string.Format("<a id=\"cvOS_{0}\" class=\"sed\" href=\"javascript:$.Run(4,2,{0})\" title=\"{1}\">{2}</a>",
                            oAV.ID, SiteDat.GetLan("ShiledCommentTip"), SiteDat.GetLan("ShiledCommentBtn"));

                        // Without a stored site the label is empty, so no link is written for that
                        // commenter.
                        oLabel = string.IsNullOrEmpty(oAV.UserSite) ? "" :
                            string.Format("<a class=\"site\" href=\"{0}\" target=\"_blank\">{0}</a>", SiteFun.HtmlEncode(oAV.UserSite));

                        // Comment text is HTML-encoded before FunUBB.Parse, so UBB markup is
                        // turned into HTML only after the user's own markup has been escaped. The
                        // row id "cv_" plus the comment ID gives each row a distinct id.
                        Response.Write(string.Format("<tr id=\"cv_{3}\"><td><h5>{1} 于 {2} 发表评论：</h5>" +
                                "<div class=\"cvA\"><a class=\"mail\" href=\"mailto:{4}\">{4}</a>{5}<a class=\"host\">{6}</a></div>" +
                                "<div class=\"cvC\">{0}</div>" +
                                "<div class=\"cvO\"><a class=\"del\" href=\"javascript:$.Run(4,1,{3})\" title=\"{11}\">{10}</a>{8}</div></td></tr>",
                                FunUBB.Parse(SiteFun.HtmlEncodeFull(oAV.Content)), SiteFun.HtmlEncode(oAV.UserName), oAV.Publish.ToString(SiteLoad.Scheme.FormatsDT), oAV.ID,
                                SiteFun.HtmlEncode(oAV.UserMail), oLabel, SiteFun.HtmlEncode(oAV.Address), oIdx, oOptions,
                                SiteDat.GetLan("ConfirmDelComment"), SiteDat.GetLan("Delete"), SiteDat.GetLan("DelCommentTip")));
                    }

                    // The pattern keeps the current sid, so moving between pages stays inside the
                    // same filter. Its literal {0} is left for FunMPG to fill. aList.Number is the
                    // figure handed to the pager, while the loop above ran over the rows in aList.
                    Response.Write(string.Format("<tfoot><tr><td>{0}</td></tr></tfoot>", 
                        FunMPG.Make(aList.Number, rPage, oIdx, "javascript:$.Run(4,0," + oSid + ",{0});")));

                    Response.Write("</table></div>");
                    break;
            }
        }

    }
}
