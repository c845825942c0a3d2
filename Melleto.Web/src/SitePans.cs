/*
 * Base class for public pages. Its constructor takes SiteLoad.Scheme into oSiteSet, calls
 * SiteLoad.SetVisit and creates a SiteTen template for the scheme's theme. It then fills the
 * labels used on every page, including the sidebar panels, each built as an HTML string from
 * SiteLoad data. Subclasses such as PanComment add their own labels to oSiteTen and finish with
 * RunParse. Most list panels wrap their items in a ul and write one localized placeholder item
 * when the source is empty. CalendarPanel is public and static and takes the date to show
 * explicitly.
 */
using System;
using System.Collections;
using System.Text;

using Melleto.Core;
using Melleto.Data;

namespace Melleto.Web {
    
    public class SitePans 
    {
        /// <summary>
        /// Read once in the constructor; the panels and subclasses take date formats, counts and
        /// captions from it.
        /// </summary>
        protected SchemeItem oSiteSet;
        /// <summary>
        /// Collects the labels set here and by subclasses until a subclass calls RunParse with its
        /// template file.
        /// </summary>
        protected SiteTen oSiteTen;

        protected SitePans()
        {
            oSiteSet = SiteLoad.Scheme;

            SiteLoad.SetVisit();

            if (SiteDat.Showde) { SiteDat.DelTen(); }

            oSiteTen = new SiteTen(oSiteSet.Themes);
            oSiteTen.SetLabel("SiteLocale", SiteFun.HtmlEncode(oSiteSet.Locale));
            oSiteTen.SetLabel("SiteCaption", SiteFun.HtmlEncode(oSiteSet.Caption));
            oSiteTen.SetLabel("SiteExplain", SiteFun.HtmlEncode(oSiteSet.Explain));
            // An empty MiBeian value leaves the label empty, so no link is written.
            oSiteTen.SetLabel("SiteMibeian", string.IsNullOrEmpty(oSiteSet.MiBeian) ? string.Empty :
                    string.Format("<a href=\"http://www.miibeian.gov.cn/\" target=\"_blank\">{0}</a>", SiteFun.HtmlEncode(oSiteSet.MiBeian)));
            // The calendar shows the server's current year, month and day.
            oSiteTen.SetLabel("CalendarPan", CalendarPanel(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day));
            oSiteTen.SetLabel("FolderPan", FolderPanel());
            oSiteTen.SetLabel("RecommArticlePan", RecommArticlePanel());
            oSiteTen.SetLabel("RecentArticlePan", RecentArticlePanel());
            oSiteTen.SetLabel("RecentCommentPan", RecentCommentPanel());
            oSiteTen.SetLabel("StatusPan", CounterPanel());
            oSiteTen.SetLabel("FellowPan", FellowPanel());
            oSiteTen.SetLabel("SearchPan", SearchPanel());
        }

        private string FolderPanel()
        {
            StringBuilder stb = new StringBuilder("<ul>");
            if (SiteLoad.Folder.Count == 0)
            {
                stb.AppendFormat("<li>{0}</li>", SiteDat.GetLan("NoFolders"));
            }
            else
            {
                string oLocale;
                foreach (FolderItem oFV in SiteLoad.Folder)
                {
                    // Folders with a Locale use it in the URL, others their numeric ID; the
                    // article and comment panels follow the same rule.
                    oLocale = string.IsNullOrEmpty(oFV.Locale) ? oFV.ID.ToString() : oFV.Locale;

                    stb.AppendFormat("<li><a href=\"{0}Folder/{1}/Index.aspx\">{2}</a><span>({3})</span></li>",
                            SiteDat.Relurl, oLocale, SiteFun.HtmlEncode(oFV.Caption), oFV.NumPost);
                }
            }
            stb.Append("</ul>");
            return stb.ToString();
        }

