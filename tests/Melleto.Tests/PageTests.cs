/*
 * Requests the public pages of a running site through SiteFixture and checks both what each page
 * lists and the addresses it writes for paging, tags, folders and archives. The first construction
 * seeds posts once into the shared database, and every test reads the same data. For that reason
 * the assertions look for the seeded titles instead of exact page contents. Main cuts off the
 * sidebar, so a recent-posts panel cannot make a title seem to appear on a page that does not list
 * it.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Melleto.Data;
using Xunit;

namespace Melleto.Tests
{
    /// <summary>Every public page that Default.aspx dispatches, through the addresses the code writes.</summary>
    [Collection("Site")]
    public class PageTests
    {
        /// <summary>
        /// Shared fixture that serves the site and holds its client helpers.
        /// </summary>
        readonly SiteFixture site;
        /// <summary>
        /// Static because xUnit builds a new instance for each test. hello also tells later
        /// constructors that seeding is done, and minutes gives each inserted post a later publish
        /// time.
        /// </summary>
        static int hello, alpha, locked, plain, minutes;

        public PageTests(SiteFixture site)
        {
            this.site = site;
            // The lock and the hello check make the seeding run once, although the constructor
            // runs for every test.
            lock (typeof(PageTests))
            {
                if (hello != 0) return;
                // Eleven posts through XML-RPC, then tagged, recommended and access-coded ones written
                // to the test database with the data layer.
                for (int i = 1; i <= 11; i++) plain = site.NewPost("Plain post " + i, "<p>Plain body " + i + "</p>");
                // Insert writes through the data layer, so slug, tags, recommendation and access
                // code are set directly.
                alpha = Insert("Alpha sibling", "", "alpha", false, "");
                hello = Insert("Hello world", "hello-world", "alpha,beta", true, "");
                locked = Insert("Locked post", "", "", false, "open-sesame");
                // Caches are reset after the direct writes and before any page is requested.
                site.ResetCaches();
            }
        }

        static int Insert(string title, string slug, string tags, bool recomm, string code)
        {
            // The increment of minutes makes each inserted post one minute later than the previous
            // one. Alpha sibling is therefore older than Hello world and shows as its previous
            // article.
            var item = new RecordItem { Author = new AuthorItem { ID = 1 }, Parent = new FolderItem { ID = 1 }, Problem = title, Locale = slug,
                Details = "<p>" + title + " body</p>", Grabble = title + " body", Extract = "", Address = "127.0.0.1", Market = recomm,
                AccCode = code, Correct = "", Publish = DateTime.Now.AddMinutes(++minutes), Ticket = new TicketList() };
            // An empty tag string gives no tags, because empty entries are dropped.
            foreach (var tag in tags.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)) item.Ticket.Add(new TicketItem { Caption = tag });
            return new RecordData().InsertArticle(item);
        }

        // The page without its sidebar, whose recent-article panel is on every page.
        string Main(string path) { var html = site.Get(path); return html.Substring(0, html.IndexOf("<div id=\"Sidebar\">")); }

        /// <summary>
        /// Distinct makes a title that appears more than once on a page count once.
        /// </summary>
        static string[] Titles(string html) => Regex.Matches(html, @"Plain post \d+").Cast<Match>().Select(m => m.Value).Distinct().ToArray();

        [Fact]
        public void HomeListsArticlesOnTwoPages()
        {
            // The home page and its second page must share no plain post.
            var first = Main("");
            var second = Main("Default/Idx_2.aspx");
            Assert.Contains("/Default/Idx_2.aspx", first);
            // Locked post is the newest, so it heads the first page even though its body is
            // hidden.
            Assert.Contains("Locked post", first);
            Assert.NotEmpty(Titles(second));
            Assert.Empty(Titles(first).Intersect(Titles(second)));
        }

        [Fact]
        public void ArticleByIdAndSlugWithNeighboursRelatedTagsAndComments()
        {
            var client = site.Client();
            // The comment is posted first, so both the id and slug pages of the article must show
            // it.
            var reply = site.Post(client, "Service.ashx?act=CommPost", "ncParent", hello.ToString(), "ncUsername", "Visitor",
                "ncUsermail", "visitor@example.org", "ncUsersite", "", "ncContent", "Nice first comment");
            Assert.DoesNotContain("Error:", reply);
            var byId = site.Get($"Article/{hello}.aspx");
            var bySlug = site.Get("Article/hello-world.aspx");
            foreach (var page in new[] { byId, bySlug })
            {
                Assert.Contains("Hello world body", page);
                Assert.Contains("Nice first comment", page);
                Assert.Contains("CommentAnchor_", page);
                Assert.Contains("Alpha sibling", page);          // related by the tag alpha
                Assert.Contains("/Labels/beta/Index.aspx", page);
                Assert.Contains($"/Article/{alpha}.aspx", page); // the previous article
            }
            // The access-coded article shows a password form keyed by its id and none of its body.
            var code = site.Get($"Article/{locked}.aspx");
            Assert.Contains($"PwdForm_{locked}", code);
            Assert.DoesNotContain("Locked post body", code);
        }

        [Fact]
        public void FolderBySlugAndById()
        {
            // All seeded posts went into folder 1, which is reached both by the slug default and
            // by its id.
            foreach (var path in new[] { "Folder/default/Index.aspx", "Folder/1/Index.aspx" })
            {
                var page = site.Get(path);
                Assert.Contains("默认分类", page);
                Assert.Contains("Hello world", page);
                Assert.Contains("/Folder/default/Idx_2.aspx", page);
            }
            Assert.NotEmpty(Titles(Main("Folder/default/Idx_2.aspx")));
        }

        [Fact]
        public void RecommendedListsOnlyRecommended()
        {
            // Only Hello world is recommended, so no plain post may appear.
            var page = Main("Recomm/Index.aspx");
            Assert.Contains("Hello world", page);
            Assert.Empty(Titles(page));
        }

        [Fact]
        public void ArchiveMonthsAndByDate()
        {
            // Every seeded post is published around now, so the current year and month is the
            // archive key.
            var month = DateTime.Now.ToString("yyyy-MM");
            Assert.Contains($"/Archive/{month}/Index.aspx", site.Get("Archive/Index.aspx"));
            var page = site.Get($"Archive/{month}/Index.aspx");
            Assert.Contains("Hello world", page);
            Assert.Contains($"/Archive/{month}/Idx_2.aspx", page);
            Assert.Contains("Hello world", site.Get($"Archive/{DateTime.Now:yyyy-MM-dd}/Index.aspx"));
        }

        [Fact]
        public void TagCloudAndByTag()
        {
            Assert.Contains("/Labels/alpha/Index.aspx", site.Get("Labels/Index.aspx"));
            var page = Main("Labels/alpha/Index.aspx");
            Assert.Contains("Hello world", page);
            Assert.Contains("Alpha sibling", page);
            // Locked post has no tags.
            Assert.DoesNotContain("Locked post", page);
        }

        [Fact]
        public void SearchFormAndResults()
        {
            Assert.Contains("esKeyword", site.Get("Search/Index.aspx"));
            // The search form is posted and answered with a redirect to a numbered results page,
            // which the test then loads.
            var reply = site.Client().PostAsync("Service.ashx?act=Search", new System.Net.Http.FormUrlEncodedContent(new[] {
                new System.Collections.Generic.KeyValuePair<string, string>("esKeyword", "Hello"),
                new System.Collections.Generic.KeyValuePair<string, string>("esFolders", "0") })).Result;
            Assert.Equal(HttpStatusCode.Redirect, reply.StatusCode);
            var location = reply.Headers.Location.ToString();
            Assert.Matches(@"/Search/Idx_[1-9]\d*\.aspx$", location);
            var page = Main(location.TrimStart('/'));
            Assert.Contains("Hello world", page);
            // Alpha sibling shares a tag with Hello world but not the keyword, so it must not
            // appear in the results.
            Assert.DoesNotContain("Alpha sibling", page);
        }

        [Fact]
        public void CommentListShowsComments()
        {
            site.Post(site.Client(), "Service.ashx?act=CommPost", "ncParent", plain.ToString(), "ncUsername", "Lister",
                "ncUsermail", "lister@example.org", "ncUsersite", "", "ncContent", "Listed comment");
            Assert.Contains("Listed comment", site.Get("Comment/Index.aspx"));
        }

        [Fact]
        public void CounterCountsAVisit()
        {
            // Month reads the number after &nbsp; in the counter row labelled with the current
            // yyyyMM and a full-width colon. The page request itself counts a visit, so the second
            // read is one more than the first.
            int Month() => int.Parse(Regex.Match(site.Get("Counter/Index.aspx"), DateTime.Now.ToString("yyyyMM") + @"：</span>[^&]*&nbsp;(\d+)").Groups[1].Value);
            var before = Month();
            Assert.Equal(before + 1, Month());
        }

        [Fact]
        public void UnknownAddressAnswersError404()
        {
            // Any unmatched address must answer 404, with the theme's Error404.htm as the body.
            var reply = site.Client().GetAsync("No/Such/Page.html").Result;
            Assert.Equal(HttpStatusCode.NotFound, reply.StatusCode);
            Assert.Equal(File.ReadAllText(Path.Combine(site.Site, "Themes", "Error404.htm")), reply.Content.ReadAsStringAsync().Result);
        }
    }
}
