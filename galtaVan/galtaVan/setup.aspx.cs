/*
 * Shows and saves the chat site's settings, which live as key/value entries in
 * amData/seed/config.config under the application's physical path. On every request, Page_Load
 * works out that path and the uid from the query string. It fills the form from the file only on
 * the first GET, so posted edits survive postbacks. Saving runs the one-time site setup while the
 * stored siteState still reads isNew, then writes eleven keys in turn and stops at the first write
 * that fails. Cancel and Default both reload the saved values, while the other buttons redirect,
 * and only room management carries the uid along.
 */
using System;
using System.Web.UI;

namespace galtaVan
{
	public partial class setup : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.HtmlControls.HtmlGenericControl setupMain;
		protected System.Web.UI.WebControls.Button btnDefault;
		protected System.Web.UI.WebControls.Button btnManageRooms;
		protected System.Web.UI.WebControls.TextBox txtSiteName;
		protected System.Web.UI.WebControls.TextBox txtDirName;
		protected System.Web.UI.WebControls.TextBox txtLicense;
		protected System.Web.UI.WebControls.TextBox txtUser;
		protected System.Web.UI.WebControls.TextBox txtPass;
		protected System.Web.UI.WebControls.RadioButtonList rbIsDemoList;
		protected System.Web.UI.WebControls.RadioButtonList rbIsMini;
		protected System.Web.UI.WebControls.RadioButtonList rbHasBanner;
		protected System.Web.UI.WebControls.TextBox txtDColor;
		protected System.Web.UI.WebControls.TextBox txtMaxRoomTime;
		protected System.Web.UI.WebControls.TextBox txtGenClean;
		protected System.Web.UI.WebControls.Button btnUpdateConfig;
		protected System.Web.UI.WebControls.Button btnCancel;
		protected System.Web.UI.WebControls.Button btnChat;
		protected System.Web.UI.WebControls.Label lbUpdate;

		/// <summary>
		/// Stays null when the request has no uid. String concatenation then turns it into nothing,
		/// so the form action and the room-management redirect end in a bare "uid=".
		/// </summary>
		protected string userId=null;
		protected string appPath=null;
		protected string configFile=null;

		protected chatShared cls=new chatShared();
		protected xmlLib xlib=new xmlLib();

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// The data path is appended directly to this value, so it must end with a directory
			// separator.
			appPath=System.Web.HttpContext.Current.Request.PhysicalApplicationPath;
			configFile=appPath+"amData/seed/config.config";

			if(Request.QueryString.Get("uid")!=null)
			{
				userId=Request.QueryString.Get("uid");
			}
			// Mono posts a page reached by Server.Transfer back to a path from the site root: post back here
			Form1.Action="setup.aspx?uid="+userId;

			// On a postback the form must keep what the user typed. Reloading here would overwrite
			// the posted text before btnUpdateConfig_Click reads it.
			if(!IsPostBack)
			{
				showConfig();
			}
			// Runs on every request, postbacks included, so any data-binding expressions in the
			// markup are evaluated again each time.
			this.DataBind();
		}

		//********************************************
		// Fill the form with the saved configuration
		private void showConfig()
		{
			txtSiteName.Text=xlib.getConfigValue("siteName",configFile);
			txtDirName.Text=xlib.getConfigValue("chatVirtualDir",configFile);
			txtLicense.Text=xlib.getConfigValue("license",configFile);
			txtUser.Text=xlib.getConfigValue("adminId",configFile);
			txtPass.Text=xlib.getConfigValue("adminPass",configFile);
			txtDColor.Text=xlib.getConfigValue("defaultColor",configFile);
			txtMaxRoomTime.Text=xlib.getConfigValue("inactiveRoomMaxTime",configFile);
			txtGenClean.Text=xlib.getConfigValue("generalCleanDueTime",configFile);

			string siteState=xlib.getConfigValue("siteState",configFile);
			// For a new site the radio lists keep the choices set in the markup. Otherwise the
			// saved siteState, isMini and hasBanner values must each match an item value in their
			// list.
			if(siteState!="isNew")
			{
				rbIsDemoList.SelectedValue=siteState;
				rbIsMini.SelectedValue=xlib.getConfigValue("isMini",configFile);
				rbHasBanner.SelectedValue=xlib.getConfigValue("hasBanner",configFile);
			}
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

		protected void btnUpdateConfig_Click(object sender, System.EventArgs e)
		{
			// Validators run before anything is written, so one bad field (such as a non-numeric
			// room time) leaves the whole file untouched.
			if(!Page.IsValid)
			{
				return;
			}
			// Made visible before the outcome is known, so whichever of the three messages is set
			// below is shown.
			lbUpdate.Visible=true;

			// The state is read from the file, not from the form. Once the loop below stores the
			// radio choice as siteState, later saves skip first setup.
			if(xlib.getConfigValue("siteState",configFile)=="isNew")
			{
				// A failed first setup returns before any key is written.
				if(!cls.doFirstSetup(appPath))
				{
					lbUpdate.Text="First setup failed. Check R/W user permissions on the amData folder";
					return;
				}
			}

			// Each row pairs a config key with its new value. Text fields are trimmed and radio
			// lists give their selected value as is.
			string[,] values={
				{"siteName",txtSiteName.Text.Trim()},
				{"chatVirtualDir",txtDirName.Text.Trim()},
				{"license",txtLicense.Text.Trim()},
				{"adminId",txtUser.Text.Trim()},
				{"adminPass",txtPass.Text.Trim()},
				{"siteState",rbIsDemoList.SelectedValue},
				{"isMini",rbIsMini.SelectedValue},
				{"hasBanner",rbHasBanner.SelectedValue},
				{"defaultColor",txtDColor.Text.Trim()},
				{"inactiveRoomMaxTime",txtMaxRoomTime.Text.Trim()},
				{"generalCleanDueTime",txtGenClean.Text.Trim()}};
			// GetLength(0) is the row count, 11 here. A failure at row k leaves rows 0 to k-1
			// already written.
			for(int i=0;i<values.GetLength(0);i++)
			{
				// A null result from updateConfigValue marks a failed write.
				if(xlib.updateConfigValue(values[i,0],values[i,1],configFile)==null)
				{
					lbUpdate.Text="Configuration update failed. Check R/W user permissions on the amData folder";
					return;
				}
			}
			lbUpdate.Text="Configuration updated.";
		}

		protected void btnManageRooms_Click(object sender, System.EventArgs e)
		{
			// Passes the uid on so the rooms page can return to setup for the same user.
			Response.Redirect("createrooms.aspx?uid="+userId);
		}

		protected void btnChat_Click(object sender, System.EventArgs e)
		{
			// Sends the visitor to the chat login with no uid.
			Response.Redirect("login.aspx");
		}

		protected void btnCancel_Click(object sender, System.EventArgs e)
		{
			// Throws away unsaved edits by reading the stored values back into the form.
			showConfig();
		}

		protected void btnDefault_Click(object sender, System.EventArgs e)
		{
			showConfig();
		}

		/// <summary>
		/// Returns a stylesheet link tag whose path is relative to the page's folder.
		/// </summary>
		public string writeCSS()
		{
			return("<LINK href='../amPics/css/rooms.css' rel='stylesheet'>");
		}
	}
}
