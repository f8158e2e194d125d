<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="frmupdateissuecapitaliframe.aspx.cs" Inherits="management_frmupdateissuecapitaliframe" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Issued Capital Import</title>
    <script src="/js/common.js"></script>
</head>
<body>
    <form id="form1" runat="server" enctype="multipart/form-data">
        <table>
            <tr><td>IX file (IXddmmyy.csv):</td><td><asp:FileUpload ID="IXUpload" runat="server" /></td></tr>
            <tr><td>Free-float IX file (ffIXddmmyy.csv):</td><td><asp:FileUpload ID="ffIXUpload" runat="server" /></td></tr>
            <tr><td></td><td><asp:Button ID="BtnSave" runat="server" Text="Import" OnClick="BtnSave_Click" /></td></tr>
            <tr><td colspan="2"><asp:Label ID="lblMsgError" runat="server" ForeColor="Red" /></td></tr>
        </table>
    </form>
</body>
</html>