        private string FellowPanel()
        {
            StringBuilder stb = new StringBuilder("<ul>");
            if (SiteLoad.Fellow.Count == 0)
            {
                stb.AppendFormat("<li>{0}</li>", SiteDat.GetLan("NoFellows"));
            }
            else
            {
                foreach (FellowItem oFI in SiteLoad.Fellow)
                {
                    stb.AppendFormat("<li><a href=\"{0}\" target=\"_blank\" title=\"{1}\">{2}</a></li>",
                            SiteFun.HtmlEncode(oFI.Address), SiteFun.HtmlEncode(oFI.Explain), SiteFun.HtmlEncode(oFI.Caption));
                }
            }
            stb.Append("</ul>");
            return stb.ToString();
        }

        private string CounterPanel()
        { 
            StringBuilder stb = new StringBuilder("<ul>");
            // Index {1} (the localized colon) is reused in every item, and {11} is the site root
            // for the visits link. A scheme with NumPost 12 gives an item like the "NumArticle"
            // label, the colon and then 12.
            stb.AppendFormat("<li>{0}{1}{2}</li><li>{3}{1}{4}</li><li>{5}{1}{6}</li><li>{7}{1}{8}</li><li><a href=\"{11}Counter/Index.aspx\">{9}{1}{10}</a></li>",
                SiteDat.GetLan("NumArticle"), SiteDat.GetLan("MarksColon"), oSiteSet.NumPost,
                SiteDat.GetLan("NumComment"), oSiteSet.NumComm,
                SiteDat.GetLan("NumLabels"), oSiteSet.NumLabs,
                SiteDat.GetLan("NumAttach"), oSiteSet.NumFile,
                SiteDat.GetLan("NumVisits"), oSiteSet.NumView, SiteDat.Relurl);
            stb.Append("</ul>");
            return stb.ToString();
        }

        private string RecommArticlePanel()
        {
            StringBuilder stb = new StringBuilder("<ul>");
            if (SiteLoad.RecommArticle.Count == 0)
            {
                stb.AppendFormat("<li>{0}</li>", SiteDat.GetLan("NoArticles"));
            }
            else
            {
                string oLocale = string.Empty;
                foreach (RecordItem oRI in SiteLoad.RecommArticle)
                {
                    oLocale = string.IsNullOrEmpty(oRI.Locale) ? oRI.ID.ToString() : oRI.Locale;
                    // The title joins the encoded article title with the date and author,
                    // separated by a carriage return. This panel and RecentArticlePanel build
                    // identical items and differ only in their source list.
                    stb.AppendFormat("<li><a href=\"{0}Article/{1}.aspx\" title=\"{2}\r{3} by {4}\">{2}</a></li>",
                        SiteDat.Relurl, oLocale, SiteFun.HtmlEncode(oRI.Problem), oRI.Publish.ToString(oSiteSet.FormatsDT), SiteFun.HtmlEncode(oRI.Author.UserName));
                }
            }
            stb.Append("</ul>");
            return stb.ToString();
        }
        
        private string SearchPanel()
        {
            return string.Format("<form id=\"QuickSearch\" name=\"QuickSearch\" method=\"post\" action=\"{0}Service.ashx?act=Search\"><input name=\"esDtewith\" type=\"hidden\" value=\"1\" /><input name=\"esKeyword\" id=\"QuickSearchTxt\" type=\"text\" size=\"22\" /><input name=\"QuickSearchBtn\" id=\"QuickSearchBtn\" type=\"submit\" title=\"{1}\" alt=\"{1}\" value=\"\" /></form>",
                    SiteDat.Relurl, SiteDat.GetLan("Search"));
        }

