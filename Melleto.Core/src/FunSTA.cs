/*
 * Classifies a user-agent string into an operating system, browser or bot label, and a referrer
 * string into a search-site label. Each static method tests substrings with case-sensitive
 * Contains in a fixed order, and returns the label of the first match or "Other" when none hits.
 * Because agents usually carry several tokens, the order of the tests decides the result. No
 * method reads shared state.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Linq;

namespace Melleto.Core
{
    public sealed class FunSTA
    {
        private static readonly FunSTA Instance = new FunSTA();
        /// <summary>
        /// The private constructor keeps other code from creating instances, so Instance is the
        /// only one.
        /// </summary>
        private FunSTA()
        {
        }

        /// <summary>
        /// Function get agent OS
        /// </summary>

        public static string StatGetOS(string strVal)
        {
            // Null and empty agents both give "Other" before any substring test runs.
            if (string.IsNullOrEmpty(strVal))
            {
                return "Other";
            }

            // Tested first, so an agent containing "Win" returns "Windows" even if it also names
            // Mac or Linux.
            if (strVal.Contains("Win"))
            {
                return "Windows";
            }

            // An agent with "Safari" counts as Mac unless it names Linux (Linux and Android
            // browsers carry the Safari token too).
            if (strVal.Contains("Mac") || (strVal.Contains("Safari") && !strVal.Contains("Linux")))
            {
                return "Mac";
            }

            // Konqueror counts as Linux only if the Windows and Mac tests failed first.
            if (strVal.Contains("Linux") || strVal.Contains("Konqueror"))
            {
                return "Linux";
            }

            if (strVal.Contains("BSD"))
            {
                return "BSD";
            }

            if (strVal.Contains("BeOS"))
            {
                return "BeOS";
            }
            return "Other";
        }
        /// <summary>
        /// Function get agent Browser
        /// </summary>

        public static string StatGetBrowser(string strVal)
        {
            if (string.IsNullOrEmpty(strVal))
            {
                return "Other";
            }

            // Checked before MSIE, so an agent containing both "MyIE" and "MSIE" returns
            // "Maxthon".
            if (strVal.Contains("MAXTHON") || strVal.Contains("MyIE"))
            {
                return "Maxthon";
            }

            if (strVal.Contains("MSIE"))
            {
                return "MSIE";
            }

            if (strVal.Contains("Firefox"))
            {
                return "Firefox";
            }

            if (strVal.Contains("Konqueror"))
            {
                return "Konqueror";
            }

            if (strVal.Contains("Netscape"))
            {
                return "Netscape";
            }

            // Tested before Mozilla, so an agent with both tokens returns "Safari". One with
            // Mozilla and Opera returns "Mozilla", since Opera is tested last.
            if (strVal.Contains("Safari"))
            {
                return "Safari";
            }

            if (strVal.Contains("Mozilla"))
            {
                return "Mozilla";
            }

            if (strVal.Contains("Opera"))
            {
                return "Opera";
            }

            return "Other";
        }
        /// <summary>
        /// Function get agent Bot
        /// </summary>

        public static string StatGetBot(string strVal)
        {
            if (string.IsNullOrEmpty(strVal))
            {
                return "Other";
            }

            if (strVal.Contains("Googlebot"))
            {
                return "Google";
            }

            if (strVal.Contains("Baiduspider"))
            {
                return "Baidu";
            }

            if (strVal.Contains("Yahoo"))
            {
                return "Yahoo";
            }

            if (strVal.Contains("msnbot"))
            {
                return "MSN";
            }

            // Contains is case-sensitive, so "alexa" and "aol" match only lowercase text, and an
            // agent with "Alexa" gives "Other".
            if (strVal.Contains("alexa"))
            {
                return "Alexa";
            }

            if (strVal.Contains("aol"))
            {
                return "AOL";
            }

            return "Other";
        }
        /// <summary>
        /// Function get refer 
        /// </summary>

        public static string StatGetRefer(string strVal)
        {
            // Here null and empty differ: null gives "Other", while an empty referrer gives
            // "Input".
            if (strVal == null)
            {
                return "Other";
            }

            if (strVal.Length == 0)
            {
                return "Input";
            }

            // Substrings match anywhere, so a referrer that only mentions "google.com" in its
            // query also returns "Google".
            if (strVal.Contains("google.com") || strVal.Contains("google.cn"))
            {
                return "Google";
            }

            if (strVal.Contains("baidu.com"))
            {
                return "Baidu";
            }

            if (strVal.Contains("yahoo.com") || strVal.Contains("yahoo.com.cn"))
            {
                return "Yahoo";
            }

            if (strVal.Contains("msn.com") || strVal.Contains("live.com"))
            {
                return "MSN";
            }

            if (strVal.Contains("alexa.com"))
            {
                return "Alexa";
            }

            if (strVal.Contains("aol.com"))
            {
                return "AOL";
            }

            return "Other";
        }

    }

}
