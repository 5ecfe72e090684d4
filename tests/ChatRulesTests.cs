/*
 * Calls chatShared, xmlLib and chatReg directly against a data folder of the test's own, built by
 * DataFolder and deleted on Dispose. The constructor adds a new users file, so each test starts
 * from fresh rooms and users files. Cases cover registration results, login outcomes (including
 * forbidding by IP), who can read private messages, and concurrent writes to one room file. They
 * also cover undoing ignores, logoff of private rooms, the general clean and refusal of bad
 * licences.
 */
using System;
using System.IO;
using System.Xml;
using Xunit;

namespace galtaVan.Tests
{
    /// <summary>
    /// The rules under the users' jobs: registration, login, messages, ignores, logoff, cleaning, licence.
    /// </summary>
    public class ChatRulesTests : DataFolder
    {
        private readonly chatShared cls = new chatShared();
        private readonly string usersFile;

        public ChatRulesTests()
        {
            usersFile = dataDir + "seed/users.config";
            fm.createUsersFile(usersFile);
        }

        [Fact]
        public void RegisterRefusesEmptyFieldsAndTakenNames()
        {
            // Results are chatStates values as ints. A missing email gives valEmpty, and a taken
            // name gives valTaken even with a different password, email and IP.
            Assert.Equal((int)chatStates.valOk, cls.doRegister("ann", "pw", "a@b.c", usersFile, "1.1.1.1"));
            Assert.Equal((int)chatStates.valEmpty, cls.doRegister("bob", "pw", "", usersFile, "1.1.1.1"));
            Assert.Equal((int)chatStates.valTaken, cls.doRegister("ann", "other", "x@b.c", usersFile, "2.2.2.2"));
            Assert.Equal("ok", cls.checkLogin("ann", "pw", usersFile));
            // The plain password never appears in the file.
            Assert.DoesNotContain(">pw<", File.ReadAllText(usersFile));

            var doc = new XmlDocument();
            doc.Load(usersFile);
            // Replacing the stored hash with plain text makes checkLogin compare it as given:
            // "plain" is accepted and "pw" no longer is.
            doc.SelectSingleNode("//user[name='ann']/pass").InnerText = "plain";
            doc.Save(usersFile);
            Assert.Equal("ok", cls.checkLogin("ann", "plain", usersFile));
            Assert.Equal("noPass", cls.checkLogin("ann", "pw", usersFile));
        }

        [Fact]
        public void CheckLoginTellsWrongNameWrongPasswordAndForbiddenUserOrIP()
        {
            cls.doRegister("ann", "pw", "a@b.c", usersFile, "1.1.1.1");
            cls.doRegister("bob", "pw", "b@b.c", usersFile, "1.1.1.1");
            cls.doRegister("carl", "pw", "c@b.c", usersFile, "3.3.3.3");
            Assert.Equal("ok", cls.checkLogin("bob", "pw", usersFile));
            Assert.Equal("mustRegister", cls.checkLogin("zed", "pw", usersFile));
            Assert.Equal("noPass", cls.checkLogin("bob", "PW", usersFile));

            xlib.setUserStatus("carl", usersFile, "forbid");
            Assert.Equal("forbid", cls.checkLogin("carl", "pw", usersFile));
            // Forbidding ann also blocks bob, who registered from the same IP 1.1.1.1.
            xlib.setUserStatus("ann", usersFile, "forbid");
            Assert.Equal("forbid", cls.checkLogin("bob", "pw", usersFile));

            cls.doRegister("dan", "pw", "d@b.c", usersFile, "4.4.4.4");
            cls.doRegister("eve", "pw", "e@b.c", usersFile, "4.4.4.4");
            Assert.Equal("ok", cls.checkLogin("dan", "pw", usersFile));
            xlib.setUserStatus("eve", usersFile, "forbid");
            Assert.Equal("forbid", cls.checkLogin("dan", "pw", usersFile));
        }

        [Fact]
        public void PrivateMessagesReachOnlyTheirTwoUsers()
        {
            string rid = Room("A");
            cls.doSend("ann", "hello", rid, dataDir, "", "", false, "", false);
            cls.doSend("ann", "psst", rid, dataDir, "", "bob", false, "", false);
            cls.doSend("bob", "re", rid, dataDir, "", "ann", false, "", false);
            string roomFile = dataDir + "msg/" + rid + ".xml";
            // Messages read back as "user - text". Carl, who is not party to any private message,
            // sees only the public one, and bob sees all three. A missing room file gives null
            // rather than an empty list.
            Assert.Equal(new[] { "ann - hello" }, xlib.getAllMessages(roomFile, "carl").ToArray());
            Assert.Equal(new[] { "ann - hello", "ann - psst", "bob - re" }, xlib.getAllMessages(roomFile, "bob").ToArray());
            Assert.Null(xlib.getAllMessages(dataDir + "msg/none.xml", "bob"));
        }

