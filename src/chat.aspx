<%@ Page language="c#" Inherits="foruminaspnet.ChatPage" AutoEventWireup="false" %>
<html>
<head>
<meta http-equiv="refresh" content="<%# RefreshSeconds %>">
</head>
<body>
<asp:Literal id="Literal1" runat="server" />
</body>
</html>
