/*
 * Tests the static helpers of SiteFun, the pager FunMPG, the citation parser FunUBB, the visitor
 * classifier FunSTA and the XML reader SiteSax by calling them directly, without starting the
 * site. Several theories pass the helper's name as a string and reach it through Call, so one test
 * body covers many helpers that share a signature. Most tests check the normal result and also
 * what comes back for null, garbage or out-of-range input.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Melleto.Core;
using Xunit;

namespace Melleto.Tests
{
    /// <summary>
    /// Rules of the core helpers that pages, services and the admin rest on; none needs a web server.
    /// </summary>
    public class CoreTests
    {
        /// <summary>
        /// Looks up a public static method by name and invokes it with no target. GetMethod throws
        /// if the name is overloaded. An exception inside the helper arrives wrapped in
        /// TargetInvocationException.
        /// </summary>
        private static object Call(Type t, string name, params object[] args) => t.GetMethod(name).Invoke(null, args);

        /// <summary>
        /// The result comes back boxed as object, and a boxed int never equals a boxed byte, so the
        /// ParseBte expectations are cast to byte. "300" does not fit a byte and must give 0, not a
        /// wrapped value.
        /// </summary>
        [Theory]
        [InlineData("ParseInt", "42", 42)]
        [InlineData("ParseInt", "-3", -3)]
        [InlineData("ParseInt", "slug", 0)]
        [InlineData("ParseInt", null, 0)]
        [InlineData("ParseBte", "15", (byte)15)]
        [InlineData("ParseBte", "300", (byte)0)]
        [InlineData("ParseBte", null, (byte)0)]
        [InlineData("ParseBol", "true", true)]
        [InlineData("ParseBol", "True", true)]
        [InlineData("ParseBol", "1", true)]
        [InlineData("ParseBol", "0", false)]
        [InlineData("ParseBol", null, false)]
        [InlineData("ParseStr", null, "")]
        public void ParsersMapBadInputToDefaults(string name, string input, object expected)
            => Assert.Equal(expected, Call(typeof(SiteFun), name, input));

        /// <summary>
        /// The cases cover an unpadded month and day, a time after a space, and the compact form
        /// with a T and no dashes that SiteSax reads below.
        /// </summary>
        [Theory]
        [InlineData("2026-12-05", 2026, 12, 5, 0, 0, 0)]
        [InlineData("2024-3-1", 2024, 3, 1, 0, 0, 0)]
        [InlineData("2026-12-05 13:04:05", 2026, 12, 5, 13, 4, 5)]
        [InlineData("20261205T13:04:05", 2026, 12, 5, 13, 4, 5)]
        public void ParseDteReadsEveryFormTheSiteWrites(string input, int y, int mo, int d, int h, int mi, int s)
            => Assert.Equal(new DateTime(y, mo, d, h, mi, s), SiteFun.ParseDte(input));

        [Fact]
        public void ParseDteReadsToStringBackAndGivesNowForGarbage()
        {
            // ParseDte must read back DateTime.ToString() in the current culture.
            var dt = new DateTime(2026, 12, 5, 13, 4, 5);
            Assert.Equal(dt, SiteFun.ParseDte(dt.ToString()));
            // Unparseable text falls back to the current time, so the check allows a minute either
            // side rather than an exact value.
            Assert.InRange(SiteFun.ParseDte("not a date"), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ShaHashFitsTheLoginCookieLayout()
        {
            // The digest is 64 lowercase hex characters, and the cookie arithmetic below depends
            // on that length.
            Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", SiteFun.SHAEncode("abc"));
            // SetAdmin writes ValiDate[0..14) + ID + ValiDate[14..64); GetAdmin splits it back.
            string v = SiteFun.SHAEncode(SiteFun.RandomStr(4)), uid = v.Substring(0, 14) + "123" + v.Substring(14, 50);
            // Worked through: v has 64 characters, so uid has 67. The ID is the uid.Length - 64 =
            // 3 characters from index 14, and ParseInt turns them into 123.
            Assert.Equal(123, SiteFun.ParseInt(uid.Substring(14, uid.Length - 64)));
            // Taking the first 14 characters and the 50 from index 14 + 3 = 17 leaves the ID out
            // and rebuilds v exactly.
            Assert.Equal(v, uid.Substring(0, 14) + uid.Substring(14 + uid.Length - 64, 50));
        }

        /// <summary>
        /// The input has padding and capitals, so the expected digest also pins whatever
        /// normalisation MD5Encode applies before hashing.
        /// </summary>
        [Fact]
        public void Md5IsTheGravatarHashOfTheNormalisedMail()
            => Assert.Equal("55502f40dc8b7c769880b10874abc9d0", SiteFun.MD5Encode(" Test@Example.com "));

        [Theory]
        [InlineData(4)]
        [InlineData(9)]
        public void RandomStrGivesLettersAndDigits(int n)
        {
            // The pattern fixes both the alphabet and the exact length n.
            Assert.Matches("^[A-Za-z0-9]{" + n + "}$", SiteFun.RandomStr(n));
            // Two draws in a row are expected to differ.
            Assert.NotEqual(SiteFun.RandomStr(n), SiteFun.RandomStr(n));
        }

        [Fact]
        public void EncodersKeepXmlValidityCitationsAndRoundTrips()
        {
            string enc = SiteFun.HtmlEncode("<a href=\"x\">'&</a> [12@bob]");
            // Quotes become entities and the apostrophe becomes the numeric &#39;, which XML also
            // accepts. The bracket citation passes through untouched so FunUBB can still find it
            // after encoding.
            Assert.Equal("&lt;a href=&quot;x&quot;&gt;&#39;&amp;&lt;/a&gt; [12@bob]", enc);
            // Loading the encoded text as element content proves it is valid XML; a parse error
            // fails the test.
            new XmlDocument().LoadXml("<title>" + enc + "</title>");
            Assert.Equal("", SiteFun.HtmlEncode(null));
            // HtmlEncodeFull also turns a CRLF pair into a single <br />.
            Assert.Equal("a<br />b&lt;", SiteFun.HtmlEncodeFull("a\r\nb<"));
            string raw = "a b&{0}=中;";
            // None of space, &, braces, = or ; may remain raw, so encoded text can go into a query
            // string or a {0} pattern.
            Assert.DoesNotMatch("[ &{}=;]", SiteFun.UrlEncode(raw));
            // The round trip must also keep the non-ASCII character.
            Assert.Equal(raw, SiteFun.UrlDecode(SiteFun.UrlEncode(raw)));
            Assert.Equal("", SiteFun.UrlDecode(null));
            // The control character \x01 is not allowed in XML 1.0 and is removed; < and & are
            // escaped.
            Assert.Equal("a&lt;b&amp;", SiteFun.FilterXml("a<b&\x01"));
        }

        /// <summary>
        /// Empty input is accepted, as is a six-character value with - and _. The four-letter
        /// value, a leading digit, a dot and a 34-character value are all refused.
        /// </summary>
        [Theory]
        [InlineData("", true)]
        [InlineData("ab-c_d", true)]
        [InlineData("abcd", false)]
        [InlineData("1abcde", false)]
        [InlineData("abc.de", false)]
        [InlineData("a234567890123456789012345678901234", false)]
        public void CheckPathFollowsTheAdminRule(string locale, bool ok) => Assert.Equal(ok, SiteFun.CheckPath(locale));

        /// <summary>
        /// The extension goes through FilterFile before CheckFile compares it with the list. The
        /// cases show that spaces in the list and letter case are ignored, and that a bare dot
        /// matches nothing.
        /// </summary>
        [Theory]
        [InlineData(".jpg", "gif, jpg,png", true)]
        [InlineData(".JPG", "jpg", true)]
        [InlineData(".exe", "jpg,gif", false)]
        [InlineData(".", "jpg", false)]
        public void UploadSuffixIsFilteredThenChecked(string ext, string list, bool ok)
            => Assert.Equal(ok, SiteFun.CheckFile(SiteFun.FilterFile(ext), list));

        /// <summary>
        /// Spaces and parentheses are dropped; letters, digits, underscore and hyphen are kept.
        /// </summary>
        [Fact]
        public void FilterFileKeepsNameSafeCharacters() => Assert.Equal("my_file-1", SiteFun.FilterFile("my_file -(1)"));

        [Fact]
        public void SummarySplitsAtTheMoreMarker()
        {
            // SwitchSum rewrites the editor's read-more marker into the stored <!--more-->
            // comment.
            string body = "<p>a</p>" + SiteFun.SwitchSum("<!-- More Read on -->") + "<p>b</p>";
            Assert.Equal("<p>a</p><!--more--><p>b</p>", body);
            // FilterSum returns the part before the marker.
            Assert.Equal("<p>a</p>", SiteFun.FilterSum(body));
            // Without a marker FilterSum returns an empty string instead of the whole body, so
            // callers can tell that no summary exists.
            Assert.Equal("", SiteFun.FilterSum("<p>a</p><p>b</p>"));
            // FilterLin removes only the marker. FilterRss also removes it and then encodes the
            // markup. FilterHtm strips the tags, leaving the two paragraphs as "a b".
            Assert.Equal("<p>a</p><p>b</p>", SiteFun.FilterLin(body));
            Assert.Equal("&lt;p&gt;a&lt;/p&gt;&lt;p&gt;b&lt;/p&gt;", SiteFun.FilterRss(body));
            Assert.Equal("a b", SiteFun.FilterHtm(body));
        }

        [Fact]
        public void FilterXssDropsScriptButKeepsMarkup()
        {
            // Entities and the more marker survive; the script element is removed together with
            // its text.
            Assert.Equal("<p>&nbsp;</p><!--more-->", SiteFun.FilterXss("<p>&nbsp;</p><script>x()</script><!--more-->"));
            // Event attributes are dropped in either quote style. The javascript: scheme is
            // replaced by # while the rest of the value is kept.
            Assert.Equal("<a href=\"#alert(1)\" title=\"t\">x</a>", SiteFun.FilterXss("<a href=\"javascript:alert(1)\" onclick=\"y()\" title=\"t\" onmouseover='z'>x</a>"));
            Assert.Equal("", SiteFun.FilterXss(null));
            // FilterHtm leaves entities encoded, removes a style block with its contents, and
            // folds the newline and the following space into one space.
            Assert.Equal("a&amp;b c", SiteFun.FilterHtm("<p>a&amp;b</p>\n<style>p{}</style> c"));
        }

        /// <summary>
        /// With a limit of 2 the cut would fall inside the emoji's surrogate pair, so the whole
        /// emoji is dropped and only "a" is kept. A string no longer than the limit gets no dots.
        /// </summary>
        [Theory]
        [InlineData("abcdef", 3, "abc...")]
        [InlineData("abc", 3, "abc")]
        [InlineData("a\U0001F600b", 2, "a...")]
        public void BreakStrCutsWholeCharacters(string s, int n, string expected) => Assert.Equal(expected, SiteFun.BreakStr(s, n));

        /// <summary>
        /// Each validator takes one string. The cases pair an accepted shape with refused ones:
        /// empty input, a javascript: link, an IPv4 octet over 255, markup or only a space in a
        /// name, and a search of only a wildcard and a space.
        /// </summary>
        [Theory]
        [InlineData("CheckMail", "bob@example.cn", true)]
        [InlineData("CheckMail", "bob@", false)]
        [InlineData("CheckMail", "", false)]
        [InlineData("CheckLink", "http://127.0.0.1:8080/Article/1/Trackback.ashx", true)]
        [InlineData("CheckLink", "javascript:alert(1)", false)]
        [InlineData("CheckLink", "", false)]
        [InlineData("CheckHost", "::1", true)]
        [InlineData("CheckHost", "10.0.0.300", false)]
        [InlineData("CheckName", "小明", true)]
        [InlineData("CheckName", "<b>", false)]
        [InlineData("CheckName", " ", false)]
        [InlineData("CheckFind", "博客", true)]
        [InlineData("CheckFind", "% ", false)]
        public void ValidatorsAcceptOnlyWellFormedValues(string name, string input, bool ok)
            => Assert.Equal(ok, Call(typeof(SiteFun), name, input));

        /// <summary>
        /// The filter words may be separated by CRLF, pipe or comma, and matching ignores case. An
        /// empty text or an empty filter list passes.
        /// </summary>
        [Theory]
        [InlineData("buy cheap pills", "spam\r\nCHEAP|x", false)]
        [InlineData("hello", "spam,cheap", true)]
        [InlineData("", "spam", true)]
        [InlineData("spam", "", true)]
        public void CheckPostRefusesFilteredWords(string text, string filter, bool ok) => Assert.Equal(ok, SiteFun.CheckPost(text, filter));

        /// <summary>
        /// The tab, the control character and repeated or edge spaces are removed, leaving single
        /// spaces between terms.
        /// </summary>
        [Fact]
        public void FilterFindNormalisesTheKeyword() => Assert.Equal("a AND b", SiteFun.FilterFind("  a\t AND \u0001b "));

        /// <summary>
        /// Worked: 25 items at 10 per page make 3 pages. A total that fits on one page, or zero,
        /// gives no pager at all. An out-of-range current page is clamped, so -1 and 99 mark page 3
        /// and 0 marks page 1.
        /// </summary>
        [Theory]
        [InlineData(10, 10, 1, "")]
        [InlineData(0, 10, -1, "")]
        [InlineData(25, 10, -1, "3")]
        [InlineData(25, 10, 0, "1")]
        [InlineData(25, 10, 99, "3")]
        [InlineData(25, 10, 2, "2")]
        public void PagerCountsPagesAndMarksTheCurrentOne(int total, int size, int current, string marked)
        {
            string html = FunMPG.Make(total, size, current, "javascript:CommList(5,{0});");
            if (marked == "") { Assert.Equal("", html); return; }
            Assert.Contains("<span>" + marked + "</span>", html);
            // With three pages and the current one shown as a span, exactly two links remain.
            Assert.Equal(2, Regex.Matches(html, "<a ").Count);
            // The current page must not also appear as a link.
            Assert.DoesNotContain("href=\"javascript:CommList(5," + marked + ");\"", html);
        }

        [Fact]
        public void PagerLinksRelativePatternsToRelurlAndEncodesHrefs()
        {
            // A pattern that is not a script link becomes an address under the site root, with {0}
            // replaced by the page number.
            Assert.Contains("<a href=\"/Archive/2026-12/Idx_1.aspx\">1</a>", FunMPG.Make(30, 15, 2, "Archive/2026-12/Idx_{0}.aspx"));
            // The href is HTML-encoded, so the apostrophes and the quote inside the script
            // arguments become entities while the backslash stays.
            Assert.Contains("href=\"javascript:$.Run(2,0,1,&#39;a\\&quot;b&#39;,2);\"", FunMPG.Make(30, 15, 1, "javascript:$.Run(2,0,1,'a\\\"b',{0});"));
        }

        [Fact]
        public void UbbCitationsLinkAbateOrClearAfterEncoding()
        {
            // The citation is parsed from text already encoded by HtmlEncodeFull, so markup in the
            // comment stays escaped after parsing.
            string enc = SiteFun.HtmlEncodeFull("[12@bob] hi\n<x>");
            // Parse turns the citation into a nofollow link to the cited comment's anchor, and the
            // following space into &nbsp;.
            Assert.Equal("<a rel=\"nofollow\" class=\"cite\" href=\"#CommentAnchor_12\">@bob</a>&nbsp;hi<br />&lt;x&gt;", FunUBB.Parse(enc));
            // Abate keeps only "@name" as text, while Clear drops the citation and the space after
            // it.
            Assert.Equal("@bob&nbsp;hi<br />&lt;x&gt;", FunUBB.Abate(enc));
            Assert.Equal("hi<br />&lt;x&gt;", FunUBB.Clear(enc));
        }

        /// <summary>
        /// Order matters in these cases. A Windows agent that also mentions Mac is still Windows,
        /// an iPhone counts as Mac, and MSIE with MAXTHON counts as Maxthon. A null referrer is
        /// Other, while an empty one is Input.
        /// </summary>
        [Theory]
        [InlineData("StatGetOS", "Mozilla/5.0 (X11; Linux) Safari/537", "Linux")]
        [InlineData("StatGetOS", "Mozilla/5.0 (iPhone) Safari/537", "Mac")]
        [InlineData("StatGetOS", "Mozilla/4.0 (Windows NT 5.1; Mac)", "Windows")]
        [InlineData("StatGetOS", null, "Other")]
        [InlineData("StatGetBrowser", "Mozilla/4.0 (MSIE 6.0; MAXTHON)", "Maxthon")]
        [InlineData("StatGetBrowser", "Mozilla/5.0 Firefox/3.0", "Firefox")]
        [InlineData("StatGetBrowser", "Mozilla/5.0 Safari/537", "Safari")]
        [InlineData("StatGetBot", "Googlebot/2.1", "Google")]
        [InlineData("StatGetBot", "ALEXA", "Other")]
        [InlineData("StatGetRefer", null, "Other")]
        [InlineData("StatGetRefer", "", "Input")]
        [InlineData("StatGetRefer", "http://www.google.cn/search?q=x", "Google")]
        public void StatsClassifyByFirstMatchingRule(string name, string input, string expected)
            => Assert.Equal(expected, Call(typeof(FunSTA), name, input));

        [Fact]
        public void SaxReadsTypedValuesAndDefaultsMissingNodes()
        {
            // The last node holds base64 text, which GetStmValue must decode.
            string xml = "<m><i>-7</i><s>hi</s><b>1</b><d>20261205T13:04:05</d><x>" + Convert.ToBase64String(Encoding.UTF8.GetBytes("ok")) + "</x></m>";
            // SiteSax reads the whole document from the stream; its getters then look up nodes by
            // absolute path.
            var sax = new SiteSax(new MemoryStream(Encoding.UTF8.GetBytes(xml)));
            Assert.Equal(-7, sax.GetIntValue("/m/i"));
            Assert.Equal("hi", sax.GetStrValue("/m/s"));
            Assert.True(sax.GetBolValue("/m/b"));
            Assert.Equal(new DateTime(2026, 12, 5, 13, 4, 5), sax.GetDteValue("/m/d"));
            // GetStmValue returns the decoded bytes as a stream.
            Assert.Equal("ok", new StreamReader(sax.GetStmValue("/m/x")).ReadToEnd());
            // A path that matches no node gives the type's default: 0, an empty string or false.
            Assert.Equal(0, sax.GetIntValue("/m/none"));
            Assert.Equal("", sax.GetStrValue("/m/none"));
            Assert.False(sax.GetBolValue("/m/none"));
        }
    }
}
