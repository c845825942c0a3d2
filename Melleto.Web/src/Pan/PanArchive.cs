/*
 * Fills the inherited oSiteTen template with labels and renders Archive.htm in one of two modes.
 * The parameterless method sums the SiteLoad.Calendar counts into one row per month and sets
 * IsArchiveList true. The overload takes "yyyy", "yyyy-MM" or "yyyy-MM-dd" text with a page index,
 * loads that page of public articles and sets IsArchiveList false. It fills numbered per-article
 * labels, a calendar panel and a pager. Both methods set the SEO labels first and end with
 * RunParse, so every label must be set before that call.
 */
using System;
using System.Collections;
using System.Text;
using System.Web;
using System.Web.SessionState;
using Melleto.Core;
using Melleto.Data;

namespace Melleto.Web.Pan
{
    /// <summary>
    /// 归档页面
    /// </summary>
    class PanArchive : SitePans
    {
        #region about Archive Search Engine

        /// <summary>
        /// PanArchive 系列月份归档
        /// </summary>
        internal void OutWrite()
        {
            //Seo
            oSiteTen.SetLabel("SiteSeoDesc", SiteFun.HtmlEncode(SiteLoad.Scheme.Explain));
            oSiteTen.SetLabel("SiteSeoWord", SiteFun.HtmlEncode(SiteLoad.Scheme.Keyword));

            // The calendar keys must parse with ParseDte, and the values are cast to int below.
            SortedList dList = SiteLoad.Calendar;

            oSiteTen.SetElect("IsArchiveList", true);
            oSiteTen.SetLabel("SiteTitle", String.Format("{0} - {1}",
                SiteDat.GetLan("Archive"), SiteFun.HtmlEncode(oSiteSet.Caption)));
            // With an empty calendar the template's NoArchiveList flag is set and the block gets
            // zero rows.
            oSiteTen.SetElect("NoArchiveList", dList.Count == 0);

            // The keys are "yyyy-MM" strings, so the SortedList's text order is also chronological
            // for four-digit years.
            SortedList archivelist = new SortedList();
            string ymlocale = string.Empty;
            object cObj;//Cache Object
            foreach (DictionaryEntry de in dList)
            {
                // Calendar entries in the same month merge. For example, two days in one month
                // with counts 3 and 2 become one row with count 5.
                ymlocale = SiteFun.ParseDte(de.Key.ToString()).ToString("yyyy-MM");
                // The SortedList indexer returns null for a missing key, and that null selects Add
                // instead of summing.
                cObj = archivelist[ymlocale];
                if (cObj != null)
                    archivelist[ymlocale] = (int)archivelist[ymlocale] + (int)de.Value;
                else
                    archivelist.Add(ymlocale, de.Value);
            }

            // SetBlock declares the row count, and the labels for each row carry suffixes _0
            // through _count-1.
            oSiteTen.SetBlock("ArchiveList", archivelist.Count);
            {
                int idx = 0;
                foreach (DictionaryEntry de in archivelist)
                {
                    oSiteTen.SetLabel(String.Format("ArchiveList.Date_{0}", idx), de.Key.ToString());
                    // The URL label reuses the "yyyy-MM" key, the same text as the date label.
                    oSiteTen.SetLabel(String.Format("ArchiveList.Urls_{0}", idx), de.Key.ToString());
                    oSiteTen.SetLabel(String.Format("ArchiveList.Nums_{0}", idx), de.Value.ToString());
                    idx++;
                }
            }

            oSiteTen.RunParse("Archive.htm");
        }
            

