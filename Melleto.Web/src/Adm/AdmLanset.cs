/*
 * Manages the site theme and language. With exe=ET or exe=EL, a Manager-level admin stores the
 * theme or locale named by var. Otherwise the page lists each Themes subfolder that has a
 * Preview.png, and each Locale XML file that has a matching PNG, as clickable images. The links
 * call $.Run(7,1,name) or $.Run(7,2,name), and the entry equal to the current scheme value gets
 * class "cur". After a change the cached scheme is set to null so the next read reflects the
 * change.
 */
using System.IO;
using System.Web;
using Melleto.Core;
using Melleto.Data;

namespace Melleto.Web.Adm
{
    /// <summary>
    /// 语言风格设置
    /// </summary>
    public class AdmLanset : _AdmBase
    {
        /// <summary>
        /// 输出渲染
        /// </summary>
        public void OutWrite()
        {
            CheckAuthor();
            string strName;

            switch (Request.QueryString["exe"])
            {
                case "ET":
                    // Theme and language changes need Manager; lower grades return
                    // silently with no output.
                    if (Author.Grade >= AdmEumGrad.Manager)
                    {
                        strName = SiteFun.ParseStr(Request.QueryString["var"]);
                        if (string.IsNullOrEmpty(strName))
                            strName = "Default";
                        new SchemeData().UpdateThemes(strName);
                        SiteLoad.Scheme = null;
                        // Besides dropping the cached scheme, the theme branch calls
                        // SiteDat.DelTen, which the locale branch does not.
                        SiteDat.DelTen();
                        return;
                    }
                    return;
                case "EL":
                    if (Author.Grade >= AdmEumGrad.Manager)
                        {
                        strName = SiteFun.ParseStr(Request.QueryString["var"]);
                        if (string.IsNullOrEmpty(strName))
                            strName = "zh-CN";
                        new SchemeData().UpdateLocale(strName);
                        SiteLoad.Scheme = null;
                        // The locale branch also sets SiteDat.LanName directly to the new name, in
                        // addition to clearing the scheme.
                        SiteDat.LanName = strName;
                        return;
                    }
                    return;
            }

            Response.Write("<div id=\"AdmTenset\">");
            // Only direct subfolders of Themes are scanned, and a folder without Preview.png is
            // left out of the list.
            string[] Dirs = Directory.GetDirectories(HttpContext.Current.Server.MapPath(SiteDat.Relurl + "Themes"), "*", SearchOption.TopDirectoryOnly);
            foreach (string d in Dirs)
            {
                DirectoryInfo dir = new DirectoryInfo(d); string szDir = dir.Name;
                string szImg = string.Format(@"{0}Themes/{1}/Preview.png", SiteDat.Relurl, szDir);
                if (File.Exists(HttpContext.Current.Server.MapPath(szImg)))
                {
                    // The anchor's opening tag is left unclosed here so the class attribute can be
                    // added before it is closed.
                    Response.Write(string.Format(@"<a id=""t{2}"" href=""javascript:$.Run(7,1,'{2}');"" title=""{0}{1}{2}""", SiteDat.GetLan("AdmSetCurThemes"), SiteDat.GetLan("MarksColon"), szDir));
                    if (SiteLoad.Scheme.Themes == szDir)
                    {
                        Response.Write(string.Format(@" class=""cur""><img alt=""{1}"" src=""{0}"" />", szImg, szDir));
                    }
                    else
                    {
                        Response.Write(string.Format(@"><img alt=""{1}"" src=""{0}"" />", szImg, szDir));
                    }
                    Response.Write("</a>");
                }
            }
            Response.Write("</div>");
            Response.Write("<div id=\"AdmLanset\">");
            // Locale names are XML file names without the extension. For example, zh-CN.xml gives
            // zh-CN, which then needs Locale/zh-CN.png to be listed.
            string[] strFile = Directory.GetFiles(HttpContext.Current.Server.MapPath(SiteDat.Relurl + "Locale"), "*.xml", SearchOption.TopDirectoryOnly);
            foreach (string sf in strFile)
            {
                string szLang = Path.GetFileNameWithoutExtension(sf);
                string szImg = string.Format(@"{0}Locale/{1}.png", SiteDat.Relurl, szLang);
                if (File.Exists(HttpContext.Current.Server.MapPath(szImg)))
                {
                    Response.Write(string.Format(@"<a id=""a{2}"" href=""javascript:$.Run(7,2,'{2}');"" title=""{0}{1}{2}""", SiteDat.GetLan("AdmSetCurLocale"), SiteDat.GetLan("MarksColon"), szLang));
                    if (SiteLoad.Scheme.Locale == szLang)
                    {
                        Response.Write(string.Format(@" class=""cur""><img alt=""{1}"" src=""{0}"" />", szImg, szLang));
                    }
                    else
                    {
                        Response.Write(string.Format(@"><img alt=""{1}"" src=""{0}"" />", szImg, szLang));
                    }
                    Response.Write("</a>");
                }
            }
            
            Response.Write("</div>");
        }
    }

}
