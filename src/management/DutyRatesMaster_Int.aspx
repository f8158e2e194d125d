<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="DutyRatesMaster_Int.aspx.cs" Inherits="Management_DutyRatesMaster_Int" %>
<html>
<head runat="server">
<title>Inter-Exchange Duty Rates</title>
<script src="/js/common.js"></script>
<script>
function Changestatus(id) { alert('Duty rate ' + id + ': delete it and enter the new rate to change it.'); }
</script>
</head>
<body>
<form id="form1" runat="server">
<input type="button" value="Filter" onclick="grid.PerformCallback('s')" />
<input type="button" value="All Records" onclick="grid.PerformCallback('All')" />
Export <dxe:ASPxComboBox ID="cmbExport" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbExport_SelectedIndexChanged">
<Items><dxe:ListEditItem Text="Select" Value="0" /><dxe:ListEditItem Text="PDF" Value="1" /><dxe:ListEditItem Text="XLS" Value="2" /><dxe:ListEditItem Text="RTF" Value="3" /><dxe:ListEditItem Text="CSV" Value="4" /></Items>
</dxe:ASPxComboBox>
<dxwgv:ASPxGridView ID="grid" runat="server" ClientInstanceName="grid" KeyFieldName="IntDutyRates_ID" OnCustomCallback="grid_CustomCallback"
 OnRowDeleting="grid_RowDeleting" OnHtmlRowCreated="grid_HtmlRowCreated" OnCommandButtonInitialize="grid_CommandButtonInitialize">
<Columns>
<dxwgv:GridViewDataTextColumn FieldName="IntDutyRates_ID" Caption="ID" VisibleIndex="0" />
<dxwgv:GridViewDataTextColumn FieldName="Date" VisibleIndex="1" />
<dxwgv:GridViewDataTextColumn FieldName="AssetName" Caption="Asset" VisibleIndex="2" />
<dxwgv:GridViewDataTextColumn FieldName="ExchangeFromName" Caption="Exchange From" VisibleIndex="3" />
<dxwgv:GridViewDataTextColumn FieldName="ExchangeToName" Caption="Exchange To" VisibleIndex="4" />
<dxwgv:GridViewDataTextColumn FieldName="Rate" VisibleIndex="5" />
<dxwgv:GridViewDataTextColumn Caption="Change" VisibleIndex="6"><DataItemTemplate>Change</DataItemTemplate></dxwgv:GridViewDataTextColumn>
<dxwgv:GridViewCommandColumn VisibleIndex="7"><DeleteButton Visible="True" /></dxwgv:GridViewCommandColumn>
</Columns>
</dxwgv:ASPxGridView>
<dxwgv:ASPxGridViewExporter ID="exporter" runat="server" GridViewID="grid" FileName="DutyRates" />
</form>
</body>
</html>
