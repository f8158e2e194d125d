<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="SettlementCalendar.aspx.cs" Inherits="management_SettlementCalendar" %>
<html>
<head runat="server">
<title>Settlement Calendar</title>
<script src="/js/common.js"></script>
<script>
function DeleteSettlement(id) { if (confirm('Delete this settlement?')) CalendarGrid.PerformCallback('Delete~' + id); }
function EndCallback(s, e) { if (s.cpSameSettlement) alert(s.cpSameSettlement); }
</script>
</head>
<body>
<form id="form1" runat="server">
<input type="button" value="Filter" onclick="CalendarGrid.PerformCallback('s')" />
<input type="button" value="All Records" onclick="CalendarGrid.PerformCallback('All')" />
Export <dxe:ASPxComboBox ID="cmbExport" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbExport_SelectedIndexChanged">
<Items><dxe:ListEditItem Text="Select" Value="0" /><dxe:ListEditItem Text="PDF" Value="1" /><dxe:ListEditItem Text="XLS" Value="2" /><dxe:ListEditItem Text="RTF" Value="3" /><dxe:ListEditItem Text="CSV" Value="4" /></Items>
</dxe:ASPxComboBox>
<asp:SqlDataSource ID="CalendarDataSource" runat="server" ConnectionString="<%$ AppSettings:DBConnectionDefault %>" ProviderName="System.Data.SqlClient.PostgreSQL" />
<dxwgv:ASPxGridView ID="CalendarGrid" runat="server" ClientInstanceName="CalendarGrid" DataSourceID="CalendarDataSource" KeyFieldName="Settlements_ID"
 OnCustomCallback="CalendarGrid_CustomCallback" OnCustomJSProperties="CalendarGrid_CustomJSProperties" OnRowDeleting="CalendarGrid_RowDeleting" OnRowCommand="CalendarGrid_RowCommand">
<Columns>
<dxwgv:GridViewDataTextColumn FieldName="Settlements_Type" Caption="Type" VisibleIndex="0" />
<dxwgv:GridViewDataTextColumn FieldName="Settlements_Number" Caption="Number" VisibleIndex="1" />
<dxwgv:GridViewDataTextColumn FieldName="Settlements_TypeSuffix" Caption="Suffix" VisibleIndex="2" />
<dxwgv:GridViewDataTextColumn FieldName="Settlements_StartDateTime" Caption="Start" VisibleIndex="3" />
<dxwgv:GridViewDataTextColumn FieldName="Settlements_EndDateTime" Caption="End" VisibleIndex="4" />
<dxwgv:GridViewDataTextColumn FieldName="Settlements_DeliveryPayout" Caption="Delivery Payout" VisibleIndex="5" />
<dxwgv:GridViewDataTextColumn Caption="Delete" VisibleIndex="6"><DataItemTemplate><a href="javascript:DeleteSettlement('<%# Container.KeyValue %>')">Delete</a></DataItemTemplate></dxwgv:GridViewDataTextColumn>
</Columns>
<ClientSideEvents EndCallback="EndCallback" />
</dxwgv:ASPxGridView>
<dxwgv:ASPxGridViewExporter ID="exporter" runat="server" GridViewID="CalendarGrid" FileName="SettlementCalendar" />
</form>
</body>
</html>
