<%@ Page Language="C#" CodeBehind="chat.aspx.cs" Inherits="galtaVan.chat" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.0 Transitional//EN">
<HTML>
	<HEAD>
	    <title>CHAT</title>
		<script src="jShared.js" type="text/javascript">
		</script>
		<%# writeCSS() %>
	</HEAD>
	<body onload="doChatInit('<%# getRoom() %>', '<%# getId() %>', '<%# getRoomName() %>' ,'nothing',&#13;&#10;&#9;'<%# getDefaultColor() %>','<%# getChatType() %>','<%# getCtypeLink() %>');">
		<iframe class="bannerBody" src="banner.htm" frameBorder="no" scrolling="no"></iframe>
		<span class="msgBody" id="spanMsg"></span>
		<span class="usersBody" id="spanUsers"></span>
		<form id="sendMsgForm" runat="server">
			<div id="logInfoBody">
				<table id="tblInfoBody" width="100%" cellpadding="0" cellspacing="0">
					<tr>
						<td width="25%" align="left">
							&nbsp; Welcome<b> &nbsp;
								<%# getId() %>
							</b>
						</td>
						<td width="40%">
							You are in room:&nbsp;&nbsp;<input id="roomName" type="text" readOnly value="<%# getRoomName() %>"></td>
						<td width="35%" align="right">Your machine IP is:<b><%# getClientIP() %></b>
						</td>
					</tr>
				</table>
			</div>
			<table id="bgTable" onmouseover="setVisibility('bgTable', 'visible')" onmouseout="setVisibility('bgTable', 'hidden');">
				<script language="javascript">
					    for(var i=0; i<arrColors.length; i++)
					    {
					       if(i % 8 == 0)
 					       document.write("<tr>");
                           document.write('<td><input style="background:' + arrColors[i] + ';width:15px;height:15px;" type="button" onclick="javascript:setBgColor(' + "'" + arrColors[i] +
						      "')" + '"></td>');
						   
						   if(i % 8 == 7)
						   document.write("</tr>");
						 }
				</script>
			</table>
			<table id="colorTable" onmouseover="setVisibility('colorTable', 'visible')" onmouseout="setVisibility('colorTable', 'hidden');">
				<script language="javascript">
					    for(var i=0; i<arrColors.length; i++)
					    {
					       if(i % 8 == 0)
 					       document.write("<tr>");
                           document.write('<td><input style="background:' + arrColors[i] + ';width: 15px; height: 15px;" type="button" onclick="javascript:setForeColor(' + "'" + arrColors[i] +
						      "')" + '"></td>');
						   
						   if(i % 8 == 7)
						   document.write("</tr>");
						 }
				</script>
			</table>
			<table id="emotTable" onmouseover="setVisibility('emotTable', 'visible')" onmouseout="setVisibility('emotTable', 'hidden');">
				<TBODY>
					<script language="javascript">
					 for(var i=10; i<40; i++)
					 {
					    if((i-10) % 6 == 0)
 					      document.write("<tr>");
	
					      document.write('<td><a href="javascript:setEmot(' + ("" + i) + ')">' +
					        "<img class='emotPic' src='../amPics/img/emot/emot" + ("" + i) + ".gif'>" 
					        + "</td>");
     
					      if((i-10) % 6 == 5)
					      document.write("</tr>");
					    }
					</script>
				</TBODY></table>
			<table id="usrATable" cellpadding="0" cellspacing ="0">
				<tr>
					<td class="tdBtnTop" align="right">
					<input id="usrName" type="text" readOnly runat="server">
					<input id="usrExit" onclick="displayUsrATable('x', 'hidden', 'exit');" type="button" value="X" runat="server"></td>
				</tr>
				<tr>
					<td class="tdBtn" colspan="2" align="center">
					<button id="btnIgnore" type="button" runat="server">Ignore</button>
					</td>
				</tr>
				<tr>
					<td class="tdBtn" colspan="2" align="center">
					<button id="btnUIgnore" type="button" runat="server">Undo Ignore</button>
					</td>
				</tr>
				<tr>
					<td class="tdBtn" colspan="2" align="center" height="25"><button id="btnForbid" type="button" runat="server">Forbid</button>
					</td>
				</tr>
				<tr>
					<td class="tdBtn" colspan="2" align="center"><button id="btnMsgPrivate" type="button" runat="server">Send Private Msg</button>
					</td>
				</tr>
				<tr>
					<td class="tdBtn" colspan="2" align="center"><button id="btnRoomPrivate" type="button" runat="server">Invite Private Room</button>
					</td>
				</tr>
			</table>
			
			<div id="sendMsgSpace">
				<table width="100%" cellpadding="0" cellspacing="0">
					<tr>
						<td align="left">
							<asp:TextBox id="txtMsg" onkeypress="if(event.keyCode==13) 
{document.getElementById('ButtonGo').click(); return false}" runat="server" MaxLength="1000" TextMode="MultiLine"></asp:TextBox>
						</td>
						<td align="right">
							<button id="ButtonGo" onMouseOver="this.className='buttonover';" onMouseOut="this.className='buttonout';" type="button" runat="server">
							send</button>
						</td>
					</tr>
				</table>
			</div>
			
			<div id="buttonsSpace">
			<table width="100%" cellpadding =0 cellspacing =0 border=0>
			<tr><td width="50%" align=left>
			    <button id="ButtonCreateRoom" title="Create Your Private Rooom" type="button" runat="server">
				    <%# getMini("pvroom") %></button>
			    <button id="ButtonEmot" onmousedown="setVisibility('emotTable', 'visible')" title="Emoticons" type="button" runat="server"><%# getMini("emot") %></button>
				<button id="ButtonColors" onmousedown="setVisibility('colorTable', 'visible');" title="Font Color" type="button" runat="server"><%# getMini("fg") %></button>
		    	<button id="ButtonBg" onmousedown="setVisibility('bgTable', 'visible');" title="Background Color for Send Textbox" type="button" runat="server"><%# getMini("bucket") %></button>
				<button id="ButtonPrintTxt" onclick="printRoomMsg();" title="Transcript - Print Current Room Messages" type="button" runat="server"><%# getMini("print") %></button>    
				<button id="ButtonLogoff" title="Log Off" type="button" runat="server">
				    <%# getMini("out") %></button>
			  </td>
			  <td width="40%" align="right">
			                <div id="lbRooms">Switch Rooms:</div>
							<select id="roomsDropDown" onchange="switchRoomsSel(this)" runat="server"></select>
						</td>
			  </tr>	    
            </table>				    
			</div>
			
		</form>
		<IFRAME frameBorder="no" class="footerBody" src="footer.htm" scrolling="no"></IFRAME>
	</body>
</HTML>
