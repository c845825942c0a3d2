/*
 * Serves the member-management screen and its actions from one method, switching on the "exe"
 * query value. The default branch writes the whole table: a footer holding the add form, then one
 * tbody per member whose rows come from AuthorRows. Adds, edits and deletes answer with a status
 * character, "1" for success or "0" for failure, followed by HTML or a message. Adds and edits
 * send back rows built by AuthorRows, so a changed member renders like a listed one. GradeName and
 * GradeOptions share the grade range from Nothing to Manager.
 */
using System;
using System.Text;
using Melleto.Core;
using Melleto.Data;

namespace Melleto.Web.Adm
{
    /// <summary>
    /// 管理用户部份……
    /// </summary>
    public class AdmAuttab:_AdmBase 
    {
        #region 公共方法
        /// <summary>
        /// 输出用户列表; exe 1 adds, 2 updates, 4 deletes a member (managers only)
        /// </summary>
        public void OutWrite()
        {
            CheckAuthor();
            int execMode = SiteFun.ParseInt( Request.QueryString["exe"] );
            // Grades are compared as ordered bytes, so only Manager-grade authors get past this
            // check.
            if ( Author.Grade < AdmEumGrad.Manager )
            {
                // The list is a view (no status char); the actions answer "0" and the message.
                Response.Write( ( execMode == 0 ? "" : "0" ) + "你没有权限管理用户" );
                return;
            }
            // ParseInt gives 0 for a missing or unparsable "exe", so that case lists the members;
            // so does any value other than 1, 2 or 4, such as 3.
            switch ( execMode )
            {
                default:
                    Response.Write( "<div id=\"AdmAuttab\"><table class=\"oTable eTable\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\">" );
                    Response.Write( "<thead><tr><th>用户名</th><th>邮箱</th><th>等级</th><th>文章数</th></tr></thead>" );
                    // The add form's grade list preselects Publisher; {0} is the "AddNew" link
                    // text and {1} the options.
                    Response.Write( string.Format( "<tfoot>" +
                        "<tr id=\"autS_N\"><td colspan=\"4\"><a href=\"javascript:$.Run(12,1,0);\">{0}</a></td></tr>" +
                        "<tr id=\"autE_N\" class=\"hide\"><td colspan=\"4\">" +
                        "<p><label>用户名：</label><input type=\"text\" id=\"autE_N_Name\" name=\"autE_N_Name\" value=\"\" size=\"20\" /></p><p><label>邮箱：</label><input type=\"text\" id=\"autE_N_Mail\" name=\"autE_N_Mail\" value=\"\" size=\"32\" /></p>" +
                        "<p><label>密码：</label><input type=\"password\" id=\"autE_N_Pass\" name=\"autE_N_Pass\" value=\"\" size=\"20\" /></p><p><label>等级：</label><select id=\"autE_N_Grade\" name=\"autE_N_Grade\">{1}</select></p>" +
                        "<div><a class=\"sav\" href=\"javascript:$.Run(12,1,1);\">保存</a><a class=\"can\" href=\"javascript:$.Run(12,1,2);\">取消</a><span id=\"autE_N_Info\" class=\"info\"></span></div></td></tr></tfoot>", SiteDat.GetLan( "AddNew" ), GradeOptions( AdmEumGrad.Publisher ) ) );
                    // Each member gets its own tbody with the id autV_{ID}, so the page can append
                    // or refill one member's rows without rebuilding the table.
                    foreach ( AuthorItem Item in new AuthorData().SelectAuthor() )
                    {
                        Response.Write( string.Format( "<tbody id=\"autV_{0}\">{1}</tbody>", Item.ID, AuthorRows( Item ) ) );
                    }
                    Response.Write( "</table></div>" );
                    break;

                case 1:
                    AuthorData adbAdd = new AuthorData();
                    AuthorItem aitNew = new AuthorItem();
                    aitNew.UserName = SiteFun.ParseStr( Request.Form["uName"] ).Trim();
                    aitNew.UserMail = SiteFun.ParseStr( Request.Form["uMail"] ).Trim();
                    // ParseBte turns an unparsable or out-of-range grade into 0, which passes the
                    // Manager bound below as the lowest grade.
                    aitNew.Grade = SiteFun.ParseBte( Request.Form["uGrade"] );
                    string strPass = SiteFun.ParseStr( Request.Form["uPass"] );
                    if ( !SiteFun.CheckName( aitNew.UserName ) )
                    {
                        Response.Write( "0" + SiteDat.GetLan( "NoValidUsername" ) );
                        break;
                    }
                    if ( !SiteFun.CheckMail( aitNew.UserMail ) )
                    {
                        Response.Write( "0" + SiteDat.GetLan( "NoValidUsermail" ) );
                        break;
                    }
                    // Only emptiness is checked here; the password is not trimmed, so a password
                    // of spaces is accepted.
                    if ( string.IsNullOrEmpty( strPass ) )
                    {
                        Response.Write( "0请输入密码" );
                        break;
                    }
                    if ( aitNew.Grade > AdmEumGrad.Manager )
                    {
                        Response.Write( "0无效的参数" );
                        break;
                    }
                    // Name and mail uniqueness are checked only after the format checks pass, so
                    // an invalid name never costs a lookup.
                    if ( adbAdd.ExistUsername( aitNew.UserName ) )
                    {
                        Response.Write( "0" + SiteDat.GetLan( "IsExistUsername" ) );
                        break;
                    }
                    if ( adbAdd.ExistUsermail( aitNew.UserMail ) )
                    {
                        Response.Write( "0" + SiteDat.GetLan( "IsExistUsermail" ) );
                        break;
                    }
                    // The plain password is stored only as its SHA-256 hex digest.
                    aitNew.PassWord = SiteFun.SHAEncode( strPass );
                    aitNew.Publish = DateTime.Now;
                    // The new member takes the Address of the manager who creates it.
                    aitNew.Address = Author.Address;
                    aitNew.ID = adbAdd.InsertAuthor( aitNew );
                    // The new member is answered wrapped in its own tbody, ready for the page to
                    // append under the same id the list uses.
                    Response.Write( string.Format( "1<tbody id=\"autV_{0}\">{1}</tbody>", aitNew.ID, AuthorRows( aitNew ) ) );
                    break;

                case 2:
                    AuthorData adbEdit = new AuthorData();
                    // The ID is copied from the record SelectAuthor returns, not from the form,
                    // and the guard below rejects an ID of 0 together with a grade above Manager.
                    AuthorItem aitOld = adbEdit.SelectAuthor( SiteFun.ParseInt( Request.Form["uID"] ) );
                    AuthorItem aitMod = new AuthorItem();
                    aitMod.ID = aitOld.ID;
                    aitMod.UserName = SiteFun.ParseStr( Request.Form["uName"] ).Trim();
                    aitMod.UserMail = SiteFun.ParseStr( Request.Form["uMail"] ).Trim();
                    aitMod.Grade = SiteFun.ParseBte( Request.Form["uGrade"] );
                    string strNewPass = SiteFun.ParseStr( Request.Form["uPass"] );
                    if ( aitMod.ID == 0 || aitMod.Grade > AdmEumGrad.Manager )
                    {
                        Response.Write( "0无效的参数" );
                        break;
                    }
                    if ( !SiteFun.CheckName( aitMod.UserName ) )
                    {
                        Response.Write( "0" + SiteDat.GetLan( "NoValidUsername" ) );
                        break;
                    }
                    if ( !SiteFun.CheckMail( aitMod.UserMail ) )
                    {
                        Response.Write( "0" + SiteDat.GetLan( "NoValidUsermail" ) );
                        break;
                    }
                    // These overloads also take the member's ID, unlike the add path, which passes
                    // the name or mail alone.
                    if ( adbEdit.ExistUsername( aitMod.UserName, aitMod.ID ) )
                    {
                        Response.Write( "0" + SiteDat.GetLan( "IsExistUsername" ) );
                        break;
                    }
                    if ( adbEdit.ExistUsermail( aitMod.UserMail, aitMod.ID ) )
                    {
                        Response.Write( "0" + SiteDat.GetLan( "IsExistUsermail" ) );
                        break;
                    }
                    // A blank password keeps the stored one; a new one ends that member's session.
                    aitMod.PassWord = string.IsNullOrEmpty( strNewPass ) ? aitOld.PassWord : SiteFun.SHAEncode( strNewPass );
                    adbEdit.UpdateAuthor( aitMod );
                    // Comparing digests detects a changed password; an unchanged blank field keeps
                    // the old digest and leaves the member signed in.
                    if ( aitMod.PassWord != aitOld.PassWord )
                    {
                        adbEdit.ExitIn( aitMod.ID );
                    }
                    // aitMod is a new item, so its post count has to be filled in before
                    // AuthorRows writes the count column.
                    aitMod.NumPost = SelectNumPost( aitMod.ID );
                    // Unlike an add, an edit answers only the rows, because the member's tbody
                    // already exists on the page.
                    Response.Write( "1" + AuthorRows( aitMod ) );
                    break;

                case 4:
                    // A delete takes its ID from the "idx" query value, not from the form; 0 means
                    // missing or unparsable.
                    int intDele = SiteFun.ParseInt( Request.QueryString["idx"] );
                    if ( intDele == 0 )
                    {
                        Response.Write( "0无效的参数" );
                        break;
                    }
                    // The member's articles and comments go with it: recount the comments of the
                    // other articles and the folders' posts, and drop every cache built from them.
                    new AuthorData().DeleteAuthor( intDele );
                    SchemeData sdbStat = new SchemeData();
                    sdbStat.ReferStatus( 3 );
                    sdbStat.ReferStatus( 4 );
                    SiteLoad.Calendar = null;
                    SiteLoad.Scheme = null;
                    SiteLoad.Ticket = null;
                    SiteLoad.Folder = null;
                    SiteLoad.RecentArticle = null;
                    SiteLoad.RecentComment = null;
                    SiteLoad.RecommArticle = null;
                    Response.Write( "1" );
                    break;
            }
        }
        #endregion

