<%@ Page language="c#" Inherits="foruminaspnet.chat_input" AutoEventWireup="false" %>
<html>
<body>
<form runat="server">
<asp:TextBox id="chat" Columns="60" runat="server" />
<asp:Button id="Button1" Text="Send" runat="server" /><br>
<asp:DropDownList id="ImageList" runat="server"><asp:ListItem Value="[img]">[img]</asp:ListItem></asp:DropDownList>
URL: <asp:TextBox id="url_img" runat="server" />
<asp:Button id="Button3" Text="insert" runat="server" /><br>
Hours shown: <asp:TextBox id="hour" Columns="3" runat="server" />
Reload every <asp:TextBox id="chat_refresh_sec" Columns="3" runat="server" /> seconds
<a href="inc_Smileys.aspx" target="_blank">Smileys</a>
</form>
<script>
<%= Script() %>
</script>
</body>
</html>
