/*
 * Sets the current response's content type to text/css and writes no body.
 */
using System.Web;

namespace Melleto.Web.Get {
	public class SiteGetCSS {
		public void OutWrite() {
			HttpResponse Response =	HttpContext.Current.Response;

			Response.ContentType = "text/css";
		}
	}
}
