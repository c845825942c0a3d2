/*
 * Renders the home-page article list. The public OutWrite clamps the page number, sets the site
 * title and fetches one page of articles, with the page size taken from oSiteSet.ArticlePG. It
 * then passes them to the shared protected OutWrite. That routine sets the SEO labels and an
 * empty-list switch, then sets index-suffixed labels (_0, _1, …) for each article in the
 * ArticleList block. Every label is set before the pager is added and the template is parsed by
 * RunParse.
 */
using System;

using Melleto.Data;
using Melleto.Core;

namespace Melleto.Web.Pan {
	internal class PanDefault : SitePans {
		/// <summary>
		/// 页面格式替换
		/// </summary>
		internal void OutWrite(Int32 intCurPage) {
			//如果参数不大于0则让它是1
			intCurPage = intCurPage <= 0 ? 1 : intCurPage;

			//标题标签（这个主要用在首页）
			oSiteTen.SetLabel( "SiteTitle" , SiteFun.HtmlEncode( oSiteSet.Caption ) );

			//初始化一个记录对象
			RecordList oRecordList = new RecordData().SelectArticle( intCurPage , oSiteSet.ArticlePG );
			// Home pages use the pager link pattern Default/Idx_{0}.aspx and the template
			// Default.htm.
			OutWrite( oRecordList , intCurPage , "Default/Idx_{0}.aspx" , "Default.htm" );
		}

