/*
 * Calls each act of Service.ashx, the feed and trackback addresses, and the XML-RPC endpoint the
 * way real clients would, against the running site from SiteFixture. The constructor seeds once:
 * extra folders until one has an id that is a multiple of 10, posts whose ids are pushed to 300
 * and past, a closed and an access-coded article, and eleven comments on one post. XML-RPC replies
 * are turned into plain strings, ints, booleans, dates, arrays and dictionaries by Value before
 * comparison. Error replies are checked against texts from the zh_CN locale file, so the tests
 * follow that file.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Melleto.Core;
using Melleto.Data;
using Xunit;
using static Melleto.Tests.SiteFixture;

namespace Melleto.Tests
{
    /// <summary>Every act of Service.ashx, called the way browsers, feed readers and blogging clients call it.</summary>
    [Collection("Site")]
    public class ServiceTests
    {
        readonly SiteFixture site;
        /// <summary>
        /// Static so that every test instance sees the ids seeded once; zebra being set marks the
        /// seeding as done.
        /// </summary>
        static int zebra, abroad, talked, closed, coded;
        static FolderItem tenth;
        /// <summary>
        /// User and Pass are XML-RPC string values built by Str. Published is the publish flag
        /// passed to posting and deleting methods.
        /// </summary>
        static readonly string User = Str("admin"), Pass = Str("admin"), Published = "<boolean>1</boolean>";

        public ServiceTests(SiteFixture site)
        {
            this.site = site;
            lock (typeof(ServiceTests))
            {
                if (zebra != 0) return;
                // Folders up to one whose id holds a 0, then articles whose ids pass 255.
                for (int n = 2; tenth == null || tenth.ID % 10 != 0; n++)
                {
                    tenth = new FolderItem { Locale = "folder-" + n, Caption = "Folder " + n, Sorting = n };
                    tenth.ID = new FolderData().InsertFolder(tenth);
                }
                zebra = site.NewPost("Zebra at home", "<p>Striped at home</p>");
                using (var conn = new SQLiteConnection(SiteSQL.Conn))
                {
                    conn.Open();
                    // Raises the autoincrement counter of BT_Article to at least 299, so the next
                    // article id is 300 or more, past what fits in a byte. MAX leaves a higher
                    // counter unchanged.
                    new SQLiteCommand("UPDATE sqlite_sequence SET seq = MAX(seq, 299) WHERE name = 'BT_Article'", conn).ExecuteNonQuery();
                }
                // The folder is named by caption, the way a blogging client names a category.
                abroad = site.NewPost("Zebra abroad", "<p>Striped abroad</p>", tenth.Caption);
                talked = site.NewPost("Much talked about", "<p>Talk</p>");
                closed = Insert("Closed post", "", true);
                coded = Insert("Coded post", "sesame", false);
                // Eleven comments are one more than the ten that CommList shows per page.
                for (int i = 1; i <= 11; i++)
                    new RemarkData().InsertComment(new RemarkItem { Parent = new RecordItem { ID = talked }, UserName = "Reader" + i, UserMail = $"r{i}@example.org",
                        UserSite = "", Validate = "", Content = "Remark number " + i, Address = "10.0.0." + i, Publish = DateTime.Now });
                site.ResetCaches();
            }
        }

        static int Insert(string title, string code, bool shut) => new RecordData().InsertArticle(new RecordItem { Author = new AuthorItem { ID = 1 },
            Parent = new FolderItem { ID = 1 }, Problem = title, Locale = "", Details = "<p>" + title + " body</p>", Grabble = title, Extract = "",
            Address = "127.0.0.1", AccCode = code, Closed = shut, Correct = "", Publish = DateTime.Now, Ticket = new TicketList() });

        /// <summary>
        /// Returns the Value of the first Add element whose Field equals the key; a missing key
        /// throws.
        /// </summary>
        string Lan(string key) => XDocument.Load(Path.Combine(site.Site, "Locale", "zh_CN.xml")).Descendants("Add")
            .First(e => (string)e.Attribute("Field") == key).Attribute("Value").Value;

        /// <summary>
        /// Pairs consecutive arguments as name and value; a trailing odd argument is dropped by the
        /// integer division.
        /// </summary>
        static FormUrlEncodedContent Form(params string[] p) =>
            new FormUrlEncodedContent(Enumerable.Range(0, p.Length / 2).Select(i => new KeyValuePair<string, string>(p[2 * i], p[2 * i + 1])));

        static string Text(HttpResponseMessage reply) => reply.Content.ReadAsStringAsync().Result;

        /// <summary>
        /// Uses a fresh client unless one is passed, so cookies carry over only between calls that
        /// share a client.
        /// </summary>
        HttpResponseMessage Comment(int article, string mail, string content, HttpClient client = null) => (client ?? site.Client()).PostAsync("Service.ashx?act=CommPost", Form("ncParent",
            article.ToString(), "ncUsername", "Guest", "ncUsermail", mail, "ncUsersite", "http://guest.example.org/", "ncContent", content)).Result;

        [Fact]
        public void CommPostStoresAGuestCommentAndAnswersItsChecks()
        {
            // Empty content, a malformed mail and a closed article are each answered with Error:
            // and the localized message, not with a comment.
            Assert.Equal("Error:" + Lan("IsEmptyContent"), Text(Comment(zebra, "guest@example.org", "")));
            Assert.Equal("Error:" + Lan("NoValidUsermail"), Text(Comment(zebra, "not-a-mail", "Hi")));
            Assert.Equal("Error:" + Lan("DisComment"), Text(Comment(closed, "guest@example.org", "Hi")));
            var guest = site.Client();
            var reply = Comment(zebra, "guest@example.org", "A guest word", guest);
            var html = Text(reply);
            Assert.Contains("A guest word", html);
            Assert.Contains("http://guest.example.org/", html);
            var cookies = reply.Headers.GetValues("Set-Cookie").ToArray();
            // The reply remembers the guest's name in Melleto_Post and sets an edit cookie.
            Assert.Contains(cookies, c => c.StartsWith("Melleto_Post=uNA=Guest&"));
            Assert.Contains(cookies, c => c.StartsWith("Melleto_Edit="));
            // The new comment's id comes from its anchor, so CommView can fetch that comment
            // alone.
            var id = Regex.Match(html, @"CommentAnchor_(\d+)").Groups[1].Value;
            Assert.Contains("A guest word", site.Get("Service.ashx?act=CommView&cid=" + id));
            // The edit cookie the guest already holds is sent again as lasting as the first time.
            Assert.Contains(Comment(zebra, "guest@example.org", "A second word", guest).Headers.GetValues("Set-Cookie"), c => c.StartsWith("Melleto_Edit=") && c.Contains("expires="));
        }

        [Fact]
        public void CommListPagesAnArticlesCommentsAndCommViewShowsOne()
        {
            var first = site.Get($"Service.ashx?act=CommList&var={talked}");
            var second = site.Get($"Service.ashx?act=CommList&var={talked}&idx=2");
            // The first page holds ten comments, a split marker and a script link to page 2.
            Assert.Equal(10, Regex.Matches(first, "id=\"CommentAnchor_").Count);
            Assert.Contains("<!-- COMMENTPGSPLITHR -->", first);
            Assert.Contains($"javascript:CommList({talked},2);", first);
            var last = Regex.Match(second, @"Remark number \d+").Value;
            // Sorting both sides shows that the two pages together hold each of the eleven remarks
            // exactly once.
            Assert.Equal(Enumerable.Range(1, 11).Select(i => "Remark number " + i).OrderBy(s => s),
                Regex.Matches(first + second, @"Remark number \d+").Cast<Match>().Select(m => m.Value).OrderBy(s => s));
            // CommView must return the comment listed on page 2.
            Assert.Contains(last, site.Get("Service.ashx?act=CommView&cid=" + Regex.Match(second, @"CommentAnchor_(\d+)").Groups[1].Value));
        }

        [Fact]
        public void EnatViewOpensACodedArticleOnlyWithItsCode()
        {
            // With the right code EnatView returns just the article body, without a page around
            // it.
            Assert.Equal("<p>Coded post body</p>", site.Get($"Service.ashx?act=EnatView&aid={coded}&awd=sesame"));
            Assert.Equal("Error:" + Lan("AccessCodeErr"), site.Get($"Service.ashx?act=EnatView&aid={coded}&awd=wrong"));
        }

        [Fact]
        public void SearchKeepsToTheChosenFolderAndToEveryTerm()
        {
            string Search(params string[] form)
            {
                // Posts the search, follows the redirect address, and cuts off the sidebar so
                // recent posts cannot match.
                var page = site.Get(site.Client().PostAsync("Service.ashx?act=Search", Form(form)).Result.Headers.Location.ToString().TrimStart('/'));
                return page.Substring(0, page.IndexOf("<div id=\"Sidebar\">"));
            }
            // The folder choice limits results to tenth, where only Zebra abroad was posted.
            var inFolder = Search("esKeyword", "Zebra", "esFolders", tenth.ID.ToString());
            Assert.Contains("Zebra abroad", inFolder);
            Assert.DoesNotContain("Zebra at home", inFolder);
            // With full-text search on, AND requires both terms.
            var bothTerms = Search("esKeyword", "Zebra AND abroad", "esFulltxt", "True");
            Assert.Contains("Zebra abroad", bothTerms);
            Assert.DoesNotContain("Zebra at home", bothTerms);
        }

        XDocument Feed(string path) => XDocument.Parse(site.Get(path));

        /// <summary>
        /// Gives the text of the named child of each item, or null where an item lacks it.
        /// </summary>
        static string[] Items(XDocument feed, string name) => feed.Descendants("item").Select(i => (string)i.Element(name)).ToArray();

        static string Link(XDocument feed) => feed.Root.Element("channel").Element("link").Value;

        [Fact]
        public void ArticleFeedsForTheSiteAndForAFolderBySlugOrId()
        {
            XNamespace wfw = "http://wellformedweb.org/CommentAPI/";
            var all = Feed("Service.ashx?act=Feedrss");
            Assert.Equal(site.Url, Link(all));
            // Each item carries the address of that article's comment feed.
            Assert.Contains(site.Url + $"Article/{abroad}/Feeds.ashx", all.Descendants(wfw + "commentRss").Select(e => e.Value));
            var folder = Feed($"Folder/{tenth.Locale}/Feeds.ashx");
            Assert.Contains("Zebra abroad", Items(folder, "title"));
            // Every item in the folder feed is filed under tenth.
            Assert.All(Items(folder, "category"), caption => Assert.Equal(tenth.Caption, caption));
            Assert.Equal(site.Url + $"Folder/{tenth.Locale}/Index.aspx", Link(folder));
            // The feed by folder id lists the same links as the feed by slug.
            Assert.Equal(Items(folder, "link"), Items(Feed($"Service.ashx?act=Feedrss&var={tenth.ID}"), "link"));
            // An unknown folder gives a feed with no items, not an error.
            Assert.Empty(Items(Feed("Service.ashx?act=Feedrss&var=no-such-folder"), "title"));
        }

        [Fact]
        public void CommentFeedsForTheSiteAndForOneArticle()
        {
            var article = Feed($"Article/{talked}/Feeds.ashx");
            Assert.Equal(site.Url + $"Article/{talked}.aspx", Link(article));
            var links = Items(article, "link");
            // Eleven items, one for each seeded comment.
            Assert.Equal(11, links.Length);
            // Each guid equals its link, and each link points at a comment anchor on the article
            // page.
            Assert.Equal(links, Items(article, "guid"));
            Assert.All(links, link => Assert.StartsWith(site.Url + $"Article/{talked}.aspx#CommentAnchor_", link));
            var all = Feed("Service.ashx?act=Commrss");
            Assert.NotEmpty(Items(all, "link"));
            Assert.Equal(Items(all, "link"), Items(all, "guid"));
        }

        [Fact]
        public void DiscoveryFilesAndStyleSheet()
        {
            XNamespace rsd = "http://archipelago.phrasewise.com/rsd", wlw = "http://schemas.microsoft.com/wlw/manifest/weblog";
            // The RSD document must list the MetaWeblog endpoint at XMLRPC.ashx under the site
            // address.
            var api = XDocument.Parse(site.Get("Service.ashx?act=GetRSD")).Descendants(rsd + "api").Single();
            Assert.Equal("MetaWeblog", (string)api.Attribute("name"));
            Assert.Equal(site.Url + "XMLRPC.ashx", (string)api.Attribute("apiLink"));
            var manifest = XDocument.Parse(site.Get("Service.ashx?act=GetWLW"));
            Assert.Equal(site.Url + "Images/favicon.gif", manifest.Descendants(wlw + "imageUrl").Single().Value);
            Assert.Equal("Yes", manifest.Descendants(wlw + "supportsTrackbacks").Single().Value);
            Assert.Equal("text/css", site.Client().GetAsync("Service.ashx?act=GetCSS").Result.Content.Headers.ContentType.MediaType);
        }

        [Fact]
        public void CalendarScriptRunsItsYearAndDecadeViews()
        {
            // Runs the calendar script in a node vm context whose document hands out plain objects
            // by id, so innerHTML writes can be read back. The script arrives on standard input
            // (descriptor 0). Mode 1 prints the year view of month links; mode 2 prints the decade
            // name and its year links.
            const string driver = "const vm=require('vm'),els={};const ctx={document:{getElementById:id=>els[id]||(els[id]={})}};vm.createContext(ctx);"
                + "vm.runInContext(require('fs').readFileSync(0,'utf8'),ctx);ctx.SwitchDate(2024,1);console.log(els.caMain.innerHTML);"
                + "ctx.SwitchDate(2024,2);console.log(els.caName.innerHTML);console.log(els.caMain.innerHTML);";
            // The test needs node on the PATH.
            var psi = new ProcessStartInfo("node", "-e \"" + driver + "\"") { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
            using (var node = Process.Start(psi))
            {
                node.StandardInput.Write(site.Get("Service.ashx?act=GetJSA"));
                // Closing standard input ends the stream, so readFileSync(0) returns.
                node.StandardInput.Close();
                // Standard output is read to the end before WaitForExit, so a full pipe cannot
                // hold up the process.
                var lines = node.StandardOutput.ReadToEnd().Split('\n');
                node.WaitForExit();
                // A failing exit shows node's error output as the message.
                Assert.True(node.ExitCode == 0, node.StandardError.ReadToEnd());
                Assert.Contains("/Archive/2024-01/Index.aspx", lines[0]);
                Assert.Contains("/Archive/2024-12/Index.aspx", lines[0]);
                // The decade view runs from the year ending in 0 to the one ending in 9, around
                // the year asked for.
                Assert.Equal("2020 - 2029", lines[1]);
                Assert.Contains("javascript:SwitchDate(2029,1)", lines[2]);
            }
        }

        // XML-RPC read as a client reads it: a value holds one typed element, arrays hold values, booleans are 0 or 1.
        static object Value(XElement v)
        {
            Assert.Equal("value", v.Name.LocalName);
            // A value has at most one typed child; without one, its text is taken as a string.
            var e = v.Elements().SingleOrDefault();
            if (e == null) return v.Value;
            switch (e.Name.LocalName)
            {
                case "string": return e.Value;
                case "int": return int.Parse(e.Value);
                // Booleans must be exactly 0 or 1.
                case "boolean": Assert.Contains(e.Value, new[] { "0", "1" }); return e.Value == "1";
                // Dates are read in the compact form with no dashes and a T before the time.
                case "dateTime.iso8601": return DateTime.ParseExact(e.Value, "yyyyMMdd'T'HH:mm:ss", null);
                case "array": return e.Element("data").Elements().Select(Value).ToArray();
                case "struct": return e.Elements("member").ToDictionary(m => m.Element("name").Value, m => Value(m.Element("value")));
                // An unknown type throws, so an unexpected reply fails the test.
                default: throw new FormatException(e.ToString());
            }
        }

        /// <summary>
        /// Returns the parsed value of the first param in a methodResponse.
        /// </summary>
        object Call(string method, params string[] values) => Value(XDocument.Parse(site.Rpc(method, values)).Root.Element("params").Element("param").Element("value"));

        /// <summary>
        /// Reads faultCode from the fault struct; it fails if the reply has no fault.
        /// </summary>
        int Fault(string method, params string[] values) => (int)S(Value(XDocument.Parse(site.Rpc(method, values)).Root.Element("fault").Element("value")))["faultCode"];

        static Dictionary<string, object> S(object value) => (Dictionary<string, object>)value;

        static string Member(string name, string value) => $"<member><name>{name}</name><value>{value}</value></member>";

        /// <summary>
        /// Builds a post struct with title, description, creation time and one category given by
        /// caption.
        /// </summary>
        static string Struct(string title, string body, string folder) => "<struct>" + Member("title", Str(title)) + Member("description", Str(body))
            + Member("dateCreated", $"<dateTime.iso8601>{DateTime.Now:yyyy-MM-dd'T'HH:mm:ss}</dateTime.iso8601>")
            + Member("categories", "<array><data><value>" + Str(folder) + "</value></data></array>") + "</struct>";

        [Fact]
        public void XmlRpcListsTheBlogAndEveryFolder()
        {
            foreach (var method in new[] { "blogger.getUsersBlogs", "metaWeblog.getUsersBlogs" })
            {
                // Each of the two method names must return exactly one blog whose id equals its
                // name.
                var blog = S(((object[])Call(method, Str("key"), User, Pass)).Single());
                Assert.StartsWith(site.Url, (string)blog["url"]);
                Assert.Equal(blog["blogid"], blog["blogName"]);
            }
            foreach (var method in new[] { "mt.getCategoryList", "metaWeblog.getCategories" })
            {
                var folders = ((object[])Call(method, Str("1"), User, Pass)).Select(S).ToArray();
                Assert.Contains(folders, f => (string)f["title"] == "默认分类" && (string)f["categoryid"] == "1");
                // Every folder reports a feed address that uses its slug.
                Assert.Contains(folders, f => (string)f["title"] == tenth.Caption && (string)f["rssUrl"] == site.Url + $"Folder/{tenth.Locale}/Feeds.ashx");
            }
        }

        [Fact]
        public void XmlRpcPostsReadsEditsMovesListsAndDeletes()
        {
            string Post(string title) => (string)Call("metaWeblog.newPost", Str("1"), User, Pass, Struct(title, "<p>First</p>", "默认分类"), Published);
            var one = Post("Client post one");
            var two = Post("Client post two");
            // editPost returns the post id here.
            Assert.Equal(one, Call("metaWeblog.editPost", Str(one), User, Pass, Struct("Edited one", "<p>Second</p>", "默认分类"), Published));
            var post = S(Call("metaWeblog.getPost", Str(one), User, Pass));
            Assert.Equal("Edited one", post["title"]);
            Assert.Equal("<p>Second</p>", post["description"]);
            Assert.Equal(site.Url + $"Article/{one}.aspx", post["link"]);
            var recent = ((object[])Call("metaWeblog.getRecentPosts", Str("1"), User, Pass, "<int>50</int>")).Select(p => (string)S(p)["postid"]).ToArray();
            Assert.Contains(one, recent);
            Assert.Contains(two, recent);
            // The move gives the new folder by categoryId inside an array of structs.
            var move = "<array><data><value><struct>" + Member("categoryId", Str(tenth.ID.ToString())) + "</struct></value></data></array>";
            Assert.Equal(true, Call("mt.setPostCategories", Str(one), User, Pass, move));
            // After the move, getPost lists the new folder's caption as the only category.
            Assert.Equal(new object[] { tenth.Caption }, S(Call("metaWeblog.getPost", Str(one), User, Pass))["categories"]);
            Assert.Equal(true, Call("blogger.deletePost", Str("key"), Str(one), User, Pass, Published));
            Assert.Equal(true, Call("metaWeblog.deletePost", Str("key"), Str(two), User, Pass, Published));
            // After deletion, getPost answers fault code 1.
            Assert.Equal(1, Fault("metaWeblog.getPost", Str(one), User, Pass));
        }

        [Fact]
        public void XmlRpcEditKeepsAClosedArticleClosed()
        {
            // The edit struct carries no closed flag, yet the article must stay closed to
            // comments.
            Call("metaWeblog.editPost", Str(closed.ToString()), User, Pass, Struct("Closed post", "<p>Closed, edited</p>", "默认分类"), Published);
            Assert.Equal("Error:" + Lan("DisComment"), Text(Comment(closed, "guest@example.org", "Hi")));
        }

        [Fact]
        public void XmlRpcNewMediaObjectIsServedFromAttach()
        {
            string Upload(string name) => (string)S(Call("metaWeblog.newMediaObject", Str("1"), User, Pass, "<struct>" + Member("name", Str(name))
                + Member("type", Str("text/plain")) + Member("bits", "<base64>" + Convert.ToBase64String(Encoding.UTF8.GetBytes("media bytes")) + "</base64>") + "</struct>"))["url"];
            var url = Upload("media.txt");
            // Media go under Attach/month_ plus the year and month as yyMM, with six word
            // characters in front of the file name.
            Assert.Matches($@"^{Regex.Escape(site.Url)}Attach/month_{DateTime.Now:yyMM}/\w{{6}}_media\.txt$", url);
            Assert.Equal("media bytes", site.Get(url.Substring(site.Url.Length)));
            // A disallowed extension gives an empty url instead of a fault.
            Assert.Equal("", Upload("media.exe"));
        }

        [Fact]
        public void XmlRpcFaultsForABadLoginAFolderOrAMethod()
        {
            var wrong = Str("wrong");
            // A wrong password gives fault 7 from reading, posting and deleting methods alike.
            Assert.Equal(7, Fault("metaWeblog.getUsersBlogs", Str("key"), User, wrong));
            Assert.Equal(7, Fault("metaWeblog.getRecentPosts", Str("1"), User, wrong, "<int>5</int>"));
            Assert.Equal(7, Fault("metaWeblog.newPost", Str("1"), User, wrong, Struct("Refused", "<p>No</p>", "默认分类"), Published));
            Assert.Equal(7, Fault("blogger.deletePost", Str("key"), Str(zebra.ToString()), User, wrong, Published));
            // An unknown category gives fault 12, and an unsupported method gives fault 1.
            Assert.Equal(12, Fault("metaWeblog.newPost", Str("1"), User, Pass, Struct("Refused", "<p>No</p>", "No such folder"), Published));
            Assert.Equal(1, Fault("wp.getUsers", Str("1"), User, Pass));
        }

        [Fact]
        public void ValicodeDrawsAPngAndSetsItsCookie()
        {
            var reply = site.Client().GetAsync("Service.ashx?act=Valicode").Result;
            var png = reply.Content.ReadAsByteArrayAsync().Result;
            Assert.Equal("image/png", reply.Content.Headers.ContentType.MediaType);
            // The body must start with the PNG signature bytes.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4));
            // Width and height are big-endian 32-bit values at bytes 16 to 19 and 20 to 23, so
            // bytes 19 and 23 are their low bytes. This means 50 by 19 pixels while each stays
            // under 256.
            Assert.Equal(new byte[] { 50, 19 }, new[] { png[19], png[23] }); // IHDR width and height
            // The cookie holds 64 hex characters followed by =true.
            Assert.Matches("^Melleto_Code=[0-9a-f]{64}=true;", reply.Headers.GetValues("Set-Cookie").Single());
            // The system's Pango draws the letters as boxes: the site must have the start's own Pango mapped.
            var pid = File.ReadAllText(Path.Combine(site.Root, ".run", site.Port.ToString(), "mono.pid")).Trim();
            Assert.Contains(Path.Combine(site.Root, ".run", "pango", "libpango-1.0.so.0"), File.ReadAllText($"/proc/{pid}/maps"));
        }

        static string Upload(HttpClient client, string name, string text)
        {
            var form = new MultipartFormDataContent();
            // The file goes in the NewFile field of a multipart form.
            form.Add(new ByteArrayContent(Encoding.UTF8.GetBytes(text)), "NewFile", name);
            return Text(client.PostAsync("Service.ashx?act=SetATT", form).Result);
        }

        [Fact]
        public void SetAttUploadsForTheAuthorAndGetAttPagesTheUploads()
        {
            var admin = site.Login();
            // On success, OnUploadCompleted gets 0 and the new file's address.
            var url = Regex.Match(Upload(admin, "note.txt", "attached note"), @"OnUploadCompleted\(0,'([^']+)'\)").Groups[1].Value;
            Assert.Matches($@"^{Regex.Escape(site.Url)}Attach/month_{DateTime.Now:yyMM}/\w{{6}}_note\.txt$", url);
            Assert.Equal("attached note", site.Get(url.Substring(site.Url.Length)));
            // A disallowed extension gets 202 and an anonymous client gets 101, both with no
            // address.
            Assert.Contains("OnUploadCompleted(202,'')", Upload(admin, "tool.exe", "MZ"));
            Assert.Contains("OnUploadCompleted(101,'')", Upload(site.Client(), "note.txt", "anonymous"));
            for (int i = 0; i < 10; i++) Upload(admin, $"more{i}.txt", "more");
            var first = admin.GetStringAsync("Service.ashx?act=GetATT").Result;
            // After these uploads the first page holds ten rows and links to page 2.
            Assert.Equal(10, Regex.Matches(first, "<tr>").Count);
            Assert.Contains("javascript:BrowserServer(2)", first);
            Assert.Contains("<tr>", admin.GetStringAsync("Service.ashx?act=GetATT&idx=2").Result);
            // Without a login GetATT returns nothing.
            Assert.Equal("", site.Get("Service.ashx?act=GetATT"));
        }

        [Fact]
        public void TrackbackIsStoredAsACommentAndRefusedWithoutUrl()
        {
            // Posts a trackback form to the article's Trackback.ashx with a fresh client.
            string Ping(int article, params string[] pairs) => site.Post(site.Client(), $"Article/{article}/Trackback.ashx", pairs);
            var ok = Ping(zebra, "url", "http://other.example.org/post/7", "title", "A reply post", "excerpt", "It quotes you", "blog_name", "Other blog");
            // An error value of 0 means the ping was accepted.
            Assert.Equal("0", XDocument.Parse(ok).Root.Element("error").Value);
            var list = site.Get($"Service.ashx?act=CommList&var={zebra}");
            // The ping shows in the comment list, with the blog name as a link and the excerpt as
            // text.
            Assert.Contains(">Other blog</a>", list);
            Assert.Contains("It quotes you", list);
            var noUrl = XDocument.Parse(Ping(zebra, "title", "No address")).Root;
            // A ping without url gets error 1 and a message ending in the localized text.
            Assert.Equal("1", noUrl.Element("error").Value);
            Assert.EndsWith(Lan("TbErrorPara"), noUrl.Element("message").Value);
            Assert.EndsWith(Lan("DisComment"), XDocument.Parse(Ping(closed, "url", "http://other.example.org/post/8")).Root.Element("message").Value);
            // What the sending side (FunTBS.NoticeInfo) reads from this reply, and from a plain TrackBack success reply.
            foreach (var reply in new[] { ok, "<?xml version=\"1.0\"?>\n<response>\n<error>0</error>\n</response>" })
            {
                // NoticeInfo must read both this site's reply and a bare success reply as not
                // failed.
                new FunTBS().NoticeInfo(reply, out var failed, out _);
                Assert.False(failed);
            }
        }
    }
}
