/*
 * Writes one list item for each tag whose caption contains the "dat" query text, ignoring case.
 * Every match is wrapped in b tags inside the HTML-encoded caption.
 */
using System;
using System.Web;
using System.Web.UI;


using Melleto.Core;
using Melleto.Data;

using System.Text.RegularExpressions;

namespace Melleto.Web.Adm {
	public class AdmLabtab : _AdmBase {
		/// <summary>
		/// 输出
		/// </summary>
		public void OutWrite() {
			String strWhere = SiteFun.ParseStr( Request.QueryString["dat"] );

			foreach ( TicketItem TicketCell in SiteLoad.Ticket ) {
				if ( TicketCell.Caption.IndexOf( strWhere , StringComparison.OrdinalIgnoreCase ) != -1 ) {
					String strCache = SiteFun.HtmlEncode( TicketCell.Caption );

					MatchCollection cMatchs = Regex.Matches( strCache , Regex.Escape( strWhere ) , RegexOptions.IgnoreCase );
					for ( Int32 i = 0 ; i < cMatchs.Count ; i++ ) {
						// Each earlier match has already added "<b>" and "</b>", which is 7
						// characters, so later offsets shift by i*7. The closing tag goes in first
						// so the match start is still valid. For example, a 2-character match at 5
						// that is the second match gets </b> at 14 and <b> at 12.
						strCache = strCache.Insert( cMatchs[i].Index + strWhere.Length + i * 7 , "</b>" );
						strCache = strCache.Insert( cMatchs[i].Index + i * 7 , "<b>" );
					}

					Response.Write( $"<li title=\"{SiteFun.HtmlEncode( TicketCell.Caption )}\">{strCache}</li>" );
				}
			}
		}
	}
}
