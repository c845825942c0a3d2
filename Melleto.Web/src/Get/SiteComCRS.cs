/*
 * Builds an RSS 2.0 feed of comments and writes it straight to the current HTTP response. With an
 * empty argument, the feed holds recent comments from the whole site. Otherwise the argument picks
 * one article, by numeric ID or by locale string, and the feed holds only that article's comments.
 * An unknown article yields a channel header titled with the "NoArticle" text and no items. Every
 * path writes the XML declaration and opening tags first, then the channel header and items, and
 * then the closing tags, so the output stays well formed.
 */
using System;
using System.Web;
using Melleto.Core;
using Melleto.Data;

namespace Melleto.Web.Get
{
    /// <summary>
    /// 聚合评论(第二代)
    /// </summary>
    public class SiteComCRS
    {

        /// <summary>
        /// COM功能组--RSS2.0评论聚合
        /// </summary>
        public void OutWrite(string strArt)
        {
            SchemeItem ssite = SiteLoad.Scheme;
            HttpResponse cfg_Response = HttpContext.Current.Response;
            // The content type is set before anything is written, so the body is served as XML.
            cfg_Response.ContentType = "application/xml";
            //===============
            //写入响应
            //===============
            String strNewLine = Environment.NewLine;
            cfg_Response.Write("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>");
            cfg_Response.Write(strNewLine);
            cfg_Response.Write("<rss version=\"2.0\" xmlns:content=\"http://purl.org/rss/1.0/modules/content/\" xmlns:dc=\"http://purl.org/dc/elements/1.1/\">");
            cfg_Response.Write(strNewLine);
            cfg_Response.Write("<channel>");

            //站点名称、网站名称、空间名称
            string[] strSit = new string[2];
            // strSit holds the channel title and link. These defaults are used only by the
            // site-wide branch; the article branch overwrites both.
            strSit[0] = SiteFun.FilterXml(ssite.Caption);
            strSit[1] = SiteDat.Neturl + "Comment/Index.aspx";

            RemarkList oRemarkList = new RemarkList();
            String parentLocale = String.Empty;
            String titlevar = SiteDat.GetLan("Comments");
            String symbolvar = SiteDat.GetLan("MarksColon");

            if (String.IsNullOrEmpty(strArt))
            {
                // The site-wide feed passes the scheme's FeedrssPG value to the comment query.
                oRemarkList = new RemarkData().FeedrssComment(ssite.FeedrssPG);
                // Placeholder {7} fills the language element, out of argument order. Dates are
                // converted to UTC and formatted with "r", the RFC 1123 pattern that RSS pubDate
                // expects.
                cfg_Response.Write(String.Format("<title>{0}</title><link>{1}</link><language>{7}</language><webMaster>{2}</webMaster><pubDate>{3}</pubDate><copyright>Copyright 2007. All rights reserved.</copyright><generator>{4}</generator><image><title>{5}</title><url>{6}Client/Banner.gif</url><link>{6}</link></image>",
                    strSit[0], strSit[1], SiteFun.FilterXml(ssite.Contact),
                    ssite.Publish.ToUniversalTime().ToString("r"), SiteFun.FilterXml(ssite.Explain),
                    SiteFun.FilterXml(ssite.Caption), SiteDat.Neturl, SiteFun.FilterXml(ssite.Locale)));

                foreach (RemarkItem i in oRemarkList)
                {
                    // A comment's link points at its parent article by that article's Locale, or
                    // by its ID when the Locale is empty. For example, parent ID 42 with no locale
                    // and comment ID 7 gives Article/42.aspx#CommentAnchor_7.
                    parentLocale = !String.IsNullOrEmpty(i.Parent.Locale) ? SiteFun.HtmlEncode(i.Parent.Locale) : i.Parent.ID.ToString();
                    // The guid repeats the link, so each comment's anchor URL is its identifier.
                    // The body is HTML-encoded and then UBB-parsed, and it sits inside CDATA.
                    cfg_Response.Write(String.Format("<item><link>{0}Article/{1}.aspx#CommentAnchor_{6}</link><title>{2}</title><author>{3}</author><pubDate>{4}</pubDate><guid>{0}Article/{1}.aspx#CommentAnchor_{6}</guid><description><![CDATA[{5}]]></description></item>",
                    SiteDat.Neturl,
                    parentLocale,
                    titlevar + symbolvar + SiteFun.FilterXml(i.Parent.Problem),
                    SiteFun.FilterXml(i.UserName),
                    i.Publish.ToUniversalTime().ToString("r"),
                    FunUBB.Parse(SiteFun.HtmlEncodeFull(i.Content)),
                    i.ID));
                }
            }
            else
            {
                RemarkData oRemarkData = new RemarkData();
                // If ParseInt yields 0, the raw string goes to the locale overload instead of the
                // ID overload. So "42" looks up ID 42, while a slug-like value is matched as a
                // locale.
                int intArtID = SiteFun.ParseInt(strArt);
                oRemarkList = (intArtID == 0) ? oRemarkData.FeedrssComment(strArt) : oRemarkData.FeedrssComment(intArtID);

                // A Parent ID of 0 means no article was found, so only the header is written and
                // no items follow.
                if (oRemarkList.Parent.ID == 0)
                {
                    strSit[0] = SiteFun.FilterXml(ssite.Caption) + " - " + SiteDat.GetLan("NoArticle");
                    strSit[1] = SiteDat.Neturl;
                    cfg_Response.Write(String.Format("<title>{0}</title><link>{1}</link><language>{7}</language><webMaster>{2}</webMaster><pubDate>{3}</pubDate><copyright>Copyright 2007. All rights reserved.</copyright><generator>{4}</generator><image><title>{5}</title><url>{6}Client/Banner.gif</url><link>{6}</link></image>",
                        strSit[0], strSit[1], SiteFun.FilterXml(ssite.Contact),
                        ssite.Publish.ToUniversalTime().ToString("r"), SiteFun.FilterXml(ssite.Explain),
                        SiteFun.FilterXml(ssite.Caption), SiteDat.Neturl, SiteFun.FilterXml(ssite.Locale)));
                }
                else
                {

                    // This locale is resolved once here and then reused for the channel link and
                    // for every item link.
                    parentLocale = (!String.IsNullOrEmpty(oRemarkList.Parent.Locale)) ? SiteFun.FilterXml(oRemarkList.Parent.Locale) : oRemarkList.Parent.ID.ToString();
                    strSit[0] = SiteFun.FilterXml(ssite.Caption) + " - " + SiteFun.FilterXml(oRemarkList.Parent.Problem);
                    strSit[1] = SiteDat.Neturl + "Article/" + parentLocale + ".aspx";
                    // In this branch webMaster is the article author's mail address, and the image
                    // URL is Images/banner.gif rather than Client/Banner.gif.
                    cfg_Response.Write(String.Format("<title>{0}</title><link>{1}</link><language>{7}</language><webMaster>{2}</webMaster><pubDate>{3}</pubDate><copyright>Copyright 2007. All rights reserved.</copyright><generator>{4}</generator><image><title>{5}</title><url>{6}Images/banner.gif</url><link>{6}</link></image>",
                        strSit[0], strSit[1], SiteFun.FilterXml(oRemarkList.Parent.Author.UserMail),
                        ssite.Publish.ToUniversalTime().ToString("r"), SiteFun.FilterXml(ssite.Explain),
                        SiteFun.FilterXml(ssite.Caption), SiteDat.Neturl, SiteFun.FilterXml(ssite.Locale)));

                    foreach (RemarkItem i in oRemarkList)
                    {
                        // Every item gets the same title, built from the comment label, a colon
                        // mark and the article's HTML-encoded title.
                        cfg_Response.Write(String.Format("<item><link>{0}Article/{1}.aspx#CommentAnchor_{6}</link><title>{2}</title><author>{3}</author><pubDate>{4}</pubDate><guid>{0}Article/{1}.aspx#CommentAnchor_{6}</guid><description><![CDATA[{5}]]></description></item>",
                            SiteDat.Neturl,
                            parentLocale,
                            titlevar + symbolvar + SiteFun.HtmlEncode(oRemarkList.Parent.Problem),
                            SiteFun.FilterXml(i.UserName),
                            i.Publish.ToUniversalTime().ToString("r"),
                            FunUBB.Parse(SiteFun.HtmlEncodeFull(i.Content)),
                            i.ID));
                    }
                }
            }


            // The closing tags are shared by all three paths.
            cfg_Response.Write("</channel>");
            cfg_Response.Write(strNewLine);
            cfg_Response.Write("</rss>");
        }

    }
}
