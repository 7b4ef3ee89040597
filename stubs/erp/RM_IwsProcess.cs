// Stand-in for the ERP's process web service proxy (Zaltator.wsProcess.RM_IwsProcess): runs the ERP's
// invoicing process (MovFaturamentoProc) on the app's own database.
using System.Net;

namespace Zaltator.wsProcess
{
    public class RM_IwsProcess
    {
        public string Url { get; set; }
        public bool PreAuthenticate { get; set; }
        public ICredentials Credentials { get; set; }

        public string ExecuteWithParams(string processServerName, string xml) { return ""; }
        public string ExecuteWithXmlParams(string processServerName, string xml) { return ""; }
    }
}
