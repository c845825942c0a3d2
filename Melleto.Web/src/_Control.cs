/*
 * Handles admin asynchronous requests. It clears the response and sets no-cache headers, then
 * dispatches on the "act" query value to an Adm class that writes its own output. A missing or
 * unknown act, including null, falls through to AdmDefault. Downbak and Automat check in the
 * handler itself for a logged-in admin above Publisher grade; the other actions rely on their own
 * classes.
 */
using System;
using System.Web;
using Melleto.Core;
using Melleto.Web.Adm;

namespace Melleto.Web
{
    /// <summary>
    /// 异步引擎组件(Admin)
    /// </summary>
    public class _Control : IHttpHandler
    {
        /// <summary>
        /// 异步模块控制
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            // Clear discards anything already buffered, so only the selected block's output is
            // sent.
            context.Response.Clear();
            context.Response.AppendHeader("Pragma", "no-cache");
            context.Response.AppendHeader("Cache-Control", "no-cache");
            context.Response.AppendHeader("Content-Type", "text/html; charset=utf-8");

            switch (context.Request.QueryString["act"])
            {
                    //用于导航框架块
                case "Navbar": new AdmNavbar().OutWrite(); break;
                    //用于主页框架块
                case "Idxman": new AdmIdxman().OutWrite(); break;
                    //用于用户管理块
                case "Autent": new AdmAutent().OutWrite(); break;
                    //用于用户设置块
                case "Idxset": new AdmIdxset().OutWrite(); break;
                    //用于其他设置块
                case "Othset": new AdmOthset().OutWrite(); break;
                    //用于新建文章块
                case "Artnew": new AdmArtnew().OutWrite(); break;
                    //用于标签选择块
                case "Labtab": new AdmLabtab().OutWrite(); break;
                    //用于修改文章块
                case "Artmod": new AdmArtmod().OutWrite(); break;
                    //用于删除文章块
                case "Artdel": new AdmArtdel().OutWrite(); break;
                    //用于文章列表块
                case "Arttab": new AdmArttab().OutWrite(); break;
                    //用于文章时间块
                case "Artdte": context.Response.Write(new Data.RecordData().GetArticlePublish(SiteFun.ParseInt(context.Request.QueryString["idx"])).ToString("yyyy-MM-dd HH:mm:ss")); break;
                    //用于回复列表块
                case "Remtab": new AdmRemtab().OutWrite(); break;
                    //用于链接列表块
                case "Lnktab": new AdmLnktab().OutWrite(); break;
                    //用于分类列表块
                case "Cattab": new AdmCattab().OutWrite(); break;
                    //用于广告管理块
                case "Adsman": new AdmAdsman().OutWrite(); break;
                    //用于语言设置块
                case "Lanset": new AdmLanset().OutWrite(); break;
                    //用于数据管理块
                case "Datman": new AdmDatman().OutWrite(); break;
                    //用于检查更新块
                case "Mstman": new AdmMstman().OutWrite(); break;
                    //用于返回选中删除记录的标识
                case "Resnew": new AdmResnew().OutWrite(); break;
                    //用于还原列表框的绑定块
                case "Restab": new AdmRestab().OutWrite(); break;
                    //用于多用户操作列表块
                case "Auttab": new AdmAuttab().OutWrite(); break;
                    //用于登出
                case "Autout": SiteLoad.OutAdmin(); context.Response.Write("True"); break;
                    //用于下载数据备份
                case "Downbak":
                    // Without a non-zero admin ID and a grade above Publisher, nothing is written.
                    // The break after the if runs either way.
                    if (SiteLoad.GetAdmin().ID != 0 && SiteLoad.GetAdmin().Grade > AdmEumGrad.Publisher)
                        _AdmStat.DbResDown(SiteFun.ParseStr(context.Request.QueryString["dat"])); break;
                    //用于手动调用升级服务
                case "Automat":
                    if (SiteLoad.GetAdmin().ID != 0 && SiteLoad.GetAdmin().Grade > AdmEumGrad.Publisher)
                    {
                        // The same random 9-character code is written both to the lock file and to
                        // a cookie before the redirect.
                        string strLckCod = SiteFun.RandomStr(9);
                        _AdmStat.SetLockFile(strLckCod);//文件
                        SiteLoad.LockCookieSet(strLckCod);//会话
                        // exe=Hand adds act=Hand to the redirect target; any other value uses the
                        // bare Automat.ashx.
                        if (SiteFun.ParseStr(context.Request.QueryString["exe"]) == "Hand")
                        {
                            // Passing true ends the response at the redirect, so no further code
                            // in this request runs.
                            context.Response.Redirect(SiteDat.Relurl + "Automat.ashx?act=Hand", true);
                        }
                        else
                        {
                            context.Response.Redirect(SiteDat.Relurl + "Automat.ashx", true);
                        }
                    }
                    // This break is reached when the grade check fails, which leaves the response
                    // empty.
                    break;
                    //未定义默认调用Default
                default: new AdmDefault().OutWrite(); break;
            }
        }

        /// <summary>
        /// IHttpHandler 不可重用
        /// </summary>
        public bool IsReusable
        {
            // Returning false makes ASP.NET create a new handler for each request rather than
            // share one.
            get { return false; }
        }

    }
}
