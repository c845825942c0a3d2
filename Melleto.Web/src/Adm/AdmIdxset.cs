/*
 * Serves the blog's basic-settings admin page. A request with any form fields saves the posted
 * settings; a request with none gets an HTML form filled from the cached scheme. In the save
 * branch, each reply is a single string: "1" for success or "0" for failure, followed by localized
 * message text. After saving, it clears each cached article or comment list whose count changed,
 * then sets the cached scheme to null.
 */
namespace Melleto.Web.Adm
{
	/// <summary>
	/// 博客基本设置
	/// </summary>
	public class AdmIdxset:_AdmBase
	{
		///<summary>
		///默认处理
		///</summary>
		public void OutWrite()
		{
			// Runs before either branch, ahead of any form reading or markup output; the save
			// branch later reads Author.Grade.
			CheckAuthor();
			
			// Any posted field at all selects the save branch, even one unrelated to this form; a
			// request with no fields renders the form instead.
			if(Request.Form.Count!=0)
			{
				//取得表单数据
				Melleto.Data.SchemeItem buPost=new Melleto.Data.SchemeItem();

				// Caption and Contact are read first because they are the only fields checked
				// before saving.
				buPost.Caption=Melleto.Core.SiteFun.ParseStr(Request.Form["seName"]);
				buPost.Contact=Melleto.Core.SiteFun.ParseStr(Request.Form["seMail"]);

				//权限判断
				if(Author.Grade < AdmEumGrad.Manager)
				{
					Response.Write("0"+"你没有权限修改博客设置");
					return;
				}

				//必选项判断
				if(string.IsNullOrEmpty(buPost.Caption))
				{
					Response.Write("0"+Melleto.Core.SiteDat.GetLan("InputBlogName"));
					return;
				}
				// The contact value must pass CheckMail, or the save stops here with a "0" reply.
				if(!Melleto.Core.SiteFun.CheckMail(buPost.Contact))
				{
					Response.Write("0"+Melleto.Core.SiteDat.GetLan("InputBlogContact"));
					return;
				}

				//非必选项
				buPost.Keyword=Melleto.Core.SiteFun.ParseStr(Request.Form["seWord"]);
				buPost.Explain=Melleto.Core.SiteFun.ParseStr(Request.Form["seDesc"]);
				buPost.MiBeian=Melleto.Core.SiteFun.ParseStr(Request.Form["seBecd"]);
				// The rendered checkboxes post the value "True" only when ticked; an unticked box
				// sends no field at all.
				buPost.Closure=Melleto.Core.SiteFun.ParseBol(Request.Form["seDmre"]);
				buPost.Antirub=Melleto.Core.SiteFun.ParseBol(Request.Form["seAnre"]);
				// A zero here is replaced further down with 1024000.
				buPost.LimFile=Melleto.Core.SiteFun.ParseInt(Request.Form["seFint"]);
				buPost.ExtFile=Melleto.Core.SiteFun.ParseStr(Request.Form["seFext"]);

				// These six counts are parsed as bytes. Any of them left at 0 is replaced with 10
				// further down.
				buPost.ArticlePG=Melleto.Core.SiteFun.ParseBte(Request.Form["seArtPG"]);
				buPost.CommentPG=Melleto.Core.SiteFun.ParseBte(Request.Form["seRemPG"]);
				buPost.FeedrssPG=Melleto.Core.SiteFun.ParseBte(Request.Form["seRssPG"]);
				buPost.RecentsPG=Melleto.Core.SiteFun.ParseBte(Request.Form["seArtNM"]);
				buPost.RecommsPG=Melleto.Core.SiteFun.ParseBte(Request.Form["seRecNM"]);
				buPost.RemarksPG=Melleto.Core.SiteFun.ParseBte(Request.Form["seRemNM"]);
				buPost.FormatsDT=Melleto.Core.SiteFun.ParseStr(Request.Form["seDteFA"]);

				//默认数值
				byte buDefaultPG=10;
				// Defaults are applied before the comparisons with the cached scheme, so those
				// comparisons see the values that will be saved. For example, seFint 0 becomes
				// 1024000, and seArtPG 0 becomes 10 while 20 stays 20.
				buPost.LimFile=buPost.LimFile==0?1024000:buPost.LimFile;
				buPost.ArticlePG=buPost.ArticlePG==0?buDefaultPG:buPost.ArticlePG;
				buPost.CommentPG=buPost.CommentPG==0?buDefaultPG:buPost.CommentPG;
				buPost.FeedrssPG=buPost.FeedrssPG==0?buDefaultPG:buPost.FeedrssPG;
				buPost.RecentsPG=buPost.RecentsPG==0?buDefaultPG:buPost.RecentsPG;
				buPost.RecommsPG=buPost.RecommsPG==0?buDefaultPG:buPost.RecommsPG;
				buPost.RemarksPG=buPost.RemarksPG==0?buDefaultPG:buPost.RemarksPG;

				//清除缓存
				Melleto.Data.SchemeItem buItem=Melleto.Web.SiteLoad.Scheme;
				//缓存重置
				if(buPost.RecentsPG!=buItem.RecentsPG)
				{
					// Each cached list is dropped only when its own count differs from the cached
					// scheme's value. For example, RecentsPG going from 10 to 8 clears
					// RecentArticle but leaves the other two lists. Changes to ArticlePG,
					// CommentPG or FeedrssPG clear nothing here.
					Melleto.Web.SiteLoad.RecentArticle=null;
				}
				if(buPost.RecommsPG!=buItem.RecommsPG)
				{
					Melleto.Web.SiteLoad.RecommArticle=null;
				}
				if(buPost.RemarksPG!=buItem.RemarksPG)
				{
					Melleto.Web.SiteLoad.RecentComment=null;
				}
				
				//处理成功
				new Melleto.Data.SchemeData().SetSetup(buPost);
				// Comes after SetSetup and after the comparisons above, because those comparisons
				// read the old values through buItem.
				Melleto.Web.SiteLoad.Scheme=null;
				// On success the reply is "1" followed by two localized messages joined with a
				// comma.
				Response.Write("1"+Melleto.Core.SiteDat.GetLan("BlogSetSuccess")+","+Melleto.Core.SiteDat.GetLan("CacheReSuccess"));
				return;
			}

			//取得数据
			Melleto.Data.SchemeItem buCurrent=Melleto.Web.SiteLoad.Scheme;

			//表单
			Response.Write("<div id=\"AdmIdxset\"><form id=\"seForm\">");

			//基本说明
			Response.Write(string.Format("<p class=\"iut\"><label for=\"seName\">{0}{1}</label><input type=\"text\" id=\"seName\" name=\"seName\" size=\"32\" value=\"{2}\" /></p>",
				Melleto.Core.SiteDat.GetLan("SiteName"),
				Melleto.Core.SiteDat.GetLan("MarksColon"),
				Melleto.Core.SiteFun.HtmlEncode(buCurrent.Caption))
			);
			// Every row writes a localized label, then MarksColon, then the current value. Text
			// values pass through HtmlEncode because they sit inside a value attribute or a
			// textarea.
			Response.Write(string.Format("<p class=\"iut\"><label for=\"seMail\">{0}{1}</label><input type=\"text\" id=\"seMail\" name=\"seMail\" size=\"32\" value=\"{2}\" /></p>",
				Melleto.Core.SiteDat.GetLan("SiteContact"),
				Melleto.Core.SiteDat.GetLan("MarksColon"),
				Melleto.Core.SiteFun.HtmlEncode(buCurrent.Contact))
			);
			// The textarea takes the encoded text as its content, not as an attribute.
			Response.Write(string.Format("<p class=\"iut\"><label for=\"seDesc\">{0}{1}</label><textarea id=\"seDesc\" name=\"seDesc\" cols=\"52\" rows=\"2\">{2}</textarea></p>",
				Melleto.Core.SiteDat.GetLan("SiteDesc"),
				Melleto.Core.SiteDat.GetLan("MarksColon"),
				Melleto.Core.SiteFun.HtmlEncode(buCurrent.Explain))
			);
			Response.Write(string.Format("<p class=\"iut\"><label for=\"seWord\">{0}{1}</label><textarea id=\"seWord\" name=\"seWord\" cols=\"52\" rows=\"2\">{2}</textarea></p>",
				Melleto.Core.SiteDat.GetLan("SiteWord"),
				Melleto.Core.SiteDat.GetLan("MarksColon"),
				Melleto.Core.SiteFun.HtmlEncode(buCurrent.Keyword))
			);
			// Its field name seBecd is the key that the save branch reads into MiBeian.
			Response.Write(string.Format("<p class=\"iut\"><label for=\"seBecd\">{0}{1}</label><input type=\"text\" id=\"seBecd\" name=\"seBecd\" size=\"32\" value=\"{2}\" /></p>",
					Melleto.Core.SiteDat.GetLan("SiteBeian"),
					Melleto.Core.SiteDat.GetLan("MarksColon"),
					Melleto.Core.SiteFun.HtmlEncode(buCurrent.MiBeian))
			);
			// Placeholders {2} and {4} hold the checked attribute, or an empty string when the
			// setting is off. The value "True" is what the save branch parses for Closure and
			// Antirub.
			Response.Write(string.Format("<p class=\"chk\"><label for=\"seDmre\"><input type=\"checkbox\" id=\"seDmre\" name=\"seDmre\" value=\"True\"{2} />{3}</label><label for=\"seAnre\"><input type=\"checkbox\" id=\"seAnre\" name=\"seAnre\" value=\"True\"{4} />{5}</label></p>",
					Melleto.Core.SiteDat.GetLan("Attribute"),
					Melleto.Core.SiteDat.GetLan("MarksColon"),
					buCurrent.Closure?" checked=\"checked\"":string.Empty,
					Melleto.Core.SiteDat.GetLan("IsClosed"),
					buCurrent.Antirub?" checked=\"checked\"":string.Empty,
					Melleto.Core.SiteDat.GetLan("CommentFilter"))
			);
			
			// Numbers are written with ToString and are not HTML-encoded.
			Response.Write(string.Format("<p class=\"iut\"><label for=\"seFint\">{0}{1}</label><input type=\"text\" id=\"seFint\" name=\"seFint\" size=\"12\" value=\"{2}\" /></p>",
					Melleto.Core.SiteDat.GetLan("LimFiles"),
					Melleto.Core.SiteDat.GetLan("MarksColon"),
					buCurrent.LimFile.ToString())
			);
			// The field name is seFext, which the save branch reads into ExtFile.
			Response.Write(string.Format("<p class=\"iut\"><label for=\"seFext\">{0}{1}</label><input type=\"text\" id=\"seFext\" name=\"seFext\" size=\"56\" value=\"{2}\" /></p>",
					Melleto.Core.SiteDat.GetLan("ExtFiles"),
					Melleto.Core.SiteDat.GetLan("MarksColon"),
					Melleto.Core.SiteFun.HtmlEncode(buCurrent.ExtFile))
			);
			// These count inputs reuse the keys read when saving: seArtPG, seRemPG and seRssPG
			// feed the three PG values, while seArtNM, seRecNM and seRemNM feed RecentsPG,
			// RecommsPG and RemarksPG.
			Response.Write(string.Format("<p class=\"iut\"><label for=\"seArtPG\">{0}{1}</label><input type=\"text\" id=\"seArtPG\" name=\"seArtPG\" size=\"4\" value=\"{2}\" /></p>",
				Melleto.Core.SiteDat.GetLan("ArticlePG"),
				Melleto.Core.SiteDat.GetLan("MarksColon"),
				buCurrent.ArticlePG.ToString())
			);
			Response.Write(string.Format("<p class=\"iut\"><label for=\"seRemPG\">{0}{1}</label><input type=\"text\" id=\"seRemPG\" name=\"seRemPG\" size=\"4\" value=\"{2}\" /></p>",
				Melleto.Core.SiteDat.GetLan("CommentPG"),
				Melleto.Core.SiteDat.GetLan("MarksColon"),
				buCurrent.CommentPG.ToString())
			);
			Response.Write(string.Format("<p class=\"iut\"><label for=\"seRssPG\">{0}{1}</label><input type=\"text\" id=\"seRssPG\" name=\"seRssPG\" size=\"4\" value=\"{2}\" /></p>",
				Melleto.Core.SiteDat.GetLan("FeedrssPG"),
				Melleto.Core.SiteDat.GetLan("MarksColon"),
				buCurrent.FeedrssPG.ToString())
			);
			Response.Write(string.Format("<p class=\"iut\"><label for=\"seArtNM\">{0}{1}</label><input type=\"text\" id=\"seArtNM\" name=\"seArtNM\" size=\"4\" value=\"{2}\" /></p>",
				Melleto.Core.SiteDat.GetLan("RecentsPG"),
				Melleto.Core.SiteDat.GetLan("MarksColon"),
				buCurrent.RecentsPG.ToString())
			);
			Response.Write(string.Format("<p class=\"iut\"><label for=\"seRecNM\">{0}{1}</label><input type=\"text\" id=\"seRecNM\" name=\"seRecNM\" size=\"4\" value=\"{2}\" /></p>",
				Melleto.Core.SiteDat.GetLan("RecommsPG"),
				Melleto.Core.SiteDat.GetLan("MarksColon"),
				buCurrent.RecommsPG.ToString())
			);
			Response.Write(string.Format("<p class=\"iut\"><label for=\"seRemNM\">{0}{1}</label><input type=\"text\" id=\"seRemNM\" name=\"seRemNM\" size=\"4\" value=\"{2}\" /></p>",
				Melleto.Core.SiteDat.GetLan("RemarksPG"),
				Melleto.Core.SiteDat.GetLan("MarksColon"),
				buCurrent.RemarksPG.ToString())
			);
			// The date format is text, so it is encoded like the other string fields.
			Response.Write(string.Format("<p class=\"iut\"><label for=\"seDteFA\">{0}{1}</label><input type=\"text\" id=\"seDteFA\" name=\"seDteFA\" size=\"32\" value=\"{2}\" /></p>",
				Melleto.Core.SiteDat.GetLan("FormatsDT"),
				Melleto.Core.SiteDat.GetLan("MarksColon"),
				Melleto.Core.SiteFun.HtmlEncode(buCurrent.FormatsDT))
			);
			//出错及按钮
			Response.Write("<p class=\"err\" id=\"mtError\"></p>");
			// The submit button's label is the localized "Edit" string, and the mtError paragraph
			// above it is written empty.
			Response.Write(string.Format("<p class=\"btn\"><input type=\"submit\" id=\"sePost\" name=\"sePost\" value=\"{0}\" /></p>",Melleto.Core.SiteDat.GetLan("Edit")));
			//表单末尾
			Response.Write("</form></div>");
		}
	}
}
