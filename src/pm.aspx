<%@ Page language="c#" Inherits="foruminaspnet.PrivateMessage" AutoEventWireup="false" %>
<html>
<body>
<a href="pm.aspx?box=1">Inbox</a> | <a href="pm.aspx?box=2">Sent</a> | <%# rensa %>
<h3><%# boxname %></h3>
<table>
<tr><th><%# HeaderLabel %></th><th>Sent</th><th>Read</th><th></th></tr>
<asp:Repeater id="Repeater1" runat="server">
<ItemTemplate>
<tr>
<td><%# DataBinder.Eval(Container.DataItem, "strName") %></td>
<td><a href="pm.aspx?box=<%# box %>&msgId=<%# DataBinder.Eval(Container.DataItem, "msgId") %>"><%# DataBinder.Eval(Container.DataItem, "msgDate") %></a></td>
<td><%# DataBinder.Eval(Container.DataItem, "msgReadDate") %></td>
<td><a href="pm.aspx?box=<%# box %>&action=delete&msgId=<%# DataBinder.Eval(Container.DataItem, "msgId") %>">Delete</a></td>
</tr>
</ItemTemplate>
</asp:Repeater>
</table>
<hr>
From: <asp:Label id="from" runat="server" /> &nbsp; Sent: <asp:Label id="sent" runat="server" /> &nbsp; Read: <asp:Label id="read" runat="server" />
<p><asp:Label id="msg" runat="server" /></p>
<a href="chat_priv_msg.aspx?user=<%# msgSendId %>" target="input">Reply</a>
</body>
</html>
