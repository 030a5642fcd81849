<%@ Page language="c#" Inherits="foruminaspnet.redirector" AutoEventWireup="false" %>
<html>
<head>
<meta http-equiv="refresh" content="<%# Server.HtmlEncode(Request.QueryString["sec"]) %>;URL=<%# Server.HtmlEncode(Request.QueryString["page"]) %>.aspx?id=<%# Server.UrlEncode(Request.QueryString["id"]) %>&amp;searchQuery=<%# Server.UrlEncode(Request.QueryString["searchQuery"]) %>&amp;name=<%# Server.UrlEncode(Request.QueryString["name"]) %>">
</head>
<body>
<%# Server.HtmlEncode(Request.QueryString["msg"]) %>
</body>
</html>
