<%-- Stand-in for the product's sign-in page: a user id sets the session the pages read (stubs/SignIn/Login.aspx.cs). --%>
<%@ Page Language="C#" AutoEventWireup="true" Inherits="SignIn" %>
<html>
<head><title>Sign in</title></head>
<body>
    <form id="form1" runat="server">
        User id: <asp:TextBox ID="txtUserId" runat="server" />
        <asp:Button ID="btnSignIn" runat="server" Text="Sign in" OnClick="btnSignIn_Click" />
        <asp:Label ID="lblMessage" runat="server" />
    </form>
    <ul>
        <li><a href="management/CorporateActionAdjChangeBonusSplit.aspx">Corporate action: bonus/split</a></li>
        <li><a href="management/CorporateActionAdjForDividend.aspx">Corporate action: dividend</a></li>
        <li><a href="management/DutyRatesMaster_Int.aspx">Inter-exchange duty rates</a></li>
        <li><a href="management/SettlementCalendar.aspx?requesttype=CM">Settlement calendar</a></li>
        <li><a href="management/frmProductCommodity_iframe.aspx">Commodity products</a></li>
        <li><a href="management/Frm_INEXTRADES.aspx">Trade file import</a></li>
        <li><a href="management/TradechangeCLD.aspx">Trade-change (CLD) file</a></li>
        <li><a href="management/BSE/UCCUpload.aspx">UCC upload file</a></li>
        <li><a href="management/frmDematAddNew.aspx?id=ADD&amp;type=C&amp;ac=1">Demat opening stock</a></li>
        <li><a href="management/frm_ExportNsdlDematTransaction.aspx">Demat batch export</a></li>
        <li><a href="management/frmupdateissuecapitaliframe.aspx">Issued-capital import</a></li>
        <li><a href="management/frmFundFilesFO.aspx">F&amp;O fund files import</a></li>
        <li><a href="management/sttcmiframe_MCXSX.aspx">MCX-SX STT import</a></li>
    </ul>
</body>
</html>
