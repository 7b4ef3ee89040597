/*
 * Holds settings shared across the application and submits financial entries to a remote data
 * server. Utils keeps three static string properties backed by private static fields, so every
 * request in the application domain reads and writes the same values. UtilsWS.GeraLctoFinanc
 * writes its arguments into an XML dataset made of one entry record and its complement record. It
 * sends that dataset through a web service client configured from app settings, and turns the
 * reply or any exception into a string result.
 */
namespace Zaltator
{
  using Zaltator.wstotvs;
  using System;
  using System.Web;                           
  using System.Web.UI;                        
  using System.Web.UI.WebControls;            
  using System.Web.UI.HtmlControls;           
  using System.Data.SqlClient;
  using System.Configuration;
  using System.Net;

  /// <summary>
  /// The class is static and never instantiated, and its state lasts as long as the application
  /// domain.
  /// </summary>
  public static class Utils
  {
    /// <summary>
    /// This is a public static field rather than a constant, so any code can reassign it at run
    /// time.
    /// </summary>
    public static string Versao = "3.2.2.13";

    /// <summary>
    /// These are the backing fields for the properties below, and they stay null until some caller
    /// assigns them.
    /// </summary>
    private static string vfilial;
    private static string vusuario;
    private static string vconexao;

    /// <summary>
    /// A plain pass-through with no checks: a null or empty value is stored and returned unchanged.
    /// The last writer wins across all sessions.
    /// </summary>
    public static string vFilial
    {
      set
      {
        vfilial = value;
      }

      get
      {
        return vfilial;
      }
    }

    /// <summary>
    /// Follows the same pass-through pattern as vFilial, so setting it for one user changes what
    /// every other request reads.
    /// </summary>
    public static string vUsuario
    {
      set
      {
        vusuario = value;
      }

      get
      {
        return vusuario;
      }
    }

    /// <summary>
    /// Follows the same pass-through pattern. The value is only stored here, and nothing in this
    /// class opens a connection with it.
    /// </summary>
    public static string vConexao
    {
      set
      {
        vconexao = value;
      }

      get
      {
        return vconexao;
      }
    }
  }

    /// <summary>
    /// Needs no instance, because its only method is static and keeps no state between calls.
    /// </summary>
    public class UtilsWS
    {

