using System;

public partial class amWeb_msgc : System.Web.UI.Page
{		
	protected string userId;
	protected string userRoom;
	protected string friendId;
	protected string message;
	protected string fColor;
	protected string dataDir;

	protected galtaVan.chatShared cls=new galtaVan.chatShared();

	protected void Page_Load(object sender, System.EventArgs e)
	{
		dataDir=System.Web.HttpContext.Current.Request.PhysicalApplicationPath+"amData/";
		
		if(Request.QueryString.Get("uid")!=null)
		{
			userId=Request.QueryString.Get("uid");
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

		if(message!=null && message.Length> 0)
		{
			message=message.Replace("%2B","+");
			cls.doSend(userId,message,userRoom,dataDir,fColor,friendId,false,"",false);
		}
	}
}
