<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="TradechangeCLD.aspx.cs" Inherits="management_TradechangeCLD" %>
<html>
<head runat="server">
<title>Trade Change (CLD) File</title>
<script src="/js/common.js"></script>
<script>
function Page_Load() { height(); }
function alertshow() { document.getElementById('trName').style.display = ''; alert('File generated. Check the name and press Download.'); height(); }
function norecord() { alert('No Record Found!'); }
</script>
</head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
<table>
<tr><td>Trade Date</td><td><dxe:ASPxDateEdit ID="dtFor" runat="server" /></td></tr>
<tr><td></td><td><asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="Generate_Click" /></td></tr>
<tr id="trName" style="display:none"><td>File Name</td><td><asp:TextBox ID="txtname" runat="server" />
<asp:Button ID="btnDownload" runat="server" Text="Download" OnClick="Download_Click" /></td></tr>
</table>
</form>
</body>
</html>
