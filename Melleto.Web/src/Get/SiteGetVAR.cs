/*
 * Writes a JavaScript snippet defining SitePath from Relurl and a PubLAN object with two localized
 * strings for client scripts.
 */
namespace Melleto.Web.Get {
    public class SiteGetVAR {
        public void OutWrite() {
            var rsp = System.Web.HttpContext.Current.Response;
            rsp.ContentType = "text/javascript";
            rsp.Write(string.Format("var SitePath=\"{0}\";", Core.SiteDat.Relurl));
            rsp.Write("var PubLAN={");
            rsp.Write(string.Format("mvClickViewAll:\"{0}\",", Core.SiteDat.GetLan("ClickViewAll")));
            rsp.Write(string.Format("mcPostComment:\"{0}\"", Core.SiteDat.GetLan("PostCommSending")));
            rsp.Write("};");
        }
    }
}
