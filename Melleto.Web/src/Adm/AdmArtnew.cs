/*
 * Serves the admin page for writing an article. A request with no form fields gets the edit form,
 * and a posted form is checked, saved and answered with an HTML result box. OutWrite drives both
 * paths: it requires a signed-in author of at least Publisher grade, takes its starting article
 * from LoadArticle and stores through SaveArticle. Those two virtual hooks are what a subclass
 * replaces to edit a stored record. After a save, the shared SiteLoad caches are cleared and
 * trackback notices go to the URLs the author entered.
 */
using System;
using System.Web;

using Melleto.Core;
using Melleto.Data;
using Melleto.Web.Get;
using Melleto.Web.Set;

namespace Melleto.Web.Adm {
    public class AdmArtnew : _AdmBase {
        /// <summary>
        /// Writes straight to Response. Each path ends with one piece of output: the form, a result
        /// box whose links call the page's $.BoxHide and $.Run script functions, or a plain refusal
        /// text.
        /// </summary>
        public void OutWrite() {
            CheckAuthor();

            // Grades below Publisher get only the refusal text, and nothing is read from the form.
            if (Author.Grade < AdmEumGrad.Publisher) {
                Response.Write("你没有权限发表文章");
                return;
            }

            RecordItem oldArticle = LoadArticle();
            if (oldArticle == null) { return; }

            // Any posted field means a submit; an empty form collection means the editor is being
            // opened, which the else branch renders.
            if (Request.Form.Count != 0) {
                RecordData objRecord = new RecordData();
                RecordItem oneArticle = new RecordItem();
                // The ID is carried over from the starting article (0 for a new one), so the
                // publish check and SaveArticle know which record this is.
                oneArticle.ID = oldArticle.ID;
                oneArticle.Author = Author;
                oneArticle.Address = Author.Address;
                oneArticle.Parent = SiteLoad.Folder.Select(SiteFun.ParseInt(Request.Form["naParent"]));
                oneArticle.Problem = SiteFun.ParseStr(Request.Form["naCaption"]);
                oneArticle.Details = SiteFun.ParseStr(Request.Form["naContent"]);
                oneArticle.Locale = SiteFun.ParseStr(Request.Form["naLocale"]);
                oneArticle.Publish = SiteFun.ParseDte(Request.Form["naPublish"]);

                // b_Ruffian marks failure and s_Mistake collects one <li> per message. Every check
                // runs, so the author sees all problems at once rather than only the first.
                bool b_Ruffian = false;
                string s_Mistake = string.Empty;
                if (!SiteLoad.Folder.Contains(oneArticle.Parent)) { b_Ruffian = true; s_Mistake += "<li>" + SiteDat.GetLan("PlSelectFolder") + "</li>"; }
                if (string.IsNullOrEmpty(oneArticle.Problem)) { b_Ruffian = true; s_Mistake += "<li>" + SiteDat.GetLan("PlInputTitle") + "</li>"; }
                // The comparison ignores letter case, so a body that is only an empty paragraph
                // counts as missing content.
                if (string.IsNullOrEmpty(oneArticle.Details) || oneArticle.Details.Equals("<p></p>", StringComparison.OrdinalIgnoreCase)) { b_Ruffian = true; s_Mistake += "<li>" + SiteDat.GetLan("PlInputContent") + "</li>"; }
                // The permalink name is checked only when it is given and differs from the stored
                // one, so an unchanged or empty name is never sent to CheckPath or ValidateLocale.
                if (!string.IsNullOrEmpty(oneArticle.Locale) && oneArticle.Locale != oldArticle.Locale) {
                    if (!SiteFun.CheckPath(oneArticle.Locale) || !objRecord.ValidateLocale(oneArticle.Locale)) { b_Ruffian = true; s_Mistake += "<li>" + SiteDat.GetLan("ErrorPerlink") + "</li>"; }
                }
                // The old ID goes with the date (0 for a new article), so ValidatePublish can tell
                // which record the date belongs to.
                if (!objRecord.ValidatePublish(oldArticle.ID, oneArticle.Publish)) { b_Ruffian = true; s_Mistake += "<li>" + SiteDat.GetLan("ErrorPublish") + "</li>"; }

                if (!b_Ruffian) {
                    // The body is filtered before anything is derived from it, so the saved
                    // images, the plain text in Grabble and the summary in Extract all come from
                    // the filtered HTML.
                    oneArticle.Details = SiteFun.FilterXss(oneArticle.Details);

                    // The body goes through SiteGetIMG only when the save-images box was ticked,
                    // and its OutResult then replaces the body.
                    if (SiteFun.ParseBol(Request.Form["naSaveIMG"])) {
                        oneArticle.Details = new SiteGetIMG(oneArticle.Details).OutResult;
                    }

                    oneArticle.Grabble = SiteFun.FilterHtm(oneArticle.Details);
                    oneArticle.Extract = SiteFun.FilterSum(oneArticle.Details);
                    oneArticle.AccCode = SiteFun.ParseStr(Request.Form["naAcccode"]);
                    oneArticle.Pinned = SiteFun.ParseBol(Request.Form["naPinned"]);
                    oneArticle.Closed = SiteFun.ParseBol(Request.Form["naClosed"]);
                    oneArticle.Market = SiteFun.ParseBol(Request.Form["naRecomm"]);
                    oneArticle.Secret = SiteFun.ParseBol(Request.Form["naSecret"]);
                    // Labels arrive as one string that Deserialize splits back into a list. The
                    // form fills the box from Serialize, so the two must agree on the format.
                    oneArticle.Ticket = new TicketList();
                    oneArticle.Ticket.Deserialize(SiteFun.ParseStr(Request.Form["naLabels"]));
                    oneArticle.Tacback = Request.Form["naTrackback"];

                    // The returned ID replaces the old one; on success it is needed for the
                    // trackback URL and the continue-edit link.
                    oneArticle.ID = SaveArticle(objRecord, oneArticle);

                    if (oneArticle.ID == 0) {
                        b_Ruffian = true;
                        s_Mistake += "<li>" + SiteDat.GetLan("UnknowErrors") + "</li>";
                    }
                    else {
                        b_Ruffian = false;
                        s_Mistake += "<li>" + SiteDat.GetLan("SuccPostArticle") + "</li>";

                        // Each SiteLoad setter discards its cached entry whatever value is
                        // assigned, so the next read reloads it through its data class.
                        SiteLoad.Folder = null;
                        SiteLoad.Scheme = null;
                        SiteLoad.RecentArticle = null;
                        SiteLoad.Calendar = null;
                        SiteLoad.Ticket = null;
                        // The recommended list is dropped only when the saved article is marked
                        // recommended.
                        if (oneArticle.Market) { SiteLoad.RecommArticle = null; }

                        // Secret articles send no trackbacks, and an empty box sends nothing. In
                        // both cases the trackback text saved with the article stays as posted.
                        if (!oneArticle.Secret && !string.IsNullOrEmpty(oneArticle.Tacback)) {
                            // Windows line breaks are folded to \n first, so each URL on its own
                            // line becomes one element whichever break the browser sent.
                            string[] aUrl = oneArticle.Tacback.Replace("\r\n", "\n").Split(new char[] { '\n' });
                            // The ping body is built once and shared by all targets. Reading
                            // SiteLoad.Scheme here reloads the scheme just cleared above, and the
                            // excerpt is Grabble cut by BreakStr with a limit of 210.
                            string strUrl = string.Format("url={0}Article/{1}.aspx&blog_name={2}&title={3}&excerpt={4}", SiteDat.Neturl, oneArticle.ID, SiteFun.UrlEncode(SiteLoad.Scheme.Caption), SiteFun.UrlEncode(oneArticle.Problem), SiteFun.UrlEncode(SiteFun.BreakStr(oneArticle.Grabble, 210)));

                            string strValid = string.Empty;
                            // Tacback is rebuilt to hold only the URLs to keep. strValid is empty
                            // before the first kept URL and \r\n after it, so no separator leads.
                            // With A giving bAct true and B and C false, the stored text becomes
                            // "B\r\nC"; lines failing CheckLink are neither sent nor kept.
                            oneArticle.Tacback = string.Empty;
                            FunTBS oTrack = new FunTBS();
                            foreach (string item in aUrl) {
                                if (SiteFun.CheckLink(item)) {
                                    bool bAct;
                                    string strMsg;
                                    // NoticePost sends the ping and NoticeInfo reads its reply
                                    // into a flag and a message. The message is listed for the
                                    // author whatever the flag says.
                                    oTrack.NoticeInfo(oTrack.NoticePost(item, strUrl), out bAct, out strMsg);
                                    if (!bAct) { oneArticle.Tacback += strValid + item; strValid = "\r\n"; }
                                    s_Mistake += "<li>" + strMsg + "</li>";
                                }
                            }

                            // The reduced list replaces the trackback text stored with the saved
                            // article.
                            objRecord.UpdateTrackback(oneArticle.ID, SiteFun.ParseStr(oneArticle.Tacback));
                        }

                        s_Mistake += "<li>" + SiteDat.GetLan("StatisticsSuccess") + "</li>";
                        s_Mistake += "<li>" + SiteDat.GetLan("CacheReSuccess") + "</li>";
                    }
                }

                // b_Ruffian is read again because a save that returned 0 turns a form that passed
                // the checks into a failure.
                if (!b_Ruffian) {
                    // The success box lists the messages and offers four links; the continue-edit
                    // link passes the new ID as the third argument of $.Run.
                    Response.Write(string.Format("<div id=\"nSue\"><ul>{0}</ul><p><a href=\"javascript:$.BoxHide();$.Run(1);\">{1}</a></p><p><a href=\"javascript:$.BoxHide();$.Run(2,1,{2});\">{3}</a></p><p><a href=\"javascript:$.BoxHide();$.Run(2,0);\">{4}</a></p><p><a href=\"javascript:$.BoxHide();$.Run(0);\">{5}</a></p></div>"
                        , s_Mistake, SiteDat.GetLan("ContinuePost"), oneArticle.ID, SiteDat.GetLan("ContinueEdit"), SiteDat.GetLan("ContinueList"), SiteDat.GetLan("BackAdminIndex")));
                }
                else {
                    // Failures show the collected messages with only a close link.
                    Response.Write(string.Format("<div id=\"nErr\"><ul>{0}</ul><p><a href=\"javascript:$.BoxHide();\">{1}</a></p></div>", s_Mistake, SiteDat.GetLan("CloseWin")));
                }
            }
            else {
                Response.Write("<div id=\"AdmArtmod\"><form id=\"vaForm\">");
                // The hidden ID is written only for a stored article; a new one has ID 0 and omits
                // it.
                if (oldArticle.ID != 0) { Response.Write(string.Format("<input type=\"hidden\" id=\"naArtID\" name=\"naArtID\" value=\"{0}\" />", oldArticle.ID)); }

                // Stored text placed in attributes and in the trackback textarea goes through
                // HtmlEncode, so quotes and angle brackets in it cannot break the markup.
                Response.Write(string.Format("<dl><dt><label>{0}{1}</label></dt><dd class=\"iut\"><select id=\"naParent\" name=\"naParent\"><option value=\"0\">{2}</option>{3}</select>  <input type=\"text\" name=\"naCaption\" id=\"naCaption\" size=\"70\" value=\"{4}\" /></dd></dl>"
                    , SiteDat.GetLan("Title"), SiteDat.GetLan("MarksColon"), SiteDat.GetLan("SelectCategory"), FolderOutSelect(oldArticle.Parent.ID), SiteFun.HtmlEncode(oldArticle.Problem)));

                // Checked adds the attribute for each stored flag. The save-images box never
                // starts ticked, so images are fetched only when asked for on that submit.
                Response.Write(string.Format("<dl><dt><label>{0}{1}</label></dt><dd><label for=\"naPinned\"><input type=\"checkbox\" name=\"naPinned\" id=\"naPinned\" value=\"true\"{7} />{2}</label><label for=\"naRecomm\"><input type=\"checkbox\" name=\"naRecomm\" id=\"naRecomm\" value=\"true\"{8} />{3}</label><label for=\"naClosed\"><input type=\"checkbox\" name=\"naClosed\" id=\"naClosed\" value=\"true\"{9} />{4}</label><label for=\"naSecret\"><input type=\"checkbox\" name=\"naSecret\" id=\"naSecret\" value=\"true\"{10} />{5}</label><label for=\"naSaveIMG\"><input type=\"checkbox\" name=\"naSaveIMG\" id=\"naSaveIMG\" value=\"true\" />{6}</label></dd></dl>"
                    , SiteDat.GetLan("Attribute"), SiteDat.GetLan("MarksColon"), SiteDat.GetLan("IsPinned"), SiteDat.GetLan("IsRecomm"), SiteDat.GetLan("IsClosed"), SiteDat.GetLan("IsSecret"), SiteDat.GetLan("AutoSaveImage"), Checked(oldArticle.Pinned), Checked(oldArticle.Market), Checked(oldArticle.Closed), Checked(oldArticle.Secret)));

                // The editor HTML from ArticleEditor is inserted as is. vaSaveID starts at 0, and
                // nothing in this method reads it back.
                Response.Write(string.Format("<dl><dt><label>{0}{1}</label></dt><dd>{2}<div id=\"vaSave\">{3}{1}<span id=\"vaSaveSH\" class=\"info\">{4}</span>&nbsp;&nbsp;&nbsp;<input type=\"hidden\" id=\"vaSaveID\" name=\"vaSaveID\" value=\"0\" /><a id=\"vaSaveDO\">{5}</a></div></dd></dl>"
                    , SiteDat.GetLan("Content"), SiteDat.GetLan("MarksColon"), ArticleEditor("naContent", "560px", "320px", oldArticle.Details)
                    , SiteDat.GetLan("AutoSave"), SiteDat.GetLan("AutoSaveTip"), SiteDat.GetLan("AutoSaveBtn")));

                Response.Write(string.Format("<dl><dt><label>{0}{1}</label></dt><dd class=\"iut\"><input type=\"text\" id=\"naLabels\" name=\"naLabels\" size=\"50\" autocomplete=\"off\" value=\"{3}\" /><span>{2}</span><ul id=\"vaAuto\"></ul></dd></dl>", SiteDat.GetLan("Labels"), SiteDat.GetLan("MarksColon"), SiteDat.GetLan("SpliteByComma"), SiteFun.HtmlEncode(oldArticle.Ticket.Serialize())));

                // The date is written as yyyy-MM-dd HH:mm:ss and read back through ParseDte on
                // submit.
                Response.Write(string.Format("<dl><dt><label>{0}{1}</label></dt><dd class=\"iut\"><input type=\"text\" id=\"naPublish\" name=\"naPublish\" size=\"23\" value=\"{2}\" /><a href=\"javascript:$.Dte();\">{3}</a></dd></dl>", SiteDat.GetLan("Publish"), SiteDat.GetLan("MarksColon"), oldArticle.Publish.ToString("yyyy-MM-dd HH:mm:ss"), SiteDat.GetLan("GetCurDateTime")));
                Response.Write(string.Format("<dl><dt><label>{0}{1}</label></dt><dd class=\"iut\"><input type=\"text\" id=\"naLocale\" name=\"naLocale\" size=\"23\" value=\"{3}\" /><span>{2}</span></dd></dl>", SiteDat.GetLan("Basename"), SiteDat.GetLan("MarksColon"), SiteDat.GetLan("InPerlinkTip"), SiteFun.HtmlEncode(oldArticle.Locale)));

                Response.Write(string.Format("<dl><dt><label>{0}{1}</label></dt><dd class=\"iut\"><input type=\"text\" id=\"naAcccode\" name=\"naAcccode\" size=\"23\" value=\"{3}\" /><span>{2}</span></dd></dl>", SiteDat.GetLan("AccessCode"), SiteDat.GetLan("MarksColon"), SiteDat.GetLan("AccessCodeSave"), SiteFun.HtmlEncode(oldArticle.AccCode)));

                Response.Write(string.Format("<dl><dt><label>{0}{1}</label></dt><dd class=\"iut\"><textarea id=\"naTrackback\" name=\"naTrackback\" cols=\"72\" rows=\"3\">{3}</textarea><span>{2}</span></dd></dl>", SiteDat.GetLan("Trackback"), SiteDat.GetLan("MarksColon"), SiteDat.GetLan("InTrackbackTip"), SiteFun.HtmlEncode(oldArticle.Tacback)));

                Response.Write(string.Format("<dl><dt><label>&nbsp;</label></dt><dd class=\"btn\"><input name=\"vaPost\" id=\"vaPost\" type=\"submit\" value=\"{0}\" /></dd></dl>", SiteDat.GetLan("Post")));

                Response.Write("</form></div>");
            }
        }

        /// <summary>
        /// The article the form starts from and the checks compare with: blank for a new one.
        /// AdmArtmod loads the stored article instead; null means the reply is already written.
        /// </summary>
        protected virtual RecordItem LoadArticle() {
            RecordItem oneArticle = new RecordItem();
            // Parent and Ticket are filled because the form reads Parent.ID and calls
            // Ticket.Serialize(), which would fail on null.
            oneArticle.Parent = new FolderItem();
            oneArticle.Ticket = new TicketList();
            // A new article defaults to the current time, which the form shows in the publish box.
            oneArticle.Publish = DateTime.Now;
            return oneArticle;
        }

        /// <summary>
        /// Stores the checked article and returns its ID, 0 on failure.
        /// </summary>
        protected virtual int SaveArticle(RecordData objRecord, RecordItem oneArticle) {
            return objRecord.InsertArticle(oneArticle);
        }

        /// <summary>
        /// Returns the attribute with its leading space so it can follow value="true" directly;
        /// false yields an empty string.
        /// </summary>
        private static string Checked(bool bolVal) {
            return bolVal ? " checked=\"checked\"" : string.Empty;
        }
    }
}
