// Stand-in for the ERP's report service client (Zaltator.ServiceReference1.IwsReportClient): the ERP's report
// server is not rebuilt. A report is a row of RPTREPORT whose SENTENCA (SQL with @PAR1..@PAR4) gives its rows;
// GenerateReport answers a plain PDF listing those rows, handed back in base64 chunks.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Xml;

namespace Zaltator.ServiceReference1
{
    [ServiceContract]
    public interface IwsReport
    {
        [OperationContract] string[] GetReportInfo(int codColigada, int idRelatorio);
        [OperationContract] string GenerateReport(int codColigada, int idRelatorio, string filtros, string parametros, string nomeArquivo, string contexto);
        [OperationContract] long GetGeneratedReportSize(string nomeArquivo);
        [OperationContract] string GetFileChunk(string nomeArquivo, int posicao, int tamanho);
    }

    /// <summary>
    /// Every operation here runs in this process, on the database and a temp folder, and the
    /// ClientBase channel is never used, unlike a generated client, whose methods send each call to
    /// the service.
    /// </summary>
    public class IwsReportClient : ClientBase<IwsReport>, IwsReport
    {
        /// <summary>
        /// A fixed endpoint is given and no client configuration is read, unlike a generated
        /// client's parameterless constructor, which takes its endpoint from the configuration
        /// file.
        /// </summary>
        public IwsReportClient() : base(new BasicHttpBinding(), new EndpointAddress("http://127.0.0.1:8080/wsReport")) { }

        static string Pasta { get { return Path.Combine(Path.GetTempPath(), "zaltator-reports"); } }

        /// <summary>The report's filters and its parameters' XML, in which the caller puts the values of @par1..@par4</summary>
        public string[] GetReportInfo(int codColigada, int idRelatorio)
        {
            return new[] { "", "<PARAMETROS><PAR1>@par1</PAR1><PAR2>@par2</PAR2><PAR3>@par3</PAR3><PAR4>@par4</PAR4></PARAMETROS>" };
        }

        public string GenerateReport(int codColigada, int idRelatorio, string filtros, string parametros, string nomeArquivo, string contexto)
        {
            var valores = new XmlDocument();
            valores.LoadXml(parametros);
            var linhas = new List<string>();
            using (var conn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString))
            {
                conn.Open();
                var cmd = new SqlCommand("SELECT DESCRICAO, SENTENCA FROM RPTREPORT WHERE CODCOLIGADA=@CODCOLIGADA AND ID=@ID", conn);
                cmd.Parameters.AddWithValue("@CODCOLIGADA", codColigada);
                cmd.Parameters.AddWithValue("@ID", idRelatorio);
                var relatorio = new DataTable();
                relatorio.Load(cmd.ExecuteReader());
                if (relatorio.Rows.Count == 0) throw new FaultException("Relatório " + idRelatorio + " não encontrado na coligada " + codColigada);
                linhas.Add(relatorio.Rows[0]["DESCRICAO"].ToString());
                var consulta = new SqlCommand(relatorio.Rows[0]["SENTENCA"].ToString(), conn);
                foreach (XmlElement par in valores.DocumentElement.ChildNodes.OfType<XmlElement>())
                    if (consulta.CommandText.IndexOf("@" + par.Name, StringComparison.OrdinalIgnoreCase) >= 0)
                        consulta.Parameters.AddWithValue("@" + par.Name, par.InnerText);
                var dados = new DataTable();
                dados.Load(consulta.ExecuteReader());
                linhas.Add(string.Join(" | ", dados.Columns.Cast<DataColumn>().Select(c => c.ColumnName)));
                foreach (DataRow r in dados.Rows) linhas.Add(string.Join(" | ", r.ItemArray.Select(v => Convert.ToString(v))));
            }
            Directory.CreateDirectory(Pasta);
            string arquivo = Guid.NewGuid().ToString("N") + "_" + Path.GetFileName(nomeArquivo);
            File.WriteAllText(Path.Combine(Pasta, arquivo), Convert.ToBase64String(Pdf(linhas)));
            return arquivo;
        }

        // Sizes and positions count the characters of the file's base64 text, so the chunks join into one base64 text
        public long GetGeneratedReportSize(string nomeArquivo)
        {
            return File.ReadAllText(Path.Combine(Pasta, Path.GetFileName(nomeArquivo))).Length;
        }

        public string GetFileChunk(string nomeArquivo, int posicao, int tamanho)
        {
            return File.ReadAllText(Path.Combine(Pasta, Path.GetFileName(nomeArquivo))).Substring(posicao, tamanho);
        }

        /// <summary>A plain PDF: the lines in Courier, 60 a page</summary>
        static byte[] Pdf(List<string> linhas)
        {
            var paginas = new List<string>();
            for (int i = 0; i < Math.Max(1, linhas.Count); i += 60)
            {
                var texto = new StringBuilder("BT /F1 9 Tf 30 810 Td 12 TL");
                foreach (string l in linhas.Skip(i).Take(60))
                    texto.Append(" (" + l.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ") '");
                paginas.Add(texto.Append(" ET").ToString());
            }
            var objetos = new List<string> { "<< /Type /Catalog /Pages 2 0 R >>", "", "<< /Type /Font /Subtype /Type1 /BaseFont /Courier /Encoding /WinAnsiEncoding >>" };
            var kids = new List<string>();
            foreach (string conteudo in paginas)
            {
                objetos.Add("<< /Length " + Encoding.GetEncoding(1252).GetByteCount(conteudo) + " >>\nstream\n" + conteudo + "\nendstream");
                objetos.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents " + objetos.Count + " 0 R >>");
                kids.Add(objetos.Count + " 0 R");
            }
            objetos[1] = "<< /Type /Pages /Kids [" + string.Join(" ", kids) + "] /Count " + kids.Count + " >>";
            var pdf = new StringBuilder("%PDF-1.4\n");
            var posicoes = new List<int>();
            var enc = Encoding.GetEncoding(1252);
            for (int i = 0; i < objetos.Count; i++)
            {
                posicoes.Add(enc.GetByteCount(pdf.ToString()));
                pdf.Append((i + 1) + " 0 obj\n" + objetos[i] + "\nendobj\n");
            }
            int xref = enc.GetByteCount(pdf.ToString());
            pdf.Append("xref\n0 " + (objetos.Count + 1) + "\n0000000000 65535 f \n");
            foreach (int p in posicoes) pdf.Append(p.ToString("D10") + " 00000 n \n");
            pdf.Append("trailer\n<< /Size " + (objetos.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            return enc.GetBytes(pdf.ToString());
        }
    }
}
