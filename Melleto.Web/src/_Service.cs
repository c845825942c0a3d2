/*
 * Routes each request to one page class chosen by the act query value, clearing any buffered
 * output first and ending the response after. An act with no matching case, including a missing
 * one, gets status 403. Valicode draws a fresh random code, returns it as a PNG and records its
 * hash in the _Code cookie through SiteLoad.CodeCookieSet, which CodeCookieGet later checks.
 */
using System.Web;

namespace Melleto.Web {
    public class _Service : IHttpHandler {

        public void ProcessRequest(HttpContext context) {
            HttpRequest objRequest = context.Request;
            HttpResponse objResponse = context.Response;

            objResponse.Clear();

            // Values match case-sensitively; a missing act is null and falls to default.
            switch (objRequest.QueryString["act"]) {

                // ---------------------------一般处理--------------------------//

                case "XMLRPC": new Get.SiteGetRPC().OutWrite(objRequest.InputStream); break;
                case "GetRSD": new Get.SiteGetRSD().OutWrite(); break;
                case "GetWLW": new Get.SiteGetWLW().OutWrite(); break;

                case "GetJSA": new Get.SiteGetJSA().OutWrite(); break;
                case "GetCSS": new Get.SiteGetCSS().OutWrite(); break;

                case "SetATT": new Set.SiteSetATT().OutWrite(objRequest.Files["NewFile"]); break;
                case "GetATT": new Get.SiteGetATT().OutWrite(Core.SiteFun.ParseBte(objRequest.QueryString["nat"]), Core.SiteFun.ParseInt(objRequest.QueryString["idx"])); break;
                // The posted search becomes a stored search whose ID forms the redirect path: ID 7
                // goes to Search/Idx_7.aspx under Relurl.
                case "Search": int intSearchID = new Get.SiteGetSRH(objRequest.Form).OutResult;
                    objResponse.Redirect(Core.SiteDat.Relurl + "Search/Idx_" + intSearchID.ToString() + ".aspx"); break;

                case "Feedrss": new Get.SiteGetRSS().OutWrite(Core.SiteFun.ParseStr(objRequest.QueryString["var"])); break;
                case "Commrss": new Get.SiteComCRS().OutWrite(Core.SiteFun.ParseStr(objRequest.QueryString["var"])); break;
                case "CommPost": new Set.SiteSetREM().OutWrite(); break;
                case "CommList": new Set.SiteGetCML().OutWrite(); break;
                case "CommView": new Set.SiteGetCMV().OutWrite(); break;
                case "EnatView": new Get.SiteGetPWD().OutWrite(Core.SiteFun.ParseInt(objRequest.QueryString["aid"]), Core.SiteFun.ParseStr(objRequest.QueryString["awd"])); break;
                case "Valicode": {
                        // Caching is turned off because every request draws a new code.
                        objResponse.Cache.SetCacheability(HttpCacheability.NoCache);
                        objResponse.Cache.SetNoStore();
                        objResponse.ContentType = "image/png";

                        string strCode = Core.SiteFun.RandomStr(4);
                        // The code is recorded in the cookie before the image is written; only its
                        // hash is stored there.
                        SiteLoad.CodeCookieSet(strCode);

                        objResponse.BinaryWrite(new Core.FunIMG().Make(strCode));
                    } break;

                case "GetTrackback": new Set.SiteSetTCK().OutWrite(); break;

                // -----------------------------状态--------------------------//

                default: objResponse.StatusCode = 403; break;
            }

            objResponse.End();
        }

        /// <summary>
        /// False makes ASP.NET create a new handler for each request instead of reusing this one.
        /// </summary>
        public bool IsReusable { get { return false; } }

    }
}
