<%@ Page language="c#" Inherits="foruminaspnet.worker" AutoEventWireup="false" %>
<%@ Register TagPrefix="uc" TagName="rss" Src="user_task_rss.ascx" %>
<html><body><uc:rss runat="server" /></body></html>
