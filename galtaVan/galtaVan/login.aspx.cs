/*
 * Serves the chat's entry page, which shows one of three panels: an admin sign-in table when
 * src=adminmgr, a nickname-only panel when the site state is noLogin, or the main login and
 * register panel with a room picker. Page_Load rebuilds paths and settings from the config file on
 * every request and may override them from the ctype query value. It then picks the visible panel
 * and the focused box. The login, register and nickname handlers each resolve a room through
 * getRoomData and ask chatShared to check or create the user. On success they set Session["uid"]
 * and transfer to chat.aspx with ctype, room id, room name and user id; other outcomes put a
 * message in a label.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace galtaVan
{
	public class login : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.TextBox txtUserid;
		protected System.Web.UI.WebControls.TextBox txtPassword;
		protected System.Web.UI.WebControls.Button btnLogin;
		protected System.Web.UI.WebControls.RegularExpressionValidator valUser;
		protected System.Web.UI.WebControls.RegularExpressionValidator valPass;
		protected System.Web.UI.WebControls.Label lbAccess;
		protected System.Web.UI.HtmlControls.HtmlTableRow loginMsg;
		protected System.Web.UI.WebControls.LinkButton btnRegLabel;
		protected System.Web.UI.HtmlControls.HtmlTable loginBody;
		protected System.Web.UI.WebControls.TextBox txtNewuserid;
		protected System.Web.UI.WebControls.TextBox txtNewpassword;
		protected System.Web.UI.WebControls.TextBox txtNewemail;
		protected System.Web.UI.WebControls.Button btnRegister;
		protected System.Web.UI.WebControls.RegularExpressionValidator emailValidator;
		protected System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator1;
		protected System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator2;
		protected System.Web.UI.HtmlControls.HtmlTableCell tdValid;
		protected System.Web.UI.HtmlControls.HtmlTable registerBody;
		protected System.Web.UI.HtmlControls.HtmlTableCell tdLogin;
		protected System.Web.UI.WebControls.RadioButtonList lbRooms;
		protected System.Web.UI.HtmlControls.HtmlTableCell showRooms;
		protected System.Web.UI.HtmlControls.HtmlTable mainTbl;
		protected System.Web.UI.WebControls.TextBox txtNick;
		protected System.Web.UI.WebControls.Button goNick;
		protected System.Web.UI.WebControls.Label lbNickAccess;
		protected System.Web.UI.HtmlControls.HtmlTable demoTbl;
		protected System.Web.UI.WebControls.TextBox txtAdmin;
		protected System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator3;
		protected System.Web.UI.WebControls.TextBox txtAdminPass;
		protected System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator4;
		protected System.Web.UI.WebControls.Button btnAdminLogin;
		protected System.Web.UI.WebControls.Label lbAdminAccess;
		protected System.Web.UI.HtmlControls.HtmlTableRow Tr1;
		protected System.Web.UI.HtmlControls.HtmlTable tblAdmin;
		protected System.Web.UI.HtmlControls.HtmlForm loginForm;
		protected chatShared cls = new chatShared();
		protected xmlLib xlib = new xmlLib();
		protected strLib strlib = new strLib();
		/// <summary>
		/// These settings are filled by Page_Load on every request, and Page_Load runs before click
		/// handlers, so the handlers can rely on them during a postback.
		/// </summary>
		protected string dataDir;
		protected string usersFile;
		protected string roomsFile;
		protected string siteState;
		protected string configFile;
		protected string bannerAndFooter;
		protected string siteName;
		protected string isMini;
		protected string chatVDir;
		protected string ctype;

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}
		
		private void InitializeComponent()
		{    

		}
		#endregion

		protected void Page_Load(object sender, System.EventArgs e)
		{
			string appPath = System.Web.HttpContext.Current.Request.PhysicalApplicationPath;
			dataDir = appPath + "amData/msg/";
			roomsFile = appPath + "amData/seed/rooms.config";
			usersFile = appPath + "amData/seed/users.config";
			configFile = appPath + "amData/seed/config.config";
			siteName = xlib.getConfigValue("siteName", configFile);
			chatVDir = xlib.getConfigValue("chatVirtualDir", configFile);
			siteState = xlib.getConfigValue("siteState", configFile);
			bannerAndFooter = xlib.getConfigValue("hasBanner", configFile);
			isMini = xlib.getConfigValue("isMini", configFile);
			
			// A site still marked isNew sends every visitor to first-time setup as admin;
			// Server.Transfer ends the current request, so nothing below runs.
			if (siteState == "isNew")
			{
				Server.Transfer("setup.aspx?type=first&uid=admin");
			}
			if (Request.QueryString.Get("ctype") != null)
			{
				ctype = Request.QueryString.Get("ctype");
				// ctype needs at least three characters, and each position sets one flag: b first
				// turns the banner on, l second requires login, m third selects the mini layout.
				// For example, ctype=bxm gives bannerAndFooter yes, siteState noLogin and isMini
				// yes. Shorter values keep the config settings but are still passed on to
				// chat.aspx.
				if (ctype.Length > 2)
				{
					if (ctype.Substring(0, 1) == "b") bannerAndFooter = "yes";
					else bannerAndFooter = "no";
					if (ctype.Substring(1, 1) == "l") siteState = "loginReq";
					else siteState = "noLogin";
					if (ctype.Substring(2, 1) == "m") isMini = "yes";
					else isMini = "no";
				}
			}
			else ctype = "";
			
			string src = "";
			bool isAdmin = false;
			//check if chat is run or if it is admin
			if (Request.QueryString.Get("src") != null)
			{
				src = Request.QueryString.Get("src");
				if (src == "adminmgr") isAdmin = true;
			}
			// Admin mode hides both chat panels and skips the URL check below.
			if (isAdmin)
			{
				tblAdmin.Visible = true;
				demoTbl.Visible=false;
				mainTbl.Visible=false;
			}
			else
			{
				// Non-admin requests must pass chatShared.checkUrl against the configured site
				// name and virtual directory, otherwise they are redirected to the error page.
				if (! cls.checkUrl(Request.Url, siteName, chatVDir))
				{
					Response.Redirect("error.aspx?err=The chat Url is not consistent with the license url.");
				}
				tblAdmin.Visible = false;
				if (siteState == "noLogin")
				{
					mainTbl.Visible=false;
					demoTbl.Visible=true;
				}
				else
				{
					mainTbl.Visible=true;
					demoTbl.Visible=false;
				}
			}

			// On postbacks the room list, its selection and panel visibility come back from view
			// state, so they are set up only on the first load.
			if (!IsPostBack)
			{ 
				lbAccess.Visible = false;
				//Populates rooms list only if it's not in admin or siteState is not noLogin
				if ((siteState != "noLogin") && (! isAdmin))
				{
					// Index 0 preselects the first listed room.
					populateRoomList(0);
				}
				
				loginBody.Visible = true;
				registerBody.Visible = false;
				DataBind();
                {
					//This function verifies if rooms must get cleaned and if it says yes then this:
					if (xlib.isGenCleanupDue(roomsFile, configFile))	
					{
						if (! cls.doUpdateTimestamp("","","general", appPath + "amData\\"))
						{   
							Response.Redirect("error.aspx?err=" + "Error: Cannot update timestamp. Please check the Read/Write access on rooms file(error501)");          
						};
					}
				}
			}
			if (isAdmin)
			{
				txtAdmin.Focus();
			}
			else
			{  
				if (siteState!="noLogin")
				{
					if (loginBody.Visible ==true)
					{
						txtUserid.Focus();
					}
				}
				else
				{
					txtNick.Focus();
				}
			}
		}

		/// <summary>
		/// Binds the rnamecount field of each room read from the rooms file. SelectedIndex is set
		/// only when items exist, because setting it on an empty list throws.
		/// </summary>
		private void populateRoomList(int index)
		{
			lbRooms.Items.Clear();

			//fills list box lbRooms with items of rooms
			ArrayList myRoomsArray = xlib.readRooms(roomsFile, "rnamecount", dataDir);
			lbRooms.DataSource = myRoomsArray;
			lbRooms.DataBind();
			if(lbRooms.Items.Count>0) 
			{
				lbRooms.SelectedIndex = index;
			}
		}

		/// <summary>
		/// Maps a position in the visible list to a position in the full room list. The visible
		/// list leaves out ids that are longer than four characters and start with PRIV, so each
		/// such id at or before the current position moves index one further. Example: with ids
		/// PUB1, PRIV01, PUB2 and index 1, PRIV01 at i=1 raises index to 2, i=2 finds PUB2
		/// unchanged, and the field of PUB2 is returned. Both readRooms calls must return rooms in
		/// the same order.
		/// </summary>
		private string getRoomData(int index, string field)
		{
			ArrayList roomsArray = xlib.readRooms(roomsFile, field, dataDir); 
			//The room list hides the private rooms: skip them
			ArrayList roomIds = xlib.readRooms(roomsFile, "rid", dataDir);
			for (int i = 0; i <= index; i++)
				if (roomIds[i].ToString().Length > 4 && roomIds[i].ToString().Substring(0, 4) == "PRIV") index++;
			return roomsArray[index].ToString();
		}
		/// <summary>
		/// Later checks win: isMini yes overrides the banner choice. If bannerAndFooter is neither
		/// yes nor no and isMini is not yes, the file name stays empty.
		/// </summary>
		public string writeCSS()
		{
			string css = "";
			if (bannerAndFooter == "yes") css = "login.css";
			if (bannerAndFooter == "no") css = "loginNoBF.css";
			if (isMini == "yes") css = "loginMini.css";

			return "<LINK href='../amPics/css/"+css+"' rel='stylesheet'>";
		}
		/// <summary>
		/// Response.Redirect ends the request when the list is empty, so SelectedIndex is never
		/// used without items. A result string other than the five handled ones leaves the page
		/// unchanged.
		/// </summary>
		private void checkLogin(string userId, string userPass)
		{
			string roomURL="";

			if(lbRooms.Items.Count <= 0) 
			{
				Response.Redirect("error.aspx?err=" + "No active rooms available.Login as an administrator and add at least one active room.)");
			}

			int roomIndex = lbRooms.SelectedIndex;

			string roomId = getRoomData(roomIndex, "rid");
			string roomName = getRoomData(roomIndex, "rname");
			string result = cls.checkLogin(userId, userPass, usersFile);
			
			if (result == "ok")
			{
				roomURL = "chat.aspx?ctype=" +ctype+ "&rid=" +roomId+ "&rname=" +roomName+ "&uid=" +userId;
				// printRoom accepts a uid query value only when it equals this session entry.
				Session["uid"] = userId;
				Server.Transfer(roomURL);
			}
			if (result == "mustRegister")
			{
				lbAccess.Visible = true;
				lbAccess.Text = "Wrong user name. Please try again or register";
			}
			if (result == "noPass")
			{
				lbAccess.Visible = true;
				lbAccess.Text = "Wrong password. Try again";
			}
			if (result == "forbid")
			{
				lbAccess.Visible = true;
				lbAccess.Text = "You are not allowed to use this chat. Please contact customer support";
			}
			if (result == "error")
			{
				lbAccess.Visible = true;
				lbAccess.Text = "Unexpeced error. Try again";
			}
			
		}

		protected void btnLogin_Click(object sender, System.EventArgs e)
		{	
			checkLogin(txtUserid.Text.Trim(), txtPassword.Text.Trim());
		}

		protected void btnRegister_Click(object sender, System.EventArgs e)
		{

			string userId = txtNewuserid.Text.Trim();
			string userPass = txtNewpassword.Text.Trim();
			// The client address from REMOTE_ADDR is handed to doRegister with the new account.
			string userIp= Request.ServerVariables["REMOTE_ADDR"];
			string roomURL;
			
			if(lbRooms.Items.Count <= 0) 
			{
				Response.Redirect("error.aspx?err="+ "No active rooms available.Login as an administrator and add at least one active room.)");
			}

			int roomIndex = lbRooms.SelectedIndex;

			string roomId = getRoomData(roomIndex, "rid");
			string roomName = getRoomData(roomIndex, "rname");
			int regResult = cls.doRegister(userId,
											userPass,
											txtNewemail.Text.Trim(),
											usersFile,
											userIp
										   );
			
			// A doRegister code other than these three chatStates values leaves the page
			// unchanged.
			switch (regResult)
			{
				//Validation success!
				case (int)chatStates.valOk :



					roomURL = "chat.aspx?ctype=" +ctype+ "&rid=" +roomId+ "&rname=" +roomName+ "&uid=" +userId;
					Session["uid"] = userId;
					Server.Transfer(roomURL);
					break;				
				case (int)chatStates.valEmpty :
					lbAccess.Visible = true;
					lbAccess.Text = "Please enter all required information!";
					break;
				case (int)chatStates.valTaken :
					lbAccess.Visible = true;
					lbAccess.Text = "User Taken.Please try again!";
					break;
			}
		}

		/// <summary>
		/// Registers the nickname with fixed placeholder password and email strings. Index 0
		/// through getRoomData always picks the first room that is not skipped as PRIV.
		/// </summary>
		protected void btngoNick_Click(object sender, System.EventArgs e)
		{
			string userId = txtNick.Text.Trim();
			string userPass = "noChatPassRequired";
			string userIp= Request.ServerVariables["REMOTE_ADDR"];
			string roomURL;
			string roomId = getRoomData(0, "rid");
			string roomName = getRoomData(0, "rname");

			int regResult = cls.doRegister(userId,
											userPass,
											"noChatEmailRequired",
											usersFile,
											userIp
										   );
			
			switch (regResult)
			{
				//Validation success!
				case (int)chatStates.valOk :

					roomURL = "chat.aspx?ctype=" +ctype+ "&rid=" +roomId+ "&rname=" +roomName+ "&uid=" +userId;
					Session["uid"] = userId;
					Server.Transfer(roomURL);
					break;				
				case (int)chatStates.valEmpty :
					lbNickAccess.Visible = true;
					lbNickAccess.Text = "Please enter all required information!";
					break;
				case (int)chatStates.valTaken :
					lbNickAccess.Visible = true;
					lbNickAccess.Text = "User Taken.Please try again!";
					break;
			}
		}

		protected void btnAdminLogin_Click(object sender, System.EventArgs e)
		{
			// Reads siteState straight from the config, because Page_Load may have overwritten the
			// field from ctype.
			if (xlib.getConfigValue("siteState",configFile) == "isNew")
			{
				Server.Transfer("setup.aspx?type=first&uid=admin");
			}

			string aId = txtAdmin.Text.Trim();
			string aPass = txtAdminPass.Text.Trim();
			string adminId = xlib.getConfigValue("adminId",configFile);
			string adminPass = xlib.getConfigValue("adminPass",configFile);
			// Both trimmed values must match the configured adminId and adminPass exactly, case
			// included.
			if ((aId == adminId) && (aPass == adminPass))
			{
				Server.Transfer("setup.aspx?uid="+ adminId);
			}
			else
			{
				lbAdminAccess.Visible = true;
				lbAdminAccess.Text = "Invalid login. Try again!";
			}
		}

		/// <summary>
		/// Swaps the login panel for the register form and hides the link that opened it.
		/// </summary>
		protected void btnRegLabel_Click(object sender, System.EventArgs e)
		{
			loginBody.Visible = false;
			registerBody.Visible = true;
			btnRegLabel.Visible = false;
			txtNewuserid.Focus();
		   
		}

	}
}
