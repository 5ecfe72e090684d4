<%@ Page language="c#" CodeBehind="login.aspx.cs" Inherits="galtaVan.login" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.0 Transitional//EN" >
<HTML>
	<HEAD>
		<title>Login</title>
		<%# writeCSS() %>
	</HEAD>
	<body>
		<form id="loginForm" method="post" runat="server">
			<div id="bannerId">
				<IFRAME class="bannerLogin" src="banner.htm" frameBorder="no" scrolling="no"></IFRAME>
			</div>

			<table id="mainTbl" runat="server">
				<tr>
					<td valign="top">
						<table id="loginBody" runat="server">
							<tr>
								<td class="lblTitles">User name:</td>
								<td><asp:TextBox id="txtUserid" cssClass="txtInput" Runat="server" MaxLength="12"/></td>
							</tr>
							<tr>
								<td class="lblTitles">Password:</td>
								<td><asp:TextBox id="txtPassword" cssClass="txtInput" Runat="server" MaxLength="12" TextMode="Password"/></td>
							</tr>
							<tr>
								<td><asp:Button id="btnLogin" cssClass="buttons" Text="Login" Runat="server" OnClick="btnLogin_Click"/></td>
								<td><asp:LinkButton id="btnRegLabel" Runat="server" OnClick="btnRegLabel_Click">Register</asp:LinkButton></td>
							</tr>
						</table>
						<table id="registerBody" runat="server">
							<tr>
								<td class="lblTitles">New user name:</td>
								<td><asp:TextBox id="txtNewuserid" cssClass="txtInput" Runat="server" MaxLength="12"/></td>
							</tr>
							<tr>
								<td class="lblTitles">Password:</td>
								<td><asp:TextBox id="txtNewpassword" cssClass="txtInput" Runat="server" MaxLength="12" TextMode="Password"/></td>
							</tr>
							<tr>
								<td class="lblTitles">Email:</td>
								<td><asp:TextBox id="txtNewemail" cssClass="txtInput" Runat="server" MaxLength="50"/></td>
							</tr>
							<tr>
								<td colspan="2"><asp:Button id="btnRegister" cssClass="buttons" Text="Register" Runat="server" OnClick="btnRegister_Click"/></td>
							</tr>
						</table>
						<asp:Label id="lbAccess" cssClass="access" Runat="server"/><br>
						<asp:RegularExpressionValidator id="valUser" ControlToValidate="txtUserid" ErrorMessage="Username error (max 12 char, A-Z, a-z, 0-9, _)" ValidationExpression="[a-zA-Z0-9_\s]{1,12}" Display="Dynamic" Runat="server"/>
						<asp:RegularExpressionValidator id="valPass" ControlToValidate="txtPassword" ErrorMessage="Password error (max 12 char, A-Z, a-z, 0-9, _)" ValidationExpression="[a-zA-Z0-9_\s]{1,12}" Display="Dynamic" Runat="server"/>
						<asp:RegularExpressionValidator id="RegularExpressionValidator1" ControlToValidate="txtNewuserid" ErrorMessage="Username error (max 12 char, A-Z, a-z, 0-9, _)" ValidationExpression="[a-zA-Z0-9_\s]{1,12}" Display="Dynamic" Runat="server"/>
						<asp:RegularExpressionValidator id="RegularExpressionValidator2" ControlToValidate="txtNewpassword" ErrorMessage="Password error (max 12 char, A-Z, a-z, 0-9, _)" ValidationExpression="[a-zA-Z0-9_\s]{1,12}" Display="Dynamic" Runat="server"/>
						<asp:RegularExpressionValidator id="emailValidator" ControlToValidate="txtNewemail" ErrorMessage="Email error" ValidationExpression="\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*" Display="Dynamic" Runat="server"/>
					</td>
					<td id="showRooms" class="rooms" valign="top" runat="server">
						<b>Rooms:</b>
						<asp:RadioButtonList id="lbRooms" cssClass="radioBtns" Runat="server"/>
					</td>
				</tr>
			</table>

			<table id="demoTbl" runat="server">
				<tr>
					<td class="lblTitles">Nickname:</td>
					<td><asp:TextBox id="txtNick" cssClass="txtInput" Runat="server" MaxLength="12"/></td>
					<td><asp:Button id="goNick" cssClass="buttons" Text="Go Chat!" Runat="server" OnClick="btngoNick_Click"/></td>
				</tr>
				<tr>
					<td colspan="3"><asp:Label id="lbNickAccess" cssClass="access" Runat="server"/></td>
				</tr>
			</table>

			<table id="tblAdmin" runat="server">
				<tr>
					<td class="lblTitles">Admin:</td>
					<td><asp:TextBox id="txtAdmin" cssClass="txtInput" Runat="server" MaxLength="12"/></td>
				</tr>
				<tr>
					<td class="lblTitles">Password:</td>
					<td><asp:TextBox id="txtAdminPass" cssClass="txtInput" Runat="server" MaxLength="12" TextMode="Password"/></td>
				</tr>
				<tr>
					<td><asp:Button id="btnAdminLogin" cssClass="buttons" Text="Login" Runat="server" OnClick="btnAdminLogin_Click"/></td>
					<td><asp:Label id="lbAdminAccess" cssClass="access" Runat="server"/>
						<asp:RegularExpressionValidator id="RegularExpressionValidator3" ControlToValidate="txtAdmin" ErrorMessage="Username error" ValidationExpression="[a-zA-Z0-9_\s]{1,12}" Display="Dynamic" Runat="server"/>
						<asp:RegularExpressionValidator id="RegularExpressionValidator4" ControlToValidate="txtAdminPass" ErrorMessage="Password error" ValidationExpression="[a-zA-Z0-9_\s]{1,12}" Display="Dynamic" Runat="server"/></td>
				</tr>
			</table>

			<div id="footerId">
				<IFRAME class="footerLogin" src="footer.htm" frameBorder="no" scrolling="no"></IFRAME>
			</div>
		</form>
	</body>
</HTML>
