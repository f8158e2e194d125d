// Stand-in for CrystalDecisions: Frm_INEXTRADES imports these two namespaces and uses no type of them.
namespace CrystalDecisions.CrystalReports.Engine { }
namespace CrystalDecisions.Shared { }
