/*
 * Renders the search page through the shared template object oSiteTen, and every path ends by
 * parsing Search.htm. The parameterless OutWrite builds the empty search form, with SEO labels and
 * a category dropdown drawn from SiteLoad.Folder. The two-argument OutWrite loads a stored search
 * by its ID through RecordData, fetches one page of matching articles, and fills numbered per-row
 * labels plus the pager. All labels and flags are set before RunParse, which each method calls
 * last.
 */
using System;
using System.Linq;
using System.Text;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using Melleto.Core;
using Melleto.Data;

namespace Melleto.Web.Pan
{
    /// <summary>
    /// PanSearch 類。
    /// </summary>
    class PanSearch : SitePans
    {
        /// <summary>
        /// Shows the search form with no results; NoSearchAct is set true so the template can tell
        /// this view apart from a results view.
        /// </summary>
        internal void OutWrite()
        {
            this.oSiteTen.SetLabel("SiteSeoDesc", SiteFun.HtmlEncode(SiteLoad.Scheme.Explain));
            this.oSiteTen.SetLabel("SiteSeoWord", SiteFun.HtmlEncode(SiteLoad.Scheme.Keyword));
            this.oSiteTen.SetLabel("SiteTitle", string.Format("{0} - {1}", SiteDat.GetLan("ExpertSearch"), SiteFun.HtmlEncode(this.oSiteSet.Caption)));
            this.oSiteTen.SetElect("NoSearchAct", true);
            StringBuilder sbdHtml = new StringBuilder();
            // Each folder becomes one option: its value is the folder ID and its text is the
            // HTML-encoded caption behind an indented |-- prefix.
            foreach (FolderItem data in SiteLoad.Folder)
            {
                sbdHtml.AppendFormat("<option value=\"{0}\">&nbsp;&nbsp;&#0124;-- {1}</option>", data.ID, SiteFun.HtmlEncode(data.Caption));			   			
            }
            this.oSiteTen.SetLabel("SearchCatSelect", sbdHtml.ToString());
            this.oSiteTen.RunParse("Search.htm");
        }

