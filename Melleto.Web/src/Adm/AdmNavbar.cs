/*
 * Writes the administrator menu: the signed-in user name, then fourteen links itm_00 to itm_13,
 * whose trailing comments give their index. It does not derive from _AdmBase, so it fetches the
 * response and the admin itself.
 */
using System.Web;
using Melleto.Core;
using Melleto.Data;

namespace Melleto.Web.Adm
{
    /// <summary>
    /// 管理菜单类……
    /// </summary>
    public class AdmNavbar
    {
        #region 公共方法
        /// <summary>
        /// 输出菜单结果
        /// </summary>
        public void OutWrite()
        {
            HttpResponse Response = HttpContext.Current.Response;
            AuthorItem Author = SiteLoad.GetAdmin();
            // An ID of 0 means no administrator is signed in; the menu is then left out entirely
            // rather than replaced by an error digit.
            if ( Author.ID != 0 )
            {
                Response.Write( "<p><span>" + Author.UserName + "</span></p>" ); 
                Response.Write( "<a id=\"itm_00\"><span>管理首页</span></a>" );//0
                Response.Write( "<a id=\"itm_01\"><span>日志发表</span></a>" );//1
                Response.Write( "<a id=\"itm_02\"><span>日志管理</span></a>" );//2
                Response.Write( "<a id=\"itm_03\"><span>分类管理</span></a>" );//3
                Response.Write( "<a id=\"itm_04\"><span>评论管理</span></a>" );//4
                Response.Write( "<a id=\"itm_05\"><span>友情链接</span></a>" );//5

                Response.Write( "<a id=\"itm_06\"><span>一般设置</span></a>" );//6
                Response.Write( "<a id=\"itm_07\"><span>主题语言</span></a>" );//7
                Response.Write( "<a id=\"itm_08\"><span>垃圾过滤</span></a>" );//8
                // Item 9 stays in the markup but is hidden, which keeps the IDs 00 to 13
                // contiguous.
                Response.Write( "<a id=\"itm_09\" style=\"display:none;\"><span>附件管理</span></a>" );//9
                Response.Write( "<a id=\"itm_10\"><span>数据管理</span></a>" );//10
                Response.Write( "<a id=\"itm_11\"><span>邮件服务</span></a>" );//11
                Response.Write( "<a id=\"itm_12\"><span>用户管理</span></a>" );//12
                Response.Write( "<a id=\"itm_13\"><span>退出登录</span></a>" );//13
            }
        }
        #endregion
    }
}
