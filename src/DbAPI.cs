/*
 * Requests an IDMOV value from SofintData.NovaChave for the given codcoligada.
 */
using Sofint.Lib;
using System.Web;

public class DbAPI
{
    public static void insertmov(string codcoligada)
    {
        SofintData dtp = new SofintData();

        var idmov = dtp.NovaChave("IDMOV", "T", codcoligada);
    }
}
