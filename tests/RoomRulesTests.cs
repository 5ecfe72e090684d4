/*
 * Exercises the room and config helpers of the inherited xlib against files in the inherited data
 * folder, without a running site. Each test makes rooms through Room, changes them, and then reads
 * back the rooms file, a room's parameters or the message file to check the effect.
 */
using System;
using System.IO;
using Xunit;

namespace galtaVan.Tests
{
    /// <summary>
    /// The rules under the admin's jobs.
    /// </summary>
    public class RoomRulesTests : DataFolder
    {
        [Fact]
        public void CreateRoomRefusesATakenNameAndUsesAGivenId()
        {
            string rid = Room("Lobby");
            // The test expects a generated room id to be ten characters long.
            Assert.Equal(10, rid.Length);
            Assert.Equal("idTaken", xlib.createRoom("Lobby", roomsFile, "bob", "", false));
            // Given a non-empty id, the test expects that exact id back instead of a generated
            // one.
            Assert.Equal("PRIVx1", xlib.createRoom("bob private room", roomsFile, "bob", "PRIVx1", true));
            // The refused second Lobby adds nothing, so exactly two ids remain, in creation order.
            Assert.Equal(new[] { rid, "PRIVx1" }, xlib.readRooms(roomsFile, "rid", "").ToArray());
            // The private flag is read back as the strings False and True.
            Assert.Equal(new[] { "False", "True" }, xlib.readRooms(roomsFile, "rprivate", "").ToArray());
        }

        [Fact]
        public void DeleteRoomRemovesOnlyThatRoom()
        {
            string a = Room("A"), b = Room("B");
            Assert.True(xlib.deleteRoom(a, roomsFile));
            // Deleting an id that is not in the file still reports true.
            Assert.True(xlib.deleteRoom("unknown", roomsFile));
            Assert.Equal(new[] { b }, xlib.readRooms(roomsFile, "rid", "").ToArray());
        }

        [Fact]
        public void CleanRoomEmptiesTheRoomAndResetsItsTimestamp()
        {
            string rid = Room("A");
            // Gives the room a user, a local clean and an ignore, so that its timestamp is
            // something other than nothing before cleaning.
            new chatShared().addUserToRoom("ann", rid, dataDir);
            xlib.doLocalClean("ann", dataDir + "msg/" + rid + ".xml");
            xlib.doIgnore("bob", "ann", rid, dataDir);
            Assert.NotEqual("nothing", xlib.getRoomTimestamp(rid, dataDir));

            Assert.True(xlib.cleanRoom(rid, dataDir));
            Assert.Equal("nothing", xlib.getRoomTimestamp(rid, dataDir));
            // Cleaning keeps the room's parameters: its name A survives while the user is gone
            // from the message file.
            Assert.Equal("A", xlib.getRoomParam(rid, dataDir, "roomName"));
            Assert.DoesNotContain("ann", File.ReadAllText(dataDir + "msg/" + rid + ".xml"));
        }

        [Fact]
        public void ConfigValuesAreReadAndUpdatedInTheSeedFile()
        {
            Assert.Equal("isNew", xlib.getConfigValue("siteState", configFile));
            Assert.Equal("60", xlib.getConfigValue("inactiveRoomMaxTime", configFile));
            // A key missing from the seed file reads as null.
            Assert.Null(xlib.getConfigValue("noSuchKey", configFile));
            Assert.Equal("noLogin", xlib.updateConfigValue("siteState", "noLogin", configFile));
            Assert.Equal("noLogin", xlib.getConfigValue("siteState", configFile));
            // Updating one key leaves the others, such as adminId, as they were.
            Assert.Equal("admin", xlib.getConfigValue("adminId", configFile));
        }
    }
}
