/*
 * Renders the admin summary panel as an HTML fragment: site information with the running and
 * latest versions, upgrade links for managers, cache and status action links, and then server
 * facts. OutWrite calls CheckAuthor first, then the two version helpers, and writes each row in
 * order to the response inherited from the base class. GetMelletoLastVersion reads a remote text
 * file and turns any failure into a fixed text. OutWrite compares against that text to choose
 * between the manual and automatic upgrade links. GetCurrentTrustLevel probes hosting permissions
 * from highest to lowest.
 */
namespace Melleto.Web.Adm
{
	using System;
	using System.Web;
	using System.Reflection;
	using System.Security.Permissions;
	using System.Diagnostics;
	using System.Net;
	using System.IO;
	using Melleto.Core;
	using Melleto.Data;
	
	/// <summary>网站管理：概要</summary>
	public  class AdmIdxman : _AdmBase
	{
		/// <summary>载入模版</summary>
		public void OutWrite()
		{
			// Runs before the remote version lookup and before any output is written.
			CheckAuthor();

			string oCurVersion = GetMelletoCurVersion();
			// Fetched over HTTP on each render; failures do not throw here but come back as the
			// fixed text that the grade check below compares against.
			string oLastVersion = GetMelletoLastVersion();
			
			Response.Write("<div id=\"AdmIdxman\">");
			Response.Write("<h4>");
			Response.Write(SiteDat.GetLan("SiteInfo"));
			Response.Write("</h4><ul>");
			Response.Write("<li><span>系统" + SiteDat.GetLan("Version") + SiteDat.GetLan("MarksColon") + "</span>" + oCurVersion + "</li>");
			// The latest version comes from a remote response, so it is HTML encoded before it is
			// written.
			Response.Write("<li><span>最新版本：</span><b id=\"CurVersion\">" + SiteFun.HtmlEncode(oLastVersion) + "</b>");
			// Only Managers see upgrade links.
			if (this.Author.Grade >= AdmEumGrad.Manager)
			{
				// This string is the exact failure value GetMelletoLastVersion returns, so the two
				// must stay the same.
				if (oLastVersion == "升级服务器错误")
				{
					Response.Write("&nbsp;&nbsp;<a href=\"" + SiteDat.Relurl + "Control.ashx?act=Automat&exe=Hand\">手动升级</a>");
				}
				else if (Version.TryParse(oLastVersion, out Version oLast) && oLast > new Version(oCurVersion))
				{
					Response.Write("&nbsp;&nbsp;<a href=\"" + SiteDat.Relurl + "Control.ashx?act=Automat\">自动更新</a>");
				}
			}	
			// In the format, {1}{0} puts the label before the colon text; the three links call the
			// page script with 0, 1 and a choice of 1 to 3, followed by an empty p with id caInfo.
			Response.Write(string.Format("</li><li><span>{1}{0}</span><a href=\"javascript:$.Run(0,1,1);\">{2}</a>&nbsp;&nbsp;&nbsp;|&nbsp;&nbsp;&nbsp;<a href=\"javascript:$.Run(0,1,2);\">{3}</a>&nbsp;&nbsp;&nbsp;|&nbsp;&nbsp;&nbsp;<a href=\"javascript:$.Run(0,1,3);\">{4}</a><p id=\"caInfo\" class=\"err\"></p></li>",
			    new object[]{ SiteDat.GetLan("MarksColon"), SiteDat.GetLan("ReferCaches"), SiteDat.GetLan("ReferCaches1"), SiteDat.GetLan("ReferCaches2"), SiteDat.GetLan("ReferCaches3")}));
			
			// Same layout for the four status actions, which pass 0, 2 and a choice of 1 to 4,
			// followed by an empty p with id stInfo.
			Response.Write(string.Format("<li><span>{1}{0}</span><a href=\"javascript:$.Run(0,2,1);\">{2}</a>&nbsp;&nbsp;&nbsp;|&nbsp;&nbsp;&nbsp;<a href=\"javascript:$.Run(0,2,2);\">{3}</a>&nbsp;&nbsp;&nbsp;|&nbsp;&nbsp;&nbsp;<a href=\"javascript:$.Run(0,2,3);\">{4}</a>&nbsp;&nbsp;&nbsp;|&nbsp;&nbsp;&nbsp;<a href=\"javascript:$.Run(0,2,4);\">{5}</a><p id=\"stInfo\" class=\"err\"></p></li>",
			    new object[]{ SiteDat.GetLan("MarksColon"), SiteDat.GetLan("ReferStatus"), SiteDat.GetLan("ReferStatus1"), SiteDat.GetLan("ReferStatus2"), SiteDat.GetLan("ReferStatus3"), SiteDat.GetLan("ReferStatus4") }));
			
			Response.Write("</ul><h4>");
			Response.Write(SiteDat.GetLan("ServerInfo"));
			Response.Write("</h4><ul>");
			Response.Write("<li><span>" + SiteDat.GetLan("ServerTime") + SiteDat.GetLan("MarksColon") + "</span>" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "</li>");
			Response.Write(string.Format("<li><span>{0}{1}</span>{2}</li>", SiteDat.GetLan("ServerName"), SiteDat.GetLan("MarksColon"), HttpContext.Current.Server.MachineName));
			Response.Write(string.Format("<li><span>{0}{1}</span>{2}</li>", SiteDat.GetLan("ServerOS"), SiteDat.GetLan("MarksColon"), Environment.OSVersion.ToString()));
			Response.Write(string.Format("<li><span>IIS {0}{1}</span>{2}</li>", SiteDat.GetLan("Version"), SiteDat.GetLan("MarksColon"), HttpContext.Current.Request.ServerVariables["Server_SoftWare"].ToString()));
			Response.Write(string.Format("<li><span>.NET Framework {0}{1}</span>{2}</li>", SiteDat.GetLan("Version"), SiteDat.GetLan("MarksColon"), Environment.Version.ToString()));
			Response.Write(string.Format("<li><span>{2} {0}</span>{1}</li>", SiteDat.GetLan("MarksColon"), GetCurrentTrustLevel(), SiteDat.GetLan("TrustLevel")));

			// TickCount counts milliseconds since the system started and turns negative once it
			// wraps; masking with Int32.MaxValue clears the sign bit, so FromMilliseconds always
			// gets a non-negative value.
			TimeSpan SystemRunTime = TimeSpan.FromMilliseconds(Environment.TickCount & Int32.MaxValue);
			Response.Write(string.Format("<li><span>{0}{1}</span>{2} {3} {4} {5} {6} {7}</li>", SiteDat.GetLan("StartRunTime"), SiteDat.GetLan("MarksColon"), SystemRunTime.Days, SiteDat.GetLan("Days"), SystemRunTime.Hours, SiteDat.GetLan("Hours"), SystemRunTime.Minutes, SiteDat.GetLan("Minutes")));
			// The value is in KB.
			long myWorkingSet = Process.GetCurrentProcess().WorkingSet64/1024;
			// Kilobytes are divided by 1024.0 into megabytes with two decimals: a 52,428,800-byte
			// working set gives 51200 KB and prints 50.00 M.
			Response.Write(string.Format("<li><span>{0}{1}</span>{2}</li>", "程序内存占用", SiteDat.GetLan("MarksColon"), ((myWorkingSet/1024.0).ToString("0.00") + " M")));
			Response.Write(string.Format("<li><span>{0}{1}</span>{2}</li>", SiteDat.GetLan("SitePhysicalPath"), SiteDat.GetLan("MarksColon"), HttpContext.Current.Request.PhysicalApplicationPath));
			Response.Write("</ul>");
			Response.Write("</div>");
		}//End Sub
		
