<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="sttcmiframe_MCXSX.aspx.cs" Inherits="management_sttcmiframe_MCXSX" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>MCX-SX STT Import</title>
    <script src="/js/common.js"></script>
    <script>
        function URL() { SignOff(); }
        function SetFileName() {
            var f = document.getElementById('MarketStatsSelectFile').value;
            document.getElementById('hdfname').value = f.split(/[\\\/]/).pop();
        }
    </script>
</head>
<body>
    <form id="form1" runat="server" enctype="multipart/form-data">
        <asp:Panel ID="Panelmain" runat="server">
            <table>
                <tr><td>File:</td><td><asp:FileUpload ID="MarketStatsSelectFile" runat="server" /></td></tr>
                <tr><td></td><td><asp:Button ID="BtnSave" runat="server" Text="Import STT" OnClick="BtnSave_Click" />
                    <asp:Button ID="btnYes" runat="server" Text="Re-import STT" OnClientClick="SetFileName()" OnClick="btnYes_Click" /></td></tr>
                <tr id="trYesNo" runat="server"><td><asp:Label ID="lblMessage" runat="server" /></td>
                    <td><asp:Button ID="btnNo" runat="server" Text="No" OnClick="btnNo_Click" /></td></tr>
            </table>
            <asp:HiddenField ID="hdfname" runat="server" />
        </asp:Panel>
    </form>
</body>
</html>
