<%@ Page language="c#" Inherits="foruminaspnet.NewMessage" AutoEventWireup="false" %>
<html>
<body>
<form runat="server">
<h3><asp:Label id="rubrik" Text="New post" runat="server" /></h3>
<asp:Label id="msg" runat="server" />
<asp:TextBox id="action" style="display:none" runat="server" />
<asp:TextBox id="Id" style="display:none" runat="server" />
<asp:TextBox id="parentId" style="display:none" runat="server" />
Subject: <asp:TextBox id="strSubject" runat="server" />
<asp:RequiredFieldValidator id="val_subj" ControlToValidate="strSubject" ErrorMessage="Subject required." runat="server" /><br>
<asp:TextBox id="strMessage" TextMode="MultiLine" Rows="10" Columns="60" runat="server" /><br>
<asp:DropDownList id="ddl" runat="server"><asp:ListItem Value="[img]">[img]</asp:ListItem></asp:DropDownList>
URL: <asp:TextBox id="url_img" runat="server" />
<asp:Button id="Button3" Text="insert" CausesValidation="false" runat="server" /><br>
<asp:PlaceHolder id="Placeholder3" Visible="false" runat="server">Protection: <asp:RadioButton id="no" GroupName="prot" Text="no" runat="server" /></asp:PlaceHolder>
<asp:PlaceHolder id="Placeholder2" Visible="false" runat="server"><asp:RadioButton id="half" GroupName="prot" Text="half" runat="server" /></asp:PlaceHolder>
<asp:PlaceHolder id="Placeholder1" Visible="false" runat="server"><asp:RadioButton id="yes" GroupName="prot" Text="yes" runat="server" /></asp:PlaceHolder>
<asp:PlaceHolder id="Placeholder4" Visible="false" runat="server"><br>Sticky: <asp:RadioButton id="TypeOneBox" GroupName="type" Text="yes" runat="server" /><asp:RadioButton id="TypeZeroBox" GroupName="type" Text="no" Checked="true" runat="server" /></asp:PlaceHolder>
<asp:PlaceHolder id="Placeholder5" Visible="false" runat="server"><br>Poll: <asp:RadioButton id="poll_yes" GroupName="poll" Text="yes" AutoPostBack="true" runat="server" /><asp:RadioButton id="poll_no" GroupName="poll" Text="no" Checked="true" AutoPostBack="true" runat="server" /></asp:PlaceHolder>
<asp:PlaceHolder id="Placeholder6" Visible="false" runat="server"><br>
Question: <asp:TextBox id="txtQuestion" runat="server" /><br>
1 <asp:TextBox id="txtAnswer_1" runat="server" /> 2 <asp:TextBox id="txtAnswer_2" runat="server" /><br>
3 <asp:TextBox id="txtAnswer_3" runat="server" /> 4 <asp:TextBox id="txtAnswer_4" runat="server" /><br>
5 <asp:TextBox id="txtAnswer_5" runat="server" /> 6 <asp:TextBox id="txtAnswer_6" runat="server" /><br>
7 <asp:TextBox id="txtAnswer_7" runat="server" /> 8 <asp:TextBox id="txtAnswer_8" runat="server" /><br>
9 <asp:TextBox id="txtAnswer_9" runat="server" /> 10 <asp:TextBox id="txtAnswer_10" runat="server" /><br>
Open for: <asp:DropDownList id="strDate" runat="server" />
</asp:PlaceHolder><br>
<asp:Button id="Button1" Text="Save post" runat="server" />
<asp:Literal id="ScriptLiteral" runat="server" />
</form>
<a href="inc_Smileys.aspx" target="_blank">Smileys</a>
</body>
</html>
