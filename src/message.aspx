<%@ Page language="c#" Inherits="foruminaspnet.Message" AutoEventWireup="false" %>
<html>
<head>
<script>
function della(id) {
	if (confirm("Delete the post?")) {
		location.href = "newMessage.aspx?action=del&Id=" + id;
	}
}
</script>
</head>
<body>
<form runat="server">
<asp:Literal id="ScriptOutput" runat="server" />
<asp:Label id="poll" Visible="false" runat="server" />
<asp:RadioButtonList id="PollOptions" Visible="false" runat="server" />
<asp:Repeater id="Repeater1" runat="server">
<ItemTemplate>
<hr>
<b><%# DataBinder.Eval(Container.DataItem, "strSubject") %></b><br>
<a href="User_info.aspx?user=<%# DataBinder.Eval(Container.DataItem, "plan9id") %>"><%# DataBinder.Eval(Container.DataItem, "strName") %></a>,
<%# DataBinder.Eval(Container.DataItem, "strDate") %>, views: <%# DataBinder.Eval(Container.DataItem, "viewed") %>
<p><%# DataBinder.Eval(Container.DataItem, "strMessage") %><%# DataBinder.Eval(Container.DataItem, "strEditDate") %></p>
<a class=options href="newMessage.aspx?action=reply&Id=<%# DataBinder.Eval(Container.DataItem, "id") %>&parentId=<%# DataBinder.Eval(Container.DataItem, "parentId") %>"><b>Reply</b></a>
&nbsp;|&nbsp;<a class=options href="newMessage.aspx?action=quot&Id=<%# DataBinder.Eval(Container.DataItem, "id") %>&parentId=<%# DataBinder.Eval(Container.DataItem, "parentId") %>"><b>Quote</b></a>
<%# DataBinder.Eval(Container.DataItem, "edit_link") %><%# DataBinder.Eval(Container.DataItem, "delete_link") %>
</ItemTemplate>
</asp:Repeater>
<asp:PlaceHolder id="AdminPanel" Visible="false" runat="server">
<hr>
<asp:DropDownList id="action" AutoPostBack="true" runat="server">
	<asp:ListItem Value="">Thread action</asp:ListItem>
	<asp:ListItem Value="make_sticky">Sticky</asp:ListItem>
	<asp:ListItem Value="remove_sticky">Not sticky</asp:ListItem>
	<asp:ListItem Value="protected_no">Open</asp:ListItem>
	<asp:ListItem Value="protected_half">Half locked</asp:ListItem>
	<asp:ListItem Value="protected_yes">Locked</asp:ListItem>
	<asp:ListItem Value="protected_locked">Removed</asp:ListItem>
</asp:DropDownList>
<asp:TextBox id="parentId" style="display:none" runat="server" />
</asp:PlaceHolder>
<asp:Label id="msg" runat="server" />
</form>
</body>
</html>
