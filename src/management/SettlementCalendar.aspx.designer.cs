public partial class management_SettlementCalendar
{
    protected global::DevExpress.Web.ASPxEditors.ASPxComboBox cmbExport;
    protected global::System.Web.UI.WebControls.SqlDataSource CalendarDataSource;
    protected global::DevExpress.Web.ASPxGridView.ASPxGridView CalendarGrid;
    protected global::DevExpress.Web.ASPxGridView.Export.ASPxGridViewExporter exporter;
}
