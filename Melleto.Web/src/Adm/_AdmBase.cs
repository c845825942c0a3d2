/*
 * Base for the administration handlers. The constructor captures the signed-in admin and the
 * current request and response, and subclasses use them through protected fields. The handlers
 * shown call CheckAuthor first, which writes the status digit and stops anonymous requests. The
 * other helpers build folder dropdown options and the article editor markup.
 */
using System;
using System.Web;
using System.Text;
using Melleto.Core;
using Melleto.Data;

namespace Melleto.Web.Adm
{
    /// <summary>
    /// 管理虚基类……
    /// </summary>
    public class _AdmBase
    {
        #region 公开字段
        protected AuthorItem Author;
        protected HttpRequest Request;
        protected HttpResponse Response;
        #endregion

        #region 构造函数
        /// <summary>
        /// Instances must be created during a request, since HttpContext.Current supplies the
        /// request and response.
        /// </summary>
        public _AdmBase()
        {
            Author = SiteLoad.GetAdmin();
            Request = HttpContext.Current.Request;
            Response = HttpContext.Current.Response;
        }
        #endregion

        #region 保护公共方法
        protected void CheckAuthor()
        {
            // Response.End stops the request, so nothing after it in the calling handler runs.
            if ( Author.ID == 0 )
            {
                Response.Write( "0" );
                Response.End();
                return;
            }
            // Signed-in callers get a leading 1 before whatever the handler writes next.
            Response.Write( "1" );
        }

        protected string FolderOutSelect( int intFoID )
        {
            StringBuilder strbuBuffer = new StringBuilder();
            foreach ( FolderItem Item in SiteLoad.Folder )
            {
                // Only the option whose ID equals intFoID is marked selected; with no match none
                // is, and an empty folder list yields an empty string.
                if ( Item.ID == intFoID )
                {
                    strbuBuffer.AppendFormat( "<option value=\"{0}\"selected=\"selected\">{1}</option>", Item.ID, SiteFun.HtmlEncode( Item.Caption ) );
                }
                else
                {
                    strbuBuffer.AppendFormat( "<option value=\"{0}\">{1}</option>", Item.ID, SiteFun.HtmlEncode( Item.Caption ) );
                }
            }
            return strbuBuffer.ToString();
        }

        protected string ArticleEditor(string name, string width, string height, string value )
        {
            string strHtml = "<input type=\"hidden\" id=\"{0}\" name=\"{0}\" value=\"{1}\" />" +
                             "<input type=\"hidden\" id=\"{0}___Config\" value=\"" +
                             "SmilesPath={4}Client/Smiles/&" +
                             "LinkBrowserURL={5}Service.ashx?act%3DGetATT&" +
                             "ImageBrowserURL={5}Service.ashx?act%3DGetATT%26nat%3D1&" +
                             "MediaBrowserURL={5}Service.ashx?act%3DGetATT%26nat%3D2&" +
                             "LinkUploadURL={5}Service.ashx?act%3DSetATT&" +
                             "ImageUploadURL={5}Service.ashx?act%3DSetATT&" +
                             "MediaUploadURL={5}Service.ashx?act%3DSetATT&" +
                             "RestoreList={5}Control.ashx?act%3DRestab&" +
                             "LinkUploadAllowedExtensions={6}&" +
                             "ImageUploadAllowedExtensions={6}&" +
                             "MediaUploadAllowedExtensions={6}\" style=\"display:none\" />" +
                             "<iframe id=\"{0}___Frame\" src=\"{5}Editor/fckeditor.html?InstanceName={0}\" " +
                             "width=\"{2}\" height=\"{3}\" frameborder=\"no\" scrolling=\"no\"></iframe>";
            // {0} is the element name, {1} the encoded content, {2} and {3} the frame size, {4}
            // and {5} site URLs, and {6} an extension pattern; for example, ExtFile jpg,gif
            // becomes .(jpg|gif)$. The %3D and %26 stand for encoded = and &, so the service query
            // strings do not split the &-separated config pairs.
            return string.Format( strHtml, name, SiteFun.HtmlEncode( value ), width, height, SiteDat.Neturl, SiteDat.Relurl, string.Format( ".({0})$", SiteLoad.Scheme.ExtFile.Replace( ',', '|' ) ) );
        }
        #endregion
    }
}
