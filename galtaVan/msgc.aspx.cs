/*
 * Receives a chat message or user action for the session user from query-string values and passes
 * it to chatShared, using the amData folder. Requests whose uid is missing or differs from the
 * session uid end with no effect.
 */
using System;

public partial class amWeb_msgc : System.Web.UI.Page
{		
	protected string userId;
	protected string userRoom;
	protected string friendId;
	protected string message;
	protected string fColor;
	protected string dataDir;
	protected string action;
	protected string newRoom;

	protected galtaVan.chatShared cls=new galtaVan.chatShared();

	protected void Page_Load(object sender, System.EventArgs e)
	{
		dataDir=System.Web.HttpContext.Current.Request.PhysicalApplicationPath+"amData/";
		
		if(Request.QueryString.Get("uid")!=null)
		{
			userId=Request.QueryString.Get("uid");
		}
		//Only the user who logged in this session sends and acts
		if(userId==null || userId!=(string)Session["uid"])
		{
			return;
		}

		if(Request.QueryString.Get("roomMsg")!=null)
		{
			userRoom=Request.QueryString.Get("roomMsg");
		}

		if(Request.QueryString.Get("friend")!=null)
		{
			friendId=Request.QueryString.Get("friend");
		}
		if(Request.QueryString.Get("msg")!=null)
		{
			message=Request.QueryString.Get("msg");
		}
		if(Request.QueryString.Get("fColor")!=null)
		{
			fColor=Request.QueryString.Get("fColor");
		}
		if(Request.QueryString.Get("action")!=null)
		{
			action=Request.QueryString.Get("action");
		}
		if(Request.QueryString.Get("newRoom")!=null)
		{
			newRoom=Request.QueryString.Get("newRoom");
		}

		if(message!=null && message.Length> 0)
		{
			// QueryString values are already URL-decoded, so a literal %2B left in the text, as
			// when the client sent %252B, becomes a plus sign.
			message=message.Replace("%2B","+");
			cls.doSend(userId,message,userRoom,dataDir,fColor,friendId,false,"",false);
		}

		// A request can carry both a message and an action; the message is sent first.
		if(action!=null && action.Length> 0)
		{
			cls.doUsrOptions(userRoom,userId,friendId,action,dataDir,newRoom);
		}
	}
}
