<%@ Page Language="c#" Inherits="galtaVan.amWeb.clean" CodeBehind="clean.aspx.cs" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.0 Transitional//EN" >
<HTML>
	<body >
	
		<form id="Form1" method="post" runat="server">
		</form>
	</body>
</HTML>
