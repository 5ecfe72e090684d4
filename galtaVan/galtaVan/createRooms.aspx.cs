/*
 * Administers chat rooms listed in amData/seed/rooms.config, with one XML message file per room
 * under amData/msg named by room id. With private=yes in the query it creates a private room for
 * the session user on load. Otherwise it shows two parallel list boxes, names and ids read from
 * the config in matching order, so the index selected in the name list picks the id in the other.
 * The create, delete and clean buttons change the config and room files through xmlLib and
 * fileManager, then reload both lists.
 */
using System;
using System.Web.UI;

namespace galtaVan
{
	public partial class createRooms : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lblMessage;
		protected System.Web.UI.WebControls.ListBox lbRooms;
		protected System.Web.UI.WebControls.Button btnDelete;
		protected System.Web.UI.WebControls.Button btnClean;
		protected System.Web.UI.WebControls.TextBox txtRoomName;
		protected System.Web.UI.WebControls.Button btnCreateRoom;
		protected System.Web.UI.WebControls.RegularExpressionValidator valRName;
		protected System.Web.UI.WebControls.Button btnExit;
		protected System.Web.UI.WebControls.ListBox lbRoomsIds;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		
		/// <summary>
		/// These fields are set on each load from the query string and application path and are not
		/// kept across postbacks; Page_Load runs before the button handlers, so the handlers see
		/// them filled.
		/// </summary>
		protected string userId=null;
		protected string isPrivate=null;	
		protected string basicRoom=null;
		protected string roomsFile=null;
		protected string msgDir=null;
		protected string dataDir=null;

		protected chatShared cls=new chatShared();
		protected xmlLib xlib=new xmlLib();
		protected fileManager fm=new fileManager();
		protected strLib strlib=new strLib();
		
		protected void Page_Load(object sender, System.EventArgs e)
		{
			if(Request.QueryString.Get("private")!=null)
			{
				isPrivate=Request.QueryString.Get("private");
			}
			else
			{
				isPrivate="";
			}				
			roomsFile=System.Web.HttpContext.Current.Request.PhysicalApplicationPath+"amData/seed/rooms.config";
			dataDir=System.Web.HttpContext.Current.Request.PhysicalApplicationPath+"amData/";
			msgDir=dataDir + "msg/";

			if(Request.QueryString.Get("uid")!=null)
			{
				userId=Request.QueryString.Get("uid");
			}

			string roomId=null;
			if(Request.QueryString.Get("rid")!=null)
			{
				roomId=Request.QueryString.Get("rid");
			}
			if(isPrivate=="yes")
			{
				//create a new private room
				string privRoom=userId+" private room";
				string privRoomFile=msgDir + roomId + ".xml";
				// Both checks must pass: the uid must be the session's, and the file path built
				// from rid must resolve inside msgDir; a rid such as ../seed/rooms resolves to
				// amData/seed/rooms.xml and is refused.
				if(userId==(string)Session["uid"] && isInFolder(privRoomFile,msgDir))
				{
					string createRoomId=xlib.createRoom(privRoom,roomsFile,userId,roomId,true);
					// createRoom returns idTaken when the id already exists, and in that case no
					// room file is created.
					if(createRoomId!="idTaken")
					{
						fm.createRoomFile(privRoom,privRoomFile,userId,true);
					}
				}
			}
			else
			{
				// The lists are filled only on the first request; on postbacks they keep their
				// items from view state, so the selected index is still there in the click
				// handlers.
				if(!IsPostBack)
				{					
					populateRoomIdsList();
					populateRoomList(0);					
				}
			}// end check if isPrivate==yes			
			this.DataBind();
		}
		//********************************************
		// Fill rooms list
		private void populateRoomList(int index)
		{
			lbRooms.Items.Clear();
			System.Collections.ArrayList roomsList=xlib.readRooms(roomsFile,"rname",msgDir);
			lbRooms.DataSource=roomsList;
			lbRooms.DataBind();
			if(index >=0)
			{
				lbRooms.SelectedIndex=index;
			}
		}
		
