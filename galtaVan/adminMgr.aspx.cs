/*
 * Sends every request for the admin manager somewhere else: to first-time setup while the config
 * file's siteState is "isNew", and to the login page otherwise.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;



using galtaVan;

public partial class admin_adminMgr: System.Web.UI.Page
{
    protected galtaVan.xmlLib xlib = new galtaVan.xmlLib();

    protected void Page_Load(object sender, EventArgs e)
    {


        // The declarations
        string path = System.Web.HttpContext.Current.Request.PhysicalApplicationPath;
        string configFile = path + "amData/seed/config.config";
        string siteState = xlib.getConfigValue("siteState", configFile);
        string redPage = null;

        // Only the exact value "isNew" selects setup; any other returned value, null included,
        // goes to login.
        if (siteState == "isNew")
        {
            redPage = "setup.aspx?type=first&uid=admin";
        }
        else
        {
            redPage = "login.aspx?src=adminmgr";
        }

        Response.Redirect(redPage);


    }
}
