using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace galtaVan.amWeb
{
    public partial class clean : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
