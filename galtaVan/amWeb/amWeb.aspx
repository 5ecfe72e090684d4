<%@ Page LANGUAGE="C#" ENABLEVIEWSTATE="false" %>
<script runat="server">
	void Page_Load(Object Src, EventArgs E) {
		galtaVan.chatShared chat_cls=new galtaVan.chatShared();
		string dataDir=Context.Request.PhysicalApplicationPath+"amData/";
		chat_cls.cleanTmp(dataDir);
		Response.Write("ISAPI OK");		
	}
</script>
