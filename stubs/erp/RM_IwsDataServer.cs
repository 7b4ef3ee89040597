// Stand-in for the ERP's DataServer web service proxy (Zaltator.wstotvs.RM_IwsDataServer): the ERP is a
// whole host program and is not rebuilt; this class does the DataServer's work on the app's own database.
// A record is the XML of the dataserver's root element (MovMovimento for MovMovimentoTBCData) holding one
// element per table row (TMOV, TITMMOV, ...), each holding one element per column.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;

namespace Zaltator.wstotvs
{
    public class RM_IwsDataServer
    {
        /// <summary>
        /// Url and PreAuthenticate are plain properties that nothing in this stub reads. In the
        /// SOAP proxy, which derives from SoapHttpClientProtocol, each call is posted to Url.
        /// </summary>
        public string Url { get; set; }
        public bool PreAuthenticate { get; set; }
        /// <summary>
        /// In this stub, Credentials are not used to authenticate anything. Only the user name is
        /// read, and only when Credentials is a NetworkCredential, to fill TMOV.USUARIOCRIACAO in
        /// SaveRecord. A SOAP proxy sends its Credentials with each HTTP request.
        /// </summary>
        public ICredentials Credentials { get; set; }

        // dataserver -> root element, key column, tables of the record
        static readonly Dictionary<string, string[]> DataServers = new Dictionary<string, string[]>
        {
            { "MovMovimentoTBCData", new[] { "MovMovimento", "IDMOV", "TMOV", "TMOVCOMPL", "TITMMOV", "TITMMOVCOMPL", "TITMLOTEPRD" } },
            { "FinLanDataTBC", new[] { "FinLAN", "IDLAN", "FLAN" } },
        };

        static SqlConnection Conexao()
        {
            var conn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            conn.Open();
            return conn;
        }

        static string Valor(string contexto, string nome)
        {
            foreach (string parte in contexto.Split(';'))
                if (parte.Split('=')[0].Trim().Equals(nome, StringComparison.OrdinalIgnoreCase))
                    return parte.Substring(parte.IndexOf('=') + 1).Trim();
            return null;
        }

        static string Erro(Exception e)
        {
            return e.Message + "\r\n==================================\r\n" + e;
        }

        public string GetSchema(string dataServerName, string contexto)
        {
            string raiz = DataServers[dataServerName][0];
            return "<" + raiz + "></" + raiz + ">";
        }

