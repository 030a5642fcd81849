<%@ Page language="c#" Inherits="foruminaspnet.visitors" AutoEventWireup="false" %>
<%@ Register TagPrefix="uc" TagName="visitors" Src="uc_visitors.ascx" %>
<html><body><h3>Visitors online</h3><uc:visitors runat="server" /></body></html>
