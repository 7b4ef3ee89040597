// Stand-in for the maker's data library Sofint.Lib (SofintData, SofintContext), which is not served here:
// runs its SQL through SqlClient on the connection kept in SofintContext.conexao.
// ":name" placeholders are bound by position, in order of appearance, outside quoted literals.
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace Sofint.Lib
{
    public static class SofintContext
    {
        public static string conexao;
        public static string codcoligada;
        public static string codusuario;
    }

    public class SofintData
    {
        static SqlConnection Abre()
        {
            // conexao is an OLE DB string ("Provider=SQLOLEDB;..."): SqlClient takes it without the provider
            var cs = new SqlConnectionStringBuilder();
            foreach (string parte in (SofintContext.conexao ?? "").Split(';'))
                if (parte.Contains("=") && !parte.Trim().StartsWith("Provider", StringComparison.OrdinalIgnoreCase))
                    cs[parte.Substring(0, parte.IndexOf('=')).Trim()] = parte.Substring(parte.IndexOf('=') + 1).Trim();
            var conn = new SqlConnection(cs.ConnectionString);
            conn.Open();
            return conn;
        }

        static SqlCommand Comando(SqlConnection conn, string sql, object[] args)
        {
            var cmd = new SqlCommand("", conn);
            var texto = new StringBuilder();
            bool aspas = false;
            int n = 0;
            for (int i = 0; i < sql.Length; i++)
            {
                char c = sql[i];
                if (c == '\'') aspas = !aspas;
                if (!aspas && c == ':' && i + 1 < sql.Length && char.IsLetter(sql[i + 1]))
                {
                    while (i + 1 < sql.Length && (char.IsLetterOrDigit(sql[i + 1]) || sql[i + 1] == '_')) i++;
                    texto.Append("@P" + n);
                    cmd.Parameters.AddWithValue("@P" + n, args != null && n < args.Length && args[n] != null ? args[n] : DBNull.Value);
                    n++;
                    continue;
                }
                texto.Append(c);
            }
            cmd.CommandText = texto.ToString();
            return cmd;
        }

        public DataTable QuerySelect(string tabela, string sql, params object[] args)
        {
            using (var conn = Abre())
            {
                var dt = new DataTable(tabela);
                new SqlDataAdapter(Comando(conn, sql, args)).Fill(dt);
                return dt;
            }
        }

        public int queryexec(string sql, params object[] args)
        {
            using (var conn = Abre())
                return Comando(conn, sql, args).ExecuteNonQuery();
        }

        public object queryvalue(object padrao, string sql, params object[] args)
        {
            using (var conn = Abre())
            {
                object valor = Comando(conn, sql, args).ExecuteScalar();
                return valor == null || valor == DBNull.Value ? padrao : valor;
            }
        }

        /// <summary>Next value of GAUTOINC for (code, system, company), as the app's DAO.NewKey</summary>
        public int NovaChave(string codautoinc, string codsistema, string codcoligada)
        {
            return new Zaltator.classes.DAO().NewKey(codautoinc, codcoligada, codsistema);
        }
    }
}
