<%@ Page language="c#" Inherits="foruminaspnet.inc_Smileys" AutoEventWireup="false" %>
<html>
<body>
<h3>Smileys</h3>
<asp:Repeater id="Repeater1" runat="server">
<ItemTemplate>
<%# Server.HtmlEncode(DataBinder.Eval(Container.DataItem, "code").ToString()) %> <img src="images/<%# DataBinder.Eval(Container.DataItem, "filename") %>"><br>
</ItemTemplate>
</asp:Repeater>
</body>
</html>
