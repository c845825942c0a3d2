/*
 * Builds the article page by looking up an article by numeric ID or by its locale string. It fills
 * template labels, flags (SetElect) and repeated blocks (SetBlock) on oSiteTen, then parses
 * Article.htm. A missing article only sets the title and the NoArticleView flag. A found article
 * gets previous/next links, its folder, the body or an access-code form, tags and related
 * articles, the first comment page with paging, and the comment posting area. Wherever a link
 * target is needed, an item's Locale is used when set and its ID otherwise.
 */
using System;

using Melleto.Core;
using Melleto.Data;

namespace Melleto.Web.Pan
{
    /// <summary>
    /// 显示展开区块文章
    /// </summary>
    class PanArticle : SitePans
    {
        /// <summary>
        /// 输出展开项
        /// </summary>
        /// <param name="strVal"></param>
        internal void OutWrite(string strVal)
        {
            // An ID of 0 marks "not found" throughout, and this initial item is replaced by the
            // SelectArticle result.
            RecordItem oItem = new RecordItem();
            oItem.ID = 0;

            //如果参数不是Interger类型
            int intArtID = SiteFun.ParseInt(strVal);
            RecordData oData = new RecordData();
            // A value that ParseInt turns into a non-zero number is looked up by ID, and anything
            // else is looked up as a string. For example, "42" calls SelectArticle(42), while
            // "hello-world" uses the string overload.
            oItem = (intArtID != 0) ? oData.SelectArticle(intArtID) : oData.SelectArticle(strVal);
            if (oItem.ID == 0)
            {
                oSiteTen.SetLabel("SiteTitle", string.Format("{0} - {1}", SiteDat.GetLan("NoArticle"), SiteFun.HtmlEncode(oSiteSet.Caption)));
                oSiteTen.SetElect("NoArticleView", true);
            }
            else
            {
                oSiteTen.SetElect("NoArticleView", false);
                oSiteTen.SetLabel("SiteTitle", string.Format("{0} - {1}", SiteFun.HtmlEncode(oItem.Problem), SiteFun.HtmlEncode(oSiteSet.Caption)));

                #region " 上一篇下一篇文章 "
                RecordItem preItem = oData.SelectPrevArticle(oItem.ID);
                string strPreVal = string.Empty, strPreLoc = string.Empty;
                // The flag starts false and is set true only when a neighbour exists, so an absent
                // neighbour leaves its labels empty.
                oSiteTen.SetElect("ArticleView.HavePrev", false);
                if (preItem.ID != 0)
                {
                    // For example, a neighbour with ID 17 and no Locale is linked as "17".
                    strPreLoc = string.IsNullOrEmpty(preItem.Locale) ? preItem.ID.ToString() : preItem.Locale;
                    strPreVal = SiteFun.HtmlEncode(preItem.Problem);
                    oSiteTen.SetElect("ArticleView.HavePrev", true);
                }
                RecordItem nexItem = oData.SelectNextArticle(oItem.ID);
                string strNexVal = string.Empty, strNexLoc = string.Empty;
                oSiteTen.SetElect("ArticleView.HaveNext", false);
                if (nexItem.ID != 0)
                {
                    strNexLoc = string.IsNullOrEmpty(nexItem.Locale) ? nexItem.ID.ToString() : nexItem.Locale;
                    strNexVal = SiteFun.HtmlEncode(nexItem.Problem);
                    oSiteTen.SetElect("ArticleView.HaveNext", true);
                }
                oSiteTen.SetLabel("ArticleView.Locale", string.IsNullOrEmpty(oItem.Locale) ? oItem.ID.ToString() : oItem.Locale);
                oSiteTen.SetLabel("ArticleView.PrevTitle", strPreVal);
                oSiteTen.SetLabel("ArticleView.PrevLocale", strPreLoc);
                oSiteTen.SetLabel("ArticleView.NextTitle", strNexVal);
                oSiteTen.SetLabel("ArticleView.NextLocale", strNexLoc);
                #endregion
                #region " 基本属性、正文获取 "
                oSiteTen.SetLabel("ArticleView.FolderTitle", SiteFun.HtmlEncode(oItem.Parent.Caption));
                oSiteTen.SetLabel("ArticleView.FolderLocale", string.IsNullOrEmpty(oItem.Parent.Locale) ? oItem.Parent.ID.ToString() : oItem.Parent.Locale);

                oSiteTen.SetLabel("ArticleView.ID", oItem.ID.ToString());

                string strPinit = string.Empty;
                // Market is applied after Pinned, so an item that is both gets "Recomm", and an
                // item that is neither gets an empty class.
                strPinit = oItem.Pinned ? "Pinned" : strPinit;
                strPinit = oItem.Market ? "Recomm" : strPinit;

                string strhtml = string.Empty;
                string strwords = string.Empty, strseparate = string.Empty, strlabels = string.Empty, strlabellink = string.Empty;
                string strmodify = string.Empty;
                // Without an access code, the body goes through FilterLin and a modification note
                // may be built. With an access code, the body becomes a hidden text box plus a
                // code form that calls EnatView with the article ID.
                if (string.IsNullOrEmpty(oItem.AccCode))
                {
                    strhtml = SiteFun.FilterLin(oItem.Details);
                    if (!string.IsNullOrEmpty(oItem.Correct))
                    {
                        // Correct must split into exactly two comma-separated parts, a name and a
                        // date. Any other count leaves strmodify empty, which turns HaveMods off.
                        string[] strArray = oItem.Correct.Split(',');
                        if (strArray.Length == 2)
                        {
                            DateTime dteTime = SiteFun.ParseDte(strArray[1]);
                            strmodify = string.Format(SiteDat.GetLan("InfoModify"), strArray[0], dteTime.ToString(oSiteSet.FormatsDT));
                        }
                    }
                }
                else
                {
                    strhtml = string.Format("<div class=\"inPwdText\" id=\"PwdTxt_{0}\" style=\"display:none;\"></div><div class=\"inPwdForm\" id=\"PwdForm_{0}\"><h5>{1}</h5><p><input type=\"text\" size=\"23\" id=\"PwdVar_{0}\" />&nbsp;<input type=\"button\" onclick=\"EnatView({0})\" value=\"{2}\" /><span id=\"PwdErr_{0}\" class=\"inPwdErr\"></span></p></div>", oItem.ID, SiteDat.GetLan("AccessCodeTip"), SiteDat.GetLan("AccessCodeBtn"));
                }

                // The title is encoded in place on the item before it is used as the Caption
                // label.
                oItem.Problem = SiteFun.HtmlEncode(oItem.Problem);
                oSiteTen.SetLabel("ArticleView.TitleClass", strPinit);
                oSiteTen.SetLabel("ArticleView.Author", oItem.Author.UserName);
                oSiteTen.SetLabel("ArticleView.Caption", oItem.Problem);
                oSiteTen.SetLabel("ArticleView.Content", strhtml);
                oSiteTen.SetLabel("ArticleView.Publish", oItem.Publish.ToString(oSiteSet.FormatsDT));
                oSiteTen.SetLabel("ArticleView.Publish_Year", oItem.Publish.Year.ToString());
                // Month and day are zero-padded to two digits, so month 3 and day 5 give "03" and
                // "05".
                oSiteTen.SetLabel("ArticleView.Publish_Month", oItem.Publish.Month.ToString().PadLeft(2, '0'));
                oSiteTen.SetLabel("ArticleView.Publish_Day", oItem.Publish.Day.ToString().PadLeft(2, '0'));
                oSiteTen.SetLabel("ArticleView.Publish_Time", oItem.Publish.ToString("HH:mm:ss"));
                oSiteTen.SetLabel("ArticleView.NumView", oItem.NumView.ToString());
                oSiteTen.SetLabel("ArticleView.NumComm", oItem.NumComm.ToString());
                bool blnLabsTag = oItem.Ticket.Count > 0;
                bool blnRelTag = false;
                if (blnLabsTag)
                {
                    foreach (TicketItem tiItem in oItem.Ticket)
                    {
                        // Tags are joined with a plain comma for the keyword string and the
                        // related-article query, but with the localized comma for the visible
                        // links. Both separators are empty only before the first tag.
                        strwords = strwords + strseparate + tiItem.Caption;
                        // Each tag caption is URL-encoded in the link path and HTML-encoded as the
                        // link text.
                        strlabels = strlabels + strlabellink + string.Format("<a href=\"{0}Labels/{1}/Index.aspx\">{2}</a>", SiteDat.Relurl, SiteFun.UrlEncode(tiItem.Caption), SiteFun.HtmlEncode(tiItem.Caption));
                        strlabellink = SiteDat.GetLan("MarksComma");
                        strseparate = ",";
                    }
                    //输出相关文章
                    RecordList oList = oData.RelatedArticle(oItem.ID, oItem.Author.ID, strwords);
                    // SetBlock gets the item count before the indexed labels _0, _1 and so on are
                    // filled.
                    oSiteTen.SetBlock("RelatedList", oList.Count);
                    blnRelTag = oList.Count > 0;
                    int intCounter = 0;
                    foreach (RecordItem rciItem in oList)
                    {
                        oSiteTen.SetLabel("RelatedList.Url_" + intCounter.ToString(), SiteDat.Relurl + ("Article/" + (string.IsNullOrEmpty(rciItem.Locale) ? rciItem.ID.ToString() : rciItem.Locale) + ".aspx"));
                        oSiteTen.SetLabel("RelatedList.Caption_" + intCounter.ToString(), SiteFun.HtmlEncode(rciItem.Problem));
                        oSiteTen.SetLabel("RelatedList.Publish_" + intCounter.ToString(), rciItem.Publish.ToString(oSiteSet.FormatsDT));
                        intCounter++;
                    }
                }
                // RelatedList stays off when the article has no tags or the related query returns
                // nothing.
                oSiteTen.SetElect("RelatedList", blnRelTag);
                // Meta description is the tag-stripped body cut by BreakStr with 90 as the limit,
                // and empty when the article is access-coded.
                oSiteTen.SetLabel("SiteSeoDesc", string.IsNullOrEmpty(oItem.AccCode) ? SiteFun.BreakStr(SiteFun.FilterHtm(oItem.Details), 90) : string.Empty);
                oSiteTen.SetLabel("SiteSeoWord", SiteFun.HtmlEncode(strwords));
                oSiteTen.SetElect("ArticleView.HaveMods", !string.IsNullOrEmpty(strmodify));
                oSiteTen.SetElect("ArticleView.HaveLabs", blnLabsTag);
                oSiteTen.SetLabel("ArticleView.Modify", strmodify);
                oSiteTen.SetLabel("ArticleView.Labels", strlabels);
                #endregion
                // Comments are fetched with -1 and CommentPG, and the same -1 and CommentPG are
                // passed to FunMPG below.
                RemarkList oRemk = new RemarkData().ArticleComment(oItem.ID, -1, oSiteSet.CommentPG);
                oSiteTen.SetElect("NoCommentList", oRemk.Count == 0);
                // The label holds Number, which is also handed to FunMPG for paging, while the
                // block size uses Count, the items actually returned.
                oSiteTen.SetLabel("CommentList", oRemk.Number.ToString());
                oSiteTen.SetBlock("CommentList", oRemk.Count);
                int intCounts = 0;
                foreach (RemarkItem rmkItem in oRemk)
                {
                    // The name is encoded once on the item, so the Cite and Author labels both use
                    // the encoded form.
                    rmkItem.UserName = SiteFun.HtmlEncode(rmkItem.UserName);
                    oSiteTen.SetElect(string.Format("CommentList.IsTrackback_{0}", intCounts), rmkItem.Nature);
                    oSiteTen.SetLabel(string.Format("CommentList.ID_{0}", intCounts), rmkItem.ID.ToString());
                    oSiteTen.SetLabel(string.Format("CommentList.Cite_{0}", intCounts), rmkItem.UserName);
                    // A commenter who gave a site becomes a nofollow link that opens in a new
                    // window, with the site HTML-encoded.
                    oSiteTen.SetLabel(string.Format("CommentList.Author_{0}", intCounts), string.IsNullOrEmpty(rmkItem.UserSite) ? rmkItem.UserName : string.Format("<a href=\"{0}\" target=\"_blank\" rel=\"nofollow\">{1}</a>", SiteFun.HtmlEncode(rmkItem.UserSite), rmkItem.UserName));
                    oSiteTen.SetElect(string.Format("CommentList.IsAuthorPost_{0}", intCounts), rmkItem.Author == oItem.Author.ID);
                    oSiteTen.SetLabel(string.Format("CommentList.Counter_{0}", intCounts), (intCounts + 1).ToString());
                    oSiteTen.SetLabel(string.Format("CommentList.Publish_{0}", intCounts), rmkItem.Publish.ToString(oSiteSet.FormatsDT));
                    // Content is fully HTML-encoded before FunUBB.Parse, so UBB parsing runs on
                    // already-encoded text.
                    oSiteTen.SetLabel(string.Format("CommentList.Content_{0}", intCounts), FunUBB.Parse(SiteFun.HtmlEncodeFull(rmkItem.Content)));
                    // The MD5 of the commenter's mail is the hash form Gravatar uses to look up an
                    // avatar.
                    oSiteTen.SetLabel(string.Format("CommentList.Gravatar_{0}", intCounts), SiteFun.MD5Encode(rmkItem.UserMail));
                    intCounts++;
                }
                // Each page link calls CommList with the article ID and the page number that fills
                // {0}.
                oSiteTen.SetLabel("MultiPan", FunMPG.Make(oRemk.Number, oSiteSet.CommentPG, -1, "javascript:CommList(" + oItem.ID + ",{0});"));
                
                #region " 评论开启状态，发布评论相关 "
                // Posting is closed when either the article itself or the whole site is closed.
                oSiteTen.SetElect("NoCommentPost", oItem.Closed || oSiteSet.Closure);
                AuthorItem atiItem = SiteLoad.GetAdmin();
                if (atiItem.ID != 0)
                {
                    oSiteTen.SetElect("CommentPost.NoGuest", true);
                    oSiteTen.SetLabel("CommentPost.NoGuestName", atiItem.UserName);
                }
                else
                {
                    // Guest data is read by position: index 0 is the name, 1 the mail and 2 the
                    // site.
                    string[] strGuest = SiteLoad.GetGuest();
                    oSiteTen.SetLabel("CommentPost.Username", SiteFun.HtmlEncode(strGuest[0]));
                    oSiteTen.SetLabel("CommentPost.Usermail", SiteFun.HtmlEncode(strGuest[1]));
                    oSiteTen.SetLabel("CommentPost.Usersite", SiteFun.HtmlEncode(strGuest[2]));
                }
                #endregion
            }
            // This runs in both cases, so a missing article still renders Article.htm with
            // NoArticleView on.
            oSiteTen.RunParse("Article.htm");
        }
    }
}
