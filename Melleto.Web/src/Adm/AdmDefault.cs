/*
 * Writes the admin control panel's outer page straight to the current response: an XHTML head
 * marked noindex and nofollow that loads the admin stylesheet and two scripts, then a header, an
 * empty sidebar, an empty content area and a footer. The title text joins the loaded scheme's
 * caption with the language text for AdminCP and is used twice, once in the head and once in the
 * header.
 */
namespace Melleto.Web.Adm
{
    using System;
    using System.Web;
    using Melleto.Core;
    using Melleto.Data;
    
    /// <summary>Admin:主模版</summary>
    public class AdmDefault 
    {
		/// <summary>载入模板</summary>
		public void OutWrite()
		{
			HttpResponse Resp = HttpContext.Current.Response;

			//Html
			string strTitle = SiteLoad.Scheme.Caption + " - " + SiteDat.GetLan("AdminCP");
			
			Resp.Write("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\"><html xmlns=\"http://www.w3.org/1999/xhtml\" ><head><meta name=\"robots\" content=\"noindex, nofollow\" /><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" /><title>");
			Resp.Write(strTitle);
			Resp.Write("</title>");
			Resp.Write("<link rel=\"Stylesheet\" type=\"text/css\" href=\"Client/Admins/_Adm.css\" />");
			Resp.Write("<script language=\"javascript\" type=\"text/javascript\" src=\"Client/Admins/_Fun.js\"></script>");
			Resp.Write("<script language=\"javascript\" type=\"text/javascript\" src=\"Client/Admins/_Adm.js\"></script>");
			Resp.Write("</head><body><div id=\"container\">");
			Resp.Write("<div id=\"header\"><h1>");
			Resp.Write(strTitle);
			Resp.Write("</h1></div>");
			Resp.Write("<div id=\"mainer\">");
			// The sidebar and the content area are written empty, and nothing in this method fills
			// them.
			Resp.Write("<div id=\"sidebar\">");
			Resp.Write("</div>");
			Resp.Write("<div id=\"content\"></div>");
			Resp.Write("</div><div id=\"footer\"><p>");
			Resp.Write("Powered by <a href=\"http://www.melleto.example\" target=\"_blank\">Melleto</a>, <a href=\"mailto:author@melleto.example\">Rentelor</a>");
			Resp.Write("</p></div>");
			Resp.Write("</div></body></html>");
		}//End Sub

    }//End Class
}//End Namespace
