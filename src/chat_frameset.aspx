<%@ Page language="c#" Inherits="foruminaspnet.chat_frameset" AutoEventWireup="false" %>
<html>
<frameset rows="*,160">
	<frame name="chat" src="<%# chat_sida %>">
	<frame name="input" src="<%# sida %>">
</frameset>
</html>
