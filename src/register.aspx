<%@ Page language="c#" Inherits="foruminaspnet.register" AutoEventWireup="false" %>
<html>
<body>
<form runat="server">
<h3>Register</h3>
Name: <asp:TextBox id="strName" runat="server" />
<asp:RequiredFieldValidator id="RequiredFieldValidator1" ControlToValidate="strName" ErrorMessage="Name required." runat="server" /><br>
Password: <asp:TextBox id="password" TextMode="Password" runat="server" />
<asp:RequiredFieldValidator id="RequiredFieldValidator3" ControlToValidate="password" ErrorMessage="Password required." runat="server" /><br>
Password again: <asp:TextBox id="password2" TextMode="Password" runat="server" />
<asp:RequiredFieldValidator id="RequiredFieldValidator4" ControlToValidate="password2" ErrorMessage="Password required." runat="server" />
<asp:CompareValidator id="CompareValidator1" ControlToValidate="password2" ControlToCompare="password" ErrorMessage="Passwords differ." runat="server" /><br>
E-mail: <asp:TextBox id="strEmail" runat="server" />
<asp:RequiredFieldValidator id="RequiredFieldValidator5" ControlToValidate="strEmail" ErrorMessage="E-mail required." runat="server" />
<asp:RegularExpressionValidator id="RegularExpressionValidator1" ControlToValidate="strEmail" ValidationExpression="\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*" ErrorMessage="Invalid e-mail." runat="server" />
<asp:CheckBox id="strEmail_hide" Text="Hide e-mail" runat="server" /><br>
Homepage: <asp:TextBox id="hemsida" runat="server" /><br>
Real name: <asp:TextBox id="strRealName" runat="server" /><br>
Address: <asp:TextBox id="adress" runat="server" /><br>
City: <asp:TextBox id="strCity" runat="server" /><br>
Country: <asp:TextBox id="strCountry" runat="server" /><br>
Phone: <asp:TextBox id="telno" runat="server" /><br>
Date: <asp:TextBox id="reg_datum" ReadOnly="true" runat="server" /><br>
<input type="checkbox" id="villkor" runat="server"> I accept the agreement<br>
<asp:Button id="btnSubmit" Text="Register" runat="server" />
</form>
</body>
</html>
