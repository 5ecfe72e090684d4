/*
 * Handles a request with source=clean by refreshing a timestamp through
 * chatShared.doUpdateTimestamp for the user, room and scope given in the query string. It uses the
 * amData folder under the application root as the data directory, and redirects to error.aspx when
 * the update fails.
 */
using System;


namespace galtaVan.amWeb
{
	public partial class clean : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;

		protected chatShared cls=new chatShared();

		protected void Page_Load(object sender, System.EventArgs e)
		{
			string src=null;
			if(Request.QueryString.Get("source")!=null)
			{
				src=Request.QueryString.Get("source");
				if(src=="clean")
				{					
					string dataDir=System.Web.HttpContext.Current.Request.PhysicalApplicationPath+"amData/";	
					
					string userId=null;
					// userId is kept only when the uid in the query matches the uid stored in the
					// session; otherwise null is passed on to doUpdateTimestamp.
					if(Request.QueryString.Get("uid")!=null && Request.QueryString.Get("uid")==(string)Session["uid"])
					{
						userId=Request.QueryString.Get("uid");
					}

					string userRoom=null;
					if(Request.QueryString.Get("room")!=null)
					{
						userRoom=Request.QueryString.Get("room");
					}													

					string scope=null;
					if(Request.QueryString.Get("scope")!=null)
					{
						scope=Request.QueryString.Get("scope");
					}
					
					if(cls.doUpdateTimestamp(userId,userRoom,scope,dataDir)==false)
					{
						Response.Redirect("error.aspx?err=Error:Cannot update timestamp. Please check the Read/Write access on rooms file");
					}

					if(Request.QueryString.Get("pvroom")!=null)
					{
						string pvRoom=Request.QueryString.Get("pvroom");
					}					
				}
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
	}
}
