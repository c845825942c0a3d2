/*
 * Handles friend-link management, choosing the action by the "exe" query value. Value 1 adds a
 * link, 2 updates one, 3 moves one up and 4 deletes one; any other value renders the full editing
 * table. Each action replies with "1" on success, or with "0" followed by a message. For add and
 * update, the "1" is followed by HTML fragments that use the same element ids as the full table.
 * After each successful change, SiteLoad.Fellow is set to null so the cached link list is
 * refreshed.
 */
using System;

using System.Web;

using Melleto.Core;
using Melleto.Data;

namespace Melleto.Web.Adm {
	/// <summary>
	/// 输出友情链接列表管理
	/// </summary>
	public class AdmLnktab : _AdmBase {
		/// <summary>
		/// 输出
		/// </summary>
		public void OutWrite() {
			// Every action below runs only after this author check; each then also needs Manager
			// or higher.
			CheckAuthor();

			// Add and update read their values from the posted form. Move-up and delete read the
			// link ID from the "idx" query value.
			Int32 intExe = SiteFun.ParseInt( Request.QueryString["exe"] );

			if ( intExe == 1 ) {
				//添加链接
				FellowData		cFellowData =	new FellowData();
				FellowItem		cFellowItem =	new FellowItem();

				cFellowItem.Caption =	SiteFun.ParseStr( Request.Form["nName"] );
				cFellowItem.Address =	SiteFun.ParseStr( Request.Form["nLink"] );

				//检查角色权限
				if ( this.Author.Grade < AdmEumGrad.Manager ) {
					Response.Write( "0你没有权限操作友情链接" );
					return;
				}

				// The name and the address are both required. The description is optional and is
				// read only after these checks pass.
				if ( String.IsNullOrEmpty( cFellowItem.Caption ) || String.IsNullOrEmpty( cFellowItem.Address ) ) {
					Response.Write( "0请输入链接名称和地址" );
					return;
				}

				cFellowItem.Explain =	SiteFun.ParseStr( Request.Form["nDesc"] );
				
				// A new link is sorted after all existing ones. For example, with 4 links it gets
				// Sorting 5. SiteLoad.Fellow is read here, before it is cleared below.
				cFellowItem.Sorting =	SiteLoad.Fellow.Count + 1;
				// The ID returned by InsertFellow becomes part of every element id in the returned
				// fragment.
				cFellowItem.ID =		cFellowData.InsertFellow(cFellowItem );

				SiteLoad.Fellow =	null;

				// The fragment is a full tbody: a view row lnkS_ and a hidden edit row lnkE_. The
				// edit row's inputs also carry their values in cdata attributes. Its links call
				// $.Run(5,2,n,ID) to save, cancel, move up or delete.
				Response.Write( $"1<tbody id=\"lnkV_{cFellowItem.ID}\"><tr id=\"lnkS_{cFellowItem.ID}\"><td><a href=\"javascript:$.Run(5,2,0,{cFellowItem.ID});\">{SiteFun.HtmlEncode( cFellowItem.Caption )}</a></td><td>{SiteFun.HtmlEncode( cFellowItem.Address )}</td><td>{SiteFun.HtmlEncode( cFellowItem.Explain )}</td></tr><tr id=\"lnkE_{cFellowItem.ID}\" class=\"hide\"><td colspan=\"3\"><p><label>名称：</label><input type=\"text\" cdata=\"{SiteFun.HtmlEncode( cFellowItem.Caption )}\" id=\"lnkE_{cFellowItem.ID}_Name\" name=\"lnkE_{cFellowItem.ID}_Name\" value=\"{SiteFun.HtmlEncode( cFellowItem.Caption )}\" size=\"20\" /></p><p><label>链接：</label><input type=\"text\" id=\"lnkE_{cFellowItem.ID}_Link\" name=\"lnkE_{cFellowItem.ID}_Link\" value=\"{SiteFun.HtmlEncode( cFellowItem.Address )}\" size=\"32\" cdata=\"{SiteFun.HtmlEncode( cFellowItem.Address )}\" /></p><p><label>简介：</label><input type=\"text\" id=\"lnkE_{cFellowItem.ID}_Desc\" name=\"lnkE_{cFellowItem.ID}_Desc\" value=\"{SiteFun.HtmlEncode( cFellowItem.Explain )}\" size=\"50\" cdata=\"{SiteFun.HtmlEncode( cFellowItem.Explain )}\" /></p><div><a class=\"sav\" href=\"javascript:$.Run(5,2,1,{cFellowItem.ID});\">保存</a><a class=\"can\" href=\"javascript:$.Run(5,2,4,{cFellowItem.ID});\">取消</a><a class=\"adv\" href=\"javascript:$.Run(5,2,2,{cFellowItem.ID});\">提升</a><a class=\"del\" href=\"javascript:$.Run(5,2,3,{cFellowItem.ID});\">删除</a><span id=\"lnkE_{cFellowItem.ID}_Info\" class=\"info\"></span></div></td></tr></tbody>" );
			
				//结束本次输出
				return;
			}

			if ( intExe == 2 ) {
				//引用类
				FellowData		cFellowData =	new FellowData();
				FellowItem		cFellowItem =	new FellowItem();

				// An nID of 0 is rejected below with "0无效的参数" before any data call.
				cFellowItem.ID =		SiteFun.ParseInt( Request.Form["nID"] );
				cFellowItem.Caption =	SiteFun.ParseStr( Request.Form["nName"] );
				cFellowItem.Address =	SiteFun.ParseStr( Request.Form["nLink"] );

				if ( this.Author.Grade < AdmEumGrad.Manager ) {
					Response.Write( "0你没有权限操作友情链接" );
					return;
				}

				if ( cFellowItem.ID == 0 ) {
					Response.Write( "0无效的参数" );
					return;
				}

				if ( String.IsNullOrEmpty( cFellowItem.Caption ) || String.IsNullOrEmpty( cFellowItem.Address ) ) {
					Response.Write( "0请输入链接名称和地址" );
					return;
				}

				cFellowItem.Explain = SiteFun.ParseStr( Request.Form["nDesc"] );

				// The ID returned by UpdateFellow is the one written into the returned row ids.
				cFellowItem.ID =	cFellowData.UpdateFellow( cFellowItem );

				//刷新数据缓存
				SiteLoad.Fellow =	null;

				// Unlike the add response, this returns only the two rows, without the enclosing
				// lnkV_ tbody.
				Response.Write( $"1<tr id=\"lnkS_{cFellowItem.ID}\"><td><a href=\"javascript:$.Run(5,2,0,{cFellowItem.ID});\">{SiteFun.HtmlEncode( cFellowItem.Caption )}</a></td><td>{SiteFun.HtmlEncode( cFellowItem.Address )}</td><td>{SiteFun.HtmlEncode( cFellowItem.Explain )}</td></tr><tr id=\"lnkE_{cFellowItem.ID}\" class=\"hide\"><td colspan=\"3\"><p><label>名称：</label><input type=\"text\" cdata=\"{SiteFun.HtmlEncode( cFellowItem.Caption )}\" id=\"lnkE_{cFellowItem.ID}_Name\" name=\"lnkE_{cFellowItem.ID}_Name\" value=\"{SiteFun.HtmlEncode( cFellowItem.Caption )}\" size=\"20\" /></p><p><label>链接：</label><input type=\"text\" id=\"lnkE_{cFellowItem.ID}_Link\" name=\"lnkE_{cFellowItem.ID}_Link\" value=\"{SiteFun.HtmlEncode( cFellowItem.Address )}\" size=\"32\" cdata=\"{SiteFun.HtmlEncode( cFellowItem.Address )}\" /></p><p><label>简介：</label><input type=\"text\" id=\"lnkE_{cFellowItem.ID}_Desc\" name=\"lnkE_{cFellowItem.ID}_Desc\" value=\"{SiteFun.HtmlEncode( cFellowItem.Explain )}\" size=\"50\" cdata=\"{SiteFun.HtmlEncode( cFellowItem.Explain )}\" /></p><div><a class=\"sav\" href=\"javascript:$.Run(5,2,1,{cFellowItem.ID});\">保存</a><a class=\"can\" href=\"javascript:$.Run(5,2,4,{cFellowItem.ID});\">取消</a><a class=\"adv\" href=\"javascript:$.Run(5,2,2,{cFellowItem.ID});\">提升</a><a class=\"del\" href=\"javascript:$.Run(5,2,3,{cFellowItem.ID});\">删除</a><span id=\"lnkE_{cFellowItem.ID}_Info\" class=\"info\"></span></div></td></tr>" );
			
				//结束本次输出
				return;
			}
			
			if ( intExe == 3 ) {
				//提升链接
				Int32 intIDX = SiteFun.ParseInt( Request.QueryString["idx"] );

				if ( this.Author.Grade < AdmEumGrad.Manager ) {
					Response.Write( "0你没有权限操作友情链接" );
					return;
				}

				if ( intIDX == 0 ) {
					Response.Write( "0无效的参数" );
					return;
				}

				intIDX = new FellowData().PinnedFellow( intIDX );

				// Only a result above 1 counts as success. A result of 0 or 1 gives the "0链接提升失败"
				// reply, and the cache is left alone.
				if ( intIDX <= 1 ) {
					Response.Write( "0链接提升失败" );
					return;
				}

				//刷新数据缓存
				SiteLoad.Fellow = null;

				Response.Write( "1" );

				//结束本次输出
				return;
			}

			if ( intExe == 4 ) {
				//删除链接
				Int32 intIDX	=	SiteFun.ParseInt( Request.QueryString["idx"] );

				if ( this.Author.Grade < AdmEumGrad.Manager ) {
					Response.Write( "0你没有权限操作友情链接" );
					return;
				}

				if ( intIDX == 0 ) {
					Response.Write( "0无效的参数" );
					return;
				}

				// A result of 0 from DeleteFellow means the delete failed, and the cached list is
				// kept.
				intIDX = new FellowData().DeleteFellow( intIDX );

				//判断是否输出成功
				if ( intIDX == 0 ) {
					Response.Write( "0链接删除失败" );
					return;
				}

				//刷新数据缓存
				SiteLoad.Fellow = null;

				Response.Write( "1" );

				//结束本次输出
				return;
			}

			//默认输出
			Response.Write( $"<div id=\"AdmLnktab\"><table class=\"oTable eTable\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\">" );
			
			// The table header has three columns: name, link and description.
			Response.Write( $"<thead><tr><th>名称</th><th>链接</th><th>简介</th></tr></thead>" );

			//添加链接
			Response.Write( $"<tfoot><tr id=\"lnkS_N\"><td colspan=\"3\"><a href=\"javascript:$.Run(5,1,0);\">{SiteDat.GetLan( "AddNew" )}</a></td></tr><tr id=\"lnkE_N\" class=\"hide\"><td colspan=\"3\"><p><label>名称：</label><input type=\"text\" id=\"lnkE_N_Name\" name=\"lnkE_N_Name\" value=\"\" size=\"20\" /></p><p><label>链接：</label><input type=\"text\" id=\"lnkE_N_Link\" name=\"lnkE_N_Link\" value=\"\" size=\"32\" /></p><p><label>简介：</label><input type=\"text\" id=\"lnkE_N_Desc\" name=\"lnkE_N_Desc\" value=\"\" size=\"50\" /></p><div><a class=\"sav\" href=\"javascript:$.Run(5,1,1);\">保存</a><a class=\"can\" href=\"javascript:$.Run(5,1,2);\">取消</a><span id=\"lnkE_N_Info\" class=\"info\"></span></div></td></tr></tfoot>" );

			// Each link is rendered with the same tbody markup as the add response, in
			// SiteLoad.Fellow's order. This lets client script treat added rows and listed rows
			// alike.
			foreach ( FellowItem aFellow in SiteLoad.Fellow ) {
				Response.Write( $"<tbody id=\"lnkV_{aFellow.ID}\"><tr id=\"lnkS_{aFellow.ID}\"><td><a href=\"javascript:$.Run(5,2,0,{aFellow.ID});\">{SiteFun.HtmlEncode( aFellow.Caption )}</a></td><td>{SiteFun.HtmlEncode( aFellow.Address )}</td><td>{SiteFun.HtmlEncode( aFellow.Explain )}</td></tr><tr id=\"lnkE_{aFellow.ID}\" class=\"hide\"><td colspan=\"3\"><p><label>名称：</label><input type=\"text\" cdata=\"{SiteFun.HtmlEncode( aFellow.Caption )}\" id=\"lnkE_{aFellow.ID}_Name\" name=\"lnkE_{aFellow.ID}_Name\" value=\"{SiteFun.HtmlEncode( aFellow.Caption )}\" size=\"20\" /></p><p><label>链接：</label><input type=\"text\" id=\"lnkE_{aFellow.ID}_Link\" name=\"lnkE_{aFellow.ID}_Link\" value=\"{SiteFun.HtmlEncode( aFellow.Address )}\" size=\"32\" cdata=\"{SiteFun.HtmlEncode( aFellow.Address )}\" /></p><p><label>简介：</label><input type=\"text\" id=\"lnkE_{aFellow.ID}_Desc\" name=\"lnkE_{aFellow.ID}_Desc\" value=\"{SiteFun.HtmlEncode( aFellow.Explain )}\" size=\"50\" cdata=\"{SiteFun.HtmlEncode( aFellow.Explain )}\" /></p><div><a class=\"sav\" href=\"javascript:$.Run(5,2,1,{aFellow.ID});\">保存</a><a class=\"can\" href=\"javascript:$.Run(5,2,4,{aFellow.ID});\">取消</a><a class=\"adv\" href=\"javascript:$.Run(5,2,2,{aFellow.ID});\">提升</a><a class=\"del\" href=\"javascript:$.Run(5,2,3,{aFellow.ID});\">删除</a><span id=\"lnkE_{aFellow.ID}_Info\" class=\"info\"></span></div></td></tr></tbody>" );
			}

			Response.Write( "</table></div>" );
		}
	}
}
