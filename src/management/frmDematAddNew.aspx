<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="frmDematAddNew.aspx.cs" Inherits="management_frmDematAddNew" %>
<html>
<head>
<title>Demat Opening Stock</title>
<script src="/js/common.js"></script>
<script>
var editwin = window;
</script>
</head>
<body>
<form id="form1" runat="server">
<table>
<tr><td>Client:</td><td><asp:TextBox ID="txtClient" runat="server" autocomplete="off" /><input type="hidden" id="txtClient_hidden" runat="server" /></td></tr>
<tr><td>Scrip:</td><td><asp:TextBox ID="txtScrip" runat="server" autocomplete="off" /><input type="hidden" id="txtScrip_hidden" runat="server" /></td></tr>
<tr><td>ISIN:</td><td><asp:TextBox ID="txtISIN" runat="server" autocomplete="off" /><input type="hidden" id="txtISIN_hidden" runat="server" /></td></tr>
<tr id="trSett" runat="server"><td>Settlement:</td><td><asp:TextBox ID="txtSettlementNo" runat="server" autocomplete="off" /><input type="hidden" id="txtSettlementNo_hidden" runat="server" /></td></tr>
<tr><td>Quantity:</td><td><asp:TextBox ID="txtQuantity" runat="server" /></td></tr>
<tr><td>Remarks:</td><td><asp:TextBox ID="TxtRemarks" runat="server" TextMode="MultiLine" /></td></tr>
<tr><td></td><td><asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click1" /></td></tr>
</table>
</form>
</body>
</html>
