/*
 * Runs one copy of the built site for the page tests and gives them a scripted browser to drive
 * it. The constructor copies the galtaVan folder to a fresh temp folder and clears its stored
 * data. It then picks a free loopback port, runs start.sh with that folder and port, and polls
 * error.aspx until it answers. Last, it does the admin's first setup, so the site's name is its
 * own URL. xUnit shares one fixture across the site collection and disposes it at the end, which
 * stops the server and deletes the copy.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace galtaVan.Tests
{
    /// <summary>
    /// Runs start.sh on a copy of the built site, on a free port, for the page tests.
    /// </summary>
    public class SiteFixture : IDisposable
    {
        public readonly string Site;
        public readonly string SiteName;
        public readonly string BaseUrl;
        private readonly Process server;

        public SiteFixture()
        {
            string repo = Repo();
            // The N format gives 32 hex digits with no hyphens, so each run gets its own folder.
            Site = Path.Combine(Path.GetTempPath(), "galtaVanSite" + Guid.NewGuid().ToString("N"));
            Copy(Path.Combine(repo, "galtaVan"), Site);
            // Deletes every .xml file and any rooms.config or users.config under amData;
            // seed/config.config matches none of these and is kept.
            foreach (string f in Directory.GetFiles(Path.Combine(Site, "amData"), "*.*", SearchOption.AllDirectories))
                if (f.EndsWith(".xml") || f.EndsWith("rooms.config") || f.EndsWith("users.config"))
                    File.Delete(f);

            // Port 0 lets the system choose a free port; the listener only reads that number and
            // is stopped so the server can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            SiteName = "http://localhost:" + port;
            BaseUrl = SiteName + "/galtaVan/amWeb/";

            server = Process.Start(new ProcessStartInfo("bash", Path.Combine(repo, "start.sh") + " " + Site + " " + port)
                { UseShellExecute = false });
            // Up to 240 tries a second apart, about four minutes. Send returns error pages as
            // text, so only failures without a response are swallowed. The loop itself never
            // fails; the setup check below reports a site that did not come up.
            for (int i = 0; i < 240; i++)
            {
                try { if (new Browser(this).Get("error.aspx").Contains("Please email")) break; }
                catch (WebException) { }
                Thread.Sleep(1000);
            }
            if (!FirstSetup(new Browser(this)).Contains("Configuration updated."))
                throw new Exception("the site did not start");
        }

        /// The checkout's root folder, the one that holds start.sh.
        public static string Repo()
        {
            string repo = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binary folder; the trailing slash is trimmed so that
            // GetDirectoryName yields the parent folder.
            while (!File.Exists(Path.Combine(repo, "start.sh")))
                repo = Path.GetDirectoryName(repo.TrimEnd('/'));
            return repo;
        }

        /// <summary>
        /// Data("") gives the data folder itself, ending in a slash.
        /// </summary>
        public string Data(string file) { return Site + "/amData/" + file; }

        public string Config(string key) { return new xmlLib().getConfigValue(key, Data("seed/config.config")); }

        public void SetConfig(string key, string value)
        {
            new xmlLib().updateConfigValue(key, value, Data("seed/config.config"));
        }

        /// The admin's first setup through adminMgr.aspx and setup.aspx; the site's own URL is its siteName.
        public string FirstSetup(Browser admin)
        {
            // The GET loads the form whose hidden fields Post sends back.
            admin.Get("adminMgr.aspx");
            return admin.Post("btnUpdateConfig", "txtSiteName", SiteName,
                "txtPass", "secret", "txtMaxRoomTime", "60", "txtGenClean", "30");
        }

        /// A public room of the admin's; returns its id.
        public string NewRoom(string name)
        {
            // Passes the copy's data folder.
            return DataFolder.MakeRoom(Data(""), name);
        }

        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string f in Directory.GetFiles(from))
                File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
            foreach (string d in Directory.GetDirectories(from))
                if (Path.GetFileName(d) != "obj")
                    Copy(d, Path.Combine(to, Path.GetFileName(d)));
        }

        public void Dispose()
        {
            // Sends SIGTERM through kill and waits for kill to finish, then gives the server up to
            // ten seconds before the copy is deleted.
            Process.Start("kill", "-TERM " + server.Id).WaitForExit();
            server.WaitForExit(10000);
            Directory.Delete(Site, true);
        }
    }

    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<SiteFixture> { }

    /// <summary>
    /// A user's browser: keeps its cookies, follows redirects and posts back a page's form.
    /// </summary>
    public class Browser
    {
        private readonly SiteFixture site;
        private readonly CookieContainer cookies = new CookieContainer();
        /// <summary>
        /// The last response's body and final URL; Post reads its form from Page and resolves the
        /// form's action against Url.
        /// </summary>
        public string Page = "";
        public string Url = "";

        public Browser(SiteFixture site) { this.site = site; }

        public string Get(string page)
        {
            // A relative page, query included, resolves under BaseUrl, for example error.aspx
            // becomes /galtaVan/amWeb/error.aspx.
            return Send(new Uri(new Uri(site.BaseUrl), page).ToString(), null);
        }

        /// Posts the last page's form as a browser would, with the given fields changed and the button pressed.
        public string Post(string button, params string[] fields)
        {
            var values = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(Page, "<input ([^>]*)>"))
            {
                string type = Attr(m.Value, "type"), name = Attr(m.Value, "name");
                // Sends hidden, text and password inputs, plus any input whose tag contains
                // checked, as with ticked boxes; other inputs, such as buttons, are left out.
                if (name != null && (type == "hidden" || type == "text" || type == "password" || m.Value.Contains("checked")))
                    values[name] = Attr(m.Value, "value") ?? "";
            }
            // The fields come in name and value pairs; an odd last entry is ignored.
            for (int i = 0; i + 1 < fields.Length; i += 2)
                values[fields[i]] = fields[i + 1];
            // A $ before the name posts it as __EVENTTARGET, the ASP.NET postback target;
            // otherwise it counts as a pressed submit button with the value go.
            if (button.StartsWith("$"))
                values["__EVENTTARGET"] = button.Substring(1);
            else
                values[button] = "go";
            var data = new StringBuilder();
            foreach (var v in values)
                data.Append(v.Key + "=" + Uri.EscapeDataString(v.Value) + "&");
            string action = Attr(Regex.Match(Page, "<form [^>]*>").Value, "action");
            return Send(new Uri(new Uri(Url), action).ToString(), data.ToString());
        }

        private static string Attr(string tag, string name)
        {
            // Only double-quoted attributes preceded by whitespace are found; the value is
            // HTML-decoded, so &amp; becomes &.
            Match m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
            return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : null;
        }

        private string Send(string url, string form)
        {
            var req = (HttpWebRequest)WebRequest.Create(url);
            req.CookieContainer = cookies;
            req.Timeout = 120000;
            if (form != null)
            {
                req.Method = "POST";
                req.ContentType = "application/x-www-form-urlencoded";
                byte[] body = Encoding.UTF8.GetBytes(form);
                using (Stream s = req.GetRequestStream()) s.Write(body, 0, body.Length);
            }
            HttpWebResponse resp;
            try { resp = (HttpWebResponse)req.GetResponse(); }
            catch (WebException e) when (e.Response != null) { resp = (HttpWebResponse)e.Response; }
            using (resp)
            using (var r = new StreamReader(resp.GetResponseStream()))
            {
                // ResponseUri is the address after any redirect, so a later Post resolves its
                // action against where the browser ended up.
                Url = resp.ResponseUri.ToString();
                Page = r.ReadToEnd();
                return Page;
            }
        }
    }
}
