/*
 * Streams a report built by a remote report service back to the browser as a PDF. Page_Load takes
 * the company, report id and up to four parameters from the query string. OnPreRender then has the
 * service generate the report, downloads it in base64 chunks and writes the decoded bytes as the
 * whole response.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Configuration;
using System.ServiceModel;
using Zaltator.ServiceReference1;
using System.ServiceModel.Channels;
using System.Text;
using System.Net;

namespace Zaltator
{
    public partial class rep001 : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            
            // Field initializers run before Page_Load, but these lines overwrite them on every
            // request. A missing codcoligada or idrel gives 0, because Convert.ToInt32 of null
            // returns 0.
            codColigada = Convert.ToInt32(Request.QueryString["codcoligada"]);
            idRelatorio = Convert.ToInt32(Request.QueryString["idrel"]);
            // A missing param is null, and Replace with a null value removes its placeholder from
            // the report parameters.
            par1 = Request.QueryString["param1"];
            par2 = Request.QueryString["param2"];
            par3 = Request.QueryString["param3"];
            par4 = Request.QueryString["param4"];
        }

        int codColigada = 1;
        int idRelatorio = 10000464;
        /// <summary>
        /// The same app setting credentials used for the data server also sign in to the report
        /// service.
        /// </summary>
        string userName = ConfigurationManager.AppSettings["userwstotvs"];
        string password = ConfigurationManager.AppSettings["senhawstotvs"];
        string par1 = "";
        string par2 = "";
        string par3 = "";
        string par4 = "";

        /// <summary>
        /// Handles the PreRender event of the Page control.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Response.End after the flush stops normal page rendering, so the PDF bytes are the
            // entire body.
            byte[] buffer = GenerateSync();


            Response.Clear();
            Response.ContentType = "application/pdf";
            Response.BinaryWrite(buffer);
            Response.Flush();
            Response.End();
        }

        /// <summary>
        /// Generates the report synchronously.
        /// </summary>
        /// <returns>The pdf.</returns>
        private byte[] GenerateSync()
        {
            IwsReportClient client = new IwsReportClient();
            client.ClientCredentials.UserName.UserName = this.userName;
            client.ClientCredentials.UserName.Password = this.password;
            using (new OperationContextScope(client.InnerChannel))
            {
                // Adds a Basic Authorization header to the calls made inside this scope, alongside
                // the WCF user name credentials.
                OperationContext.Current.OutgoingMessageProperties[HttpRequestMessageProperty.Name] = CreateBasicAuthorizationMessageProperty(this.userName, this.password);

                string[] reportInfo = client.GetReportInfo(this.codColigada, this.idRelatorio);
                // Only the second info string has @par1 to @par4 replaced with the query values;
                // the first is passed on as read.
                string fileName = client.GenerateReport(this.codColigada, this.idRelatorio, reportInfo[0], reportInfo[1].Replace("@par1",par1).Replace("@par2", par2).Replace("@par3", par3).Replace("@par4", par4), "Relteste.pdf", "CODCOLIGADA=" + this.codColigada);
                long size = client.GetGeneratedReportSize(fileName);

                int beginPosition = 0;
                string base64 = "";
                int size_step = 65000;
                // Reads chunks of up to 65000: a size of 150000 reads 65000, then 65000, then the
                // remaining 20000.
                while (beginPosition < size)
                {
                    int step = size_step;
                    if (beginPosition + step > size)
                        step = (int)size - beginPosition;

                    base64 += client.GetFileChunk(fileName, beginPosition, step);

                    beginPosition += size_step;

                }

                // The chunk strings are joined first and decoded once at the end.
                return Convert.FromBase64String(base64);

            }

        }

        /// <summary>
        /// The header value is Basic followed by the base64 of user:password encoded in ISO-8859-1.
        /// </summary>
        public static HttpRequestMessageProperty CreateBasicAuthorizationMessageProperty(string username, string password)
        {
            Encoding encoding = Encoding.GetEncoding("iso-8859-1");
            string credential = string.Format("{0}:{1}", username, password);

            HttpRequestMessageProperty message = new HttpRequestMessageProperty();
            message.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(encoding.GetBytes(credential));
            return message;
        }

    }
}