        #region 私有方法
        /// <summary>
        /// 用户的显示行和编辑行 (the rows inside tbody#autV_{id})
        /// </summary>
        private string AuthorRows( AuthorItem Item )
        {
            // Writes a visible summary row autS_{ID} and a hidden edit row autE_{ID}. The cdata
            // attributes keep each field's starting value, with the password starting empty. Name
            // and mail are HTML-encoded because they go into attribute values as well as cells.
            // {3} is the grade's label, {5} the raw grade and {6} the option list with that grade
            // selected.
            return string.Format( "<tr id=\"autS_{0}\"><td><a href=\"javascript:$.Run(12,2,0,{0});\">{1}</a></td><td>{2}</td><td>{3}</td><td>{4}</td></tr>" +
                "<tr id=\"autE_{0}\" class=\"hide\"><td colspan=\"4\">" +
                "<p><label>用户名：</label><input type=\"text\" cdata=\"{1}\" id=\"autE_{0}_Name\" name=\"autE_{0}_Name\" value=\"{1}\" size=\"20\" /></p><p><label>邮箱：</label><input type=\"text\" id=\"autE_{0}_Mail\" name=\"autE_{0}_Mail\" value=\"{2}\" size=\"32\" cdata=\"{2}\" /></p>" +
                "<p><label>密码：</label><input type=\"password\" id=\"autE_{0}_Pass\" name=\"autE_{0}_Pass\" value=\"\" size=\"20\" cdata=\"\" /></p><p><label>等级：</label><select id=\"autE_{0}_Grade\" name=\"autE_{0}_Grade\" cdata=\"{5}\">{6}</select></p>" +
                "<p class=\"info\">密码留空则不修改</p>" +
                "<div><a class=\"sav\" href=\"javascript:$.Run(12,2,1,{0});\">保存</a><a class=\"can\" href=\"javascript:$.Run(12,2,4,{0});\">取消</a><a class=\"del\" href=\"javascript:$.Run(12,2,3,{0});\">删除</a><span id=\"autE_{0}_Info\" class=\"info\"></span></div></td></tr>",
                Item.ID, SiteFun.HtmlEncode( Item.UserName ), SiteFun.HtmlEncode( Item.UserMail ), GradeName( Item.Grade ), Item.NumPost, Item.Grade, GradeOptions( Item.Grade ) );
        }

