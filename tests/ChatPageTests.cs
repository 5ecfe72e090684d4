/*
 * Exercises the user-facing pages through a Browser against the shared site. These are login,
 * registration, chat, message posting, private rooms, keep-alive, transcript, logoff and the
 * health check. The site runs without a valid licence, so any path that gets past the login checks
 * ends on the licence error, and the tests take that text as proof of success. Setup goes directly
 * through chatShared and xmlLib on the site's data folder, and results are read back from room XML
 * files, rooms.config and users.config. Names get random suffixes so tests sharing the site do not
 * collide.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using Xunit;

namespace galtaVan.Tests
{
    [Collection("site")]
    public class ChatPageTests
    {
        /// <summary>
        /// The exact error the unlicensed site shows. Seeing it means the request passed every
        /// login or session check first.
        /// </summary>
        private const string LicenceError = "License error: License Invalid(301) Please contact the software vendor.";
        private readonly SiteFixture site;
        private readonly Browser user;
        private readonly chatShared cls = new chatShared();

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own Browser and
        /// session.
        /// </summary>
        public ChatPageTests(SiteFixture site) { this.site = site; user = new Browser(site); }

        /// <summary>
        /// Appends the first six hex digits of a new Guid, so "ann" becomes "ann" plus six
        /// characters.
        /// </summary>
        private static string Unique(string name) { return name + Guid.NewGuid().ToString("N").Substring(0, 6); }

        private static string Label(string page, string id)
        {
            // Reads the text of the element with the given id. It returns empty when the id is not
            // on the page.
            return Regex.Match(page, "id=\"" + id + "\"[^>]*>([^<]*)").Groups[1].Value;
        }

        /// <summary>
        /// Builds a query from name/value pairs, escaping only the values. For example
        /// ("login.aspx", "src", "adminmgr") requests login.aspx?src=adminmgr. A trailing unpaired
        /// item is skipped because the loop needs i + 1 in range.
        /// </summary>
        private string Get(string page, params string[] query)
        {
            for (int i = 0; i + 1 < query.Length; i += 2)
                page += (i == 0 ? "?" : "&") + query[i] + "=" + Uri.EscapeDataString(query[i + 1]);
            return user.Get(page);
        }

        private string RoomFile(string rid) { return File.ReadAllText(site.Data("msg/" + rid + ".xml")); }

        /// <summary>
        /// The default IP matches the Browser's loopback address. Login checks forbid by IP as well
        /// as by name, so users who will be forbidden are given their own address.
        /// </summary>
        private string Register(string name, string ip = "127.0.0.1")
        {
            cls.doRegister(name, "pw", name + "@example.com", site.Data("seed/users.config"), ip);
            return name;
        }

        /// Logs the browser in through login.aspx, whose session then holds the user's id.
        private string LogIn(string name)
        {
            // Loads the login page first so the post carries its form state. The licence error is
            // the expected result of a good login, after which the session holds this user.
            Register(name);
            Get("login.aspx");
            Assert.Contains(LicenceError, user.Post("btnLogin", "txtUserid", name, "txtPassword", "pw"));
            return name;
        }

        /// <summary>
        /// Creates a room with a unique name and puts each given user in it, and returns the room
        /// id.
        /// </summary>
        private string RoomWith(params string[] users)
        {
            string rid = site.NewRoom(Unique("Room"));
            foreach (string u in users)
                cls.addUserToRoom(u, rid, site.Data(""));
            return rid;
        }

        /// <summary>
        /// Rewrites one attribute on the first node that matches the XPath. It fails if nothing
        /// matches, because the cast yields null.
        /// </summary>
        private void SetAttribute(string file, string xpath, string name, string value)
        {
            var doc = new XmlDocument();
            doc.Load(file);
            ((XmlElement)doc.SelectSingleNode(xpath)).SetAttribute(name, value);
            doc.Save(file);
        }

        [Fact]
        public void LoginListsTheRoomsAndLetsOnlyTheRightUserIn()
        {
            // Eve gets her own IP so that forbidding her does not also forbid the loopback users.
            string ann = Register(Unique("ann")), forbidden = Register(Unique("eve"), "10.9.9.1");
            new xmlLib().setUserStatus(forbidden, site.Data("seed/users.config"), "forbid");
            string rid = RoomWith(ann);
            string roomName = new xmlLib().getRoomParam(rid, site.Data(""), "roomName");
            // The login list shows each room as its name, two spaces, then its active user count.
            Assert.Contains(roomName + "  (1 active users)", Get("login.aspx"));

            // Posting the full list text selects that room. After the login the browser has been
            // sent to error.aspx, so the login page is loaded again.
            Assert.Contains(LicenceError, user.Post("btnLogin", "txtUserid", ann, "txtPassword", "pw", "lbRooms", roomName + "  (1 active users)"));
            Assert.Contains("error.aspx", user.Url);
            Get("login.aspx");
            Assert.Equal("Wrong user name. Please try again or register", Label(user.Post("btnLogin", "txtUserid", "nobody", "txtPassword", "pw"), "lbAccess"));
            Assert.Equal("Wrong password. Try again", Label(user.Post("btnLogin", "txtUserid", ann, "txtPassword", "bad"), "lbAccess"));
            Assert.StartsWith("You are not allowed", Label(user.Post("btnLogin", "txtUserid", forbidden, "txtPassword", "pw"), "lbAccess"));
        }

        [Fact]
        public void RegisterSavesTheUserAndRefusesATakenName()
        {
            string name = Unique("reg");
            site.NewRoom(Unique("Room"));
            Get("login.aspx");
            // Switches the form to registration, which shows the new-user fields and hides the
            // login ones. Leaving out the email gives the all-fields message.
            string page = user.Post("$btnRegLabel");
            Assert.Contains("txtNewuserid", page);
            Assert.DoesNotContain("txtUserid", page);
            Assert.Equal("Please enter all required information!", Label(user.Post("btnRegister", "txtNewuserid", name, "txtNewpassword", "pw"), "lbAccess"));

            Assert.Contains(LicenceError, user.Post("btnRegister", "txtNewuserid", name, "txtNewpassword", "pw", "txtNewemail", "r@example.com"));
            Assert.Equal("ok", cls.checkLogin(name, "pw", site.Data("seed/users.config")));
            // The stored password carries a pbkdf2: prefix, never the plain text. The status is
            // active and the IP is the request's address.
            Assert.Matches("<name>" + name + "</name>\n    <pass>pbkdf2:[^<]+</pass>\n    <ustatus>active</ustatus>\n    <IP>127.0.0.1</IP>\n    <email>r@example.com</email>",
                File.ReadAllText(site.Data("seed/users.config")));

            Get("login.aspx");
            user.Post("$btnRegLabel");
            Assert.Equal("User Taken.Please try again!", Label(user.Post("btnRegister", "txtNewuserid", name, "txtNewpassword", "pw", "txtNewemail", "r@example.com"), "lbAccess"));
        }

        [Fact]
        public void NicknameEntersTheChatWhenNoLoginIsRequired()
        {
            string nick = Unique("nick");
            site.NewRoom(Unique("Room"));
            // The finally block restores loginReq even when an assertion fails, so later tests in
            // the collection still need a login.
            site.SetConfig("siteState", "noLogin");
            try
            {
                string page = Get("login.aspx");
                Assert.Contains("txtNick", page);
                Assert.DoesNotContain("txtUserid", page);
                Assert.Contains(LicenceError, user.Post("goNick", "txtNick", nick));
                // Entering by nickname registers that nickname with the fixed password
                // noChatPassRequired.
                Assert.Equal("ok", cls.checkLogin(nick, "noChatPassRequired", site.Data("seed/users.config")));
            }
            finally { site.SetConfig("siteState", "loginReq"); }
        }

        [Fact]
        public void AdminLoginLeadsToSetup()
        {
            // With src=adminmgr the page shows only the admin login fields. A correct password
            // lands on setup, which is recognised by its site-name box.
            string page = Get("login.aspx", "src", "adminmgr");
            Assert.Contains("txtAdmin", page);
            Assert.DoesNotContain("txtUserid", page);
            Assert.DoesNotContain("txtNick", page);
            Assert.Equal("Invalid login. Try again!", Label(user.Post("btnAdminLogin", "txtAdmin", "admin", "txtAdminPass", "wrong"), "lbAdminAccess"));
            Assert.Contains("txtSiteName", user.Post("btnAdminLogin", "txtAdmin", "admin", "txtAdminPass", "secret"));
        }

        [Fact]
        public void LoginUnderAnotherHostNameIsRefused()
        {
            // This is the same server under another host name. The check of the licence URL
            // refuses it before any login.
            Assert.Contains("The chat Url is not consistent with the license url.", user.Get(site.BaseUrl.Replace("localhost", "127.0.0.1") + "login.aspx"));
        }

        [Fact]
        public void GeneralCleanArchivesIdleRooms()
        {
            // The public room holds ann. The private room is made directly, with its id also used
            // as its name and bob as its owner.
            string pub = RoomWith("ann"), priv = "PRIV" + Unique("");
            DataFolder.MakeRoom(site.Data(""), priv, "bob", priv, true);
            // Two hours back counts as idle for both rooms. Backdating lastGenClean makes a
            // general clean due on the next request.
            string old = DateTime.Now.AddHours(-2).ToString();
            SetAttribute(site.Data("msg/" + pub + ".xml"), "/room", "rtimestamp", old);
            SetAttribute(site.Data("msg/" + priv + ".xml"), "/room", "rtimestamp", old);
            SetAttribute(site.Data("seed/rooms.config"), "/configuration", "lastGenClean", old);

            // Just loading the login page runs the due clean. Both rooms get an archive copy named
            // after their id. The public room is emptied and kept, and the private one is deleted
            // and dropped from rooms.config.
            Get("login.aspx");
            Assert.Single(Directory.GetFiles(site.Data("msg/msgArchive"), pub + "-*.xml"));
            Assert.Single(Directory.GetFiles(site.Data("msg/msgArchive"), priv + "-*.xml"));
            Assert.DoesNotContain("ann", RoomFile(pub));
            Assert.False(File.Exists(site.Data("msg/" + priv + ".xml")));
            Assert.DoesNotContain(priv, File.ReadAllText(site.Data("seed/rooms.config")));
        }

        [Fact]
        public void ChatPageTakesOnlyTheLoggedInUserAndEndsOnTheLicenceError()
        {
            string rid = RoomWith();
            // A uid in the query is not enough: chat.aspx needs that user logged in on the
            // session.
            Assert.Contains("user parameter missing or not logged in.", Get("chat.aspx", "ctype", "", "rid", rid, "rname", "Room", "uid", "ann"));
            LogIn("ann");
            Assert.Contains(LicenceError, Get("chat.aspx", "ctype", "", "rid", rid, "rname", "Room", "uid", "ann"));
        }

        [Fact]
        public void SendAddsPublicAndPrivateMessages()
        {
            string rid = RoomWith("ann", "bob");
            LogIn("ann");
            // Bob is not the session user, so this post is not stored. The empty message below is
            // not stored either, which leaves exactly two messages.
            Get("msgc.aspx", "uid", "bob", "roomMsg", rid, "msg", "not bob", "fColor", "#ff0000");
            Get("msgc.aspx", "uid", "ann", "roomMsg", rid, "msg", "hello all", "fColor", "#ff0000");
            Get("msgc.aspx", "uid", "ann", "roomMsg", rid, "msg", "psst", "fColor", "#ff0000", "friend", "bob");
            Get("msgc.aspx", "uid", "ann", "roomMsg", rid, "msg", "", "fColor", "#ff0000");
            string room = RoomFile(rid);
            Assert.Contains("<msg user=\"ann\" friend=\"\"", room);
            Assert.Contains("fcolor=\"#ff0000\">hello all</msg>", room);
            Assert.Contains("<msg user=\"ann\" friend=\"bob\"", room);
            Assert.Equal(2, Regex.Matches(room, "<msg ").Count);
        }

        [Fact]
        public void UserOptionsIgnoreForbidInviteAndSwitchRooms()
        {
            string eve = Register(Unique("eve"), "10.9.9.2");
            string rid = RoomWith("ann", "bob", eve), other = RoomWith();
            LogIn("ann");
            // Ignore adds an ignoredBy entry naming ann under bob, and uignore removes it.
            Get("msgc.aspx", "uid", "ann", "roomMsg", rid, "friend", "bob", "action", "ignore");
            Assert.Contains("<ignoredBy user=\"bob\">ann</ignoredBy>", RoomFile(rid));
            Get("msgc.aspx", "uid", "ann", "roomMsg", rid, "friend", "bob", "action", "uignore");
            Assert.DoesNotContain("<ignoredBy", RoomFile(rid));

            // Forbid marks eve forbidden both in the room file and in users.config.
            Get("msgc.aspx", "uid", "ann", "roomMsg", rid, "friend", eve, "action", "forbid");
            Assert.Contains("<uid>" + eve + "</uid>\n      <ustatus>forbid</ustatus>", RoomFile(rid));
            Assert.Equal("forbid", cls.checkLogin(eve, "pw", site.Data("seed/users.config")));

            // rPrivate leaves bob an invite message that names the new private room.
            Get("msgc.aspx", "uid", "ann", "roomMsg", rid, "friend", "bob", "action", "rPrivate", "newRoom", "PRIVann");
            Assert.Contains("<msg user=\"ann\" friend=\"bob\"", RoomFile(rid));
            Assert.Contains("rinvite=\"yes\" newroom=\"PRIVann\"", RoomFile(rid));

            // Logging in as bob replaces ann on the same session. Switching rooms makes bob
            // inactive in the old room and active in the new one.
            LogIn("bob");
            Get("msgc.aspx", "uid", "bob", "roomMsg", rid, "action", "roomSwitch", "newRoom", other);
            Assert.Contains("<uid>bob</uid>\n      <ustatus>inactive</ustatus>", RoomFile(rid));
            Assert.Contains("<uid>bob</uid>\n      <ustatus>active</ustatus>", RoomFile(other));
        }

        [Fact]
        public void PrivateRoomIsCreatedAndHiddenFromTheLogin()
        {
            string owner = LogIn(Unique("pat")), rid = "PRIV" + Unique("");
            // Zed is not the session user, so no room file is made. The owner's request creates
            // the room under the name "<owner> private room".
            Get("createrooms.aspx", "private", "yes", "uid", "zed", "rid", rid);
            Assert.False(File.Exists(site.Data("msg/" + rid + ".xml")));
            Get("createrooms.aspx", "private", "yes", "uid", owner, "rid", rid);
            Assert.Contains("<rid>" + rid + "</rid>\n    <rname>" + owner + " private room</rname>", File.ReadAllText(site.Data("seed/rooms.config")));
            Assert.Contains("private=\"True\" rowner=\"" + owner + "\"", RoomFile(rid));
            // Private rooms are left out of the login page's room list.
            Assert.DoesNotContain(owner + " private room", Get("login.aspx"));
        }

        [Fact]
        public void KeepAliveStampsTheRoomAndDisablesSilentUsers()
        {
            string rid = RoomWith("ann", "bob");
            var doc = new XmlDocument();
            doc.Load(site.Data("msg/" + rid + ".xml"));
            // Bob's last access is set 30 seconds back, so ann's keep-alive disables him. It also
            // stamps the room and keeps ann active.
            doc.SelectSingleNode("//userInfo[uid='bob']/accesstm").InnerText = DateTime.Now.AddSeconds(-30).ToString();
            doc.Save(site.Data("msg/" + rid + ".xml"));

            LogIn("ann");
            Get("clean.aspx", "source", "clean", "uid", "ann", "room", rid, "scope", "local");
            string room = RoomFile(rid);
            Assert.DoesNotContain("rtimestamp=\"nothing\"", room);
            Assert.Contains("<uid>ann</uid>\n      <ustatus>active</ustatus>", room);
            Assert.Contains("<uid>bob</uid>\n      <ustatus>disabled</ustatus>", room);
        }

        [Fact]
        public void TranscriptShowsPrivateMessagesOnlyToTheirUsers()
        {
            string rid = RoomWith("ann", "bob");
            // "#12#" becomes emoticon image 12, while "#1" with no closing # stays plain text.
            cls.doSend("ann", "hi #12# all", rid, site.Data(""), "", "", false, "", false);
            cls.doSend("ann", "psst", rid, site.Data(""), "", "bob", false, "", false);
            cls.doSend("ann", "we are #1", rid, site.Data(""), "", "", false, "", false);
            // Bob is not logged in here, so his private message is hidden. The room name comes
            // back HTML-encoded.
            string page = Get("printRoom.aspx", "rid", rid, "uid", "bob", "rname", "Room & Co");
            Assert.Contains("Room: <b>Room &amp; Co</b>", page);
            Assert.Contains("ann - hi <img src='../amPics/img/emot/emot12.gif'> all", page);
            Assert.Contains("ann - we are #1", page);
            Assert.DoesNotContain("psst", page);
            LogIn("bob");
            Assert.Contains("ann - psst", Get("printRoom.aspx", "rid", rid, "uid", "bob", "rname", "Room"));
        }

        [Fact]
        public void LogoffDisablesTheUserAndRemovesTheEmptyPrivateRoom()
        {
            string rid = RoomWith("ann", "bob"), priv = "PRIV" + Unique("");
            LogIn("bob");
            Get("createrooms.aspx", "private", "yes", "uid", "bob", "rid", priv);
            // Ann is not the session user (bob is), so her logoff is not applied and she stays
            // active.
            Get("logoff.aspx", "uid", "ann", "room", rid, "pvroom", "");
            Assert.Contains("<uid>ann</uid>\n      <ustatus>active</ustatus>", RoomFile(rid));
            // Bob's logoff disables him, deletes his private room because it has no users, and
            // sends him to login.
            Get("logoff.aspx", "uid", "bob", "room", rid, "pvroom", priv);
            Assert.EndsWith("/login.aspx", user.Url);
            Assert.Contains("<uid>bob</uid>\n      <ustatus>disabled</ustatus>", RoomFile(rid));
            Assert.False(File.Exists(site.Data("msg/" + priv + ".xml")));
            Assert.DoesNotContain(priv, File.ReadAllText(site.Data("seed/rooms.config")));
        }

        [Fact]
        public void HealthCheckRemovesEmptyPrivateRooms()
        {
            // Two private rooms, of which only "used" gets a user.
            string empty = "PRIV" + Unique(""), used = "PRIV" + Unique("");
            LogIn("ann");
            Get("createrooms.aspx", "private", "yes", "uid", "ann", "rid", empty);
            LogIn("bob");
            Get("createrooms.aspx", "private", "yes", "uid", "bob", "rid", used);
            cls.addUserToRoom("bob", used, site.Data(""));

            // The health check answers ISAPI OK and, as it runs, removes the private room with no
            // users while keeping the other.
            Assert.Equal("ISAPI OK", Get("amWeb.aspx").Trim());
            Assert.False(File.Exists(site.Data("msg/" + empty + ".xml")));
            Assert.True(File.Exists(site.Data("msg/" + used + ".xml")));
            string rooms = File.ReadAllText(site.Data("seed/rooms.config"));
            Assert.DoesNotContain(empty, rooms);
            Assert.Contains(used, rooms);
        }
    }
}
