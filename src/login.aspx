<%@ Page language="c#" Inherits="foruminaspnet.login" AutoEventWireup="false" %>
<html>
<body>
<form runat="server">
<h3>Log in</h3>
Name: <asp:TextBox id="txtName" runat="server" /><br>
Password: <asp:TextBox id="passord" TextMode="Password" runat="server" /><br>
Temporary password: <asp:TextBox id="passord_temp" runat="server" /><br>
<asp:CheckBox id="logauto" Text="Log in automatically" runat="server" /><br>
<asp:Button id="btnLogIn" Text="Log in" runat="server" />
<h3>Forgotten password</h3>
E-mail: <asp:TextBox id="txtEmail" runat="server" />
<asp:Button id="Button2" Text="Send temporary password" runat="server" />
<asp:Label id="lblMailat" runat="server" />
</form>
</body>
</html>
