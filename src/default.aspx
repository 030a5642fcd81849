<%@ Page language="c#" Inherits="foruminaspnet._default" AutoEventWireup="false" %>
<html>
<head>
<title>Forum</title>
<script>if (top != self) top.location.href = "default.aspx";</script>
</head>
<frameset rows="60,0,*" border="0">
	<frame name="header" src="Header.aspx" scrolling="no">
	<frame name="worker" src="worker.aspx" noresize>
	<frameset cols="40%,*">
		<frame name="left" src="<%# leftFramePage %>">
		<frame name="message" src="about:blank">
	</frameset>
</frameset>
</html>
