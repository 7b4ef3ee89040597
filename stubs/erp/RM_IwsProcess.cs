// Stand-in for the ERP's process web service proxy (Zaltator.wsProcess.RM_IwsProcess): the ERP is not rebuilt;
// its invoicing process (MovFaturamentoProc) is done on the app's own database through the DataServer stand-in.
// The parameters' XML names the movements to invoice (IdMov, CodColigada), the new movement's type (CodTmvDestino) and its date (DataEmissao).
// The new movement is numbered in its type and related to the movements it came from (TMOVRELAC).
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Xml;

namespace Zaltator.wsProcess
{
    public class RM_IwsProcess
    {
        public string Url { get; set; }
        public bool PreAuthenticate { get; set; }
        public ICredentials Credentials { get; set; }

        public string ExecuteWithParams(string processServerName, string xml)
        {
            return ExecuteWithXmlParams(processServerName, xml);
        }

        /// <summary>MovFaturamentoProc: one new movement of the destination type with the items of every movement named; these become invoiced (STATUS F) and its origins (TMOVRELAC). Answers "1", or the error text.</summary>
        public string ExecuteWithXmlParams(string processServerName, string xml)
        {
            var parametros = new XmlDocument();
            parametros.LoadXml(xml);
            var elementos = parametros.GetElementsByTagName("*").Cast<XmlElement>().ToList();
            string codcoligada = elementos.First(e => e.Name.ToUpper() == "CODCOLIGADA").InnerText.Trim();
            string codtmv = elementos.First(e => e.Name.ToUpper() == "CODTMVDESTINO").InnerText.Trim();
            string dataemissao = elementos.FirstOrDefault(e => e.Name.ToUpper() == "DATAEMISSAO")?.InnerText.Trim();
            var idmovs = elementos.Where(e => e.Name.ToUpper() == "IDMOV").Select(e => e.InnerText.Trim()).Distinct().ToList();

            var dataserver = new Zaltator.wstotvs.RM_IwsDataServer();
            var novo = new XmlDocument();
            novo.LoadXml("<MovMovimento></MovMovimento>");
            var sequencia = new Dictionary<string, string>();
            foreach (string idmov in idmovs)
            {
                var origem = new XmlDocument();
                origem.LoadXml(dataserver.ReadRecord("MovMovimentoTBCData", codcoligada + ";" + idmov, ""));
                foreach (XmlElement linha in origem.DocumentElement.ChildNodes.OfType<XmlElement>().ToList())
                {
                    if (linha.Name.StartsWith("TMOV") && novo.DocumentElement[linha.Name] != null) continue;
                    linha["IDMOV"].InnerText = "-1";
                    if (linha.Name == "TMOV") { linha["CODTMV"].InnerText = codtmv; if (linha["NUMEROMOV"] != null) linha["NUMEROMOV"].InnerText = "";
                        if (!string.IsNullOrEmpty(dataemissao)) (linha["DATAEMISSAO"] ?? linha.AppendChild(origem.CreateElement("DATAEMISSAO"))).InnerText = dataemissao; }
                    if (linha["NSEQITMMOV"] != null)
                    {
                        string chave = idmov + ";" + linha["NSEQITMMOV"].InnerText;
                        if (!sequencia.ContainsKey(chave)) sequencia[chave] = (sequencia.Count + 1).ToString();
                        linha["NSEQITMMOV"].InnerText = sequencia[chave];
                    }
                    novo.DocumentElement.AppendChild(novo.ImportNode(linha, true));
                }
            }
            string retorno = dataserver.SaveRecord("MovMovimentoTBCData", novo.OuterXml, "CODCOLIGADA=" + codcoligada + ";CODSISTEMA=T");
            if (retorno.Contains("===")) return retorno;

            using (var conn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString))
            {
                conn.Open();
                foreach (string idmov in idmovs)
                {
                    var cmd = new SqlCommand("UPDATE TMOV SET STATUS='F' WHERE CODCOLIGADA=@CODCOLIGADA AND IDMOV=@IDMOV", conn);
                    cmd.Parameters.AddWithValue("@NOVO", retorno.Split(';')[1]);
                    cmd.Parameters.AddWithValue("@CODCOLIGADA", codcoligada);
                    cmd.Parameters.AddWithValue("@IDMOV", idmov);
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = "INSERT INTO TMOVRELAC (CODCOLORIGEM, IDMOVORIGEM, CODCOLDESTINO, IDMOVDESTINO, RECCREATEDON) VALUES (@CODCOLIGADA, @IDMOV, @CODCOLIGADA, @NOVO, GETDATE())";
                    cmd.ExecuteNonQuery();
                }
            }
            return "1";
        }
    }
}
