<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="frmProductCommodity_iframe.aspx.cs" Inherits="management_frmProductCommodity_iframe" %>
<html>
<head runat="server">
<title>Commodity Products</title>
<script src="/js/common.js"></script>
<script>
function EditRow(id) { ASPxCallbackPanel1.PerformCallback('Edit~' + id); }
</script>
</head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
<input type="button" value="Filter" onclick="gridCommodities.PerformCallback('s')" />
<input type="button" value="All Records" onclick="gridCommodities.PerformCallback('All')" />
Export <dxe:ASPxComboBox ID="cmbExport" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbExport_SelectedIndexChanged">
<Items><dxe:ListEditItem Text="Select" Value="0" /><dxe:ListEditItem Text="PDF" Value="1" /><dxe:ListEditItem Text="XLS" Value="2" /><dxe:ListEditItem Text="RTF" Value="3" /><dxe:ListEditItem Text="CSV" Value="4" /></Items>
</dxe:ASPxComboBox>
<dxcp:ASPxCallbackPanel ID="ASPxCallbackPanel1" runat="server" ClientInstanceName="ASPxCallbackPanel1" OnCallback="ASPxCallbackPanel1_Callback">
Cycle <asp:TextBox ID="txtCycle" runat="server" />
Delivery Mode <asp:DropDownList ID="ddlDeliveryMode" runat="server">
<asp:ListItem Value="B" Text="Both" Selected="True" /><asp:ListItem Value="D" Text="Delivery" /><asp:ListItem Value="C" Text="Cash" />
</asp:DropDownList>
<asp:HiddenField ID="hdnID" runat="server" />
<input type="button" value="Save" onclick="ASPxCallbackPanel1.PerformCallback('Save')" />
</dxcp:ASPxCallbackPanel>
<asp:SqlDataSource ID="sqlCommodity" runat="server" ConnectionString="<%$ AppSettings:DBConnectionDefault %>" ProviderName="System.Data.SqlClient.PostgreSQL" />
<dxwgv:ASPxGridView ID="gridCommodities" runat="server" ClientInstanceName="gridCommodities" DataSourceID="sqlCommodity" KeyFieldName="Commodity_ProductSeriesID"
 OnCustomCallback="gridCommodities_CustomCallback" OnCustomJSProperties="gridCommodities_CustomJSProperties">
<Columns>
<dxwgv:GridViewDataTextColumn FieldName="Products_Name" Caption="Product" VisibleIndex="0" />
<dxwgv:GridViewDataTextColumn FieldName="Commodity_TickerCode" Caption="Ticker Code" VisibleIndex="1" />
<dxwgv:GridViewDataTextColumn FieldName="Commodity_TickerSymbol" Caption="Ticker Symbol" VisibleIndex="2" />
<dxwgv:GridViewDataTextColumn FieldName="Commodity_Cycle" Caption="Cycle" VisibleIndex="3" />
<dxwgv:GridViewDataTextColumn FieldName="Commodity_DeliveryMode" Caption="Delivery Mode" VisibleIndex="4" />
<dxwgv:GridViewDataTextColumn Caption="Edit" VisibleIndex="5"><DataItemTemplate><a href="javascript:EditRow('<%# Container.KeyValue %>')">Edit</a></DataItemTemplate></dxwgv:GridViewDataTextColumn>
</Columns>
</dxwgv:ASPxGridView>
<dxwgv:ASPxGridViewExporter ID="exporter" runat="server" GridViewID="gridCommodities" FileName="CommodityProducts" />
</form>
</body>
</html>
