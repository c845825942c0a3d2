/*
 * Serves the admin data-management page and its script calls, picking the action from the exe
 * query value after a login check and a Manager-grade check. A first switch handles the compact,
 * backup, restore, delete and mail actions; each writes its fragment (or nothing) and returns at
 * once. SQL, DOM and any other value fall through to a second switch. That switch runs a posted
 * statement, rewrites a domain string inside stored articles and comments, or by default draws the
 * whole panel. The restore, SQL and domain actions then set the same eight SiteLoad values to
 * null.
 */
using System;
using Melleto.Core;
using Melleto.Data;

namespace Melleto.Web.Adm {
    ///
    /// 数据管理
    ///
    public class AdmDatman:_AdmBase{
        #region Builder

        public void OutWrite() {
            // 验证登录
            CheckAuthor();

            // 权限验证
            if (Author.Grade < AdmEumGrad.Manager) {
                Response.Write("你没有权限进行数据管理操作");
                // Response.End stops the request here, so users below Manager never reach either
                // switch.
                Response.End();
            }

            // 执行提交
            switch (Request.QueryString["exe"]) {
            // Compacts through SchemeData.RunZIP, then returns the DbSize text, the same value the
            // default panel puts in its dbSize element.
            case "ZIP":
                new SchemeData().RunZIP();
                Response.Write(_AdmStat.DbSize());
                return;
            // Backs up, then returns the DbBaks listing, the same markup the panel places in
            // dbList; RES and DEL answer with it too.
            case "BAK":
                _AdmStat.DbBakExe();
                Response.Write(_AdmStat.DbBaks());
                return;
            case "RES":
                // Restores the backup named by the dat value. Because stored content is replaced,
                // the eight SiteLoad values below are set to null before the new backup list is
                // written.
                _AdmStat.DbResExe(SiteFun.ParseStr(Request.QueryString["dat"]));
                // 清空缓冲
                SiteLoad.Calendar = null;
                SiteLoad.Scheme = null;
                SiteLoad.Ticket = null;
                SiteLoad.Folder = null;
                SiteLoad.Fellow = null;
                SiteLoad.RecentArticle = null;
                SiteLoad.RecentComment = null;
                SiteLoad.RecommArticle = null;
                Response.Write(_AdmStat.DbBaks());
                return;
            case "DEL":
                _AdmStat.DbResDel(SiteFun.ParseStr(Request.QueryString["dat"]));
                Response.Write(_AdmStat.DbBaks());
                return;
            case "SED":
                // Unlike the other first-switch actions, this one writes no body, so the response
                // is empty.
                _AdmStat.DbResMail(SiteFun.ParseStr(Request.QueryString["dat"]));
                return;
            // These labels only mark that SQL and DOM pass through to the next switch. A missing
            // exe is a null string, matches no case and also lands here, so it gets the full panel
            // below.
            case "SQL":
            case "DOM":
            default:
                break;
            }

            // 执行提交
            switch (Request.QueryString["exe"]) {
            case "SQL":
                #region SQL
                // The statement comes from the posted doSQL field. Each reply starts with one
                // status character, 0 for failure and 1 for success, then a localized message; on
                // an exception the exception text follows the failure message.
                String strQuery = Request.Form["doSQL"];
                if (String.IsNullOrEmpty(strQuery)) {
                    Response.Write("0" + SiteDat.GetLan("SQLNotNull"));
                } else {
                    try {
                        new SchemeData().RunSQL(strQuery);
                        // 清空缓冲
                        SiteLoad.Calendar = null;
                        SiteLoad.Scheme = null;
                        SiteLoad.Ticket = null;
                        SiteLoad.Folder = null;
                        SiteLoad.Fellow = null;
                        SiteLoad.RecentArticle = null;
                        SiteLoad.RecentComment = null;
                        SiteLoad.RecommArticle = null;
                        Response.Write("1" + SiteDat.GetLan("SQLRunSucc"));
                    } catch (Exception ex) {
                        Response.Write("0" + SiteDat.GetLan("SQLRunFail") + ex.Message);
                    }
                }
                #endregion
                break;
            case "DOM":
                #region DOM
                // Both values are required; if either is empty, nothing is changed and a
                // 0-prefixed message is returned.
                String strDomOld = SiteFun.ParseStr(Request.Form["oDOM"]);
                String strDomNew = SiteFun.ParseStr(Request.Form["nDOM"]);
                if (String.IsNullOrEmpty(strDomOld) || String.IsNullOrEmpty(strDomNew)) {
                    Response.Write("0" + SiteDat.GetLan("DomainNotNull"));
                } else {
                    SchemeData oSchemeData = new SchemeData();

                    // Articles are handled first, then comments, each as fetch, replace in memory,
                    // save. Replace is exact and case-sensitive: old 'abc' and new 'xyz' turn 'go
                    // abc/p' into 'go xyz/p' but leave 'ABC' alone.
                    RecordList o_RecordList = oSchemeData.GetArtDom(strDomOld);
                    foreach (RecordItem oRecordItem in o_RecordList) {
                        oRecordItem.Details = oRecordItem.Details.Replace(strDomOld, strDomNew);
                        // Grabble and Extract are rebuilt from the updated Details, so both
                        // derived fields match the body that SetArtDom saves.
                        oRecordItem.Grabble = SiteFun.FilterHtm(oRecordItem.Details);
                        oRecordItem.Extract = SiteFun.FilterSum(oRecordItem.Details);
                    }
                    oSchemeData.SetArtDom(o_RecordList);

                    // Comments only have Content replaced; no derived field is rebuilt for them.
                    RemarkList o_RemarkList = oSchemeData.GetComDom(strDomOld);
                    foreach (RemarkItem oRemarkItem in o_RemarkList) {
                        oRemarkItem.Content = oRemarkItem.Content.Replace(strDomOld, strDomNew);
                    }
                    oSchemeData.SetComDom(o_RemarkList);

                    // 清空缓冲
                    SiteLoad.Calendar = null;
                    SiteLoad.Scheme = null;
                    SiteLoad.Ticket = null;
                    SiteLoad.Folder = null;
                    SiteLoad.Fellow = null;
                    SiteLoad.RecentArticle = null;
                    SiteLoad.RecentComment = null;
                    SiteLoad.RecommArticle = null;

                    Response.Write("1" + SiteDat.GetLan("DomainResSucc"));
                }
                #endregion
                break;
            default:
                // Drawn when exe is missing or unknown. The format string takes 16 arguments in
                // order. {2} is the colon mark reused after most captions, while {11} is followed
                // by a literal full-width colon. The buttons call $.Run with codes 1, 2, 7 and 8.
                Response.Write("<div id=\"AdmDatman\">");
                Response.Write(String.Format("<h4>{0}</h4>", SiteDat.GetLan("AdmManDatabase")));
                Response.Write(String.Format("<ul><li><span>{3}{2}</span>{4}{2}<b id=\"dbSize\">{0}</b>&nbsp;&nbsp;&nbsp;|&nbsp;&nbsp;&nbsp;<a href=\"javascript:$.Run(10,1);\">{5}</a>&nbsp;&nbsp;&nbsp;|&nbsp;&nbsp;&nbsp;<a href=\"javascript:$.Run(10,2);\">{6}</a><p class=\"err\" id=\"mtError\"></p></li><li><span>{7}{2}</span><div id=\"dbList\">{1}</div></li><li><span>{8}{2}</span><form><textarea name=\"seSQL\" id=\"seSQL\" rows=\"9\" cols=\"90\"></textarea><p id=\"seMSG\" class=\"ins\">{9}</p><div class=\"btn\"><input type=\"button\" onclick=\"$.Run(10,7);\" value=\" {10} \" /></div></form></li><li><span>{11}：</span><form><label>{12}{2}<input type=\"text\" name=\"oldDom\" id=\"oldDom\" size=\"42\" /></label><label>{13}{2}<input type=\"text\" name=\"newDom\" id=\"newDom\" size=\"42\" /></label><p id=\"sdMSG\" class=\"ins\">{14}</p><div class=\"btn\"><input type=\"button\" onclick=\"$.Run(10,8);\" value=\" {15} \" /></div></form></li></ul></div>",
                    _AdmStat.DbSize(),                                  // 数据大小
                    _AdmStat.DbBaks(),                                  // 备份清单
                    SiteDat.GetLan("MarksColon"),                       // 冒号分隔
                    SiteDat.GetLan("DatabaseOperation"),
                    SiteDat.GetLan("DatabaseCurSize"),
                    SiteDat.GetLan("DatabaseCompress"),
                    SiteDat.GetLan("DatabaseBackup"),
                    SiteDat.GetLan("DatabaseBakList"),
                    SiteDat.GetLan("ExecuteSQL"),
                    SiteDat.GetLan("ExecuteSQLTip"),
                    SiteDat.GetLan("ExecuteInputSQL"),
                    SiteDat.GetLan("DomainChange"),
                    SiteDat.GetLan("DomainChangeOld"),
                    SiteDat.GetLan("DomainChangeNew"),
                    SiteDat.GetLan("DomainChangeTip"),
                    SiteDat.GetLan("DomainChangeBtn")));
                break;
            }
        }
        #endregion
    }
}