        private string RecentArticlePanel()
        {
            StringBuilder stb = new StringBuilder("<ul>");
            if (SiteLoad.RecentArticle.Count == 0)
            {
                stb.AppendFormat("<li>{0}</li>", SiteDat.GetLan("NoArticles"));
            }
            else
            {
                string oLocale = string.Empty;
                foreach (RecordItem oRI in SiteLoad.RecentArticle)
                {
                    oLocale = string.IsNullOrEmpty(oRI.Locale) ? oRI.ID.ToString() : oRI.Locale;
                    stb.AppendFormat("<li><a href=\"{0}Article/{1}.aspx\" title=\"{2}\r{3} by {4}\">{2}</a></li>",
                        SiteDat.Relurl, oLocale, SiteFun.HtmlEncode(oRI.Problem), oRI.Publish.ToString(oSiteSet.FormatsDT), SiteFun.HtmlEncode(oRI.Author.UserName));
                }
            }
            stb.Append("</ul>");
            return stb.ToString();
        }

        private string RecentCommentPanel()
        {
            StringBuilder stb = new StringBuilder("<ul>");
            if (SiteLoad.RecentComment.Count == 0)
            {
                stb.AppendFormat("<li>{0}</li>", SiteDat.GetLan("NoComments"));
            }
            else
            {
                string oLocale=string.Empty,oSummary = string.Empty;
                foreach (RemarkItem oRV in SiteLoad.RecentComment)
                {
                    oLocale = string.IsNullOrEmpty(oRV.Parent.Locale) ? oRV.Parent.ID.ToString() : oRV.Parent.Locale;
                    // UBB tags are stripped first and the result is cut by BreakStr to 60. Empty
                    // content is replaced by the localized "CommentNoText". HTML encoding is
                    // applied afterwards in the format call.
                    oSummary = SiteFun.BreakStr(string.IsNullOrEmpty(oRV.Content) ? SiteDat.GetLan("CommentNoText") : 
                            FunUBB.Clear(oRV.Content), 60);
                    // The fragment CommentAnchor_ plus the comment ID targets that comment on the
                    // article page. The tooltip is the full content, encoded and then passed
                    // through FunUBB.Abate.
                    stb.AppendFormat("<li><a href=\"{0}Article/{1}.aspx#CommentAnchor_{5}\" title=\"{6}\r{3} by {4}\">{2}</a></li>",
                            SiteDat.Relurl, oLocale, SiteFun.HtmlEncode(oSummary), oRV.Publish.ToString(oSiteSet.FormatsDT), SiteFun.HtmlEncode(oRV.UserName),
                            oRV.ID, FunUBB.Abate(SiteFun.HtmlEncode(oRV.Content)));
                }
            }
            stb.Append("</ul>");
            return stb.ToString();
        }
        
