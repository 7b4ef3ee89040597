using System;
using System.Configuration;
using System.Data.SqlClient;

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
                SqlTransaction tran = conn.BeginTransaction();
                SqlCommand cmd = new SqlCommand("UPDATE GAUTOINC SET VALAUTOINC=VALAUTOINC+1 WHERE CODCOLIGADA=@CODCOLIGADA AND CODSISTEMA=@CODSISTEMA AND CODAUTOINC=@CODAUTOINC", conn, tran);
                cmd.Parameters.AddWithValue("@CODCOLIGADA", Convert.ToInt32(codcoligada));
                cmd.Parameters.AddWithValue("@CODSISTEMA", codsistema);
                cmd.Parameters.AddWithValue("@CODAUTOINC", codautoinc);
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
                return guardada != null && new SRMSCriptografia().CheckPassword(guardada.ToString(), senha);
            }
        }
    }
}
