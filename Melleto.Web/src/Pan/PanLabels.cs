/*
 * Fills the Labels.htm template in two modes, told apart by the IsLabelsList switch. One mode is
 * an index of every tag with its post count; the other is one page of articles carrying a given
 * tag. Values go to oSiteTen as named labels and switches. Repeated rows are declared with
 * SetBlock and a row count, then filled with labels suffixed _0, _1 and so on in the same order.
 * RunParse then renders the page.
 */
using System;
using Melleto.Core;
using Melleto.Data;

namespace Melleto.Web.Pan {
    ///
    /// 标签信息
    ///
    internal class PanLabels:SitePans {

        /// Builder Page
        internal void OutWrite() {
            #region
            // The SEO description and keywords are set only in the index mode.
            oSiteTen.SetLabel("SiteSeoDesc", SiteFun.HtmlEncode(SiteLoad.Scheme.Explain));
            oSiteTen.SetLabel("SiteSeoWord", SiteFun.HtmlEncode(SiteLoad.Scheme.Keyword));

            oSiteTen.SetLabel("SiteTitle"
                , String.Format("{0} - {1}"
                    , SiteDat.GetLan("Labels")
                    , SiteFun.HtmlEncode(oSiteSet.Caption)));

            TicketList ticketList = SiteLoad.Ticket;

            oSiteTen.SetElect("IsLabelsList", true);
            // NoLabelsList is true only when SiteLoad.Ticket is empty.
            oSiteTen.SetElect("NoLabelsList", (ticketList.Count == 0));
            oSiteTen.SetBlock("LabelsList", ticketList.Count);

            int intLabelsIdx = 0;
            foreach (TicketItem oTicketItem in ticketList) {
                oSiteTen.SetLabel(String.Format("LabelsList.Caption_{0}"
                    , intLabelsIdx)
                    , SiteFun.HtmlEncode(oTicketItem.Caption));
                oSiteTen.SetLabel(String.Format("LabelsList.NumPost_{0}"
                    , intLabelsIdx)
                    , oTicketItem.NumPost.ToString());
                // Locale is the URL-encoded caption for link paths, while Caption is the
                // HTML-encoded display text of the same tag.
                oSiteTen.SetLabel(String.Format("LabelsList.Locale_{0}"
                    , intLabelsIdx)
                    , SiteFun.UrlEncode(oTicketItem.Caption));
                intLabelsIdx += 1;
            }
            oSiteTen.RunParse("Labels.htm");
            #endregion
        }