        private static string GradeName( byte bteGrade )
        {
            // Any grade other than Manager or Publisher, Nothing included, shows as 无权限.
            return bteGrade == AdmEumGrad.Manager ? "管理员" : bteGrade == AdmEumGrad.Publisher ? "发表者" : "无权限";
        }

        private static string GradeOptions( byte bteGrade )
        {
            StringBuilder strbuBuffer = new StringBuilder();
            // Lists every grade from Nothing to Manager inclusive and marks the one equal to
            // bteGrade as selected, so a grade outside that range selects nothing.
            for ( byte i = AdmEumGrad.Nothing; i <= AdmEumGrad.Manager; i++ )
            {
                strbuBuffer.AppendFormat( "<option value=\"{0}\"{1}>{2}</option>", i, i == bteGrade ? " selected=\"selected\"" : "", GradeName( i ) );
            }
            return strbuBuffer.ToString();
        }

        /// <summary>
        /// 文章数 of the member, which SelectAuthor(int) does not read
        /// </summary>
        private static int SelectNumPost( int intUserID )
        {
            // Loads the whole member list and scans it for the ID; an ID that is not found gives
            // 0.
            foreach ( AuthorItem Item in new AuthorData().SelectAuthor() )
            {
                if ( Item.ID == intUserID )
                {
                    return Item.NumPost;
                }
            }
            return 0;
        }
        #endregion
    }
}
