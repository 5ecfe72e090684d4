/*
 * Carries out the chat's account, room and message operations on XML files under a data folder.
 * users.config holds accounts with a salted password hash, status and IP, and rooms.config lists
 * the rooms. Each room keeps its members, ignore entries and messages in msg/roomId.xml. Changes
 * are made by loading a whole file into an XmlDocument, editing nodes and saving it back, either
 * here or through xmlLib and fileManager. doSend holds roomLock, and xmlLib.doLocalClean takes the
 * same lock, so those two cannot interleave their load and save of a room file. doUsrOptions
 * routes a user's menu actions to the other methods here.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml;
using System.Security.Cryptography;

namespace galtaVan
{
    /// <summary>
    /// Results of chatShared.doRegister
    /// </summary>
    public enum chatStates
    {
        /// <summary>
        /// doRegister returns these values cast to int, so callers compare against (int)chatStates
        /// values.
        /// </summary>
        valOk = 0,
        valEmpty = 1,
        valTaken = 2
    }

    /// <summary>
    /// Shared chat operations: setup, registration, login, rooms and messages
    /// </summary>
    public class chatShared
    {
        protected fileManager fm = new fileManager();
        protected xmlLib xlib = new xmlLib();
        protected chatReg rlib = new chatReg();
        protected strLib strlib = new strLib();

        //Held while a room file is loaded, changed and saved, so that no change overwrites another
        internal static readonly object roomLock = new object();
        
        public chatShared()
        {
        }

        public bool doFirstSetup(string chatDir)
        { 
          // chatDir must end with a separator, and the amData/seed folder must already exist,
          // because the create calls only write the files themselves.
          string configFile = chatDir+"amData/seed/config.config";
          string roomsFile = chatDir + "amData/seed/rooms.config";
            
            //First setup - Check if the rooms.config file exists. If not create one.
          if (!System.IO.File.Exists(roomsFile))
          {
              fm.createRoomsFile(roomsFile);
          }


            //First setup - Check if the users.config file exists. If not create one.
          string usersFile = chatDir + "amData/seed/users.config";
          if (!System.IO.File.Exists(usersFile))
          {
              fm.createUsersFile(usersFile);
          }

          // The siteState element must already exist in config.config, since a missing one throws.
          // updateConfigValue returns null only when saving fails, and that is the one case
          // reported as false.
          string retVal = xlib.updateConfigValue("siteState", "loginReq", configFile);
          if (retVal == null)
              return false;
          
        
          return true;
        }


        /// <summary>
        /// scope picks the work. "local" marks the caller active and times out idle members of one
        /// room, and "general" runs the archive-and-clean pass over every listed room. Any other
        /// scope does nothing and still returns true.
        /// </summary>
        public bool doUpdateTimestamp(string userId, string roomId, string scope, string dataDir)
        {
            string roomFile = dataDir + "msg/" + roomId + ".xml";
            string roomsFile = dataDir + "seed/rooms.config";
            // This path comes from the current HTTP request rather than from dataDir, so the
            // method needs a live request context.
            string configFile  = System.Web.HttpContext.Current.Request.PhysicalApplicationPath + "amData/seed/config.config";
            //Update local appreg time stamp
            if (scope == "local")
            {
                if (!xlib.doLocalClean(userId, roomFile))
                    return false;
            }
            
            //Update General Appreg time stamp
            if (scope == "general")
            {
                if (!xlib.doGeneralClean(roomsFile, dataDir, configFile))
                    return false;
            }
            
            return true;
        }

        /// <summary>
        /// Adds an account to users.config unless a field is empty or the name is already taken.
        /// The name match is exact and case-sensitive, and a null argument throws on its Length
        /// rather than returning valEmpty.
        /// </summary>
        public int doRegister(string userId, string userPass, string userEmail, string usersFile, string userIP)
        {
            
            //Return valEmpty if any field is empty
            if (userId.Length == 0 || userPass.Length == 0 || userEmail.Length == 0)
            {
                return (int)chatStates.valEmpty;
            }

            XmlDocument doc = new XmlDocument();
            doc.Load(usersFile);
            // The name is wrapped by xpathLiteral, so names containing quotes still form a valid
            // XPath query.
            XmlNode rootNode = doc.DocumentElement;

            //Return valTaken if user already exists
            XmlNode selectedNode = rootNode.SelectSingleNode("descendant::user[name=" + xmlLib.xpathLiteral(userId) + "]");

            if (selectedNode != null)
            {
                return (int)chatStates.valTaken;
            }

            XmlNode newUser = doc.CreateNode(XmlNodeType.Element, "user", "");
            XmlNode newName = doc.CreateNode(XmlNodeType.Element, "name", "");
            XmlNode newPass = doc.CreateNode(XmlNodeType.Element, "pass", "");
            XmlNode newStatus = doc.CreateNode(XmlNodeType.Element, "ustatus", "");
            XmlNode newIP = doc.CreateNode(XmlNodeType.Element, "IP", "");
            XmlNode newEmail = doc.CreateNode(XmlNodeType.Element, "email", "");
            
            newName.InnerText = userId;
            // Each account gets its own 16-character random salt, so equal passwords give
            // different stored strings. The result has the pbkdf2:salt:hash form that checkLogin
            // recognises.
            newPass.InnerText = passHash(userPass, strlib.createRandomString(16));
            newStatus.InnerText = "active";
            newIP.InnerText = userIP;
            newEmail.InnerText = userEmail;
            
            newUser.AppendChild(newName);
            newUser.AppendChild(newPass);
            newUser.AppendChild(newStatus);
            newUser.AppendChild(newIP);
            newUser.AppendChild(newEmail);
            rootNode.AppendChild(newUser);

            doc.Save(usersFile);

            //We are here, everything is OK
            return (int)chatStates.valOk;
        }

        /// <summary>
        /// Returns one of four words: "mustRegister" for an unknown name, "forbid" when this
        /// account or any account sharing its stored IP is banned, "noPass" for a wrong password,
        /// and "ok" otherwise. The ban checks run before the password check, so a banned user gets
        /// "forbid" even with a wrong password.
        /// </summary>
        public string checkLogin(string userId, string userPass, string usersFile)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(usersFile);
            XmlNode rootNode = doc.DocumentElement;
            XmlNode selectedNode = rootNode.SelectSingleNode("descendant::user[name=" + xmlLib.xpathLiteral(userId) + "]");

            //Testing if the username is on the database
            if (selectedNode != null)
            {
                //Extracting the password
                string xmlPass = selectedNode["pass"].InnerText;
                string usrStatus = selectedNode["ustatus"].InnerText;
                string xmlIP = selectedNode["IP"].InnerText;

                //Verify if that IP has any forbidden users
                XmlNode selectedIPNode = rootNode.SelectSingleNode("descendant::user[IP=" + xmlLib.xpathLiteral(xmlIP) + " and ustatus='forbid']");
                // The IP checked is the one saved with the account, not the caller's current
                // address, so one banned account locks out every account registered from that IP.
                if (selectedIPNode != null)
                {
                    string ipUsrStatus = selectedIPNode["ustatus"].InnerText;
                    if (ipUsrStatus == "forbid")
                    {
                        return "forbid";
                    }
                }
                
                //Verifying if the user is forbidden
                if (usrStatus == "forbid")
                {
                    return "forbid";
                }

                //Testing if the password for that username is correct: a salted hash, or a plain password saved before hashing
                if (xmlPass.StartsWith("pbkdf2:") ? xmlPass == passHash(userPass, xmlPass.Split(':')[1]) : xmlPass == userPass)
                {
                    // A stored value starting with "pbkdf2:" is split on ':' and element 1 is
                    // taken as the salt; neither the salt alphabet nor Base64 contains ':'. The
                    // attempt is hashed with that salt and the full strings are compared, while
                    // any other stored value is compared as plain text.
                    return "ok";
                }
                else
                {
                    return "noPass";
                }
            }
            else
            {
                return "mustRegister";
            }
        }

        //The password's salted PBKDF2 hash, saved as pbkdf2:salt:hash
        private string passHash(string userPass, string salt)
        {
            // PBKDF2 runs over the UTF-8 salt bytes with 10000 iterations, and the 32 derived
            // bytes become a 44-character Base64 string. The same password and salt always give
            // the same text, which is what lets checkLogin compare strings.
            using (Rfc2898DeriveBytes hash = new Rfc2898DeriveBytes(userPass, System.Text.Encoding.UTF8.GetBytes(salt), 10000))
            {
                return "pbkdf2:" + salt + ":" + Convert.ToBase64String(hash.GetBytes(32));
            }
        }

        /// <summary>
        /// Marks the user active in the room's member list with a fresh access time, adding a
        /// userInfo entry if the uid is not there. Returns false for an empty id or for a room file
        /// that is missing or fails to load, and true otherwise.
        /// </summary>
        public bool addUserToRoom(string userId, string roomId, string dataDir)
        {
            bool found = false;
            string roomFile = dataDir + "msg/" + roomId + ".xml";
            
            //Both the user and the room are required
            if (userId.Length == 0 || roomId.Length == 0)
            {
                return false;
            }

            XmlDocument doc = new XmlDocument();
            //Check if the file exists
            try
            {
                doc.Load(roomFile);
            }
            catch
            {
                return false;
            }
            XmlNode rootNode = doc.DocumentElement;
            XmlNodeList usersLst = rootNode.SelectNodes("//room/users/userInfo");

            // Item(i) returns null past the end, which ends the loop. There is no break, so every
            // entry with this uid is refreshed.
            for (int i = 0; usersLst.Item(i) != null; i++)
            {
                if (usersLst.Item(i)["uid"].InnerText == userId)
                {
                    //Found the user on the user list
                    usersLst.Item(i)["ustatus"].InnerText = "active";
                    usersLst.Item(i)["accesstm"].InnerText = DateTime.Now.ToString();
                    doc.Save(roomFile);
                    found = true;
                }
            }//end of user's for loop

            if (!found)
            {
                //Add it to the userList
                XmlNode usersNode = rootNode.SelectSingleNode("//room/users");
                XmlNode newUser = doc.CreateNode(XmlNodeType.Element, "userInfo", "");
                XmlNode newId = doc.CreateNode(XmlNodeType.Element, "uid", "");
                XmlNode newStatus = doc.CreateNode(XmlNodeType.Element, "ustatus", "");
                XmlNode newTime = doc.CreateNode(XmlNodeType.Element, "accesstm", "");
                newId.InnerText = userId;
                newStatus.InnerText = "active";
                newTime.InnerText = DateTime.Now.ToString();
                newUser.AppendChild(newId);
                newUser.AppendChild(newStatus);
                newUser.AppendChild(newTime);
                usersNode.AppendChild(newUser);
            }
            
            // This save writes the new entry; when only existing entries changed, it writes the
            // same content again.
            doc.Save(roomFile);
            return true;
        }

        public bool checkUrl(Uri url, string siteName, string virtualDir)
        {
            string urlText = url.AbsoluteUri;
            string queryTxt = url.Query;

            if (queryTxt.Length > 0)
            {
                urlText = urlText.Substring(0, urlText.Length - queryTxt.Length);
            }
            siteName = siteName + "/" + virtualDir + "/amWeb/login.aspx";
            if (urlText.Trim().ToLower() != siteName.Trim().ToLower())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// action becomes the member's ustatus; callers here pass "inactive" or "forbid", and
        /// either one stops the member counting as active for isRoomEmpty and isRoomInactive. Only
        /// the first entry with the uid is changed.
        /// </summary>
        public bool doLogoff(string userId, string roomId, string pvRoomId,string dataDir, string action)
        {
            string roomFile = dataDir + "msg/" + roomId + ".xml";

            XmlDocument doc = new XmlDocument();
            doc.Load(roomFile);
            XmlNode rootNode = doc.DocumentElement;
            XmlNodeList usersLst = rootNode.SelectNodes("//room/users/userInfo");

            for (int i = 0; usersLst.Item(i) != null; i++)
            {
                if (usersLst.Item(i)["uid"].InnerText == userId)
                {
                    usersLst.Item(i)["ustatus"].InnerText = action;
                    doc.Save(roomFile);
                    break;
                }
            }

            //See if there is a private room and try to wipe it out if it is empty
            string roomsFile = dataDir + "seed/rooms.config";
            string privRoomFile = dataDir + "msg/" + pvRoomId + ".xml";
            // The private room is removed only if its file exists and no member's ustatus is
            // "active". With an empty pvRoomId, as doUsrOptions passes, the path checked is
            // msg/.xml.
            if (fm.isFileThere(privRoomFile))
            {
                if (xlib.isRoomEmpty(privRoomFile))
                {
                    xlib.deleteWholeRoom(privRoomFile, pvRoomId, roomsFile);
                }
            }
            
            return true;
        }

        /// <summary>
        /// Appends one msg element to the room's messages under roomLock, so a concurrent
        /// doLocalClean cannot save an older copy over it. The friend attribute sets visibility in
        /// xmlLib.getAllMessages: empty means every reader sees the message, otherwise only the
        /// sender and that friend do. newroom is filled only for private-room invitations.
        /// </summary>
        public void doSend(string userId, string msg, string roomId, string dataDir, string fColor, string friendId, bool isPRoomInv, string newRoom, bool isFake)
        {
            string roomFile = dataDir + "msg/" + roomId + ".xml";

            lock (roomLock)
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(roomFile);
                XmlNode rootNode = doc.DocumentElement;
                XmlNode msgNode = rootNode.SelectSingleNode("//room/messages");
            

                XmlNode newMsg = doc.CreateNode(XmlNodeType.Element, "msg", "");

                XmlAttribute nameAtt = doc.CreateAttribute("user");
                nameAtt.Value = userId;
                newMsg.Attributes.Append(nameAtt);

                XmlAttribute friendAtt = doc.CreateAttribute("friend");
                friendAtt.Value = friendId;
                newMsg.Attributes.Append(friendAtt);
            
                XmlAttribute timeAtt= doc.CreateAttribute("msgtime");
                timeAtt.Value = DateTime.Now.ToString("dd-MMM-yyyy") + " " + DateTime.Now.ToShortTimeString();
                newMsg.Attributes.Append(timeAtt);

                XmlAttribute rinvAtt = doc.CreateAttribute("rinvite");
                rinvAtt.Value = "no";
                if (isPRoomInv)
                {
                    rinvAtt.Value = "yes";
                }
                newMsg.Attributes.Append(rinvAtt);

                XmlAttribute newRmAtt = doc.CreateAttribute("newroom");
                newRmAtt.Value = "";
                if (isPRoomInv)
                {
                    newRmAtt.Value = newRoom;
                }
                newMsg.Attributes.Append(newRmAtt);

                XmlAttribute fColorAtt = doc.CreateAttribute("fcolor");
                fColorAtt.Value = fColor;
                newMsg.Attributes.Append(fColorAtt);

                newMsg.InnerText = msg;
                msgNode.AppendChild(newMsg);

                doc.Save(roomFile);
            }
        }

        //Removes the temporary rooms: the private rooms that everybody has left
        public void cleanTmp(string dataDir)
        {
            // rIds and rPrivate come from separate passes over the file and are paired by index.
            // This pairing holds while every room entry has both a rid and an rprivate element, as
            // createRoom writes them.
            string roomsFile = dataDir + "seed/rooms.config";
            System.Collections.ArrayList rIds = xlib.readRooms(roomsFile, "rid", "");
            System.Collections.ArrayList rPrivate = xlib.readRooms(roomsFile, "rprivate", "");

            for (int i = 0; i < rIds.Count; i++)
            {
                string roomFile = dataDir + "msg/" + rIds[i] + ".xml";
                // rprivate holds bool.ToString output, so only "True" marks a private room. Such a
                // room is deleted when no member's trimmed ustatus is "active".
                if (rPrivate[i].ToString() == "True" && xlib.isRoomInactive(roomFile))
                {
                    xlib.deleteWholeRoom(roomFile, rIds[i].ToString(), roomsFile);
                }
            }
        }

        /// <summary>
        /// action selects one branch, and an unknown action does nothing. For "forbid" the ban goes
        /// into users.config first, so checkLogin refuses the user, and then doLogoff sets the room
        /// entry to "forbid". For "roomSwitch" the user joins newRoom before being set inactive in
        /// userRoom.
        /// </summary>
        public void doUsrOptions(string userRoom, string userId, string friend, string action, string dataDir, string newRoom)
        {
            string usersFile;
            if (action == "ignore")
            {
                xlib.doIgnore(friend, userId, userRoom, dataDir);
            }
            if (action == "uignore")
            {
                xlib.undoIgnore(friend, userId, userRoom, dataDir);
            }

            if (action == "forbid")
            {
                //Update users.config file
                usersFile = dataDir + "seed/users.config";
                xlib.setUserStatus(friend, usersFile, "forbid");

                //log off user from current room.
                doLogoff(friend, userRoom, "", dataDir, "forbid");
            }

            if (action == "rPrivate")
            {
                string msg = "Invitation - ";
                // The invitation goes into the current room with friend set and rinvite "yes", so
                // only the two users see it, and it carries newRoom as the room to join.
                doSend(userId, msg, userRoom, dataDir, "", friend, true, newRoom, false);
            }

            if (action == "roomSwitch")
            {
                //Add to room
                addUserToRoom(userId, newRoom, dataDir);
                doLogoff(userId, userRoom, "", dataDir, "inactive");
            }
        }
    }

}
