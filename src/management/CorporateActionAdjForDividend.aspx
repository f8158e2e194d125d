<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="CorporateActionAdjForDividend.aspx.cs" Inherits="management_CorporateActionAdjForDividend" %>
<html>
<head runat="server">
<title>Corporate Action Adjustment: Dividend</title>
<script src="/js/common.js"></script>
<script>
function Page_Load() { height(); }
</script>
</head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
<table>
<tr><td>Asset</td><td><input type="text" id="txtAsset" autocomplete="off" onkeyup="showOptions(this,'SearchEquityTicker',event)" />
<asp:TextBox ID="txtAsset_hidden" runat="server" style="display:none" /></td></tr>
<tr><td>Adjustment Factor</td><td><dxe:ASPxTextBox ID="txtAdjFact" runat="server" /></td></tr>
<tr><td>Ex-Date</td><td><dxe:ASPxDateEdit ID="DtExDate" runat="server" /></td></tr>
<tr><td>Generate</td><td><dxe:ASPxComboBox ID="dllGenerate" runat="server" SelectedIndex="0">
<Items><dxe:ListEditItem Text="Adjust" Value="G" /><dxe:ListEditItem Text="Undo Adjustment" Value="U" /></Items>
</dxe:ASPxComboBox></td></tr>
<tr><td></td><td><asp:Button ID="BtnGenerate" runat="server" Text="Generate" OnClick="BtnGenerate_Click" /></td></tr>
</table>
</form>
</body>
</html>
