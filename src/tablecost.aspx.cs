/*
 * Lists rows from its data source in a grid, binding it when needed so that its header row can be
 * rendered as a thead section.
 */
namespace Zaltator
{
  using System;
  using System.Web;                           
  using System.Web.UI;                        
  using System.Web.UI.WebControls;            
  using System.Web.UI.HtmlControls;           
  using System.Data.SqlClient;

  public partial class tablecost : System.Web.UI.Page
  {
    protected void Page_Load(object sender, EventArgs e)
    {
      if (GridView1.HeaderRow == null) GridView1.DataBind();
      GridView1.HeaderRow.TableSection = TableRowSection.TableHeader;  
    }
  }
}
