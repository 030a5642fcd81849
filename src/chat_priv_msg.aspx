<%@ Page language="c#" Inherits="foruminaspnet.chat_priv_msg" AutoEventWireup="false" %>
<html>
<body>
<form runat="server">
To: <asp:ListBox id="msgGetId" Rows="1" runat="server" /><br>
<asp:TextBox id="txtMessage" TextMode="MultiLine" Rows="4" Columns="60" runat="server" />
<asp:RequiredFieldValidator id="RequiredFieldValidator1" ControlToValidate="txtMessage" ErrorMessage="Write a message." runat="server" /><br>
<asp:Button id="btnSkicka" Text="Send" runat="server" />
<asp:Label id="lblMsg" runat="server" />
</form>
</body>
</html>