		private bool isInFolder(string filePath,string folder)
		{
			try
			{
				string full=System.IO.Path.GetFullPath(filePath);
				string baseDir=System.IO.Path.GetFullPath(folder);
				// The trailing separator stops a sibling folder that shares the prefix, such as
				// msg2, from counting as inside msg.
				if(!baseDir.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
				{
					baseDir=baseDir+System.IO.Path.DirectorySeparatorChar;
				}
				return full.StartsWith(baseDir,StringComparison.OrdinalIgnoreCase);
			}
			catch(Exception)
			{
				// Paths that GetFullPath rejects, for example ones with invalid characters, count
				// as outside the folder.
				return false;
			}
		}

		private void populateRoomIdsList()
		{
			lbRoomsIds.Items.Clear();
			System.Collections.ArrayList roomsIdsList=xlib.readRooms(roomsFile,"rid",msgDir);
			lbRoomsIds.DataSource=roomsIdsList;
			lbRoomsIds.DataBind();
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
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
		#endregion

		protected void btnExit_Click(object sender, System.EventArgs e)
		{
			Server.Transfer("setup.aspx");
		}

		protected void btnCreateRoom_Click(object sender, System.EventArgs e)
		{
			if(!Page.IsValid)
			{
				return;
			}
			string roomName=txtRoomName.Text.Trim();
			
			if(roomName.Length <=0)
			{
				lblMessage.Text="Enter Room Name - max 30 characters.";
				return;
			}

			string createRoomId=null;
			// The name nothing is refused as if it were taken, without calling createRoom.
			if(roomName=="nothing")
			{
				createRoomId="idTaken";
			}
			else
			{
				createRoomId=xlib.createRoom(roomName,roomsFile,userId,"",false);
			}
			
			if(createRoomId=="idTaken")
			{
				lblMessage.Text="Room name taken. Please choose a different one";
			}
			else
			{				
				//reset list
				populateRoomList(0);
				populateRoomIdsList();
				//set room xml file
				string roomFile=msgDir + createRoomId + ".xml";				
				fm.createRoomFile(roomName,roomFile,userId,false);
				txtRoomName.Text="";
				txtRoomName.Focus();		
				
				lblMessage.Text="Room " + roomName + " created. Create a new room or Exit.";				
			}
		}

		protected void btnDelete_Click(object sender, System.EventArgs e)
		{
			// Deletes rooms from rooms.config
			int index=lbRooms.SelectedIndex;
			// can't delete all rooms, at leat one has to remain
			if(lbRooms.Items.Count==1)
			{
				lblMessage.Text="You cannot delete all rooms. The chat must have at least one room.  If you want to delete the last room, add a new room , then delete the room you don't want.";
				return;
			}
			// With no selection the index is -1 and nothing is deleted. The id is read from the
			// parallel id list at the same position.
			if (index >= 0)
			{
				string roomId=lbRoomsIds.Items[index].Value;				
				// remove from rooms.config BASIC chat
				if(!xlib.deleteRoom(roomId,roomsFile))
				{
					// Response.Redirect ends the request, so a failed config delete leaves the
					// room file in place.
					Response.Redirect("error.aspx?err=Error:"+lbRoomsIds.Items[index].Value);
				}

				// delete room file
				string roomFile=msgDir + roomId + ".xml";
				// isInFolder is checked first; if the path resolves outside msgDir, deleteFile is
				// not called and the error page is shown.
				if(!isInFolder(roomFile,msgDir) || !fm.deleteFile(roomFile))
				{
					Response.Redirect("error.aspx?err=Error:Cannot delete the file room" + roomFile+ " . check user permissions");
				}

				//reset list
				populateRoomIdsList();
				populateRoomList(0);
				lblMessage.Text="Room Deleted.";
			}
		}

		public string writeCSS()
		{
			return("<LINK href='../amPics/css/rooms.css' rel='stylesheet'>");
		}

		protected void btnClean_Click(object sender, System.EventArgs e)
		{
			int index=lbRooms.SelectedIndex;
			// With no selection nothing is cleaned and the message label keeps its previous text.
			if (index >= 0)
			{
				string roomId=lbRoomsIds.Items[index].Value;				
				// go to room file, for each user remove records from data
				if(!xlib.cleanRoom(roomId,dataDir))
				{
					lblMessage.Text="Room cleaning failed. Check R/W user permissions on the amData folder";
					return;
				}
				lblMessage.Text="Room cleaned.";
			}
		}
	}
}
