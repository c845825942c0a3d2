/*
 * Renders the public page that lists comments, using the oSiteTen template and oSiteSet scheme
 * prepared by the SitePans constructor. It sets the SEO and title labels, fetches one page of
 * comments sized by CommentPG, and fills the CommentList block with per-row labels. It then adds a
 * pager and parses Comment.htm.
 */
using System;

using Melleto.Core;
using Melleto.Data;

namespace Melleto.Web.Pan
{
    class PanComment : SitePans
    {
        internal void OutWrite(int intIdx)
        {
            oSiteTen.SetLabel("SiteSeoDesc", SiteFun.HtmlEncode(SiteLoad.Scheme.Explain));
            oSiteTen.SetLabel("SiteSeoWord", SiteFun.HtmlEncode(SiteLoad.Scheme.Keyword));
            oSiteTen.SetLabel("SiteTitle", string.Format("{0} - {1}", SiteDat.GetLan("Comments"), SiteFun.HtmlEncode(oSiteSet.Caption)));

            // Only 0 is replaced by 1; every other value, negative ones included, reaches
            // SelectComment unchanged.
            intIdx = (intIdx == 0) ? 1 : intIdx;
            RemarkList aList = new RemarkData().SelectComment(intIdx, oSiteSet.CommentPG);

            oSiteTen.SetElect("NoCommentList", (aList.Count == 0));
            
            // The block is sized to the row count, and each row's labels below carry the suffix _0
            // to _(Count-1). aPtr must therefore rise by exactly one per row.
            oSiteTen.SetBlock("CommentList", aList.Count);

            int aPtr = 0;
            foreach (RemarkItem oAV in aList)
            {
                // The comment's Nature flag drives the IsTrackback condition in the template.
                oSiteTen.SetElect(string.Format("CommentList.IsTrackback_{0}", aPtr), oAV.Nature);
                oSiteTen.SetLabel(string.Format("CommentList.ID_{0}",aPtr), oAV.ID.ToString());
                oSiteTen.SetLabel(string.Format("CommentList.Publish_{0}", aPtr), oAV.Publish.ToString(oSiteSet.FormatsDT));
                oSiteTen.SetLabel(string.Format("CommentList.Content_{0}", aPtr), FunUBB.Parse(SiteFun.HtmlEncodeFull(oAV.Content)));

                // Names with a stored site become nofollow links; otherwise only the encoded name
                // is shown.
                oSiteTen.SetLabel(string.Format("CommentList.Author_{0}", aPtr), string.IsNullOrEmpty(oAV.UserSite) ? 
                        SiteFun.HtmlEncode(oAV.UserName) : string.Format("<a href=\"{0}\" target=\"_blank\" rel=\"nofollow\">{1}</a>", SiteFun.HtmlEncode(oAV.UserSite), SiteFun.HtmlEncode(oAV.UserName)));
                // The article URL uses the parent's Locale when set, otherwise its numeric ID.
                oSiteTen.SetLabel(string.Format("CommentList.Article_{0}", aPtr), string.Format("<a href=\"{0}Article/{1}.aspx\">{2}</a>", 
                        SiteDat.Relurl, string.IsNullOrEmpty(oAV.Parent.Locale) ? oAV.Parent.ID.ToString() : oAV.Parent.Locale, SiteFun.HtmlEncode(oAV.Parent.Problem)));
                // The label holds the MD5Encode of the commenter's mail, not the address itself.
                oSiteTen.SetLabel(string.Format("CommentList.Gravatar_{0}", aPtr), SiteFun.MD5Encode(oAV.UserMail));
                aPtr++;
            }

            oSiteTen.SetLabel("MultiPan", FunMPG.Make(aList.Number, oSiteSet.CommentPG, intIdx, "Comment/Idx_{0}.aspx"));

            oSiteTen.RunParse("Comment.htm");
        }
    }

}
