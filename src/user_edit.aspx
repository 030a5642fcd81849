<%@ Page language="c#" Inherits="foruminaspnet.User_edit" AutoEventWireup="false" %>
<html>
<body>
<asp:Repeater id="Repeater1" runat="server">
<ItemTemplate>
<form method="post" action="user_edit.aspx?id=<%# DataBinder.Eval(Container.DataItem, "id") %>">
<input type="hidden" name="id" value="<%# DataBinder.Eval(Container.DataItem, "id") %>">
Name: <input type="text" name="strName" value="<%# DataBinder.Eval(Container.DataItem, "strName") %>"><br>
E-mail: <input type="text" name="strEmail" value="<%# DataBinder.Eval(Container.DataItem, "strEmail") %>"><br>
<input type="submit" value="Save">
</form>
<%# foto %>
<a href="user_edit.aspx?id=<%# DataBinder.Eval(Container.DataItem, "id") %>&action=deletePicture" style="display:<%# delButton %>">delete picture</a>
</ItemTemplate>
</asp:Repeater>
</body>
</html>
