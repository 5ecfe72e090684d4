using System;
using System.Web.UI;

namespace galtaVan
{
	public partial class logoff : System.Web.UI.Page
	{
		protected chatShared cls=new chatShared();
		
		protected void Page_Load(object sender, System.EventArgs e)
		{			
			// clean user room
			string userId=null;
			string dataDir=System.Web.HttpContext.Current.Request.PhysicalApplicationPath+"amData/";
			if(Request.QueryString.Get("uid")!=null)
			{
				userId=Request.QueryString.Get("uid");
			}
			string userRoom=null;
			if(Request.QueryString.Get("room")!=null)
			{
				userRoom=Request.QueryString.Get("room");
			}
			string pvRoom=null;
			if(Request.QueryString.Get("pvroom")!=null)
			{
				pvRoom=Request.QueryString.Get("pvroom");
			}			
			
			//Only the user who logged in this session logs off
			if(userId!=null && userId==(string)Session["uid"])
			{
				cls.doLogoff(userId,userRoom,pvRoom,dataDir,"disabled");
			}
			string logRedirect=null;
			
			logRedirect="login.aspx";

			if(Request.QueryString.Get("ctype")!=null)
			{
				logRedirect=logRedirect + "?ctype=" +  Request.QueryString.Get("ctype");
			}

			Response.Redirect(logRedirect);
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
	}
}
