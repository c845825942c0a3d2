/*
 * Builds the statistics page. OutWrite sets the SEO and title labels on the inherited template,
 * fills one label per counter kind with an HTML list, and then parses Counter.htm. Each of the
 * seven list methods loads one counter kind through a new SchemeData and takes the count of the
 * first item as the scale. It skips that item and writes, for every other item, a bar image scaled
 * to that count and a share of the site's total views. The methods differ only in the counter key
 * and in how the item name is shown.
 */
namespace Melleto.Web.Pan
{
	using System;
	using System.Text;
	using Melleto.Core;
	using Melleto.Data;

	/// <summary>侧边相关计数统计</summary>
	internal class PanCounter : SitePans
	{
		/// <summary>用于输出</summary>
		internal void OutWrite()
		{
			// The scheme's description and keywords are HTML encoded before they reach the
			// template.
			oSiteTen.SetLabel("SiteSeoDesc", SiteFun.HtmlEncode(SiteLoad.Scheme.Explain));
			oSiteTen.SetLabel("SiteSeoWord", SiteFun.HtmlEncode(SiteLoad.Scheme.Keyword));
			oSiteTen.SetLabel("SiteTitle", SiteFun.HtmlEncode(oSiteSet.Caption) + " - " + SiteDat.GetLan("Status"));
			
			// Each helper creates its own SchemeData and reads its counter separately, so one
			// render makes seven counter reads.
			oSiteTen.SetLabel("MonthStatusPan", MonthStatusPan());
			oSiteTen.SetLabel("WeekStatusPan", WeekStatusPan());
			oSiteTen.SetLabel("TimeStatusPan", TimeStatusPan());
			oSiteTen.SetLabel("OSStatusPan", OSStatusPan());
			oSiteTen.SetLabel("BrowserStatusPan", BrowserStatusPan());
			oSiteTen.SetLabel("BotStatusPan", BotStatusPan());
			oSiteTen.SetLabel("ReferStatusPan", ReferStatusPan());
			
			// Parsing comes last, after every label the template reads has been set.
			oSiteTen.RunParse("Counter.htm");
		}//End Sub

		//月度统计
		private string MonthStatusPan()
		{
			StringBuilder strPan = new StringBuilder("<ul>");
			SchemeData oSchemeData = new SchemeData();
			CounterList oCounterList = oSchemeData.GetCounter("Month");
			// The first item supplies the scale for every bar and is not itself listed; a zero
			// scale becomes 1 so the division below never divides by zero.
			int oMaxNum = oCounterList[0].Nums;
			if(oMaxNum == 0)
			{
				oMaxNum = 1;
			}
			foreach(CounterItem oCounterItem in oCounterList)
			{
				// IndexOf skips position 0, the item that supplied the scale.
				if(oCounterList.IndexOf(oCounterItem) != 0)
				{
					//计算比例
					int Percent = 300 * oCounterItem.Nums / oMaxNum;
					// The bar width above is 300 times Nums divided by the scale in integer math,
					// so with a scale of 40 an item of 10 gets 75 pixels; this share instead
					// divides by the site's total views, so 10 of 200 formats with "p" as 5.00 %.
					float PercentCount = (float)oCounterItem.Nums / (float)oSiteSet.NumView;
					// An item whose count equals the scale gets the cvMax class.
					string strClassB = oMaxNum.Equals(oCounterItem.Nums) ? " class=\"cvMax\"" : string.Empty;
					strPan.AppendFormat(
						"<li{2}><span>{0}：</span><img src=\"{3}Client/CounterBar.gif\" height=\"13\" width=\"{4}\" />&nbsp;{1}&nbsp;({5})</li>", new object[]{oCounterItem.Name, oCounterItem.Nums, strClassB, SiteDat.Relurl, Percent, PercentCount.ToString("p")});
				}
			}//End For
			strPan.Append("</ul>");
			return strPan.ToString();
		}//End Function

