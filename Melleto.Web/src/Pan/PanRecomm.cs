using System;

using Melleto.Data;
using Melleto.Core;

namespace Melleto.Web.Pan {
	/// <summary>
	/// Renders one page of the recommended articles and parses Recomm.htm.
	/// </summary>
	internal class PanRecomm : PanDefault {
		internal new void OutWrite(Int32 intCurPage) {
			intCurPage = intCurPage <= 0 ? 1 : intCurPage;

			oSiteTen.SetLabel( "SiteTitle" , $"{SiteDat.GetLan( "IsRecomm" )} - {SiteFun.HtmlEncode( oSiteSet.Caption )}" );

			RecordList oRecordList = new RecordData().RecommArticle( intCurPage , oSiteSet.ArticlePG );
			OutWrite( oRecordList , intCurPage , "Recomm/Idx_{0}.aspx" , "Recomm.htm" );
		}
	}
}
