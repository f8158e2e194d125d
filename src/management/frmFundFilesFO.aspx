<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="frmFundFilesFO.aspx.cs" Inherits="management_frmFundFilesFO" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>F&amp;O Fund Files Import</title>
    <script src="/js/common.js"></script>
</head>
<body>
    <form id="form1" runat="server" enctype="multipart/form-data">
        <asp:Panel ID="Panelmain" runat="server">
            <table id="tbl_main" runat="server">
                <tr><td>Clearing bank account:</td><td><asp:DropDownList ID="ddlBank" runat="server" /></td></tr>
                <tr><td>Bank:</td><td><input type="text" id="txtBank" onkeyup="showOptions(this,'SearchBankName',event)" />
                    <asp:TextBox ID="txtBank_hidden" runat="server" style="display:none" /></td></tr>
                <tr><td>BK01 file:</td><td><asp:FileUpload ID="BK01File" runat="server" /></td></tr>
                <tr><td>BK02 file:</td><td><asp:FileUpload ID="BK02File" runat="server" /></td></tr>
                <tr><td></td><td><asp:Button ID="BtnSave" runat="server" Text="Import" OnClick="BtnSave_Click" /></td></tr>
            </table>
            <asp:HiddenField ID="hdnfile" runat="server" />
        </asp:Panel>
    </form>
</body>
</html>
