/*
 * Holds the site's shared cached data and its cookies. Each cached property reads its entry from
 * SiteDat by key and, when that entry is null, loads it through the matching data class and stores
 * it back; assigning anything clears the entry. The article and comment lists take their sizes
 * from Scheme, so reading them can load Scheme too. The cookie methods share SiteDat.Cookie as a
 * name prefix and SiteDat.Domain and Relurl as scope. GetVisit supplies the client address used by
 * visit counting and sign-in.
 */
using System;
using System.Web;
using System.Collections;
using System.Collections.Specialized;

using Melleto.Core;
using Melleto.Data;

namespace Melleto.Web {

    public static class SiteLoad {

        /// <summary>
        /// The setter ignores the assigned value and only clears the cache entry, a pattern every
        /// property below repeats.
        /// </summary>
        public static SchemeItem Scheme {
            get {
                object objData = SiteDat.GetDat("Scheme");

                if (objData == null) {
                    objData = new SchemeData().GetSetup();
                    SiteDat.SetDat("Scheme", objData);
                }

                // The as-cast yields null rather than throwing if the entry holds some other type.
                return (objData as SchemeItem);
            }
            set { SiteDat.SetDat("Scheme", null); }
        }

        public static TicketList Ticket {
            get {
                object objData = SiteDat.GetDat("Ticket");

                if (objData == null) {
                    objData = new TicketData().SelectLabels();
                    SiteDat.SetDat("Ticket", objData);
                }

                return (objData as TicketList);
            }
            set { SiteDat.SetDat("Ticket", null); }
        }

        public static FellowList Fellow {
            get {
                object objData = SiteDat.GetDat("Fellow");

                if (objData == null) {
                    objData = new FellowData().SelectFellow();
                    SiteDat.SetDat("Fellow", objData);
                }

                return (objData as FellowList);
            }
            set { SiteDat.SetDat("Fellow", null); }
        }

        public static FolderList Folder {
            get {
                object objData = SiteDat.GetDat("Folder");

                if (objData == null) {
                    objData = new FolderData().SelectFolder();
                    SiteDat.SetDat("Folder", objData);
                }

                return (objData as FolderList);
            }
            set { SiteDat.SetDat("Folder", null); }
        }

        public static RecordList RecentArticle {
            get {
                object objData = SiteDat.GetDat("RecentArticle");

                if (objData == null) {
                    // Reading Scheme here may itself load the settings; RecentsPG gives the list
                    // size.
                    objData = new RecordData().RecentArticlePan(Scheme.RecentsPG);
                    SiteDat.SetDat("RecentArticle", objData);
                }

                return (objData as RecordList);
            }
            set { SiteDat.SetDat("RecentArticle", null); }
        }

        public static RecordList RecommArticle {
            get {
                object objData = SiteDat.GetDat("RecommArticle");

                if (objData == null) {
                    objData = new RecordData().RecommArticlePan(Scheme.RecommsPG);
                    SiteDat.SetDat("RecommArticle", objData);
                }

                return (objData as RecordList);
            }
            set { SiteDat.SetDat("RecommArticle", null); }
        }

        public static RemarkList RecentComment {
            get {
                object objData = SiteDat.GetDat("RecentComment");

                if (objData == null) {
                    objData = new RemarkData().RecentCommentPan(Scheme.RemarksPG);
                    SiteDat.SetDat("RecentComment", objData);
                }

                return (objData as RemarkList);
            }
            set { SiteDat.SetDat("RecentComment", null); }
        }

        public static SortedList Calendar {
            get {
                // The getter and setter both use the key "Calender", so assigning to Calendar
                // clears the same entry the getter fills.
                object objData = SiteDat.GetDat("Calender");

                if (objData == null) {
                    objData = new SchemeData().BindCalendar();
                    SiteDat.SetDat("Calender", objData);
                }

                return (objData as SortedList);
            }
            set { SiteDat.SetDat("Calender", null); }
        }