        public static string CalendarPanel(int intDateY, int intDateM, int intDateD)
        {
            // Index 0 is unused, so a month number indexes its day count directly; February is
            // corrected below for leap years.
            int[] oDays = new int[13] { 0, 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };

            StringBuilder stb = new StringBuilder("<div id=\"Calendar\"><div id=\"caHead\">");

            // Since && binds tighter than ||, a year is leap when divisible by 4 but not by 100,
            // or when divisible by 400. For example 2024 and 2000 give 29 days, while 1900 keeps
            // 28.
            if (((intDateY % 4) == 0) && ((intDateY % 100) != 0) || ((intDateY % 400) == 0)) { oDays[2] = 29; }

            int oPrevM = intDateM - 1;
            int oPrevY = intDateY;
            // January steps back to December of the previous year; for example 2024-01 gives
            // 2023-12.
            if (oPrevM <= 0) { oPrevM = 12; oPrevY -= 1; }

            int oNextM = intDateM + 1;
            int oNextY = intDateY;
            // December steps forward to January of the next year; for example 2024-12 gives
            // 2025-01.
            if(oNextM>12){oNextM=1;oNextY+=1;}

            stb.AppendFormat("<a id=\"caPrev\" href=\"{6}Archive/{0}-{1}/Index.aspx\"></a><a id=\"caNext\" href=\"{6}Archive/{2}-{3}/Index.aspx\"></a><a id=\"caName\" href=\"javascript:SwitchDate({4},1);\">{4} - {5}</a>",
                    oPrevY, oPrevM.ToString("00"), oNextY, oNextM.ToString("00"), intDateY, intDateM.ToString("00"), SiteDat.Relurl);

            stb.AppendFormat("</div><div id=\"caMain\"><ul id=\"caWeek\"><li>{0}</li><li>{1}</li><li>{2}</li><li>{3}</li><li>{4}</li><li>{5}</li><li>{6}</li></ul><ul>",
                    SiteDat.GetLan("WeekSun"), SiteDat.GetLan("WeekMon"), SiteDat.GetLan("WeekTue"), SiteDat.GetLan("WeekWed"), 
                    SiteDat.GetLan("WeekThu"), SiteDat.GetLan("WeekFri"), SiteDat.GetLan("WeekSat"));

            // DayOfWeek becomes 0 for Sunday to 6 for Saturday, matching the header order above
            // that starts on Sunday. It is the column of the month's first day.
            int intWeekA = Convert.ToInt16(SiteFun.ParseDte(intDateY + "-" + intDateM + "-1").DayOfWeek);
            // The weekday of the month's last day; it decides how many trailing cells fill out the
            // final row.
            int intWeekZ = Convert.ToInt16(SiteFun.ParseDte(intDateY + "-" + intDateM + "-" + oDays[intDateM]).DayOfWeek);

            for (int oWeek = 0; oWeek < intWeekA; oWeek++)
            {
                // Leading cells show the previous month's last days. With a 30-day previous month
                // and a first day on Wednesday (3), they read 28, 29, 30.
                stb.AppendFormat("<li><span class=\"caOth\">{0}</span></li>", oDays[oPrevM] - intWeekA + oWeek + 1);
            }

            int oDay = 1;
            SortedList oDic = SiteLoad.Calendar;
            string oDte = string.Empty;

            // Each pass writes one week. The first week starts at the first day's column; later
            // weeks start at Sunday because intWeekA is reset to 0. oDay keeps counting past the
            // month's end so that the loop stops, but no cell is written for those values.
            while (oDay <= oDays[intDateM])
            {
                for (int oWeek = intWeekA; oWeek < 7; oWeek++)
                {
                    if (oDay <= oDays[intDateM])
                    {
                        stb.AppendFormat("<li>");

                        oDte = intDateY + "-" + intDateM.ToString("00") + "-" + oDay.ToString("00");
                        // Dates are looked up as year, two-digit month and two-digit day, such as
                        // 2024-03-05. Days found in SiteLoad.Calendar become archive links.
                        if (oDic.ContainsKey(oDte))
                        {
                            stb.AppendFormat("<a title=\"{1}\" class=\"caLnk\" href=\"{0}Archive/{1}/Index.aspx\">{2}</a>", SiteDat.Relurl, oDte, oDay.ToString("00"));
                        }
                        else
                        {
                            stb.Append("<span");
                            // The caNow class is added only when day, month and year all match
                            // today, and only to days without an archive link.
                            if (oDay == System.DateTime.Now.Day)
                            {
                                if (intDateM == System.DateTime.Now.Month)
                                {
                                    if (intDateY == System.DateTime.Now.Year)
                                    {
                                        stb.Append(" class=\"caNow\"");
                                    }
                                }
                            }
                            stb.AppendFormat(">{0}</span>", oDay.ToString("00"));
                        }

                        stb.Append("</li>");
                    }
                    oDay++;
                }
                intWeekA = 0;
            }

            // Fills the final row through Friday with zero-padded days of the next month. A last
            // day on Wednesday (3) adds 01, 02, 03, while a last day on Saturday adds none.
            for (int oWeek = intWeekZ; oWeek < 6; oWeek++)
            {
                stb.AppendFormat("<li><span class=\"caOth\">{0}</span></li>", (1 - intWeekZ + oWeek).ToString("00"));
            }

            stb.Append("</ul></div></div>");

            return stb.ToString();
        }

    }
}
