/*
 * Renders the admin article table for the current author as one HTML string. It reads the page,
 * category and search text from the query string. It then builds a category dropdown and a search
 * box, fetches one page of up to 15 records through RecordData().AdminsArticle and adds a pager
 * and one row per record. Each row has edit and delete links. The search text is placed in the
 * pager's script link only after ScriptText has escaped it, so it can sit inside a single-quoted
 * JavaScript string.
 */
using System;
using System.Web;
using System.Web.UI;

using System.Text;

using Melleto.Core;
using Melleto.Data;

namespace Melleto.Web.Adm {
	/// <summary>
	/// 管理文章
	/// </summary>
	public class AdmArttab : _AdmBase {
		/// <summary>
		/// 输出
		/// </summary>
		public void OutWrite() {
			CheckAuthor();

			//获取当前页
			Int32 intCurPage = SiteFun.ParseInt( Request.QueryString["idx"] );
			// A page number of 0 or below, such as -3, becomes page 1, so the query and the pager
			// never see a non-positive page.
			intCurPage = intCurPage <= 0 ? 1 : intCurPage;
			//缓存部分
			StringBuilder sbCache = new StringBuilder( "<div id=\"AdmManArticle\">" );

			// The page size goes to both the query and the pager, so their counts stay in step.
			Byte byMaxRow = 15;

			sbCache.Append( "<table cellpadding=\"0\" cellspacing=\"0\" width=\"96%\" class=\"oTable eTable\">" );

			//最终管理有关
			Int32 intCategory = SiteFun.ParseInt( Request.QueryString["cat"] );
			String strSearch =	SiteFun.ParseStr( Request.QueryString["see"] );

			sbCache.AppendFormat( "<caption><select onchange=\"$.Run(2,0,this.value);\"><option value=\"0\">选择分类</option>" , SiteDat.GetLan( "AdmManArticle" ) , SiteDat.Relurl );
			foreach ( FolderItem fCategory in SiteLoad.Folder ) {
				// An option is marked selected only if its ID equals the requested category. With
				// no match, the placeholder option stays first and shown.
				if ( fCategory.ID == intCategory ) {
					sbCache.AppendFormat( "<option value=\"{0}\" selected=\"selected\">{1}</option>" , fCategory.ID , SiteFun.HtmlEncode( fCategory.Caption ) );
				}
				else {
					sbCache.AppendFormat( "<option value=\"{0}\">{1}</option>" , fCategory.ID , SiteFun.HtmlEncode( fCategory.Caption ) );
				}
			}
			// The search text is HTML-encoded before it goes into the value attribute. This keeps
			// the box showing the current search after a reload.
			sbCache.AppendFormat( "</select>&nbsp;<input class=\"txt\" type=\"text\" id=\"amaSearch\" name=\"amaSearch\" value=\"{4}\" /><input class=\"btn\" type=\"button\" value=\"{5}\" onclick=\"$.Run(2,5);\" /></caption><thead><tr><th width=\"13%\">{0}</th><th width=\"52%\">{1}</th><th width=\"13%\">{2}</th><th width=\"20%\">{3}</th></tr></thead><tfoot>" , SiteDat.GetLan( "Operation" ) , SiteDat.GetLan( "Title" ) , SiteDat.GetLan( "Author" ) , SiteDat.GetLan( "Publish" ) , SiteFun.HtmlEncode( strSearch ) , SiteDat.GetLan( "Search" ) );

			RecordList cList = new RecordData().AdminsArticle( this.Author.ID , intCategory , strSearch , intCurPage , byMaxRow);

			sbCache.AppendFormat( "<tr><td colspan=\"4\" style=\"text-align: left;\">{0}</td></tr></tfoot><tbody>" , FunMPG.Make( cList.Number , byMaxRow , intCurPage , $"javascript:$.Run(2,0,{intCategory},'{ScriptText( strSearch )}',{{0}});" ) );

			if ( cList.Count == 0 ) {
				sbCache.AppendFormat( "<tr><td colspan=\"4\">{0}</td></tr>" , SiteDat.GetLan( "NoArticles" ) );
			}
			else {
				foreach ( RecordItem rData in cList ) {
					// Each row id lstArt_{ID} lets client script find the row by the article ID.
					sbCache.AppendFormat( "<tr id=\"lstArt_{3}\"><td><a href=\"javascript:$.Run(2,1,{3});\">{5}</a>&nbsp;&nbsp;|&nbsp;&nbsp;<a href=\"javascript:$.Run(2,2,{3});\">{6}</a></td><td style=\"text-align: left;\">{0}</td><td>{1}</td><td>{2}</td></tr>" , SiteFun.HtmlEncode( rData.Problem ) , rData.Author.UserName , rData.Publish.ToString( SiteLoad.Scheme.FormatsDT ) , rData.ID , intCurPage , SiteDat.GetLan( "Edit" ) , SiteDat.GetLan( "Delete" ) , SiteDat.GetLan( "ConfirmDelArticle" ) );
				}
			}
			sbCache.Append( "</tbody></table></div>" );
			Response.Write( sbCache.ToString() );
		}

		/// <summary>
		/// 转换为脚本字符串内容
		/// </summary>
		private static String ScriptText( String strValue ) {
			return HttpUtility.JavaScriptStringEncode( strValue ?? String.Empty ).Replace( "%" , "\\u0025" ).Replace( "{" , "\\u007b" ).Replace( "}" , "\\u007d" );
		}
	}
}
