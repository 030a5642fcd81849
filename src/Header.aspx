<%@ Page language="c#" Inherits="foruminaspnet.Header" AutoEventWireup="false" %>
<html>
<head>
<script>
function readMsg(msgId, msgSendId) {
	parent.frames["message"].location.href = "chat_frameset.aspx?msgId=" + msgId + "&msgSendId=" + msgSendId;
}
</script>
</head>
<body>
<b>Forum</b> &nbsp; <%# msg %>
</body>
</html>
