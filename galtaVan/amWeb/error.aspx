<%@ Page Language="c#" Inherits="galtaVan.error" CodeBehind="error.aspx.cs" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.0 Transitional//EN" >
<HTML>
	<HEAD>
		<title>Error</title>
	</HEAD>
	<body>
		<form id="Form1" method="post" runat="server">
			<asp:Label id="lblErrorMsg" style="Z-INDEX: 102; LEFT: 6px; POSITION: absolute; TOP: 6px" runat="server"
				Width="584px" Height="81px" Font-Names="Microsoft Sans Serif" ForeColor="Red" BackColor="ButtonFace"></asp:Label>
		</form>
	</body>
</HTML>
