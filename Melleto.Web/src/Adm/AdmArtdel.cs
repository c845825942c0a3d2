/*
 * Deletes one article for the signed-in administrator and answers with a digit, 1 when
 * DeleteArticle reports success and 0 otherwise, written after the digit CheckAuthor has already
 * sent.
 */
using Melleto.Core;
using Melleto.Data;

namespace Melleto.Web.Adm
{
    /// <summary>
    /// 管理日志删除类……
    /// </summary>
    public class AdmArtdel : _AdmBase 
    {
        #region 公共方法
        /// <summary>
        /// 输出日志删除结果
        /// </summary>
        public void OutWrite()
        {
            CheckAuthor();
            bool varResult = new RecordData().DeleteArticle( 
                SiteFun.ParseInt( Request.QueryString["var"] ),
                Author.ID );
            if ( varResult == true ) 
            {
                // A deletion can change what each of these SiteLoad entries holds, so all seven
                // are reset before answering.
                SiteLoad.Scheme = null;
                SiteLoad.Folder = null;
                SiteLoad.Ticket = null;
                SiteLoad.Calendar = null;
                SiteLoad.RecentComment = null;
                SiteLoad.RecentArticle = null;
                SiteLoad.RecommArticle = null;
                Response.Write( 1 );
            }
            else
            {
                Response.Write( 0 );
            }
        }
        #endregion
    }
}
