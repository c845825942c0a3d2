/*
 * Emits a JavaScript function SwitchDate(intYear,intPara) that redraws a calendar widget held in
 * the CalendarMain, CalendarTitle, CalendarPrev and CalendarNext elements. With intPara 2 it shows
 * a decade of years, and with any other value it shows twelve month links to
 * Archive/YYYY-MM/Index.aspx. Month names come from the language strings and the link base comes
 * from Relurl. The script is split over three writes: the first opens the else branch and the last
 * closes it together with the function.
 */
using System;
using Melleto.Core;

namespace Melleto.Web.Get {
    public class SiteGetCAL {
        public void OutWrite() {
            var rsp = System.Web.HttpContext.Current.Response;
            rsp.ContentType = "text/javascript";
            // In decade mode intYear 57 gives minYear 50 and maxYear 59, listed between the outer
            // entries 49 and 60. Prev and next jump a whole decade, and clicking a year switches
            // to month mode.
            rsp.Write("function SwitchDate(intYear,intPara) {var caDiv = document.getElementById('CalendarMain');var ctDiv=document.getElementById('CalendarTitle');var cpDiv=document.getElementById('CalendarPrev');var cnDiv=document.getElementById('CalendarNext'); if (intPara == 2){var minYear = (Math.floor(intYear / 10) * 10);var maxYear = minYear + 9;cpDiv.href='javascript:SwitchDate('+(minYear-1)+',2)';cnDiv.href='javascript:SwitchDate('+(maxYear+1)+',2)';var strYear='<ul id=\"CalendarYear\"><li class=\"OthYear\"><a href=\"javascript:SwitchDate('+(minYear-1)+',1)\">'+(minYear-1)+'</a></li>';for (var couYear = minYear; couYear <= maxYear; couYear++) {strYear+='<li><a href=\"javascript:SwitchDate('+couYear+',1)\">'+couYear+'</a></li>';}strYear+='<li class=\"OthYear\"><a href=\"javascript:SwitchDate('+(maxYear+1)+',1)\">'+(maxYear+1)+'</a></li></ul>';caDiv.innerHTML=strYear;ctDiv.innerHTML=minYear+' - '+ maxYear;ctDiv.href='javascript:void(0);';} else {");
            // Only this chunk passes through string.Format, and it holds no JavaScript braces,
            // which would otherwise be read as placeholders. {0} to {11} are the month names and
            // {12} is Relurl. Prev and next step one year, and the title switches to the decade
            // view.
            rsp.Write(string.Format("cpDiv.href='javascript:SwitchDate('+(intYear-1)+',1)';cnDiv.href='javascript:SwitchDate('+(intYear+1)+',1)';ctDiv.innerHTML=intYear;ctDiv.href='javascript:SwitchDate('+intYear+',2);';caDiv.innerHTML='<ul id=\"CalendarMonth\"><li><a href=\"{12}Archive/'+intYear+'-01/Index.aspx\">{0}</a></li><li><a href=\"{12}Archive/'+intYear+'-02/Index.aspx\">{1}</a></li><li><a href=\"{12}Archive/'+intYear+'-03/Index.aspx\">{2}</a></li><li><a href=\"{12}Archive/'+intYear+'-04/Index.aspx\">{3}</a></li><li><a href=\"{12}Archive/'+intYear+'-05/Index.aspx\">{4}</a></li><li><a href=\"{12}Archive/'+intYear+'-06/Index.aspx\">{5}</a></li><li><a href=\"{12}Archive/'+intYear+'-07/Index.aspx\">{6}</a></li><li><a href=\"{12}Archive/'+intYear+'-08/Index.aspx\">{7}</a></li><li><a href=\"{12}Archive/'+intYear+'-09/Index.aspx\">{8}</a></li><li><a href=\"{12}Archive/'+intYear+'-10/Index.aspx\">{9}</a></li><li><a href=\"{12}Archive/'+intYear+'-11/Index.aspx\">{10}</a></li><li><a href=\"{12}Archive/'+intYear+'-12/Index.aspx\">{11}</a></li></ul>';", SiteDat.GetLan("January"), SiteDat.GetLan("February"), SiteDat.GetLan("March"), SiteDat.GetLan("April"), SiteDat.GetLan("May"), SiteDat.GetLan("June"), SiteDat.GetLan("July"), SiteDat.GetLan("August"), SiteDat.GetLan("September"), SiteDat.GetLan("October"), SiteDat.GetLan("November"), SiteDat.GetLan("December"), SiteDat.Relurl));
            // Closes the else branch and the function opened in the first write.
            rsp.Write("}}");
        }
    }
}
