<%@ Page language="c#" Inherits="foruminaspnet.welcome" AutoEventWireup="false" %>
<%@ Register TagPrefix="uc" TagName="footer" Src="footer.ascx" %>
<html>
<body>
<h3>Welcome to the forum</h3>
<p>Read the <a href="Thread.aspx">threads</a>, <a href="login.aspx" target="message">Log in</a> or <a href="register.aspx" target="message">Register</a>.</p>
<uc:footer runat="server" />
</body>
</html>
