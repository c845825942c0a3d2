/*
 * Entry page for the public site. Page_Load reads the act query value and hands the request to one
 * panel class, passing values parsed from the var and idx query values. Archive and Labels show
 * their index when var is empty and a paged listing otherwise. Search shows results when res is
 * true and the form otherwise. Any other or missing act renders the home page at page idx. When
 * SiteDat.Showde is set, timing and memory figures are appended before Response.End closes the
 * reply.
 */
using System;
using System.Web;
using System.Web.UI;
using Melleto.Core;
using Melleto.Data;

namespace Melleto.Web
{
    /// <summary>
    /// IIS获取文件主程序类……
    /// </summary>
    public class _Default : System.Web.UI.Page 
    {
        #region IIS入口点
        /// <summary>
        /// IIS启动点
        /// </summary>
        /// <param name="sender">Page</param>
        /// <param name="e">Load</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            int varPageIndex = 0;
            // Matching is exact and case-sensitive, so "article" falls to the default branch.
            switch ( Request.QueryString["act"] )
            {
                case "Article":
                    {
                        string varAccode = SiteFun.ParseStr( Request.QueryString["var"] );
                        new Pan.PanArticle().OutWrite( varAccode );
                    }
                    break;
                case "Comment":
                    {
                        int varRemakID = SiteFun.ParseInt( Request.QueryString["idx"] );
                        new Pan.PanComment().OutWrite( varRemakID );
                    }
                    break;
                case "Folder":
                    {
                        int varFolderID = SiteFun.ParseInt( Request.QueryString["idx"] );
                        string varFolderLocale = SiteFun.ParseStr( Request.QueryString["var"] );
                        // The folder is passed both by its link text (var) and by its numeric ID
                        // (idx).
                        new Pan.PanFolders().OutWrite( varFolderLocale, varFolderID );
                    }
                    break;
                case "Recomm":
                    {
                        int varRecID = SiteFun.ParseInt( Request.QueryString["idx"] );
                        new Pan.PanRecomm().OutWrite( varRecID );
                    }
                    break;
                case "Archive":
                    {
                        string varArchive = SiteFun.ParseStr( Request.QueryString["var"] );
                        if ( string.IsNullOrEmpty( varArchive ) == true )
                        {
                            new Pan.PanArchive().OutWrite();
                        }
                        else
                        {
                            int varPageArc = SiteFun.ParseInt( Request.QueryString["idx"] );
                            new Pan.PanArchive().OutWrite( varArchive, varPageArc );
                        }
                    }
                    break;
                case "Labels":
                    {
                        string varLabels=SiteFun.ParseStr(Request.QueryString["var"]);
                        if ( string.IsNullOrEmpty( varLabels ) )
                        {
                            new Pan.PanLabels().OutWrite();
                        }
                        else
                        {
                            int varPageLab = SiteFun.ParseInt( Request.QueryString["idx"] );
                            new Pan.PanLabels().OutWrite( varLabels, varPageLab );
                        }
                    }
                    break;
                case "Search":
                    if ( SiteFun.ParseBol( Request.QueryString["res"] ) == true )//搜索结果
                    {
                        int varPageSrh = SiteFun.ParseInt( Request.QueryString["idx"] );
                        // In results mode, var carries a numeric search ID rather than text, and
                        // idx carries the page.
                        int varSearchID = SiteFun.ParseInt( Request.QueryString["var"] );
                        new Pan.PanSearch().OutWrite( varSearchID, varPageSrh );
                    }
                    else//输出检索
                    {
                        new Pan.PanSearch().OutWrite();
                    }
                    break;
                case "Counter": //输出浏览分布
                    new Pan.PanCounter().OutWrite();
                    break;
                default:
                    varPageIndex = SiteFun.ParseInt( Request.QueryString["idx"] );
                    new Pan.PanDefault().OutWrite( varPageIndex );
                    break;
            }
            if ( SiteDat.Showde == true ) 
            {
                Response.Write( "<center id=\"showde\">Processed in " );
                // Elapsed time runs from the request's Timestamp, so it covers all work done
                // before this point, shown to three decimals.
                Response.Write( ( ( float )( DateTime.Now - HttpContext.Current.Timestamp ).TotalSeconds ).ToString( "0.000" ) );
                Response.Write( " second(s), Memeory usage " );
                // The working set is divided by 1024 here and again below: 52,428,800 bytes gives
                // 51,200 KB, shown as 50.00 M.
                long lngWorkingSet = System.Diagnostics.Process.GetCurrentProcess().WorkingSet64 / 1024;
                Response.Write( ( lngWorkingSet / 1024.0 ).ToString( "0.00" ) + " M" );
                Response.Write( "</center>" );
            }
            // Ends the response so nothing more is added after the panel output.
            Response.End();
        }
        #endregion

        protected override void OnInit(EventArgs e)
        {
            // Attaches Page_Load to the Load event explicitly.
            this.Load += new System.EventHandler(Page_Load);
        }
    }
}
