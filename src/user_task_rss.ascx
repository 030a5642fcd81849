<%@ Control Language="c#" Inherits="foruminaspnet.uc_task_rss" AutoEventWireup="false" %>
