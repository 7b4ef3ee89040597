// Stand-in for Microsoft.Reporting.WebForms.ReportViewer (Microsoft's report renderer, not served here):
// a plain control that renders the rows of its data source as a table.
namespace Microsoft.Reporting.WebForms
{
    public class ReportViewer : System.Web.UI.WebControls.GridView
    {
    }
}
