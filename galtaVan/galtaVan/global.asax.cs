/*
 * Application class whose start handler does nothing.
 */
namespace galtaVan
{
	public partial class global : System.Web.HttpApplication
	{
		protected System.ComponentModel.IContainer components = null;
				
		protected void Application_Start(object sender, System.EventArgs e)
		{
		}
	}
}
