/*
 * Handles a posted comment. It builds the comment from the form or from the signed-in account,
 * runs a chain of checks, and then either writes an Error: message or inserts the comment and
 * writes it back rendered through the theme's post skin. The checks stop at the first failure, so
 * their order decides which message is shown. After a successful insert, guest cookie and guest
 * details are stored, the cached recent comments and scheme are cleared, and then the comment is
 * rendered.
 */
namespace Melleto.Web.Set
{ 
	using System;
	using System.Web;
	using Melleto.Core;
	using Melleto.Data;
	
	/// <summary>提交评论</summary>
	public class SiteSetREM
	{
		/// <summary>用于提交评论</summary>
		public void OutWrite()
		{
			HttpRequest Req = HttpContext.Current.Request;
			HttpResponse Resp = HttpContext.Current.Response;
			// Sets Cache-Control to no-store, so caches do not keep the reply to a post.
			Resp.Cache.SetNoStore();
			Resp.ContentType = "text/html";

			// Read once here; this local reference still serves Themes, FormatsDT and the filter
			// after SiteLoad.Scheme is cleared below.
			SchemeItem oSiteScheme = SiteLoad.Scheme;
			//检查提交
			string strCheck = string.Empty;
			AuthorData oAuthorData = new AuthorData();
			RemarkData oRemarkData = new RemarkData();
			RemarkItem oRemarkItem = new RemarkItem();
			oRemarkItem.Publish = DateTime.Now;
			// ValidateArticle turns the posted ncParent ID into the parent article; an ID of 0 on
			// the result refuses the comment below.
			oRemarkItem.Parent = new RecordData().ValidateArticle(SiteFun.ParseInt(Req.Form["ncParent"]));
			AuthorItem oAuthorItem = SiteLoad.GetAdmin();
			oRemarkItem.Author = oAuthorItem.ID;
			// Author 0 means a guest, whose name, mail and site come from the form; a signed-in
			// account supplies its own name and mail and no site.
			if (oRemarkItem.Author == 0)
			{
				oRemarkItem.UserName = SiteFun.ParseStr(Req.Form["ncUsername"]);
				oRemarkItem.UserMail = SiteFun.ParseStr(Req.Form["ncUsermail"]);
				oRemarkItem.UserSite = SiteFun.ParseStr(Req.Form["ncUsersite"]);
			}
			else
			{
				oRemarkItem.UserName = oAuthorItem.UserName;
				oRemarkItem.UserMail = oAuthorItem.UserMail;
				oRemarkItem.UserSite = string.Empty;
			}
			if (oRemarkItem.Parent.ID == 0 || oRemarkItem.Parent.Closed || oSiteScheme.Closure)
			{
				strCheck = SiteDat.GetLan("DisComment");
			}
			else
			{
				oRemarkItem.Content = SiteFun.ParseStr(Req.Form["ncContent"]);
				oRemarkItem.Address = oAuthorItem.Address;
				string strAgent = Req.UserAgent;
				// A failed host check, a missing user agent or one containing Indy Library rejects
				// the post as an invalid path.
				if (!SiteFun.CheckHost(oRemarkItem.Address) || string.IsNullOrEmpty( strAgent) || strAgent.Contains("Indy Library"))
				{
					strCheck = SiteDat.GetLan("PostInvalidPath");
				}
				else if ((oRemarkItem.Author == 0 && !SiteFun.CheckName(oRemarkItem.UserName)) || !SiteFun.CheckPost(oRemarkItem.UserName, oSiteScheme.Filter))
				{
					strCheck = SiteDat.GetLan("NoValidUsername");
				}
				else if (oRemarkItem.Author == 0 && oAuthorData.ExistUsername(oRemarkItem.UserName))
				{
					strCheck = SiteDat.GetLan("IsExistUsername");
				}
				else if (oRemarkItem.Author == 0 && !SiteFun.CheckMail(oRemarkItem.UserMail))
				{
					strCheck = SiteDat.GetLan("NoValidUsermail");
				}
				else if (oRemarkItem.Author == 0 && oAuthorData.ExistUsermail(oRemarkItem.UserMail))
				{
					strCheck = SiteDat.GetLan("IsExistUsermail");
				}
				else if ((!string.IsNullOrEmpty(oRemarkItem.UserSite) && !SiteFun.CheckLink(oRemarkItem.UserSite)) || !SiteFun.CheckPost(oRemarkItem.UserSite, oSiteScheme.Filter))
				{
					// An empty site passes the link check, yet the filter check still runs on it.
					strCheck = SiteDat.GetLan("IsVaildUsersite");
				}
				else if (string.IsNullOrEmpty(oRemarkItem.Content))
				{
					strCheck = SiteDat.GetLan("IsEmptyContent");
				}
				else if (oSiteScheme.Antirub && !SiteFun.CheckPost(oRemarkItem.Content, oSiteScheme.Filter))
				{
					// The content filter applies only when the scheme's Antirub flag is set.
					strCheck = SiteDat.GetLan("PostCommHasFilt");
				}
				else if (oRemarkItem.Author == 0 && !oRemarkData.ChecksComment(oRemarkItem))
				{ 
					// Only guests must pass ChecksComment.
					strCheck = SiteDat.GetLan("PostCommHasMore");
				}
			}
			if (!string.IsNullOrEmpty(strCheck))
			{
				strCheck = string.Format("Error:{0}", strCheck);
				Resp.Write(strCheck);
				return;
			}
			// This eight-character value is stored with the comment and, for guests, written to
			// the cookie together with the new ID.
			oRemarkItem.Validate = SiteFun.RandomStr(8);
			oRemarkItem.Nature = false;
			oRemarkItem.ID = oRemarkData.InsertComment(oRemarkItem);
			if (oRemarkItem.ID != 0)
			{
				if (oRemarkItem.Author == 0)
				{
					//添加Cookie
					SiteLoad.EditCookieSet(oRemarkItem.ID, oRemarkItem.Validate);
					//设置游客信息
					SiteLoad.SetGuest(oRemarkItem.UserName, oRemarkItem.UserMail, oRemarkItem.UserSite);
				}
				//清空评论缓存
				SiteLoad.RecentComment = null;
				// Both cached values are set to null after the insert; the local oSiteScheme keeps
				// its reference.
				SiteLoad.Scheme = null;
				//输出评论
				if (string.IsNullOrEmpty(oRemarkItem.UserName))
				{
					// An empty name falls back to the signed-in account's name and mail.
					oRemarkItem.UserName = oAuthorItem.UserName;
					oRemarkItem.UserMail = oAuthorItem.UserMail;
				}
				oRemarkItem.UserName = SiteFun.HtmlEncode(oRemarkItem.UserName);
				SiteTen oSiteTen = new SiteTen(oSiteScheme.Themes);
				oSiteTen.SetElect("CommentList.IsTrackback", false);
				oSiteTen.SetLabel("CommentList.ID", oRemarkItem.ID.ToString());
				oSiteTen.SetLabel("CommentList.Cite", oRemarkItem.UserName);
				oSiteTen.SetLabel("CommentList.Publish", oRemarkItem.Publish.ToString(oSiteScheme.FormatsDT));
				// Marked as the author's post when the commenter's account ID equals the parent
				// article author's ID.
				oSiteTen.SetElect("CommentList.IsAuthorPost", oRemarkItem.Author == oRemarkItem.Parent.Author.ID);
				// The content is fully HTML encoded before FunUBB.Parse runs, so raw tags in the
				// text are encoded first.
				oSiteTen.SetLabel("CommentList.Content", FunUBB.Parse(SiteFun.HtmlEncodeFull(oRemarkItem.Content)));
				oSiteTen.SetLabel("CommentList.Author", string.IsNullOrEmpty(oRemarkItem.UserSite) ? oRemarkItem.UserName : string.Concat("<a href=\"", SiteFun.HtmlEncode(oRemarkItem.UserSite), "\" target=\"_blank\">", oRemarkItem.UserName, "</a>"));
				// The gravatar label gets the MD5 of the mail, not the mail itself.
				oSiteTen.SetLabel("CommentList.Gravatar", SiteFun.MD5Encode(oRemarkItem.UserMail));
				oSiteTen.ParsePostSkin();
			}
		}//End Sub
		
	}//End Class
}//End Namespace
