using System;
using System.Globalization;
using System.Net;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace Melleto.Core
{
    /// <summary>
    /// Parsers, encoders, filters and checks shared by all parts. None of them throws on null or
    /// empty input.
    /// </summary>
    public static class SiteFun {
        /// <summary>
        /// The summary split marker. The text before the first marker is the article's extract.
        /// </summary>
        private const string SumMark = "<!--more-->";
        private static readonly RNGCryptoServiceProvider _Random = new RNGCryptoServiceProvider();
        private const string RandomChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        #region Parse
        /// <summary>
        /// Null becomes an empty string; anything else is returned unchanged.
        /// </summary>
        public static string ParseStr(string sVal) {
            return sVal ?? string.Empty;
        }

        /// <summary>
        /// Empty, null or unparsable input gives 0. Negative numbers pass through.
        /// </summary>
        public static int ParseInt(string sVal) {
            int result;
            return int.TryParse(sVal, out result) ? result : 0;
        }

        /// <summary>
        /// Anything outside 0-255, as well as empty or unparsable input, gives 0.
        /// </summary>
        public static byte ParseBte(string sVal) {
            byte result;
            return byte.TryParse(sVal, out result) ? result : (byte)0;
        }

        /// <summary>
        /// "true" in any case, or "1", gives true; everything else, null included, gives false.
        /// </summary>
        public static bool ParseBol(string sVal) {
            if (string.IsNullOrEmpty(sVal))
                return false;
            sVal = sVal.Trim();
            return sVal == "1" || sVal.Equals("true", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Reads the XML-RPC form "yyyyMMddTHH:mm:ss", and otherwise any form DateTime.TryParse
        /// accepts in the current culture ("yyyy-MM-dd HH:mm:ss", "yyyy-M-d", DateTime.ToString()).
        /// Input that does not parse gives the current time.
        /// </summary>
        public static DateTime ParseDte(string sVal) {
            DateTime result;
            if (DateTime.TryParseExact(sVal, "yyyyMMdd'T'HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out result))
                return result;
            if (DateTime.TryParse(sVal, out result))
                return result;
            return DateTime.Now;
        }
        #endregion

        #region Encode
        /// <summary>
        /// Encodes &amp; &lt; &gt; " and ' only, so the result is valid in HTML attributes and in XML.
        /// </summary>
        public static string HtmlEncode(string sVal) {
            return HttpUtility.HtmlEncode(sVal) ?? string.Empty;
        }

        /// <summary>
        /// For plain-text comments: HtmlEncode, then every line break becomes &lt;br /&gt;.
        /// </summary>
        public static string HtmlEncodeFull(string sVal) {
            return Regex.Replace(HtmlEncode(sVal), "\r\n|\r|\n", "<br />");
        }

        public static string UrlEncode(string sVal) {
            return HttpUtility.UrlEncode(sVal) ?? string.Empty;
        }

        public static string UrlDecode(string sVal) {
            return HttpUtility.UrlDecode(sVal) ?? string.Empty;
        }

        /// <summary>
        /// iLen letters and digits from one shared cryptographic generator.
        /// </summary>
        public static string RandomStr(int iLen) {
            StringBuilder sb = new StringBuilder(iLen);
            byte[] one = new byte[1];
            while (sb.Length < iLen) {
                _Random.GetBytes(one);
                // Bytes from 248 up are skipped so that every character is equally likely.
                if (one[0] < 248)
                    sb.Append(RandomChars[one[0] % RandomChars.Length]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// SHA-256 of the UTF-8 bytes as 64 lower-case hex characters. The login cookie and the
        /// 64-character Password and Validate columns depend on that length.
        /// </summary>
        public static string SHAEncode(string sVal) {
            using (SHA256 sha = SHA256.Create()) {
                return ToHex(sha.ComputeHash(Encoding.UTF8.GetBytes(sVal ?? string.Empty)));
            }
        }

        /// <summary>
        /// Gravatar hash: MD5 of the trimmed, lower-cased address as 32 lower-case hex characters.
        /// </summary>
        public static string MD5Encode(string sVal) {
            using (MD5 md5 = MD5.Create()) {
                return ToHex(md5.ComputeHash(Encoding.UTF8.GetBytes((sVal ?? string.Empty).Trim().ToLowerInvariant())));
            }
        }

        private static string ToHex(byte[] aVal) {
            StringBuilder sb = new StringBuilder(aVal.Length * 2);
            foreach (byte b in aVal)
                sb.Append(b.ToString("x2"));
            return sb.ToString();
        }
        #endregion

        #region Filter
        /// <summary>
        /// Escapes text for an XML element or attribute and drops the characters XML 1.0 forbids.
        /// </summary>
        public static string FilterXml(string sVal) {
            if (string.IsNullOrEmpty(sVal))
                return string.Empty;
            return SecurityElement.Escape(Regex.Replace(sVal, "[\x00-\x08\x0B\x0C\x0E-\x1F\uFFFE\uFFFF]", ""));
        }

        /// <summary>
        /// An article body for an RSS description: the split marker is dropped and the HTML is
        /// escaped as XML text, as RSS readers expect.
        /// </summary>
        public static string FilterRss(string sVal) {
            return FilterXml(FilterLin(sVal));
        }

        /// <summary>
        /// Plain text of an HTML body: comments, scripts, styles and tags are dropped and runs of
        /// whitespace become one space. Entities are kept, so the text stays safe where it is
        /// written into a page unencoded.
        /// </summary>
        public static string FilterHtm(string sVal) {
            if (string.IsNullOrEmpty(sVal))
                return string.Empty;
            sVal = Regex.Replace(sVal, @"<!--.*?-->|<(script|style)\b.*?</\1\s*>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            sVal = Regex.Replace(sVal, "<[^>]*>", " ");
            return Regex.Replace(sVal, @"\s+", " ").Trim();
        }

        /// <summary>
        /// Drops script elements, on* event attributes and javascript: URLs from posted HTML. All
        /// other markup, the split marker included, is kept as it is.
        /// </summary>
        public static string FilterXss(string sVal) {
            if (string.IsNullOrEmpty(sVal))
                return string.Empty;
            sVal = Regex.Replace(sVal, @"<script\b.*?</script\s*>|<script\b[^>]*>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            sVal = Regex.Replace(sVal, @"(?<=<[^<>]*)\s+on\w+\s*=\s*(""[^""]*""|'[^']*'|[^\s>]*)", "", RegexOptions.IgnoreCase);
            return Regex.Replace(sVal, @"(href|src)\s*=\s*([""']?)\s*javascript:", "$1=$2#", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// The extract: the HTML before the first split marker, or empty when there is no marker.
        /// </summary>
        public static string FilterSum(string sVal) {
            if (string.IsNullOrEmpty(sVal))
                return string.Empty;
            int i = sVal.IndexOf(SumMark, StringComparison.OrdinalIgnoreCase);
            return i < 0 ? string.Empty : sVal.Substring(0, i);
        }

        /// <summary>
        /// Blogging clients send the split marker in looser forms ("&lt;!-- more --&gt;",
        /// "&lt;!--More Read on--&gt;"); each becomes the plain marker FilterSum looks for.
        /// </summary>
        public static string SwitchSum(string sVal) {
            if (string.IsNullOrEmpty(sVal))
                return string.Empty;
            return Regex.Replace(sVal, @"<!--\s*more\b.*?-->", SumMark, RegexOptions.Singleline | RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// The full body for display: the split marker is dropped.
        /// </summary>
        public static string FilterLin(string sVal) {
            if (string.IsNullOrEmpty(sVal))
                return string.Empty;
            return Regex.Replace(sVal, Regex.Escape(SumMark), "", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Keeps only letters, digits, "_" and "-" of a file name or extension, so ".jpg" gives "jpg".
        /// </summary>
        public static string FilterFile(string sVal) {
            if (string.IsNullOrEmpty(sVal))
                return string.Empty;
            return Regex.Replace(sVal, "[^A-Za-z0-9_-]", "");
        }

        /// <summary>
        /// A search keyword with control characters dropped, whitespace runs made single spaces
        /// and the ends trimmed.
        /// </summary>
        public static string FilterFind(string sVal) {
            if (string.IsNullOrEmpty(sVal))
                return string.Empty;
            sVal = Regex.Replace(sVal, @"\s+", " ");
            return Regex.Replace(sVal, @"\p{Cc}", "").Trim();
        }

        /// <summary>
        /// Cuts text to at most iLen characters and marks a cut with "...". A surrogate pair is
        /// never split.
        /// </summary>
        public static string BreakStr(string sVal, int iLen) {
            if (string.IsNullOrEmpty(sVal))
                return string.Empty;
            if (sVal.Length <= iLen)
                return sVal;
            if (iLen > 0 && char.IsHighSurrogate(sVal[iLen - 1]))
                iLen--;
            return sVal.Substring(0, iLen) + "...";
        }
        #endregion

        #region Check
        /// <summary>
        /// Empty is allowed (the ID stands in); otherwise 5 to 32 letters, digits, "_" or "-",
        /// starting with a letter, so a permalink can never be taken for an ID.
        /// </summary>
        public static bool CheckPath(string sVal) {
            return string.IsNullOrEmpty(sVal) || Regex.IsMatch(sVal, "^[A-Za-z][A-Za-z0-9_-]{4,31}$");
        }

        public static bool CheckMail(string sVal) {
            return !string.IsNullOrEmpty(sVal) && Regex.IsMatch(sVal, @"^[\w.%+-]+@[A-Za-z0-9-]+(\.[A-Za-z0-9-]+)+$");
        }

        /// <summary>
        /// An absolute http or https address with no whitespace or quotes.
        /// </summary>
        public static bool CheckLink(string sVal) {
            return !string.IsNullOrEmpty(sVal) && Regex.IsMatch(sVal, @"^https?://[^\s/?#<>""']+([/?#][^\s<>""']*)?$", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// A guest name: not blank, at most 50 characters, no markup or control characters.
        /// </summary>
        public static bool CheckName(string sVal) {
            return !string.IsNullOrWhiteSpace(sVal) && sVal.Length <= 50 && !Regex.IsMatch(sVal, @"[<>&""'\p{Cc}]");
        }

        /// <summary>
        /// A well-formed IPv4 or IPv6 address.
        /// </summary>
        public static bool CheckHost(string sVal) {
            IPAddress ip;
            return !string.IsNullOrEmpty(sVal) && IPAddress.TryParse(sVal, out ip);
        }

        /// <summary>
        /// False when the text contains a word of the filter, ignoring case. The filter's words are
        /// separated by line breaks, "|" or ",". Empty text or an empty filter passes.
        /// </summary>
        public static bool CheckPost(string sVal, string sFilter) {
            if (string.IsNullOrEmpty(sVal) || string.IsNullOrEmpty(sFilter))
                return true;
            foreach (string word in sFilter.Split(new char[] { '\r', '\n', '|', ',' }, StringSplitOptions.RemoveEmptyEntries)) {
                if (word.Trim().Length > 0 && sVal.IndexOf(word.Trim(), StringComparison.OrdinalIgnoreCase) >= 0)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// True when the extension equals one item of the comma-separated list, ignoring case.
        /// </summary>
        public static bool CheckFile(string sVal, string sList) {
            if (string.IsNullOrEmpty(sVal) || string.IsNullOrEmpty(sList))
                return false;
            foreach (string ext in sList.Split(',')) {
                if (ext.Trim().Equals(sVal, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A keyword, or one part of it, must hold at least one letter or digit; wildcards and
        /// punctuation alone would match everything.
        /// </summary>
        public static bool CheckFind(string sVal) {
            return !string.IsNullOrEmpty(sVal) && Regex.IsMatch(sVal, @"[\p{L}\p{N}]");
        }
        #endregion
    }
}
