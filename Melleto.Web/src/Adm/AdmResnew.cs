/*
 * Saves a reply posted from the admin panel and answers with its ID and publish time joined by a
 * double bar. It runs only when the base class reports a nonzero author ID; otherwise nothing is
 * written.
 */
namespace Melleto.Web.Adm
{
    using System;
    using System.Web;
    using Melleto.Core;
    using Melleto.Data;
    
    /// <summary>新建回复</summary>
    public class AdmResnew : _AdmBase
    {
		/// <summary>载入模版</summary>
		public void OutWrite()
		{
			if (this.Author.ID != 0)
			{
				//保存并返回回复结果
				ResumeItem oResumeItem = new ResumeItem();
				// Starts as the posted idx value; a successful insert below replaces it with the
				// ID that InsertRestore returns.
				oResumeItem.ID = SiteFun.ParseInt(this.Request.Form["idx"]);
				oResumeItem.Author = SiteLoad.GetAdmin();
				oResumeItem.Publish = DateTime.Now;
				oResumeItem.Content = SiteFun.FilterXss(this.Request.Form["dat"]);
				oResumeItem.Grabble = SiteFun.FilterHtm(oResumeItem.Content);
				// Empty editor output such as "<p></p>" or "<p>&nbsp;</p>" counts as no reply.
				if (!string.IsNullOrEmpty(oResumeItem.Content) && !oResumeItem.Content.Equals("<p></p>", StringComparison.OrdinalIgnoreCase) && !oResumeItem.Content.Equals("<p>&nbsp;</p>", StringComparison.OrdinalIgnoreCase))
				{
					// A Grabble longer than 101 characters is cut to its first 100, so 150
					// characters become 100, while 101 or fewer are kept whole.
					oResumeItem.Grabble = oResumeItem.Grabble.Length > 101 ? oResumeItem.Grabble.Substring(0, 100) : oResumeItem.Grabble;
					oResumeItem.ID = new RecordData().InsertRestore(oResumeItem);
				}
				// Only a positive ID produces output, with the time formatted by the scheme's
				// FormatsDT.
				if (oResumeItem.ID > 0)
				{
					this.Response.Write(
						string.Format("{0}||{1}", oResumeItem.ID, oResumeItem.Publish.ToString(SiteLoad.Scheme.FormatsDT))
						);
				}
            }
        }

    }
}
