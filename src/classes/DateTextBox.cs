using System.Web.UI;
using System.Web.UI.WebControls;

namespace Zaltator.classes
{
    /// <summary>
    /// Mono renderiza TextMode Date e DateTimeLocal sem type nem value; o Web.config mapeia todo asp:TextBox
    /// para esta classe, que os renderiza como o .NET: type="date" / "datetime-local" com o valor.
    /// </summary>
    public class DateTextBox : System.Web.UI.WebControls.TextBox
    {
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (TextMode == TextBoxMode.Date || TextMode == TextBoxMode.DateTimeLocal)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Type, TextMode == TextBoxMode.Date ? "date" : "datetime-local");
                if (Text.Length > 0) writer.AddAttribute(HtmlTextWriterAttribute.Value, Text);
            }
            base.AddAttributesToRender(writer);
        }
    }
}
