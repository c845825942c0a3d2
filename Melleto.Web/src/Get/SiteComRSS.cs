/*
 * Writes an RSS 2.0 feed of comments straight to the response. If no article is given, it lists
 * the latest site-wide comments, limited by the scheme's FeedrssPG, and links each one to its own
 * article. If an article is given, it lists only that article's comments under a channel titled
 * after the article. An unknown article produces a channel header with no items. The closing
 * channel and rss tags are written on every path.
 */
using System;
using Melleto.Core;
using Melleto.Data;

namespace Melleto.Web.Get {
    public class SiteComRSS {
        public void OutWrite(string strArt) {
            var sm = SiteLoad.Scheme;
            var ctx = System.Web.HttpContext.Current;
            var rsp = ctx.Response;
            rsp.ContentType = "application/xml";
            rsp.Write("<?xml version=\"1.0\" encoding=\"UTF-8\" ?><rss version=\"2.0\" xmlns:content=\"http://purl.org/rss/1.0/modules/content/\" xmlns:dc=\"http://purl.org/dc/elements/1.1/\"><channel>");
            // Holds the channel title and link: the site caption and the comment index by default,
            // both replaced in the per-article branch.
            var ttl = new string[2] { SiteFun.HtmlEncode(sm.Caption), SiteDat.Neturl + "Comment/Index.aspx" };
            var rml = new RemarkList();
            var arl = string.Empty;
            var cmt = SiteDat.GetLan("Comments");
            var sep = SiteDat.GetLan("MarksColon");
            var rmd = default(RemarkData);
            var idx = 0;
            // A null or empty argument selects the site-wide feed.
            if (string.IsNullOrEmpty(strArt)) {
                rml = new RemarkData().FeedrssComment(sm.FeedrssPG);
                // pubDate values use the "r" (RFC 1123) format of the UTC time, and placeholder
                // {7}, the scheme locale, fills the language element.
                rsp.Write(string.Format("<title>{0}</title><link>{1}</link><language>{7}</language><webMaster>{2}</webMaster><pubDate>{3}</pubDate><copyright>Copyright 2007. All rights reserved.</copyright><generator>{4}</generator><image><title>{5}</title><url>{6}Images/banner.gif</url><link>{6}</link></image>", ttl[0], ttl[1], SiteFun.HtmlEncode(sm.Contact), sm.Publish.ToUniversalTime().ToString("r"), SiteFun.HtmlEncode(sm.Explain), SiteFun.HtmlEncode(sm.Caption), SiteDat.Neturl, SiteFun.HtmlEncode(sm.Locale)));
                foreach (RemarkItem rmi in rml) {
                    // The article path segment is the encoded Locale when it is set, otherwise the
                    // numeric ID, so ID 42 with no Locale gives Article/42.aspx.
                    arl = !string.IsNullOrEmpty(rmi.Parent.Locale)
                        ? SiteFun.HtmlEncode(rmi.Parent.Locale)
                        : rmi.Parent.ID.ToString();
                    // Each title is the "Comments" text, the colon text and the article title, and
                    // the comment body goes inside CDATA after HtmlEncodeFull.
                    rsp.Write(string.Format("<item><link>{0}Article/{1}.aspx#CommentAnchor_{6}</link><title><![CDATA[{2}]]></title><author>{3}</author><pubDate>{4}</pubDate><guid>{0}Article/{1}.aspx#CommentAuchor_{6}</guid><description><![CDATA[{5}]]></description></item>", SiteDat.Neturl, arl, cmt + sep + SiteFun.HtmlEncode(rmi.Parent.Problem), SiteFun.HtmlEncode(rmi.UserName), rmi.Publish.ToUniversalTime().ToString("r"), SiteFun.HtmlEncodeFull(rmi.Content), rmi.ID));
                }
            } else {
                rmd = new RemarkData();
                idx = SiteFun.ParseInt(strArt);
                // When ParseInt turns the argument into 0, the raw string is passed to the string
                // overload; "15" instead looks up article ID 15.
                rml = idx == 0 ? rmd.FeedrssComment(strArt) : rmd.FeedrssComment(idx);
                // A parent ID of 0 means no article matched, so only a header titled with the
                // "NoArticle" text is written.
                if (rml.Parent.ID == 0) {
                    ttl[0] = SiteFun.HtmlEncode(sm.Caption) + " - " + SiteDat.GetLan("NoArticle");
                    ttl[1] = SiteDat.Neturl;
                    rsp.Write(string.Format("<title>{0}</title><link>{1}</link><language>{7}</language><webMaster>{2}</webMaster><pubDate>{3}</pubDate><copyright>Copyright 2007. All rights reserved.</copyright><generator>{4}</generator><image><title>{5}</title><url>{6}Images/banner.gif</url><link>{6}</link></image>", ttl[0], ttl[1], SiteFun.HtmlEncode(sm.Contact), sm.Publish.ToUniversalTime().ToString("r"), SiteFun.HtmlEncode(sm.Explain), SiteFun.HtmlEncode(sm.Caption), SiteDat.Neturl, SiteFun.HtmlEncode(sm.Locale)));
                } else {
                    arl = !string.IsNullOrEmpty(rml.Parent.Locale)
                        ? SiteFun.HtmlEncode(rml.Parent.Locale)
                        : rml.Parent.ID.ToString();
                    ttl[0] = SiteFun.HtmlEncode(sm.Caption) + " - " + SiteFun.HtmlEncode(rml.Parent.Problem);
                    ttl[1] = SiteDat.Neturl + "Article/" + arl + ".aspx";
                    // In this branch webMaster is the article author's mail rather than the site
                    // contact.
                    rsp.Write(string.Format("<title>{0}</title><link>{1}</link><language>{7}</language><webMaster>{2}</webMaster><pubDate>{3}</pubDate><copyright>Copyright 2007. All rights reserved.</copyright><generator>{4}</generator><image><title>{5}</title><url>{6}Images/banner.gif</url><link>{6}</link></image>", ttl[0], ttl[1], SiteFun.HtmlEncode(rml.Parent.Author.UserMail), sm.Publish.ToUniversalTime().ToString("r"), SiteFun.HtmlEncode(sm.Explain), SiteFun.HtmlEncode(sm.Caption), SiteDat.Neturl, SiteFun.HtmlEncode(sm.Locale)));
                    foreach (RemarkItem rmi in rml) {
                        // The path segment and the title come from the one parent article, so they
                        // are the same for every item.
                        rsp.Write(string.Format("<item><link>{0}Article/{1}.aspx#CommentAnchor_{6}</link><title><![CDATA[{2}]]></title><author>{3}</author><pubDate>{4}</pubDate><guid>{0}Article/{1}.aspx#CommentAuchor_{6}</guid><description><![CDATA[{5}]]></description></item>", SiteDat.Neturl, arl, cmt + sep + SiteFun.HtmlEncode(rml.Parent.Problem), SiteFun.HtmlEncode(rmi.UserName), rmi.Publish.ToUniversalTime().ToString("r"), SiteFun.HtmlEncodeFull(rmi.Content), rmi.ID));
                    }
                }
            }
            rsp.Write("</channel></rss>");
        }
    }
}
