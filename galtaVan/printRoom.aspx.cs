/*
 * Renders a printable transcript of one chat room named by the rid, uid and rname query values.
 * Page_Load accepts uid only when it equals Session["uid"], then DataBind lets the page's binding
 * call getRoomMsg. That method builds the HTML: a print button, the encoded room name, the current
 * time, and each message with its emoticon codes turned into image tags.
 */
using System;
using System.Collections;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Text;

    public partial class printRoom : System.Web.UI.Page
    {
        protected string roomId;
        protected string userId;
        protected string roomName;
        protected galtaVan.xmlLib xlib = new galtaVan.xmlLib();

        protected void Page_Load(object sender, EventArgs e)
        {
            if (Request.QueryString.Get("rid") != null)
                roomId = Request.QueryString.Get("rid");
            // userId stays null unless the query uid matches the session's uid.
            if (Request.QueryString.Get("uid") != null && Request.QueryString.Get("uid") == (string)Session["uid"])
                userId = Request.QueryString.Get("uid");
			if (Request.QueryString.Get("rname") != null)
				roomName = Request.QueryString.Get("rname");
                
            DataBind();
        }
        public string getRoomMsg()
        {
            // Both paths are normalised with GetFullPath. The room file must still lie under
            // amData/msg, for example not when rid contains ../, otherwise an empty list is
            // printed.
            string msgDir = System.IO.Path.GetFullPath(Context.Request.PhysicalApplicationPath + "amData/msg/");
            string roomFile = System.IO.Path.GetFullPath(msgDir + roomId.Trim() +".xml");
            System.Collections.ArrayList msgArray;
            if (roomFile.StartsWith(msgDir, StringComparison.OrdinalIgnoreCase))
                msgArray = xlib.getAllMessages(roomFile, userId);
            else
                msgArray = new System.Collections.ArrayList();

            StringBuilder s = new StringBuilder();
            s.Append("<input type='button' id='btnPrint' value='Print' onclick='printMsg()'><br>");
            s.Append("Room: <b>" + HttpUtility.HtmlEncode(roomName) + "</b><br>");
            s.Append("Date: " + DateTime.Now.ToString() + "<br>");
            s.Append("----------------------------------------------------------<br>");
            string msgHtml,before,after,smiley;
            int delimPos;

            foreach(string myMsg in msgArray) 
            {
                msgHtml = myMsg;
                // Each pass replaces the first # that has at least three characters after it. The
                // two characters after # name the image, and the third is dropped. Example: "hi
                // #01# x" becomes "hi <img src='../amPics/img/emot/emot01.gif'> x". The inserted
                // tag holds no #, and the loop stops once no such code remains.
                for (int i=0;i<myMsg.Length;i++)
                {
               
                    delimPos = msgHtml.IndexOf("#", 0);
                    if (delimPos >= 0 && delimPos + 4 <= msgHtml.Length)
                    {
                        if (delimPos == 0) before = "";
                        else before = msgHtml.Substring(0,delimPos);
                        smiley = msgHtml.Substring(delimPos + 1,2);
                        after = msgHtml.Substring(delimPos + 4);
                        msgHtml = before + "<img src='../amPics/img/emot/emot" + smiley + ".gif'>" + after;
                    }
                    else i = myMsg.Length;
                }
                s.Append(msgHtml + "<br>");  
            }
            return s.ToString();
        }
}
