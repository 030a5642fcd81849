<%@ Page language="c#" Inherits="foruminaspnet.logout" AutoEventWireup="false" %>