		//星期统计
		private string WeekStatusPan()
		{
			StringBuilder strPan = new StringBuilder("<ul>");
			SchemeData oSchemeData = new SchemeData();
			CounterList oCounterList = oSchemeData.GetCounter("Week");
			// Index 0 is Sunday through index 6 for Saturday, matching the item name parsed as an
			// integer below.
			string[] strWeekLan = new string[7] {SiteDat.GetLan("Sunday"), SiteDat.GetLan("Monday"), SiteDat.GetLan("Tuesday"), SiteDat.GetLan("Wednesday"), SiteDat.GetLan("Thursday"), SiteDat.GetLan("Friday"), SiteDat.GetLan("Saturday")};
			int oMaxNum = oCounterList[0].Nums;
			if(oMaxNum == 0)
			{
				oMaxNum = 1;
			}
			foreach(CounterItem oCounterItem in oCounterList)
			{
				if(oCounterList.IndexOf(oCounterItem) != 0)
				{
					//计算比例
					int Percent = 300 * oCounterItem.Nums / oMaxNum;
					float PercentCount = (float)oCounterItem.Nums / (float)oSiteSet.NumView;
					string strClassB = oMaxNum.Equals(oCounterItem.Nums) ? " class=\"cvMax\"" : string.Empty;
					// The numeric item name picks the weekday label, so a name of 3 is shown with
					// the Wednesday text.
					strPan.AppendFormat(
						"<li{2}><span>{0}：</span><img src=\"{3}Client/CounterBar.gif\" height=\"13\" width=\"{4}\" />&nbsp;{1}&nbsp;({5})</li>", new object[]{strWeekLan[SiteFun.ParseInt(oCounterItem.Name)], oCounterItem.Nums, strClassB, SiteDat.Relurl, Percent, PercentCount.ToString("p")});
				}
			}//End For
			strPan.Append("</ul>");
			return strPan.ToString();
		}//End Function

		//时段统计
		private string TimeStatusPan()
		{
			StringBuilder strPan = new StringBuilder("<ul>");
			SchemeData oSchemeData = new SchemeData();
			// Same scaling as the month list, using the Hour counter, with names shown as stored.
			CounterList oCounterList = oSchemeData.GetCounter("Hour");
			int oMaxNum = oCounterList[0].Nums;
			if(oMaxNum == 0)
			{
				oMaxNum = 1;
			}
			foreach(CounterItem oCounterItem in oCounterList)
			{
				if(oCounterList.IndexOf(oCounterItem) != 0)
				{
					//计算比例
					int Percent = 300 * oCounterItem.Nums / oMaxNum;
					float PercentCount = (float)oCounterItem.Nums / (float)oSiteSet.NumView;
					string strClassB = oMaxNum.Equals(oCounterItem.Nums) ? " class=\"cvMax\"" : string.Empty;
					strPan.AppendFormat(
						"<li{2}><span>{0}：</span><img src=\"{3}Client/CounterBar.gif\" height=\"13\" width=\"{4}\" />&nbsp;{1}&nbsp;({5})</li>", new object[]{oCounterItem.Name, oCounterItem.Nums, strClassB, SiteDat.Relurl, Percent, PercentCount.ToString("p")});
				}
			}//End For
			strPan.Append("</ul>");
			return strPan.ToString();
		}//End Function

		//系统统计
		private string OSStatusPan()
		{
			StringBuilder strPan = new StringBuilder("<ul>");
			SchemeData oSchemeData = new SchemeData();
			// OS names also form the icon file name, so an item named Linux loads
			// Client/Counter/os_Linux.gif.
			CounterList oCounterList = oSchemeData.GetCounter("OS");
			int oMaxNum = oCounterList[0].Nums;
			if(oMaxNum == 0)
			{
				oMaxNum = 1;
			}
			foreach(CounterItem oCounterItem in oCounterList)
			{
				if(oCounterList.IndexOf(oCounterItem) != 0)
				{
					//计算比例
					int Percent = 300 * oCounterItem.Nums / oMaxNum;
					float PercentCount = (float)oCounterItem.Nums / (float)oSiteSet.NumView;
					string strClassB = oMaxNum.Equals(oCounterItem.Nums) ? " class=\"cvMax\"" : string.Empty;
					strPan.AppendFormat(
						"<li{2}><span><img src=\"{3}Client/Counter/os_{0}.gif\" alt=\"{0}\" />&nbsp;{0}：</span><img src=\"{3}Client/CounterBar.gif\" height=\"13\" width=\"{4}\" />&nbsp;{1}&nbsp;({5})</li>", new object[]{oCounterItem.Name, oCounterItem.Nums, strClassB, SiteDat.Relurl, Percent, PercentCount.ToString("p")});
				}
			}//End For
			strPan.Append("</ul>");
			return strPan.ToString();
		}//End Function

