/*
 * Data access on the stoneconnection database: a per-coligada counter in GAUTOINC, a login check
 * that also needs a GPERMIS row for the coligada, and helpers for pages that send column/value
 * pairs as JSON. Colunas gives a table's column names. Pares checks every JSON key against that
 * set before writing it into SQL, and binds the values as parameters of the caller's command.
 * Every method but Pares opens and disposes its own connection.
 */
using System;
using System.Configuration;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Web;
using System.Web.Script.Serialization;

namespace Zaltator.classes
{
    public class DAO
    {
        /// <summary>
        /// Proximo valor da chave em GAUTOINC (CODAUTOINC, CODCOLIGADA, CODSISTEMA)
        /// </summary>
        public int NewKey(string codautoinc, string codcoligada, string codsistema)
        {
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString))
            {
                conn.Open();
                // The UPDATE, the INSERT for a missing row and the read share one transaction, and
                // the UPDATE's row lock lasts until Commit, so on an existing row the value read
                // is the one this call wrote; on an exception the connection is disposed without a
                // commit.
                SqlTransaction tran = conn.BeginTransaction();
                SqlCommand cmd = new SqlCommand("UPDATE GAUTOINC SET VALAUTOINC=VALAUTOINC+1 WHERE CODCOLIGADA=@CODCOLIGADA AND CODSISTEMA=@CODSISTEMA AND CODAUTOINC=@CODAUTOINC", conn, tran);
                cmd.Parameters.AddWithValue("@CODCOLIGADA", Convert.ToInt32(codcoligada));
                cmd.Parameters.AddWithValue("@CODSISTEMA", codsistema);
                cmd.Parameters.AddWithValue("@CODAUTOINC", codautoinc);
                // No row updated means there is no counter yet for this coligada, system and name,
                // so it starts at 1: the first key is 1, and the next call gives 2.
                if (cmd.ExecuteNonQuery() == 0)
                {
                    cmd.CommandText = "INSERT INTO GAUTOINC (CODCOLIGADA, CODSISTEMA, CODAUTOINC, VALAUTOINC) VALUES (@CODCOLIGADA, @CODSISTEMA, @CODAUTOINC, 1)";
                    cmd.ExecuteNonQuery();
                }
                cmd.CommandText = "SELECT VALAUTOINC FROM GAUTOINC WHERE CODCOLIGADA=@CODCOLIGADA AND CODSISTEMA=@CODSISTEMA AND CODAUTOINC=@CODAUTOINC";
                int valor = Convert.ToInt32(cmd.ExecuteScalar());
                tran.Commit();
                return valor;
            }
        }

        /// <summary>
        /// Usuario ativo, com senha valida e permissao na coligada
        /// </summary>
        public bool checklogin(string usuario, string senha, string codcoligada)
        {
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString))
            {
                SqlCommand cmd = new SqlCommand("SELECT U.SENHA FROM GUSUARIO U JOIN GPERMIS P ON P.CODUSUARIO=U.CODUSUARIO WHERE U.CODUSUARIO=@CODUSUARIO AND U.STATUS=1 AND P.CODCOLIGADA=@CODCOLIGADA", conn);
                cmd.Parameters.AddWithValue("@CODUSUARIO", usuario);
                cmd.Parameters.AddWithValue("@CODCOLIGADA", Convert.ToInt32(codcoligada));
                conn.Open();
                object guardada = cmd.ExecuteScalar();
                // ExecuteScalar gives null when the user is unknown, inactive or lacks a GPERMIS
                // row for the coligada; only a found SENHA goes, with the typed password, to
                // SRMSCriptografia.CheckPassword.
                return guardada != null && new SRMSCriptografia().CheckPassword(guardada.ToString(), senha);
            }
        }

        /// <summary>
        /// Colunas da tabela (SYSCOLUMNS): os nomes que uma página escolhe são conferidos com elas
        /// </summary>
        public HashSet<string> Colunas(string tabela)
        {
            // Case-insensitive, so a JSON key codordem matches the upper-cased CODORDEM; an
            // unknown table gives an empty set, and Pares then refuses every key.
            HashSet<string> colunas = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString))
            {
                SqlCommand cmd = new SqlCommand("SELECT UPPER(A.NAME) FROM SYSCOLUMNS A, SYSOBJECTS B WHERE A.ID=B.ID AND B.NAME=@TABELA", conn);
                cmd.Parameters.AddWithValue("@TABELA", tabela ?? "");
                conn.Open();
                using (SqlDataReader dr = cmd.ExecuteReader())
                    while (dr.Read()) colunas.Add(dr.GetString(0));
            }
            return colunas;
        }

        /// <summary>
        /// Pares coluna/valor em JSON ({"CODORDEM":"1.01"}) como "CODORDEM=@p0" unidos pelo separador, com os valores
        /// como parâmetros do comando ("@CODCOLIGADA" é a coligada da sessão; numa chave, unida por " AND ", null é "IS NULL");
        /// um nome que não é coluna é recusado
        /// </summary>
        public string Pares(string json, HashSet<string> colunas, string separador, SqlCommand cmd, string prefixo)
        {
            List<string> pares = new List<string>();
            if (!string.IsNullOrEmpty(json))
                foreach (KeyValuePair<string, object> p in new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(json))
                {
                    // Keys are the only page-chosen text written into the SQL, so a key that is
                    // not a column throws, after parameters for earlier keys were already added to
                    // cmd.
                    if (!colunas.Contains(p.Key)) throw new ArgumentException("Campo inválido: " + p.Key);
                    if (p.Value == null && separador == " AND ") { pares.Add(p.Key + " IS NULL"); continue; }
                    // Names follow the parameter count: {"A":"x","B":null} with ", " and prefix s
                    // gives "A=@s0, B=@s1", and a later call with prefix w on the same command
                    // starts at @w2.
                    string nome = "@" + prefixo + cmd.Parameters.Count;
                    cmd.Parameters.AddWithValue(nome, "@CODCOLIGADA".Equals(p.Value) ? HttpContext.Current.Session["codcoligada"] : p.Value ?? DBNull.Value);
                    pares.Add(p.Key + "=" + nome);
                }
            return string.Join(separador, pares);
        }
    }
}
