/*
 * Central static store for site settings and shared caches. Settings come from appSettings and the
 * SQLite connection string, read again on every access. Four dictionaries cache localized strings,
 * URL rewrite rules, arbitrary objects and parsed skin trees. The first two fill themselves lazily
 * from XML files under the site root when empty; the last two hold only what callers put in. Each
 * dictionary is locked on itself, since all requests share it.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Web;
using System.IO;
using Melleto.Core.TenParser;
using System.Xml;
using System.Text.RegularExpressions;

namespace Melleto.Core
{
    public static class SiteDat {
        public static string Cookie { 
            get { 
                // Each setting key must exist: a missing key makes the indexer return null and the
                // ToString call throw.
                return ConfigurationManager.AppSettings["SiteCookie"].ToString(); 
            } 
        }

        public static string Domain { 
            get { 
                return ConfigurationManager.AppSettings["SiteDomain"].ToString(); 
            } 
        }

        public static string Relurl { 
            get { 
                return ConfigurationManager.AppSettings["SiteRelurl"].ToString(); 
            } 
        }

        public static string Neturl { 
            get { 
                return ConfigurationManager.AppSettings["SiteNeturl"].ToString(); 
            } 
        }

        public static string Router {
            get {
                // Maps the relative site URL to a physical folder through the current request, so
                // it works only where HttpContext.Current is set. Theme, locale, log and rewrite
                // files are all found under it.
                return HttpContext.Current.Server.MapPath(Relurl);
            }
        }

        public static bool Showde {
            get {
                return SiteFun.ParseBol(ConfigurationManager.AppSettings["SiteShowde"].ToString());
            }
        }

        public static string SQLStr { 
            get { 
                return ConfigurationManager.ConnectionStrings["SQLite"].ToString(); 
            } 
        }

        #region Make And Get Lan Cache
        private static string _LanName = "zh-CN";
        private static readonly Dictionary<string, string> _LanCache = new Dictionary<string, string>(); 

        /// <summary>
        /// Setting a language empties the cache, so the next GetLan reloads from the new file. The
        /// caches are shared by all requests, so each is used under its own lock.
        /// </summary>
        public static string LanName { set { lock (_LanCache) { _LanName = value; _LanCache.Clear(); } } }

        /// <summary>
        /// Called only from GetLan while its lock is held. Reads every element named Add that has a
        /// non-empty Field and Value, and a later duplicate Field overwrites the earlier one. If
        /// the file for the chosen language does not exist, zh_CN.xml is used instead.
        /// </summary>
        private static void MntLan() {
            string dir = Path.Combine(Router, "Locale");
            string fileName = Path.Combine(dir, _LanName + ".xml");
            if (!File.Exists(fileName))
                fileName = Path.Combine(dir, "zh_CN.xml");
            using (XmlTextReader oReader = new XmlTextReader(fileName)) {
                string field = string.Empty, value = string.Empty;
                while (oReader.Read()) {
                    if (oReader.Name == "Add") {
                        field = oReader.GetAttribute("Field");
                        value = oReader.GetAttribute("Value");
                        if (!String.IsNullOrEmpty(field) && !String.IsNullOrEmpty(value)) {
                            _LanCache[field] = value;
                        }
                    }
                    field = string.Empty;
                    value = string.Empty;
                }
            }
        }

        public static string GetLan(string sVal) {
            string strReturn = string.Empty;
            lock (_LanCache) {
                // A file with no usable entries leaves the cache empty, so the file is read again
                // on every call.
                if (_LanCache.Count == 0)
                    MntLan();
                // An unknown key comes back as itself, so a missing translation shows the key; a
                // null or empty key gives an empty string.
                if (!string.IsNullOrEmpty(sVal) && !_LanCache.TryGetValue(sVal, out strReturn)) {
                    strReturn = sVal;
                }
            }
            return strReturn;
        }
        #endregion

        #region Make And Get Url Cache
        private static readonly Dictionary<string, string> _UrlCache = new Dictionary<string, string>(); 

        private static void MntUrl() {
            string filename = Path.Combine(Router, "Rewrite.xml");
            using (XmlTextReader oReader = new XmlTextReader(filename)) {
                string look = string.Empty, send = string.Empty;
                while (oReader.Read()) {
                    if (oReader.Name == "Rule") {
                        look = oReader.GetAttribute("Look");
                        send = oReader.GetAttribute("Send");
                        if (!String.IsNullOrEmpty(look) && !String.IsNullOrEmpty(send)) {
                            // Both sides are prefixed with Relurl, and Look is used as a regex.
                            // With Relurl "/", Look post/(\d+) and Send post.aspx?id=$1, the path
                            // /post/12 becomes /post.aspx?id=12.
                            look = String.Format("{0}{1}", Relurl, look);
                            send = String.Format("{0}{1}", Relurl, send);
                            _UrlCache[look] = send;
                        }
                    }
                    look = string.Empty;
                    send = string.Empty;
                }
            }
        }

        /// <summary>
        /// Empties the rule cache, so the next GetUrl rereads Rewrite.xml.
        /// </summary>
        public static void SetUrl() {
            lock (_UrlCache) { _UrlCache.Clear(); }
        }

        public static string GetUrl(string strVal) {
            if (!string.IsNullOrEmpty(strVal)) {
                lock (_UrlCache) {
                    if (_UrlCache.Count == 0)
                        MntUrl();
                    foreach (KeyValuePair<string, string> kvp in _UrlCache) {
                        // Patterns are unanchored and matched case-insensitively. The first rule
                        // the enumeration meets that matches is applied, and an empty return means
                        // no rule matched.
                        if (Regex.IsMatch(strVal, kvp.Key,RegexOptions.IgnoreCase)) {
                            return Regex.Replace(strVal, kvp.Key, kvp.Value,RegexOptions.IgnoreCase);
                        }
                    }
                }
            }
            return string.Empty;
        }
        #endregion

        #region Make And Get Dat Cache
        private static readonly Dictionary<string, object> _DatCache = new Dictionary<string, object>();

        public static void SetDat(string sVal, object oVal) {
            // A null key throws ArgumentNullException from the dictionary; an existing key is
            // overwritten.
            lock (_DatCache) { _DatCache[sVal] = oVal; }
        }

        public static object GetDat(string sVal) {
            if (!string.IsNullOrEmpty(sVal)) {
                object result;
                lock (_DatCache) {
                    if (!_DatCache.TryGetValue(sVal, out result))
                        result = null;
                }
                return result;
            }
            return null;
        }
        #endregion

        #region Make And Get Ten Cache
        /// <summary>
        /// Parsed skin trees keyed by a caller-chosen name. DelTen drops them all, so later lookups
        /// return null until SetTen refills them.
        /// </summary>
        private static readonly Dictionary<string, SkinTree<SkinNode>> _TenCache = new Dictionary<string, SkinTree<SkinNode>>();
        public static void SetTen(string strVal, SkinTree<SkinNode> oTree) {
            lock (_TenCache) { _TenCache[strVal] = oTree; }
        }
        public static SkinTree<SkinNode> GetTen(string strVal) {
            SkinTree<SkinNode> result;
            lock (_TenCache) {
                if (!_TenCache.TryGetValue(strVal, out result))
                    result = null;
            }
            return result;
        }
        public static void DelTen() {
            lock (_TenCache) { _TenCache.Clear(); }
        }
        #endregion
    }
}
