<%@ Page language="C#" CodeBehind="setup.aspx.cs" Inherits="galtaVan.setup" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.0 Transitional//EN" >
<HTML>
	<HEAD>
		<title>Setup</title>
		<%# writeCSS() %>
	</HEAD>
	<body>
		<form id="Form1" method="post" runat="server">
			<div id="bannerId">
				<IFRAME class="bannerAdmin" src="banner.htm" frameBorder="no" scrolling="no"></IFRAME>
			</div>	

			<div id="setupMain" runat="server">
			<table id="tblMain">
            <tr class="manageRooms"><td align=left><asp:button cssClass="buttons" id="btnDefault" Text="Default Config" Runat="server" Visible="False"
						OnClick="btnDefault_Click"></asp:button><td colspan=2 align=right><b>ROOMS MANAGEMENT: </b>
		     	 <asp:button cssClass="buttons" id="btnManageRooms" Text="Manage Rooms" Runat="server" ToolTip="Create, clean, delere rooms"
						OnClick="btnManageRooms_Click"></asp:button>
			  </td>
			</tr>
			<tr>
			   <td colspan=3><hr size="1" color="gray"></td>
			</tr>

			
			<tr>
			  <td class="lblTitles"  align=left>Site url:</td><td>
			  <asp:TextBox cssClass="txtLong" id="txtSiteName" Runat="server" MaxLength="100"/>
			  </td><td class="comments">ex: respository: http://www.mySite.com</td>
			</tr>
			<tr>
			  <td class="lblTitles"  align=left>Virtual Directory Name:</td><td>
			  <asp:TextBox cssClass="txtLong" id="txtDirName" Runat="server" MaxLength="100"/>
			  </td><td class="comments">ex: respository: galtaVan</td>
			</tr>

			<tr>
			  <td class="lblTitles"  align=left>License:</td><td>
			  <asp:TextBox cssClass="txtLong" id="txtLicense" Runat="server" MaxLength="200"/>
			  </td>
			</tr>
			<tr>
			  <td class="lblTitles" align=left>Admin Username:</td>
			  <td><asp:TextBox ID="txtUser" cssClass="txtInput" Runat="server" MaxLength="12"/>
			  </td><td class="comments">(max 12 char, A-Z, a-Z, 0-9, _)</td>
			</tr>
			
			<tr>
			  <td class="lblTitles" align=left>Admin Password:</td><td>
			  <asp:TextBox ID="txtPass" cssClass="txtInput" Runat="server" MaxLength="12"/>
			  </td><td class="comments">(max 12 char, A-Z, a-Z, 0-9, _)</td>
			</tr>
			

			<tr>
			  <td colspan=2>
			  <asp:RadioButtonList ID="rbIsDemoList" cssClass="radioBtns" CellPadding="0" 
			  	CellSpacing="0" Runat="server"  RepeatDirection="Horizontal">
				<asp:ListItem Value="noLogin">No Login Required</asp:ListItem>
				<asp:ListItem Value="loginReq" Selected="True">Login Required</asp:ListItem>
				</asp:RadioButtonList>
			</td><td class="comments">If you install the product in test,
			 noLogin version does not require user authentication.</td>
			</tr>
			
			<tr>
			  <td colspan=2>
			  <asp:RadioButtonList ID="rbIsMini" cssClass="radioBtns" CellPadding="0" 
			  	CellSpacing="0" Runat="server"  RepeatDirection="Horizontal">
				<asp:ListItem Value="yes">Is Mini</asp:ListItem>
				<asp:ListItem Value="no" Selected="True">It is NOT mini</asp:ListItem>
				</asp:RadioButtonList>
			</td><td class="comments">
                Mini chat requires no banner</td>
			</tr>
			<tr>
			  <td colspan=2>
			  <asp:RadioButtonList ID="rbHasBanner" cssClass="radioBtns" CellPadding="0" 
			  	CellSpacing="0" Runat="server"  RepeatDirection="Horizontal">
				<asp:ListItem Value="yes">Has Banner</asp:ListItem>
				<asp:ListItem Value="no" Selected="True">No Banner</asp:ListItem>
				</asp:RadioButtonList>
			</td><td class="comments">If you choose "has banner" you have to customize
			the banner and footer html files</td>
			</tr>
			
			
			
			
			<tr>
			  <td class="lblTitles" align=left> Default Font Color</td><td>
			  <asp:TextBox ID="txtDColor" cssClass="txtInput" Runat="server" MaxLength="7"/>
			  </td><td class="comments">The color used to display messages on chat window.</td>
			</tr>
			
			<tr>
			  <td class="lblTitles" align=left> Inactive Room Max Time(min)</td><td>
			  <asp:TextBox ID="txtMaxRoomTime" cssClass="txtInput" Runat="server" MaxLength="10"/>
			  </td><td class="comments">How much time the room can be innactive, before being deleted by the
			  automated cleaning process(in minutes)</td>
			</tr>
			
			<tr>
			  <td class="lblTitles" align=left> General Clean Due(min)</td><td>
			  <asp:TextBox ID="txtGenClean" cssClass="txtInput" Runat="server" MaxLength="10"/>
			</td><td colspan=2 class="comments">How often the clean up procedure is run by default(in minutes)</td>
			</tr>
			
			<tr>
            <td align=left>
			<asp:button cssClass="buttons" id="btnUpdateConfig" Text="Update Configuration" 
				Runat="server" OnClick="btnUpdateConfig_Click"></asp:button></td><td>
                  &nbsp;<asp:button cssClass="buttons" id="btnCancel" Text="Cancel" Runat="server" OnClick="btnCancel_Click"></asp:button></td>
              <td align=right>&nbsp;<asp:button cssClass="buttons" id="btnChat" Runat="server" Text="Go Chat!" OnClick="btnChat_Click"></asp:button></td>
			</tr>
			<tr><td colspan=3>
			  <asp:Label ID="lbUpdate" Runat="server" Visible="False" ForeColor="Red">lbUpdate</asp:Label>
               <br />
                <asp:RegularExpressionValidator ID="rgUsername" ControlToValidate="txtUser"  ErrorMessage="Username error"  ValidationExpression="[a-zA-Z0-9_\s]{1,12}" Display="Dynamic" Runat="server" />
                <asp:RegularExpressionValidator ID="rgPassword" ControlToValidate="txtPass"  ErrorMessage="Password error"  ValidationExpression="[a-zA-Z0-9_\s]{1,12}" Display="Dynamic" Runat="server" />
                <asp:RegularExpressionValidator ID="rgSite" ControlToValidate="txtSiteName"  ErrorMessage="Site name error"  ValidationExpression="http(s)?://([\w-]+\.)*[\w-]+(:\d+)?(/[\w- ./?%&=]*)?" Display="Dynamic" Runat="server" />&nbsp;
                 <asp:RegularExpressionValidator ID="rgDir" ControlToValidate="txtDirName"  ErrorMessage="Virtual Dir name error"  ValidationExpression="[a-zA-Z0-9_\s]{1,20}" Display="Dynamic" Runat="server" />&nbsp;
                <asp:RegularExpressionValidator ID="rgColor" ControlToValidate="txtDColor"  ErrorMessage="Default color error"  ValidationExpression="[A-Fa-f0-9_#\s]{1,7}" Display="Dynamic" Runat="server" />
                <asp:RangeValidator ID="rgInactive" ControlToValidate="txtMaxRoomTime"  ErrorMessage="Range time invalid" MaximumValue="9999999" MinimumValue="1" Type="Integer"
                    Display="Dynamic" Runat="server" />
                <asp:RangeValidator ID="rgClean" ControlToValidate="txtGenClean"  ErrorMessage="Range time invalid" MaximumValue="9999999" MinimumValue="1" Type="Integer"
                    Display="Dynamic" Runat="server" /></td></tr>
			 </table>
			</div>
			<div id="footerId">
				<IFRAME class="footerAdmin" src="footer.htm" frameBorder="no" scrolling="no"></IFRAME>
			</div>
			
		</form>
	</body>
</HTML>
