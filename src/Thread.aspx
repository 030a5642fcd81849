<%@ Page language="c#" Inherits="foruminaspnet.Thread" AutoEventWireup="false" %>
<%@ Register TagPrefix="uc" TagName="footer" Src="footer.ascx" %>
<html>
<head>
<style>.visited_post { color: gray; }</style>
</head>
<body>
<a href="newMessage.aspx" target="message">New thread</a> |
<a href="Search.aspx" target="message">Search</a> |
<a href="chat_frameset.aspx" target="message">Chat</a> |
<a href="chat_frameset.aspx?action=pm" target="message">Private messages</a>
<p><asp:Literal id="Literal1" runat="server" /></p>
<uc:footer runat="server" />
</body>
</html>
