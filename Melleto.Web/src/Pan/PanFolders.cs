using System;

using Melleto.Data;
using Melleto.Core;

namespace Melleto.Web.Pan {
	/// <summary>
	/// Renders one page of a folder's articles, the folder found by its Locale or ID, and parses
	/// Folder.htm.
	/// </summary>
	internal class PanFolders : PanDefault {
		internal void OutWrite(String strFolder , Int32 intCurPage) {
			intCurPage = intCurPage <= 0 ? 1 : intCurPage;

			// The folder is looked up as the folder feed does: by Locale, or by ID.
			FolderItem oFolder = new FolderItem();
			foreach ( FolderItem FolderCell in SiteLoad.Folder ) {
				if ( FolderCell.Locale == strFolder || FolderCell.ID == SiteFun.ParseInt( strFolder ) ) {
					oFolder = FolderCell;
					break;
				}
			}
			String strCaption = oFolder.ID == 0 ? SiteDat.GetLan( "NoFolder" ) : SiteFun.HtmlEncode( oFolder.Caption );
			oSiteTen.SetLabel( "SiteTitle" , $"{strCaption} - {SiteFun.HtmlEncode( oSiteSet.Caption )}" );
			oSiteTen.SetLabel( "ArticleList.Folder" , strCaption );

			// An unknown folder lists nothing.
			RecordList oRecordList = oFolder.ID == 0 ? new RecordList() : new RecordData().FolderArticle( oFolder.ID , intCurPage , oSiteSet.ArticlePG );
			var rcLocale = String.IsNullOrEmpty( oFolder.Locale ) ? oFolder.ID.ToString() : oFolder.Locale;
			OutWrite( oRecordList , intCurPage , $"Folder/{rcLocale}/Idx_{{0}}.aspx" , "Folder.htm" );
		}
	}
}