        /// <summary>
        /// Counts a visit at most once per address per 15 minutes. The _Init cookie remembers the
        /// address, and a request is counted only when that cookie is missing, expired or holds a
        /// different address.
        /// </summary>
        public static void SetVisit() {
            HttpRequest oReq = HttpContext.Current.Request;
            HttpCookie oIni = oReq.Cookies[SiteDat.Cookie + "_Init"];
            string strVisitor = GetVisit();

            if (oIni == null || oIni.Values["uIP"] != strVisitor) {

                oIni = new HttpCookie(SiteDat.Cookie + "_Init");
                oIni.Domain = SiteDat.Domain;
                oIni.Path = SiteDat.Relurl;
                oIni.Expires = DateTime.Now.AddMinutes(15);
                oIni.Values["uIP"] = strVisitor;
                HttpContext.Current.Response.Cookies.Set(oIni);

                string strAgent = oReq.UserAgent;
                Uri oReferral = oReq.UrlReferrer;
                // Only the referrer's host name is kept; it is empty when no referrer was sent.
                string strReferral = (oReferral != null) ? oReferral.Host : string.Empty;

                CounterSets oCounterSets = new CounterSets();
                // Each bucket is stored as text: the month as yyyyMM, the hour as two digits, and
                // the weekday as its DayOfWeek number, with Sunday as 0.
                oCounterSets.Month = DateTime.Now.ToString("yyyyMM");
                oCounterSets.Hour = DateTime.Now.ToString("HH");
                oCounterSets.Week = Convert.ToInt16(DateTime.Now.DayOfWeek).ToString();

                oCounterSets.OS = FunSTA.StatGetOS(strAgent);
                oCounterSets.Browser = FunSTA.StatGetBrowser(strAgent);
                oCounterSets.Bot = FunSTA.StatGetBot(strAgent);
                oCounterSets.Refer = FunSTA.StatGetRefer(strReferral);

                new SchemeData().SetCounter(oCounterSets);
            }
        }

        /// <summary>
        /// Rebuilds the signed-in author from the _User cookie. Without a usable cookie it returns
        /// an author with ID 0, and it sets Address on whatever is returned.
        /// </summary>
        public static AuthorItem GetAdmin() {
            AuthorItem oAuth = new AuthorItem();
            oAuth.ID = 0;
            oAuth.ValiDate = string.Empty;

            HttpCookie oCookie = HttpContext.Current.Request.Cookies[SiteDat.Cookie + "_User"];

            if (oCookie != null) {
                string strAuth = oCookie.Values.Get("uID");
                int intLen = string.IsNullOrEmpty(strAuth) ? 0 : strAuth.Length;

                // uID holds the first 14 characters of the 64-character ValiDate, then the ID
                // digits, then its last 50 characters, as SetAdmin writes it. More than 64
                // characters means at least one ID digit. For ID 123 the value is 67 long:
                // Substring(14, 3) gives "123" and Substring(17, 50) gives the tail.
                if (intLen > 64) {
                    oAuth.ID = SiteFun.ParseInt(strAuth.Substring(14, intLen - 64));
                    oAuth.ValiDate = strAuth.Substring(0, 14) + strAuth.Substring(14 + intLen - 64, 50);
                }

                // An ID that did not parse to a positive number, or a cookie of 64 characters or
                // fewer, skips the lookup.
                if (oAuth.ID > 0 && oAuth.ValiDate.Length == 64) {
                    // When the uDT stamp is more than 3 hours old, a new random hashed value is
                    // passed to SelectAuthor; otherwise an empty string is passed.
                    string strUserDT = (SiteFun.ParseDte(oCookie.Values.Get("uDT")).AddHours(3) < DateTime.Now) ? SiteFun.SHAEncode(SiteFun.RandomStr(4)) : string.Empty;

                    oAuth = new AuthorData().SelectAuthor(oAuth.ID, oAuth.ValiDate, strUserDT);
                    // The cookie is rewritten only in the stale case, which also restamps uDT with
                    // the current time.
                    if (oAuth.ID != 0 && !string.IsNullOrEmpty(strUserDT)) { SetAdmin(oAuth); }
                }
            }

            oAuth.Address = SiteLoad.GetVisit();
            return oAuth;
        }