		//浏览器统计
		private string BrowserStatusPan()
		{
			StringBuilder strPan = new StringBuilder("<ul>");
			SchemeData oSchemeData = new SchemeData();
			// Browser names pick a browser_ icon file in the same way.
			CounterList oCounterList = oSchemeData.GetCounter("Browser");
			int oMaxNum = oCounterList[0].Nums;
			if(oMaxNum == 0)
			{
				oMaxNum = 1;
			}
			foreach(CounterItem oCounterItem in oCounterList)
			{
				if(oCounterList.IndexOf(oCounterItem) != 0)
				{
					//计算比例
					int Percent = 300 * oCounterItem.Nums / oMaxNum;
					float PercentCount = (float)oCounterItem.Nums / (float)oSiteSet.NumView;
					string strClassB = oMaxNum.Equals(oCounterItem.Nums) ? " class=\"cvMax\"" : string.Empty;
					strPan.AppendFormat(
						"<li{2}><span><img src=\"{3}Client/Counter/browser_{0}.gif\" alt=\"{0}\" />&nbsp;{0}：</span><img src=\"{3}Client/CounterBar.gif\" height=\"13\" width=\"{4}\" />&nbsp;{1}&nbsp;({5})</li>", new object[]{oCounterItem.Name, oCounterItem.Nums, strClassB, SiteDat.Relurl, Percent, PercentCount.ToString("p")});
				}
			}//End For
			strPan.Append("</ul>");
			return strPan.ToString();
		}//End Function

		//蜘蛛统计
		private string BotStatusPan()
		{
			StringBuilder strPan = new StringBuilder("<ul>");
			SchemeData oSchemeData = new SchemeData();
			// Bot names pick a bot_ icon file in the same way.
			CounterList oCounterList = oSchemeData.GetCounter("Bot");
			int oMaxNum = oCounterList[0].Nums;
			if(oMaxNum == 0)
			{
				oMaxNum = 1;
			}
			foreach(CounterItem oCounterItem in oCounterList)
			{
				if(oCounterList.IndexOf(oCounterItem) != 0)
				{
					//计算比例
					int Percent = 300 * oCounterItem.Nums / oMaxNum;
					float PercentCount = (float)oCounterItem.Nums / (float)oSiteSet.NumView;
					string strClassB = oMaxNum.Equals(oCounterItem.Nums) ? " class=\"cvMax\"" : string.Empty;
					strPan.AppendFormat(
						"<li{2}><span><img src=\"{3}Client/Counter/bot_{0}.gif\" alt=\"{0}\" />&nbsp;{0}：</span><img src=\"{3}Client/CounterBar.gif\" height=\"13\" width=\"{4}\" />&nbsp;{1}&nbsp;({5})</li>", new object[]{oCounterItem.Name, oCounterItem.Nums, strClassB, SiteDat.Relurl, Percent, PercentCount.ToString("p")});
				}
			}//End For
			strPan.Append("</ul>");
			return strPan.ToString();
		}//End Function

		//来源统计
		private string ReferStatusPan()
		{
			StringBuilder strPan = new StringBuilder("<ul>");
			SchemeData oSchemeData = new SchemeData();
			CounterList oCounterList = oSchemeData.GetCounter("Refer");
			int oMaxNum = oCounterList[0].Nums;
			if(oMaxNum == 0)
			{
				oMaxNum = 1;
			}
			foreach(CounterItem oCounterItem in oCounterList)
			{
				if(oCounterList.IndexOf(oCounterItem) != 0)
				{
					//计算比例
					int Percent = 300 * oCounterItem.Nums / oMaxNum;
					float PercentCount = (float)oCounterItem.Nums / (float)oSiteSet.NumView;
					string strClassB = oMaxNum.Equals(oCounterItem.Nums) ? " class=\"cvMax\"" : string.Empty;
					// The name is HTML encoded once, and that encoded value fills the icon path,
					// the alt text and the label.
					strPan.AppendFormat(
						"<li{2}><span><img src=\"{3}Client/Counter/bot_{0}.gif\" alt=\"{0}\" />&nbsp;{0}：</span><img src=\"{3}Client/CounterBar.gif\" height=\"13\" width=\"{4}\" />&nbsp;{1}&nbsp;({5})</li>", new object[]{SiteFun.HtmlEncode(oCounterItem.Name), oCounterItem.Nums, strClassB, SiteDat.Relurl, Percent, PercentCount.ToString("p")});
				}
			}//End For
			strPan.Append("</ul>");
			return strPan.ToString();
		}        //End Function

	}//End Class
}//End Namespace
