/*
 * Emits a JavaScript file holding a site path variable, two localized strings and a SwitchDate
 * function that redraws the archive calendar box. SwitchDate works on elements with the IDs
 * caMain, caName, caPrev and caNext, which must exist on the page. Mode 2 shows a decade of years,
 * and any other mode shows the twelve months of one year. Its links call SwitchDate again to move
 * between the two views.
 */
using System;
using System.Web;

namespace Melleto.Web.Get
{
    using Core;

    /// <summary>
    /// Js获取文件
    /// </summary>
    public class SiteGetJSA
    {
        public void OutWrite()
        {
            #region 调用变量
            HttpResponse Response = HttpContext.Current.Response;
            Response.ContentType = "text/javascript";
            //输出当前站点路径
            Response.Write( string.Format( "var SitePath=\"{0}\";", SiteDat.Relurl ) );
            //输出语言标签
            Response.Write( "var PubLAN={" );
            Response.Write( string.Format( "mvClickViewAll:\"{0}\",", SiteDat.GetLan( "ClickViewAll" ) ) );
            Response.Write( string.Format( "mcPostComment:\"{0}\"", SiteDat.GetLan( "PostCommSending" ) ) );
            // The object literal's braces are written by plain Write calls, because a lone brace
            // inside a string.Format pattern throws FormatException.
            Response.Write( "};" );
            #endregion
            #region 归档年切换
            //输出归档年切换
            Response.Write( "function SwitchDate(intYear,intPara) {" );
            Response.Write( "var cMain = document.getElementById('caMain');var cName=document.getElementById('caName');var cPrev=document.getElementById('caPrev');var cNext=document.getElementById('caNext');" );
            Response.Write( " if (intPara == 2){" );
            // Decade view: for 2013, minYear is 2010 and maxYear is 2019. Prev and next jump to
            // 2009 and 2020, and the list shows 2009 through 2020, each entry opening that year's
            // months.
            Response.Write( "var minYear = (Math.floor(intYear / 10) * 10);var maxYear = minYear + 9;" );
            Response.Write( "cPrev.href='javascript:SwitchDate('+(minYear-1)+',2)';cNext.href='javascript:SwitchDate('+(maxYear+1)+',2)';" );
            Response.Write( "var strYear='<ul id=\"caYears\"><li class=\"caOth\"><a href=\"javascript:SwitchDate('+(minYear-1)+',1)\">'+(minYear-1)+'</a></li>';" );
            Response.Write( "for (var couYear = minYear; couYear <= maxYear; couYear++) {" );
            Response.Write( "strYear+='<li><a href=\"javascript:SwitchDate('+couYear+',1)\">'+couYear+'</a></li>';" );
            Response.Write( "}strYear+='<li class=\"caOth\"><a href=\"javascript:SwitchDate('+(maxYear+1)+',1)\">'+(maxYear+1)+'</a></li></ul>';" );
            Response.Write( "cMain.innerHTML=strYear;cName.innerHTML=minYear+' - '+ maxYear;cName.href='javascript:void(0);';} else {" );
            // Month view: prev and next step one year, and clicking the year name returns to its
            // decade.
            Response.Write( "cPrev.href='javascript:SwitchDate('+(intYear-1)+',1)';cNext.href='javascript:SwitchDate('+(intYear+1)+',1)';cName.innerHTML=intYear;cName.href='javascript:SwitchDate('+intYear+',2);';" );
            // {0} to {11} are the localized month names and {12} the site root; 2013 and March
            // give Archive/2013-03/Index.aspx.
            Response.Write( string.Format( "cMain.innerHTML='<ul id=\"caMonth\"><li><a href=\"{12}Archive/'+intYear+'-01/Index.aspx\">{0}</a></li><li><a href=\"{12}Archive/'+intYear+'-02/Index.aspx\">{1}</a></li><li><a href=\"{12}Archive/'+intYear+'-03/Index.aspx\">{2}</a></li><li><a href=\"{12}Archive/'+intYear+'-04/Index.aspx\">{3}</a></li><li><a href=\"{12}Archive/'+intYear+'-05/Index.aspx\">{4}</a></li><li><a href=\"{12}Archive/'+intYear+'-06/Index.aspx\">{5}</a></li><li><a href=\"{12}Archive/'+intYear+'-07/Index.aspx\">{6}</a></li><li><a href=\"{12}Archive/'+intYear+'-08/Index.aspx\">{7}</a></li><li><a href=\"{12}Archive/'+intYear+'-09/Index.aspx\">{8}</a></li><li><a href=\"{12}Archive/'+intYear+'-10/Index.aspx\">{9}</a></li><li><a href=\"{12}Archive/'+intYear+'-11/Index.aspx\">{10}</a></li><li><a href=\"{12}Archive/'+intYear+'-12/Index.aspx\">{11}</a></li></ul>';", SiteDat.GetLan( "January" ), SiteDat.GetLan( "February" ), SiteDat.GetLan( "March" ), SiteDat.GetLan( "April" ), SiteDat.GetLan( "May" ), SiteDat.GetLan( "June" ), SiteDat.GetLan( "July" ), SiteDat.GetLan( "August" ), SiteDat.GetLan( "September" ), SiteDat.GetLan( "October" ), SiteDat.GetLan( "November" ), SiteDat.GetLan( "December" ), SiteDat.Relurl ) );
            // Closes the else branch and the function.
            Response.Write( "}}" );
            #endregion
        }
    }
}