        /// <summary>
        /// PanArchive 针对 Archive.ashx?Var=? 请求输出页面
        /// </summary>
        internal void OutWrite(string strArchiveVar, int intArchiveIdx)
        {
            oSiteTen.SetLabel("SiteSeoDesc", SiteFun.HtmlEncode(SiteLoad.Scheme.Explain));
            oSiteTen.SetLabel("SiteSeoWord", SiteFun.HtmlEncode(SiteLoad.Scheme.Keyword));

            ////改变页码当小于或等于0时。
            intArchiveIdx = (intArchiveIdx <= 0) ? 1 : intArchiveIdx;

            // At this point the page index has already been raised to 1 when it was zero or
            // negative.
            RecordList oRecordList = new RecordList();

            // The number of dash-separated parts picks the granularity: three or more parts mean a
            // day, two a month and one a year. Parts after the third are ignored.
            string[] aArchiveParts = strArchiveVar.Split('-');
            int intParts = aArchiveParts.Length;

            int intArchiveYear = 0, intArchiveMonth = 0, intArchiveDay = 0;
            if (intParts > 2)
            {
                intArchiveYear = SiteFun.ParseInt(aArchiveParts[0]);
                intArchiveMonth = SiteFun.ParseInt(aArchiveParts[1]);
                intArchiveDay = SiteFun.ParseInt(aArchiveParts[2]);

                // Only upper bounds are clamped. For example, month 15 and day 40 become 12 and
                // 31, and a future year becomes the current year. Zero or negative values pass
                // through unchanged.
                intArchiveMonth = (intArchiveMonth > 12) ? 12 : intArchiveMonth;
                intArchiveDay = (intArchiveDay > 31) ? 31 : intArchiveDay;
                intArchiveYear = intArchiveYear <= DateTime.Now.Year ? intArchiveYear : DateTime.Now.Year;

                //重载
                strArchiveVar = String.Format("{0}-{1}-{2}", intArchiveYear, intArchiveMonth.ToString("00"), intArchiveDay.ToString("00"));
                // strArchiveVar has just been rebuilt with zero-padded parts, so month 3 and day 5
                // read 03 and 05. It is reused in the title, the Archive label and the pager URL.
                oRecordList = new RecordData().PublicArticle(intArchiveYear, intArchiveMonth, intArchiveDay, intArchiveIdx, oSiteSet.ArticlePG);
            }
            else if (intParts > 1)
            {
                intArchiveYear = SiteFun.ParseInt(aArchiveParts[0]);
                intArchiveMonth = SiteFun.ParseInt(aArchiveParts[1]);

                intArchiveMonth = (intArchiveMonth > 12) ? 12 : intArchiveMonth;
                intArchiveYear = intArchiveYear <= DateTime.Now.Year ? intArchiveYear : DateTime.Now.Year;

                //重载
                strArchiveVar = String.Format("{0}-{1}", intArchiveYear, intArchiveMonth.ToString("00"));
                // Month query. The day stays 0, and that 0 is passed to the calendar panel later.
                oRecordList = new RecordData().PublicArticle(intArchiveYear, intArchiveMonth, intArchiveIdx, oSiteSet.ArticlePG);
            }
            else
            {
                intArchiveYear = SiteFun.ParseInt(aArchiveParts[0]);

                intArchiveYear = intArchiveYear <= DateTime.Now.Year ? intArchiveYear : DateTime.Now.Year;

                strArchiveVar = String.Format("{0}", intArchiveYear);
                // Year-only query. Month and day both stay 0.
                oRecordList = new RecordData().PublicArticle(intArchiveYear, intArchiveIdx, oSiteSet.ArticlePG);
            }

            oSiteTen.SetLabel("CalendarPan", SitePans.CalendarPanel(intArchiveYear, intArchiveMonth, intArchiveDay));
            // Setting IsArchiveList false switches the shared template from the month summary to
            // the article list.
            oSiteTen.SetElect("IsArchiveList", false);
            oSiteTen.SetLabel("SiteTitle", String.Format("{0}{1}{2} - {3}",
                SiteDat.GetLan("Archive"), SiteDat.GetLan("MarksColon"), strArchiveVar, SiteFun.HtmlEncode(oSiteSet.Caption)));
            oSiteTen.SetLabel("ArticleList.Archive", strArchiveVar);
            oSiteTen.SetElect("NoArticleList", oRecordList.Count == 0);
            oSiteTen.SetBlock("ArticleList", oRecordList.Count);

            int i = 0;
            String strComma, strTscEval = String.Empty, strTscLabs = String.Empty, pTscLocale, pTscParentLocale, tscTitleCls = String.Empty;
            foreach (RecordItem tscItem in oRecordList)
            {
                // The article link falls back to the numeric ID when Locale is empty, and the
                // parent category link below does the same.
                pTscLocale = String.IsNullOrEmpty(tscItem.Locale) ? tscItem.ID.ToString() : tscItem.Locale;
                pTscParentLocale = String.IsNullOrEmpty(tscItem.Parent.Locale) ? tscItem.Parent.ID.ToString() : tscItem.Parent.Locale;
                // An article with an access code shows a password form instead of its text. The
                // form's element ids and its EnatView call carry the article ID.
                if (!String.IsNullOrEmpty(tscItem.AccCode))
                {
                    strTscEval = String.Format("<div class=\"inPwdText\" id=\"PwdTxt_{0}\" style=\"display:none;\"></div><div class=\"inPwdForm\" id=\"PwdForm_{0}\"><h5>{1}</h5><p><input type=\"text\" size=\"23\" id=\"PwdVar_{0}\" />&nbsp;<input type=\"button\" onclick=\"EnatView({0})\" value=\"{2}\" /><span id=\"PwdErr_{0}\" class=\"inPwdErr\"></span></p></div>",
                            tscItem.ID, SiteDat.GetLan("AccessCodeTip"), SiteDat.GetLan("AccessCodeBtn"));
                }
                else
                {
                    // Otherwise the extract is shown when present, and the full details when it is
                    // not.
                    strTscEval = String.IsNullOrEmpty(tscItem.Extract) ? tscItem.Details : tscItem.Extract;
                }
                // The localized comma is placed only between tags, because the separator starts
                // empty before the first one.
                strComma = String.Empty;
                StringBuilder sbdLabels = new StringBuilder();
                foreach (TicketItem taTag in tscItem.Ticket)
                {
                    sbdLabels.AppendFormat("{0}<a href=\"{1}Labels/{2}/Index.aspx\">{3}</a>", strComma,
                        SiteDat.Relurl, SiteFun.UrlEncode(taTag.Caption), SiteFun.HtmlEncode(taTag.Caption));
                    strComma = SiteDat.GetLan("MarksComma");
                }
                strTscLabs = sbdLabels.ToString();

                //置顶)|推荐)|两者都无
                tscTitleCls = tscItem.Pinned ? " Pinned" : String.Empty;
                // The two classes can combine. A pinned, recommended article gets " Pinned
                // Recomm", and one that is neither gets an empty string.
                tscTitleCls += tscItem.Market ? " Recomm" : String.Empty;

                oSiteTen.SetLabel(String.Format("ArticleList.TitleClass_{0}", i), tscTitleCls);
                oSiteTen.SetLabel(String.Format("ArticleList.Locale_{0}", i), pTscLocale);
                oSiteTen.SetLabel(String.Format("ArticleList.Caption_{0}", i), SiteFun.HtmlEncode(tscItem.Problem));
                // "Read more" shows only for open articles that have an extract, because the
                // extract is then a shortened view.
                oSiteTen.SetElect(String.Format("ArticleList.ReadMore_{0}", i), String.IsNullOrEmpty(tscItem.AccCode) && !String.IsNullOrEmpty(tscItem.Extract));
                oSiteTen.SetElect(String.Format("ArticleList.HaveLabs_{0}", i), tscItem.Ticket.Count != 0);
                oSiteTen.SetLabel(String.Format("ArticleList.Content_{0}", i), strTscEval);
                oSiteTen.SetLabel(String.Format("ArticleList.Publish_{0}", i), tscItem.Publish.ToString(oSiteSet.FormatsDT));
                oSiteTen.SetLabel(String.Format("ArticleList.Publish_Year_{0}", i), tscItem.Publish.Year.ToString());
                // Month and day are padded to two digits, so 3 becomes "03".
                oSiteTen.SetLabel(String.Format("ArticleList.Publish_Month_{0}", i), tscItem.Publish.Month.ToString().PadLeft(2, '0'));
                oSiteTen.SetLabel(String.Format("ArticleList.Publish_Day_{0}", i), tscItem.Publish.Day.ToString().PadLeft(2, '0'));
                oSiteTen.SetLabel(String.Format("ArticleList.Publish_Time_{0}", i), tscItem.Publish.ToString("HH:mm:ss"));
                oSiteTen.SetLabel(String.Format("ArticleList.NumComm_{0}", i), tscItem.NumComm.ToString());
                oSiteTen.SetLabel(String.Format("ArticleList.NumView_{0}", i), tscItem.NumView.ToString());
                oSiteTen.SetLabel(String.Format("ArticleList.Author_{0}", i), tscItem.Author.UserName);
                oSiteTen.SetLabel(String.Format("ArticleList.Parent_{0}", i), SiteFun.HtmlEncode(tscItem.Parent.Caption));
                oSiteTen.SetLabel(String.Format("ArticleList.ParentLocale_{0}", i), pTscParentLocale);
                oSiteTen.SetLabel(String.Format("ArticleList.Labels_{0}", i), strTscLabs);
                i++;
            }

            // The pager gets the total count, the page size, the current page and a URL pattern
            // that keeps a literal {0} for FunMPG.Make.
            oSiteTen.SetLabel("MultiPan", FunMPG.Make(oRecordList.Number, oSiteSet.ArticlePG, intArchiveIdx, "Archive/" + strArchiveVar + "/Idx_{0}.aspx"));
            oSiteTen.RunParse("Archive.htm");
        }

        #endregion
    }
}
