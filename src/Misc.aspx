<%@ Page language="c#" Inherits="foruminaspnet.Misc" AutoEventWireup="false" %>
<html>
<head>
<script><%# Request.QueryString["action"] != null ? "parent.frames[2].location.reload();" : "" %></script>
</head>
<body>
<h3>My Settings</h3>
View: <a href="Misc.aspx?action=dateView">newest posts</a> |
<a href="Misc.aspx?action=BB">threads (BB)</a> |
<a href="Misc.aspx?action=thread">threads with replies</a>
<p>Members: <%# Players() %></p>
<asp:PlaceHolder id="AdminPanel" Visible="<%# Common.IsPlan9Admin() %>" runat="server">
Admin: <a href="Misc.aspx?action=lock">show locked threads</a> | <a href="Misc.aspx?action=unlock">show all</a>
</asp:PlaceHolder>
</body>
</html>
