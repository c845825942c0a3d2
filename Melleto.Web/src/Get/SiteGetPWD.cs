/*
 * Answers an article access-code request: it writes the text GetPwdArticle returns for the ID and
 * code, or an Error: message when the ID is 0, the code is empty, or nothing comes back.
 */
using System.Web;

using Melleto.Core;
using Melleto.Data;

namespace Melleto.Web.Get {
	public class SiteGetPWD {
		public void OutWrite(int intAID, string strAWD) {
            HttpResponse objResponse = HttpContext.Current.Response;
            objResponse.ContentType = "text/html";
            
            string strMessage = string.Format("Error:{0}", SiteDat.GetLan("AccessCodeErr"));
            if (intAID != 0 && !string.IsNullOrEmpty(strAWD)) {
                string strArticle = new RecordData().GetPwdArticle(intAID, strAWD);
                strMessage = (string.IsNullOrEmpty(strArticle)) ? strMessage : strArticle;
            }
            objResponse.Write(strMessage);
		}
	}
}
