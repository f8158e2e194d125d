<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="frm_ExportNsdlDematTransaction.aspx.cs" Inherits="management_frm_ExportNsdlDematTransaction" %>
<html>
<head runat="server">
<title>Demat Batch Export</title>
<script src="/js/common.js"></script>
<script>
function $g(id) { return document.getElementById(id); }
function PageLoad() { $g('txtOperatorId').value = $g('hdn_OperatorID').value; }
function EnterNewBatch() { alert('Please enter the batch number.'); }
function BatchExists() { alert('BatchNumber Exists'); }
function InitializeNsdlSlips() { var s = ['txtMI', 'txtIntra', 'txtIntraPP', 'txtInter', 'txtIS', 'txtSlipCdsl']; for (var i = 0; i < s.length; i++) $g(s[i]).value = ''; }
function Download() { $g('btnDownload').click(); }
function ShowTrTd(o) { o.style.display = ''; }
function HideTrTd(o) { o.style.display = 'none'; }
function SetHidden() {
    var b = '', c = document.getElementsByName('chkBatch');
    for (var i = 0; i < c.length; i++) if (c[i].checked) {
        var p = c[i].value.split('~');
        if (b == '') $g('hidTransactionBatch').value = p[2] + '-' + p[1];
        b += c[i].value + ',';
    }
    $g('hidBatchToGenerate').value = b;
    $g('hidAccId').value = $g('txtAccName_hidden').value.split('~')[0];
    $g('hidType').value = $g('ddlTrans').value;
    $g('hidNewBatchNum').value = $g('rbtnNewBatch').checked ? $g('txtBatch').value : $g('txtNextBatch').value;
}
</script>
</head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
<table>
<tr><td>Instruction</td><td><asp:DropDownList ID="ddlTrans" runat="server"><asp:ListItem Value="1">Transaction</asp:ListItem><asp:ListItem Value="2">POA</asp:ListItem><asp:ListItem Value="3">NSDL eDIS</asp:ListItem></asp:DropDownList>
POA source <asp:RadioButton ID="rbtnNSDL" runat="server" GroupName="src" Text="NSDL" Checked="true" /><asp:RadioButton ID="rbtnCDSL" runat="server" GroupName="src" Text="CDSL" /></td></tr>
<tr><td>Account</td><td><asp:TextBox ID="txtAccName" runat="server" onkeyup="showOptions(this,'SearchDPAccounts',event)" /><asp:TextBox ID="txtAccName_hidden" runat="server" style="display:none" /></td></tr>
<tr><td>Date</td><td><dxe:ASPxDateEdit ID="txtDate" runat="server" /> Execution <dxe:ASPxDateEdit ID="txtExecDate" runat="server" /></td></tr>
<tr><td>CDSL export</td><td><asp:RadioButton ID="rbtnCombined" runat="server" GroupName="cd" Text="Combined" Checked="true" /><asp:RadioButton ID="rbtnInterDP" runat="server" GroupName="cd" Text="Inter-DP" /><asp:RadioButton ID="rbtnTrans" runat="server" GroupName="cd" Text="Transaction" /></td></tr>
<tr><td></td><td><asp:Button ID="Button1" runat="server" Text="Show" OnClientClick="SetHidden()" OnClick="Button1_Click" /></td></tr>
</table>
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate>
<asp:GridView ID="gridSummary" runat="server" AutoGenerateColumns="false" AutoGenerateSelectButton="true" OnRowCommand="gridSummary_RowCommand">
<Columns>
<asp:BoundField DataField="BatchNumber" HeaderText="Batch" />
<asp:BoundField DataField="SlipNumber" HeaderText="Slip" />
<asp:BoundField DataField="BatchType" HeaderText="Type" />
<asp:BoundField DataField="TransactionType" HeaderText="Transaction" />
<asp:BoundField DataField="Settlement" HeaderText="Settlement" />
<asp:BoundField DataField="ISIN" HeaderText="ISIN" />
<asp:BoundField DataField="Quantity" HeaderText="Quantity" />
<asp:BoundField DataField="Target" HeaderText="Target" />
<asp:TemplateField HeaderText="Batch it"><ItemTemplate><input type="checkbox" name="chkBatch" value='<%# Eval("BatchKey") %>' /></ItemTemplate></asp:TemplateField>
</Columns>
</asp:GridView>
</ContentTemplate></asp:UpdatePanel>
<table>
<tr id="trNextBatch" style="display:none"><td>Next batch</td><td><asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate><asp:RadioButton ID="rbtnAvlBatch" runat="server" GroupName="bt" Checked="true" /><asp:TextBox ID="txtNextBatch" runat="server" /></ContentTemplate></asp:UpdatePanel></td></tr>
<tr><td>New batch</td><td><asp:RadioButton ID="rbtnNewBatch" runat="server" GroupName="bt" /><asp:TextBox ID="txtBatch" runat="server" /></td></tr>
<tr><th>Slip</th><th>Number, DIS format, loose</th></tr>
<tr><td>Market (pay-in)</td><td><asp:TextBox ID="txtMI" runat="server" /><dxe:ASPxComboBox ID="ComboDISFrmtMI" runat="server" SelectedIndex="0"><Items><dxe:ListEditItem Text="Pre-printed" Value="P" /><dxe:ListEditItem Text="Laser" Value="L" /></Items></dxe:ASPxComboBox><dxe:ASPxComboBox ID="ComboIsLoosedMI" runat="server" SelectedIndex="0"><Items><dxe:ListEditItem Text="No" Value="N" /><dxe:ListEditItem Text="Yes" Value="Y" /></Items></dxe:ASPxComboBox></td></tr>
<tr><td>Intra-depository</td><td><asp:TextBox ID="txtIntra" runat="server" /><dxe:ASPxComboBox ID="ComboDISFrmtIntra" runat="server" SelectedIndex="0"><Items><dxe:ListEditItem Text="Pre-printed" Value="P" /><dxe:ListEditItem Text="Laser" Value="L" /></Items></dxe:ASPxComboBox><dxe:ASPxComboBox ID="ComboIsLoosedIntra" runat="server" SelectedIndex="0"><Items><dxe:ListEditItem Text="No" Value="N" /><dxe:ListEditItem Text="Yes" Value="Y" /></Items></dxe:ASPxComboBox></td></tr>
<tr><td>Pool to pool</td><td><asp:TextBox ID="txtIntraPP" runat="server" /><dxe:ASPxComboBox ID="ComboDISFrmtIntraPP" runat="server" SelectedIndex="0"><Items><dxe:ListEditItem Text="Pre-printed" Value="P" /><dxe:ListEditItem Text="Laser" Value="L" /></Items></dxe:ASPxComboBox><dxe:ASPxComboBox ID="ComboIsLoosedIntraPP" runat="server" SelectedIndex="0"><Items><dxe:ListEditItem Text="No" Value="N" /><dxe:ListEditItem Text="Yes" Value="Y" /></Items></dxe:ASPxComboBox></td></tr>
<tr><td>Inter-depository</td><td><asp:TextBox ID="txtInter" runat="server" /><dxe:ASPxComboBox ID="ComboDISFrmtInter" runat="server" SelectedIndex="0"><Items><dxe:ListEditItem Text="Pre-printed" Value="P" /><dxe:ListEditItem Text="Laser" Value="L" /></Items></dxe:ASPxComboBox><dxe:ASPxComboBox ID="ComboIsLoosedInter" runat="server" SelectedIndex="0"><Items><dxe:ListEditItem Text="No" Value="N" /><dxe:ListEditItem Text="Yes" Value="Y" /></Items></dxe:ASPxComboBox></td></tr>
<tr><td>Inter-settlement</td><td><asp:TextBox ID="txtIS" runat="server" /><dxe:ASPxComboBox ID="ComboDISFrmtIS" runat="server" SelectedIndex="0"><Items><dxe:ListEditItem Text="Pre-printed" Value="P" /><dxe:ListEditItem Text="Laser" Value="L" /></Items></dxe:ASPxComboBox><dxe:ASPxComboBox ID="ComboIsLoosedIS" runat="server" SelectedIndex="0"><Items><dxe:ListEditItem Text="No" Value="N" /><dxe:ListEditItem Text="Yes" Value="Y" /></Items></dxe:ASPxComboBox></td></tr>
<tr><td>CDSL</td><td><asp:TextBox ID="txtSlipCdsl" runat="server" /><dxe:ASPxComboBox ID="ComboDISFrmtCDSL" runat="server" SelectedIndex="0"><Items><dxe:ListEditItem Text="Pre-printed" Value="P" /><dxe:ListEditItem Text="Laser" Value="L" /></Items></dxe:ASPxComboBox><dxe:ASPxComboBox ID="ComboIsLoosedCDSL" runat="server" SelectedIndex="0"><Items><dxe:ListEditItem Text="No" Value="N" /><dxe:ListEditItem Text="Yes" Value="Y" /></Items></dxe:ASPxComboBox></td></tr>
<tr><td>eDIS slip</td><td><asp:TextBox ID="txtEDIS" runat="server" /></td></tr>
<tr><td>CDSL operator</td><td><asp:TextBox ID="txtOperatorId" runat="server" /></td></tr>
<tr><td>NSDL file</td><td><asp:DropDownList ID="ddlselectfile" runat="server"><asp:ListItem>NSDL</asp:ListItem><asp:ListItem>SPICE</asp:ListItem><asp:ListItem>SPEED-E</asp:ListItem><asp:ListItem>EKOOL</asp:ListItem><asp:ListItem>NSDLUDIFF</asp:ListItem></asp:DropDownList>
<asp:DropDownList ID="ddlVersion" runat="server"><asp:ListItem>DPM(Old)</asp:ListItem><asp:ListItem>E-DPM</asp:ListItem></asp:DropDownList></td></tr>
<tr><td>CDSL file</td><td><asp:DropDownList ID="ddlselectfileCDSL" runat="server"><asp:ListItem>CDAS</asp:ListItem><asp:ListItem>EASIEST</asp:ListItem><asp:ListItem>Ekool</asp:ListItem></asp:DropDownList></td></tr>
<tr><td></td><td><asp:Button ID="btnExport" runat="server" Text="Export" OnClientClick="SetHidden()" OnClick="btnExport_Click" />
<asp:Button ID="btnExportNSDLUDIFF" runat="server" Text="Export NSDL UDIFF" OnClientClick="SetHidden()" OnClick="btnExportNSDLUDIFF_Click" />
<asp:Button ID="btnDownload" runat="server" Text="Download" OnClick="btnDownload_Click" style="display:none" /></td></tr>
</table>
<asp:Label ID="lblMessage" runat="server" />
<asp:HiddenField ID="hidAccId" runat="server" /><asp:HiddenField ID="hidBatchToGenerate" runat="server" /><asp:HiddenField ID="hidNewBatchNum" runat="server" />
<asp:HiddenField ID="hidType" runat="server" /><asp:HiddenField ID="hdn_OperatorID" runat="server" /><asp:HiddenField ID="hidTransactionBatch" runat="server" />
</form>
</body>
</html>
