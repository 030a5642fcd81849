<%@ Page language="c#" Inherits="foruminaspnet.admin" AutoEventWireup="false" %>
<html>
<body>
<form runat="server">
<h3>Admin</h3>
<asp:DataGrid id="DataGrid1" runat="server" />
<asp:Button id="Button1" Text="Clean database" runat="server" />
<asp:Label id="msg" runat="server" />
</form>
</body>
</html>
