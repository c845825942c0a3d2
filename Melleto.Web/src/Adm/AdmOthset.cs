/*
 * Runs maintenance commands for a signed-in administrator, chosen by the exe and idx query values.
 * With exe 1, idx picks between clearing cached site data, reloading the language name and calling
 * SiteDat.DelTen. Exe 2 hands idx to SchemeData.ReferStatus. Apart from CheckAuthor's leading
 * digit, nothing is written back.
 */
using Melleto.Core;
using Melleto.Data;

namespace Melleto.Web.Adm
{
    /// <summary>
    /// 管理人同验证类……
    /// </summary>
    public class AdmOthset : _AdmBase
    {
        #region 公共方法
        /// <summary>
        /// 输出系统控制结果
        /// </summary>
        public void OutWrite()
        {
            CheckAuthor();
            // Unrecognized exe values, and unrecognized idx values under exe 1, do nothing.
            int intExe = SiteFun.ParseInt( Request.QueryString["exe"] );
            switch ( intExe )
            {
                default: //无效操作
                    return;
                case 1://更新属性
                    int intIdx = SiteFun.ParseInt( Request.QueryString["idx"] );
                    switch ( intIdx )
                    {
                        default:
                            break;
                        case 1: //刷新作者缓存、公共基本、刷新文章缓存、刷新分类缓存
                            SiteLoad.Scheme = null;
                            SiteLoad.Ticket = null;
                            SiteLoad.Folder = null;
                            SiteLoad.Fellow = null;
                            SiteLoad.Calendar = null;
                            SiteLoad.RecentArticle = null;
                            SiteLoad.RecommArticle = null;
                            SiteLoad.RecentComment = null;
                            break;
                        case 2://刷新语言
                            // Takes the locale from the scheme; Application_Start makes the same
                            // assignment at startup.
                            SiteDat.LanName = SiteLoad.Scheme.Locale;
                            break;
                        case 3://清除垃圾
                            SiteDat.DelTen();
                            break;
                    }
                    break;
                case 2://数据库备份、下载备份、批量删除、数据压缩
                    SchemeData sdb = new SchemeData();
                    // The idx value is passed through unchanged; what each number does is decided
                    // inside ReferStatus.
                    sdb.ReferStatus( SiteFun.ParseInt( Request.QueryString["idx"] ) );
                    break;
            }
        }
        #endregion
    }
}
