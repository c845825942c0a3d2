/*
 * Handles admin login in two modes. Any posted form is treated as a login attempt and gets a plain
 * "1" on success or a localized error string on failure. A request with no form fields gets the
 * login form. That form's suName, suPass, suCode and suSave fields are the ones the POST branch
 * reads.
 */
using System.Web;

using Melleto.Core;
using Melleto.Data;

namespace Melleto.Web.Adm
{
    /// <summary>
    /// 后台身份验证
    /// </summary>
    public class AdmAutent : _AdmBase
    {
        /// <summary>
        /// 输出渲染
        /// </summary>
        public void OutWrite()
        {
            if (Request.Form.Count != 0)
            {
                //用户登录
                AuthorItem riItem = new AuthorItem();
                riItem.UserName = SiteFun.ParseStr(Request.Form["suName"]);
                riItem.PassWord = SiteFun.ParseStr(Request.Form["suPass"]);
                riItem.ValiDate = SiteFun.ParseStr(Request.Form["suCode"]);
                // The validation code is checked first, so a wrong code returns Error_100 even
                // when the name or password is missing.
                if (!SiteLoad.CodeCookieGet(riItem.ValiDate))
                {
                    Response.Write(SiteDat.GetLan("Error_100"));
                    return;
                }
                if (string.IsNullOrEmpty(riItem.UserName) || string.IsNullOrEmpty(riItem.PassWord))
                {
                    //登录信息不全
                    Response.Write(SiteDat.GetLan("Error_101"));
                    return;
                }
                // An unchecked checkbox sends no suSave field at all, so that case reaches
                // ParseBol as a missing value.
                riItem.Conserve = SiteFun.ParseBol(Request.Form["suSave"]);

                // Both the password and the validation code are hashed with SHAEncode first, so
                // SelectAuthor receives hashes rather than the typed text.
                riItem.PassWord = SiteFun.SHAEncode(riItem.PassWord);
                riItem.ValiDate = SiteFun.SHAEncode(riItem.ValiDate);

                AuthorData oAuthorData = new AuthorData();
                // SelectAuthor's result replaces riItem, and an ID of 0 in that result means there
                // was no match.
                riItem = oAuthorData.SelectAuthor(riItem.UserName, riItem.PassWord, riItem.ValiDate, riItem.Conserve);
                if (riItem.ID != 0)
                {
                    SiteLoad.SetAdmin(riItem);
                    // The bare "1" is the success reply, kept distinct from the localized error
                    // strings written on failure.
                    Response.Write("1");
                }
                else
                {
                    //登录错误，请重新输入
                    Response.Write(SiteDat.GetLan("Error_102"));
                }
            }
            else
            {
                //输出验证表单
                Response.Write("<div id=\"AdmAutent\"><form id=\"vaForm\" method=\"post\">");
                Response.Write(string.Format("<p class=\"iut\"><label for=\"suName\">{1}{0}</label><input name=\"suName\" id=\"suName\" type=\"text\" /></p>", SiteDat.GetLan("MarksColon"), SiteDat.GetLan("Username")));
                Response.Write(string.Format("<p class=\"iut\"><label for=\"suPass\">{1}{0}</label><input name=\"suPass\" id=\"suPass\" type=\"password\" /></p>", SiteDat.GetLan("MarksColon"), SiteDat.GetLan("Password")));
                // The captcha image comes from Service.ashx with act=Valicode, and CodeCookieGet
                // checks the typed code when the form is submitted.
                Response.Write(string.Format("<p class=\"iut\"><label for=\"suCode\">{1}{0}</label><input name=\"suCode\" id=\"suCode\" type=\"text\" /><span><img id=\"vaPict\" src=\"Service.ashx?act=Valicode\" alt=\"看不清验证码？点击刷新下\" title=\"看不清验证码？点击刷新\" /></span></p>", SiteDat.GetLan("MarksColon"), SiteDat.GetLan("Valicode")));
                Response.Write(string.Format("<p><label for=\"suSave\" class=\"chk\"><input type=\"checkbox\" value=\"True\" name=\"suSave\" id=\"suSave\" />{0}</label></p>", SiteDat.GetLan("Rememberme")));
                Response.Write("<p class=\"err\" id=\"mtError\"></p>");
                Response.Write(string.Format("<p class=\"btn\"><input name=\"vaPost\" id=\"vaPost\" type=\"submit\" value=\"{0}\" /></p>", SiteDat.GetLan("Login")));
                Response.Write("</form></div>");
            }
        }
    }
}
