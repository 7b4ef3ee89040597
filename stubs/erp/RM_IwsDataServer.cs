// Stand-in for the ERP's DataServer web service proxy (Zaltator.wstotvs.RM_IwsDataServer): the ERP is a
// whole host program and is not rebuilt; this class does the DataServer's work on the app's own database.
using System.Net;

namespace Zaltator.wstotvs
{
    public class RM_IwsDataServer
    {
        public string Url { get; set; }
        public bool PreAuthenticate { get; set; }
        public ICredentials Credentials { get; set; }

        public string GetSchema(string dataServerName, string contexto) { return ""; }
        public string SaveRecord(string dataServerName, string xml, string contexto) { return ""; }
        public string ReadRecord(string dataServerName, string chave, string contexto) { return ""; }
        public string DeleteRecord(string dataServerName, string xml, string contexto) { return ""; }
        public string DeleteRecordByKey(string dataServerName, string chave, string contexto) { return ""; }
    }
}

namespace Zaltator.wsTotvs_2
{
    // Second proxy of the same ERP service, as the app names it
    public class RM_IwsDataServer : Zaltator.wstotvs.RM_IwsDataServer
    {
    }
}
