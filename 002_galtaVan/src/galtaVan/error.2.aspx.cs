using System;
using System.Web.UI;
using System.Configuration;
using System.Collections.Specialized;

namespace galtaVan
{
	public partial class error : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lblErrorMsg;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			string errorMessage=null;	
			
			NameValueCollection appSettings = ConfigurationSettings.AppSettings;
			string adminEmail=appSettings.Get("AdminEmail");

			if(Request.QueryString.Get("err")!=null)
			{
				errorMessage=Request.QueryString.Get("err");
			}
			lblErrorMsg.Text=errorMessage +'\r' + '\n' +'\r' + '\n';
			lblErrorMsg.Text=lblErrorMsg.Text + "Please email administrator " + adminEmail + " to report the problem";
		}
	}
}