        /// Builder Page
        internal void OutWrite(String strLabelsVar, Int32 intLabelsIdx) {
            #region
            // Any page at or below 0 becomes 1, so -3 gives page 1.
            intLabelsIdx = intLabelsIdx <= 0 ? 1 : intLabelsIdx;
            oSiteTen.SetElect("IsLabelsList", false);

            oSiteTen.SetLabel("SiteTitle"
                , String.Format("{0}{1}{2} - {3}"
                    , SiteDat.GetLan("Labels")
                    , SiteDat.GetLan("MarksColon")
                    , SiteFun.HtmlEncode(strLabelsVar)
                    , SiteFun.HtmlEncode(oSiteSet.Caption)));

            oSiteTen.SetLabel("ArticleList.Labels", SiteFun.HtmlEncode(strLabelsVar));

            // Fetches one page of the tag's articles, with the scheme's ArticlePG as page size.
            RecordList o_RecordList = new RecordData().LabelsArticle(strLabelsVar, intLabelsIdx, oSiteSet.ArticlePG);

            oSiteTen.SetElect("NoArticleList", (o_RecordList.Count == 0));
            oSiteTen.SetBlock("ArticleList", o_RecordList.Count);

            Boolean bolReadMore = false;
            String strContent;
            String strComma;
            String strLabels;
            String strLocaleId;
            String strLocaleFolderId;
            String strTitleClass;
            int intArticlesIdx = 0;
            foreach (RecordItem oRecordItem in o_RecordList) {
                // Articles and their folders are addressed by Locale when set, else by numeric ID.
                strLocaleId = String.IsNullOrEmpty(oRecordItem.Locale) ? oRecordItem.ID.ToString() : oRecordItem.Locale;
                strLocaleFolderId = String.IsNullOrEmpty(oRecordItem.Parent.Locale) ? oRecordItem.Parent.ID.ToString() : oRecordItem.Parent.Locale;

                // Each class is added with a leading space: a pinned and recommended article gets
                // ' Pinned Recomm', one with neither gets an empty string.
                strTitleClass = String.Empty;
                strTitleClass += oRecordItem.Pinned ? " Pinned" : String.Empty;
                strTitleClass += oRecordItem.Market ? " Recomm" : String.Empty;

                oSiteTen.SetLabel(String.Format("ArticleList.TitleClass_{0}", intArticlesIdx), strTitleClass);
                oSiteTen.SetLabel(String.Format("ArticleList.Locale_{0}", intArticlesIdx), strLocaleId);
                oSiteTen.SetLabel(String.Format("ArticleList.Caption_{0}", intArticlesIdx), SiteFun.HtmlEncode(oRecordItem.Problem));

                // Without an access code, the Extract summary is shown with read-more on, and an
                // empty Extract falls back to the full Details with read-more off. With a code,
                // the body becomes a password form whose element ids end in the article ID;
                // EnatView is passed that same ID.
                if (String.IsNullOrEmpty(oRecordItem.AccCode)) {
                    bolReadMore = true;
                    strContent = oRecordItem.Extract;
                    if (String.IsNullOrEmpty(strContent)) {
                        strContent = oRecordItem.Details;
                        bolReadMore = false;
                    }
                } else {
                    bolReadMore = false;
                    strContent = String.Format("<div class=\"inPwdText\" id=\"PwdTxt_{0}\" style=\"display:none;\"></div><div class=\"inPwdForm\" id=\"PwdForm_{0}\"><h5>{1}</h5><p><input type=\"text\" size=\"23\" id=\"PwdVar_{0}\" />&nbsp;<input type=\"button\" onclick=\"EnatView({0})\" value=\"{2}\" /><span id=\"PwdErr_{0}\" class=\"inPwdErr\"></span></p></div>"
                        , oRecordItem.ID
                        , SiteDat.GetLan("AccessCodeTip")
                        , SiteDat.GetLan("AccessCodeBtn")
                        );
                }

                // strComma is empty before the first tag and holds the comma mark afterwards.
                // This puts separators between links only, for example "a, b, c".
                strLabels = String.Empty;
                strComma = String.Empty;
                foreach (TicketItem oSiteTicket in oRecordItem.Ticket) {
                    strLabels = strLabels + String.Format("{0}<a href=\"{1}Labels/{2}/Index.aspx\">{3}</a>"
                        , strComma
                        , SiteDat.Relurl
                        , SiteFun.UrlEncode(oSiteTicket.Caption)
                        , SiteFun.HtmlEncode(oSiteTicket.Caption));
                    strComma = SiteDat.GetLan("MarksComma");
                }

                oSiteTen.SetElect(String.Format("ArticleList.ReadMore_{0}", intArticlesIdx), bolReadMore);
                // HaveLabs is false for articles without tags, and their Labels value stays an
                // empty string.
                oSiteTen.SetElect(String.Format("ArticleList.HaveLabs_{0}", intArticlesIdx), (oRecordItem.Ticket.Count != 0));

                oSiteTen.SetLabel(String.Format("ArticleList.Content_{0}", intArticlesIdx), strContent);
                oSiteTen.SetLabel(String.Format("ArticleList.Publish_{0}", intArticlesIdx), oRecordItem.Publish.ToString(SiteLoad.Scheme.FormatsDT));
                oSiteTen.SetLabel(String.Format("ArticleList.Publish_Year_{0}", intArticlesIdx), oRecordItem.Publish.Year.ToString());
                // Month and day are zero-padded, so month 3 gives '03'.
                oSiteTen.SetLabel(String.Format("ArticleList.Publish_Month_{0}", intArticlesIdx), oRecordItem.Publish.Month.ToString().PadLeft(2, '0'));
                oSiteTen.SetLabel(String.Format("ArticleList.Publish_Day_{0}", intArticlesIdx), oRecordItem.Publish.Day.ToString().PadLeft(2, '0'));
                oSiteTen.SetLabel(String.Format("ArticleList.Publish_Time_{0}", intArticlesIdx), oRecordItem.Publish.ToString("HH:mm:ss"));
                oSiteTen.SetLabel(String.Format("ArticleList.NumComm_{0}", intArticlesIdx), oRecordItem.NumComm.ToString());
                oSiteTen.SetLabel(String.Format("ArticleList.NumView_{0}", intArticlesIdx), oRecordItem.NumView.ToString());
                oSiteTen.SetLabel(String.Format("ArticleList.Author_{0}", intArticlesIdx), oRecordItem.Author.UserName);
                oSiteTen.SetLabel(String.Format("ArticleList.Parent_{0}", intArticlesIdx), SiteFun.HtmlEncode(oRecordItem.Parent.Caption));
                oSiteTen.SetLabel(String.Format("ArticleList.ParentLocale_{0}", intArticlesIdx), strLocaleFolderId);
                oSiteTen.SetLabel(String.Format("ArticleList.Labels_{0}", intArticlesIdx), strLabels);
                intArticlesIdx += 1;
            }

            // Page links come from the list's Number, the same ArticlePG size and the normalized
            // page. The pattern keeps the tag URL-encoded in the path, as in
            // Labels/tag/Idx_{0}.aspx.
            oSiteTen.SetLabel("MultiPan"
                , FunMPG.Make(o_RecordList.Number, oSiteSet.ArticlePG, intLabelsIdx
                    , "Labels/" + SiteFun.UrlEncode(strLabelsVar) + "/Idx_{0}.aspx"));

            oSiteTen.RunParse("Labels.htm");
            #endregion
        }
    }
}
