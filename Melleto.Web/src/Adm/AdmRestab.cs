/*
 * Lists the current author's deleted records that can be restored, writing them straight into the
 * response as an HTML list. Nothing is written unless the inherited Author has a non-zero ID.
 */
using System;
using System.Web;
using Melleto.Data;
using Melleto.Core;

namespace Melleto.Web.Adm
{
    /// <summary>
    /// 用于返回“还原”列表
    /// </summary>
    public class AdmRestab : _AdmBase
    {
        /// <summary>
        /// 用来往浏览器中写入一些信息
        /// </summary>
        public void OutWrite()
        {
            if (Author.ID != 0)
            {
                Response.Write("<ul>");
                RecordData oRecordData = new RecordData();
                ResumeList oRestLst = oRecordData.SelectRestore(Author.ID);

                foreach (ResumeItem i in oRestLst)
                {
                    // Each record becomes an item whose ID is used both in the click handler
                    // argument and in the "idx_" div id. The publish date goes in the h6 heading,
                    // using the scheme's date format, and is followed by the Grabble text and then
                    // the content div.
                    Response.Write(String.Format("<li onclick=\"Item_OnClick({3})\" onmouseover=\"Item_OnMoOve(this)\" onmouseout=\"Item_OnMoOut(this)\"><h6>{1}</h6>{0}<div id=\"idx_{3}\">{2}</div></li>",
                        i.Grabble, i.Publish.ToString(SiteLoad.Scheme.FormatsDT), i.Content, i.ID));
                }
                Response.Write("</ul>");
            }
        }
    }
}