		//权限等级
		private string GetCurrentTrustLevel()
		{
			// Stays None if every demand below fails, and the switch maps None to its default
			// text.
			AspNetHostingPermissionLevel oLevel = AspNetHostingPermissionLevel.None;
			// Levels are tried from most to least permissive, so the first demand that succeeds
			// gives the highest level the application holds.
			foreach (AspNetHostingPermissionLevel TLevel in new AspNetHostingPermissionLevel[] {AspNetHostingPermissionLevel.Unrestricted, AspNetHostingPermissionLevel.High, AspNetHostingPermissionLevel.Medium, AspNetHostingPermissionLevel.Low, AspNetHostingPermissionLevel.Minimal})
			{
				try
				{
					new AspNetHostingPermission(TLevel).Demand();
				}
				catch(System.Security.SecurityException)
				{
					// A refused demand moves on to the next lower level.
					continue;
				}
				oLevel = TLevel;
				break;
			}
			switch (oLevel)
			{
				case AspNetHostingPermissionLevel.Minimal:
				  return "最小权限 - Minimal Trust";
				case AspNetHostingPermissionLevel.Low:
				  return "低权限 - Low Trust";
				case AspNetHostingPermissionLevel.Medium:
				  return "中等权限 - Medium Trust";
				case AspNetHostingPermissionLevel.High:
				  return "高权限 - High Trust";
				case AspNetHostingPermissionLevel.Unrestricted:
				  return "全部权限 - Full Trust";
				default:
				  return "无权限 - None";

			}
		}//End Function

		//官方版本
		private string GetMelletoLastVersion()
		{
			// Starts as the failure text that OutWrite checks for; any exception during the
			// request or the read is swallowed and leaves this value in place.
			string strResp = "升级服务器错误";
			try
			{
				WebRequest request = WebRequest.Create("http://www.melleto.example/_MelletoAutomat/VersionList.txt");
				using (WebResponse response = request.GetResponse())
				using (StreamReader sReader = new StreamReader(response.GetResponseStream()))
				{
					strResp = sReader.ReadToEnd();
				}
				if (!String.IsNullOrEmpty(strResp))
				{
					// Only the first tab-separated field is kept as the version, so a body of 2.0,
					// a tab and some notes yields 2.0.
					strResp = strResp.Split('\t')[0];
				}
				else
				{
					// An empty body gets a different text, which OutWrite neither matches as the
					// failure text nor parses as a version, so no upgrade link appears.
					strResp = "暂时没有更新版本";
				}
			}
			catch
			{
            }
			return strResp;
		}//End Function

		//当前版本
		private string GetMelletoCurVersion()
		{
			Assembly assembly = Assembly.GetExecutingAssembly();
			// Uses the version of the assembly holding this code, in the four-part form that new
			// Version in OutWrite parses back.
			return assembly.GetName().Version.ToString();
		}//End Function

	}//End Class
}//End Namespace
