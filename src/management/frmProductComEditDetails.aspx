<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="frmProductComEditDetails.aspx.cs" Inherits="management_frmProductComEditDetails" %>
<html>
<head runat="server">
<title>Product CTT / RMS Fee</title>
<script src="/js/common.js"></script>
<script>
var editwin = window;
</script>
</head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
<table>
<tr><td>Asset</td><td><asp:TextBox ID="txtAssetName" runat="server" ReadOnly="true" /></td></tr>
<tr><td>Asset Group</td><td><asp:TextBox ID="txtAssetGroup" runat="server" ReadOnly="true" /></td></tr>
<tr><td>Instrument Type</td><td><asp:TextBox ID="txtInstrumentType" runat="server" ReadOnly="true" /></td></tr>
<tr><td>Option Type</td><td><asp:TextBox ID="txtOptionType" runat="server" ReadOnly="true" /></td></tr>
<tr><td>Exercise Style</td><td><asp:TextBox ID="txtExerciseStyle" runat="server" ReadOnly="true" /></td></tr>
<tr><td>CTT</td><td><asp:DropDownList ID="ddlProductCtt" runat="server"><asp:ListItem Value="1" Text="Yes" /><asp:ListItem Value="2" Text="No" /></asp:DropDownList></td></tr>
<tr><td>RMS Fee</td><td><asp:DropDownList ID="ddlRMS" runat="server"><asp:ListItem Value="1" Text="Yes" /><asp:ListItem Value="2" Text="No" /></asp:DropDownList></td></tr>
<tr><td></td><td><asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" /></td></tr>
</table>
<asp:HiddenField ID="hdfldvalue" runat="server" />
</form>
</body>
</html>
