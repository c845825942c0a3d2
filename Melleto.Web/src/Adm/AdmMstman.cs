/*
 * Serves the admin page for outgoing mail (SMTP) settings, in one of two modes chosen by whether
 * the request carries form fields. With posted fields it requires at least Manager grade, builds a
 * SevMailItem from them, validates it with ChkSev and stores it through SchemeData.SetSevMail. It
 * replies with a status string whose first character is "1" on success and "0" on failure. Without
 * form data it loads the stored settings through GetSevMail and writes an HTML form prefilled with
 * them.
 */
using System.Text;

using Melleto.Core;
using Melleto.Data;

namespace Melleto.Web.Adm
{
    public class AdmMstman : _AdmBase 
    {
        public void OutWrite()
        {
            CheckAuthor();
            
            SevMailItem oNV;
            // Any posted field selects the save branch, and every path through it ends in a
            // return. A request with no form fields falls through to rendering the form.
            if (Request.Form.Count > 0)
            {
                // The grade is checked only when saving, so lower grades can still view the form.
                // A rejected save writes "0" followed by the message and stores nothing.
                if (Author.Grade < AdmEumGrad.Manager)
                { Response.Write("0你没有权限操作邮件服务器"); return; }

                oNV = new SevMailItem();
                oNV.SMTPHost = SiteFun.ParseStr(Request.Form["smHost"]);
                oNV.SMTPPort = SiteFun.ParseInt(Request.Form["smPort"]);
                oNV.SMTPSafe = SiteFun.ParseBol(Request.Form["smSafe"]);
                oNV.SMTPUser = SiteFun.ParseStr(Request.Form["smUser"]);
                oNV.SMTPPass = SiteFun.ParseStr(Request.Form["smPass"]);
                oNV.SMTPMail = SiteFun.ParseStr(Request.Form["smMail"]);
                // Nothing is stored when ChkSev fails; the reply carries the localized
                // "SMTPPostErr" text after the "0" flag.
                if (!oNV.ChkSev())
                { Response.Write("0" + SiteDat.GetLan("SMTPPostErr")); return; }
                
                new SchemeData().SetSevMail(oNV);

                Response.Write("1" + SiteDat.GetLan("BlogSetSuccess"));
                return;
            }

            StringBuilder sb = new StringBuilder("<div id=\"AdmIdxset\"><form id=\"asForm\">");
            
            // Reloaded from storage, so the form shows the values that were last saved.
            oNV = new SchemeData().GetSevMail();

            sb.AppendFormat("<p class=\"iut\"><label for=\"aSMTPHost\">{0}{1}</label><input type=\"text\" id=\"aSMTPHost\" name=\"aSMTPHost\" size=\"32\" value=\"{2}\" /></p>",
                    SiteDat.GetLan("SMTPHost"), SiteDat.GetLan("MarksColon"), SiteFun.HtmlEncode(oNV.SMTPHost));
            sb.AppendFormat("<p class=\"iut\"><label for=\"aSMTPPort\">{0}{1}</label><input type=\"text\" id=\"aSMTPPort\" name=\"aSMTPPort\" size=\"7\" value=\"{2}\" /></p>",
                    SiteDat.GetLan("SMTPPort"), SiteDat.GetLan("MarksColon"), oNV.SMTPPort);
            sb.AppendFormat("<p class=\"chk\"><label for=\"aSMTPSafe\"><input type=\"checkbox\" id=\"aSMTPSafe\" name=\"aSMTPSafe\" value=\"True\"{0} />{1}</label></p>",
                    oNV.SMTPSafe ? " checked=\"checked\"" : string.Empty, SiteDat.GetLan("SMTPSafe"));
            sb.AppendFormat("<p class=\"iut\"><label for=\"aSMTPUser\">{0}{1}</label><input type=\"text\" id=\"aSMTPUser\" name=\"aSMTPUser\" size=\"32\" value=\"{2}\" /></p>",
                    SiteDat.GetLan("SMTPUser"), SiteDat.GetLan("MarksColon"), SiteFun.HtmlEncode(oNV.SMTPUser));
            // No value attribute is written for the password, so the stored password is never
            // echoed into the page and this field always renders empty.
            sb.AppendFormat("<p class=\"iut\"><label for=\"aSMTPPass\">{0}{1}</label><input type=\"password\" id=\"aSMTPPass\" name=\"aSMTPPass\" size=\"32\" /></p>",
                    SiteDat.GetLan("SMTPPass"), SiteDat.GetLan("MarksColon"));
            sb.AppendFormat("<p class=\"iut\"><label for=\"aSMTPMail\">{0}{1}</label><input type=\"text\" id=\"aSMTPMail\" name=\"aSMTPMail\" size=\"32\" value=\"{2}\" /></p>",
                    SiteDat.GetLan("SMTPMail"), SiteDat.GetLan("MarksColon"), SiteFun.HtmlEncode(oNV.SMTPMail));

            // Written empty here, so it only shows a message once something else fills it.
            sb.Append("<p class=\"err\" id=\"mtError\"></p>");
            sb.AppendFormat("<p class=\"btn\"><input type=\"submit\" id=\"asSubmit\" name=\"asSubmit\" value=\"{0}\" /></p>",
                    SiteDat.GetLan("Edit"));

            sb.Append("</form></div>");

            Response.Write(sb.ToString());
        }
    }
}
