using System;
using System.IO;

namespace galtaVan.Tests
{
    /// <summary>
    /// A data folder of a test's own: the seed config, a rooms file and room files.
    /// </summary>
    public abstract class DataFolder : IDisposable
    {
        protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "galtaVanData" + Guid.NewGuid().ToString("N")) + "/";
        protected readonly string roomsFile, configFile;
        protected readonly xmlLib xlib = new xmlLib();
        protected readonly fileManager fm = new fileManager();

        protected DataFolder()
        {
            Directory.CreateDirectory(dataDir + "seed");
            Directory.CreateDirectory(dataDir + "msg/msgArchive");
            roomsFile = dataDir + "seed/rooms.config";
            configFile = dataDir + "seed/config.config";
            File.Copy(Path.Combine(SiteFixture.Repo(), "galtaVan/amData/seed/config.config"), configFile);
            fm.createRoomsFile(roomsFile);
        }

        public void Dispose() { Directory.Delete(dataDir, true); }

        protected string Room(string name, string owner = "admin", string rid = "", bool isPrivate = false)
        {
            return MakeRoom(dataDir, name, owner, rid, isPrivate);
        }

        /// A room made as createrooms.aspx makes it, in the data folder given; returns its id.
        public static string MakeRoom(string dataDir, string name, string owner = "admin", string rid = "", bool isPrivate = false)
        {
            rid = new xmlLib().createRoom(name, dataDir + "seed/rooms.config", owner, rid, isPrivate);
            new fileManager().createRoomFile(name, dataDir + "msg/" + rid + ".xml", owner, isPrivate);
            return rid;
        }
    }
}
