<%@ Page language="c#" Inherits="foruminaspnet.User_info" AutoEventWireup="false" %>
<html>
<body>
<asp:Repeater id="Repeater1" runat="server">
<ItemTemplate>
<h3><%# DataBinder.Eval(Container.DataItem, "strName") %></h3>
<%# foto %>
Name: <%# DataBinder.Eval(Container.DataItem, "strRealName") %><br>
Homepage: <%# DataBinder.Eval(Container.DataItem, "hemsida") %><br>
E-mail: <%# DataBinder.Eval(Container.DataItem, "strEmail") %><br>
City: <%# DataBinder.Eval(Container.DataItem, "strCity") %><br>
Country: <%# DataBinder.Eval(Container.DataItem, "strCountry") %><br>
Last active: <%# DataBinder.Eval(Container.DataItem, "message_datum") %><br>
</ItemTemplate>
</asp:Repeater>
<%# edit %>
</body>
</html>
