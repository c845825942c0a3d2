/*
 * Answers a request for one comment, identified by the cid query value. It loads the comment
 * through RemarkData.QuotesComment and renders it with the theme template via ParsePostSkin, or
 * writes a plain error text when no comment is found.
 */
using System.Web;

using Melleto.Core;
using Melleto.Data;

namespace Melleto.Web.Set
{
    /// <summary>
    /// SiteGetCMV 類。
    /// </summary>
    public class SiteGetCMV
    {		
        /// <summary>
        /// 呼入處理
        /// </summary>
        public void OutWrite()
        {
            HttpRequest oRequest = HttpContext.Current.Request;
            HttpResponse oResponse = HttpContext.Current.Response;

            oResponse.ContentType = "text/html";
            SchemeItem oScheme = SiteLoad.Scheme;       

            int intCommentID = SiteFun.ParseInt(oRequest.QueryString["cid"]);

            RemarkItem oRemark = new RemarkData().QuotesComment(intCommentID);

            // A returned item with ID 0 is treated as not found.
            if (oRemark.ID == 0)
            {
                oResponse.Write("获取评论失败,参数错误");
                return;
            }	    

            SiteTen oSiteTen = new SiteTen(oScheme.Themes);

            // The name is encoded once, in place, so the Cite and Author labels both reuse the
            // encoded value.
            oRemark.UserName = SiteFun.HtmlEncode(oRemark.UserName);

            oSiteTen.SetLabel("CommentList.ID", oRemark.ID.ToString());
            oSiteTen.SetLabel("CommentList.Cite", oRemark.UserName);
            oSiteTen.SetLabel("CommentList.Author", string.IsNullOrEmpty(oRemark.UserSite) ? oRemark.UserName : string.Format("<a href=\"{0}\" target=\"_blank\" rel=\"nofollow\">{1}</a>", SiteFun.HtmlEncode(oRemark.UserSite), oRemark.UserName));

            oSiteTen.SetElect("CommentList.IsAuthorPost", oRemark.Author == oRemark.Parent.ID);

            oSiteTen.SetLabel("CommentList.Publish", oRemark.Publish.ToString(oScheme.FormatsDT));
            // Content is encoded before FunUBB.Parse runs, so the markup that the parser adds is
            // not escaped.
            oSiteTen.SetLabel("CommentList.Content", FunUBB.Parse(SiteFun.HtmlEncodeFull(oRemark.Content)));

            // Gravatar looks up images by the MD5 hash of an email address.
            oSiteTen.SetLabel("CommentList.Gravatar", SiteFun.MD5Encode(oRemark.UserMail));

            oSiteTen.ParsePostSkin();

        }
    }
}
