using System;

using Melleto.Core;
using Melleto.Data;

namespace Melleto.Web.Adm {
    /// <summary>
    /// 修改文章: AdmArtnew's form, checks and result boxes, started from the stored article
    /// </summary>
    public class AdmArtmod : AdmArtnew {
        /// <summary>
        /// The article named by "idx" (the form) or the posted "naArtID" (the save), if this author
        /// may manage it.
        /// </summary>
        protected override RecordItem LoadArticle() {
            int intArtID = SiteFun.ParseInt(Request.Form.Count != 0 ? Request.Form["naArtID"] : Request.QueryString["idx"]);
            RecordItem oneArticle = new RecordData().AdminsArticle(intArtID, Author.ID);
            if (oneArticle.ID == 0) {
                Response.Write(string.Format("<div id=\"nErr\"><ul><li>{0}</li></ul><p><a href=\"javascript:$.BoxHide();\">{1}</a></p></div>", "文章不存在或你没有权限修改这篇文章", SiteDat.GetLan("CloseWin")));
                return null;
            }
            return oneArticle;
        }

        /// <summary>
        /// 附上经手人和时间, as the XML-RPC edit does, then updates the stored article.
        /// </summary>
        protected override int SaveArticle(RecordData objRecord, RecordItem oneArticle) {
            oneArticle.Correct = Author.UserName + "," + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            return objRecord.UpdateArticle(oneArticle);
        }
    }
}