        /// <summary>
        /// intSearchVar is the stored search ID that is passed to RecordData.SearchArticle, and
        /// intSearchIdx is the one-based result page.
        /// </summary>
        internal void OutWrite(int intSearchVar, int intSearchIdx)
        {
            this.oSiteTen.SetLabel("SiteTitle", string.Format("{0} - {1}", SiteDat.GetLan("ExpertSearch"), SiteFun.HtmlEncode(this.oSiteSet.Caption)));
            this.oSiteTen.SetElect("NoSearchAct", false);

            // A zero ID means no search was given, so the page shows the NoKeyWord message and an
            // empty search label, with no list.
            if (intSearchVar == 0)
            {
                this.oSiteTen.SetLabel("ArticleList.Search", string.Empty);
                this.oSiteTen.SetLabel("ArticleList.Showerr", SiteDat.GetLan("NoKeyWord"));
                this.oSiteTen.SetElect("NoArticleList", true);
            }
            else
            {
                RecordData oData = new RecordData();
                SearchItem oSearch = oData.SearchArticle(intSearchVar);
                // Overwrites the generic title set above with one that names the keyword.
                this.oSiteTen.SetLabel("SiteTitle", string.Format("{0}{1}{2} - {3}", SiteDat.GetLan("Search"), SiteDat.GetLan("MarksColon"), SiteFun.HtmlEncode(oSearch.Keyword), SiteFun.HtmlEncode(this.oSiteSet.Caption)));
                this.oSiteTen.SetLabel("ArticleList.Search", SiteFun.HtmlEncode(oSearch.Keyword));
                // A page number of zero or below falls back to the first page, so 0 or -3 becomes
                // 1.
                intSearchIdx = intSearchIdx <= 0 ? 1 : intSearchIdx;
                // Set whenever a search ID is present, so the NoResult text is in place both when
                // nothing matched and when the requested page comes back empty.
                this.oSiteTen.SetLabel("ArticleList.Showerr", SiteDat.GetLan("NoResult"));
 

                if (oSearch.Numbers == 0)
                {
                    this.oSiteTen.SetElect("NoArticleList", true);
                }
                else
                {
                    
                    // Fetches one page of size ArticlePG from the stored results. The total match
                    // count is copied onto the list because the pager below reads oList.Number.
                    RecordList oList = oData.SearchArticle(oSearch.Results, intSearchIdx, this.oSiteSet.ArticlePG);
                    oList.Number = oSearch.Numbers;
                    this.oSiteTen.SetElect("NoArticleList", oList.Count == 0);
                    this.oSiteTen.SetBlock("ArticleList", oList.Count);
                  

                    // Row index used as the suffix of each per-row label, giving keys such as
                    // ArticleList.Caption_0 and ArticleList.Caption_1.
                    int intIdxTmp = 0;
                    foreach (RecordItem data in oList)
                    {
                        // Links use the article's Locale slug and fall back to its numeric ID when
                        // the slug is empty; the parent folder follows the same rule.
                        string strLocale = string.IsNullOrEmpty(data.Locale) ? data.ID.ToString() : data.Locale;
                        string strParentLocale = string.IsNullOrEmpty(data.Parent.Locale) ? data.Parent.ID.ToString() : data.Parent.Locale;
                        string strTitleClassAlternate = string.Empty;
                        // Builds a space-led class list: a pinned, recommended article gets "
                        // Pinned Recomm", and a plain one gets an empty string.
                        strTitleClassAlternate += data.Pinned ? " Pinned" : string.Empty;
                        strTitleClassAlternate += data.Market ? " Recomm" : string.Empty;
                        this.oSiteTen.SetLabel(string.Format("ArticleList.TitleClass_{0}", intIdxTmp), strTitleClassAlternate);
                        this.oSiteTen.SetLabel(string.Format("ArticleList.Locale_{0}", intIdxTmp), strLocale);
                        this.oSiteTen.SetLabel(string.Format("ArticleList.Caption_{0}", intIdxTmp), SiteFun.HtmlEncode(data.Problem));

                        bool boolReadMore = true;
                        string strTextArticle;
                        // Without an access code, the extract is shown with Read more, or the full
                        // Details without Read more if the extract is empty. With an access code,
                        // the text becomes a code form whose element IDs and EnatView call use the
                        // article ID.
                        if (string.IsNullOrEmpty(data.AccCode))
                        {
                            strTextArticle = data.Extract;
                            if (string.IsNullOrEmpty(strTextArticle))
                            {
                                strTextArticle = data.Details;
                                boolReadMore = false;
                            }
                        }
                        else
                        {
                            boolReadMore = false;
                            strTextArticle = string.Format("<div class=\"inPwdText\" id=\"PwdTxt_{0}\" style=\"display:none;\"></div>" +
                                                           "<div class=\"inPwdForm\" id=\"PwdForm_{0}\"><h5>{1}</h5><p>" +
                                                           "<input type=\"text\" size=\"23\" id=\"PwdVar_{0}\" />&nbsp;" +
                                                           "<input type=\"button\" onclick=\"EnatView({0})\" value=\"{2}\" />" +
                                                           "<span id=\"PwdErr_{0}\" class=\"inPwdErr\"></span></p></div>",
                                                           data.ID,
                                                           SiteDat.GetLan("AccessCodeTip"),
                                                           SiteDat.GetLan("AccessCodeBtn"));
                        }

                        string strTickets = string.Empty;
                        string strJointLabel = string.Empty;

                        // MarksComma goes before every tag link except the first. Each link path
                        // uses the URL-encoded caption, and the link text uses the HTML-encoded
                        // caption.
                        foreach (TicketItem iT in data.Ticket)
                        {
                            strTickets += string.Format("{0}<a href=\"{1}Labels/{2}/Index.aspx\">{3}</a>", strJointLabel, SiteDat.Relurl, SiteFun.UrlEncode(iT.Caption), SiteFun.HtmlEncode(iT.Caption));
                            strJointLabel = SiteDat.GetLan("MarksComma");
                        }

                        this.oSiteTen.SetElect(string.Format("ArticleList.ReadMore_{0}", intIdxTmp), boolReadMore);
                        this.oSiteTen.SetElect(string.Format("ArticleList.HaveLabs_{0}", intIdxTmp), !(data.Ticket.Count == 0));
                        this.oSiteTen.SetLabel(string.Format("ArticleList.Content_{0}", intIdxTmp), strTextArticle);

                        this.oSiteTen.SetLabel(string.Format("ArticleList.Publish_{0}", intIdxTmp), data.Publish.ToString(SiteLoad.Scheme.FormatsDT));
                        this.oSiteTen.SetLabel(string.Format("ArticleList.Publish_Year_{0}", intIdxTmp), data.Publish.Year.ToString());
                        // Month and day are padded to two digits, so March 5 gives 03 and 05.
                        this.oSiteTen.SetLabel(string.Format("ArticleList.Publish_Month_{0}", intIdxTmp), data.Publish.Month.ToString().PadLeft(2, '0'));
                        this.oSiteTen.SetLabel(string.Format("ArticleList.Publish_Day_{0}", intIdxTmp), data.Publish.Day.ToString().PadLeft(2, '0'));
                        this.oSiteTen.SetLabel(string.Format("ArticleList.Publish_Time_{0}", intIdxTmp), data.Publish.ToString("HH:mm:ss"));
                        this.oSiteTen.SetLabel(string.Format("ArticleList.NumComm_{0}", intIdxTmp), data.NumComm.ToString());
                        this.oSiteTen.SetLabel(string.Format("ArticleList.NumView_{0}", intIdxTmp), data.NumView.ToString());

                        this.oSiteTen.SetLabel(string.Format("ArticleList.Author_{0}", intIdxTmp), data.Author.UserName);
                        this.oSiteTen.SetLabel(string.Format("ArticleList.Parent_{0}", intIdxTmp), SiteFun.HtmlEncode(data.Parent.Caption));
                        this.oSiteTen.SetLabel(string.Format("ArticleList.ParentLocale_{0}", intIdxTmp), strParentLocale);
                        this.oSiteTen.SetLabel(string.Format("ArticleList.Labels_{0}", intIdxTmp), strTickets);

                        intIdxTmp++;
                    }

                    // The pager gets the total count, the page size, the current page and a URL
                    // pattern that carries the search ID; for example, search 12 gives
                    // Search/Idx_12_{0}.aspx.
                    this.oSiteTen.SetLabel("MultiPan", FunMPG.Make(oList.Number, this.oSiteSet.ArticlePG, intSearchIdx, "Search/Idx_" + intSearchVar + "_{0}.aspx"));

                }
            }
            
            this.oSiteTen.RunParse("Search.htm");


        }
    }
}
