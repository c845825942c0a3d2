/*
 * Sends and checks trackback pings over HTTP, and builds and reads the small XML reply that
 * carries an error code and a message. NoticePost returns either the remote reply text or an error
 * reply built by NoticeText. NoticeInfo pulls the code and message back out of such text. Network
 * failures are swallowed rather than thrown, so callers see them only through the returned value.
 */
using System;
using System.Net;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;

namespace Melleto.Core
{
    public class FunTBS {
        /// <summary>
        /// True only when a GET of the URL returns a non-empty body; a WebException gives false.
        /// </summary>
        public bool NoticeLook(string strUrl) {
            string retVal = string.Empty;
            try {
                using (WebClient mClient = new WebClient()) {
                    retVal = mClient.DownloadString(strUrl);
                }
            } catch (WebException) {
            }
            return !String.IsNullOrEmpty(retVal);
        }

        public string NoticePost(string strUrl, string strDat) {
            // Starts as an error reply with code 1 and is replaced only by the body of a 200 OK
            // response, so any other outcome returns this default.
            string result = NoticeText(1, SiteDat.GetLan("TbPostError"));
            WebRequest objRequest = WebRequest.Create(new Uri(strUrl));
            HttpWebRequest mRequest = objRequest as HttpWebRequest;
            // A URI scheme other than http or https gives a request of another type, and the error
            // reply is returned without sending anything.
            if (mRequest == null)
                return result;
            mRequest.UserAgent = "Melleto";
            mRequest.Timeout = 6000;
            // ContentLength must be the UTF-8 byte count, not the character count, since non-ASCII
            // data takes several bytes per character.
            byte[] bytParam = Encoding.GetEncoding("UTF-8").GetBytes(strDat);
            mRequest.Method = "POST";
            mRequest.ContentLength = bytParam.Length;
            mRequest.ContentType = "application/x-www-form-urlencoded";
            mRequest.KeepAlive = false;
            // A refused connection, a time-out or an error status throws WebException.
            try {
                using (Stream objStream = mRequest.GetRequestStream()) {
                    objStream.Write(bytParam, 0, bytParam.Length);
                }
                using (HttpWebResponse mResponse = (HttpWebResponse)mRequest.GetResponse()) {
                    if (mResponse.StatusCode == HttpStatusCode.OK) {
                        using (StreamReader objReader = new StreamReader(mResponse.GetResponseStream())) {
                            result = objReader.ReadToEnd();
                        }
                    }
                }
            } catch (WebException) {
            }
            return result;
        }

        public string NoticeText(int intVal, string strVal) {
            // The message joins the localized Trackback label, the localized colon mark and
            // strVal, which is inserted as given.
            return string.Format(
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + 
                "<response>" + 
                "<error>{0}</error>" +
                "<message>{1}{2}{3}</message>" +
                "</response>",
                intVal, SiteDat.GetLan("Trackback"), SiteDat.GetLan("MarksColon"),strVal);
        }

        /// <summary>
        /// Empty input, or input without an &lt;error&gt;, leaves bReturn true and sReturn empty.
        /// The &lt;message&gt; after the error is optional, and it cannot hold "&lt;" or "&gt;".
        /// </summary>
        public void NoticeInfo(string strVal, out bool bReturn, out string sReturn) {
            bReturn = true;
            sReturn = string.Empty;
            if (!String.IsNullOrEmpty(strVal)) {
                MatchCollection oMC = Regex.Matches(strVal, "<error>(\\d+)<\\/error>\\s*(?:<message>([^<>]*)<\\/message>)?", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                if (oMC.Count > 0) {
                    bReturn = SiteFun.ParseBol(oMC[0].Groups[1].Value);
                    sReturn = SiteFun.ParseStr(oMC[0].Groups[2].Value);
                }
            }
        }
    }
}
