using System;
using System.Text;

namespace Zaltator.classes
{
    /// <summary>
    /// Codificacao das senhas guardadas no banco (GUSUARIO.SENHA, senha do e-mail): Base64 do texto em UTF-8
    /// </summary>
    public class SRMSCriptografia
    {
        public string EncryptStringConn(string texto)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(texto ?? ""));
        }

        public string DecryptStringConn(string texto)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(texto ?? ""));
        }

        public bool CheckPassword(string guardada, string digitada)
        {
            return guardada == EncryptStringConn(digitada);
        }
    }
}
