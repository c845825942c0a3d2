/*
 * Returns one page of an article's comments as an HTML fragment. The article number comes from the
 * "var" query value and the page from "idx". Each comment is rendered through the theme template,
 * and a marker and a pager follow. Every pager link calls mtComm.Show with the article ID and the
 * page number.
 */
using Melleto.Data;
using Melleto.Core;

namespace Melleto.Web.Set {
    /// <summary>
    /// 获取指定文章的评论
    /// </summary>
    public class SiteGetREM {
        /// <summary>
        /// 输出评论
        /// </summary>
        public void OutWrite() {
            var req = System.Web.HttpContext.Current.Request;
            var rsp = System.Web.HttpContext.Current.Response;
            // Stops browsers and proxies from reusing an earlier copy of the comment list.
            rsp.Cache.SetCacheability(System.Web.HttpCacheability.NoCache);
            rsp.Cache.SetNoStore();
            rsp.ContentType = "text/html";
            var sm = SiteLoad.Scheme;
            var num = SiteFun.ParseInt(req.QueryString["var"]);
            var idx = SiteFun.ParseInt(req.QueryString["idx"]);
            var ri = new RecordData().CommentArticle(num);
            // An ID of 0 means no article matched num, so an error text is written and nothing
            // else.
            if (ri.ID == 0) {
                rsp.Write("获取评论失败,参数错误");
                return;
            }
            // A missing page number (0) becomes page 1.
            idx = idx == 0 ? 1 : idx;
            var rml = new RemarkData().ArticleComment(ri.ID, idx, sm.CommentPG);
            if (rml.Count == 0) {
                rsp.Write("暂时没有任何评论");
                return;
            }
            foreach (RemarkItem crt in rml) {
                SiteTen SiteTen = new SiteTen(sm.Themes);
                SiteTen.SetLabel("CommentList.ID", crt.ID.ToString());
                SiteTen.SetLabel("CommentList.Author", string.IsNullOrEmpty(crt.UserSite) ? SiteFun.HtmlEncode(crt.UserName) : string.Format("<a href=\"{0}\" target=\"_blank\" rel=\"nofollow\">{1}</a>", SiteFun.HtmlEncode(crt.UserSite), SiteFun.HtmlEncode(crt.UserName)));
                // Marks comments whose author ID equals the article author's ID.
                SiteTen.SetElect("CommentList.IsAuthorPost", crt.Author == ri.Author.ID);
                SiteTen.SetLabel("CommentList.Publish", crt.Publish.ToString(sm.FormatsDT));
                SiteTen.SetLabel("CommentList.Content", SiteFun.HtmlEncodeFull(crt.Content));
                // The Gravatar label receives the MD5 hash of the commenter's mail.
                SiteTen.SetLabel("CommentList.Gravatar", SiteFun.MD5Encode(crt.UserMail));
                SiteTen.ParsePostSkin();
            }
            // Marker written between the rendered comments and the pager.
            rsp.Write("<!-- COMMENTPGSPLITHR -->");
            rsp.Write(FunMPG.Make(rml.Number, sm.CommentPG, idx, "javascript:mtComm.Show(" + ri.ID + ",{0});"));
        }
    }
}
