namespace galtaVan
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Configuration;
	using System.Collections.Specialized;

	/// <summary>
	///		Shows the error message passed in the query string.
	/// </summary>
	public partial class error : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lblErrorMsg;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			string errMsg=null;
			NameValueCollection appSettings = ConfigurationSettings.AppSettings;
			string adminEmail=appSettings.Get("AdminEmail");
			// A missing "err" key falls back to the generic message; an empty value is still shown
			// as is.
			if(Request.QueryString.Get("err")!=null)
			{
				errMsg=Request.QueryString.Get("err");
			}	
			else		
			{
				errMsg="Unknown error. Please contact Chat Administrator.";
			}
				
			// The query value is HTML-encoded before display, so markup or script in "err" shows
			// as literal text rather than being rendered into the page.
			lblErrorMsg.Text=HttpUtility.HtmlEncode(errMsg) +'\r' + '\n' +'\r' + '\n';
			lblErrorMsg.Text=lblErrorMsg.Text + "Please email administrator " + adminEmail + " to report the problem";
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
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    

		}
		#endregion
	}
}