        /// <summary>
        /// Writes the _User cookie in the uID layout that GetAdmin parses; ValiDate must be at
        /// least 64 characters or Substring throws. Without Conserve no expiry is set, so the
        /// browser keeps it only for the session.
        /// </summary>
        public static void SetAdmin(AuthorItem oAutItem) {
            HttpCookie oAuth = new HttpCookie(SiteDat.Cookie + "_User");
            oAuth.Domain = SiteDat.Domain;
            oAuth.Path = SiteDat.Relurl;
            if (oAutItem.Conserve) { oAuth.Expires = DateTime.Now.AddDays(15); }
            oAuth.Values.Add("uID", oAutItem.ValiDate.Substring(0, 14) + oAutItem.ID.ToString() + oAutItem.ValiDate.Substring(14, 50));
            oAuth.Values.Add("uDT", DateTime.Now.ToString());

            HttpContext.Current.Response.Cookies.Set(oAuth);
        }

        /// <summary>
        /// Signs out by passing the current ID to ExitIn (0 when no one is signed in), then
        /// re-sends the _User cookie with a past expiry so the browser drops it. Domain and Path
        /// are set to match the ones it was issued with.
        /// </summary>
        public static void OutAdmin() {
            AuthorData oAuthor = new AuthorData();
            AuthorItem oAuth = GetAdmin();
            oAuthor.ExitIn(oAuth.ID);

            HttpCookie oCookie = HttpContext.Current.Request.Cookies[SiteDat.Cookie + "_User"];
            if (oCookie != null) {
                oCookie.Domain = SiteDat.Domain;
                oCookie.Path = SiteDat.Relurl;
                oCookie.Expires = DateTime.Now.AddDays(-10);
                HttpContext.Current.Response.Cookies.Set(oCookie);
            }
        }

        public static string GetVisit() {
            string strVisitor = HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];

            // The forwarded address is taken only from a proxy on this machine; any other client
            // is known by its own address.
            if (!string.IsNullOrEmpty(strVisitor) && HttpContext.Current.Request.IsLocal) {
                strVisitor = strVisitor.Split(new char[] { ',' })[0].Trim();
            }
            else {
                strVisitor = HttpContext.Current.Request.UserHostAddress;
            }

            return strVisitor;
        }

        /// <summary>
        /// Remembers a commenter's name, mail and site for a year; each is URL-encoded on write and
        /// decoded by GetGuest.
        /// </summary>
        public static void SetGuest(string strName, string strMail, string strSite) {
            HttpCookie oPost = new HttpCookie(SiteDat.Cookie + "_Post");
            oPost.Domain = SiteDat.Domain;
            oPost.Path = SiteDat.Relurl;
            oPost.Expires = DateTime.Now.AddYears(1);
            oPost.Values.Add("uNA", SiteFun.UrlEncode(strName));
            oPost.Values.Add("uMA", SiteFun.UrlEncode(strMail));
            oPost.Values.Add("uSA", SiteFun.UrlEncode(strSite));
            HttpContext.Current.Response.Cookies.Set(oPost);
        }

        /// <summary>
        /// Returns the name, mail and site in that order, with empty strings when there is no
        /// cookie.
        /// </summary>
        public static string[] GetGuest() {
            HttpCookie oPost = HttpContext.Current.Request.Cookies[SiteDat.Cookie + "_Post"];
            string[] aGuest = new string[3] { string.Empty, string.Empty, string.Empty };

            if (oPost != null) {
                aGuest[0] = SiteFun.UrlDecode(oPost.Values.Get("uNA"));
                aGuest[1] = SiteFun.UrlDecode(oPost.Values.Get("uMA"));
                aGuest[2] = SiteFun.UrlDecode(oPost.Values.Get("uSA"));
            }

            return aGuest;
        }

