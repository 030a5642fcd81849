<%@ Control Language="c#" Inherits="foruminaspnet.uc_visitors" AutoEventWireup="false" %>
<asp:Label id="Label1" runat="server" /><asp:Label id="Label2" runat="server" /><asp:Label id="Label3" runat="server" />
