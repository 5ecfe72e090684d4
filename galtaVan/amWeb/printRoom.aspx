<%@ Page Language="C#" CodeBehind="printRoom.aspx.cs" Inherits="printRoom" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.0 Transitional//EN" >
<HTML>
	<HEAD>
		<title>Transcript</title>
		<script src="../amWeb/jShared.js" type="text/javascript"></script>
	</HEAD>
	<body style="font-family: Verdana; font-size: x-small">
		<%# getRoomMsg() %>
	</body>
</HTML>
