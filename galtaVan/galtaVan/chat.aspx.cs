/*
 * Serves the chat room page. Page_Load checks that the uid query value matches the session's uid
 * and that rid and rname are present, then reads the banner and mini layout flags from the config
 * file and lets the ctype query value override them. It redirects to error.aspx on a failed
 * license check or a failed room join. Each failed check ends the request through
 * Response.Redirect, so later steps run only for a valid user and room. The userId, userRoom,
 * bannerAndFooter, isMini and ctype fields set there are shared state, read by setUserPermissions,
 * displayAllRooms and the public getters that build links, CSS and image tags.
 */
using System;
using System.Web;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;
using System.Web.Profile;
using galtaVan;

namespace galtaVan
{
    public partial class chat : System.Web.UI.Page
    {

        protected xmlLib xlib = new xmlLib();
        protected chatReg reglib = new chatReg();
        protected strLib strlib = new strLib();


        protected HtmlButton btnShowRoom;

        protected string userId;
        protected string fColor;
        protected string friendId;
        protected bool isFake;
        protected string bannerAndFooter;
        protected string userRoom;
        protected string userRoomName;
        protected string src;
        protected string dataDir;
        protected string configFile;
        protected string isMini;
        protected string ctype;


        protected HtmlInputText usrName;
        protected HtmlInputButton usrExit;
        protected HtmlButton btnIgnore;
        protected HtmlButton btnUIgnore;
        protected HtmlButton btnForbid;
        protected HtmlButton btnMsgPrivate; // send a PM.
        protected HtmlButton btnRoomPrivate;
        protected TextBox txtMsg;
        protected HtmlButton ButtonGo;
        protected HtmlButton ButtonCreateRoom;
        protected HtmlButton ButtonEmot;
        protected HtmlButton ButtonColors;
        protected HtmlButton ButtonBg;
        protected HtmlButton ButtonPrintTxt;
        protected HtmlButton ButtonLogoff;
        protected HtmlSelect roomsDropDown;
        protected HtmlForm sendMsgForm;
        protected chatShared cls = new chatShared();

        protected void Page_Load(object sender, EventArgs e)
        {
            string appPath = System.Web.HttpContext.Current.Request.PhysicalApplicationPath;

            // All data paths hang off amData under the physical application root, and dataDir
            // keeps its trailing slash for later concatenation.
            dataDir = appPath + "amData/";
            configFile = dataDir + "seed/config.config";

            //The user is the one who logged in this session
            if (Request.QueryString.Get("uid") != null && Request.QueryString.Get("uid") == (string)Session["uid"])
            {
                userId = Request.QueryString.Get("uid");
            }
            else
            {
                Response.Redirect("error.aspx?err=user parameter missing or not logged in.");
            }

            if (Request.QueryString.Get("rid") != null)
            {
                userRoom = Request.QueryString.Get("rid");
            }
            else
            {
                Response.Redirect("error.aspx?err=room id parameter missing.");
            }

            if (Request.QueryString.Get("rname") != null)
            {
                userRoomName = Request.QueryString.Get("rname");
            }
            else
            {
                Response.Redirect("error.aspx?err=room name parameter missing.");
            }

            // The config values are only defaults; ctype below can replace both for this request.
            bannerAndFooter = xlib.getConfigValue("hasBanner", configFile);
            isMini = xlib.getConfigValue("isMini", configFile);

            if (Request.QueryString.Get("ctype") != null)
            {
                ctype = Request.QueryString.Get("ctype");

                // ctype needs at least three characters, and only the first and third are read:
                // "bxm" gives bannerAndFooter "yes" and isMini "yes", while "nxx" gives "no" and
                // "no". Shorter values leave the config defaults in place.
                if (ctype.Length > 2)
                {
                    if (ctype.Substring(0, 1) == "b")
                    {
                        bannerAndFooter = "yes";
                    }
                    else
                    {
                        bannerAndFooter = "no";
                    }

                    if (ctype.Substring(2, 1) == "m")
                    {
                        isMini = "yes";
                    }
                    else
                    {
                        isMini = "no";
                    }
                }
            }

            // Anything but the exact string "OK" is treated as error text and passed on to
            // error.aspx.
            string licene = reglib.licenseOk(configFile);

            if (licene != "OK")
            {
                Response.Redirect("error.aspx?err=License error: " + licene + " Please contact the software vendor.");
            }


            ButtonGo.Attributes["onclick"] = "sendMsg('')";
            ButtonLogoff.Attributes["onclick"] = "doLogoff()";
            ButtonCreateRoom.Attributes["onclick"] = "createPrivateRoom()";

            // The join runs on every request, postbacks included; a false result stops the page
            // with an error redirect.
            if (!cls.addUserToRoom(userId, userRoom, dataDir))
            {
                Response.Redirect("error.aspx?err=Error: Cannot add user to the room. Contact chat administrator.");
            }


            setUserPermissions();


            // Binding and filling the room list happen only on the first load, so postbacks do not
            // append the same rooms to the drop-down again.
            if(!IsPostBack)
            {
                this.DataBind();
                displayAllRooms(dataDir + "seed/rooms.config", userRoom, userId);
            }

        }

