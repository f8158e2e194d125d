<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="frmNsdlClients_JointHolders.aspx.cs" Inherits="management_frmNsdlClients_JointHolders" %>
<html>
<head>
<title>Joint Holders</title>
<script src="/js/common.js"></script>
</head>
<body>
<form id="form1" runat="server">
<table>
<tr><th colspan="2">Second holder</th></tr>
<tr><td>Name:</td><td><asp:TextBox ID="memoSecondName" runat="server" ReadOnly="true" TextMode="MultiLine" /></td></tr>
<tr><td>Father/Husband:</td><td><asp:TextBox ID="memoSecondFatherHusbandName" runat="server" ReadOnly="true" TextMode="MultiLine" /></td></tr>
<tr><td>PAN:</td><td><asp:TextBox ID="txtSecondPAN" runat="server" ReadOnly="true" /></td></tr>
<tr><td>MAPIN:</td><td><asp:TextBox ID="txtSecondMAPIN" runat="server" ReadOnly="true" /></td></tr>
<tr><td>E-mail:</td><td><asp:TextBox ID="memoSecondEmail" runat="server" ReadOnly="true" TextMode="MultiLine" /></td></tr>
<tr><td>Mobile:</td><td><asp:TextBox ID="memoSecondMobile" runat="server" ReadOnly="true" TextMode="MultiLine" /></td></tr>
<tr><td>SMS:</td><td><asp:TextBox ID="txtSecondSMS" runat="server" ReadOnly="true" /></td></tr>
<tr><th colspan="2">Third holder</th></tr>
<tr><td>Name:</td><td><asp:TextBox ID="memoThirdName" runat="server" ReadOnly="true" TextMode="MultiLine" /></td></tr>
<tr><td>Father/Husband:</td><td><asp:TextBox ID="memoThirdFatherHusbandName" runat="server" ReadOnly="true" TextMode="MultiLine" /></td></tr>
<tr><td>PAN:</td><td><asp:TextBox ID="txtThirdPAN" runat="server" ReadOnly="true" /></td></tr>
<tr><td>MAPIN:</td><td><asp:TextBox ID="txtThirdMAPIN" runat="server" ReadOnly="true" /></td></tr>
<tr><td>E-mail:</td><td><asp:TextBox ID="memoThirdEmail" runat="server" ReadOnly="true" TextMode="MultiLine" /></td></tr>
<tr><td>Mobile:</td><td><asp:TextBox ID="memoThirdMobile" runat="server" ReadOnly="true" TextMode="MultiLine" /></td></tr>
<tr><td>SMS:</td><td><asp:TextBox ID="txtThirdSMS" runat="server" ReadOnly="true" /></td></tr>
</table>
</form>
</body>
</html>
