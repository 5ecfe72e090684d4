// The chat window's script: chat.aspx and printRoom.aspx

// The colours of the font and background pop-ups, 8 to a row
var arrColors = new Array(
	"#000000", "#404040", "#808080", "#c0c0c0", "#ffffff", "#800000", "#ff0000", "#ff8080",
	"#804000", "#ff8000", "#ffc080", "#808000", "#ffff00", "#ffff80", "#008000", "#00ff00",
	"#80ff80", "#008080", "#00ffff", "#80ffff", "#000080", "#0000ff", "#8080ff", "#800080");

var chatRoom, chatUser, chatRoomName, pvRoom, fColor, chatCtype;

function doChatInit(roomId, userId, roomName, pvRoomId, defaultColor, chatType, ctypeLink)
{
	chatRoom = roomId;
	chatUser = userId;
	chatRoomName = roomName;
	chatCtype = ctypeLink;
	pvRoom = pvRoomId;
	if (roomId.substring(0, 4) == "PRIV")
		pvRoom = roomId;
	// The room list holds only the private rooms that this user owns
	var rooms = document.getElementById("roomsDropDown").options;
	for (var i = 0; pvRoom == "nothing" && i < rooms.length; i++)
		if (rooms[i].value.substring(0, 4) == "PRIV")
			pvRoom = rooms[i].value;
	setForeColor(defaultColor);
	refreshRoom();
	setInterval(refreshRoom, 3000);
}

function callPage(url, done)
{
	var req = new XMLHttpRequest();
	req.open("GET", url, true);
	req.onload = function () { if (done) done(req); };
	req.send(null);
}

function pageQuery(page, values)
{
	var url = page;
	for (var i = 0; i < values.length; i += 2)
		url += (i == 0 ? "?" : "&") + values[i] + "=" + encodeURIComponent(values[i + 1]);
	return url;
}

function htmlText(text)
{
	return text.replace(/&/g, "&amp;").replace(/</g, "&lt;").replace(/>/g, "&gt;").replace(/"/g, "&quot;").replace(/'/g, "&#39;");
}

// Reads the room's file, draws its messages and users, then tells the server this user is still here
function refreshRoom()
{
	callPage("../amData/msg/" + encodeURIComponent(chatRoom) + ".xml?nocache=" + new Date().getTime(), function (req) {
		var room = req.responseXML;
		if (!room)
			return;
		var users = room.getElementsByTagName("userInfo");
		var ignored = room.getElementsByTagName("ignoredBy");
		var usersHtml = "";
		for (var i = 0; i < users.length; i++)
		{
			var uid = users[i].getElementsByTagName("uid")[0].textContent;
			var status = users[i].getElementsByTagName("ustatus")[0].textContent;
			if (uid == chatUser && status == "forbid")
			{
				doLogoff();
				return;
			}
			if (status == "active")
				usersHtml += "<a href='#' onclick=\"displayUsrATable(this.textContent, 'visible', ''); return false;\">" + htmlText(uid) + "</a><br>";
		}
		var msgs = room.getElementsByTagName("msg");
		var msgsHtml = "";
		for (var i = 0; i < msgs.length; i++)
		{
			var sender = msgs[i].getAttribute("user"), friend = msgs[i].getAttribute("friend");
			if (friend != "" && friend != chatUser && sender != chatUser)
				continue;
			var isIgnored = false;
			for (var j = 0; j < ignored.length; j++)
				if (ignored[j].getAttribute("user") == sender && ignored[j].textContent == chatUser)
					isIgnored = true;
			if (isIgnored)
				continue;
			var text = htmlText(msgs[i].textContent).replace(/#(\d\d)#/g, "<img src='../amPics/img/emot/emot$1.gif'>");
			if (msgs[i].getAttribute("rinvite") == "yes" && friend == chatUser)
				text += "<a href='#' data-room='" + htmlText(msgs[i].getAttribute("newroom")) + "' onclick=\"enterRoom(this.getAttribute('data-room'), this.textContent); return false;\">" + htmlText(sender) + " private room</a>";
			msgsHtml += "<span style='color:" + htmlText(msgs[i].getAttribute("fcolor") || "") + "'><b>" + htmlText(sender) + "</b> - " + text + "</span><br>";
		}
		var spanMsg = document.getElementById("spanMsg");
		if (spanMsg.innerHTML != msgsHtml)
		{
			spanMsg.innerHTML = msgsHtml;
			spanMsg.scrollTop = spanMsg.scrollHeight;
		}
		document.getElementById("spanUsers").innerHTML = usersHtml;
		callPage(pageQuery("clean.aspx", ["source", "clean", "uid", chatUser, "room", chatRoom, "scope", "local"]));
	});
}

function sendMsg(friend)
{
	var box = document.getElementById("txtMsg");
	callPage(pageQuery("msgc.aspx", ["uid", chatUser, "roomMsg", chatRoom, "friend", friend, "msg", box.value, "fColor", fColor]), refreshRoom);
	box.value = "";
	box.focus();
}

function sendMsgPrivate()
{
	sendMsg(document.getElementById("usrName").value);
	setVisibility("usrATable", "hidden");
}

function displayUsrATable(user, visibility, action)
{
	var friend = document.getElementById("usrName");
	if (user != "x")
		friend.value = user;
	setVisibility("usrATable", visibility);
	if (action == "rPrivate" && pvRoom == "nothing")
	{
		alert("Create your private room first.");
		return;
	}
	if (action == "ignore" || action == "uignore" || action == "forbid" || action == "rPrivate")
		callPage(pageQuery("msgc.aspx", ["uid", chatUser, "roomMsg", chatRoom, "friend", friend.value, "action", action, "newRoom", pvRoom]), refreshRoom);
}

function createPrivateRoom()
{
	if (pvRoom != "nothing")
	{
		enterRoom(pvRoom, chatUser + " private room");
		return;
	}
	var rid = "PRIV" + Math.random().toString(36).substring(2, 12);
	callPage(pageQuery("createrooms.aspx", ["private", "yes", "uid", chatUser, "rid", rid]), function () {
		enterRoom(rid, chatUser + " private room");
	});
}

// Leaves this room for another one, as the room list's choice or an invitation
function enterRoom(roomId, roomName)
{
	callPage(pageQuery("msgc.aspx", ["uid", chatUser, "roomMsg", chatRoom, "action", "roomSwitch", "newRoom", roomId]), function () {
		window.location = pageQuery("chat.aspx", ["ctype", chatCtype, "rid", roomId, "rname", roomName, "uid", chatUser]);
	});
}

function switchRoomsSel(select)
{
	enterRoom(select.value, select.options[select.selectedIndex].text);
}

function printRoomMsg()
{
	window.open(pageQuery("printRoom.aspx", ["rid", chatRoom, "uid", chatUser, "rname", chatRoomName]));
}

function printMsg()
{
	window.print();
}

function doLogoff()
{
	window.location = pageQuery("logoff.aspx", ["uid", chatUser, "room", chatRoom, "pvroom", pvRoom, "ctype", chatCtype]);
}

function setForeColor(c)
{
	fColor = c;
	document.getElementById("txtMsg").style.color = c;
	setVisibility("colorTable", "hidden");
}

function setBgColor(c)
{
	document.getElementById("txtMsg").style.backgroundColor = c;
	setVisibility("bgTable", "hidden");
}

function setEmot(i)
{
	document.getElementById("txtMsg").value += "#" + i + "#";
	setVisibility("emotTable", "hidden");
}

function setVisibility(id, v)
{
	document.getElementById(id).style.visibility = v;
}
