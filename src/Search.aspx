<%@ Page language="c#" Inherits="foruminaspnet.Search" AutoEventWireup="false" %>
<html>
<body>
<form runat="server">
<h3><asp:Label id="rubrik" Text="Search" runat="server" /></h3>
Words: <asp:TextBox id="strSubject" runat="server" />
<asp:RequiredFieldValidator id="val_subj" ControlToValidate="strSubject" ErrorMessage="Search words required." runat="server" /><br>
Author: <asp:TextBox id="strName" runat="server" /><br>
<asp:Button id="Button1" Text="Search" runat="server" />
</form>
</body>
</html>
