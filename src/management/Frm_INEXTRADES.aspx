<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Frm_INEXTRADES.aspx.cs" Inherits="management_Frm_INEXTRADES" %>
<html>
<head runat="server">
<title>Trade Import</title>
<script src="/js/common.js"></script>
<script>
function PageLoad() { height(); }
function HideShowGrid(n) { document.getElementById('divGrid' + n).style.display = ''; height(); }
</script>
</head>
<body>
<form id="form1" runat="server" enctype="multipart/form-data">
<table>
<tr><td>File</td><td><dxe:ASPxComboBox ID="ComboChooseFile" runat="server" SelectedIndex="0">
<Items><dxe:ListEditItem Text="EDF Trades" Value="0" /><dxe:ListEditItem Text="Opening Trades" Value="1" /></Items>
</dxe:ASPxComboBox></td></tr>
<tr><td>Mode</td><td><dxe:ASPxComboBox ID="ComboReImpOrDel" runat="server" SelectedIndex="0">
<Items><dxe:ListEditItem Text="Import" Value="0" /><dxe:ListEditItem Text="Re-Import" Value="1" /><dxe:ListEditItem Text="Delete" Value="2" /></Items>
</dxe:ASPxComboBox></td></tr>
<tr><td>CSV file</td><td><asp:FileUpload ID="OFDSelectFile" runat="server" /></td></tr>
<tr><td></td><td><asp:Button ID="BtnSave" runat="server" Text="Save" OnClick="BtnSave_Click" /></td></tr>
</table>
<div id="divGrid0" style="display:none">Import summary<dxwgv:ASPxGridView ID="GvImportSummary" runat="server" /></div>
<div id="divGrid1" style="display:none">Clients missing<dxwgv:ASPxGridView ID="GvMissingClients" runat="server" /></div>
<div id="divGrid2" style="display:none">Products missing<dxwgv:ASPxGridView ID="GvMissingProducts" runat="server" /></div>
</form>
</body>
</html>
