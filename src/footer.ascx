<%@ Control Language="c#" Inherits="foruminaspnet.footer" AutoEventWireup="false" %>
<%@ Register TagPrefix="fm" Namespace="foruminaspnet.webcontrols" Assembly="foruminaspnet" %>
<p class="footer"><fm:footerMessage runat="server" /></p>
