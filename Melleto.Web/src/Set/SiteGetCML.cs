/*
 * Returns one page of comments for an article as an HTML fragment that is not cached. It reads the
 * article ID from "var" and the page from "idx". If the article ID is 0, or the page has no
 * comments, it writes a plain message. Otherwise, each comment is filled into a new SiteTen built
 * from the theme and output through ParsePostSkin. A split marker and a pager that calls CommList
 * with the article ID follow the comments.
 */
using System;

using System.Web;

using Melleto.Core;
using Melleto.Data;

namespace Melleto.Web.Set {
	public class SiteGetCML {
		/// <summary>
		/// 输出
		/// </summary>
		public void OutWrite() {
			HttpRequest		Request =	HttpContext.Current.Request;
			HttpResponse	Response =	HttpContext.Current.Response;

			//不缓存，这样可以动态修改
			Response.Cache.SetCacheability( HttpCacheability.NoCache );
			Response.Cache.SetNoStore();

			//输出HTML的格式
			Response.ContentType = "text/html";

			SchemeItem Theme = SiteLoad.Scheme;
			//请求的文章的ID
			Int32 intVar = SiteFun.ParseInt( Request.QueryString["var"] );
			Int32 intCur = SiteFun.ParseInt( Request.QueryString["idx"] );

			//初始化数据库
			RecordItem ArticleCell = new RecordData().CommentArticle( intVar );

			// A returned ID of 0 is treated as a missing or invalid article.
			if ( ArticleCell.ID == 0 ) {
				Response.Write( "获取评论失败,参数错误" );
				return;
			}

			// A missing or zero idx becomes page 1.
			if ( intCur == 0 ) intCur = 1;

			RemarkList srRemarks = new RemarkData().ArticleComment( ArticleCell.ID , intCur , Theme.CommentPG );

			if ( srRemarks.Count == 0 ) {
				Response.Write( "暂时没有任何评论" );
				return;
			}

			SiteTen stSiteTen;
			foreach ( RemarkItem RemarkCell in srRemarks ) {
				// The name is encoded in place, so both the Cite and the Author labels use the
				// encoded form.
				RemarkCell.UserName = SiteFun.HtmlEncode( RemarkCell.UserName );

				stSiteTen = new SiteTen( Theme.Themes );
				stSiteTen.SetLabel( "CommentList.ID" , RemarkCell.ID.ToString() );
				stSiteTen.SetLabel( "CommentList.Cite" , RemarkCell.UserName );
				stSiteTen.SetLabel( "CommentList.Author" , String.IsNullOrEmpty( RemarkCell.UserSite ) ? RemarkCell.UserName : $"<a href=\"{SiteFun.HtmlEncode( RemarkCell.UserSite )}\" target=\"_blank\" rel=\"nofollow\">{RemarkCell.UserName}</a>" );
				// A comment is flagged as the author's own when its author ID equals the article
				// author's ID.
				stSiteTen.SetElect( "CommentList.IsAuthorPost" , RemarkCell.Author == ArticleCell.Author.ID );

				stSiteTen.SetLabel( "CommentList.Publish" , RemarkCell.Publish.ToString( Theme.FormatsDT ) );
				// The content is fully HTML-encoded before UBB parsing. Only the UBB markup is
				// turned into tags; raw markup in the comment is not.
				stSiteTen.SetLabel( "CommentList.Content" , FunUBB.Parse( SiteFun.HtmlEncodeFull( RemarkCell.Content ) ) );
				// The label gets the MD5 of the e-mail address, which is the hash form used for
				// Gravatar lookups.
				stSiteTen.SetLabel( "CommentList.Gravatar" , SiteFun.MD5Encode( RemarkCell.UserMail ) );

				//添加DHTML编码支持
				stSiteTen.ParsePostSkin();
			}

			//切割线让它与页码组合在一起
			Response.Write( "<!-- COMMENTPGSPLITHR -->" );

			// The doubled braces leave a literal {0} in the pager pattern, next to the article ID.
			Response.Write( FunMPG.Make( srRemarks.Number , Theme.CommentPG , intCur , $"javascript:CommList({ArticleCell.ID},{{0}});" ) );
		}
	}
}
