/*
 * Creates, archives and deletes the XML files the chat keeps on disk: the empty rooms list, whose
 * root carries the lastGenClean time, the empty users list, and per-room files holding members,
 * ignore entries and messages. Room paths are built from a dataDir that ends in a separator. Most
 * methods return true or throw, while deleteFile turns a failed delete into false.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml;
using System.IO;

namespace galtaVan
{
    /// <summary>
    /// Class that manages messages files
    /// </summary>
    public class fileManager
    {
        public fileManager()
        {
        }
        
        public bool createRoomsFile(string roomsFile)
        {
            XmlDocument doc = new XmlDocument();

            // lastGenClean starts at the creation time, so the first general cleanup is due one
            // generalCleanDueTime after setup.
            string docStr = "<?xml version='1.0'?><configuration lastGenClean='" + DateTime.Now.ToString() + "'></configuration>";
            doc.LoadXml(docStr);
            doc.Save(roomsFile);

            return true;
        }

        public bool createUsersFile(string usersFile)
        {
            XmlDocument doc = new XmlDocument();

            string docStr = "<?xml version='1.0'?><configuration></configuration>";
            doc.LoadXml(docStr);
            doc.Save(usersFile);

            return true;
        }

        public bool archiveRoomFile(string roomId, string dataDir, string action)
        {
            string roomFile = dataDir + "msg/" + roomId + ".xml";
            // DateTime.Now.Ticks in the name keeps archives of the same room apart. The msgArchive
            // folder must exist or the move or copy throws, and any action other than "move"
            // copies, overwriting a file of the same name.
            string newFile = dataDir + "msg/" + "msgArchive/" + roomId + "-" + DateTime.Now.Ticks.ToString() + ".xml";

            if (action == "move")
                System.IO.File.Move(roomFile, newFile);
            else
                System.IO.File.Copy(roomFile, newFile, true);

            return true;
        }

        public bool createRoomFile(string roomName, string fullFileName, string roomOwner, bool isPrivate)
        {
            string newInnerXml = "<users></users><ignored></ignored>";

            XmlDocument doc = new XmlDocument();
            string docStr = "<?xml version='1.0' encoding='utf-8'?><room roomName='' private='' rowner='' rtimestamp='nothing'> " +
                newInnerXml + "<messages></messages></room>";

            doc.LoadXml(docStr);
            // SetAttribute escapes quotes and angle brackets in the values. private ends up as
            // "True" or "False", and rtimestamp stays "nothing" until the room is first used.
            doc.DocumentElement.SetAttribute("roomName", roomName);
            doc.DocumentElement.SetAttribute("private", isPrivate.ToString());
            doc.DocumentElement.SetAttribute("rowner", roomOwner);
            doc.Save(fullFileName);

            return true;
        }

        public bool deleteFile(string fullFileName)
        {
            //The file must exist
            try
            {
                // File.Delete does not throw for a missing file, so false means the delete itself
                // failed, for example through a bad path or denied access.
                System.IO.File.Delete(fullFileName);
            }
            catch
            {
                return false;
            }

            return true;
        }
        
        public bool isFileThere(string fullFileName)
        {
            if (System.IO.File.Exists(fullFileName))
                return true;
            else
                return false;
        }

    }

}