        public string SaveRecord(string dataServerName, string xml, string contexto)
        {
            string[] ds = DataServers[dataServerName];
            string codcoligada = Valor(contexto, "CODCOLIGADA");
            var doc = new XmlDocument();
            try
            {
                doc.LoadXml(xml);
                var chaves = new Dictionary<string, string>();
                using (var conn = Conexao())
                {
                    SqlTransaction tran = conn.BeginTransaction();
                    foreach (XmlElement linha in doc.DocumentElement.ChildNodes.OfType<XmlElement>())
                    {
                        if (linha.Name == "Context") continue;
                        var colunas = Colunas(conn, tran, linha.Name);
                        if (colunas.Count == 0) continue; // o ERP ignora os elementos que não são tabelas suas
                        var campos = linha.ChildNodes.OfType<XmlElement>().Where(c => colunas.Contains(c.Name.ToUpper())).ToList();
                        foreach (XmlElement c in campos.Where(c => c.InnerText.Trim() == "-1" && c.Name.ToUpper().StartsWith("ID")))
                        {
                            if (!chaves.ContainsKey(c.Name.ToUpper()))
                                chaves[c.Name.ToUpper()] = new Zaltator.classes.DAO().NewKey(c.Name.ToUpper(), codcoligada, Valor(contexto, "CODSISTEMA") ?? "T").ToString();
                            c.InnerText = chaves[c.Name.ToUpper()];
                        }
                        if (linha.Name == ds[2])
                        {
                            // a record saved again with its key replaces the rows it had
                            string id = campos.First(c => c.Name.ToUpper() == ds[1]).InnerText;
                            if (ds[0] == "MovMovimento" && Tipo(conn, tran, codcoligada, id) == "S") Saldo(conn, tran, codcoligada, id, 1);
                            foreach (string tabela in ds.Skip(2).Where(t => Colunas(conn, tran, t).Count > 0))
                                Executa(conn, tran, "DELETE FROM " + tabela + " WHERE CODCOLIGADA=@P0 AND " + ds[1] + "=@P1", codcoligada, id);
                            chaves[ds[1]] = id;
                        }
                        if (linha.Name == "TMOV")
                        {
                            // the ERP numbers the movement within its type and company and records when and by whom it was made
                            Preenche(linha, "NUMEROMOV", () => (Numeros(conn, tran, codcoligada, linha["CODTMV"]?.InnerText ?? "").DefaultIfEmpty(0).Max() + 1).ToString("000000"));
                            Preenche(linha, "HORARIOEMISSAO", () => DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"));
                            Preenche(linha, "USUARIOCRIACAO", () => (Credentials as NetworkCredential)?.UserName);
                            campos = linha.ChildNodes.OfType<XmlElement>().Where(c => colunas.Contains(c.Name.ToUpper())).ToList();
                        }
                        var cmd = new SqlCommand("INSERT INTO " + linha.Name + " (" + string.Join(",", campos.Select(c => c.Name)) + ") VALUES (" +
                            string.Join(",", campos.Select((c, i) => "@P" + i)) + ")", conn, tran);
                        for (int i = 0; i < campos.Count; i++)
                            cmd.Parameters.AddWithValue("@P" + i, campos[i].IsEmpty || campos[i].InnerText == "" ? (object)DBNull.Value : campos[i].InnerText);
                        cmd.ExecuteNonQuery();
                    }
                    // the ERP costs a production entry: the cost of the order's materials (KATVORDEMMP.CUSTOMP) over the quantity
                    // the order produced, on the movement's items and on the lots that entered
                    object ordem = ds[0] != "MovMovimento" ? null : new SqlCommand("SELECT TOP 1 CODORDEM FROM KMOVESTOQUE WHERE CODCOLIGADA=@P0 AND IDMOV=@P1 AND QTDE<0", conn, tran)
                        { Parameters = { new SqlParameter("@P0", codcoligada), new SqlParameter("@P1", chaves[ds[1]]) } }.ExecuteScalar();
                    if (ordem != null)
                    {
                        Executa(conn, tran, "UPDATE TITMMOV SET PRECOUNITARIO=ROUND((SELECT SUM(QUANTIDADE*CUSTOMP) FROM KATVORDEMMP WHERE CODCOLIGADA=@P0 AND CODORDEM=@P2)/" +
                            "(SELECT -SUM(QTDE) FROM KMOVESTOQUE WHERE CODCOLIGADA=@P0 AND CODORDEM=@P2 AND QTDE<0),4) WHERE CODCOLIGADA=@P0 AND IDMOV=@P1", codcoligada, chaves[ds[1]], ordem);
                        Executa(conn, tran, "UPDATE TITMMOV SET VALORTOTALITEM=ROUND(PRECOUNITARIO*QUANTIDADE,2) WHERE CODCOLIGADA=@P0 AND IDMOV=@P1", codcoligada, chaves[ds[1]]);
                        Executa(conn, tran, "UPDATE ZLOTEPRDCOMPL SET CUSTOPRODUCAO=(SELECT MAX(PRECOUNITARIO) FROM TITMMOV WHERE CODCOLIGADA=@P0 AND IDMOV=@P1) " +
                            "WHERE CODCOLIGADA=@P0 AND IDLOTE IN (SELECT IDLOTE FROM TITMLOTEPRD WHERE CODCOLIGADA=@P0 AND IDMOV=@P1)", codcoligada, chaves[ds[1]]);
                    }
                    if (ds[0] == "MovMovimento")
                    {
                        // the ERP keeps the lots' stock by branch and location: an entry (type 1.x) puts into stock the lots that have none yet,
                        // an exit takes out what it moves
                        if (Tipo(conn, tran, codcoligada, chaves[ds[1]]) == "S") Saldo(conn, tran, codcoligada, chaves[ds[1]], -1);
                        Executa(conn, tran, "INSERT INTO TLOTEPRDLOC (CODCOLIGADA, IDLOTE, IDPRD, CODFILIAL, CODLOC, SALDOFISICO2, SALDOFISICO10) " +
                            "SELECT L.CODCOLIGADA, L.IDLOTE, I.IDPRD, M.CODFILIAL, M.CODLOC, L.QUANTIDADE2, L.QUANTIDADE2 FROM TITMLOTEPRD L " +
                            "JOIN TITMMOV I ON I.CODCOLIGADA=L.CODCOLIGADA AND I.IDMOV=L.IDMOV AND I.NSEQITMMOV=L.NSEQITMMOV " +
                            "JOIN TMOV M ON M.CODCOLIGADA=L.CODCOLIGADA AND M.IDMOV=L.IDMOV AND M.CODTMV LIKE '1%' WHERE L.CODCOLIGADA=@P0 AND L.IDMOV=@P1 " +
                            "AND NOT EXISTS (SELECT 1 FROM TLOTEPRDLOC S WHERE S.CODCOLIGADA=L.CODCOLIGADA AND S.IDLOTE=L.IDLOTE)", codcoligada, chaves[ds[1]]);
                    }
                    tran.Commit();
                }
                return codcoligada + ";" + chaves[ds[1]];
            }
            catch (Exception e)
            {
                return Erro(e);
            }
        }

        public string ReadRecord(string dataServerName, string chave, string contexto)
        {
            string[] ds = DataServers[dataServerName];
            string[] partes = chave.Split(';');
            var xml = new StringBuilder("<" + ds[0] + ">");
            using (var conn = Conexao())
            {
                foreach (string tabela in ds.Skip(2))
                {
                    if (Colunas(conn, null, tabela).Count == 0) continue;
                    var cmd = new SqlCommand("SELECT * FROM " + tabela + " WHERE CODCOLIGADA=@P0 AND " + ds[1] + "=@P1", conn);
                    cmd.Parameters.AddWithValue("@P0", partes[0]);
                    cmd.Parameters.AddWithValue("@P1", partes[1]);
                    var dt = new DataTable();
                    dt.Load(cmd.ExecuteReader());
                    foreach (DataRow r in dt.Rows)
                    {
                        xml.Append("<" + tabela + ">");
                        foreach (DataColumn c in dt.Columns)
                            if (r[c] != DBNull.Value)
                                xml.Append("<" + c.ColumnName + ">" + System.Security.SecurityElement.Escape(
                                    r[c] is DateTime d ? d.ToString("yyyy-MM-ddTHH:mm:ss") : Convert.ToString(r[c], System.Globalization.CultureInfo.InvariantCulture)) + "</" + c.ColumnName + ">");
                        xml.Append("</" + tabela + ">");
                    }
                }
            }
            return xml.Append("</" + ds[0] + ">").ToString();
        }

        public string DeleteRecord(string dataServerName, string xml, string contexto)
        {
            string[] ds = DataServers[dataServerName];
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            var principal = doc.DocumentElement[ds[2]];
            return DeleteRecordByKey(dataServerName, principal["CODCOLIGADA"].InnerText + ";" + principal[ds[1]].InnerText, contexto);
        }

        public string DeleteRecordByKey(string dataServerName, string chave, string contexto)
        {
            string[] ds = DataServers[dataServerName];
            string[] partes = chave.Split(';');
            try
            {
                using (var conn = Conexao())
                {
                    SqlTransaction tran = conn.BeginTransaction();
                    // a deleted movement gives back what it took out of stock, or takes out what it put in
                    if (ds[0] == "MovMovimento")
                    {
                        string tipo = Tipo(conn, tran, partes[0], partes[1]);
                        if (tipo != null) Saldo(conn, tran, partes[0], partes[1], tipo == "S" ? 1 : -1, tipo == "E");
                    }
                    foreach (string tabela in ds.Skip(2).Reverse())
                        if (Colunas(conn, tran, tabela).Count > 0)
                            Executa(conn, tran, "DELETE FROM " + tabela + " WHERE CODCOLIGADA=@P0 AND " + ds[1] + "=@P1", partes[0], partes[1]);
                    tran.Commit();
                }
                return "Registro excluído com sucesso";
            }
            catch (Exception e)
            {
                return Erro(e);
            }
        }

        // the numbers given to the movements of a type in a company (numbers typed outside the numbering don't count)
        static IEnumerable<int> Numeros(SqlConnection conn, SqlTransaction tran, string codcoligada, string codtmv)
        {
            var cmd = new SqlCommand("SELECT NUMEROMOV FROM TMOV WHERE CODCOLIGADA=@P0 AND CODTMV=@P1", conn, tran);
            cmd.Parameters.AddWithValue("@P0", codcoligada);
            cmd.Parameters.AddWithValue("@P1", codtmv);
            var numeros = new List<int>();
            using (var r = cmd.ExecuteReader())
                while (r.Read()) if (int.TryParse(Convert.ToString(r[0]), out int n)) numeros.Add(n);
            return numeros;
        }

        // how a movement moves stock: "E" an entry (type 1.x), "S" an exit (type 2.x that is not an order, i.e. whose type
        // the invoicing doesn't turn into another, TTMV.CODTMVPED), null none
        static string Tipo(SqlConnection conn, SqlTransaction tran, string codcoligada, string idmov)
        {
            var cmd = new SqlCommand("SELECT M.CODTMV, T.CODTMVPED FROM TMOV M LEFT JOIN TTMV T ON T.CODCOLIGADA=M.CODCOLIGADA AND T.CODTMV=M.CODTMV " +
                "WHERE M.CODCOLIGADA=@P0 AND M.IDMOV=@P1", conn, tran);
            cmd.Parameters.AddWithValue("@P0", codcoligada);
            cmd.Parameters.AddWithValue("@P1", idmov);
            using (var r = cmd.ExecuteReader())
            {
                if (!r.Read()) return null;
                string codtmv = Convert.ToString(r[0]);
                return codtmv.StartsWith("1") ? "E" : codtmv.StartsWith("2") && r.IsDBNull(1) ? "S" : null;
            }
        }

        // adds (sinal 1) or takes out (sinal -1) each lot's quantity in the movement to or from its balance at the movement's
        // branch; an entry taken back leaves alone the lots that another entry holds, as it put nothing in for them
        static void Saldo(SqlConnection conn, SqlTransaction tran, string codcoligada, string idmov, int sinal, bool entrada = false)
        {
            string quantidade = "(SELECT SUM(L.QUANTIDADE2) FROM TITMLOTEPRD L WHERE L.CODCOLIGADA=TLOTEPRDLOC.CODCOLIGADA AND L.IDMOV=@P1 AND L.IDLOTE=TLOTEPRDLOC.IDLOTE)";
            Executa(conn, tran, "UPDATE TLOTEPRDLOC SET SALDOFISICO2=SALDOFISICO2+@P2*" + quantidade + ", SALDOFISICO10=SALDOFISICO10+@P2*" + quantidade +
                " WHERE CODCOLIGADA=@P0 AND CODFILIAL=(SELECT CODFILIAL FROM TMOV WHERE CODCOLIGADA=@P0 AND IDMOV=@P1)" +
                " AND IDLOTE IN (SELECT IDLOTE FROM TITMLOTEPRD WHERE CODCOLIGADA=@P0 AND IDMOV=@P1)" + (!entrada ? "" :
                " AND NOT EXISTS (SELECT 1 FROM TITMLOTEPRD O JOIN TMOV M ON M.CODCOLIGADA=O.CODCOLIGADA AND M.IDMOV=O.IDMOV " +
                "WHERE O.CODCOLIGADA=@P0 AND O.IDLOTE=TLOTEPRDLOC.IDLOTE AND O.IDMOV<>@P1 AND M.CODTMV LIKE '1%')"), codcoligada, idmov, sinal);
        }

        static void Preenche(XmlElement linha, string coluna, Func<string> valor)
        {
            XmlElement c = linha[coluna] ?? (XmlElement)linha.AppendChild(linha.OwnerDocument.CreateElement(coluna));
            if (c.InnerText.Trim() == "") c.InnerText = valor();
        }

        static HashSet<string> Colunas(SqlConnection conn, SqlTransaction tran, string tabela)
        {
            var cmd = new SqlCommand("SELECT UPPER(C.NAME) FROM SYSCOLUMNS C JOIN SYSOBJECTS O ON O.ID=C.ID WHERE O.NAME=@P0", conn, tran);
            cmd.Parameters.AddWithValue("@P0", tabela);
            var colunas = new HashSet<string>();
            using (var r = cmd.ExecuteReader())
                while (r.Read()) colunas.Add(r.GetString(0));
            return colunas;
        }

        static void Executa(SqlConnection conn, SqlTransaction tran, string sql, params object[] valores)
        {
            var cmd = new SqlCommand(sql, conn, tran);
            for (int i = 0; i < valores.Length; i++) cmd.Parameters.AddWithValue("@P" + i, valores[i]);
            cmd.ExecuteNonQuery();
        }
    }
}

namespace Zaltator.wsTotvs_2
{
    // Second proxy of the same ERP service, as the app names it
    public class RM_IwsDataServer : Zaltator.wstotvs.RM_IwsDataServer
    {
    }
}
