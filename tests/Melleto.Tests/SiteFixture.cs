using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Melleto.Tests
{
    /// <summary>
    /// The site started the README way (run.sh start) on a copy of the site root with a fresh
    /// database, on a free port of 127.0.0.1; stopped when the tests end.
    /// </summary>
    public class SiteFixture : IDisposable
    {
        public readonly string Root, Site, Url;
        public readonly int Port;

        public SiteFixture()
        {
            Root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(Root, "run.sh"))) Root = Path.GetDirectoryName(Root);
            Site = Path.Combine(Path.GetTempPath(), "melleto-site-" + Guid.NewGuid().ToString("N"));
            Copy(Path.Combine(Root, "Melleto.Web"), Site);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = $"http://127.0.0.1:{Port}/";
            Run("start", Port.ToString(), Site);
            // Tests that write to the site's database directly use the data layer on it.
            Data.SiteSQL.Conn = "Data Source=" + Path.Combine(Site, "App_Data", "Melleto.db");
        }

        static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (var file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (var dir in Directory.GetDirectories(from))
            {
                var name = Path.GetFileName(dir);
                if (name != "App_Data" && name != "Errors" && name != "Attach" && name != "obj") Copy(dir, Path.Combine(to, name));
            }
        }

        void Run(params string[] args)
        {
            var psi = new ProcessStartInfo("bash", "run.sh " + string.Join(" ", args)) { WorkingDirectory = Root, UseShellExecute = false };
            using (var p = Process.Start(psi)) p.WaitForExit();
        }

        /// <summary>
        /// A browser's cookies. Mono writes "domain=;" when SiteDomain is empty, which browsers
        /// ignore but CookieContainer refuses, so the cookies are kept here by name.
        /// </summary>
        public class Jar : DelegatingHandler
        {
            public readonly Dictionary<string, string> Cookies = new Dictionary<string, string>();
            public Jar() : base(new HttpClientHandler { UseCookies = false, AllowAutoRedirect = false }) { }

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken token)
            {
                if (Cookies.Count > 0) request.Headers.Add("Cookie", string.Join("; ", Cookies.Select(c => c.Key + "=" + c.Value)));
                var response = await base.SendAsync(request, token);
                if (response.Headers.TryGetValues("Set-Cookie", out var lines))
                    foreach (var m in lines.Select(line => Regex.Match(line, @"^([^=]+)=([^;]*)(?:.*expires=([^;]+))?")))
                        if (m.Groups[3].Success && DateTime.Parse(m.Groups[3].Value) < DateTime.Now) Cookies.Remove(m.Groups[1].Value);
                        else Cookies[m.Groups[1].Value] = m.Groups[2].Value;
                return response;
            }
        }

        /// <summary>A client with its own cookies, as one browser.</summary>
        public HttpClient Client(Jar jar = null)
        {
            var client = new HttpClient(jar ?? new Jar()) { BaseAddress = new Uri(Url) };
            client.DefaultRequestHeaders.UserAgent.ParseAdd("Mozilla/5.0 (X11; Linux x86_64) Firefox/120.0");
            return client;
        }

        static int codes;

        /// <summary>
        /// Showing the captcha (Service.ashx?act=Valicode) adds SHAEncode(code) as a key of the
        /// Melleto_Code cookie; the browser then types the code, in any case, on the login form.
        /// </summary>
        public string Autent(HttpClient client, Jar jar, string name, string pass, bool typeCode = true)
        {
            var code = "K" + Interlocked.Increment(ref codes) + "Q";
            jar.Cookies["Melleto_Code"] = Core.SiteFun.SHAEncode(code) + "=true";
            return Post(client, "Control.ashx?act=Autent", "suName", name, "suPass", pass, "suCode", typeCode ? code.ToLower() : "", "suSave", "True");
        }

        public HttpClient Login(string name = "admin", string pass = "admin")
        {
            var jar = new Jar();
            var client = Client(jar);
            Assert.Equal("1", Autent(client, jar, name, pass));
            return client;
        }

        /// <summary>Drops the site's caches (the admin's "refresh caches"), after a test wrote to its database directly.</summary>
        public void ResetCaches() => Assert.Equal("1", Login().GetStringAsync("Control.ashx?act=Othset&exe=1&idx=1").Result);

        public string Get(string path) => Client().GetStringAsync(path).Result;

        public string Post(HttpClient client, string path, params string[] pairs)
        {
            var form = new StringBuilder();
            for (int i = 0; i < pairs.Length; i += 2)
                form.Append(i == 0 ? "" : "&").Append(Uri.EscapeDataString(pairs[i])).Append('=').Append(Uri.EscapeDataString(pairs[i + 1]));
            var content = new StringContent(form.ToString(), Encoding.UTF8, "application/x-www-form-urlencoded");
            return client.PostAsync(path, content).Result.Content.ReadAsStringAsync().Result;
        }

        /// <summary>Calls an XML-RPC method with the given param values (already typed XML).</summary>
        public string Rpc(string method, params string[] values)
        {
            var body = new StringBuilder("<?xml version=\"1.0\"?><methodCall><methodName>" + method + "</methodName><params>");
            foreach (var v in values) body.Append("<param><value>").Append(v).Append("</value></param>");
            body.Append("</params></methodCall>");
            var content = new StringContent(body.ToString(), Encoding.UTF8, "text/xml");
            return Client().PostAsync("XMLRPC.ashx", content).Result.Content.ReadAsStringAsync().Result;
        }

        public static string Str(string s) => "<string>" + System.Security.SecurityElement.Escape(s) + "</string>";

        /// <summary>Posts an article through metaWeblog.newPost as the administrator; returns its id.</summary>
        public int NewPost(string title, string body, string folder = "默认分类", bool publish = true)
        {
            var post = "<struct><member><name>title</name><value>" + Str(title) + "</value></member>"
                + "<member><name>description</name><value>" + Str(body) + "</value></member>"
                + "<member><name>dateCreated</name><value><dateTime.iso8601>" + DateTime.Now.ToString("yyyyMMdd'T'HH:mm:ss") + "</dateTime.iso8601></value></member>"
                + "<member><name>categories</name><value><array><data><value>" + Str(folder) + "</value></data></array></value></member></struct>";
            var reply = Rpc("metaWeblog.newPost", Str("1"), Str("admin"), Str("admin"), post, "<boolean>" + (publish ? 1 : 0) + "</boolean>");
            return int.Parse(Regex.Match(reply, @"<string>(?:<!\[CDATA\[)?(\d+)").Groups[1].Value);
        }

        public void Dispose()
        {
            Run("stop", Port.ToString());
            try { Directory.Delete(Site, true); } catch (IOException) { }
        }
    }

    [CollectionDefinition("Site")]
    public class SiteCollection : ICollectionFixture<SiteFixture> { }
}
