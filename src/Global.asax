<%@ Application Inherits="foruminaspnet.Global" %>
