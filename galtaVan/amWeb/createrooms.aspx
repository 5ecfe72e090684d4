<%@ Page language="c#" Inherits="galtaVan.createRooms" CodeBehind="createRooms.aspx.cs" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.0 Transitional//EN" >
<HTML>
	<HEAD>
		<title>Manage Rooms</title>
		<%# writeCSS() %>
	</HEAD>
	<body style=" font-family :Verdana ; font-size :x-small">
		<form id="Form1" method="post" runat="server">
			<table>
				<tr>
					<td colspan="3">
						<asp:Label id="lblMessage" runat="server" Width="692px" Height="19px" Font-Size="X-Small"
							ForeColor="Red"></asp:Label></td></tr>
            
            <tr>
            <td style="width:30%; height: 144px">
            <asp:ListBox id="lbRooms" runat="server" Width="233px" Height="138px" AutoPostBack="True"></asp:ListBox>&nbsp;
            </td>
            
            <td valign=top style="width:20%; height: 144px">
              <table> 
              <tr><td style="width: 117px">
              <asp:Button id="btnDelete" runat="server" class="buttons" Text="Delete Room" OnClick="btnDelete_Click"></asp:Button>
              </td></tr>
               <tr><td style="width: 117px">
              <asp:Button id="btnClean" runat="server" class="buttons" Text="Clean Room" OnClick="btnClean_Click"></asp:Button>
              &nbsp;
              </td></tr></table></td>              
              
               <td style="width:30%;background-color: #f7f7e7">
				Enter Room Name:
				<asp:TextBox id="txtRoomName" runat="server" Width="235px" ToolTip="Maximum 22 characters" MaxLength="22"></asp:TextBox>
               </td>
               <td valign=top  style="width: 30%">
				<asp:Button id="btnCreateRoom" runat="server" class="buttons" Text="Create Room" OnClick="btnCreateRoom_Click"></asp:Button>&nbsp;
                <asp:RegularExpressionValidator id="valRName" runat="server" ControlToValidate="txtRoomName" ErrorMessage="See instructions for allowed characters"
									Font-Size="9pt" ValidationExpression="[a-zA-Z0-9_\s]{1,22}" Width="127px"></asp:RegularExpressionValidator></td>
               <td>&nbsp;</td>
           
            <tr><td colspan=3>&nbsp;</td></tr>
               <tr> <td colspan=3 valign=top align=left>
             <asp:Button id="btnExit" runat="server" class="buttons" Text="Exit" OnClick="btnExit_Click"></asp:Button>
             
</td> 
            </tr>
						
            <tr>
            <td>   
            <asp:ListBox id="lbRoomsIds" runat="server" Width="42px" Height="54px" Visible="False"></asp:ListBox>
		</form>
	</body>
</HTML>
