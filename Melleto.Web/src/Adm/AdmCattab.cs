/*
 * Serves the folder management panel. The exe query value picks between rendering the whole folder
 * table and four actions that add, edit, raise or delete a folder. Each action answers with a
 * status digit after the digit CheckAuthor has already written: 1 followed by an HTML fragment or
 * plain 1, or 0 followed by a message. All four actions require a grade of at least Manager, and
 * each successful one resets SiteLoad.Folder. The markup carries element IDs built from the folder
 * ID (catV_, catS_, catE_), which the $.Run links and the edit forms refer to.
 */
using Melleto.Core;
using Melleto.Data;

namespace Melleto.Web.Adm
{
    /// <summary>
    /// 管理分类部份……
    /// </summary>
    public class AdmCattab:_AdmBase 
    {
        #region 公共方法
        /// <summary>
        /// 输出分类菜单
        /// </summary>
        /// 
        public void OutWrite()
        {
            // For a caller who is not signed in, CheckAuthor writes 0 and ends the response, so
            // nothing below runs.
            CheckAuthor();
            // Any exe value other than 1 to 4 falls to the default branch and renders the full
            // table.
            int execMode = SiteFun.ParseInt( Request.QueryString["exe"] );
            switch ( execMode )
            {
                default:
                    // Renders the folder table: a header row, a footer holding the hidden
                    // new-folder form, and one tbody per folder.
                    Response.Write( "<div id=\"AdmCattab\"><table class=\"oTable eTable\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\">" );
                    Response.Write( "<thead><tr><th>名称</th><th>链接</th><th>文章数</th></tr></thead>" );
                    // The footer uses N in place of a folder ID, so its form fields are
                    // catE_N_Name and catE_N_Link; {0} is the localized label for adding a new
                    // entry.
                    Response.Write( string.Format( "<tfoot>" +
                        "<tr id=\"catS_N\"><td colspan=\"3\"><a href=\"javascript:$.Run(3,1,0);\">{0}</a></td></tr>" +
                        "<tr id=\"catE_N\" class=\"hide\"><td colspan=\"3\">" +
                        "<p><label>名称：</label><input type=\"text\" id=\"catE_N_Name\" name=\"catE_N_Name\" value=\"\" size=\"20\" /></p><p><label>链接：</label><input type=\"text\" id=\"catE_N_Link\" name=\"catE_N_Link\" value=\"\" size=\"20\" /></p>" +
                        "<p class=\"info\">链接应为5到32个字符的字母,数字,下划线(_),连字符(-)<br />第一字符必须为字母，为了 SEO 请不要随意修改链接</p>" +
                        "<div><a class=\"sav\" href=\"javascript:$.Run(3,1,1);\">保存</a><a class=\"can\" href=\"javascript:$.Run(3,1,2);\">取消</a><span id=\"catE_N_Info\" class=\"info\"></span></div></td></tr></tfoot>", SiteDat.GetLan( "AddNew" ) ) );
                    foreach ( FolderItem Item in SiteLoad.Folder )
                    {
                        // {0} is the HTML-encoded caption, {1} the link, {2} the NumPost value and
                        // {3} the folder ID, which also builds every element ID; for example, ID 7
                        // gives catV_7, catS_7 and catE_7_Name.
                        Response.Write( string.Format( "<tbody id=\"catV_{3}\">" +
                            "<tr id=\"catS_{3}\"><td><a href=\"javascript:$.Run(3,2,0,{3});\">{0}</a></td><td>{1}</td><td>{2}</td></tr>" +
                            "<tr id=\"catE_{3}\" class=\"hide\"><td colspan=\"3\">" +
                            "<p><label>名称：</label><input type=\"text\" cdata=\"{0}\" id=\"catE_{3}_Name\" name=\"catE_{3}_Name\" value=\"{0}\" size=\"20\" /></p><p><label>链接：</label><input type=\"text\" id=\"catE_{3}_Link\" name=\"catE_{3}_Link\" value=\"{1}\" size=\"20\" cdata=\"{1}\" /></p>" +
                            "<p class=\"info\">链接应为5到32个字符的字母,数字,下划线(_),连字符(-)<br />第一字符必须为字母，为了 SEO 请不要随意修改链接</p>" +
                            "<div><a class=\"sav\" href=\"javascript:$.Run(3,2,1,{3});\">保存</a><a class=\"can\" href=\"javascript:$.Run(3,2,4,{3});\">取消</a><a class=\"adv\" href=\"javascript:$.Run(3,2,2,{3});\">提升</a><a class=\"del\" href=\"javascript:$.Run(3,2,3,{3});\">删除</a><span id=\"catE_{3}_Info\" class=\"info\"></span></div></td></tr></tbody>",
                            SiteFun.HtmlEncode( Item.Caption ), Item.Locale, Item.NumPost, Item.ID ) );
                    }
                    Response.Write( "</table></div>" );
                    break;

                // Add reads the caption and link from the posted form. It then checks grade,
                // caption, link format and link uniqueness in that order, and stops at the first
                // failure with a 0 message.
                case 1:
                    FolderData fdbAdd = new FolderData();
                    FolderItem fitFol = new FolderItem();
                    fitFol.Caption = SiteFun.ParseStr( Request.Form["cName"] );
                    fitFol.Locale = SiteFun.ParseStr( Request.Form["cLink"] );
                    // Grade is compared by enum order, so Manager and any grade ranked above it
                    // pass.
                    if ( Author.Grade < AdmEumGrad.Manager )
                    {
                        Response.Write( "0你没有权限操作分类" );
                        break;
                    }
                    if ( string.IsNullOrEmpty( fitFol.Caption ) )
                    {
                        Response.Write( "0请输入分类名称" );
                        break;
                    }
                    if ( !SiteFun.CheckPath( fitFol.Locale ) )
                    {
                        Response.Write( "0请输入有效的分类链接" );
                        break;
                    }
                    // An empty link skips the uniqueness check; ID 0 is passed since the new
                    // folder has no ID yet.
                    if ( !string.IsNullOrEmpty( fitFol.Locale ) && !fdbAdd.CheckLocale( 0, fitFol.Locale ) )
                    {
                        Response.Write( "0分类链接已经存在了" );
                        break;
                    }
                    // New folders are placed last: with 5 folders already loaded, Sorting becomes
                    // 6.
                    fitFol.Sorting = SiteLoad.Folder.Count + 1;
                    // The returned ID feeds the element IDs in the reply fragment.
                    fitFol.ID = fdbAdd.InsertFolder( fitFol );
                    // Resetting the stored list after the insert keeps later reads from using the
                    // list that lacked the new folder.
                    SiteLoad.Folder = null;
                    // The leading 1 marks success and is followed by a complete tbody in the same
                    // shape as the default listing.
                    Response.Write( string.Format( "1<tbody id=\"catV_{3}\">" +
                        "<tr id=\"catS_{3}\"><td><a href=\"javascript:$.Run(3,2,0,{3});\">{0}</a></td><td>{1}</td><td>{2}</td></tr>" +
                        "<tr id=\"catE_{3}\" class=\"hide\"><td colspan=\"3\">" +
                        "<p><label>名称：</label><input type=\"text\" cdata=\"{0}\" id=\"catE_{3}_Name\" name=\"catE_{3}_Name\" value=\"{0}\" size=\"20\" /></p><p><label>链接：</label><input type=\"text\" id=\"catE_{3}_Link\" name=\"catE_{3}_Link\" value=\"{1}\" size=\"20\" cdata=\"{1}\" /></p>" +
                        "<p class=\"info\">链接应为5到32个字符的字母,数字,下划线(_),连字符(-)<br />第一字符必须为字母，为了 SEO 请不要随意修改链接</p>" +
                        "<div><a class=\"sav\" href=\"javascript:$.Run(3,2,1,{3});\">保存</a><a class=\"can\" href=\"javascript:$.Run(3,2,4,{3});\">取消</a><a class=\"adv\" href=\"javascript:$.Run(3,2,2,{3});\">提升</a><a class=\"del\" href=\"javascript:$.Run(3,2,3,{3});\">删除</a><span id=\"catE_{3}_Info\" class=\"info\"></span></div></td></tr></tbody>", SiteFun.HtmlEncode( fitFol.Caption ), fitFol.Locale, fitFol.NumPost, fitFol.ID ) );
                    break;

                // Edit runs the same checks as add, plus a check that cID is not 0.
                case 2:
                    FolderData fdbEdit = new FolderData();
                    FolderItem fitCaa = new FolderItem();
                    fitCaa.ID = SiteFun.ParseInt( Request.Form["cID"] );
                    fitCaa.Caption = SiteFun.ParseStr( Request.Form["cName"] );
                    fitCaa.Locale = SiteFun.ParseStr( Request.Form["cLink"] );
                    if ( Author.Grade < AdmEumGrad.Manager )
                    {
                        Response.Write( "0你没有权限操作分类" );
                        break;
                    }
                    if ( fitCaa.ID == 0 )
                    {
                        Response.Write( "0无效的参数" );
                        break;
                    }
                    if ( string.IsNullOrEmpty( fitCaa.Caption ) )
                    {
                        Response.Write( "0请输入分类名称" );
                        break;
                    }
                    if ( !SiteFun.CheckPath( fitCaa.Locale ) )
                    {
                        Response.Write( "0请输入有效的分类链接" );
                        break;
                    }
                    // The folder's own ID is passed here, where the add passes 0, so the check
                    // knows which folder is being edited.
                    if ( !string.IsNullOrEmpty( fitCaa.Locale ) && !fdbEdit.CheckLocale( fitCaa.ID, fitCaa.Locale ) )
                    {
                        Response.Write( "0分类链接已经存在了" );
                        break;
                    }
                    fitCaa.ID = fdbEdit.UpdateFolder( fitCaa );
                    SiteLoad.Folder = null;
                    // Unlike the add reply, this fragment holds only the two rows, without the
                    // enclosing tbody, whose catV_ ID does not change.
                    Response.Write( string.Format( "1<tr id=\"catS_{3}\"><td><a href=\"javascript:$.Run(3,2,0,{3});\">{0}</a></td><td>{1}</td><td>{2}</td></tr>" +
                        "<tr id=\"catE_{3}\" class=\"hide\"><td colspan=\"3\">" +
                        "<p><label>名称：</label><input type=\"text\" cdata=\"{0}\" id=\"catE_{3}_Name\" name=\"catE_{3}_Name\" value=\"{0}\" size=\"20\" /></p><p><label>链接：</label><input type=\"text\" id=\"catE_{3}_Link\" name=\"catE_{3}_Link\" value=\"{1}\" size=\"20\" cdata=\"{1}\" /></p>" +
                        "<p class=\"info\">链接应为5到32个字符的字母,数字,下划线(_),连字符(-)<br />第一字符必须为字母，为了 SEO 请不要随意修改链接</p>" +
                        "<div><a class=\"sav\" href=\"javascript:$.Run(3,2,1,{3});\">保存</a><a class=\"can\" href=\"javascript:$.Run(3,2,4,{3});\">取消</a><a class=\"adv\" href=\"javascript:$.Run(3,2,2,{3});\">提升</a><a class=\"del\" href=\"javascript:$.Run(3,2,3,{3});\">删除</a><span id=\"catE_{3}_Info\" class=\"info\"></span></div></td></tr>", SiteFun.HtmlEncode( fitCaa.Caption ), fitCaa.Locale, fitCaa.NumPost, fitCaa.ID ) );
                    break;

                // Raise takes the folder ID from the idx query value rather than from the form.
                case 3:
                    int intRise = SiteFun.ParseInt( Request.QueryString["idx"] );
                    if ( Author.Grade < AdmEumGrad.Manager )
                    {
                        Response.Write( "0你没有权限操作分类" );
                        break;
                    }
                    if ( intRise == 0 )
                    {
                        Response.Write( "0无效的参数" );
                        break;
                    }
                    intRise = new FolderData().PinnedFolder( intRise );
                    // A PinnedFolder result of 1 or less is reported as failure; only values above
                    // 1 reset the folder list and answer 1.
                    if ( intRise <= 1 )
                    {
                        Response.Write( "0分类提升失败" );
                        break;
                    }
                    SiteLoad.Folder = null;
                    Response.Write( "1" );
                    break;

                // Delete uses the same idx handling as raise; a DeleteFolder result of 0 is
                // reported as failure.
                case 4:
                    int intDele = SiteFun.ParseInt( Request.QueryString["idx"] );
                    if ( Author.Grade < AdmEumGrad.Manager )
                    {
                        Response.Write( "0你没有权限操作分类" );
                        break;
                    }
                    if ( intDele == 0 )
                    {
                        Response.Write( "0无效的参数" );
                        break;
                    }
                    intDele = new FolderData().DeleteFolder( intDele );
                    if ( intDele == 0 )
                    {
                        Response.Write( "0分类删除失败" );
                        break;
                    }
                    SiteLoad.Folder = null;
                    Response.Write( "1" );
                    break;
            }
        }
        #endregion
    }
}