        /// <summary>
        /// Adds the post number as key and sPost as value, then re-sends the cookie for a year.
        /// NameValueCollection.Add with an existing key appends a second value under it rather than
        /// replacing the first.
        /// </summary>
        public static void EditCookieSet(int iPost, string sPost) {
            HttpCookie oCookie = HttpContext.Current.Request.Cookies[SiteDat.Cookie + "_Edit"];

            if (oCookie == null) {
                oCookie = new HttpCookie(SiteDat.Cookie + "_Edit");
            }
            oCookie.Domain = SiteDat.Domain;
            oCookie.Path = SiteDat.Relurl;
            oCookie.Expires = DateTime.Now.AddYears(1);

            oCookie.Values.Add(iPost.ToString(), sPost);
            HttpContext.Current.Response.Cookies.Set(oCookie);
        }

        /// <summary>
        /// Returns the cookie's own value collection, or an empty one when the cookie is absent.
        /// </summary>
        public static NameValueCollection EditCookieGet() {
            NameValueCollection oColl = new NameValueCollection();
            HttpCookie oCookie = HttpContext.Current.Request.Cookies[SiteDat.Cookie + "_Edit"];

            if (oCookie != null) {
                oColl = oCookie.Values;
            }

            return oColl;
        }

        /// <summary>
        /// Adds the hash of the upper-cased code as a key. Once the cookie holds more than 5 codes
        /// it is emptied first, so it carries at most 6; upper-casing makes the later check ignore
        /// letter case.
        /// </summary>
        public static void CodeCookieSet(string sCode) {
            HttpCookie oCookie = HttpContext.Current.Request.Cookies[SiteDat.Cookie + "_Code"];

            if (oCookie == null) {
                oCookie = new HttpCookie(SiteDat.Cookie + "_Code");
            }

            oCookie.Domain = SiteDat.Domain;
            oCookie.Path = SiteDat.Relurl;
            oCookie.Expires = DateTime.Now.AddDays(1);

            if (oCookie.Values.Count > 5) { oCookie.Values.Clear(); }

            oCookie.Values.Add(SiteFun.SHAEncode(sCode.ToUpper()), "true");
            HttpContext.Current.Response.AppendCookie(oCookie);
        }

        /// <summary>
        /// Stores sCode as the whole _Lock value for a year, replacing any earlier value.
        /// </summary>
        public static void LockCookieSet(string sCode) {
            HttpCookie oCookie = HttpContext.Current.Request.Cookies[SiteDat.Cookie + "_Lock"];

            if (oCookie == null) {
                oCookie = new HttpCookie(SiteDat.Cookie + "_Lock");
            }

            oCookie.Domain = SiteDat.Domain;
            oCookie.Path = SiteDat.Relurl;
            oCookie.Expires = DateTime.Now.AddYears(1);
            oCookie.Value = sCode;
            HttpContext.Current.Response.Cookies.Set(oCookie);
        }

        /// <summary>
        /// Hashes the upper-cased code and looks it up the same way CodeCookieSet stored it. A
        /// matched code is removed from the cookie sent back, and a missing cookie or empty code
        /// returns false without touching the cookie.
        /// </summary>
        public static bool CodeCookieGet(string sCode) {
            bool bIsCode = false;
            HttpCookie oCookie = HttpContext.Current.Request.Cookies[SiteDat.Cookie + "_Code"];

            if (oCookie != null && !string.IsNullOrEmpty(sCode)) {
                sCode = SiteFun.SHAEncode(sCode.ToUpper());
                bIsCode = SiteFun.ParseBol(oCookie.Values.Get(sCode));
                oCookie.Domain = SiteDat.Domain;
                oCookie.Path = SiteDat.Relurl;
                oCookie.Expires = DateTime.Now.AddDays(1);
                oCookie.Values.Remove(sCode);
                HttpContext.Current.Response.AppendCookie(oCookie);
            }

            return bIsCode;
        }

    }
}
