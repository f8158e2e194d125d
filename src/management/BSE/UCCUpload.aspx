<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="UCCUpload.aspx.cs" Inherits="management_BSE_UCCUpload" %>
<html>
<head>
<title>UCC Upload</title>
<script src="/js/common.js"></script>
<script>
function show(id, on) { document.getElementById(id).style.display = on ? '' : 'none'; }
function PageLoad() { if (document.getElementById('rdInstrumentSelected').checked) rdbtnSelected('Client'); else rdbtnSegAll('Client'); }
function rdbtnSegAll(obj) { show('trAgreDate', true); show('trSelected', false); }
function rdbtnSelected(obj) { show('trAgreDate', false); show('trSelected', true); }
function rdbtnSegment(obj) { }
function AddClient() {
    var t = document.getElementById('txtSelectionID'), h = document.getElementById('txtSelectionID_hidden');
    if (h.value == '') return;
    var l = document.getElementById('lstClients');
    l.options[l.options.length] = new Option(t.value, h.value);
    t.value = ''; h.value = '';
    SendClients();
}
function RemoveClient() {
    var l = document.getElementById('lstClients');
    if (l.selectedIndex >= 0) l.remove(l.selectedIndex);
    SendClients();
}
function SendClients() {
    var l = document.getElementById('lstClients'), s = '';
    for (var i = 0; i < l.options.length; i++) s += (s ? ',' : '') + l.options[i].value + ';' + l.options[i].text;
    CallServer('Client~' + s, '');
}
function ReceiveServerData(rValue, context) { document.getElementById('spnPicked').innerHTML = rValue; }
function filteroff() { document.getElementById('lstClients').options.length = 0; document.getElementById('spnPicked').innerHTML = ''; }
</script>
</head>
<body>
<form id="form1" runat="server">
<table>
<tr><td>Segment:</td><td><span id="litSegment" runat="server"></span></td></tr>
<tr><td id="td_both" runat="server" colspan="2">
    <asp:RadioButton ID="rdbSegAll" runat="server" GroupName="grpSeg" Text="All segments" />
    <asp:RadioButton ID="rdbSegSelected" runat="server" GroupName="grpSeg" Text="This segment" Checked="true" /></td></tr>
<tr><td>Clients:</td><td>
    <asp:RadioButton ID="rdInstrumentAll" runat="server" GroupName="grpClient" Text="All" Checked="true" />
    <asp:RadioButton ID="rdInstrumentSelected" runat="server" GroupName="grpClient" Text="Selected" /></td></tr>
<tr id="trAgreDate"><td>Registered since:</td><td><dxe:ASPxDateEdit ID="txtAgreDate" runat="server" /></td></tr>
<tr id="trSelected"><td>Client:</td><td>
    <asp:TextBox ID="txtSelectionID" runat="server" autocomplete="off" /><input type="hidden" id="txtSelectionID_hidden" />
    <input type="button" value="Add" onclick="AddClient()" /><br />
    <select id="lstClients" size="5" style="width:300px"></select>
    <input type="button" value="Remove" onclick="RemoveClient()" /><br />
    Sent: <span id="spnPicked"></span></td></tr>
<tr><td>Type:</td><td><dxe:ASPxComboBox ID="cmbType" runat="server" ValueType="System.String" SelectedIndex="0">
    <Items><dxe:ListEditItem Text="New" Value="N" /><dxe:ListEditItem Text="Modify" Value="M" /></Items></dxe:ASPxComboBox></td></tr>
<tr><td>Batch:</td><td><asp:TextBox ID="txtBatch" runat="server" /></td></tr>
<tr><td>Date:</td><td><dxe:ASPxDateEdit ID="txtFromDate" runat="server" /></td></tr>
<tr><td></td><td><asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" /></td></tr>
<tr><td></td><td id="tdDownload" runat="server" visible="false">
    <asp:TextBox ID="txtname" runat="server" ReadOnly="true" />
    <asp:Button ID="btnDownload" runat="server" Text="Download" OnClick="Download_Click" /></td></tr>
</table>
</form>
<script>PageLoad();</script>
</body>
</html>
