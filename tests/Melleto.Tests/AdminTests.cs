/*
 * Drives the admin handler Control.ashx over HTTP through the shared SiteFixture, then checks each
 * act's effect on the public pages, the data classes or the XML-RPC endpoint. In these tests most
 * replies open with a digit: 0 when the session is not logged in, 1 when it is, and many acts add
 * a second digit, 1 for success and 0 for a refusal or a validation error. All tests in the Site
 * collection share one running site and database. That is why each test makes its own uniquely
 * named articles, folders, links and users, and deletes most of them before it ends. Article
 * builds the article form and NewId reads back the new article's ID.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Melleto.Core;
using Melleto.Data;
using Xunit;

namespace Melleto.Tests
{
    /// <summary>The admin panel's acts (Control.ashx), logged in through act=Autent as the panel's page does.</summary>
    [Collection("Site")]
    public class AdminTests
    {
        /// <summary>
        /// The collection's shared fixture, which supplies the base URL, logged-in clients, posting
        /// helpers and the XML-RPC call.
        /// </summary>
        readonly SiteFixture site;
        /// <summary>
        /// Static so it is shared across every test instance. Each Article call subtracts one more
        /// minute, so no two test articles get the same publish time. Interlocked keeps the count
        /// exact even if forms are built on several threads.
        /// </summary>
        static int minutes;

        /// <summary>
        /// xUnit passes in the Site collection's single fixture, so every test here talks to the
        /// same site.
        /// </summary>
        public AdminTests(SiteFixture site) => this.site = site;

        /// <summary>
        /// The act string is appended as is, so callers add extra query parameters to it, as in
        /// "Othset&amp;exe=1&amp;idx=1". The call blocks on Result.
        /// </summary>
        static string Get(HttpClient client, string act) => client.GetStringAsync("Control.ashx?act=" + act).Result;

        // The fields of the article form (AdmArtnew), each article a minute apart in the past.
        static string[] Article(string title, string labels = "", string ping = "", string body = null, params string[] more) => new[] {
            "naParent", "1", "naCaption", title, "naContent", body ?? "<p>" + title + " body</p>", "naLocale", "", "naAcccode", "",
            "naPublish", DateTime.Now.AddDays(-2).AddMinutes(-Interlocked.Increment(ref minutes)).ToString("yyyy-MM-dd HH:mm:ss"),
            "naLabels", labels, "naTrackback", ping }.Concat(more).ToArray();

        /// <summary>
        /// A successful article post contains $.Run(2,1,ID); for a reply holding "$.Run(2,1,42)"
        /// this returns 42. A reply without it leaves the group empty, and int.Parse then throws,
        /// failing the test at that point.
        /// </summary>
        static int NewId(string reply) => int.Parse(Regex.Match(reply, @"\$\.Run\(2,1,(\d+)\)").Groups[1].Value);

        [Fact]
        public void LoginChecksTheCaptchaThenTheCredentialsAndLogoutEndsTheSession()
        {
            // A fresh jar and client, so this session starts logged out and its logout cannot end
            // any other test's session.
            var jar = new SiteFixture.Jar();
            var client = site.Client(jar);
            // Before login the Autent form carries the captcha field, Navbar is empty and Idxman
            // answers only "0".
            Assert.Contains("name=\"suCode\"", Get(client, "Autent"));
            Assert.Equal("", Get(client, "Navbar"));
            Assert.Equal("0", Get(client, "Idxman"));
            // With the last argument false the captcha does not match, and that is reported before
            // the empty password is checked. Credentials are checked last, so a wrong password
            // only fails once captcha and fields pass.
            Assert.Equal("验证码错误", site.Autent(client, jar, "admin", "admin", false));
            Assert.Equal("用户名和密码不能为空", site.Autent(client, jar, "admin", ""));
            Assert.Equal("用户名或密码错误", site.Autent(client, jar, "admin", "wrong"));
            Assert.Equal("1", site.Autent(client, jar, "admin", "admin"));
            // After a good login the navigation bar starts with the user's name and includes item
            // 13.
            var navbar = Get(client, "Navbar");
            Assert.StartsWith("<p><span>admin</span></p>", navbar);
            Assert.Contains("<a id=\"itm_13\">", navbar);
            // Autout answers "True" and ends the session, so Navbar is empty again and Artnew
            // falls back to "0".
            Assert.Equal("True", Get(client, "Autout"));
            Assert.Equal("", Get(client, "Navbar"));
            // The data layer finds no author for ID 1 when the name and password are empty, so the
            // lookup needs matching credentials.
            Assert.Equal(0, new AuthorData().SelectAuthor(1, "", "").ID);
            Assert.Equal("0", Get(client, "Artnew"));
        }

        [Fact]
        public void IdxmanShowsTheOverviewWithoutTheMakersServer()
        {
            // Idxman contacts an upgrade server that is unreachable here. The overview must still
            // come back within ten seconds, showing the server error in CurVersion and the link to
            // the manual upgrade.
            var watch = Stopwatch.StartNew();
            var page = Get(site.Login(), "Idxman");
            Assert.True(watch.Elapsed.TotalSeconds < 10, "Idxman took " + watch.Elapsed);
            Assert.StartsWith("1<div id=\"AdmIdxman\">", page);
            Assert.Contains("<b id=\"CurVersion\">升级服务器错误</b>", page);
            Assert.Contains("Control.ashx?act=Automat&exe=Hand", page);
        }

        [Fact]
        public void OthsetRefreshesCachesAndRecountsAndThePagesStillServe()
        {
            var admin = site.Login();
            // Each Othset variant, exe 1 with idx 1 to 3 and exe 2 with idx 1 to 4, must answer
            // "1". The home page must then still render with the default folder.
            foreach (var act in new[] { "exe=1&idx=1", "exe=1&idx=2", "exe=1&idx=3", "exe=2&idx=1", "exe=2&idx=2", "exe=2&idx=3", "exe=2&idx=4" })
                Assert.Equal("1", Get(admin, "Othset&" + act));
            Assert.Contains("默认分类", site.Get(""));
        }

        [Fact]
        public void ArtnewPostsWithTagsAndItsTrackbackArrivesAsACommentOnTheTarget()
        {
            var admin = site.Login();
            // The ping address is the target article's trackback URL on this same site, so the
            // ping travels back through the site's own trackback handler.
            var target = site.NewPost("Trackback target", "<p>Waiting for pings</p>");
            var ping = site.Url + "Article/" + target + "/Trackback.ashx";
            Assert.StartsWith("1<div id=\"AdmArtmod\"><form id=\"vaForm\">", Get(admin, "Artnew"));
            // An empty title is refused with the error list, and no article is created.
            Assert.StartsWith("1<div id=\"nErr\"><ul><li>请输入文章标题</li></ul>", site.Post(admin, "Control.ashx?act=Artnew", Article("")));
            // The reply to a post with a ping reports the trackback outcome in a list item, beside
            // the success block.
            var reply = site.Post(admin, "Control.ashx?act=Artnew", Article("Pinging post", "AdmTagOne,AdmTagTwo", ping));
            Assert.StartsWith("1<div id=\"nSue\">", reply);
            Assert.Contains("<li>引用通告：", reply);
            var id = NewId(reply);
            var page = site.Get($"Article/{id}.aspx");
            Assert.Contains("Pinging post body", page);
            Assert.Contains("/Labels/AdmTagTwo/Index.aspx", page);
            var comment = site.Get($"Article/{target}.aspx");
            // The trackback is stored as a comment on the target that links back to the pinging
            // article. Its text is the title, a newline and the excerpt, as the trackback receiver
            // joins them. Here "Pinging post" and "Pinging post body" render joined by <br />.
            Assert.Contains($"<a href=\"{site.Url}Article/{id}.aspx\"", comment);
            Assert.Contains("Pinging post<br />Pinging post body", comment);
            // The pings that succeeded are kept with the article.
            Assert.Contains(ping + "</textarea>", Get(admin, $"Artmod&idx={id}"));
            // A ping answered with an error status, or with a page that is no trackback reply, fails.
            var failed = site.Post(admin, "Control.ashx?act=Artnew", Article("Unanswered pings", "", site.Url + "NoSuchPage.aspx\n" + site.Url));
            // An unreachable page and a page that is not a trackback reply still let the article
            // save. Neither address is kept, so the ping box comes back empty.
            Assert.StartsWith("1<div id=\"nSue\">", failed);
            Assert.Contains("></textarea>", Get(admin, $"Artmod&idx={NewId(failed)}"));
            // Labtab, the tag box's suggestions: every tag holding the typed text, the match in bold.
            Assert.Equal("<li title=\"AdmTagTwo\">Adm<b>TagT</b>wo</li>", Get(admin, "Labtab&dat=tagt"));
        }

        [Fact]
        public void ArticleIsListedTimedEditedAndDeleted()
        {
            // The "see" parameter filters Arttab by title text, so the new article's row is found
            // by "Zebra".
            var admin = site.Login();
            var form = Article("Zebra draft", "ZebraTag");
            var id = NewId(site.Post(admin, "Control.ashx?act=Artnew", form));
            Assert.Matches($"<tr id=\"lstArt_{id}\">.*Zebra draft", Get(admin, "Arttab&see=Zebra"));
            // Artdte returns the publish time in exactly the yyyy-MM-dd HH:mm:ss text that Article
            // posted.
            Assert.Equal(form[Array.IndexOf(form, "naPublish") + 1], Get(admin, $"Artdte&idx={id}"));
            var edit = Get(admin, $"Artmod&idx={id}");
            Assert.Contains($"name=\"naArtID\" value=\"{id}\"", edit);
            Assert.Contains("value=\"ZebraTag\"", edit);
            // Posting the form back with naArtID edits that article. Its labels are replaced, not
            // merged, so ZebraTag disappears from the page.
            Assert.StartsWith("1<div id=\"nSue\">", site.Post(admin, "Control.ashx?act=Artmod", Article("Zebra final", "ZebraEdited", "", null, "naArtID", id.ToString())));
            var page = site.Get($"Article/{id}.aspx");
            Assert.Contains("Zebra final body", page);
            Assert.Contains("/Labels/ZebraEdited/Index.aspx", page);
            Assert.DoesNotContain("/Labels/ZebraTag/", page);
            Assert.Contains("ZebraEdited", Get(admin, "Labtab&dat=zebra"));
            // The first delete answers "11". The second answers "10" because the article is
            // already gone.
            Assert.Equal("11", Get(admin, $"Artdel&var={id}"));
            Assert.Equal("10", Get(admin, $"Artdel&var={id}"));
            Assert.DoesNotContain($"lstArt_{id}", Get(admin, "Arttab&see=Zebra"));
            // The deleted article's only tag is gone from the suggestions and the tag cloud too.
            Assert.Equal("", Get(admin, "Labtab&dat=zebra"));
            // Once its only article is deleted, the tag drops out of the suggestions and the tag
            // cloud.
            Assert.DoesNotContain("ZebraEdited", site.Get("Labels/Index.aspx"));
        }

        [Fact]
        public void CattabAddsEditsPromotesAndDeletesAFolder()
        {
            var admin = site.Login();
            // Adding a folder answers "11" followed by its new tbody, whose ID carries the
            // folder's number.
            var add = site.Post(admin, "Control.ashx?act=Cattab&exe=1", "cName", "Admin folder", "cLink", "admfolder");
            var id = int.Parse(Regex.Match(add, @"^11<tbody id=""catV_(\d+)"">").Groups[1].Value);
            // An empty name is refused, and so is a link name already used by another folder.
            Assert.Equal("10请输入分类名称", site.Post(admin, "Control.ashx?act=Cattab&exe=1", "cName", "", "cLink", ""));
            Assert.Equal("10分类链接已经存在了", site.Post(admin, "Control.ashx?act=Cattab&exe=1", "cName", "Twin", "cLink", "admfolder"));
            // Editing answers with the folder's updated row, and its link opens the edit call
            // $.Run(3,2,0,id).
            Assert.StartsWith($"11<tr id=\"catS_{id}\"><td><a href=\"javascript:$.Run(3,2,0,{id});\">Renamed folder</a>",
                site.Post(admin, "Control.ashx?act=Cattab&exe=2", "cID", id.ToString(), "cName", "Renamed folder", "cLink", "admfolder"));
            // The public folder page is reached by the link name "admfolder", and it shows the new
            // caption.
            Assert.Contains("Renamed folder", site.Get("Folder/admfolder/Index.aspx"));
            // exe=3 promotes the folder, so it is listed before the default folder, catV_1. exe=4
            // deletes it.
            Assert.Equal("11", Get(admin, $"Cattab&exe=3&idx={id}"));
            var list = Get(admin, "Cattab");
            Assert.True(list.IndexOf($"catV_{id}\"") < list.IndexOf("catV_1\""));
            Assert.Equal("11", Get(admin, $"Cattab&exe=4&idx={id}"));
            Assert.DoesNotContain($"catV_{id}\"", Get(admin, "Cattab"));
        }

        [Fact]
        public void LnktabAddsEditsPromotesAndDeletesLinks()
        {
            var admin = site.Login();
            // Local helper that adds a link and parses its ID from the "11" reply's lnkV tbody.
            int Add(string name) => int.Parse(Regex.Match(site.Post(admin, "Control.ashx?act=Lnktab&exe=1", "nName", name, "nLink", "http://" + name + ".example/", "nDesc", "About " + name),
                @"^11<tbody id=""lnkV_(\d+)"">").Groups[1].Value);
            int first = Add("lnkfirst"), second = Add("lnksecond");
            // A link with a name but no address is refused.
            Assert.Equal("10请输入链接名称和地址", site.Post(admin, "Control.ashx?act=Lnktab&exe=1", "nName", "nolink", "nLink", "", "nDesc", ""));
            Assert.StartsWith($"11<tr id=\"lnkS_{second}\">", site.Post(admin, "Control.ashx?act=Lnktab&exe=2", "nID", second.ToString(), "nName", "lnkrenamed", "nLink", "http://lnksecond.example/", "nDesc", ""));
            // Promoting the second link puts its new name before the first link on the home page.
            // Both are then deleted.
            Assert.Equal("11", Get(admin, $"Lnktab&exe=3&idx={second}"));
            var home = site.Get("");
            Assert.True(home.IndexOf("lnkrenamed") >= 0 && home.IndexOf("lnkrenamed") < home.IndexOf("lnkfirst"));
            Assert.Equal("11", Get(admin, $"Lnktab&exe=4&idx={first}"));
            Assert.Equal("11", Get(admin, $"Lnktab&exe=4&idx={second}"));
            Assert.DoesNotContain("lnkrenamed", Get(admin, "Lnktab"));
        }

        [Fact]
        public void RemtabShieldsUnshieldsAndDeletesAComment()
        {
            var admin = site.Login();
            var post = site.NewPost("Moderated post", "<p>Moderated body</p>");
            // An anonymous client posts a comment through the public comment service, which the
            // admin then moderates.
            site.Post(site.Client(), "Service.ashx?act=CommPost", "ncParent", post.ToString(), "ncUsername", "Moderated",
                "ncUsermail", "moderated@example.org", "ncUsersite", "", "ncContent", "Please moderate me");
            // The comment's ID is taken from its Remtab row, found by the commenter name at the
            // start of the heading.
            var id = Regex.Match(Get(admin, "Remtab"), @"<tr id=""cv_(\d+)""><td><h5>Moderated ").Groups[1].Value;
            Assert.NotEqual("", id);
            // exe=2 shields the comment: it shows in the sid=1 list with class "can" and leaves
            // the article page. exe=3 restores it, and exe=1 deletes it.
            Assert.Equal("1", Get(admin, $"Remtab&exe=2&var={id}"));
            Assert.Contains($"<a id=\"cvOS_{id}\" class=\"can\"", Get(admin, "Remtab&sid=1"));
            Assert.DoesNotContain("Please moderate me", site.Get($"Article/{post}.aspx"));
            Assert.Equal("1", Get(admin, $"Remtab&exe=3&var={id}"));
            Assert.DoesNotContain($"cv_{id}\"", Get(admin, "Remtab&sid=1"));
            Assert.Contains("Please moderate me", site.Get($"Article/{post}.aspx"));
            Assert.Equal("1", Get(admin, $"Remtab&exe=1&var={id}"));
            Assert.DoesNotContain($"cv_{id}\"", Get(admin, "Remtab"));
        }

        [Fact]
        public void IdxsetSavesTheFormItShows()
        {
            var admin = site.Login();
            var form = Get(admin, "Idxset");
            // The form's text fields as shown (check boxes left unticked), posted back with a new description.
            var fields = Regex.Matches(form, @"<(?:input type=""text""|textarea) id=""\w+"" name=""(\w+)""[^>]*?(?:value=""([^""]*)"" />|>([^<]*)</textarea>)").Cast<Match>()
                .SelectMany(m => new[] { m.Groups[1].Value, WebUtility.HtmlDecode(m.Groups[2].Value + m.Groups[3].Value) }).ToArray();
            // Index of the value that follows "seDesc" in the name/value array.
            var desc = Array.IndexOf(fields, "seDesc") + 1;
            var old = fields[desc];
            fields[desc] = "Admin test description";
            // The new description is saved, the cache is refreshed, and the home page shows it at
            // once.
            Assert.Equal("11设置保存成功,缓存更新成功", site.Post(admin, "Control.ashx?act=Idxset", fields));
            Assert.Contains("<p class=\"explain\">Admin test description</p>", site.Get(""));
            // An empty site name is refused. The name is then set to Melleto so later tests see a
            // valid setting.
            fields[desc] = old;
            fields[Array.IndexOf(fields, "seName") + 1] = "";
            Assert.Equal("10请输入站点名称", site.Post(admin, "Control.ashx?act=Idxset", fields));
            fields[Array.IndexOf(fields, "seName") + 1] = "Melleto";
            Assert.StartsWith("11", site.Post(admin, "Control.ashx?act=Idxset", fields));
        }

        [Fact]
        public void AdsmanLansetAndMstmanSaveTheirSettings()
        {
            var admin = site.Login();
            // The filter word is saved and shown again in its textarea.
            Assert.Equal("1", site.Post(admin, "Control.ashx?act=Adsman", "amFilter", "admfilterword"));
            Assert.Contains(">admfilterword</textarea>", Get(admin, "Adsman"));
            // ET picks the Default theme and EL the zh_CN language, and both are then marked "cur"
            // in Lanset.
            Assert.Equal("1", Get(admin, "Lanset&exe=ET&var=Default"));
            Assert.Equal("1", Get(admin, "Lanset&exe=EL&var=zh_CN"));
            var looks = Get(admin, "Lanset");
            Assert.Matches("<a id=\"tDefault\"[^>]* class=\"cur\">", looks);
            Assert.Matches("<a id=\"azh_CN\"[^>]* class=\"cur\">", looks);
            // The mail settings are saved and shown again HTML-encoded, so the quotes in the user
            // name come back as &quot;.
            Assert.Equal("11设置保存成功", site.Post(admin, "Control.ashx?act=Mstman", "smHost", "127.0.0.1", "smPort", "2525", "smUser", "the \"blog\"", "smPass", "p", "smMail", "blog@example.org"));
            var mail = Get(admin, "Mstman");
            Assert.Contains("value=\"the &quot;blog&quot;\"", mail);
            Assert.Contains("value=\"2525\"", mail);
            Assert.Contains("value=\"blog@example.org\"", mail);
            // An empty password makes the mail server setting incomplete, so it is refused.
            Assert.Equal("10邮件服务器设置不完整或有误", site.Post(admin, "Control.ashx?act=Mstman", "smHost", "127.0.0.1", "smPort", "2525", "smUser", "u", "smPass", "", "smMail", "blog@example.org"));
        }

        [Fact]
        public void DatmanCompressesBacksUpDownloadsMailsRestoresAndDeletes()
        {
            var admin = site.Login();
            // The size text uses the form DbSize builds: 1536 bytes gives "1.50 KB", and 1048576
            // or more gives MB.
            Assert.Matches(@"^1\d+\.\d\d [KM]B$", Get(admin, "Datman&exe=ZIP"));
            // A backup is named after the database file and a fourteen-digit timestamp, and it
            // appears in the Datman list.
            var name = Regex.Match(Get(admin, "Datman&exe=BAK"), @"<span>(Melleto_\d{14}\.db)</span>").Groups[1].Value;
            Assert.NotEqual("", name);
            Assert.Contains(name, Get(admin, "Datman"));
            // The download is sent as an attachment. The body begins with the 15-character SQLite
            // file header, so it is the database file.
            var file = admin.GetAsync("Control.ashx?act=Downbak&dat=" + name).Result;
            Assert.Equal("attachment", file.Content.Headers.ContentDisposition.DispositionType);
            Assert.Equal("SQLite format 3", Encoding.ASCII.GetString(file.Content.ReadAsByteArrayAsync().Result, 0, 15));
            // Without a login the same download answers nothing.
            Assert.Equal("", site.Get("Control.ashx?act=Downbak&dat=" + name));
            // SED mails the backup through the mail server set in Mstman: here a local one.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var output = new StringBuilder();
            // aiosmtpd listens on that port and prints each message it receives to standard
            // output. -u keeps that output unbuffered so lines arrive promptly.
            using (var smtp = new Process { StartInfo = new ProcessStartInfo("/usr/bin/python3", $"-u -m aiosmtpd -n -l 127.0.0.1:{port}") { UseShellExecute = false, RedirectStandardOutput = true } })
            {
                // Output lines arrive on another thread, so the buffer is read and written only
                // under the lock.
                smtp.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
                smtp.Start();
                smtp.BeginOutputReadLine();
                try
                {
                    // Waits up to 100 × 100 ms, ten seconds, for the server to accept a connection
                    // before the mail is sent.
                    for (int i = 0; i < 100; i++) { try { new TcpClient("127.0.0.1", port).Close(); break; } catch (SocketException) { Thread.Sleep(100); } }
                    Assert.StartsWith("11", site.Post(admin, "Control.ashx?act=Mstman", "smHost", "127.0.0.1", "smPort", port.ToString(), "smUser", "u", "smPass", "p", "smMail", "backup@example.org"));
                    // The reply is the handler's "1" followed by the mail routine's own "1" and
                    // the recipient.
                    Assert.Equal("11备份已发送到 backup@example.org", Get(admin, "Datman&exe=SED&dat=" + name));
                    string Received() { lock (output) return output.ToString(); }
                    // Waits up to five seconds for the attachment's file name to appear in the
                    // received message.
                    for (int i = 0; i < 50 && !Received().Contains("filename=" + name); i++) Thread.Sleep(100);
                    Assert.Contains("filename=" + name, Received());
                }
                finally { smtp.Kill(); smtp.WaitForExit(); }
            }
            // Restoring closes the pooled connections before copying the backup over the database.
            // Arttab must still answer afterwards, so the restored file is usable.
            Assert.Contains(name, Get(admin, "Datman&exe=RES&dat=" + name));
            Assert.StartsWith("1<div id=\"AdmManArticle\">", Get(admin, "Arttab"));
            // Deleting removes the backup from the list that is returned.
            Assert.DoesNotContain(name, Get(admin, "Datman&exe=DEL&dat=" + name));
        }

        [Fact]
        public void DatmanRunsSqlAndChangesDomains()
        {
            var admin = site.Login();
            // Statements separated by a newline run together. A failure reports the SQLite
            // message, and empty SQL is refused.
            Assert.Equal("11SQL语句执行成功", site.Post(admin, "Control.ashx?act=Datman&exe=SQL", "doSQL", "CREATE TABLE T_Admin(A INTEGER);\nDROP TABLE T_Admin"));
            Assert.Equal("10SQL语句执行失败：SQL logic error\nno such table: T_None", site.Post(admin, "Control.ashx?act=Datman&exe=SQL", "doSQL", "SELECT * FROM T_None"));
            Assert.Equal("10SQL语句不能为空", site.Post(admin, "Control.ashx?act=Datman&exe=SQL", "doSQL", ""));
            var id = NewId(site.Post(admin, "Control.ashx?act=Artnew", Article("Moved link", "", "", "<p><a href=\"http://old-host.example/x\">here</a></p>")));
            // The domain change rewrites the old prefix inside stored article content, so the
            // article's link now points at the new host.
            Assert.Equal("11域名替换成功", site.Post(admin, "Control.ashx?act=Datman&exe=DOM", "oDOM", "http://old-host.example/", "nDOM", "http://new-host.example/"));
            Assert.Contains("http://new-host.example/x", site.Get($"Article/{id}.aspx"));
            Assert.Equal("10原域名和新域名都不能为空", site.Post(admin, "Control.ashx?act=Datman&exe=DOM", "oDOM", "", "nDOM", "http://new-host.example/"));
        }

        [Fact]
        public void ResnewSavesDraftsThatRestabLists()
        {
            var admin = site.Login();
            // Draft idx 0 creates a draft, and the reply starts with its ID and "||". Posting with
            // that ID updates the same draft.
            var id = Regex.Match(site.Post(admin, "Control.ashx?act=Resnew", "idx", "0", "dat", "<p>First draft</p>"), @"^(\d+)\|\|").Groups[1].Value;
            Assert.NotEqual("", id);
            Assert.StartsWith(id + "||", site.Post(admin, "Control.ashx?act=Resnew", "idx", id, "dat", "<p>Second draft</p>"));
            Assert.Contains($"<div id=\"idx_{id}\"><p>Second draft</p></div>", Get(admin, "Restab"));
            // An anonymous client gets an empty reply, and no draft is saved.
            Assert.Equal("", site.Post(site.Client(), "Control.ashx?act=Resnew", "idx", "0", "dat", "<p>Anonymous draft</p>"));
        }

        [Fact]
        public void AuttabAddsAPublisherWhoIsRefusedTheManagersActs()
        {
            var admin = site.Login();
            // uGrade 1 is the publisher grade, and the new user's ID comes from its autV tbody.
            var add = site.Post(admin, "Control.ashx?act=Auttab&exe=1", "uName", "publisher", "uMail", "publisher@example.org", "uGrade", "1", "uPass", "pubpass");
            var id = Regex.Match(add, @"^11<tbody id=""autV_(\d+)"">").Groups[1].Value;
            Assert.NotEqual("", id);
            // A name already taken is refused, and so is an empty password for a new user.
            Assert.Equal("10该昵称已被注册用户使用", site.Post(admin, "Control.ashx?act=Auttab&exe=1", "uName", "publisher", "uMail", "other@example.org", "uGrade", "1", "uPass", "x"));
            Assert.Equal("10请输入密码", site.Post(admin, "Control.ashx?act=Auttab&exe=1", "uName", "nopass", "uMail", "nopass@example.org", "uGrade", "1", "uPass", ""));
            Assert.Contains("publisher@example.org", Get(admin, "Auttab"));

            // The publisher sees and edits only its own articles. Every manager-only act answers
            // with a refusal, and Downbak answers nothing.
            var publisher = site.Login("publisher", "pubpass");
            var own = NewId(site.Post(publisher, "Control.ashx?act=Artnew", Article("Publisher post")));
            var theirs = NewId(site.Post(admin, "Control.ashx?act=Artnew", Article("Manager post")));
            var list = Get(publisher, "Arttab");
            Assert.Contains($"lstArt_{own}\"", list);
            Assert.DoesNotContain($"lstArt_{theirs}\"", list);
            Assert.Contains("<div id=\"nErr\">", Get(publisher, $"Artmod&idx={theirs}"));
            Assert.Equal("10", Get(publisher, $"Artdel&var={theirs}"));
            Assert.Equal("10你没有权限修改博客设置", site.Post(publisher, "Control.ashx?act=Idxset", "seName", "Taken", "seMail", "x@example.org"));
            Assert.Equal("10你没有权限操作分类", site.Post(publisher, "Control.ashx?act=Cattab&exe=1", "cName", "Taken", "cLink", ""));
            Assert.Equal("10你没有权限操作邮件服务器", site.Post(publisher, "Control.ashx?act=Mstman", "smHost", "h"));
            Assert.Equal("1你没有权限进行数据管理操作", Get(publisher, "Datman&exe=BAK"));
            Assert.Equal("1你没有权限管理用户", Get(publisher, "Auttab"));
            Assert.Equal("", Get(publisher, "Downbak&dat=x"));

            // Dropping the grade to 0 removes the right to post. Deleting the user ends its
            // session and removes its article too.
            Assert.StartsWith($"11<tr id=\"autS_{id}\">", site.Post(admin, "Control.ashx?act=Auttab&exe=2", "uID", id, "uName", "publisher", "uMail", "publisher@example.org", "uGrade", "0", "uPass", ""));
            Assert.Equal("1你没有权限发表文章", site.Post(publisher, "Control.ashx?act=Artnew", Article("Refused post")));
            Assert.Equal("11", Get(admin, $"Auttab&exe=4&idx={id}"));
            Assert.Equal("", Get(publisher, "Navbar"));
            Assert.DoesNotContain("Publisher post", site.Get($"Article/{own}.aspx"));
            // Removes the manager's article left from this test.
            Assert.Equal("11", Get(admin, $"Artdel&var={theirs}"));
        }

        [Fact]
        public void PublishersReachOnlyTheirOwnArticlesAndAManagerReachesAll()
        {
            var admin = site.Login();
            // Adds a publisher whose password equals its name, and returns its ID from the "11"
            // reply.
            int Add(string name) => int.Parse(Regex.Match(site.Post(admin, "Control.ashx?act=Auttab&exe=1", "uName", name, "uMail", name + "@example.org",
                "uGrade", "1", "uPass", name), @"^11<tbody id=""autV_(\d+)"">").Groups[1].Value);
            var writerId = Add("writer");
            var strangerId = Add("stranger");
            var writer = site.Login("writer", "writer");
            var stranger = site.Login("stranger", "stranger");
            var own = NewId(site.Post(writer, "Control.ashx?act=Artnew", Article("Writer post")));
            var managers = NewId(site.Post(admin, "Control.ashx?act=Artnew", Article("Manager post for moving")));
            var folder = Regex.Match(site.Post(admin, "Control.ashx?act=Cattab&exe=1", "cName", "Moved here", "cLink", ""), @"catV_(\d+)").Groups[1].Value;
            // Moves an article into the new folder over XML-RPC, logging in as the given user with
            // that same name as password.
            string Move(string user, int id) => site.Rpc("mt.setPostCategories", SiteFixture.Str(id.ToString()), SiteFixture.Str(user), SiteFixture.Str(user),
                "<array><data><value><struct><member><name>categoryId</name><value><string>" + folder + "</string></value></member></struct></value></data></array>");

            // ValidateArticle finds an article only for its own author, returning ID 0 for anyone
            // else.
            Assert.Equal(0, new RecordData().ValidateArticle(own, strangerId).ID);
            Assert.Equal(own, new RecordData().ValidateArticle(own, writerId).ID);
            Assert.Contains("<div id=\"nErr\">", Get(stranger, $"Artmod&idx={own}"));
            Assert.DoesNotContain("Writer post", site.Rpc("metaWeblog.getRecentPosts", SiteFixture.Str("1"), SiteFixture.Str("stranger"), SiteFixture.Str("stranger"), "<int>50</int>"));
            // A publisher may not move a manager's article, while a manager may move a
            // publisher's.
            Assert.Contains("<boolean>0</boolean>", Move("stranger", managers));
            Assert.Contains("<boolean>1</boolean>", Move("admin", own));
            Assert.Equal("10", Get(stranger, $"Artdel&var={own}"));
            Assert.Contains("Writer post", site.Get($"Article/{own}.aspx"));

            // Reads an author's post count from the full author list, so each call sees the
            // current count.
            int Posts(int id) => new AuthorData().SelectAuthor().Cast<AuthorItem>().First(a => a.ID == id).NumPost;
            var adminPosts = Posts(1);
            Assert.Equal(1, Posts(writerId));
            // The manager's delete lowers only the writer's count, so posts are counted against
            // their author, not the one deleting.
            Assert.Equal("11", Get(admin, $"Artdel&var={own}"));
            Assert.Equal(0, Posts(writerId));
            Assert.Equal(adminPosts, Posts(1));
            Assert.Equal("11", Get(admin, $"Artdel&var={managers}"));
            Assert.Equal("11", Get(admin, $"Cattab&exe=4&idx={folder}"));
        }
    }
}