    /// <summary>
    /// Builds the entry XML, saves it through the data server and returns a string. That string is
    /// the reply itself when the reply is longer than 11 characters, 'true' when it is 11
    /// characters or fewer, or the exception message if the call throws. A 5-character reply
    /// therefore yields 'true', while a 40-character reply is passed back as it is, so callers
    /// compare the result with 'true'.
    /// </summary>
    public static string GeraLctoFinanc(decimal valor, string data, string codcxca, string vencimento, string historico, string moeda, string documento, string pagrec, string codfilial, string codcfo,string codcolcfo,string codccusto,string codcoligada,string codusuario,string codtdo,string idcontrato,bool baixarlcto = false )
    {
            // codcoligada goes into the Context block, the FLAN record, the FLANCOMPL record and
            // the SaveRecord context string, so all four always agree. FLANCOMPL repeats the IDLAN
            // of FLAN and carries idcontrato as IDCNTCAMBIO. Only historico and documento pass
            // through SecurityElement.Escape, which turns markup characters into entities. The
            // other arguments, including both dates, are inserted exactly as given. valor is
            // printed in the current culture and any comma becomes a dot, so 1234,56 is sent as
            // 1234.56.
            string xml = "<NewDataSet><FLAN>" +
                                             "\r\n       <Context>" +
                                             "\r\n                <CodColigada>" + codcoligada + "</CodColigada>" +
                                             "\r\n                <CodUsuario>" + codusuario + "</CodUsuario>" +
                                             "\r\n                <CodSistema>F</CodSistema>\r\n                </Context>" +
                                             "\r\n         <IDLAN>-1</IDLAN>" +
                                             "\r\n         <CODCOLIGADA>"+ codcoligada + "</CODCOLIGADA>" +
                                             "\r\n         <STATUSLAN>0</STATUSLAN>" +
                                             "\r\n         <CODAPLICACAO>F</CODAPLICACAO>" +
                                             "\r\n         <USUARIO>"+ codusuario + "</USUARIO>" +
                                             "\r\n         <DATAEMISSAO>" + data + "</DATAEMISSAO>" +
                                             "\r\n         <DATAVENCIMENTO>" + vencimento + "</DATAVENCIMENTO>" +
                                             "\r\n         <CODMOEVALORORIGINAL>" + moeda + "</CODMOEVALORORIGINAL>" +
                                             "\r\n         <HISTORICO>" + System.Security.SecurityElement.Escape(historico) + "</HISTORICO>" +
                                             "\r\n         <CLASSIFICACAO>0</CLASSIFICACAO>" +
                                             "\r\n         <PAGREC>" + pagrec + "</PAGREC>" +
                                             "\r\n         <CODTDO>"+ codtdo + "</CODTDO>" +
                                             "\r\n         <CODCCUSTO>"+ codccusto + "</CODCCUSTO>" +
                                             "\r\n         <CODFILIAL>"+ codfilial + "</CODFILIAL>" +
                                             "\r\n         <NUMERODOCUMENTO>" + System.Security.SecurityElement.Escape(documento) + "</NUMERODOCUMENTO>" +
                                             "\r\n         <VALORORIGINAL>" + valor.ToString().Replace(",",".") + "</VALORORIGINAL>" +
                                             "\r\n         <VALORBAIXADO>0.0000</VALORBAIXADO>" +
                                             "\r\n         <VALORCAP>0.0000</VALORCAP>" +
                                             "\r\n         <VALORJUROS>0.0000</VALORJUROS>" +
                                             "\r\n         <VALORDESCONTO>0.0000</VALORDESCONTO>" +
                                             "\r\n          <VALORCHEQUE>0.0000</VALORCHEQUE>" +
                                             "\r\n          <VALOROP1>0.0000</VALOROP1>" +
                                             "\r\n          <VALOROP2>0.0000</VALOROP2>" +
                                             "\r\n          <VALOROP3>0.0000</VALOROP3>" +
                                             "\r\n          <VALORMULTA>0.0000</VALORMULTA>" +
                                             "\r\n          <VALORAUXILIAR>1.0000</VALORAUXILIAR>" +
                                             "\r\n          <VALORBASEIRRF>100.0000</VALORBASEIRRF>" +
                                             "\r\n          <VALORIRRF>0.0000</VALORIRRF>" +
                                             "\r\n          <VALORREPASSE>0.0000</VALORREPASSE>" +
                                             "\r\n          <VALORVENCIMENTOANTECIP>0.0000</VALORVENCIMENTOANTECIP>" +
                                             "\r\n          <VALORNOTACREDITO>0.0000</VALORNOTACREDITO>" +
                                             "\r\n          <VALORADIANTAMENTO>0.0000</VALORADIANTAMENTO>" +
                                             "\r\n          <VALORDEVOLUCAO>0.0000</VALORDEVOLUCAO>" +
                                             "\r\n          <JUROSDIA>0.0000</JUROSDIA>" +
                                             "\r\n          <CAPMENSAL>0.0000</CAPMENSAL>" +
                                             "\r\n          <TAXASVENDOR>0.0000</TAXASVENDOR>" +
                                             "\r\n          <COTACAOINCLUSAO>0</COTACAOINCLUSAO>" +
                                             "\r\n          <LIBAUTORIZADA>0</LIBAUTORIZADA>" +
                                             "\r\n          <STATUSEXPORTACAO>0</STATUSEXPORTACAO>" +
                                             "\r\n          <NUMLOTECONTABIL>0</NUMLOTECONTABIL>" +
                                             "\r\n          <STATUSEXTRATO>0</STATUSEXTRATO>" +
                                             "\r\n          <CNABACEITE>0</CNABACEITE>" +
                                             "\r\n          <CNABSTATUS>0</CNABSTATUS>" +
                                             "\r\n          <REEMBOLSAVEL>0</REEMBOLSAVEL>" +
                                             "\r\n           <BAIXAAUTORIZADA>1</BAIXAAUTORIZADA>" +
                                             "\r\n          <JAIMPRIMIU>0</JAIMPRIMIU>" +
                                             "\r\n          <NUMBLOQUEIOS>0</NUMBLOQUEIOS>" +
                                             "\r\n          <COTACAOBAIXA>0</COTACAOBAIXA>" +
                                             "\r\n          <CARENCIAJUROS>0</CARENCIAJUROS>" +
                                             "\r\n          <MULTADIA>0.0000</MULTADIA>" +
                                             "\r\n          <DESCONTADO>0</DESCONTADO>" +
                                             "\r\n           <VALORINSS>0.0000</VALORINSS>" +
                                             "\r\n           <VALORDEDUCAO>0.0000</VALORDEDUCAO>" +
                                             "\r\n           <APLICFORMULA>F</APLICFORMULA>" +
                                             "\r\n           <INSSEMOUTRAEMPRESA>0.0000</INSSEMOUTRAEMPRESA>" +
                                             "\r\n           <PERCENTBASEINSS>100.0000</PERCENTBASEINSS>" +
                                             "\r\n           <OCAUTONOMO>0</OCAUTONOMO>" +
                                             "\r\n          <TIPOJUROSDIA>0</TIPOJUROSDIA>" +
                                             "\r\n          <JUROSVENDOR>0.0000</JUROSVENDOR> \r\n         <CODCFO>" + codcfo + "</CODCFO> "+
                                             "\r\n         <SERIEDOCUMENTO>ZCC  seriedoc </SERIEDOCUMENTO> \r\n          <CODCOLCFO>"+ codcolcfo + "</CODCOLCFO>" +
                                             "\r\n         <TIPOCONTABILLAN>2</TIPOCONTABILLAN>" +
                                             "\r\n         <NFOUDUP>0</NFOUDUP>" +
                                             "\r\n         <COTACAOINCLUSAO>0</COTACAOINCLUSAO>" +
                                             "\r\n          <VALORDEDUCAODEPENDENTES>0.0000</VALORDEDUCAODEPENDENTES>" +
                                             "\r\n          <VRPERDAFINANCEIRA>0.0000</VRPERDAFINANCEIRA>" +
                                             "\r\n          <MODELOCONTABILIZACAO>0</MODELOCONTABILIZACAO>" +
                                             "\r\n          <MODELOCONTABILIZACAOBAIXA>0</MODELOCONTABILIZACAOBAIXA>" +
                                             "\r\n          <VALOROP1BX>0.0000</VALOROP1BX>" +
                                             "\r\n          <VALOROP2BX>0.0000</VALOROP2BX>" +
                                             "\r\n          <VALOROP3BX>0.0000</VALOROP3BX>" +
                                             "\r\n          <VALOROP4BX>0.0000</VALOROP4BX>" +
                                             "\r\n          <VALOROP5BX>0.0000</VALOROP5BX>" +
                                             "\r\n          <VALOROP6BX>0.0000</VALOROP6BX>" +
                                             "\r\n          <VALOROP7BX>0.0000</VALOROP7BX>" +
                                             "\r\n          <VALOROP8BX>0.0000</VALOROP8BX>" +
                                             "\r\n          <STATUSORCAMENTO>0</STATUSORCAMENTO>" +
                                             "\r\n          <BAIXAPENDENTE>0</BAIXAPENDENTE>" +
                                             "\r\n          <CODCOLTOMADOR>0</CODCOLTOMADOR>" +
                                             "\r\n          <VALORDESCONTOACORDO>0.0000</VALORDESCONTOACORDO>" +
                                             "\r\n          <VALORJUROSACORDO>0.0000</VALORJUROSACORDO>" +
                                             "\r\n          <VALORACRESCIMOACORDO>0.0000</VALORACRESCIMOACORDO>" +
                                             "\r\n          <VALORDEDUCAOVARIAVEL>0.0000</VALORDEDUCAOVARIAVEL>" +
                                             "\r\n           <IDHISTORICO>-1</IDHISTORICO>" +
                                             "\r\n            <PreencherRatCCusto>true</PreencherRatCCusto>" +
                                             "\r\n            <PreencherRatDepto>true</PreencherRatDepto>" +
                                             "\r\n                 <lanAutoriza>CliForLanAtraso,CliForLimiteCredito</lanAutoriza>" +
                                             "\r\n                 </FLAN>" +

                                             "\r\n                 <FLANCOMPL>" +
                                             "\r\n                 <IDLAN>-1</IDLAN>" +
                                             "\r\n                 <CODCOLIGADA>"+ codcoligada + "</CODCOLIGADA>" +
                                             "\r\n                 <IDCNTCAMBIO>"+idcontrato+"</IDCNTCAMBIO>" +

                                             

                                             "\r\n                 </FLANCOMPL>" +

                                             "\r\n               </NewDataSet>";

      

        // A new client is created on every call. Its endpoint is the urlwstotvs app setting
        // followed by the fixed service path, so a base address ending in '/' produces a doubled
        // slash.
        Zaltator.wstotvs.RM_IwsDataServer wsSIG = new Zaltator.wstotvs.RM_IwsDataServer();
        wsSIG.Url = ConfigurationManager.AppSettings["urlwstotvs"] + "/wsDataServer/IwsDataServer";
        wsSIG.PreAuthenticate = true;
        // The user name and password come from the userwstotvs and senhawstotvs app settings, and
        // a missing setting yields a null value.
        wsSIG.Credentials = new NetworkCredential(ConfigurationManager.AppSettings["userwstotvs"], ConfigurationManager.AppSettings["senhawstotvs"]);

        try
        {

            // The context string repeats codcoligada and codusuario with system code F, matching
            // the Context block inside the XML.
            object rec = wsSIG.SaveRecord("FinLanDataTBC", xml, "CODCOLIGADA=" + codcoligada + ";CODSISTEMA=F;CODUSUARIO=" + codusuario);

            // An 11-character reply counts as success and becomes 'true', while a 12-character
            // reply is returned unchanged. A null reply makes ToString throw, which is caught
            // below.
            if (rec.ToString().Length > 11)
            {
                return rec.ToString();
            }
            else
            {
                return "true";
            }

        }
        catch (Exception ex)
        {

            // Every failure, whether connection, authentication, service fault or null reply,
            // reaches the caller only as the exception's message text.
            return ex.Message;

        }



    }


    }

}