        /// <summary>
        /// Builds the room drop-down from four lists read from roomsFile and matched by index, so
        /// they must come back in the same order and be at least as long as the name list. A room
        /// is listed when it is not private or when the given user owns it, and the room matching
        /// roomId is preselected.
        /// </summary>
        public void displayAllRooms(string roomsFile, string roomId, string userId)
        {

            ArrayList rName = xlib.readRooms(roomsFile, "rname", dataDir);
            ArrayList rIds = xlib.readRooms(roomsFile, "rid", dataDir);

            ArrayList rPrivate = xlib.readRooms(roomsFile, "rprivate", dataDir);
            ArrayList rOwner = xlib.readRooms(roomsFile, "rowner", dataDir);


            for(int i = 0; i < rName.Count; i++)
            {
                // Privacy is a string compare with "True", so any other stored value counts as
                // public.
                if (rPrivate[i].ToString() != "True" || rOwner[i].ToString() == userId)
                {
                    ListItem nItem = new ListItem();

                    nItem.Value = rIds[i].ToString();
                    nItem.Text = rName[i].ToString();

                    if (roomId == nItem.Value)
                    {
                        nItem.Selected = true;
                    }
                    else
                    {
                        nItem.Selected = false;
                    }

                    roomsDropDown.Items.Add(nItem);

                }
            }
        }


        /// <summary>
        /// InitializeComponent is empty, so this only forwards to the base class.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {

        }

        /// <summary>
        /// Only the forbid button depends on the caller. It is enabled with its handler when userId
        /// matches the room's rowner, and otherwise it is styled as disabled with no onclick set.
        /// The message, invite, ignore and undo-ignore buttons get the same class, title and
        /// handler for everyone.
        /// </summary>
        public void setUserPermissions()
        {
            string ownid =xlib.getRoomParam(userRoom, dataDir, "rowner");

            if (ownid == userId)
            {
                btnForbid.Attributes.Add("class", "btnUsrOptions");
                btnForbid.Attributes.Add("title", "Forbid user from chat.");
                btnForbid.Attributes["onclick"] = "displayUsrATable('x', 'hidden' , 'forbid')";
            }
            else
            {
                btnForbid.Attributes.Add("class", "btnUsrOptionsDis");
                btnForbid.Attributes.Add("disabled", "true");
                btnForbid.Attributes.Add("title", "Only the room owner can forbid this user from the chat.");

            }


            btnMsgPrivate.Attributes.Add("class", "btnUsrOptions");
            btnMsgPrivate.Attributes.Add("title", "Send private message to selected user.");
            btnMsgPrivate.Attributes["onclick"] = "sendMsgPrivate()";


            btnRoomPrivate.Attributes.Add("class", "btnUsrOptions");
            btnRoomPrivate.Attributes.Add("title", "Invite user to your private room.");
            btnRoomPrivate.Attributes["onclick"] = "displayUsrATable('x', 'hidden' , 'rPrivate')";

            btnIgnore.Attributes.Add("class", "btnUsrOptions");
            btnIgnore.Attributes.Add("title", "Ingnore user (hidden user messages)");
            btnIgnore.Attributes["onclick"] = "displayUsrATable('x', 'hidden' , 'ignore')";

            btnUIgnore.Attributes.Add("class", "btnUsrOptions");
            btnUIgnore.Attributes.Add("title", "Undo Ingnore user (see all users messages)");
            btnUIgnore.Attributes["onclick"] = "displayUsrATable('x', 'hidden' , 'uignore')";


            usrName.Attributes.Add("title", "Current user");
            usrName.Attributes.Add("class", "usrNameBtn");

            usrExit.Attributes.Add("title", "Close window");
            usrExit.Attributes.Add("class", "btnUsrExit");



        }

        /// <summary>
        /// These accessors return the values Page_Load stored; they are null if called before it
        /// runs.
        /// </summary>
        public string getId()
        {
            return userId;
        }

        public string getRoom()
        {
            return userRoom;
        }

        public string getRoomName()
        {
            return userRoomName;
        }

        /// <summary>
        /// Comes straight from the REMOTE_ADDR server variable, the address of the directly
        /// connected client.
        /// </summary>
        public string getClientIP()
        {
            return Request.ServerVariables["REMOTE_ADDR"];
        }

        public string getDefaultColor()
        {
            return xlib.getConfigValue("defaultColor", configFile);
        }

        /// <summary>
        /// Mini takes precedence; otherwise the banner flag is returned as it is.
        /// </summary>
        public string getChatType()
        {
            if (isMini == "yes")
            {
                return "mini";
            }
            else
            {
                return bannerAndFooter;
            }
        }

        public string getCtypeLink()
        {
            return ctype;
        }

        /// <summary>
        /// Builds an image tag under ../amPics/img/. In mini mode "Mini" is appended to the name,
        /// so "go" becomes goMini.gif; otherwise it stays go.gif.
        /// </summary>
        public string getMini(string btn)
        {
            if (isMini == "yes")
            {
                btn += "Mini";
            }

            return "<img src='../amPics/img/" + btn + ".gif'>";
        }

        /// <summary>
        /// Picks the stylesheet in order, so mini mode overrides the banner choice. A banner value
        /// other than "yes" or "no" without mini leaves the file name empty, and the link then
        /// points at the css folder itself.
        /// </summary>
        public string writeCSS()
        {
            string theCSS = "";


            if (bannerAndFooter == "yes")
            {
                theCSS = "chat.css";
            }

            if (bannerAndFooter == "no")
            {
                theCSS = "chatNoBF.css";
            }

            if (isMini == "yes")
            {
                theCSS = "chatMini.css";
            }

            return ("<LINK href='../amPics/css/" + theCSS + "' rel='stylesheet'>");

        }


    }
}
