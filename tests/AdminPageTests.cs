/*
 * Drives the admin pages with a Browser against the shared site fixture. It checks both the
 * rendered pages and the files under the site's data folder. The tests cover first setup from
 * adminMgr.aspx, form validation on setup.aspx, and creating, deleting and cleaning rooms on
 * createrooms.aspx. All of them are in the "site" xUnit collection, so they run one at a time
 * against the same site and data. Each test therefore sets what it depends on first, such as
 * siteState, the rooms file or its own rooms.
 */
using System.IO;
using Xunit;

namespace galtaVan.Tests
{
    [Collection("site")]
    public class AdminPageTests
    {
        private readonly SiteFixture site;
        public AdminPageTests(SiteFixture site) { this.site = site; }

        /// <summary>
        /// Captures the text after the element whose id is lblMessage, up to the next tag. It
        /// returns an empty string when the page has no such label.
        /// </summary>
        private static string Message(string page)
        {
            return System.Text.RegularExpressions.Regex.Match(page, "id=\"lblMessage\"[^>]*>([^<]*)").Groups[1].Value;
        }

        [Fact]
        public void FirstSetupWritesTheConfigurationAndCreatesTheDataFiles()
        {
            // Marking the site new makes adminMgr.aspx send the admin to first setup. Deleting
            // both data files lets the test prove that setup creates them again.
            site.SetConfig("siteState", "isNew");
            File.Delete(site.Data("seed/rooms.config"));
            File.Delete(site.Data("seed/users.config"));

            var admin = new Browser(site);
            admin.Get("adminMgr.aspx");
            Assert.EndsWith("setup.aspx?type=first&uid=admin", admin.Url);
            Assert.Contains("Configuration updated.", site.FirstSetup(admin));
            // Once siteState no longer reads isNew, a second visit to adminMgr.aspx goes to the
            // admin login instead of setup.
            Assert.Equal("loginReq", site.Config("siteState"));
            Assert.Equal(site.SiteName, site.Config("siteName"));
            Assert.Equal("secret", site.Config("adminPass"));
            Assert.True(File.Exists(site.Data("seed/rooms.config")));
            Assert.True(File.Exists(site.Data("seed/users.config")));

            admin.Get("adminMgr.aspx");
            Assert.EndsWith("login.aspx?src=adminmgr", admin.Url);
        }

        [Fact]
        public void SetupRefusesABadRoomTimeAndWritesNothing()
        {
            var admin = new Browser(site);
            admin.Get("setup.aspx?uid=admin");
            // Post takes the button name, then field/value pairs. "abc" fails the room-time check,
            // and the value 45 for general clean is not stored either, because setup checks
            // validation before any write.
            string page = admin.Post("btnUpdateConfig", "txtMaxRoomTime", "abc", "txtGenClean", "45");
            Assert.Contains("Range time invalid", page);
            Assert.DoesNotContain("Configuration updated.", page);
            Assert.Equal("30", site.Config("generalCleanDueTime"));
        }

        [Fact]
        public void CreateRoomRefusesATakenName()
        {
            var admin = new Browser(site);
            admin.Get("setup.aspx?uid=admin");
            // Goes through setup's Manage Rooms button, which redirects to createrooms.aspx with
            // the same uid.
            admin.Post("btnManageRooms");
            admin.Post("btnCreateRoom", "txtRoomName", "Garden");
            Assert.Equal("Room Garden created. Create a new room or Exit.", Message(admin.Page));
            Assert.Contains(">Garden</option>", admin.Page);
            var xlib = new xmlLib();
            // The name list and the id list are read in file order, so the index of "Garden" in
            // one finds its id in the other.
            int index = xlib.readRooms(site.Data("seed/rooms.config"), "rname", "").IndexOf("Garden");
            string rid = xlib.readRooms(site.Data("seed/rooms.config"), "rid", "")[index].ToString();
            // The room's owner is the uid the admin reached the page with.
            Assert.Equal("admin", xlib.getRoomParam(rid, site.Data(""), "rowner"));

            // A second room with the same name is refused. An empty name gets the prompt with the
            // 30-character limit.
            Assert.Equal("Room name taken. Please choose a different one", Message(admin.Post("btnCreateRoom", "txtRoomName", "Garden")));
            Assert.Equal("Enter Room Name - max 30 characters.", Message(admin.Post("btnCreateRoom", "txtRoomName", "")));
            // A name containing an ampersand is not stored at all, so its index is -1.
            admin.Post("btnCreateRoom", "txtRoomName", "Tea & Co");
            Assert.Equal(-1, xlib.readRooms(site.Data("seed/rooms.config"), "rname", "").IndexOf("Tea & Co"));
        }

        [Fact]
        public void DeleteRoomKeepsTheLastRoom()
        {
            // A new rooms file makes First and Second the only rooms, so deleting Second would
            // leave none.
            new fileManager().createRoomsFile(site.Data("seed/rooms.config"));
            string first = site.NewRoom("First"), second = site.NewRoom("Second");
            var admin = new Browser(site);
            admin.Get("createrooms.aspx?uid=admin");

            // The list box is posted by room name. Deleting a room also removes its message file
            // and drops it from the list.
            Assert.Equal("Room Deleted.", Message(admin.Post("btnDelete", "lbRooms", "First")));
            Assert.False(File.Exists(site.Data("msg/" + first + ".xml")));
            Assert.DoesNotContain(">First<", admin.Page);

            // The last room is refused and its message file stays. Exit then returns to setup with
            // the uid.
            Assert.StartsWith("You cannot delete all rooms.", Message(admin.Post("btnDelete", "lbRooms", "Second")));
            Assert.True(File.Exists(site.Data("msg/" + second + ".xml")));
            Assert.Contains("setup.aspx?uid=admin", admin.Post("btnExit"));
        }

        [Fact]
        public void CleanRoomEmptiesItsUsersIgnoresAndMessages()
        {
            // Fills the room with a user (ann), a message from ann, and bob ignoring ann, so
            // cleaning has all three kinds of entry to remove.
            string rid = site.NewRoom("Kitchen");
            var cls = new chatShared();
            cls.addUserToRoom("ann", rid, site.Data(""));
            cls.doSend("ann", "hello", rid, site.Data(""), "", "", false, "", false);
            new xmlLib().doIgnore("bob", "ann", rid, site.Data(""));

            var admin = new Browser(site);
            admin.Get("createrooms.aspx?uid=admin");
            // After the clean, none of the user's name, the message text or the ignorer's name
            // remains in the room file.
            Assert.Equal("Room cleaned.", Message(admin.Post("btnClean", "lbRooms", "Kitchen")));
            string room = File.ReadAllText(site.Data("msg/" + rid + ".xml"));
            Assert.DoesNotContain("ann", room);
            Assert.DoesNotContain("hello", room);
            Assert.DoesNotContain("bob", room);
        }
    }
}
