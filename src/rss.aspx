<%@ Page language="c#" Inherits="foruminaspnet.rss" AutoEventWireup="false" %>
<html><body><h3>News</h3><asp:Literal id="Literal1" runat="server" /></body></html>
