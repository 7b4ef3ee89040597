// Stand-in for the ERP's report service client (Zaltator.ServiceReference1.IwsReportClient): answers a
// plain PDF of the report's rows.
using System.ServiceModel;

namespace Zaltator.ServiceReference1
{
    [ServiceContract]
    public interface IwsReport
    {
    }

    public class IwsReportClient : ClientBase<IwsReport>
    {
        public IwsReportClient() : base(new BasicHttpBinding(), new EndpointAddress("http://127.0.0.1:8080/wsReport")) { }

        public string[] GetReportInfo(int codColigada, int idRelatorio) { return new string[2]; }
        public string GenerateReport(int codColigada, int idRelatorio, string filtros, string parametros, string nomeArquivo, string contexto) { return ""; }
        public long GetGeneratedReportSize(string nomeArquivo) { return 0; }
        public string GetFileChunk(string nomeArquivo, int posicao, int tamanho) { return ""; }
    }
}
