namespace Melleto.Web.Set
{
	using System;
	using System.Web;
	using Melleto.Core;
	using Melleto.Data;

	/// <summary>接收引用通告</summary>
	public class SiteSetTCK
	{
		/// <summary>
		/// Takes a TrackBack ping (url, title, excerpt, blog_name) for the article in "var" and
		/// stores it as a comment whose Nature marks it as a trackback.
		/// </summary>
		public void OutWrite()
		{
			HttpRequest Req = HttpContext.Current.Request;
			HttpResponse Resp = HttpContext.Current.Response;
			Resp.Cache.SetNoStore();
			Resp.ContentType = "text/xml";

			SchemeItem oSiteScheme = SiteLoad.Scheme;
			FunTBS oFunTBS = new FunTBS();
			RemarkItem oRemarkItem = new RemarkItem();
			oRemarkItem.Publish = DateTime.Now;
			oRemarkItem.Parent = new RecordData().ValidateArticle(SiteFun.ParseInt(Req.QueryString["var"]));
			oRemarkItem.UserSite = SiteFun.ParseStr(Req.Form["url"]);
			oRemarkItem.UserName = SiteFun.ParseStr(Req.Form["blog_name"]);
			oRemarkItem.Content = string.Concat(SiteFun.ParseStr(Req.Form["title"]), Environment.NewLine, SiteFun.ParseStr(Req.Form["excerpt"])).Trim();
			oRemarkItem.Address = SiteLoad.GetVisit();

			//检查通告
			string strCheck = string.Empty;
			if (oRemarkItem.Parent.ID == 0 || oRemarkItem.Parent.Closed || oSiteScheme.Closure)
			{
				strCheck = SiteDat.GetLan("DisComment");
			}
			else if (!SiteFun.CheckLink(oRemarkItem.UserSite))
			{
				strCheck = SiteDat.GetLan("TbErrorPara");
			}
			else if (!SiteFun.CheckHost(oRemarkItem.Address))
			{
				strCheck = SiteDat.GetLan("PostInvalidPath");
			}
			else if (oSiteScheme.Antirub && !SiteFun.CheckPost(oRemarkItem.Content, oSiteScheme.Filter))
			{
				strCheck = SiteDat.GetLan("PostCommHasFilt");
			}
			if (!string.IsNullOrEmpty(strCheck))
			{
				Resp.Write(oFunTBS.NoticeText(1, strCheck));
				return;
			}
			// A ping without a blog name is shown under the address it came from.
			if (string.IsNullOrEmpty(oRemarkItem.UserName))
				oRemarkItem.UserName = oRemarkItem.UserSite;
			oRemarkItem.Author = 0;
			oRemarkItem.UserMail = string.Empty;
			oRemarkItem.Validate = string.Empty;
			oRemarkItem.Nature = true;
			oRemarkItem.ID = new RemarkData().InsertComment(oRemarkItem);
			//清空评论缓存
			SiteLoad.RecentComment = null;
			SiteLoad.Scheme = null;
			Resp.Write(oFunTBS.NoticeText(0, oRemarkItem.ID.ToString()));
		}//End Sub
	}//End Class
}//End Namespace
