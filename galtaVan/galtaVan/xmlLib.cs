/*
 * Does the chat's XML reading and writing for room files under msg/, the rooms list, and the users
 * and config files. Room activity rests on each member's ustatus and accesstm, which doLocalClean
 * keeps fresh, and on the room's rtimestamp, which doLocalClean sets to now and cleanRoom resets
 * to "nothing". doGeneralClean reads rtimestamp to archive rooms idle longer than
 * inactiveRoomMaxTime. isRoomEmpty, isRoomInactive and the active-user count look only for a
 * ustatus of "active". Lookups stream the file with XmlTextReader, while edits load the whole
 * XmlDocument and save it back.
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
using System.Collections;


namespace galtaVan
{
    /// <summary>
    /// Reads and updates the chat's XML room, user and config files
    /// </summary>
    public class xmlLib
    {
        protected fileManager fm = new fileManager();
        protected strLib strlib = new strLib();
        
        public xmlLib()
        {
            
        }

        /// <summary>
        /// Builds an XPath string literal for any text. bob is wrapped in single quotes and it's in
        /// double quotes, while text holding both kinds goes through concat, so a'b"c becomes
        /// concat('a',"'",'b"c'). Null is treated as empty.
        /// </summary>
        internal static string xpathLiteral(string value)
        {
            value = value ?? "";
            if (!value.Contains("'"))
                return "'" + value + "'";
            if (!value.Contains("\""))
                return "\"" + value + "\"";
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }

        /// <summary>
        /// Runs under chatShared.roomLock, the lock doSend holds, so a message appended there is
        /// not lost when this method saves. The room's rtimestamp becomes now, which puts the room
        /// back under doGeneralClean's idle check. The calling user is set active with a fresh
        /// access time, and other active members whose accesstm is over 20 seconds old become
        /// "disabled".
        /// </summary>
        public bool doLocalClean(string userId, string roomFile)
        {
            lock (chatShared.roomLock)
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(roomFile);
                XmlNode rootNode = doc.DocumentElement;
                rootNode.Attributes["rtimestamp"].InnerText = DateTime.Now.ToString();
            
                XmlNodeList usersLst = rootNode.SelectNodes("//room/users/userInfo");

                for (int i = 0; usersLst.Item(i) != null; i++)
                {
                    if (usersLst.Item(i)["uid"].InnerText == userId)
                    {
                        //Reset the user to the current access time 
                        usersLst.Item(i)["accesstm"].InnerText = DateTime.Now.ToString();
                        //Set the user to active
                        usersLst.Item(i)["ustatus"].InnerText = "active";
                    }
                    else
                    {
                        //Checking for the users that could be inactive
                        if (usersLst.Item(i)["ustatus"].InnerText == "active")
                        {
                            //Getting the access time for the user
                            string accTime = usersLst.Item(i)["accesstm"].InnerText;
                            DateTime dtAcc = Convert.ToDateTime(accTime);
                            DateTime dtNow = System.DateTime.Now;
                            TimeSpan tsSecs = new TimeSpan(0, 0, 0, 20);
                            // Example: a last access at 12:00:00 checked at 12:00:25 disables the
                            // member, while a check at 12:00:15 leaves it active. A value that
                            // does not parse throws, and nothing is saved.
                            dtAcc = dtAcc.Add(tsSecs);
                        
                            //20 sec delay and change the user to inactive
                            if (dtNow > dtAcc)
                            {
                                usersLst.Item(i)["ustatus"].InnerText = "disabled";
                            }
                        }
                    }
                }
                doc.Save(roomFile);
            }
            
            return true;
        }


        /// <summary>
        /// Visits every room id in rooms.config and skips rooms whose rtimestamp is "nothing".
        /// Other rooms expire once rtimestamp plus inactiveRoomMaxTime minutes is past. An expired
        /// private room is moved into msg/msgArchive and dropped from the list, while an expired
        /// public room is copied there and emptied in place, keeping its entry. The first failing
        /// step returns false at once, leaving later rooms and the lastGenClean update for the next
        /// run.
        /// </summary>
        public bool doGeneralClean(string roomsFile, string dataDir, string configFile)
        {
            ArrayList rooms = this.readRooms(roomsFile, "rid", "");

            foreach (string roomId in rooms)
            {
                // getRoomParam throws if a listed room has no file, which stops the whole pass.
                string roomTimestamp = getRoomParam(roomId, dataDir, "rtimestamp");
                if (roomTimestamp != "nothing")
                {
                    string roomName = getRoomParam(roomId, dataDir, "roomName");
                    string roomOwner = getRoomParam(roomId, dataDir, "rowner");
                    string isPrivate = getRoomParam(roomId, dataDir, "private");

                    //Getting room ttl from the configFile
                    int minsToLive = Convert.ToInt32(getConfigValue("inactiveRoomMaxTime", configFile));
                    
                    // A missing inactiveRoomMaxTime gives null, which Convert.ToInt32 turns into
                    // 0, so every used room counts as expired. Example: 30 minutes and an
                    // rtimestamp of 10:00 expire the room at the first check after 10:30.
                    DateTime dtRoom = Convert.ToDateTime(roomTimestamp);
                    DateTime dtNow = DateTime.Now;
                    TimeSpan tsMins = new TimeSpan(0, 0, minsToLive, 0);
                    dtRoom = dtRoom.Add(tsMins);

                    if (dtRoom < dtNow)
                    {
                        if (isPrivate == "True")
                        {
                            //Move message file to Archive
                            if (!fm.archiveRoomFile(roomId, dataDir, "move"))
                            {
                                return false;
                            }

                            //Erase room from the list of available rooms.
                            if (!deleteRoom(roomId, roomsFile))
                                return false;

                        }
                        else //it is a public room
                        {
                            //It implies to copy the file and clean the content.
                            if (!fm.archiveRoomFile(roomId, dataDir, "copy"))
                            {
                                return false;
                            }

                            //Erase all file contents
                            if (!this.cleanRoom(roomId, dataDir))
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            //Update Timestamp for the Rooms.config files
            if (!updateRoomsLastCleanTm(roomsFile))
                return false;

            return true;
        }

        /// <summary>
        /// Due when lastGenClean plus generalCleanDueTime minutes lies in the past: with a setting
        /// of 60 and a last clean at 09:00, a check at 10:01 returns true. A missing setting counts
        /// as 0 minutes, and a rooms file without lastGenClean throws.
        /// </summary>
        public bool isGenCleanupDue(string roomsFile, string configFile)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(roomsFile);
            XmlNode rootNode = doc.DocumentElement;

            string lastCleanTimeStr = rootNode.Attributes["lastGenClean"].Value;
            DateTime dtLastCleanTime = Convert.ToDateTime(lastCleanTimeStr);
            DateTime dtNow = DateTime.Now;

            int generalCleanDueTime = Convert.ToInt32(getConfigValue("generalCleanDueTime", configFile));
            TimeSpan tsMins = new TimeSpan(0, 0, generalCleanDueTime, 0);
            dtLastCleanTime = dtLastCleanTime.Add(tsMins);
            if (dtLastCleanTime < dtNow)
                return true;

            return false;
        }

        /// <summary>
        /// Sets lastGenClean, the value isGenCleanupDue measures from. doGeneralClean calls it only
        /// after every room has been handled.
        /// </summary>
        public bool updateRoomsLastCleanTm(string roomsFile)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(roomsFile);
            XmlNode rootNode = doc.DocumentElement;
            rootNode.Attributes["lastGenClean"].InnerText = DateTime.Now.ToString();
            
            doc.Save(roomsFile);
            
            return true;
        }


        /// <summary>
        /// Resets a public room for reuse. rtimestamp goes back to "nothing", and the first users,
        /// ignored and messages elements lose all children and attributes but stay in place for
        /// later appends. A load failure throws; only a failed save returns false.
        /// </summary>
        public bool cleanRoom(string roomId, string dataDir)
        {
            string roomFile = dataDir + "msg/" + roomId + ".xml";
            
            XmlDocument doc = new XmlDocument();
            doc.Load(roomFile);
            XmlNode rootNode = doc.DocumentElement;
            rootNode.Attributes["rtimestamp"].InnerText = "nothing";
            
            XmlNodeList usersLst = rootNode.SelectNodes("//room/users");
            XmlNodeList ignoredsLst = rootNode.SelectNodes("//room/ignored");
            XmlNodeList msgsLst = rootNode.SelectNodes("//room/messages");
            
            usersLst.Item(0).RemoveAll();
            ignoredsLst.Item(0).RemoveAll(); 
            msgsLst.Item(0).RemoveAll();
            
            try
            {
                doc.Save(roomFile);
            }
            catch
            {
                return false;
            }   
        
            return true;
        }

        /// <summary>
        /// Returns a root attribute of the room file, such as roomName, private, rowner or
        /// rtimestamp. The attribute must be present, because a missing one makes
        /// Attributes[parameter] null.
        /// </summary>
        public string getRoomParam(string roomId, string dataDir, string parameter)
        {
            string roomFile = dataDir + "msg/" + roomId + ".xml";

            XmlDocument doc = new XmlDocument();
            doc.Load(roomFile);
            XmlNode rootNode = doc.DocumentElement;

            return rootNode.Attributes[parameter].Value;
        }


        /// <summary>
        /// Writes newValue into the configuration child named by parameter and returns it as saved,
        /// or null when the save fails. parameter goes into the XPath as written, and the element
        /// must already exist.
        /// </summary>
        public string updateConfigValue(string parameter, string newValue, string configFile)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(configFile);
            XmlNode rootNode = doc.DocumentElement;
            XmlNode parameterNode = rootNode.SelectSingleNode("//configuration/" + parameter);
            parameterNode.InnerText = newValue;
            
            //The value could be with errors, the user must be notified about that.
            try
            {
                doc.Save(configFile);
            }
            catch
            {
                return null;
            }

            return parameterNode.InnerText;
        }

        /// <summary>
        /// Streams the file and returns the text of the first element anywhere in it whose name
        /// equals parameter, or null when none matches. Read never moves onto attributes, so only
        /// elements can match.
        /// </summary>
        public string getConfigValue(string parameter, string configFile)
        {
            XmlTextReader xr = new XmlTextReader(configFile);

            while (xr.Read())
            {
                if (xr.Name == parameter)
                {
                    string retVal = xr.ReadString();
                    xr.Close();
                    return retVal;
                }

            }
            xr.Close();

            return null;
        }

        /// <summary>
        /// Deletes the room file and then its rooms.config entry, ignoring both results, so a
        /// failed file delete still removes the entry.
        /// </summary>
        public void deleteWholeRoom(string pvRoomFile, string pvRoomId, string roomsFile)
        {
            //Delete the specified file
            fm.deleteFile(pvRoomFile);

            //Delete room from the room list
            this.deleteRoom(pvRoomId, roomsFile);
        }

        /// <summary>
        /// Stops at the first ustatus whose text is exactly "active", so members marked disabled,
        /// inactive or forbid count as absent. Unlike isRoomInactive, the text is not trimmed.
        /// </summary>
        public bool isRoomEmpty(string roomFile)
        {
            XmlTextReader xr = new XmlTextReader(roomFile);

            while (xr.Read())
            {
                if (xr.Name == "ustatus" && xr.ReadString() == "active")
                {
                    xr.Close();
                    return false;
                }
            }
            xr.Close();

            //No users found: the room is empty
            return true;
        }

        /// <summary>
        /// Adds a room entry to rooms.config and returns its id, or "idTaken" when a room already
        /// has this exact name. An empty roomId gets a random 10-character id, and a given one is
        /// not checked for duplicates. The rid element comes before rname, which readRooms'
        /// rnamecount mode depends on. Only the list entry is written, not a room file.
        /// </summary>
        public string createRoom(string roomName, string roomsFile, string roomOwner, string roomId, bool isPrivate)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(roomsFile);
            XmlNode rootNode = doc.DocumentElement;
            
            //Check for name duplicates
            XmlNode rnameNode = rootNode.SelectSingleNode("descendant::room[rname=" + xpathLiteral(roomName) + "]");
            if (rnameNode != null)
            {
                return "idTaken";
            }
            

            XmlNode selectedNode = doc.SelectSingleNode("//configuration");

            XmlNode newRoom = doc.CreateNode(XmlNodeType.Element, "room", "");
            XmlNode newRoomId = doc.CreateNode(XmlNodeType.Element, "rid", "");
            XmlNode newRoomName = doc.CreateNode(XmlNodeType.Element, "rname", "");
            XmlNode newRoomStatus = doc.CreateNode(XmlNodeType.Element, "rstatus", "");
            XmlNode newRoomOwner = doc.CreateNode(XmlNodeType.Element, "rowner", "");
            XmlNode newRoomPrivate = doc.CreateNode(XmlNodeType.Element, "rprivate", ""); 

            if (roomId != "")
            {
                newRoomId.InnerText = roomId;
            }
            else
            {
                newRoomId.InnerText = strlib.createRandomString(10);
            }
            
            newRoomName.InnerText = roomName;
            newRoomStatus.InnerText = "active";
            newRoomOwner.InnerText = roomOwner;
            newRoomPrivate.InnerText = isPrivate.ToString();
        
            newRoom.AppendChild(newRoomId);
            newRoom.AppendChild(newRoomName);
            newRoom.AppendChild(newRoomStatus);
            newRoom.AppendChild(newRoomOwner);
            newRoom.AppendChild(newRoomPrivate);

            selectedNode.AppendChild(newRoom);
            doc.Save(roomsFile);
            
            return newRoomId.InnerText;
        }  

        /// <summary>
        /// Returns each visible message as "user - text" in file order, or null when the room file
        /// cannot be loaded. A message with an empty friend is shown to everyone, and one with a
        /// friend only to that friend and the sender. If a message lacks one of these attributes,
        /// the exception text becomes the last entry and the messages after it are dropped.
        /// </summary>
        public ArrayList getAllMessages(string roomFile, string curUser)
        {
            string evalUser = null;
            string evalfriend = null;
            string evalMsg = null;
            
            ArrayList msgList = new ArrayList();
            
            XmlDocument doc = new XmlDocument();
            
            //Check if the file exists
            try
            {
                doc.Load(roomFile);
            }
            catch
            {
                return null;
            }
            XmlNode rootNode = doc.DocumentElement;
           
            XmlNodeList msgLst = rootNode.SelectNodes("//room/messages/msg");

            try
            {
                foreach (XmlNode nd in msgLst)
                {
                    evalMsg = nd.InnerText;
                    evalUser = nd.Attributes["user"].Value;
                    evalfriend = nd.Attributes["friend"].Value;

                    if (evalfriend == "")
                    {
                        msgList.Add(evalUser + " - " + evalMsg);
                    }
                    else
                    {
                        if (evalfriend == curUser || evalUser == curUser)
                        {
                            msgList.Add(evalUser + " - " + evalMsg);
                        }
                    }
                }//end of for each statement
            }//end of try
            catch(Exception e)
            {
                msgList.Add(e.ToString());
            }
           return msgList;  
        }

        /// <summary>
        /// Collects one field (rid, rname, rprivate, rowner or rstatus) from every room entry in
        /// document order, and any other rField gives an empty list. "rnamecount" instead yields
        /// labels for rooms whose id does not start with PRIV.
        /// </summary>
        public ArrayList readRooms(string roomsFile, string rField,string dataDir)
        {
            ArrayList rvalues = new ArrayList();
            string roomName = "";
            bool isPrivateRoom = false;

            XmlTextReader xr = new XmlTextReader(roomsFile);
            while (xr.Read())
            {
                if (rField == "rid")
                {
                    if (xr.Name == "rid")
                        rvalues.Add(xr.ReadString());
                }

                if (rField == "rname")
                {
                    if (xr.Name == "rname")
                        rvalues.Add(xr.ReadString());
                }

                if (rField == "rprivate")
                {
                    if (xr.Name == "rprivate")
                        rvalues.Add(xr.ReadString());
                }
                
                if (rField == "rowner")
                {
                    if (xr.Name == "rowner")
                        rvalues.Add(xr.ReadString());
                }
                    

                // The label is built across two reads. The rid read stores the count suffix and
                // the private flag, and the following rname read prefixes the name, adds the label
                // unless the room is private, then resets both. Example: rid abc with two active
                // members and rname Lobby gives "Lobby  (2 active users)".
                if (rField == "rnamecount")
                {
                    string roomId = "";
                    if (xr.Name == "rid")
                    {
                        roomId = xr.ReadString();
                        int userCount = this.computeActiveUsers(roomId, dataDir);
                        roomName = "  (" + userCount.ToString() + " active users)";
                        // The Length > 4 test means an id that is exactly "PRIV" is not treated as
                        // private.
                        if (roomId.Length > 4 && roomId.Substring(0, 4) == "PRIV")
                        {
                            isPrivateRoom = true;
                        }
                    }

                    if (xr.Name == "rname")
                    {
                        roomName = xr.ReadString() + roomName;
                        if (roomName.Length > 0 && isPrivateRoom == false)
                        {
                            rvalues.Add(roomName);
                        }
                        roomName = "";
                        isPrivateRoom = false;
                    }
                }
                
                if (rField == "rstatus")
                {
                    if (xr.Name == "rstatus")
                        rvalues.Add(xr.ReadString());
                }
                    
            }//End of while
            xr.Close();

            return rvalues;
        }

        private int computeActiveUsers(string roomId,string dataDir)
        {
            int activeUsersCount = 0;
            // This path has no msg/ part, so the dataDir passed to readRooms for rnamecount must
            // itself be the folder holding the room files. A missing file throws.
            string roomFile = dataDir + roomId + ".xml";
            
            XmlTextReader xr = new XmlTextReader(roomFile);
            while (xr.Read())
            {   
                if (xr.Name == "ustatus" && xr.ReadString() == "active")
                {
                    //There is an active user
                    activeUsersCount++;
                }
            }//End of while
            xr.Close();

            return activeUsersCount;
        }

        public string getRoomTimestamp(string roomId,string dataDir)
        {
            string roomFile = dataDir + "msg/" + roomId + ".xml";

            XmlDocument doc = new XmlDocument();
            doc.Load(roomFile);
            XmlNode rootNode = doc.DocumentElement;

            return rootNode.Attributes["rtimestamp"].Value;
        }

        /// <summary>
        /// Sets rstatus of the first room whose trimmed rid equals the trimmed roomId to action,
        /// then saves. Returns false when no room matches.
        /// </summary>
        public bool updateRoom(string roomId, string roomsFile, string action)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(roomsFile);
            XmlNode rootNode = doc.DocumentElement;
            XmlNodeList roomsLst = rootNode.SelectNodes("//configuration/room");
            
            for(int i =0; roomsLst.Item(i) != null; i++)
            {
                if (roomsLst.Item(i)["rid"].InnerText.Trim() == roomId.Trim())
                {
                    roomsLst.Item(i)["rstatus"].InnerText = action;
                    doc.Save(roomsFile);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Removes the first room entry with this exact rid. The file is saved and true returned
        /// even when nothing matched.
        /// </summary>
        public bool deleteRoom(string roomId, string roomsFile)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(roomsFile);
            XmlNode rootNode = doc.DocumentElement;

            XmlNode selectedNode = rootNode.SelectSingleNode("descendant::room[rid=" + xpathLiteral(roomId) + "]");
            
            if (selectedNode != null)
                selectedNode.ParentNode.RemoveChild(selectedNode);

            doc.Save(roomsFile);
            
            return true;
        }

        /// <summary>
        /// Reads the whole file and returns true only if no ustatus, after trimming, equals
        /// "active". A missing file throws.
        /// </summary>
        public bool isRoomInactive(string roomFile)
        {
            XmlTextReader xr = new XmlTextReader(roomFile);
            
            bool isInactive = true;

            while (xr.Read())
            {
                if (xr.Name == "ustatus" && xr.ReadString().Trim() == "active")
                {
                    isInactive = false;
                }    
            }//End of while

            xr.Close();
            return isInactive;
        }

        /// <summary>
        /// Sets ustatus on the first user whose trimmed name equals the trimmed uid. Returns false
        /// when none matches or any step throws, for example on a missing file or a user element
        /// without a name.
        /// </summary>
        public bool setUserStatus(string uid, string usersFile, string status)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(usersFile);
                XmlNode rootNode = doc.DocumentElement;
                XmlNodeList usersLst = rootNode.SelectNodes("//configuration/user");

                for (int i = 0; usersLst.Item(i) != null; i++)
                {
                    if (usersLst.Item(i)["name"].InnerText.Trim() == uid.Trim())
                    {
                        usersLst.Item(i)["ustatus"].InnerText = status;
                        doc.Save(usersFile);
                        return true;
                    }
                }//end of for i loop
            }
            catch
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// Appends an ignoredBy element to the first ignored element: its text is who ignores and
        /// its user attribute is who is ignored. There is no duplicate check, so repeating the call
        /// adds another entry, and undoIgnore removes one per call.
        /// </summary>
        public bool doIgnore(string uid, string ignoredById, string roomId, string dataDir)
        {
            string roomFile = dataDir + "msg/" + roomId + ".xml";
            XmlDocument doc = new XmlDocument();
            doc.Load(roomFile);
            XmlNode rootNode = doc.DocumentElement;
            XmlNode ignoredByNode = rootNode.SelectSingleNode("//ignored");

            XmlNode ignoredName = doc.CreateNode(XmlNodeType.Element, "ignoredBy", "");

            ignoredName.InnerText = ignoredById;

            XmlAttribute nameAtt = doc.CreateAttribute("user");
            nameAtt.Value = uid;

            ignoredName.Attributes.Append(nameAtt);

            ignoredByNode.AppendChild(ignoredName);
            doc.Save(roomFile);

            return true;
        }

        /// <summary>
        /// Removes the first entry whose text equals ignoredById and whose trimmed user attribute
        /// equals uid. Returns false if none matches.
        /// </summary>
        public bool undoIgnore(string uid, string ignoredById, string roomId, string dataDir)
        {
            string roomFile = dataDir + "msg/" + roomId + ".xml";
            XmlDocument doc = new XmlDocument();
            doc.Load(roomFile);
            XmlNode rootNode = doc.DocumentElement;
            XmlNodeList ignoredLst = rootNode.SelectNodes("//room/ignored/ignoredBy");

            for (int i = 0; ignoredLst.Item(i) != null; i++)
            {
                if (ignoredLst.Item(i).InnerText == ignoredById)
                {
                    string userName = ignoredLst.Item(i).Attributes["user"].Value;
                    userName = userName.Trim();
                    if (userName == uid)
                    {
                        ignoredLst.Item(i).ParentNode.RemoveChild(ignoredLst.Item(i));
                        doc.Save(roomFile);
                        return true;
                    }
                }
            }

            return false;
        }


    }
}