		/// <summary>
		/// Fills the article list of one page, its pager with the link pattern strPattern, and
		/// parses strFile. PanFolders and PanRecomm list their articles the same way.
		/// </summary>
		protected void OutWrite(RecordList oRecordList , Int32 intCurPage , String strPattern , String strFile) {
			//获取用于SEO的描述和关键字
			oSiteTen.SetLabel( "SiteSeoDesc" , SiteFun.HtmlEncode( SiteLoad.Scheme.Explain  ) );
			oSiteTen.SetLabel( "SiteSeoWord" , SiteFun.HtmlEncode( SiteLoad.Scheme.Keyword ) );

			//如果没有文章就显示相应的分块
			oSiteTen.SetElect( "NoArticleList" , oRecordList.Count == 0 );

			//解析文章列表分块
			oSiteTen.SetBlock( "ArticleList" , oRecordList.Count );

			//标签缓存字符串
			String TicketCache = String.Empty;
			String TicketComma = String.Empty;

			//循环输出文章
			Int32 i = 0;
			// i numbers the articles from 0, matching the row count given to SetBlock, so each
			// label suffix lines up with a block row.
			foreach ( RecordItem RecordCell in oRecordList ) {
				//是否是一篇带有附件的文章
				Boolean IsExtract;

				//文章内容
				String ContentCache;

				//如果文章是一篇属于某个节点下的文章
				//就当前文章的父节点让它使用他自己的ID
				//否则的话让他使用自己的Locale字符串
				//当它为空字符串时候自己把自己变成ID
				var rcLocale = (String.IsNullOrEmpty(RecordCell.Locale)) ? RecordCell.ID.ToString() : RecordCell.Locale;
				// An empty Locale falls back to the ID as text. For example, article 42 with no
				// Locale yields "42". The parent folder is handled the same way.
				var rcPLocale = (String.IsNullOrEmpty(RecordCell.Parent.Locale)) ? RecordCell.Parent.ID.ToString() : RecordCell.Parent.Locale;

				//计算标题显示
				String TitleClass = String.Empty;
				// Both flags set gives " Recomm Pinned", with a leading space before each class
				// name.
				TitleClass += RecordCell.Market ? " Recomm" : String.Empty;
				TitleClass += RecordCell.Pinned ? " Pinned" : String.Empty;

				//文章标题的需要单独标记，这样可以完成不同文章标题不同显示的目的
				oSiteTen.SetLabel( $"ArticleList.TitleClass_{i}" , TitleClass );
				oSiteTen.SetLabel( $"ArticleList.Locale_{i}" , rcLocale );

				//解析并填充文章主体
				oSiteTen.SetLabel( $"ArticleList.Caption_{i}" , SiteFun.HtmlEncode( RecordCell.Problem ) );

				//如果摘要为空的话
				//就让主体显示详细
				//否则的话则显示摘要

				//并且增加是否需要访问密码
				if ( String.IsNullOrEmpty( RecordCell.AccCode ) ) {
					// With no access code, the extract is shown and ReadMore is enabled. An empty
					// extract falls back to the full details, and ReadMore is turned off.
					IsExtract = true;
					ContentCache = RecordCell.Extract;
					if ( String.IsNullOrEmpty( ContentCache ) ) {
						ContentCache = RecordCell.Details;
						IsExtract = false;
					}
				}
				else {
					IsExtract = false;
					// A protected article gets a password form instead of its content. Every
					// element id includes the article ID, and the button calls EnatView with that
					// ID. ReadMore stays off.
					ContentCache = $"<div class=\"inPwdText\" id=\"PwdTxt_{RecordCell.ID}\" style=\"display:none;\"></div><div class=\"inPwdForm\" id=\"PwdForm_{RecordCell.ID}\"><h5>{SiteDat.GetLan( "AccessCodeTip" )}</h5><p><input type=\"text\" size=\"23\" id=\"PwdVar_{RecordCell.ID}\" />&nbsp;<input type=\"button\" onclick=\"EnatView({RecordCell.ID})\" value=\"{SiteDat.GetLan( "AccessCodeBtn" )}\" /><span id=\"PwdErr_{RecordCell.ID}\" class=\"inPwdErr\"></span></p></div>";
				}

				//标签列表(其实这里可以提大到一个for外面)
				//这样就可以计算一次标签个数 而不必每次计算
				//但是考虑到有的文章是没连接标签的
				//那么该标签输出时候就会有个“,”显示出来
				//这样就显得很白痴了
				//所以很不爽的计算一次

				//当然我可以提到外面然后加个整数类型的
				//计数器来判断输出的分隔符
				//不过那样甚是有点烦 于是乎……

				TicketComma = String.Empty;
				TicketCache = String.Empty;
				// The separator is empty before the first tag and MarksComma after it, so it
				// appears only between tags. An article with no tags yields an empty string.
				foreach ( TicketItem TicketCell in RecordCell.Ticket ) {
					// The tag caption is URL-encoded in the link path and HTML-encoded in the link
					// text.
					TicketCache = String.Concat( TicketCache , TicketComma , $"<a href=\"{SiteDat.Relurl}Labels/{SiteFun.UrlEncode( TicketCell.Caption )}/Index.aspx\">{SiteFun.HtmlEncode( TicketCell.Caption )}</a>" );
					TicketComma = SiteDat.GetLan( "MarksComma" );
				}

				//更多显示与否
				oSiteTen.SetElect( $"ArticleList.ReadMore_{i}" , IsExtract );

				//标签列表显示与否(和更多属于一起的)
				oSiteTen.SetElect( $"ArticleList.HaveLabs_{i}" , RecordCell.Ticket.Count != 0 );

				oSiteTen.SetLabel( $"ArticleList.Content_{i}" , ContentCache );			//内容简介
				oSiteTen.SetLabel( $"ArticleList.Publish_{i}" , RecordCell.Publish.ToString( SiteLoad.Scheme.FormatsDT ) );		//发布日期和时间
				oSiteTen.SetLabel( $"ArticleList.Publish_Year_{i}" , RecordCell.Publish.Year.ToString() );	//发布日期年
				// Month and day are padded to two digits. For example, 3 becomes "03".
				oSiteTen.SetLabel( $"ArticleList.Publish_Month_{i}" , RecordCell.Publish.Month.ToString().PadLeft( 2 , '0' ) );	//发布日期月
				oSiteTen.SetLabel( $"ArticleList.Publish_Day_{i}" , RecordCell.Publish.Day.ToString().PadLeft( 2 , '0' ) );		//发布日期日
				oSiteTen.SetLabel( $"ArticleList.Publish_Time_{i}" , RecordCell.Publish.ToString( "HH:mm:ss" ) );		//发布时间
				oSiteTen.SetLabel( $"ArticleList.NumComm_{i}" , RecordCell.NumComm.ToString() );		//评论数字
				oSiteTen.SetLabel( $"ArticleList.NumView_{i}" , RecordCell.NumView.ToString() );		//点击数字
				oSiteTen.SetLabel( $"ArticleList.Author_{i}" , RecordCell.Author.UserName );	//文章作者
				oSiteTen.SetLabel( $"ArticleList.Parent_{i}" , SiteFun.HtmlEncode( RecordCell.Parent.Caption ) );	//输出文章父节点
				oSiteTen.SetLabel( $"ArticleList.ParentLocale_{i}" , rcPLocale );
				oSiteTen.SetLabel( $"ArticleList.Labels_{i}" , TicketCache );	//文章相关标签

				//做标识
				i++;
			}

			//多页分割
			oSiteTen.SetLabel( "MultiPan" , FunMPG.Make( oRecordList.Number , oSiteSet.ArticlePG , intCurPage , strPattern ) );

			//完成解析和输出
			oSiteTen.RunParse( strFile );
		}
	}
}
