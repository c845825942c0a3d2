/*
 * Streams an RSS 2.0 document for the whole site or for one folder straight into the response,
 * writing each tag by hand. The strCat value picks the folder. Channel title and link are worked
 * out first in a two-slot array, since the folder lookup can change both. Then come the fixed
 * channel fields and the image block, then one item per article from RecordData. Text values pass
 * through FilterXml or HtmlEncode, and the item body through FilterRss. Tabs and newlines are
 * layout only.
 */
using System;
using System.Web;
using Melleto.Core;
using Melleto.Data;

namespace Melleto.Web.Get {
    ///
    /// RSS Feeds
    ///
    public class SiteGetRSS {
        public void OutWrite(string strCat) {
            #region 过程
            SchemeItem oSchemeSet = SiteLoad.Scheme;

            string strLin = Environment.NewLine;
            string strTab = "\t";

            HttpResponse oResponse = HttpContext.Current.Response;
            oResponse.ContentType = "application/xml";

            oResponse.Write("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>");
            oResponse.Write(strLin);
            oResponse.Write("<rss version=\"2.0\" xmlns:content=\"http://purl.org/rss/1.0/modules/content/\" xmlns:wfw=\"http://wellformedweb.org/CommentAPI/\" xmlns:trackback=\"http://madskills.com/public/xml/rss/module/trackback/\">");
            oResponse.Write(strLin);
            oResponse.Write("<channel>");
            oResponse.Write(strLin);

            // Slot 0 is the channel title and slot 1 the channel link. Both start as site-wide
            // values and get a folder suffix when a folder is found.
            String[] strChannels = new String[2];
            strChannels[0] = SiteFun.HtmlEncode(oSchemeSet.Caption);
            strChannels[1] = SiteFun.HtmlEncode(SiteDat.Neturl);

            // Starts empty, so an unmatched folder gives a channel with no items rather than a
            // site-wide feed.
            RecordList o_RecordList = new RecordList();

            if (!String.IsNullOrEmpty(strCat)) {
                FolderItem oFolderItem_Non = new FolderItem();
                FolderItem oFolderItem_Cur = new FolderItem();

                // The same strCat is tried as an ID through ParseInt and as a Locale. The first
                // folder in SiteLoad.Folder that matches either one wins.
                oFolderItem_Non.ID = SiteFun.ParseInt(strCat);
                oFolderItem_Non.Locale = SiteFun.ParseStr(strCat);

                foreach (FolderItem folderItem in SiteLoad.Folder) {
                    if ((folderItem.ID == oFolderItem_Non.ID) || (folderItem.Locale == oFolderItem_Non.Locale)) {
                        oFolderItem_Cur = folderItem;
                        break;
                    }
                }

                // oFolderItem_Cur is replaced only on a match, so an ID above 0 here counts as
                // found. The link uses the folder's Locale when set, else its ID: ID 5 with no
                // Locale gives Neturl + Folder/5/Index.aspx.
                if (oFolderItem_Cur.ID > 0) {
                    strChannels[0] = strChannels[0] + " - " + SiteFun.HtmlEncode(oFolderItem_Cur.Caption);
                    strChannels[1] = strChannels[1] + "Folder/" + (String.IsNullOrEmpty(oFolderItem_Cur.Locale) ? oFolderItem_Cur.ID.ToString() : SiteFun.HtmlEncode(oFolderItem_Cur.Locale)) + "/Index.aspx";
                    // The scheme's FeedrssPG caps the article count in both the folder feed and
                    // the site feed.
                    o_RecordList = new RecordData().FeedrssArticle(oFolderItem_Cur.ID, oSchemeSet.FeedrssPG);
                } else {
                    // No articles are loaded on this path; only the title records that no folder
                    // matched.
                    strChannels[0] = strChannels[0] + " - " + SiteDat.GetLan("NoFolder");
                }
            } else {
                o_RecordList = new RecordData().FeedrssArticle(oSchemeSet.FeedrssPG);
            }

            oResponse.Write(strTab);
            oResponse.Write("<title>");
            oResponse.Write(strChannels[0]);
            oResponse.Write("</title>");
            oResponse.Write(strLin);

            oResponse.Write(strTab);
            oResponse.Write("<link>");
            oResponse.Write(strChannels[1]);
            oResponse.Write("</link>");
            oResponse.Write(strLin);

            oResponse.Write(strTab);
            oResponse.Write("<language>");
            oResponse.Write(SiteFun.FilterXml(oSchemeSet.Locale));
            oResponse.Write("</language>");
            oResponse.Write(strLin);

            oResponse.Write(strTab);
            oResponse.Write("<webMaster>");
            oResponse.Write(SiteFun.FilterXml(oSchemeSet.Contact));
            oResponse.Write("(");
            // webMaster is the contact followed by the admin name in parentheses, in the form
            // mail(name).
            oResponse.Write(SiteFun.FilterXml(new AuthorData().GetAdmAuthor()));
            oResponse.Write(")");
            oResponse.Write("</webMaster>");
            oResponse.Write(strLin);

            oResponse.Write(strTab);
            oResponse.Write("<pubDate>");
            // The 'r' format prints the value as given and labels it GMT without converting it.
            // ToUniversalTime must come first, or a local time would be mislabelled.
            oResponse.Write(oSchemeSet.Publish.ToUniversalTime().ToString("r"));
            oResponse.Write("</pubDate>");
            oResponse.Write(strLin);

            oResponse.Write(strTab);
            oResponse.Write("<copyright>Copyright 2007-2009. All rights reserved.</copyright>");
            oResponse.Write(strLin);

            oResponse.Write(strTab);
            oResponse.Write("<generator>Melleto Free Version</generator>");
            oResponse.Write(strLin);

            oResponse.Write(strTab);
            oResponse.Write("<description>");
            oResponse.Write(SiteFun.FilterXml(oSchemeSet.Explain));
            oResponse.Write("</description>");
            oResponse.Write(strLin);

            oResponse.Write(strTab);
            oResponse.Write("<image>");
            oResponse.Write(strLin);

            oResponse.Write(strTab);
            oResponse.Write(strTab);
            oResponse.Write("<title>");
            oResponse.Write(SiteFun.FilterXml(oSchemeSet.Caption));
            oResponse.Write("</title>");
            oResponse.Write(strLin);

            oResponse.Write(strTab);
            oResponse.Write(strTab);
            oResponse.Write("<url>");
            oResponse.Write(SiteDat.Neturl);
            oResponse.Write("Client/Banner.gif");
            oResponse.Write("</url>");
            oResponse.Write(strLin);

            oResponse.Write(strTab);
            oResponse.Write(strTab);
            oResponse.Write("<link>");
            oResponse.Write(SiteDat.Neturl);
            oResponse.Write("</link>");
            oResponse.Write(strLin);

            oResponse.Write(strTab);
            oResponse.Write(strTab);
            oResponse.Write("<description>");
            oResponse.Write(SiteFun.FilterXml(oSchemeSet.Explain));
            oResponse.Write("</description>");
            oResponse.Write(strLin);

            oResponse.Write(strTab);
            oResponse.Write("</image>");

            String strItemUrl = String.Empty;
            foreach (RecordItem oRecordItem in o_RecordList) {
                // The item URL uses the article Locale when present, else its numeric ID: ID 42
                // with no Locale gives Neturl + Article/42.aspx. The same string is written as
                // link and guid, and with an anchor as comments.
                strItemUrl = SiteDat.Neturl + "Article/" + (String.IsNullOrEmpty(oRecordItem.Locale) ? oRecordItem.ID.ToString() : SiteFun.FilterXml(oRecordItem.Locale)) + ".aspx";

                oResponse.Write(strLin);
                oResponse.Write(strTab);
                oResponse.Write("<item>");
                oResponse.Write(strLin);

                oResponse.Write(strTab);
                oResponse.Write(strTab);
                oResponse.Write("<link>");
                oResponse.Write(strItemUrl);
                oResponse.Write("</link>");
                oResponse.Write(strLin);

                oResponse.Write(strTab);
                oResponse.Write(strTab);
                oResponse.Write("<title>");
                oResponse.Write(SiteFun.FilterXml(oRecordItem.Problem));
                oResponse.Write("</title>");
                oResponse.Write(strLin);

                oResponse.Write(strTab);
                oResponse.Write(strTab);
                oResponse.Write("<author>");
                // author has the same mail(name) shape as webMaster.
                oResponse.Write(SiteFun.FilterXml(oRecordItem.Author.UserMail));
                oResponse.Write("(");
                oResponse.Write(SiteFun.FilterXml(oRecordItem.Author.UserName));
                oResponse.Write(")");
                oResponse.Write("</author>");
                oResponse.Write(strLin);

                oResponse.Write(strTab);
                oResponse.Write(strTab);
                oResponse.Write("<category>");
                oResponse.Write(SiteFun.FilterXml(oRecordItem.Parent.Caption));
                oResponse.Write("</category>");
                oResponse.Write(strLin);

                oResponse.Write(strTab);
                oResponse.Write(strTab);
                oResponse.Write("<pubDate>");
                // Converted to UTC before the 'r' format, for the same reason as the channel
                // pubDate.
                oResponse.Write(oRecordItem.Publish.ToUniversalTime().ToString("r"));
                oResponse.Write("</pubDate>");
                oResponse.Write(strLin);

                oResponse.Write(strTab);
                oResponse.Write(strTab);
                oResponse.Write("<description>");
                oResponse.Write(SiteFun.FilterRss(oRecordItem.Details));
                oResponse.Write("</description>");
                oResponse.Write(strLin);

                oResponse.Write(strTab);
                oResponse.Write(strTab);
                oResponse.Write("<guid>");
                oResponse.Write(strItemUrl);
                oResponse.Write("</guid>");
                oResponse.Write(strLin);

                oResponse.Write(strTab);
                oResponse.Write(strTab);
                oResponse.Write("<trackback:ping>");
                // The trackback and comment-feed addresses always use the numeric ID, never the
                // Locale, unlike link and guid.
                oResponse.Write(SiteDat.Neturl + "Article/" + oRecordItem.ID.ToString() + "/Trackback.ashx");
                oResponse.Write("</trackback:ping>");
                oResponse.Write(strLin);

                oResponse.Write(strTab);
                oResponse.Write(strTab);
                oResponse.Write("<comments>");
                oResponse.Write(strItemUrl + "#CommentPostAnchor");
                oResponse.Write("</comments>");
                oResponse.Write(strLin);

                oResponse.Write(strTab);
                oResponse.Write(strTab);
                oResponse.Write("<wfw:commentRss>");
                oResponse.Write(SiteDat.Neturl + "Article/" + oRecordItem.ID.ToString() + "/Feeds.ashx");
                oResponse.Write("</wfw:commentRss>");
                oResponse.Write(strLin);

                oResponse.Write(strTab);
                oResponse.Write("</item>");
            }

            // Each item starts with a newline rather than ending with one, so one more is written
            // before channel closes.
            oResponse.Write(strLin);
            oResponse.Write("</channel>");
            oResponse.Write(strLin);
            oResponse.Write("</rss>");
            #endregion
        }
    }
}