        [Fact]
        public void MessagesSentTogetherWithKeepAlivesAreAllKept()
        {
            string rid = Room("A"), roomFile = dataDir + "msg/" + rid + ".xml";
            // Four threads each do 50 sends interleaved with keep-alives on the same room file.
            // All 4 × 50 = 200 messages must survive, so no write may overwrite another.
            System.Threading.Tasks.Parallel.For(0, 4, t =>
            {
                for (int i = 0; i < 50; i++)
                {
                    cls.doSend("u" + t, "hi", rid, dataDir, "", "", false, "", false);
                    xlib.doLocalClean("u" + t, roomFile);
                }
            });
            Assert.Equal(200, xlib.getAllMessages(roomFile, "").Count);
        }

        [Fact]
        public void UndoIgnoreRemovesOnlyThatUsersIgnore()
        {
            string rid = Room("A");
            xlib.doIgnore("bob", "ann", rid, dataDir);
            xlib.doIgnore("bob", "carl", rid, dataDir);
            // Dan never ignored ann, so nothing is removed and the result is false.
            Assert.False(xlib.undoIgnore("dan", "ann", rid, dataDir));
            Assert.True(xlib.undoIgnore("bob", "ann", rid, dataDir));
            string room = File.ReadAllText(dataDir + "msg/" + rid + ".xml");
            // Only bob's ignore of ann goes; his ignore of carl remains.
            Assert.DoesNotContain(">ann<", room);
            Assert.Contains("<ignoredBy user=\"bob\">carl</ignoredBy>", room);
        }

        [Fact]
        public void LogoffRemovesThePrivateRoomOnlyWhenItIsEmpty()
        {
            // The private rooms get fixed ids, PRIVann and PRIVbob.
            string pub = Room("A"), empty = Room("ann private room", "ann", "PRIVann", true), used = Room("bob private room", "bob", "PRIVbob", true);
            cls.addUserToRoom("ann", pub, dataDir);
            cls.addUserToRoom("carl", used, dataDir);

            // Both logoffs succeed. Ann's private room has no users and is deleted. Bob's holds
            // carl and is kept, so the rooms list is pub then used.
            Assert.True(cls.doLogoff("ann", pub, empty, dataDir, "disabled"));
            Assert.True(cls.doLogoff("bob", pub, used, dataDir, "disabled"));
            Assert.Contains("<ustatus>disabled</ustatus>", File.ReadAllText(dataDir + "msg/" + pub + ".xml"));
            Assert.False(File.Exists(dataDir + "msg/PRIVann.xml"));
            Assert.True(File.Exists(dataDir + "msg/PRIVbob.xml"));
            Assert.Equal(new[] { pub, used }, xlib.readRooms(roomsFile, "rid", "").ToArray());
        }

        [Fact]
        public void GeneralCleanArchivesIdlePublicAndPrivateRoomsOnly()
        {
            // The keep-alive stamps idle, busy and the private room. "unused" is never stamped.
            string idle = Room("Idle"), busy = Room("Busy"), unused = Room("Unused"), priv = Room("p", "ann", "PRIVann", true);
            foreach (string rid in new[] { idle, busy, priv })
            {
                cls.addUserToRoom("ann", rid, dataDir);
                xlib.doLocalClean("ann", dataDir + "msg/" + rid + ".xml");
            }
            foreach (string rid in new[] { idle, priv })
            {
                var doc = new XmlDocument();
                doc.Load(dataDir + "msg/" + rid + ".xml");
                // Backdated 61 minutes, which the assertions below treat as idle under the seed
                // config.
                doc.DocumentElement.SetAttribute("rtimestamp", DateTime.Now.AddMinutes(-61).ToString());
                doc.Save(dataDir + "msg/" + rid + ".xml");
            }

            // Two archives: the idle room is reset to "nothing" and kept, and the private room is
            // deleted. Busy keeps its stamp, and unused stays untouched and listed. Afterwards no
            // further clean is due.
            Assert.True(xlib.doGeneralClean(roomsFile, dataDir, configFile));
            Assert.Equal(2, Directory.GetFiles(dataDir + "msg/msgArchive").Length);
            Assert.Equal("nothing", xlib.getRoomTimestamp(idle, dataDir));
            Assert.NotEqual("nothing", xlib.getRoomTimestamp(busy, dataDir));
            Assert.False(File.Exists(dataDir + "msg/PRIVann.xml"));
            Assert.Equal(new[] { idle, busy, unused }, xlib.readRooms(roomsFile, "rid", "").ToArray());
            Assert.False(xlib.isGenCleanupDue(roomsFile, configFile));
        }

        [Fact]
        public void LicenceThatIsEmptyOrNotBase64IsRefused()
        {
            var reg = new chatReg();
            // The seed licence, the four-character base64 "abcd" and a string that is not base64
            // all give the same 301 result, not an exception.
            Assert.Equal("License Invalid(301)", reg.licenseOk(configFile));
            xlib.updateConfigValue("license", "abcd", configFile);
            Assert.Equal("License Invalid(301)", reg.licenseOk(configFile));
            xlib.updateConfigValue("license", "not base64!", configFile);
            Assert.Equal("License Invalid(301)", reg.licenseOk(configFile));
        }
    }
}
