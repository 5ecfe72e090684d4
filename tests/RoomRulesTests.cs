using System;
using System.IO;
using Xunit;

namespace galtaVan.Tests
{
    /// <summary>
    /// The rules under the admin's jobs, on a data folder of its own: seed config, rooms and room files.
    /// </summary>
    public class RoomRulesTests : IDisposable
    {
        protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "galtaVanData" + Guid.NewGuid().ToString("N")) + "/";
        protected readonly string roomsFile, configFile;
        protected readonly xmlLib xlib = new xmlLib();
        protected readonly fileManager fm = new fileManager();

        public RoomRulesTests()
        {
            Directory.CreateDirectory(dataDir + "seed");
            Directory.CreateDirectory(dataDir + "msg/msgArchive");
            roomsFile = dataDir + "seed/rooms.config";
            configFile = dataDir + "seed/config.config";
            string repo = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(repo, "start.sh")))
                repo = Path.GetDirectoryName(repo.TrimEnd('/'));
            File.Copy(Path.Combine(repo, "002_galtaVan/src/amData/seed/config.config"), configFile);
            fm.createRoomsFile(roomsFile);
        }

        public void Dispose() { Directory.Delete(dataDir, true); }

        protected string Room(string name, string owner = "admin", string rid = "", bool isPrivate = false)
        {
            rid = xlib.createRoom(name, roomsFile, owner, rid, isPrivate);
            fm.createRoomFile(name, dataDir + "msg/" + rid + ".xml", owner, isPrivate);
            return rid;
        }

        [Fact]
        public void CreateRoomRefusesATakenNameAndUsesAGivenId()
        {
            string rid = Room("Lobby");
            Assert.Equal(10, rid.Length);
            Assert.Equal("idTaken", xlib.createRoom("Lobby", roomsFile, "bob", "", false));
            Assert.Equal("PRIVx1", xlib.createRoom("bob private room", roomsFile, "bob", "PRIVx1", true));
            Assert.Equal(new[] { rid, "PRIVx1" }, xlib.readRooms(roomsFile, "rid", "").ToArray());
            Assert.Equal(new[] { "False", "True" }, xlib.readRooms(roomsFile, "rprivate", "").ToArray());
        }

        [Fact]
        public void DeleteRoomRemovesOnlyThatRoom()
        {
            string a = Room("A"), b = Room("B");
            Assert.True(xlib.deleteRoom(a, roomsFile));
            Assert.True(xlib.deleteRoom("unknown", roomsFile));
            Assert.Equal(new[] { b }, xlib.readRooms(roomsFile, "rid", "").ToArray());
        }

        [Fact]
        public void CleanRoomEmptiesTheRoomAndResetsItsTimestamp()
        {
            string rid = Room("A");
            new chatShared().addUserToRoom("ann", rid, dataDir);
            xlib.doLocalClean("ann", dataDir + "msg/" + rid + ".xml");
            xlib.doIgnore("bob", "ann", rid, dataDir);
            Assert.NotEqual("nothing", xlib.getRoomTimestamp(rid, dataDir));

            Assert.True(xlib.cleanRoom(rid, dataDir));
            Assert.Equal("nothing", xlib.getRoomTimestamp(rid, dataDir));
            Assert.Equal("A", xlib.getRoomParam(rid, dataDir, "roomName"));
            Assert.DoesNotContain("ann", File.ReadAllText(dataDir + "msg/" + rid + ".xml"));
        }

        [Fact]
        public void ConfigValuesAreReadAndUpdatedInTheSeedFile()
        {
            Assert.Equal("isNew", xlib.getConfigValue("siteState", configFile));
            Assert.Equal("60", xlib.getConfigValue("inactiveRoomMaxTime", configFile));
            Assert.Null(xlib.getConfigValue("noSuchKey", configFile));
            Assert.Equal("noLogin", xlib.updateConfigValue("siteState", "noLogin", configFile));
            Assert.Equal("noLogin", xlib.getConfigValue("siteState", configFile));
            Assert.Equal("admin", xlib.getConfigValue("adminId", configFile));
        }
    }
}
