/*
 * Exposes SOAP operations that the stone-production screens and the Android app call to record
 * blocks, slabs, strips, easels, orders, loads and permissions in SQL Server, and to create,
 * finish, invoice or delete ERP stock movements through the wstotvs, wsProcess and wsTotvs_2
 * proxies. Each operation opens its own connection from the "stoneconnection" string, builds its
 * SQL, and reports the outcome as a string: the literal "true" (or an id) on success, otherwise an
 * error text, so callers must compare against "true" rather than catch faults. Most operations
 * read Session["user"], Session["codcoligada"] and Session["codfilial"], so the session must be
 * filled before they are called. Lot edits take before and after snapshots into named DataSet
 * tables that GeraLog turns into per-field ZLOGLOTEPRD rows. ERP movements always follow one
 * pattern: fetch the MovMovimentoTBCData schema, splice the built XML into it, call SaveRecord,
 * and read a short "coligada;idmov" reply as success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Data;
using System.Xml;
using System.Data.SqlClient;
using System.Configuration;
using System.Net;
using System.Web.Services.Protocols;
using System.Text;
using System.Net.Mail;
using Zaltator.classes;
using System.IO;
using System.Security.Cryptography;
using Zaltator.wstotvs;
using Zaltator.wsProcess;
using Zaltator.wsTotvs_2;

namespace Zaltator
{
    /// <summary>
    /// Every public method marked WebMethod becomes a SOAP operation; the class holds one instance
    /// field and otherwise keeps no state between calls, so all shared context comes from Session,
    /// app settings and the database.
    /// </summary>
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class webservices : System.Web.Services.WebService
    {
        /// <summary>
        /// Only postlote assigns this field; postserrada, posttiras, postrecortados and several
        /// others declare a local named retorno that hides it, so its value never carries from one
        /// method to another.
        /// </summary>
        private string retorno = "";

        /// <summary>
        /// Altera dados de um Bloco (lote)
        /// </summary>
        /// <param name="campos"></param>
        /// <param name="camposcompl"></param>
        /// <param name="idlote"></param>
        /// <param name="codcoligada"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string postlote(string campos, string camposcompl, string idlote, string codcoligada, string user)
        {
            // d supplies Colunas (the column set of a table) and Pares, which turns a JSON
            // column/value text into "COLUNA=valor" pairs joined by the given separator, checked
            // against those columns, with its values added as parameters on the command passed in.
            DAO d = new DAO();
            // campos e camposcompl: pares coluna/valor (JSON) de ZLOTEPRDCOMPL e TLOTEPRDCOMPL, com os valores como parâmetros
            SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            // One command object carries every statement of this method, so the parameters added
            // here (and those added by both Pares calls) stay attached for the later UPDATEs,
            // including the QUANTIDADELIQUIDA recalculations that use @IDLOTE and @CODCOLIGADA.
            SqlCommand mycomm = new SqlCommand("", myConnection);
            mycomm.Parameters.AddWithValue("@IDLOTE", idlote);
            mycomm.Parameters.AddWithValue("@CODCOLIGADA", codcoligada);
            // The audit user comes from the session, not from the user argument; Convert.ToString
            // turns a missing session entry into an empty string instead of throwing.
            mycomm.Parameters.AddWithValue("@USUARIO", Convert.ToString(Session["user"]));
            // ULTIMOUSUARIO is always set, so the statement stays valid when campos is empty and
            // only the user stamp changes.
            string updatezloteprd = "UPDATE ZLOTEPRDCOMPL SET  ULTIMOUSUARIO=@USUARIO" + (campos != "" ? ", " + d.Pares(campos, d.Colunas("ZLOTEPRDCOMPL"), ", ", mycomm, "z") : "") + " WHERE IDLOTE=@IDLOTE AND CODCOLIGADA=@CODCOLIGADA";
            // Built now, before anything runs, so the "c" parameters from the TLOTEPRDCOMPL pairs
            // are already on mycomm when the second UPDATE executes; when camposcompl is empty the
            // fragment is empty and that UPDATE only stamps RECMODIFIEDON and RECMODIFIEDBY.
            string updatecompl = camposcompl != "" ? ", " + d.Pares(camposcompl, d.Colunas("TLOTEPRDCOMPL"), ", ", mycomm, "c") : "";
            mycomm.CommandText = updatezloteprd;
            myConnection.Open();

            // ds collects the _OLD and _NEW snapshots under the exact table names GeraLog looks
            // for.
            DataSet ds = new DataSet();
            // Each adapter owns a separate SelectCommand, which is why the loop below adds @IDLOTE
            // and @CODCOLIGADA to each one; the parameters on mycomm are not visible to them.
            SqlDataAdapter da1 = new SqlDataAdapter("SELECT * FROM ZLOTEPRDCOMPL(NOLOCK) WHERE IDLOTE=@IDLOTE AND CODCOLIGADA=@CODCOLIGADA", myConnection);
            SqlDataAdapter da2 = new SqlDataAdapter("SELECT * FROM TLOTEPRD(NOLOCK) WHERE IDLOTE=@IDLOTE AND CODCOLIGADA=@CODCOLIGADA", myConnection);
            SqlDataAdapter da3 = new SqlDataAdapter("SELECT * FROM TLOTEPRDCOMPL(NOLOCK) WHERE IDLOTE=@IDLOTE AND CODCOLIGADA=@CODCOLIGADA", myConnection);
            foreach (SqlDataAdapter da in new[] { da1, da2, da3 })
            {
                da.SelectCommand.Parameters.AddWithValue("@IDLOTE", idlote);
                da.SelectCommand.Parameters.AddWithValue("@CODCOLIGADA", codcoligada);
            }
            // The _OLD snapshots must be taken before any UPDATE runs, or GeraLog would compare
            // the new values with themselves and log nothing; these fills sit outside the try, so
            // a failure here surfaces as a SOAP fault rather than a returned message.
            da1.Fill(ds, "ZLOTEPRDCOMPL_OLD");
            da2.Fill(ds, "TLOTEPRD_OLD");
            da3.Fill(ds, "TLOTEPRDCOMPL_OLD");
            try
            {
                // After the ZLOTEPRDCOMPL update the same adapter refills under the _NEW name;
                // TLOTEPRD gets only an _OLD snapshot, so GeraLog finds no TLOTEPRD_NEW table and
                // writes no TLOTEPRD rows.
                mycomm.ExecuteNonQuery();
                da1.Fill(ds, "ZLOTEPRDCOMPL_NEW");
                // updatecompl is either empty or begins with ", ", which is what lets it sit
                // between RECMODIFIEDON and RECMODIFIEDBY without breaking the SET list.
                mycomm.CommandText = "UPDATE TLOTEPRDCOMPL SET RECMODIFIEDON=GETDATE() " + updatecompl + ", RECMODIFIEDBY=@USUARIO WHERE IDLOTE=@IDLOTE AND CODCOLIGADA=@CODCOLIGADA";
                mycomm.ExecuteNonQuery();
                da3.Fill(ds, "TLOTEPRDCOMPL_NEW");

                // Blocks (DESCRICAOLOTE containing BLOCO) get a volume: length × height ×
                // thickness rounded to three places, e.g. 2.8 × 1.6 × 1.5 = 6.72. The next
                // statement covers every other lot with an area instead.
                mycomm.CommandText = "UPDATE ZLOTEPRDCOMPL SET  QUANTIDADELIQUIDA=ROUND(COMPRIMENTOLIQUIDO * ALTURALIQUIDA * ESPESSURALIQUIDA,3) WHERE IDLOTE=@IDLOTE AND DESCRICAOLOTE LIKE '%BLOCO%' AND CODCOLIGADA=@CODCOLIGADA";
                mycomm.ExecuteNonQuery();

                // Non-block lots get a two-dimensional quantity, e.g. 3.05 × 1.90 = 5.795; both
                // recalculations run after the field updates, so edited measurements are already
                // in place when the product is taken.
                mycomm.CommandText = "UPDATE ZLOTEPRDCOMPL SET  QUANTIDADELIQUIDA=ROUND(COMPRIMENTOLIQUIDO * ALTURALIQUIDA,3) WHERE IDLOTE=@IDLOTE AND DESCRICAOLOTE NOT LIKE '%BLOCO%' AND CODCOLIGADA=@CODCOLIGADA";
                mycomm.ExecuteNonQuery();

                // The connection is closed before GeraLog because GeraLog opens its own; GeraLog
                // is inside the try, so a logging error is returned as a message even though the
                // updates are already saved.
                myConnection.Close();
                GeraLog(ds);

                return retorno = "true";
            }
            catch (Exception e)
            {
                // No transaction wraps the statements, so any UPDATE that ran before the failure
                // stays applied and only the error text goes back.
                myConnection.Close();
                retorno = e.Message;
                return retorno;
            }
        }


        [WebMethod]
        public string addblock(string codordem, string idlote, string codcoligada, string user)
        {


            return "";
        }

        /// <summary>
        /// Altera registros da KORDEM para apontamento por Serrada
        /// </summary>
        /// <param name="campos"></param>
        /// <param name="codordem"></param>
        /// <param name="codcoligada"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string postserrada(string campos, string codordem, string codcoligada, string tipo, string user, string tear, string horimetro1, string horimetro2, string dtinicio, string dtfim, string descordem, string terceirizado)
        {
            // Mirrors posttiras and postrecortados except for FINALIDADE: an order row in KORDEM
            // is inserted or updated, then its gross, stopped and effective hours are recomputed
            // from the effective start and end and from the stops in KPARADAATV.
            string strSQL = "";
            string retorno = "";
            // A value shorter than three characters (empty or a placeholder such as "-") becomes
            // the bare SQL keyword null; anything else is parsed by Convert.ToDateTime under the
            // server culture and emitted as a quoted 'yyyyMMdd HH:mm:ss' literal, a form SQL
            // Server reads regardless of its language setting.
            if (dtfim.Length < 3)
                dtfim = "null";
            else
                dtfim = "'" + Convert.ToDateTime(dtfim).ToString("yyyyMMdd HH:mm:ss") + "'";

            if (dtinicio.Length < 3)
                dtinicio= "null";
            else
                dtinicio ="'"+Convert.ToDateTime(dtinicio).ToString("yyyyMMdd HH:mm:ss")+"'";

            // Only the exact text "update" updates; any other tipo value inserts a new order.
            if (tipo == "update")
            {
                // campos is spliced raw after RECMODIFIEDBY, so it must be empty or begin with a
                // comma, e.g. ", HORIMETRO1='120'"; the effective start and end are always
                // rewritten, so sending empty dates on an update clears them.
                strSQL = "UPDATE KORDEM SET RECMODIFIEDON=GETDATE(), RECMODIFIEDBY='" + Session["user"] + "' " + campos +
                    ", dthrinicialefet="+dtinicio+", dthrfinalefet="+dtfim+
                    " WHERE CODORDEM='" + codordem + "' AND CODCOLIGADA=" + codcoligada;
            }
            else {
                // The new order takes coligada and filial from the session rather than from the
                // codcoligada argument, starts with STATUS 0 and FINALIDADE 'SERRADA', and stores
                // tear as CODEQUIPAMENTO and the two hour-meter readings as text.
                strSQL = "INSERT INTO KORDEM (ORIGEM, CODCOLIGADA,CODFILIAL,STATUS,FINALIDADE,  RESPONSAVEL, DTHRINICIALORIGINAL, "+
                    "RECCREATEDON, RECCREATEDBY, RECMODIFIEDBY, RECMODIFIEDON, CODORDEM,dscordem, dthrinicialefet, dthrfinalefet,"+
                    "terceirizado, HORIMETRO1, HORIMETRO2, CODEQUIPAMENTO) VALUES "+
                    "('ZaltaTor'," + Session["codcoligada"] + "," + Session["codfilial"] + ",0,'SERRADA','" +
                    Session["user"] + "',GETDATE(),GETDATE(),'" + Session["user"] + "','" + Session["user"] + "',GETDATE(),'" + codordem + "','" + descordem + "', "+
                    dtinicio+", "+dtfim+",'"+terceirizado+"','"+horimetro1+"','"+horimetro2+"','"+tear+"')";
            }
            SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            SqlCommand mycomm = new SqlCommand(strSQL, myConnection);
            myConnection.Open();
            try
            {
                // The recalculations below address the order by codordem and the codcoligada
                // argument, so after an insert those must match the session coligada used in the
                // INSERT or no row is updated.
                mycomm.ExecuteNonQuery();
                // DATEDIFF(HH, ...) counts hour boundaries crossed, not elapsed hours: 08:50 to
                // 10:10 gives 2. TOTALPARADO sums the same measure over the order's stops; rows
                // without both effective dates are skipped and keep their old totals.
                strSQL = "UPDATE KORDEM SET TOTALBRUTO=DATEDIFF(HH,DTHRINICIALEFET,DTHRFINALEFET), "+
                    " TOTALPARADO=(select SUM(DATEDIFF(HH,DTHRINICIO,DTHRFIM)) FROM KPARADAATV(NOLOCK) "+
                    "WHERE CODORDEM=KORDEM.CODORDEM AND CODCOLIGADA=KORDEM.CODCOLIGADA) " +
                    "WHERE CODORDEM='" + codordem + "' AND DTHRINICIALEFET IS NOT NULL AND DTHRFINALEFET IS NOT NULL AND CODCOLIGADA="+codcoligada;
                mycomm.CommandText = strSQL;
                mycomm.ExecuteNonQuery();

                // Must run after the previous statement because it reads the TOTALBRUTO just
                // written; COALESCE covers orders with no stops, where SUM returns NULL, e.g. 10
                // gross hours and no stops give 10, with 3 stopped hours give 7.
                strSQL = "UPDATE KORDEM SET TOTALEFETIVO=TOTALBRUTO-COALESCE(TOTALPARADO,0) WHERE TOTALBRUTO IS NOT NULL AND CODORDEM='" + codordem + "' AND CODCOLIGADA=" + codcoligada;
                mycomm.CommandText = strSQL;
                mycomm.ExecuteNonQuery();
                // Success returns "true"; every failure goes back as the exception message, with
                // earlier statements already applied.
                myConnection.Close();
                return retorno = "true";
            }
            catch (Exception e)
            {
                myConnection.Close();
                retorno = e.Message;
                return retorno;
            }
        }

        /// <summary>
        /// Altera registros da KORDEM para apontamento por Tiras
        /// </summary>
        /// <param name="campos"></param>
        /// <param name="codordem"></param>
        /// <param name="codcoligada"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string posttiras(string campos, string codordem, string codcoligada, string tipo, string user, string tear, string horimetro1, string horimetro2, string dtinicio, string dtfim, string descordem, string terceirizado)
        {
            // Same flow as postserrada, writing FINALIDADE 'TIRAS'; dates, campos and the hour
            // totals follow the same rules.
            string strSQL = "";
            string retorno = "";
            // Under three characters means no date and yields SQL null; otherwise the value is
            // culture-parsed and quoted as 'yyyyMMdd HH:mm:ss'.
            if (dtfim.Length < 3)
                dtfim = "null";
            else
                dtfim = "'" + Convert.ToDateTime(dtfim).ToString("yyyyMMdd HH:mm:ss") + "'";

            if (dtinicio.Length < 3)
                dtinicio = "null";
            else
                dtinicio = "'" + Convert.ToDateTime(dtinicio).ToString("yyyyMMdd HH:mm:ss") + "'";

            if (tipo == "update")
            {
                // campos must start with a comma or be empty, since it is placed directly after
                // the RECMODIFIEDBY literal.
                strSQL = "UPDATE KORDEM SET RECMODIFIEDON=GETDATE(), RECMODIFIEDBY='" + Session["user"] + "' " + campos +
                    ", dthrinicialefet=" + dtinicio + ", dthrfinalefet=" + dtfim +
                    " WHERE CODORDEM='" + codordem + "' AND CODCOLIGADA=" + codcoligada;
            }
            else
            {
                // The strip order is created with STATUS 0, the session coligada and filial, and
                // tear as the equipment.
                strSQL = "INSERT INTO KORDEM (ORIGEM, CODCOLIGADA,CODFILIAL,STATUS,FINALIDADE,  RESPONSAVEL, DTHRINICIALORIGINAL, " +
                    "RECCREATEDON, RECCREATEDBY, RECMODIFIEDBY, RECMODIFIEDON, CODORDEM,dscordem, dthrinicialefet, dthrfinalefet," +
                    "terceirizado, HORIMETRO1, HORIMETRO2, CODEQUIPAMENTO) VALUES " +
                    "('ZaltaTor'," + Session["codcoligada"] + "," + Session["codfilial"] + ",0,'TIRAS','" +
                    Session["user"] + "',GETDATE(),GETDATE(),'" + Session["user"] + "','" + Session["user"] + "',GETDATE(),'" + codordem + "','" + descordem + "', " +
                    dtinicio + ", " + dtfim + ",'" + terceirizado + "','" + horimetro1 + "','" + horimetro2 + "','" + tear + "')";
            }
            SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            SqlCommand mycomm = new SqlCommand(strSQL, myConnection);
            myConnection.Open();
            try
            {
                mycomm.ExecuteNonQuery();
                // Gross hours come from DATEDIFF(HH, start, end) and stopped hours from KPARADAATV
                // for the same order and coligada; only orders that have both effective dates are
                // touched.
                strSQL = "UPDATE KORDEM SET TOTALBRUTO=DATEDIFF(HH,DTHRINICIALEFET,DTHRFINALEFET), " +
                    " TOTALPARADO=(select SUM(DATEDIFF(HH,DTHRINICIO,DTHRFIM)) FROM KPARADAATV(NOLOCK) " +
                    "WHERE CODORDEM=KORDEM.CODORDEM AND CODCOLIGADA=KORDEM.CODCOLIGADA) " +
                    "WHERE CODORDEM='" + codordem + "' AND DTHRINICIALEFET IS NOT NULL AND DTHRFINALEFET IS NOT NULL AND CODCOLIGADA=" + codcoligada;
                mycomm.CommandText = strSQL;
                mycomm.ExecuteNonQuery();

                // Effective hours = gross − stopped, with no stops counted as zero; it depends on
                // the TOTALBRUTO written just before.
                strSQL = "UPDATE KORDEM SET TOTALEFETIVO=TOTALBRUTO-COALESCE(TOTALPARADO,0) WHERE TOTALBRUTO IS NOT NULL AND CODORDEM='" + codordem + "' AND CODCOLIGADA=" + codcoligada;
                mycomm.CommandText = strSQL;
                mycomm.ExecuteNonQuery();
                myConnection.Close();
                return retorno = "true";
            }
            catch (Exception e)
            {
                myConnection.Close();
                retorno = e.Message;
                return retorno;
            }
        }

        /// <summary>
        /// Altera registros da KORDEM para apontamento de Recortados
        /// </summary>
        /// <param name="campos"></param>
        /// <param name="codordem"></param>
        /// <param name="codcoligada"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string postrecortados(string campos, string codordem, string codcoligada, string tipo, string user, string horimetro1, string horimetro2, string dtinicio, string dtfim, string descordem, string terceirizado)
        {
            // Same flow as postserrada for FINALIDADE 'RECORTADOS', with no equipment argument:
            // CODEQUIPAMENTO is inserted as NULL.
            string strSQL = "";
            string retorno = "";
            // The user argument is replaced by the session user, which then fills RECMODIFIEDBY,
            // RESPONSAVEL and RECCREATEDBY; a missing session entry throws here, before any SQL
            // runs, and reaches the caller as a SOAP fault.
            user = Session["user"].ToString();
            // Short values (fewer than three characters) become SQL null; others are
            // culture-parsed and quoted as 'yyyyMMdd HH:mm:ss'.
            if (dtfim.Length < 3)
                dtfim = "null";
            else
                dtfim = "'" + Convert.ToDateTime(dtfim).ToString("yyyyMMdd HH:mm:ss") + "'";

            if (dtinicio.Length < 3)
                dtinicio = "null";
            else
                dtinicio = "'" + Convert.ToDateTime(dtinicio).ToString("yyyyMMdd HH:mm:ss") + "'";

            if (tipo == "update")
            {
                // campos is inserted raw and must begin with a comma when present.
                strSQL = "UPDATE KORDEM SET RECMODIFIEDON=GETDATE(), RECMODIFIEDBY='" + user + "' " + campos +
                    ", dthrinicialefet=" + dtinicio + ", dthrfinalefet=" + dtfim +
                    " WHERE CODORDEM='" + codordem + "' AND CODCOLIGADA=" + codcoligada;
            }
            else
            {
                strSQL = "INSERT INTO KORDEM (ORIGEM, CODCOLIGADA,CODFILIAL,STATUS,FINALIDADE,  RESPONSAVEL, DTHRINICIALORIGINAL, " +
                    "RECCREATEDON, RECCREATEDBY, RECMODIFIEDBY, RECMODIFIEDON, CODORDEM,dscordem, dthrinicialefet, dthrfinalefet," +
                    "terceirizado, HORIMETRO1, HORIMETRO2, CODEQUIPAMENTO) VALUES " +
                    "('ZaltaTor'," + Session["codcoligada"] + "," + Session["codfilial"] + ",0,'RECORTADOS','" +
                    user + "',GETDATE(),GETDATE(),'" + user + "','" + user + "',GETDATE(),'" + codordem + "','" + descordem + "', " +
                    dtinicio + ", " + dtfim + ",'" + terceirizado + "','" + horimetro1 + "','" + horimetro2 + "',NULL)";
            }
            SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            SqlCommand mycomm = new SqlCommand(strSQL, myConnection);
            myConnection.Open();
            try
            {
                mycomm.ExecuteNonQuery();

                // Hour totals are rebuilt only for orders that have both effective dates, counting
                // hour boundaries between them and summing the stops recorded for the order.
                strSQL = "UPDATE KORDEM SET TOTALBRUTO=DATEDIFF(HH,DTHRINICIALEFET,DTHRFINALEFET), " +
                    " TOTALPARADO=(select SUM(DATEDIFF(HH,DTHRINICIO,DTHRFIM)) FROM KPARADAATV(NOLOCK) " +
                    "WHERE CODORDEM=KORDEM.CODORDEM AND CODCOLIGADA=KORDEM.CODCOLIGADA) " +
                    "WHERE CODORDEM='" + codordem + "' AND DTHRINICIALEFET IS NOT NULL AND DTHRFINALEFET IS NOT NULL AND CODCOLIGADA=" + codcoligada;
                mycomm.CommandText = strSQL;
                mycomm.ExecuteNonQuery();

                // TOTALEFETIVO reads the freshly written TOTALBRUTO and treats a missing stop
                // total as zero.
                strSQL = "UPDATE KORDEM SET TOTALEFETIVO=TOTALBRUTO-COALESCE(TOTALPARADO,0) WHERE TOTALBRUTO IS NOT NULL AND CODORDEM='" + codordem + "' AND CODCOLIGADA=" + codcoligada;
                mycomm.CommandText = strSQL;
                mycomm.ExecuteNonQuery();
                myConnection.Close();
                return retorno = "true";
            }
            catch (Exception e)
            {
                myConnection.Close();
                retorno = e.Message;
                return retorno;
            }
        }

        /// <summary>
        /// Records one finishing run for a block in stages: posts an ERP exit movement for the
        /// source slabs, restamps their lots, creates one new finished lot per slab listed in lotes
        /// using the measurements in medidas, posts an ERP entry movement for those lots, links
        /// both movements to a new ZZALTATOR404 run row, and consumes inputs from the technical
        /// sheet into KATVORDEMMP. A failing stage returns a message, but earlier stages (including
        /// saved ERP movements) stay; RemoveBeneficiamento undoes a run by the ZZALTATOR404 id.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public string geramovporlote(string bloco, string datamov, string estagio, string politriz, string local, string itens, string lotes, string medidas, string insumos, string usuario, string horaini, string horafim)
        {
            // The usuario argument is replaced by the session user, which then goes into the ERP
            // context, every audit column and the log rows.
            usuario = Session["user"].ToString();
            DAO d = new DAO();
            string codcoligada = Session["codcoligada"].ToString() ;
            // The filial comes from the "filialindustria" app setting, not from the session, and
            // is written into both movements and into the @CODFILIAL placeholders of itens.
            string codfilial = ConfigurationManager.AppSettings["filialindustria"].ToString();
            string tmventrada="";
            string tmvsaida="";
            string localdestino="";
            // Holds the exit movement id once it is saved; the technical-sheet query later looks
            // up the first item product of this movement, so the default "-1" matches no movement.
            string movmpp = "-1";
            string clotes = "";
            string movid1 = "";
            string movid = "";
            SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            SqlCommand mycomm = new SqlCommand("", myConnection);
            myConnection.Open();
            try
            {
                // The entry and exit movement types come from the first KPARAMETROSFACTOR row of
                // the coligada.
                mycomm.CommandText = "SELECT TOP 1 CODTMVENTRADA FROM KPARAMETROSFACTOR(NOLOCK) WHERE CODCOLIGADA=" + codcoligada;
                tmventrada = mycomm.ExecuteScalar().ToString();

                mycomm.CommandText = "SELECT TOP 1 CODTMVSAIDA FROM KPARAMETROSFACTOR(NOLOCK) WHERE CODCOLIGADA=" + codcoligada;
                tmvsaida = mycomm.ExecuteScalar().ToString();

                // The destination stock location is the first KLOCALESTOQUE row with TIPOLOCAL
                // 'A'; when any of these three lookups finds no row, ExecuteScalar returns null,
                // ToString throws, and the catch below returns the parameter-check message.
                mycomm.CommandText = "SELECT TOP 1 CODLOCAL FROM KLOCALESTOQUE(NOLOCK) WHERE CODCOLIGADA=" + codcoligada + " AND TIPOLOCAL='A' ";
                localdestino = mycomm.ExecuteScalar().ToString();
            }
            catch (Exception)
            {
                myConnection.Close();
                return "Verifique os Parâmetros de Tipo de Movimento Entrada/Saída e Local de Estoque";
            }

            //gera o movimento de saída das chapas de origem

            string xml = @"
                         <MovMovimento>
                          <Context>
                          <CodColigada>" + codcoligada + @"</CodColigada>
                          <CodUsuario>" + usuario + @"</CodUsuario>
                          <CodSistema>T</CodSistema>
                          </Context>
                          <TMOV>
                            <CODCOLIGADA>" + codcoligada + @"</CODCOLIGADA>
                            <IDMOV>-1</IDMOV>
                            <CODFILIAL>" + codfilial + @"</CODFILIAL>
                            <CODLOC>" + localdestino + @"</CODLOC>
                            <CODTMV>" + tmvsaida + @"</CODTMV>
                            <TIPO>P</TIPO>
                            <STATUS>A</STATUS>
                            <DATAEMISSAO>" + Convert.ToDateTime(datamov).ToString("yyyy-MM-dd") + @"</DATAEMISSAO>
                            <DATASAIDA>" + Convert.ToDateTime(datamov).ToString("yyyy-MM-dd") + @"</DATASAIDA>
                            <CODMOEVALORLIQUIDO>R$</CODMOEVALORLIQUIDO>
                            <DATAMOVIMENTO>" + Convert.ToDateTime(datamov).ToString("yyyy-MM-dd") + @"</DATAMOVIMENTO>
                            <FLAGPROCESSADO>0</FLAGPROCESSADO>
                            <STSEMAIL>0</STSEMAIL>
                            <INTEGRADOAUTOMACAO>101</INTEGRADOAUTOMACAO>
                            <INTEGRAAPLICACAO>K</INTEGRAAPLICACAO>
                            <IDINTEGRACAO>101</IDINTEGRACAO>
                          </TMOV>" + itens.Replace("@CODCOLIGADA", codcoligada).Replace("@CODFILIAL", codfilial) + @"<TMOVCOMPL>
                            <CODCOLIGADA>" + codcoligada + @"</CODCOLIGADA>
                            <IDMOV>-1</IDMOV>
                          </TMOVCOMPL>
  
               </MovMovimento>";
            // Parsing the built XML here fails on malformed itens before any ERP call; this sits
            // outside any try, so the XmlException reaches the caller as a SOAP fault.
            XmlDocument xdoc = new XmlDocument();
            xdoc.LoadXml(xml);
            
            // The log file name turns dots in the block number into underscores and appends a
            // timestamp, e.g. block "12.345" gives BenefBaixa_12_345_<ddMMyyyy_HHmmss>.xml; this
            // copy is saved before the schema is merged in.
            string pathxml = AppDomain.CurrentDomain.BaseDirectory + @"\Logs\BenefBaixa_" + bloco.Replace(".","_") + "_" + DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".xml";
            xdoc.Save(pathxml);

            try
            {
                // Every ERP call builds a fresh proxy pointed at the "urlwstotvs" setting plus the
                // data-server path, with basic credentials from app settings sent up front.
                wstotvs.RM_IwsDataServer wsData = new wstotvs.RM_IwsDataServer();
                wsData.Url = ConfigurationManager.AppSettings["urlwstotvs"] + "/wsDataServer/IwsDataServer";
                wsData.PreAuthenticate = true;
                wsData.Credentials = new NetworkCredential(ConfigurationManager.AppSettings["userwstotvs"], ConfigurationManager.AppSettings["senhawstotvs"]);
                // GetSchema returns a MovMovimento document; its closing tag is removed and the
                // opening tag of the built XML is removed, so the two join into one document with
                // the schema part first and the built Context, TMOV and item elements after it,
                // closed by the built closing tag.
                string xmlschema = wsData.GetSchema("MovMovimentoTBCData", "CODCOLIGADA=" + codcoligada + ";CODSISTEMA=T;CODUSUARIO=" + usuario);
                
                xml = xmlschema.Replace("</MovMovimento>", "")  +
                      xml.Replace("<MovMovimento>", "");

                // A successful SaveRecord replies with a short "coligada;idmov" text such as
                // "1;123456" (8 characters); anything longer than 11 characters is treated as an
                // error, and only the part before the first "===" is kept for the exception. An
                // error text without "===" makes IndexOf return -1 and Substring throw instead,
                // which the same catch handles.
                var saida = wsData.SaveRecord("MovMovimentoTBCData", xml, "CODCOLIGADA=" + codcoligada + ";CODSISTEMA=T;CODUSUARIO=" + usuario);
                string retorno = "";
                if (saida.Length > 11)
                {
                    throw new Exception("Erro "+saida.Substring(0, saida.IndexOf("===")));
                }
                retorno = "<RetornoIncProd>" + saida + "</RetornoIncProd>";

                // Removing "coligada;" leaves the movement id, e.g. "1;123456" with coligada 1
                // becomes "123456".
                string movprod = saida.Replace(codcoligada + ";", "");
                movmpp = movprod;

                // The status configured in ZPARAMTMV for the exit movement type is applied to
                // every lot linked to the new movement through TITMLOTEPRD; an empty lookup makes
                // idstatus null and ToString throws into the catch.
                SqlCommand mycomm1 = new SqlCommand("SELECT IDSTATUS FROM ZPARAMTMV(NOLOCK) WHERE CODTMV='" + tmvsaida + "' AND CODCOLIGADA=" + codcoligada, myConnection);
                object idstatus = mycomm1.ExecuteScalar();

                SqlCommand mycomm2 = new SqlCommand("UPDATE TLOTEPRD " +
                                "SET IDSTATUS=" + idstatus.ToString() + ",RECMODIFIEDBY='" + usuario + "',RECMODIFIEDON=GETDATE() " +
                                    "WHERE IDLOTE IN(SELECT IDLOTE FROM TITMLOTEPRD(NOLOCK) WHERE IDMOV=" + movprod + " AND CODCOLIGADA=" + codcoligada + ")", myConnection);
                mycomm2.ExecuteNonQuery();

                
                clotes = clotes + ";" + movprod;
                //gera movimento na tableau - rastreabilidade
                SqlCommand mycomm3 = new SqlCommand("INSERT INTO ZPRODMOV(DATAMOV, CODCOLIGADA, CODORDEM, IDMOV, TIPO, RECCREATEDBY, RECCREATEDON) " +
                    "VALUES('" + Convert.ToDateTime(datamov).ToString("yyyyMMdd") + "'," + codcoligada + ",'" + bloco + "'," + movprod + ",'B','" + usuario + "',GETDATE())", myConnection);

                // The connection is reopened only if something closed it, since the ZPRODMOV
                // insert and its read-back need it open.
                if (myConnection.State == ConnectionState.Closed)
                    myConnection.Open();

                // Records the exit movement in ZPRODMOV with TIPO 'B' under the block number, then
                // reads its id back as the highest ID for that block and type; movid is later set
                // to this run's IDBENEF.
                mycomm3.ExecuteNonQuery();
                mycomm3.CommandText = "SELECT MAX(ID) FROM ZPRODMOV(NOLOCK) WHERE CODORDEM='" + bloco + "' AND TIPO='B'";
                movid = mycomm3.ExecuteScalar().ToString();
            }
            catch (Exception e)
            {
                // Failures here return the message while the exit movement may already exist in
                // the ERP.
                myConnection.Close();
                return e.Message;
            }

            // medidas must parse to a first table with idloteantigo, m2b, m2l, compb, compl, altb
            // and altl columns, one row per source slab.
            DataSet dslotes = new DataSet();
            dslotes.ReadXml(new StringReader(medidas));
            //gerar produtos acabados

            string prdfinal = "";
            // These hold the current slab's values while the loop builds its new lot and its
            // movement item.
            string prdfinaldesc = "";
            string espessura = "";
            string sequencial="";
            string numlote = "";
            DataTable dtprdfinal = new DataTable();
            try
            {
                // For every source lot in lotes (a comma list placed inside IN (...)), fetches its
                // number and thickness, the first active CHAPA product with the same CODTB4FAT,
                // thickness and coligada whose CODTB3FAT equals estagio (IDPRDFINAL and MATERIAL),
                // and from ZLOTEPRDCOMPL its origin block, front and sequence number.
                SqlCommand mycommprd = new SqlCommand("SELECT A.NUMLOTE,A.IDLOTE,   b.ESPESSURA, (SELECT TOP 1 IDPRD FROM TPRD(NOLOCK) " +
                    "WHERE INATIVO=0 AND  CODTB4FAT=B.CODTB4FAT AND CODCOLIGADA=B.CODCOLIGADA AND " +
                    "ESPESSURA=B.ESPESSURA AND NOMEFANTASIA LIKE'CHAPA%' AND  CODTB3FAT= '" + estagio + "') IDPRDFINAL," +
                    "(SELECT TOP 1 NOMEFANTASIA FROM TPRD(NOLOCK) " +
                    "WHERE INATIVO=0 AND  CODTB4FAT = B.CODTB4FAT AND CODCOLIGADA = B.CODCOLIGADA AND " +
                    "ESPESSURA = B.ESPESSURA AND NOMEFANTASIA LIKE'CHAPA%' AND  CODTB3FAT= '" + estagio + "') MATERIAL,  " +
                    "(select numblorigem from zloteprdcompl(nolock) where idlote = a.idlote and codcoligada=a.codcoligada) BLOCO, " +
                    "(select CODFRENTE from zloteprdcompl(nolock) where idlote = a.idlote and codcoligada=a.codcoligada) CODFRENTE, " +

                    "(select idapontaproducao from zloteprdcompl(nolock) where idlote = a.idlote and codcoligada=a.codcoligada) SEQUENCIAL " +

                    " FROM TLOTEPRD A(NOLOCK), TPRD B(NOLOCK) " +
                    "WHERE A.IDPRD=B.IDPRD AND A.CODCOLIGADA=B.CODCOLIGADA AND " +
                    "     A.IDLOTE in (" + lotes + ") AND A.CODCOLIGADA=" + codcoligada, myConnection);
                // The reader is drained into dtprdfinal so the loop below can run other commands
                // on the same connection.
                SqlDataReader drprd = mycommprd.ExecuteReader();
                dtprdfinal.Load(drprd);
                

            }
            catch (Exception e)
            {
                myConnection.Close();
                return "Listando Produto Acabado: \n" + e.Message;
            }

            // Accumulates one TITMMOV and one TITMLOTEPRD element per new lot for the entry
            // movement.
            string itensMovim = "";
            // One counter numbers both the item and its lot link, so each TITMLOTEPRD points at
            // its TITMMOV by the same NSEQITMMOV, starting at 1.
            int seqItem = 1;
            string pathmovf;
            string m2lote = "0";
            string m2liq = "0";
            string complba = "0";
            string complla = "0";
            string compba = "0";
            string compla = "0";
            string codfrente = "";
            string bloqDesc = "";
            string strChapas = "";
            //cada chapa do bloco gera um novo lote de produto acabado
            foreach (DataRow drprdfinal in dtprdfinal.Rows)
            {
                //Busca medidas da Chapa Britada - Chapa Origem
                DataRow[] drmedidas = dslotes.Tables[0].Select("idloteantigo=" + drprdfinal["IDLOTE"].ToString());

                // drmedidas holds the measurement rows whose idloteantigo equals this source lot;
                // with no match, indexing [0] throws outside any try and the caller receives a
                // SOAP fault after the exit movement and earlier lots were saved.
                m2lote = drmedidas[0]["m2b"].ToString();
                m2liq = drmedidas[0]["m2l"].ToString();
                complba = drmedidas[0]["compb"].ToString();
                complla = drmedidas[0]["compl"].ToString();
                compba = drmedidas[0]["altb"].ToString();
                compla = drmedidas[0]["altl"].ToString();
                
                numlote = drprdfinal["NUMLOTE"].ToString();

                xml = "";
                prdfinal = drprdfinal["IDPRDFINAL"].ToString();
                prdfinaldesc = drprdfinal["MATERIAL"].ToString();
                sequencial = drprdfinal["SEQUENCIAL"].ToString();
                // Thickness is written into SQL as a bare number, so a comma decimal separator
                // produced by the server culture is switched to a dot, e.g. "1,8" becomes "1.8".
                espessura = drprdfinal["ESPESSURA"].ToString().Replace(",", ".");
                codfrente = drprdfinal["CODFRENTE"].ToString();

                bloqDesc = drprdfinal["BLOCO"].ToString();
                // Builds the slab list stored later in ZZALTATOR404.CHAPAS, with a leading comma,
                // e.g. sequences 1, 2, 3 give ",1,2,3".
                strChapas = strChapas + "," + sequencial;
                // An empty IDPRDFINAL means no active CHAPA product matched the stage and
                // thickness; the method stops with the product name, leaving the exit movement and
                // any lots made in earlier iterations in place.
                if (prdfinal == "")
                {
                    myConnection.Close();
                    return "Não foi encontrado no ERP, cadastro para lançar o Produto Acabado ! " + prdfinaldesc + " .";
                }

                //gerar o Lote baseado na ChapaBruta


                string idlotenovo = d.NewKey("IDLOTEPRD", codcoligada, "T").ToString();
                // The new lot keeps the source lot's NUMLOTE, starts at IDSTATUS 1 and takes
                // datamov as its entry date; its id comes from d.NewKey just above.
                SqlCommand mycommprd = new SqlCommand("INSERT INTO TLOTEPRD(CODCOLIGADA, IDLOTE, IDPRD, IDSTATUS, NUMLOTE, " +
                    "RECCREATEDBY, RECCREATEDON, CAMPOLIVRE1, RECMODIFIEDON, RECMODIFIEDBY, DATAFABRICACAO, DATAENTRADA) " +
                    "VALUES(" + codcoligada + "," + idlotenovo + "," + prdfinal + ",1,'" + numlote + "',"+
                    "'"+usuario+"',GETDATE(),'ZaltaTor',GETDATE(),'"+usuario+"',GETDATE(),'"+Convert.ToDateTime(datamov).ToString("yyyyMMdd")+"')", myConnection);

                // RGPURO stores the lot number without dots and dashes, e.g. "123.45-6" becomes
                // "123456".
                SqlCommand mycommprdcompl = new SqlCommand("INSERT INTO TLOTEPRDCOMPL(CODCOLIGADA, IDLOTE, RGPURO) VALUES(" + codcoligada + "," + idlotenovo + ",'" + numlote.Replace(".","").Replace("-","") + "')", myConnection);
                try
                {
                    mycommprd.ExecuteNonQuery();
                    mycommprdcompl.ExecuteNonQuery();

                }
                catch (Exception e)
                {
                    myConnection.Close();
                    return e.Message;
                }

                // Each new lot gets a fresh GUID in ZLOTEPRDCOMPL; SendMail looks for defect
                // photos in an Imagens folder named after this GUID.
                string guid = System.Guid.NewGuid().ToString();

                
                //padrao para localizacao
                if (local == "")
                    local = "null";

                // Writes the lot complement: CODTBFAT is the stage, PARECERTEC the polisher,
                // TIPOPRD 2, IDLOTEORIGEM the source slab and CODORDEM 'ZaltaTor'. Gross and net
                // length, height and quantity come from medidas with commas turned into dots and
                // are rounded to three places by SQL; the same thickness fills both gross and net.
                mycommprd.CommandText = "INSERT INTO ZLOTEPRDCOMPL " +
                    "(CODTBFAT, CODFRENTE, CODLOCALIZACAO, PARECERTEC, ULTIMOUSUARIO, GUID, IDAPONTAPRODUCAO, SEQUENCIALCHAPA, TIPOPRD, ULTIMAALTERACAO, NUMBLORIGEM, " +
                    "CODORDEM, CODCOLIGADA, IDLOTE,IDLOTEORIGEM, IDPRD,  RGLOTE, DESCRICAOLOTE, USERNAME," +
                    "COMPRIMENTOBRUTO,ALTURABRUTA, QUANTIDADEBRUTA, ESPESSURABRUTA,  COMPRIMENTOLIQUIDO, ALTURALIQUIDA,ESPESSURALIQUIDA, QUANTIDADELIQUIDA) " +
                    "VALUES('" + estagio + "','" + codfrente + "','" + local + "','" + politriz + "','" + usuario + "','" + guid + "'," + sequencial + "," + sequencial + ", 2, GETDATE(),'" + bloqDesc + "'," +
                    "'ZaltaTor', " + codcoligada + " ," + idlotenovo + "," + drprdfinal["IDLOTE"].ToString() + "," + prdfinal + ",'" + numlote + "','" + prdfinaldesc + "','" + usuario + "'," +
                    "ROUND(" + complba.Replace(",", ".") + ",3),ROUND(" + compba.Replace(",", ".") + ",3),ROUND(" + m2lote.Replace(",", ".") + ",3)," + espessura + ",ROUND(" + complla.Replace(",", ".") + ",3),ROUND(" + compla.Replace(",", ".") + ",3)," + espessura + ",ROUND(" + m2liq.Replace(",", ".") + ",3))";

                try
                {
                    mycommprd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    myConnection.Close();
                    return "Inserindo Lote Z \n" + e.Message;
                }

                //consultar para obter o valor arredondado
                mycommprd.CommandText = "SELECT QUANTIDADELIQUIDA FROM ZLOTEPRDCOMPL(NOLOCK) WHERE IDLOTE="+idlotenovo+" AND CODCOLIGADA=" + codcoligada ;

                // The net quantity is read back so the movement carries the value as stored after
                // ROUND, e.g. m2l "5,7954" is saved and sent as 5.795.
                object quantidadeliq = mycommprd.ExecuteScalar();
                
                // The item carries the finished product, the stored net quantity and, in
                // CAMPOLIVRE, the lot number; IDMOV -1 lets the ERP assign the movement id.
                itensMovim = itensMovim + "<TITMMOV>";
                itensMovim = itensMovim + " <CODCOLIGADA>" + codcoligada + "</CODCOLIGADA>";
                itensMovim = itensMovim + " <CODFILIAL>" + codfilial + "</CODFILIAL>";
                itensMovim = itensMovim + " <IDMOV>-1</IDMOV>";
                itensMovim = itensMovim + " <IDPRD>" + drprdfinal["IDPRDFINAL"].ToString() + "</IDPRD>";
                itensMovim = itensMovim + " <NSEQITMMOV>" + seqItem.ToString() + "</NSEQITMMOV>";
                itensMovim = itensMovim + " <NUMEROSEQUENCIAL>" + seqItem.ToString() + "</NUMEROSEQUENCIAL>";
                itensMovim = itensMovim + " <QUANTIDADE>" + quantidadeliq.ToString().Replace(",",".") + "</QUANTIDADE>";
                itensMovim = itensMovim + " <CAMPOLIVRE>" + drprdfinal["NUMLOTE"].ToString() + "</CAMPOLIVRE>";
                itensMovim = itensMovim + "</TITMMOV>";
                
                 // The lot link uses the new lot id and repeats the quantity as QUANTIDADE2, which
                 // the technical-sheet query later sums over the entry movement.
                 itensMovim = itensMovim + "<TITMLOTEPRD>";
                    itensMovim = itensMovim + " <CODCOLIGADA>" + codcoligada + "</CODCOLIGADA>";
                    itensMovim = itensMovim + " <IDMOV>-1</IDMOV>";
                    itensMovim = itensMovim + " <IDLOTE>" + idlotenovo + "</IDLOTE>";
                    itensMovim = itensMovim + " <NSEQITMMOV>" + seqItem.ToString() + "</NSEQITMMOV>";
                    itensMovim = itensMovim + " <QUANTIDADE2>" + quantidadeliq.ToString().Replace(",", ".") + "</QUANTIDADE2>";
                   itensMovim = itensMovim + "</TITMLOTEPRD>";

                seqItem++;

            }

            //gera o movimento de entrada com as chapas geradas
            xml = @"
                 <MovMovimento>
                  <Context>
                  <CodColigada>" + codcoligada + @"</CodColigada>
                  <CodUsuario>" + usuario + @"</CodUsuario>
                  <CodSistema>T</CodSistema>
                  </Context>
                  <TMOV>
                    <CODCOLIGADA>" + codcoligada + @"</CODCOLIGADA>
                    <IDMOV>-1</IDMOV>
                    <CODFILIAL>" + codfilial + @"</CODFILIAL>
                    <CODLOC>" + localdestino + @"</CODLOC>
                    <CODTMV>" + tmventrada + @"</CODTMV>
                    <TIPO>P</TIPO>
                    <STATUS>N</STATUS>
                    <DATAEMISSAO>" + Convert.ToDateTime(datamov).ToString("yyyy-MM-dd") + @"</DATAEMISSAO>
                    <DATASAIDA>" + Convert.ToDateTime(datamov).ToString("yyyy-MM-dd") + @"</DATASAIDA>
                    <CODMOEVALORLIQUIDO>R$</CODMOEVALORLIQUIDO>
                    <DATAMOVIMENTO>" + Convert.ToDateTime(datamov).ToString("yyyy-MM-dd") + @"</DATAMOVIMENTO>
                    <FLAGPROCESSADO>0</FLAGPROCESSADO>
                    <STSEMAIL>0</STSEMAIL>
                    <INTEGRADOAUTOMACAO>0</INTEGRADOAUTOMACAO>
                    <INTEGRAAPLICACAO>K</INTEGRAAPLICACAO>
                    <IDINTEGRACAO>101</IDINTEGRACAO>
                  </TMOV>" + itensMovim + @"<TMOVCOMPL>
                    <CODCOLIGADA>" + codcoligada + @"</CODCOLIGADA>
                    <IDMOV>-1</IDMOV>
                  </TMOVCOMPL>
  
                 </MovMovimento>";


            // The entry log file name follows the same pattern as the exit one with the
            // BenefEntrada prefix.
            pathmovf = AppDomain.CurrentDomain.BaseDirectory + @"\Logs\BenefEntrada_" + bloco.Replace(".", "_") + "_" + DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".xml";

            try
            {
                wstotvs.RM_IwsDataServer wsData = new wstotvs.RM_IwsDataServer();
                wsData.Url = ConfigurationManager.AppSettings["urlwstotvs"] + "/wsDataServer/IwsDataServer";
                wsData.PreAuthenticate = true;
                wsData.Credentials = new NetworkCredential(ConfigurationManager.AppSettings["userwstotvs"], ConfigurationManager.AppSettings["senhawstotvs"]);
                string xmlschema = wsData.GetSchema("MovMovimentoTBCData", "CODCOLIGADA=" + codcoligada + ";CODSISTEMA=T;CODUSUARIO=" + usuario);

                // Same splice as for the exit movement: schema without its closing tag followed by
                // the built XML without its opening tag; this movement is sent with STATUS N and
                // INTEGRADOAUTOMACAO 0, unlike the exit movement's A and 101.
                xml = xmlschema.Replace("</MovMovimento>", "") +
                      xml.Replace("<MovMovimento>", "");

                // Unlike the exit movement, the file saved here is the merged document, schema
                // included, and parsing it also validates the merge before SaveRecord.
                XmlDocument xdocx = new XmlDocument();
                xdocx.LoadXml(xml);

                xdocx.Save(pathmovf);


                string saida = wsData.SaveRecord("MovMovimentoTBCData", xml, "CODCOLIGADA=" + codcoligada + ";CODSISTEMA=T;CODUSUARIO=" + usuario);
                string retorno = "";
                string movforno="";
                // Same reply rule: more than 11 characters is an error, cut at the first "===".
                if (saida.Length > 11)
                {
                    throw new Exception("Erro " + saida.Substring(0, saida.IndexOf("===")));
                }

                // The entry movement id, obtained by removing the "coligada;" prefix; it feeds
                // ZPRODMOV and the QTDTOTAL subquery.
                movforno = saida.Replace(codcoligada + ";", "");
                
                clotes = clotes + ";" + movforno;
                retorno = "<RetornoIncProd>" + saida + "</RetornoIncProd>";

                

                // Logs the entry movement in ZPRODMOV with TIPO 'E' and reads its id back as the
                // highest ID for the block and that type.
                SqlCommand mycomm3 = new SqlCommand("INSERT INTO ZPRODMOV(DATAMOV, CODCOLIGADA, CODORDEM, IDMOV, TIPO, RECCREATEDBY, RECCREATEDON) " +
                    "VALUES('" + Convert.ToDateTime(datamov).ToString("yyyyMMdd") + "'," + codcoligada + ",'" + bloco + "'," + movforno + ",'E','" + usuario + "',GETDATE())", myConnection);

                if (myConnection.State == ConnectionState.Closed)
                    myConnection.Open();

                mycomm3.ExecuteNonQuery();
                mycomm3.CommandText = "SELECT MAX(ID) FROM ZPRODMOV(NOLOCK) WHERE CODORDEM='" + bloco + "' AND TIPO='E'";
                movid1 = mycomm3.ExecuteScalar().ToString();

                //verifica se existe KORDEM
                SqlConnection myConnection1 = new SqlConnection();
                // A second connection carries the order, run, and input statements that follow.
                myConnection1.ConnectionString = ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString;
                myConnection1.Open();
                SqlCommand cmdkordem = new SqlCommand("SELECT CODORDEM FROM KORDEM(NOLOCK) WHERE FINALIDADE='BENEFICIAMENTO' AND " +
                "NUMLOTE='" + bloco + "' AND CODCOLIGADA=" + codcoligada, myConnection1);

                // The cast yields null when no BENEFICIAMENTO order exists for this block number;
                // both null and empty lead to creating one with CODORDEM and NUMLOTE equal to the
                // block and STATUS 3.
                string codordem = (string)cmdkordem.ExecuteScalar();
                if (codordem == null || codordem == "")
                {
                    SqlCommand cmdinsertkordem = new SqlCommand("INSERT INTO KORDEM (STATUS, CODCOLIGADA,CODFILIAL, CODORDEM, NUMLOTE, FINALIDADE," +
                                    "RECCREATEDON, RECCREATEDBY, RESPONSAVEL) VALUES" +
                                    "(3," + codcoligada + "," + Session["codfilial"] + ",'" + bloco + "','" + bloco + "','BENEFICIAMENTO',GETDATE(),'" + usuario + "','" + usuario + "')", myConnection1);

                    cmdinsertkordem.ExecuteNonQuery();
                }

                // One ZZALTATOR404 row represents this finishing run; its id, read back as the
                // highest ID for the block, is the key RemoveBeneficiamento uses to undo
                // everything the run created.
                SqlCommand mycommdprod = new SqlCommand(" INSERT INTO ZZALTATOR404 (CODEQUIPAMENTO, CODCOLIGADA, CODORDEM, BLOCO, CHAPAS, ESTAGIODESTINO, RECCREATEDON, RECCREATEDBY) " +
                                "VALUES('" + politriz + "'," + codcoligada + ",'" + bloco + "','" + bloco + "','" + strChapas + "', '" + estagio + "', " +
                                "GETDATE(),'" + usuario + "')", myConnection1);

                mycommdprod.ExecuteNonQuery();
                mycommdprod.CommandText = "SELECT MAX(ID) FROM ZZALTATOR404(NOLOCK) WHERE CODORDEM='" + bloco + "' ";
                string movidbenef = mycommdprod.ExecuteScalar().ToString();

                // Both ZPRODMOV rows of the run (exit and entry) are tied to the run id through
                // IDBENEF, which is how RemoveBeneficiamento finds the movements to delete.
                mycommdprod.CommandText = "UPDATE ZPRODMOV SET IDBENEF='" + movidbenef + "' WHERE ID IN  ('" + movid + "','" + movid1 + "' ) ";
                mycommdprod.ExecuteNonQuery();
             
              
                SqlDataAdapter da = null;
                //quantidades da ficha tecnica de acordo com a chapa de origem

                SqlCommand mycommfichatec = new SqlCommand("SELECT qtdusada/10000 QTD,                                round((SELECT SUM(QUANTIDADE2) FROM TITMLOTEPRD(NOLOCK) WHERE CODCOLIGADA=A.CODCOLIGADA AND IDMOV=" + movforno + ") * (qtdusada/10000),4) QTDTOTAL,                                  A.IDPRODUTO IDPRD,A.CODESTRUTURA FICHA " +
                    "FROM KCOMPONENTE a(nolock), katividade b(nolock), tprd(nolock) " +
                    " WHERE a.codcoligada=b.codcoligada and " +
                    "      a.codatividade=b.codatividade and " +
                     "       tprd.codcoligada=a.codcoligada and a.idproduto=tprd.idprd and tprd.nomefantasia not like 'chapa%' and     " +
	                     "a.CODESTRUTURA IN " +
                "(select TOP 1  a.codestrutura " +
                 "from kcomponente a(nolock), kestrutura b(nolock), katividade c(nolock) " +
                 "where a.codcoligada=b.codcoligada and a.codestrutura=b.codestrutura and " +
                 "       a.codcoligada=c.codcoligada and a.codatividade=c.codatividade and " +
                 "       a.codcoligada=" + codcoligada + " and finalidade=2 and STATUSESTR=1 and " +
                 "       a.IDPRODUTO = (select top 1 idprd from titmmov(nolock) where idmov = " + movmpp + " and codcoligada=a.codcoligada))"+
	                    " and a.codcoligada=" + codcoligada + " and " +
	                    "cast(execucao as varchar)='" + estagio + "' ", myConnection1);

                //apontamento de insumos
                    
                da = new SqlDataAdapter(mycommfichatec);
                // The technical sheet is the first active structure (finalidade 2, STATUSESTR 1)
                // whose component product is the first item product of the exit movement, limited
                // to components whose execution equals estagio and whose product is not a CHAPA.
                // QTD is qtdusada/10000 and QTDTOTAL multiplies it by the summed lot quantities of
                // the entry movement, rounded to four places, e.g. qtdusada 250 gives 0.025 and
                // 30.5 m² gives 0.7625.
                DataTable dtfichatec = new DataTable();
                da.Fill(dtfichatec);

                // With no matching engineering the run is still reported as "true": a ZPRODLOG row
                // records the gap and no inputs are posted.
                if (dtfichatec.Rows.Count == 0)
                {
                    SqlCommand mycommlog = new SqlCommand("INSERT INTO ZPRODLOG VALUES('" + bloco + "','" + usuario + "','Não foi encontrada engenharia para o processo',getdate())", myConnection1);
                    mycommlog.ExecuteNonQuery();
                    myConnection1.Close();
                    return "true";
                }
                // Constraint checking on KATVORDEMMP is turned off only for the insert loop;
                // re-enabling with CHECK CONSTRAINT ALL does not revalidate the rows inserted
                // while it was off.
                SqlCommand mycommup = new SqlCommand("ALTER TABLE KATVORDEMMP NOCHECK CONSTRAINT ALL", myConnection1);
                mycommup.ExecuteNonQuery();

                // as restrições voltam a valer depois dos inserts, com ou sem erro
                try
                {
                foreach (DataRow dr in dtfichatec.Rows)
                {
                    // Each input row takes a new key from d.NewKey for IDATVORDEMMATERIAPRIMA.
                    string idatvordemmp = d.NewKey("IDATVORDEMMATERIAPRIMA", "0", "K").ToString();
                    // IDATVMPRELAC stores the run id, which is how RemoveBeneficiamento deletes
                    // these inputs later; QTDUNITARIA is the per-unit amount and QUANTIDADE the
                    // total, both with dot decimals.
                    SqlCommand mycommdprodsum = new SqlCommand("INSERT INTO KATVORDEMMP (IDATVMPRELAC, QTDUNITARIA,IDATIVIDADE,CODMODELO,EFETIVADO,QTFIXA,CODESTRUTURA, " +
                        "IDATVORDEMMATERIAPRIMA, CODCOLIGADA, CODFILIAL, CODORDEM, IDPRODUTO, QUANTIDADE, DATAAPONTAMENTO,RECCREATEDBY, RECCREATEDON) " +
                        "VALUES (" + movidbenef + "," + dr["QTD"].ToString().Replace(",", ".") + ",1,'Base',0,0,'" + dr["FICHA"].ToString() + "'," +
                        "" + idatvordemmp + "," + codcoligada + "," + Session["codfilial"] + ",'" + bloco + "'," + dr["IDPRD"].ToString() + "," + dr["QTDTOTAL"].ToString().Replace(",", ".") + ",getdate(),'" + usuario + "', GETDATE())", myConnection1);
     
                    mycommdprodsum.ExecuteNonQuery();
                }
                }
                finally
                {
                    new SqlCommand("ALTER TABLE KATVORDEMMP CHECK CONSTRAINT ALL", myConnection1).ExecuteNonQuery();
                }
                myConnection1.Close();

                return "true";
            }
            catch (Exception e)
            {

                // Failures after the exit movement are wrapped in CDATA and saved as
                // Logs\ErroRetEntrChapaBenef_<estagio><block>.xml before the message is returned;
                // stages already completed remain.
                string retorno = "<RetornoIncProd><![CDATA[ " + e.Message + "]]></RetornoIncProd>";

                XmlDocument xerror = new XmlDocument();
                xerror.LoadXml(retorno);
                string patherro = AppDomain.CurrentDomain.BaseDirectory + @"\Logs\ErroRetEntrChapaBenef_" + estagio + bloco.Replace(".", "_") + ".xml";
                xerror.Save(patherro);
                myConnection.Close();
                return "Finalizando Ws Entrada: \n" + e.Message;
            }
        }


        /// <summary>
        /// Gera manutenção de forms conforme metadado registrado na ZCONSULTA
        /// </summary>
        /// <param name="fields"></param>
        /// <param name="values"></param>
        /// <param name="key"></param>
        /// <param name="table"></param>
        /// <param name="type"></param>
        /// <param name="codcoligada"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string postform(string fields, string values, string key, string table, string type, string codcoligada)
        {
            // Generic save for the maintenance forms: checks that the table is on a fixed list,
            // turns the JSON key and field texts into parameterized pairs, and then inserts,
            // updates or deletes, adding the session coligada and filial when the table has those
            // columns.
            string strSQL = "";
            string retorno = "";
            // The codcoligada argument is ignored; the session coligada is used for filters and
            // inserts.
            codcoligada = Session["codcoligada"].ToString();
            string codfilial = Session["codfilial"].ToString();
            SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);

            // Each probe returns '1' when the named table has that column and null otherwise; the
            // three answers decide whether CODCOLIGADA, CODFILIAL and audit columns take part in
            // the SQL.
            SqlCommand mycheckFilial = new SqlCommand("SELECT '1' FROM SYSCOLUMNS A, SYSOBJECTS B "+
                                    "WHERE A.ID=B.ID AND A.NAME='CODFILIAL' AND B.NAME=@TABLE ", myConnection);

            SqlCommand mycheckColigada = new SqlCommand("SELECT '1' FROM SYSCOLUMNS A, SYSOBJECTS B " +
                                    "WHERE A.ID=B.ID AND A.NAME='CODCOLIGADA' AND B.NAME=@TABLE ", myConnection);

            SqlCommand mycheckcreate = new SqlCommand("SELECT '1' FROM SYSCOLUMNS A, SYSOBJECTS B " +
                                                        "WHERE A.ID=B.ID AND A.NAME='RECCREATEDON' AND B.NAME=@TABLE ", myConnection);
            mycheckFilial.Parameters.AddWithValue("@TABLE", table);
            mycheckColigada.Parameters.AddWithValue("@TABLE", table);
            mycheckcreate.Parameters.AddWithValue("@TABLE", table);

            // table: uma das tabelas que os formulários gravam; fields e key: pares coluna/valor (JSON) conferidos com as colunas
            // da tabela, os valores como parâmetros de mycomm (values não é mais usado)
            DAO d = new DAO();
            // A table name outside the list, compared case-insensitively, gives an empty column
            // set and the method returns "Tabela inválida" before touching the database; a null
            // table is treated as an empty name.
            HashSet<string> colunas = new[] { "FCFO", "KATIVIDADE", "KEQUIPAMENTO", "KESTRUTURA", "KMAOOBRA", "KPOSTO", "TPRD", "ZCLASSIFICACAO", "ZLOCALIZACAO",
                "ZLOTEPRDAUXMAIN", "ZSDDEFCHAPA", "ZSDDEFEITO", "ZZALTATOR101B", "ZZALTATOR405" }.Contains((table ?? "").ToUpper()) ? d.Colunas(table) : new HashSet<string>();
            if (colunas.Count == 0)
                return "Tabela inválida: " + table;
            SqlCommand mycomm = new SqlCommand("", myConnection);
            // key becomes "COL=value" pairs joined by " AND ", with its values placed on mycomm;
            // the same key text filters update, delete and the audit stamps.
            key = d.Pares(key, colunas, " AND ", mycomm, "k");
            if (type == "insert")
            {
                // The insert branch splits the pairs on ',' and each pair on '=', so it relies on
                // Pares producing values without those characters, e.g. "A=x,B=y" gives fields ",
                // A, B" and values ", x, y"; the leading comma is stripped later by Substring(1).
                string[] pares = d.Pares(fields, colunas, ",", mycomm, "f").Split(',');
                fields = ", " + string.Join(", ", pares.Select(p => p.Split('=')[0]));
                values = ", " + string.Join(", ", pares.Select(p => p.Split('=')[1]));
            }
            else if (type == "update")
                fields = "," + d.Pares(fields, colunas, ", ", mycomm, "f");
            

            // Opened only here, after the table check, so an invalid table never opens a
            // connection.
            myConnection.Open();
            string temfilial = (string)mycheckFilial.ExecuteScalar();
            string temcoligada = (string)mycheckColigada.ExecuteScalar();
            string temcreated = (string)mycheckcreate.ExecuteScalar();

            string coligadafiltro = "";
            // When the table has CODCOLIGADA, every WHERE built below is restricted to the session
            // coligada.
            if (temcoligada == "1")
            {
                coligadafiltro = " AND CODCOLIGADA=" + codcoligada;
            }

            if (type == "update")
            {
                // fields starts with ",", and Substring(1) drops it to leave the SET list.
                strSQL = "UPDATE " + table + " SET " + fields.Substring(1, fields.Length-1) + " WHERE " + key + coligadafiltro;
            }
            else if (type == "insert")
            {
                // For inserts, CODCOLIGADA and CODFILIAL are prepended from the session when the
                // table has them, so the form does not send them itself.
                if (temcoligada == "1")
                {
                    if (temfilial == "1")
                        strSQL = "INSERT INTO " + table + " (CODCOLIGADA, CODFILIAL, " + fields.Substring(1,fields.Length-1) + ") VALUES(" + codcoligada + ", " + codfilial + ", " + values.Substring(1, values.Length - 1) + ")";
                    else
                        strSQL = "INSERT INTO " + table + " (CODCOLIGADA, " + fields.Substring(1, fields.Length - 1) + ") VALUES(" + codcoligada + ", " + values.Substring(1, values.Length - 1) + ")";
                }else
                {
                    if (temfilial == "1")
                        strSQL = "INSERT INTO " + table + " (CODFILIAL, " + fields.Substring(1, fields.Length - 1) + ") VALUES(" + codfilial + ", " + values.Substring(1, values.Length - 1) + ")";
                    else
                        strSQL = "INSERT INTO " + table + " (" + fields.Substring(1, fields.Length - 1) + ") VALUES( " + values.Substring(1, values.Length - 1) + ")";
                }

            }
            else if (type == "delete")
            {
                // Deletes run at once, outside the try, and return "true"; an error here reaches
                // the caller as a SOAP fault.
                strSQL = "DELETE FROM " + table + " WHERE " + key + coligadafiltro;
                mycomm.CommandText = strSQL;
                mycomm.ExecuteNonQuery();
                myConnection.Close();
                return "true";
            }
            mycomm.CommandText = strSQL;
            try
            {
                // KESTRUTURA updates are audited column by column: the row is read before and
                // after the update through clones of mycomm, which carry the key parameters, and
                // every column whose text differs is written to ZLOGFICHATEC. Only the first
                // matching row is compared, and a key that matches nothing throws on Rows[0] after
                // the update has already run.
                if (table == "KESTRUTURA" && type == "update")
                {
                    SqlDataAdapter da = new SqlDataAdapter(mycomm.Clone());
                    da.SelectCommand.CommandText = "SELECT * FROM KESTRUTURA(NOLOCK) WHERE " + key + coligadafiltro;
                    DataSet dsant = new DataSet();
                    da.Fill(dsant);
                    mycomm.ExecuteNonQuery();
                    SqlDataAdapter da1 = new SqlDataAdapter(mycomm.Clone());
                    da1.SelectCommand.CommandText = "SELECT * FROM KESTRUTURA(NOLOCK) WHERE " + key + coligadafiltro;
                    DataSet dsatual = new DataSet();
                    da1.Fill(dsatual);
                    SqlCommand mycommlog = new SqlCommand("", myConnection);
                    foreach (DataColumn c in dsant.Tables[0].Columns)
                    {
                        if (dsant.Tables[0].Rows[0][c.ColumnName].ToString() != dsatual.Tables[0].Rows[0][c.ColumnName].ToString())
                        {
                            strSQL = "INSERT INTO ZLOGFICHATEC (codcoligada,codestrutura, datahora, usuario, campo, valoranterior, valoratual) " +
                                "VALUES(@CODCOLIGADA,@CODESTRUTURA,GETDATE(),@USUARIO,@CAMPO,@ANTERIOR,@ATUAL)";

                            mycommlog.CommandText = strSQL;
                            // Parameters are cleared per changed column because one command object
                            // writes all the log rows.
                            mycommlog.Parameters.Clear();
                            mycommlog.Parameters.AddWithValue("@CODCOLIGADA", Session["codcoligada"]);
                            mycommlog.Parameters.AddWithValue("@CODESTRUTURA", dsant.Tables[0].Rows[0]["CODESTRUTURA"].ToString());
                            mycommlog.Parameters.AddWithValue("@USUARIO", Convert.ToString(Session["user"]));
                            mycommlog.Parameters.AddWithValue("@CAMPO", c.ColumnName);
                            mycommlog.Parameters.AddWithValue("@ANTERIOR", dsant.Tables[0].Rows[0][c.ColumnName].ToString());
                            mycommlog.Parameters.AddWithValue("@ATUAL", dsatual.Tables[0].Rows[0][c.ColumnName].ToString());
                         
                            mycommlog.ExecuteNonQuery();
                        }
                    }
                }
                // KESTRUTURA updates already ran inside the audit block, so they are excluded
                // here; KESTRUTURA inserts run in the next statement.
                if (table != "KESTRUTURA" && (type == "update" || type == "insert"))
                    mycomm.ExecuteNonQuery();

                if (table == "KESTRUTURA" && type == "insert")
                    mycomm.ExecuteNonQuery();

                //expurgar dados anteriores
                if (table == "ZLOTEPRDAUXMAIN")
                {
                    // After a ZLOTEPRDAUXMAIN save, the ZLOTEPRDAUX rows matching the same key are
                    // deleted.
                    strSQL = "DELETE FROM ZLOTEPRDAUX WHERE " + key + coligadafiltro;
                    mycomm.CommandText = strSQL;
                    mycomm.ExecuteNonQuery();
                }

                // Audit columns are stamped in a second statement keyed like the first; for
                // inserts this means the key must identify the new row, or the stamp updates
                // nothing. Only one of the two branches runs per call, so @USUARIO is added once.
                if (temcreated == "1" && type == "update")
                {
                    strSQL = "UPDATE " + table + " SET RECMODIFIEDON=GETDATE(), RECMODIFIEDBY=@USUARIO  WHERE " + key + coligadafiltro;
                    mycomm.Parameters.AddWithValue("@USUARIO", Convert.ToString(Session["user"]));
                    mycomm.CommandText = strSQL;
                    mycomm.ExecuteNonQuery();
                }
                if (temcreated == "1" && type == "insert")
                {
                    strSQL = "UPDATE " + table + " SET RECCREATEDON=GETDATE(), RECCREATEDBY=@USUARIO, RECMODIFIEDON=GETDATE(), RECMODIFIEDBY=@USUARIO  WHERE " + key + coligadafiltro;
                    mycomm.Parameters.AddWithValue("@USUARIO", Convert.ToString(Session["user"]));
                    mycomm.CommandText = strSQL;
                    mycomm.ExecuteNonQuery();
                }
                myConnection.Close();
                return retorno = "true";
            }
            catch (Exception e)
            {
                myConnection.Close();
                retorno = e.Message;
                return retorno;
            }
        }

        


        /// <summary>
        /// Altera dados de consultas de Chapas no cubo do formulario genérico
        /// </summary>
        /// <param name="idlote"></param>
        /// <param name="rglote"></param>
        /// <param name="compb"></param>
        /// <param name="altb"></param>
        /// <param name="m2b"></param>
        /// <param name="compl"></param>
        /// <param name="altl"></param>
        /// <param name="m2l"></param>
        /// <param name="sequencial"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string updatecb(string idlote, string rglote, string compb, string altb, string m2b, string compl, string altl, string m2l, string sequencial)
        {
            // Rewrites one slab's sequence, lot number and measurements in ZLOTEPRDCOMPL and then
            // the lot number in TLOTEPRD, using the session coligada.
            string codcoligada = Session["codcoligada"].ToString();
            // The lot number keeps everything before its first '.' and replaces the rest with the
            // sequence padded to two digits, e.g. "1234.07" with sequence "3" becomes "1234.03"; a
            // number without '.' makes Substring throw outside any try.
            rglote = rglote.Substring(0, rglote.IndexOf('.')) + "." + sequencial.PadLeft(2, '0');
            SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            // The @ names are text tokens filled by string Replace, not SqlParameters; decimal
            // commas become dots, and @RGLOTE sits inside quotes so it becomes a string literal.
            string updatezloteprd = "UPDATE ZLOTEPRDCOMPL SET SEQUENCIALCHAPA=@SEQ, RGLOTE='@RGLOTE',IDAPONTAPRODUCAO=@IDAPONTAPRODUCAO, "+
                "COMPRIMENTOBRUTO=@COMPRIMENTOBRUTO, ALTURABRUTA=@ALTURABRUTA,COMPRIMENTOLIQUIDO=@COMPRIMENTOLIQUIDO, ALTURALIQUIDA=@ALTURALIQUIDA, " +
                "QUANTIDADEBRUTA=@M2B, QUANTIDADELIQUIDA=@M2L " +
                " WHERE IDLOTE=@IDLOTE AND CODCOLIGADA=" + codcoligada;

            SqlCommand mycomm = new SqlCommand(updatezloteprd.Replace("@M2B",m2b.Replace(",",".")).Replace("@M2L", m2l.Replace(",", ".")).Replace("@IDLOTE", idlote).Replace("@RGLOTE", rglote).Replace("@COMPRIMENTOBRUTO", compb.Replace(",", ".")).Replace("@ALTURABRUTA",altb.Replace(",", ".")).Replace("@COMPRIMENTOLIQUIDO", compl.Replace(",", ".")).Replace("@ALTURALIQUIDA", altl.Replace(",", ".")).Replace("@QUANTIDADEBRUTA",m2b.Replace(",", ".")).Replace("@QUANTIDADELIQUIDA",m2l.Replace(",",".")).Replace("@IDAPONTAPRODUCAO",sequencial).Replace("@SEQ",sequencial), myConnection);

            try
            {
                myConnection.Open();
                mycomm.ExecuteNonQuery();
                myConnection.Close();
            }
            catch (Exception e)
            {
                myConnection.Close();
                return e.Message.TrimEnd();
            }

            // Runs only when the first update succeeded, so TLOTEPRD.NUMLOTE is changed only after
            // ZLOTEPRDCOMPL; the connection is reopened because the first block closed it.
            updatezloteprd = "UPDATE TLOTEPRD SET NUMLOTE='@RGLOTE' WHERE IDLOTE=@IDLOTE AND CODCOLIGADA=" + codcoligada;
            mycomm.CommandText = updatezloteprd.Replace("@IDLOTE", idlote).Replace("@RGLOTE", rglote);
            try
            {
                myConnection.Open();
                mycomm.ExecuteNonQuery();
                myConnection.Close();
                return "true";
            }
            catch (Exception e)
            {
                myConnection.Close();
                return e.Message.TrimEnd();
            }
        }

        /// <summary>
        /// Altera registros de consultas de Tiras no cubo do formulario genérico
        /// </summary>
        /// <param name="idlote"></param>
        /// <param name="rglote"></param>
        /// <param name="compb"></param>
        /// <param name="altb"></param>
        /// <param name="m2b"></param>
        /// <param name="compl"></param>
        /// <param name="altl"></param>
        /// <param name="m2l"></param>
        /// <param name="sequencial"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string updatetiras(string idlote, string rglote, string compb, string altb, string m2b, string compl, string altl, string m2l, string sequencial)
        {
            // Writes gross and net length, height and quantity for a strip lot in ZLOTEPRDCOMPL;
            // rglote and sequencial appear only in Replace calls whose tokens are not in this
            // statement.
            string codcoligada = Session["codcoligada"].ToString();
            SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            // Tokens are filled by textual Replace with commas turned into dots, and the coligada
            // comes from the session.
            string updatezloteprd = "UPDATE ZLOTEPRDCOMPL SET " +
                "COMPRIMENTOBRUTO=@COMPRIMENTOBRUTO, ALTURABRUTA=@ALTURABRUTA,COMPRIMENTOLIQUIDO=@COMPRIMENTOLIQUIDO, ALTURALIQUIDA=@ALTURALIQUIDA, " +
                "QUANTIDADEBRUTA=@M2B, QUANTIDADELIQUIDA=@M2L " +
                " WHERE IDLOTE=@IDLOTE AND CODCOLIGADA=" + codcoligada;

            SqlCommand mycomm = new SqlCommand(updatezloteprd.Replace("@M2B", m2b.Replace(",", ".")).Replace("@M2L", m2l.Replace(",", ".")).Replace("@IDLOTE", idlote).Replace("@RGLOTE", rglote).Replace("@COMPRIMENTOBRUTO", compb.Replace(",", ".")).Replace("@ALTURABRUTA", altb.Replace(",", ".")).Replace("@COMPRIMENTOLIQUIDO", compl.Replace(",", ".")).Replace("@ALTURALIQUIDA", altl.Replace(",", ".")).Replace("@QUANTIDADEBRUTA", m2b.Replace(",", ".")).Replace("@QUANTIDADELIQUIDA", m2l.Replace(",", ".")).Replace("@IDAPONTAPRODUCAO", sequencial).Replace("@SEQ", sequencial), myConnection);

            try
            {
                myConnection.Open();
                mycomm.ExecuteNonQuery();
                myConnection.Close();
            }
            catch (Exception e)
            {
                myConnection.Close();
                return e.Message.TrimEnd();
            }

      
            try
            {
                myConnection.Open();
                mycomm.ExecuteNonQuery();
                myConnection.Close();
                return "true";
            }
            catch (Exception e)
            {
                myConnection.Close();
                return e.Message.TrimEnd();
            }
        }

        /// <summary>
        /// Checa login para Android
        /// </summary>
        /// <param name="user"></param>
        /// <param name="password"></param>
        /// <param name="ip"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string CheckLogin(string user, string password, string ip)
        {
            // The coligada must already be in the session; this line is outside the try, so a
            // missing entry surfaces as a SOAP fault.
            string codcoligada = Session["codcoligada"].ToString();
            string codfilial = ConfigurationManager.AppSettings["filialindustria"].ToString();
            DAO dao = new DAO();

            try
            {
                SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
                // CODUSUARIO is passed as a parameter and null becomes an empty string; only
                // active users (STATUS 1) are found.
                SqlCommand mycomm = new SqlCommand("SELECT SENHA FROM GUSUARIO(NOLOCK) WHERE CODUSUARIO=@CODUSUARIO AND STATUS=1 ", myConnection);
                mycomm.Parameters.AddWithValue("@CODUSUARIO", user ?? "");
                myConnection.Open();
                object oldpassword = mycomm.ExecuteScalar();

                // An unknown or inactive user gets "false" before any password check.
                if (oldpassword == null) {
                    return "false";
                }

                mycomm.CommandText = "SELECT LEFT(NOME,10) NOME FROM GUSUARIO(NOLOCK) WHERE CODUSUARIO=@CODUSUARIO AND STATUS=1";
                string usuario = mycomm.ExecuteScalar().ToString();
                
                // When the user has no GPERMIS row for the coligada, ExecuteScalar returns null
                // and ToString throws, so the caller receives the exception text rather than
                // "true" or "false".
                mycomm.CommandText = "SELECT TOP 1  SUPERVISOR FROM GPERMIS(NOLOCK) WHERE  CODUSUARIO=@CODUSUARIO AND CODCOLIGADA=" + codcoligada;
                string supervisor = mycomm.ExecuteScalar().ToString();

                myConnection.Close();
                // SRMSCriptografia.CheckPassword compares the stored SENHA with the password sent;
                // its result alone decides between "true" and "false".
                SRMSCriptografia enc = new SRMSCriptografia();
                if (enc.CheckPassword(oldpassword.ToString(),password))
                {
                    return "true";
                }

                return "false";
            }
            catch (Exception e)
            {
                return e.Message.TrimEnd();
            }
        }

        /// <summary>
        /// Envio de movimento de produção (sem implementação, retorna vazio)
        /// </summary>
        /// <param name="codordem"></param>
        /// <param name="tipo"></param>
        /// <returns></returns>
        protected string postMovProd(string codordem, string tipo)
        {

            return "";
        }

        /// <summary>
        /// Envia XML de baixa de insumo via WS para o ERP (parametros - xmlinsumos, bloco(KORDEM), usuario, codcoligada)
        /// </summary>
        /// <param name="xmlinsumos"></param>
        /// <param name="bloco"></param>
        /// <param name="user"></param>
        /// <param name="codcoligada"></param>
        /// <returns></returns>
        protected string callwsbaixainsumo(string xmlinsumos, string bloco, string user, string codcoligada)
        {
            // Builds and posts an ERP input consumption movement from an XML list of items; unlike
            // the web methods it throws when the stock location is missing, so its caller must
            // catch.
            string codfilial = ConfigurationManager.AppSettings["filialindustria"].ToString();
            DAO dao = new DAO();
            string strmovimento = "";
            string dataemissao = "";
            int nseq = 1;

            SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            SqlCommand mycomm = new SqlCommand("", myConnection);
            myConnection.Open();


            DataSet ds = new DataSet();
            // xmlinsumos must parse to a first table with Idprd, Quantidade and Data columns; the
            // emission date is the Data of the last row read.
            ds.ReadXml(new StringReader(xmlinsumos));


            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                // Items are numbered from 1 in NSEQITMMOV and NUMEROSEQUENCIAL, and quantities
                // switch decimal commas to dots; coligada and filial are written as the literal 1
                // regardless of the arguments.
                strmovimento = strmovimento +
                               @"<TITMMOV>   
                               <CODCOLIGADA>1</CODCOLIGADA>
                               <IDMOV>-1</IDMOV>                
                               <CODFILIAL>1</CODFILIAL>      
                               <CODLOC></CODLOC>       
                               <NSEQITMMOV>" + nseq.ToString() + @"</NSEQITMMOV>
                               <NUMEROSEQUENCIAL>" + nseq.ToString() + @"</NUMEROSEQUENCIAL>
                               <IDPRD>" + dr["Idprd"] + @"</IDPRD>          
                               <QUANTIDADE>" + dr["Quantidade"].ToString().Replace(",", ".") + @"</QUANTIDADE> 
                             </TITMMOV>";

                dataemissao = dr["Data"].ToString();
                nseq++;
            }

            wstotvs.RM_IwsDataServer wsData = new wstotvs.RM_IwsDataServer();
            wsData.Url = ConfigurationManager.AppSettings["urlwstotvs"] + "/wsDataServer/IwsDataServer";
            wsData.PreAuthenticate = true;
            wsData.Credentials = new NetworkCredential(ConfigurationManager.AppSettings["userwstotvs"], ConfigurationManager.AppSettings["senhawstotvs"]);
            string xml = "";
            string xmlschema = "";

            mycomm.CommandText = "SELECT TOP 1 CODLOCAL FROM KLOCALESTOQUE(NOLOCK) WHERE CODCOLIGADA=" + codcoligada + " AND TIPOLOCAL='M' AND CODFILIAL="+codfilial;
            // The cast gives null when no location of TIPOLOCAL 'M' exists for the filial, and
            // both null and empty raise the exception below.
            string localestoque = (string)mycomm.ExecuteScalar();

            if(localestoque=="" || localestoque == null)
            {
                throw new Exception("Parâmetro de Local de Estoque não Encontrado !");
            }

            // The reserve transfer movement type is preferred, falling back to the exit type when
            // it is NULL.
            mycomm.CommandText = "SELECT TOP 1 COALESCE(CODTMVTRANSFESTQRESERVA, CODTMVSAIDA) FROM KPARAMETROSFACTOR(NOLOCK) WHERE CODCOLIGADA=" + codcoligada;
            string tmvsaida = mycomm.ExecuteScalar().ToString();

            // The text has a closing MovMovimento tag but no opening one; the opening tag comes
            // from the schema once its closing tag is removed, so the later Replace of the opening
            // tag on this text matches nothing.
            xml = @"<Context>
                  <CodColigada>" + codcoligada + @"</CodColigada>
                  <CodUsuario>" + user + @"</CodUsuario>
                  <CodSistema>T</CodSistema>
                  </Context>
                  <TMOV>
                    <CODCOLIGADA>1</CODCOLIGADA>
                    <IDMOV>-1</IDMOV>
                    <CODFILIAL>1</CODFILIAL>
                    <CODLOC>" + localestoque + @"</CODLOC>
                    <CODTMV>" + tmvsaida + @"</CODTMV>
                    <TIPO>P</TIPO>
                    <STATUS>N</STATUS>
                    <DATAEMISSAO>" + Convert.ToDateTime(dataemissao).ToString("yyyy-MM-dd") + @"</DATAEMISSAO>
                    <DATASAIDA>" + Convert.ToDateTime(dataemissao).ToString("yyyy-MM-dd") + @"</DATASAIDA>
                    <CODMOEVALORLIQUIDO>R$</CODMOEVALORLIQUIDO>
                    <FLAGPROCESSADO>0</FLAGPROCESSADO>
                    <STSEMAIL>0</STSEMAIL>
                    <INTEGRADOAUTOMACAO>101</INTEGRADOAUTOMACAO>
                    <INTEGRAAPLICACAO>K</INTEGRAAPLICACAO>
                    <OBSERVACAO></OBSERVACAO>
                  </TMOV>
                  " + strmovimento + @"
                 <TMOVCOMPL>
                    <CODCOLIGADA>1</CODCOLIGADA>
                    <IDMOV>-1</IDMOV>
                  </TMOVCOMPL>
               </MovMovimento>";

            try
            {
                // Schema errors go back as plain messages; the schema and the save use the context
                // coligada 1.
                xmlschema = wsData.GetSchema("MovMovimentoTBCData", "CODCOLIGADA=1;CODSISTEMA=T;CODUSUARIO=" + user);
            }
            catch (Exception e)
            {
                return e.Message;
            }
            xml = xmlschema.Replace("</MovMovimento>", "") + xml.Replace("<MovMovimento>", "");

            try
            {
                // The reply is saved as Logs\BaixaInsumoBenef_<bloco>.xml wrapped in CDATA; a
                // reply longer than 11 characters is returned as the error, and a short id reply
                // gives "true".
                string saida = wsData.SaveRecord("MovMovimentoTBCData", xml, "CODCOLIGADA=1;CODSISTEMA=T;CODUSUARIO=" + user);
                string pathxml = AppDomain.CurrentDomain.BaseDirectory + @"\Logs\BaixaInsumoBenef_" + bloco + ".xml";

                XmlDocument xret = new XmlDocument();
                xret.LoadXml("<Result><![CDATA[" + saida + "]]></Result>");
                xret.Save(pathxml);

                if (saida.Length>11)
                     return saida;

                return "true";

            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        /// <summary>
        /// Salva Matéria Prima para uma KORDEM
        /// </summary>
        /// <param name="identificator"></param>
        /// <param name="idprdorigem"></param>
        /// <param name="fichatec"></param>
        /// <param name="quantity"></param>
        /// <param name="quantity2"></param>
        /// <param name="quantity3"></param>
        /// <param name="order"></param>
        /// <param name="user"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string SaveAptMat(string identificator, string idprdorigem, string fichatec, string quantity, string quantity2, string quantity3, string order, string user, string password)
        {
            // Adds one input (raw material) row to an order's activity in KATVORDEMMP, copying the
            // activity id from KATVORDEM.
            string codfilial = Session["codfilial"].ToString();
            DAO dao = new DAO();
            string codcoligada = Session["codcoligada"].ToString();
            // The key is taken before the insert runs and is used up even when the insert fails or
            // finds no activity.
            string idatvordemmp = dao.NewKey("IDATVORDEMMATERIAPRIMA", "0", "K").ToString();

            SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            myConnection.Open();
            // INSERT ... SELECT TOP 1 reads the activity of the order and structure; when none
            // exists no row is inserted and the method still returns "true". idprdorigem fills
            // IDATVMPRELAC, identificator the product, quantity the quantity, quantity2
            // QTDANTERIOR and quantity3 the unit amount, all with dot decimals.
            SqlCommand mycommdprodsum = new SqlCommand("INSERT INTO KATVORDEMMP (IDATVMPRELAC, QTDUNITARIA,IDATIVIDADE,CODMODELO,EFETIVADO,QTFIXA,CODESTRUTURA, " +
            "IDATVORDEMMATERIAPRIMA, CODCOLIGADA, CODFILIAL, CODORDEM, IDPRODUTO, QUANTIDADE,QTDANTERIOR, DATAAPONTAMENTO,RECCREATEDBY) " +
            "SELECT TOP 1 " + idprdorigem + ",  " + quantity3.Replace(",",".") + ",IDATVORDEM,'Base',0,0,'" + fichatec + "'," +
            "" + idatvordemmp + "," + codcoligada + "," + codfilial + ",'" + order + "'," + identificator + "," + quantity.Replace(",",".") + ", " + quantity2.Replace(",", ".") + ", getdate(),'" + user + "' " +
            "FROM KATVORDEM(NOLOCK) WHERE CODORDEM='" + order + "' AND CODESTRUTURA='" + fichatec + "' AND CODCOLIGADA=" + codcoligada +"", myConnection);
            
            try
            {
                mycommdprodsum.ExecuteNonQuery();
                myConnection.Close();
                return "true";
            }
            catch(Exception e)
            {
                // Each failure overwrites the same ErroAptSerradaInsumo.txt with the latest
                // message.
                string pathxml = AppDomain.CurrentDomain.BaseDirectory + @"\Logs\ErroAptSerradaInsumo.txt";
                File.WriteAllText(pathxml, e.Message);
                myConnection.Close();
                return e.Message.TrimEnd();
            }
        }

        /// <summary>
        /// Salva dados de cavaletes, tiras e chapas conforme o dataserver informado (dataserver, xmldata, context)
        /// </summary>
        /// <param name="dataserver"></param>
        /// <param name="xmldata"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string SaveRecord(string dataserver, string xmldata, string context)
        {
            // Dispatches on dataserver to four handlers that take an XML payload and a context
            // text; each returns "true", "false" or an "Erro:" message.
            string codcoligada = Session["codcoligada"].ToString();

                //Checar se a variavel é vazia
                if (dataserver == "" || xmldata == "" || context == "")
                {
                    // Any empty argument stops processing before the session data is used further.
                    return "Erro: \nVerifique os parâmetros de consumo do webservice";
                }

                //Lote Produção {BundleDataServer}
                //Tiras {TirasDataServer}
                if (dataserver == "BundleDataServer")
                {
               
                    // context is "<something>;NEW=true" for new records; a context without ';'
                    // makes contexto[1] throw outside the try, surfacing as a SOAP fault.
                    bool newLote = false;
                    String[] contexto = context.Split(';');
                    if (contexto[1] == "NEW=true")
                    {
                        newLote = true;
                    }

                    // The payload needs a ZCAVALETE table with one easel row and a ZLOTEPRDCOMPL
                    // table with the IDLOTE of every slab meant to be on the easel; LoadXml
                    // rejects malformed text before ReadXml infers the tables.
                    XmlDocument xdoc = new XmlDocument();
                    SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);

                    try
                    {
                        xdoc.LoadXml(xmldata);
                        DataSet ds = new DataSet();
                        ds.ReadXml(new StringReader(xmldata));
                        DataTable dtsavemedidas = ds.Tables["ZCAVALETE"].Copy();
                        DataTable dtlotes = ds.Tables["ZLOTEPRDCOMPL"].Copy();
                        //Dados do Cavalete
                        String cavalete = dtsavemedidas.Rows[0]["CODCAVALETE"].ToString();
                        String pesobruto = dtsavemedidas.Rows[0]["PESOBRUTO"].ToString();
                        String pesoliquido = dtsavemedidas.Rows[0]["PESOLIQUIDO"].ToString();
                        String observacao = dtsavemedidas.Rows[0]["OBSERVACAO"].ToString();
                        String classificacao = dtsavemedidas.Rows[0]["CODCLASSIFICACAO"].ToString();
                        String localizacao = dtsavemedidas.Rows[0]["CODLOCCAVALETE"].ToString();
                        //Lógica
                        String strIdloteSequencia = ""; //Variável que armazena os códigos dos lotes 

                        // The list is built as ", id, id" and later placed after a 0 inside IN
                        // (...), so the leading comma stays valid, e.g. lots 101 and 102 give IN
                        // (0 , 101, 102).
                        foreach (DataRow item in dtlotes.Rows) //Percorrendo as linhas da tabela
                        {
                            strIdloteSequencia = strIdloteSequencia + ", " + item["IDLOTE"];
                        };

                        // Weights are parsed with the server culture; gross below net is refused
                        // before any write.
                        if (Convert.ToDecimal(pesobruto) < Convert.ToDecimal(pesoliquido))
                        {
                            return "Erro: Peso Bruto não pode ser menor que o Peso Líquido ";
                        }

                        if (cavalete == "")
                        {
                            return "false";
                        }

                        myConnection.Open();
                        SqlCommand mycomm = new SqlCommand("", myConnection);
                        DAO dao = new DAO();

                        // For each submitted slab whose current easel differs from this one, a
                        // ZLOGLOTEPRD row records the change; a slab with no easel logs an empty
                        // previous value, and rows without IDLOTE are skipped.
                        foreach (DataRow itens1 in dtlotes.Rows) //Percorrendo as linhas da tabela
                        {
                            if (itens1["IDLOTE"].ToString() == "")
                            {
                                continue;
                            }

                            // A log key is taken for every slab with an IDLOTE, including those
                            // skipped just after because the easel is unchanged.
                            String idlog = dao.NewKey("IDLOG", "1", "Z").ToString();

                            mycomm.CommandText = "SELECT CODCAVALETE FROM ZLOTEPRDCOMPL(NOLOCK) WHERE CODCOLIGADA=" + codcoligada + " AND  IDLOTE=" + itens1["IDLOTE"].ToString();

                            Object anterior = mycomm.ExecuteScalar();

                            if (anterior.ToString() == cavalete)
                            {
                                continue;
                            }

                            mycomm.CommandText = @"INSERT INTO ZLOGLOTEPRD (CODCOLIGADA,IDLOTE,IDLOG,CAMPO,TABELA,VALORATUAL, VALORANTERIOR, USUARIO,DATAHORA) 
                            VALUES (" + codcoligada + "," + itens1["IDLOTE"].ToString() + "," + idlog + ",'CODCAVALETE','ZLOTEPRDCOMPL','" + cavalete + "','" + anterior.ToString() + "','" + Session["user"] + "',getdate())";

                            mycomm.ExecuteNonQuery();


                        }
                        // Slabs currently on this easel but absent from the payload are logged as
                        // removed: empty current value, the easel as previous value.
                        mycomm.CommandText = "SELECT IDLOTE FROM ZLOTEPRDCOMPL(NOLOCK) WHERE CODCOLIGADA=" + codcoligada + " AND  CODCAVALETE='" + cavalete + "'";

                        DataSet ds1 = new DataSet();
                        SqlDataAdapter da = new SqlDataAdapter();
                        da.SelectCommand = mycomm;
                        da.Fill(ds1);

                        bool comparer;

                        foreach (DataRow dr in ds1.Tables[0].Rows)
                        {
                            comparer = true;

                            foreach (DataRow dritens in dtlotes.Rows) //Percorrendo as linhas da tabela
                            {
                                if (dritens["IDLOTE"].ToString() == dr["IDLOTE"].ToString())
                                {
                                   comparer = false;
                                }
                            }

                            if (comparer == true)
                            {

                                
                                String idlog2 = dao.NewKey("IDLOG", "1", "Z").ToString();

                                mycomm.CommandText = @"INSERT INTO ZLOGLOTEPRD (CODCOLIGADA,IDLOTE,IDLOG,CAMPO,TABELA,VALORATUAL, VALORANTERIOR, USUARIO,DATAHORA) 
                            VALUES (" + codcoligada + "," + dr["IDLOTE"].ToString() + "," + idlog2 + ",'CODCAVALETE','ZLOTEPRDCOMPL','','" + cavalete + "','" + Session["user"] + "',getdate())";

                                mycomm.ExecuteNonQuery();
                            
                            }
                         }
                        // For an existing easel, every slab is first detached and then the
                        // submitted list is attached, so removal and addition both come from this
                        // order; reversing the two statements would detach the new list too.
                        if(newLote == false)
                        {
                            mycomm.CommandText = @"UPDATE ZLOTEPRDCOMPL SET CODCAVALETE=NULL WHERE CODCAVALETE='" + cavalete + "' AND CODCOLIGADA=" + Session["codcoligada"];
                            mycomm.ExecuteNonQuery();
                        }


                        if (strIdloteSequencia != ", " && newLote == false)
                        {
                            mycomm.CommandText = "UPDATE ZLOTEPRDCOMPL SET CODCAVALETE='" + cavalete + "' WHERE IDLOTE IN (0 " + strIdloteSequencia + ") AND CODCOLIGADA=" + codcoligada;
                            mycomm.ExecuteNonQuery();
                        }

                       //** ZCAVALETE *//
                       if (newLote == false)
                    {
                        // Besides the sent fields, the easel's derived columns are rebuilt from
                        // its slabs: thickness, description and block from one slab, QTDEMAXLOTES
                        // as a count and TOTALM2 as the rounded sum of net quantities. The
                        // description drops the words CHAPA, GRANITO and " DE ", e.g. "CHAPA DE
                        // GRANITO PRETO" becomes " PRETO".
                        mycomm.CommandText = @"UPDATE ZCAVALETE SET PESOBRUTO=" + pesobruto.Replace(",",".") + ", DTHRULTALTERACAO= GETDATE() , CODLOCCAVALETE= '" + localizacao + 
                                                "', USERULTALTERACAO= '" + Session["user"] + "', OBSERVACAO= '" + observacao + "' , CODCLASSIFICACAO= '" + classificacao + "' , PESOLIQUIDO=" + pesoliquido.Replace(",",".") + 
                                                ",  ESPESSURA = (SELECT TOP 1 ESPESSURALIQUIDA FROM ZLOTEPRDCOMPL(NOLOCK) WHERE CODCAVALETE='"+ cavalete + "'), " +
                                              " DESCRICAO = (SELECT TOP 1 REPLACE(REPLACE(REPLACE(DESCRICAOLOTE,'CHAPA',''),'GRANITO',''),' DE ','') FROM ZLOTEPRDCOMPL(NOLOCK) WHERE CODCAVALETE='" + cavalete + "'), " +
                                              " QTDEMAXLOTES = (SELECT COUNT(IDLOTE) FROM ZLOTEPRDCOMPL(NOLOCK) WHERE CODCAVALETE='" + cavalete + "'), " +
                                              " TOTALM2 = (SELECT ROUND(SUM(QUANTIDADELIQUIDA),3) FROM ZLOTEPRDCOMPL(NOLOCK) WHERE CODCAVALETE='" + cavalete + "'), " +
                                              " BLOCO = (SELECT TOP 1 NUMBLORIGEM FROM ZLOTEPRDCOMPL(NOLOCK) WHERE CODCAVALETE='" + cavalete + "')  WHERE CODCAVALETE='" + cavalete + "' AND CODCOLIGADA=" + codcoligada;
                        mycomm.ExecuteNonQuery();
                    }
                    else
                    {
                        // A new easel is inserted first and its slabs attached afterwards, so the
                        // derived columns are computed only in the later UPDATE, once the slabs
                        // point to it.
                        mycomm.CommandText = @"INSERT INTO ZCAVALETE (CODLOCCAVALETE, ATIVO, CODCOLIGADA, CODCAVALETE, PESOBRUTO, PESOLIQUIDO, DATACRIACAO, USUARIOCRIACAO, OBSERVACAO, CODCLASSIFICACAO ) 
                        VALUES('" + localizacao + "',1," + Session["codcoligada"] + ",'" + cavalete + "'," + pesobruto + ", " + pesoliquido + ", GETDATE(),'" + Session["user"] + "','"+observacao+"','"+classificacao+"') ";
                        mycomm.ExecuteNonQuery();

                        if (strIdloteSequencia != ", ")
                        {

                                mycomm.CommandText = "UPDATE ZLOTEPRDCOMPL SET CODCAVALETE='" + cavalete + "' WHERE IDLOTE IN (0 " + strIdloteSequencia + ") AND CODCOLIGADA=" + codcoligada;
                                mycomm.ExecuteNonQuery();
                            }

                        // Same derived-column rebuild as for an existing easel: slab count,
                        // rounded total area, thickness, description and origin block.
                        mycomm.CommandText = "UPDATE ZCAVALETE SET  ESPESSURA = (SELECT TOP 1 ESPESSURALIQUIDA FROM ZLOTEPRDCOMPL(NOLOCK) WHERE CODCAVALETE='" + cavalete + "'), " +
                                              " DESCRICAO = (SELECT TOP 1 REPLACE(REPLACE(REPLACE(DESCRICAOLOTE,'CHAPA',''),'GRANITO',''),' DE ','') FROM ZLOTEPRDCOMPL(NOLOCK) WHERE CODCAVALETE='" + cavalete + "'), " +
                                              " QTDEMAXLOTES = (SELECT COUNT(IDLOTE) FROM ZLOTEPRDCOMPL(NOLOCK) WHERE CODCAVALETE='" + cavalete + "'), " +
                                              " TOTALM2 = (SELECT ROUND(SUM(QUANTIDADELIQUIDA),3) FROM ZLOTEPRDCOMPL(NOLOCK) WHERE CODCAVALETE='" + cavalete + "'), " +
                                              " BLOCO = (SELECT TOP 1 NUMBLORIGEM FROM ZLOTEPRDCOMPL(NOLOCK) WHERE CODCAVALETE='" + cavalete + "')  WHERE CODCAVALETE='" + cavalete + "'  AND CODCOLIGADA=" + codcoligada;
                        mycomm.ExecuteNonQuery();
                    }

                        myConnection.Close();

                        return "true";

                    }
                    catch (Exception e)
                    {
                        myConnection.Close();
                        return "Erro: ao atualizar cavaletes " + e.Message;
                    }
                }
                else if (dataserver == "TirasDataServer")
                {
                    // Strip boxes live in ZLOTEPRDAUXMAIN keyed by NUMBOX; the strip lines
                    // themselves (ZLOTEPRDAUX) are not written here, only counted.
                    bool newLote = false;
                    String[] contexto = context.Split(';');
                    if (contexto[1] == "NEW=true")
                    {
                        newLote = true;
                    }

                    XmlDocument xdoc = new XmlDocument();
                    SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);

                    try
                    {
                        xdoc.LoadXml(xmldata);
                        DataSet ds = new DataSet();
                        ds.ReadXml(new StringReader(xmldata));
                        // The payload needs a ZCAVALETE row with CODCAVALETE, PESOBRUTO,
                        // PESOLIQUIDO and CODCLASSIFICACAO, plus a ZLOTEPRDCOMPL table.
                        DataTable dtsavemedidas = ds.Tables["ZCAVALETE"].Copy();
                        DataTable dtlotes = ds.Tables["ZLOTEPRDCOMPL"].Copy();
                        //Dados do Cavalete
                        String cavalete = dtsavemedidas.Rows[0]["CODCAVALETE"].ToString();
                        String pesobruto = dtsavemedidas.Rows[0]["PESOBRUTO"].ToString();
                        String pesoliquido = dtsavemedidas.Rows[0]["PESOLIQUIDO"].ToString();
                        String classificacaoId = dtsavemedidas.Rows[0]["CODCLASSIFICACAO"].ToString();

                        if (Convert.ToDecimal(pesobruto) < Convert.ToDecimal(pesoliquido))
                        {
                            return "Erro: Peso Bruto não pode ser menor que o Peso Líquido ";
                        }

                        if (cavalete == "")
                        {
                            return "false";
                        }

                        myConnection.Open();
                        SqlCommand mycomm = new SqlCommand("", myConnection);

                            // Both branches end with the same UPDATE, which recounts strips and
                            // resums M2 from ZLOTEPRDAUX for the box.
                            if (newLote == false)
                            {
                                mycomm.CommandText = @"UPDATE ZLOTEPRDAUXMAIN SET PESOBRUTO=" + pesobruto.Replace(",", ".") + ", CODCLASSIFICACAO= '" + classificacaoId + "' , PESOLIQUIDO=" + pesoliquido.Replace(",", ".") + ", usuarioupdate='" + Session["user"] + "', dataupdate=getdate(), " +
                                                      " QUANTIDADE = (SELECT COUNT(IDLOTE) FROM ZLOTEPRDAUX(NOLOCK) WHERE NUMBOX='" + cavalete + "'), " +
                                                      " M2 = (SELECT ROUND(SUM(M2),3) FROM ZLOTEPRDAUX(NOLOCK) WHERE NUMBOX='" + cavalete + "')  WHERE NUMBOX='" + cavalete + "'   ";
                                mycomm.ExecuteNonQuery();
                            }
                            else
                            {
                                // A new box starts with QUANTIDADE and M2 at zero and the first
                                // context segment as update user; the update that follows replaces
                                // the zeros with the real totals.
                                mycomm.CommandText = @"INSERT INTO ZLOTEPRDAUXMAIN (PESOBRUTO, PESOLIQUIDO, CODCOLIGADA, NUMBOX, DATAINCLUSAO, USUARIOINC, QUANTIDADE, M2,DATAUPDATE, USUARIOUPDATE ) 
                            VALUES(" + pesobruto + "," + pesoliquido + ", " + Session["codcoligada"] + " ,'" + cavalete + "',GETDATE(),'" + Session["user"] + "',0,0,GETDATE(),'" + contexto[0] + "') ";
                                mycomm.ExecuteNonQuery();

                                //update

                                mycomm.CommandText = @"UPDATE ZLOTEPRDAUXMAIN SET PESOBRUTO=" + pesobruto.Replace(",", ".") + ", CODCLASSIFICACAO= '" + classificacaoId + "' , PESOLIQUIDO=" + pesoliquido.Replace(",", ".") + ", usuarioupdate='" + Session["user"] + "', dataupdate=getdate(), " +
                                                      " QUANTIDADE = (SELECT COUNT(IDLOTE) FROM ZLOTEPRDAUX(NOLOCK) WHERE NUMBOX='" + cavalete + "'), " +
                                                      " M2 = (SELECT ROUND(SUM(M2),3) FROM ZLOTEPRDAUX(NOLOCK) WHERE NUMBOX='" + cavalete + "')  WHERE NUMBOX='" + cavalete + "'   ";
                                mycomm.ExecuteNonQuery();
                            }

                        myConnection.Close();

                        return "true";

                    }
                    catch (Exception e)
                    {
                        myConnection.Close();
                        return "Erro: layout xml inválido. " + e.Message;
                    }
                }
                else if (dataserver == "UserDataServer")
                {
                     // Follows the easel handler without change logs: the payload's GUSUARIO table
                     // supplies easel and weights, and the ZLOTEPRDCOMPL table the slab list.
                     bool newLote = false;
                     String[] contexto = context.Split(';');
                     if (contexto[1] == "NEW=true")
                     {
                        newLote = true;
                     }

                    XmlDocument xdoc = new XmlDocument();
                    SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);

                    try
                    {
                        xdoc.LoadXml(xmldata);
                        DataSet ds = new DataSet();
                        ds.ReadXml(new StringReader(xmldata));
                        DataTable dtsavemedidas = ds.Tables["GUSUARIO"].Copy();
                        DataTable dtlotes = ds.Tables["ZLOTEPRDCOMPL"].Copy();
                        //Dados do Cavalete
                        String cavalete = dtsavemedidas.Rows[0]["CODCAVALETE"].ToString();
                        String pesobruto = dtsavemedidas.Rows[0]["PESOBRUTO"].ToString();
                        String pesoliquido = dtsavemedidas.Rows[0]["PESOLIQUIDO"].ToString();
                        //Lógica
                        String strIdloteSequencia = ""; //Variável que armazena os códigos dos lotes 

                        foreach (DataRow item in dtlotes.Rows) //Percorrendo as linhas da tabela
                        {
                            strIdloteSequencia = strIdloteSequencia + ", " + item["IDLOTE"];
                        };

                        if (Convert.ToDecimal(pesobruto) < Convert.ToDecimal(pesoliquido))
                        {
                            return "Erro: Peso Bruto não pode ser menor que o Peso Líquido ";
                        }

                        if (cavalete == "")
                        {
                            return "false";
                        }

                        myConnection.Open();
                        SqlCommand mycomm = new SqlCommand("", myConnection);

                        // With a non-empty list the easel is cleared and then reassigned, which is
                        // what removes slabs not sent.
                        if (strIdloteSequencia != "")
                        {
                            mycomm.CommandText = "UPDATE ZLOTEPRDCOMPL SET CODCAVALETE=NULL WHERE CODCAVALETE='" + cavalete + "' AND CODCOLIGADA=" + codcoligada;
                            mycomm.ExecuteNonQuery();

                            mycomm.CommandText = "UPDATE ZLOTEPRDCOMPL SET CODCAVALETE='" + cavalete + "' WHERE IDLOTE IN (0 " + strIdloteSequencia + ") AND CODCOLIGADA=" + codcoligada;
                            mycomm.ExecuteNonQuery();
                        }

                        //** ZCAVALETE *//
                        if (newLote == false)
                        {
                            // Refreshes weights and the derived easel columns from the slabs now
                            // attached.
                            mycomm.CommandText = @"UPDATE ZCAVALETE SET PESOBRUTO=" + pesobruto.Replace(",", ".") + ", PESOLIQUIDO=" + pesoliquido.Replace(",", ".") + ",  ESPESSURA = (SELECT TOP 1 ESPESSURALIQUIDA FROM ZLOTEPRDCOMPL(NOLOCK) WHERE CODCAVALETE='" + cavalete + "'), " +
                                                  " DESCRICAO = (SELECT TOP 1 REPLACE(REPLACE(REPLACE(DESCRICAOLOTE,'CHAPA',''),'GRANITO',''),' DE ','') FROM ZLOTEPRDCOMPL(NOLOCK) WHERE CODCAVALETE='" + cavalete + "'), " +
                                                  " QTDEMAXLOTES = (SELECT COUNT(IDLOTE) FROM ZLOTEPRDCOMPL(NOLOCK) WHERE CODCAVALETE='" + cavalete + "'), " +
                                                  " TOTALM2 = (SELECT ROUND(SUM(QUANTIDADELIQUIDA),3) FROM ZLOTEPRDCOMPL(NOLOCK) WHERE CODCAVALETE='" + cavalete + "'), " +
                                                  " BLOCO = (SELECT TOP 1 NUMBLORIGEM FROM ZLOTEPRDCOMPL(NOLOCK) WHERE CODCAVALETE='" + cavalete + "')  WHERE CODCAVALETE='" + cavalete + "'   ";
                            mycomm.ExecuteNonQuery();
                        }
                        else
                        {
                            // A new easel row is inserted and its derived columns filled by the
                            // following UPDATE.
                            mycomm.CommandText = @"INSERT INTO ZCAVALETE (ATIVO, CODCOLIGADA, CODCAVALETE, PESOBRUTO, PESOLIQUIDO, DATACRIACAO, USUARIOCRIACAO ) 
                            VALUES(1," + Session["codcoligada"] + ",'" + cavalete + "'," + pesobruto + ", " + pesoliquido + ", GETDATE(),'" + Session["user"] + "') ";
                            mycomm.ExecuteNonQuery();



                            mycomm.CommandText = "UPDATE ZCAVALETE SET  ESPESSURA = (SELECT TOP 1 ESPESSURALIQUIDA FROM ZLOTEPRDCOMPL(NOLOCK) WHERE CODCAVALETE='" + cavalete + "'), " +
                                                  " DESCRICAO = (SELECT TOP 1 REPLACE(REPLACE(REPLACE(DESCRICAOLOTE,'CHAPA',''),'GRANITO',''),' DE ','') FROM ZLOTEPRDCOMPL(NOLOCK) WHERE CODCAVALETE='" + cavalete + "'), " +
                                                  " QTDEMAXLOTES = (SELECT COUNT(IDLOTE) FROM ZLOTEPRDCOMPL(NOLOCK) WHERE CODCAVALETE='" + cavalete + "'), " +
                                                  " TOTALM2 = (SELECT ROUND(SUM(QUANTIDADELIQUIDA),3) FROM ZLOTEPRDCOMPL(NOLOCK) WHERE CODCAVALETE='" + cavalete + "'), " +
                                                  " BLOCO = (SELECT TOP 1 NUMBLORIGEM FROM ZLOTEPRDCOMPL(NOLOCK) WHERE CODCAVALETE='" + cavalete + "')  WHERE CODCAVALETE='" + cavalete + "'   ";
                            mycomm.ExecuteNonQuery();
                        }
                        myConnection.Close();

                        return "true";

                    }
                    catch (Exception e)
                    {
                        myConnection.Close();
                        return "Erro: layout xml inválido. " + e.Message;
                    }
                }
                /* Altera características de um conjunto de chapas */
                else if (dataserver == "ChangeSlabsProcess")
                {
                    
                    // Applies the same changes to a set of slabs: the CARACTERISTICAS row says
                    // what to change, and the CHAPAS rows list the slabs by IDLOTE.
                    String[] contexto = context.Split(';');
                    String strIdloteSequencia = ""; //Variável que armazena os códigos dos lotes 
                    String strSQL = "";
                    String strSQL1 = "";

                    XmlDocument xdoc = new XmlDocument();

                    SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
                    myConnection.Open();
                    try
                    {
                       
                        xdoc.LoadXml(xmldata);
                        DataSet ds = new DataSet();
                        ds.ReadXml(new StringReader(xmldata));
                        DataTable dtcaracteristicas = ds.Tables["CARACTERISTICAS"].Copy();
                        DataTable dtlotes = ds.Tables["CHAPAS"].Copy();
                        //Lógica
                        foreach (DataRow item in dtlotes.Rows) //Percorrendo as linhas da tabela
                        {
                            strIdloteSequencia = strIdloteSequencia + ", " + item["IDLOTE"];
                        }

                        // An empty value means "leave unchanged"; the text NULL clears the column,
                        // because the quoted 'NULL' is turned into a bare NULL when the statement
                        // is built.
                        String classificacao = dtcaracteristicas.Rows[0]["codclassificacao"].ToString();
                        String localizacao = dtcaracteristicas.Rows[0]["codlocalizacao"].ToString();
                        String frente = dtcaracteristicas.Rows[0]["codfrente"].ToString();
                        String comprimentoliquido = dtcaracteristicas.Rows[0]["comprimento"].ToString().Replace(",", ".");
                        String alturaliquida = dtcaracteristicas.Rows[0]["altura"].ToString().Replace(",", ".");
                        String padrao1 = dtcaracteristicas.Rows[0]["padrao1"].ToString();
                        String padrao2 = dtcaracteristicas.Rows[0]["padrao2"].ToString();
                        String padrao3 = dtcaracteristicas.Rows[0]["padrao3"].ToString();
                        String tratmat = dtcaracteristicas.Rows[0]["tratmat"].ToString();
                        String ocorreaprov = dtcaracteristicas.Rows[0]["ocorreaprov"].ToString();

                        // When every value is empty there is nothing to apply and the method
                        // returns an error without writing.
                        if((classificacao == "" && localizacao == "" && frente =="" && comprimentoliquido =="" &&  alturaliquida =="" &&  padrao1 =="" && padrao2 =="" &&  padrao3 =="" && tratmat =="" && ocorreaprov =="")){
                            return "Erro: Nenhum dado para ser alterado";
                        }

                        // Each chosen column adds " , col = 'value'"; Remove(0, 2) later drops the
                        // leading " ," so the list starts cleanly.
                        if(classificacao !="")
                            strSQL = strSQL + " , CODCLASSIFICACAO = '"+ classificacao  +"'";

                        if(localizacao !="")
                            strSQL = strSQL + " , codlocalizacao = '"+ localizacao +"'";

                        if(frente !="")
                            strSQL = strSQL + " , codfrente = '"+ frente +"'";

                        if(comprimentoliquido !="")
                            strSQL = strSQL + " , comprimentoliquido = '"+ comprimentoliquido +"'";

                        if(alturaliquida !="")
                            strSQL = strSQL + " , alturaliquida = '"+ alturaliquida +"'";

                        if(padrao1 !="")
                            strSQL1 = strSQL1 + " , padrao1 = '"+ padrao1 +"'";

                        if(padrao2 !="")
                            strSQL1 = strSQL1 + " , padrao2 = '"+ padrao2 +"'";

                        if(padrao3 !="")
                            strSQL1 = strSQL1 + " , padrao3 = '"+ padrao3 +"'";

                        if(tratmat !="")
                            strSQL1 = strSQL1 + " , tratmat = '"+ tratmat +"'";

                        if(ocorreaprov !="")
                            strSQL1 = strSQL1 + " , ocorreaprov = '"+ ocorreaprov +"'";                                                        

                        SqlCommand mycomm = new SqlCommand("", myConnection);
                        DAO dao = new DAO();
						String strLogLote = "";
						
                        if(strSQL != ""){
					        // Front, location, classification and measurements go to ZLOTEPRDCOMPL
					        // with DATACOTACAO stamped; length and height are sent as quoted text
					        // and converted by SQL Server.
					        mycomm.CommandText = "UPDATE ZLOTEPRDCOMPL SET DATACOTACAO=GETDATE(), "+ strSQL.Remove(0, 2).Replace("'NULL'", "NULL") +" WHERE IDLOTE IN (0 " + strIdloteSequencia + ") AND CODCOLIGADA=" + codcoligada;
					        mycomm.ExecuteNonQuery();
                        }

                        // Any change to length or height recomputes the net area, e.g. 3.1 × 1.9 =
                        // 5.89; a column set to NULL yields a NULL area.
                        if(alturaliquida != "" || comprimentoliquido != ""){
                        mycomm.CommandText = "UPDATE ZLOTEPRDCOMPL SET QUANTIDADELIQUIDA=ROUND(COMPRIMENTOLIQUIDO*ALTURALIQUIDA,3) WHERE IDLOTE IN (0 " + strIdloteSequencia + ") AND CODCOLIGADA=" + codcoligada;
                        mycomm.ExecuteNonQuery();
                        }

                        if (strSQL1 != "")
                        {
                            // Pattern, treatment and approval fields belong to TLOTEPRDCOMPL and
                            // carry the modification stamp.
                            mycomm.CommandText = @"UPDATE TLOTEPRDCOMPL SET "+ strSQL1.Remove(0, 2).Replace("'NULL'", "NULL") +", RECMODIFIEDON=GETDATE(),RECMODIFIEDBY='" + Session["user"] + "' WHERE IDLOTE IN (0 "+ strIdloteSequencia +") AND CODCOLIGADA=" + codcoligada;
                            mycomm.ExecuteNonQuery();
                        }

                        myConnection.Close();

                        return "true";

                    }
                    catch (Exception e)
                    {
                        myConnection.Close();
                        return "Erro:  " + e.Message;
                    }
                }
                else
                {
                    // Unknown dataserver names return this message.
                    return "Erro: dataserver inexistente";
                }
            
        }

        
        /// <summary>
        /// Processa/Altera as permissões do Android (credenciais/recursos do módulo Tableau utilizando Android
        /// Assinaturas - BlocosSerrada, BlocosTiras, BlocosRecortados, ApontarBenef, Estoque, Localizacoes, Chapas, Cavaletes, PPCP, SlabsProcessor
        /// </summary>
        /// <param name="usuario"></param>
        /// <param name="recursos"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string postpermis(string usuario, string recursos, string context)
        {
            // Replaces all Android permissions of a user with the list in recursos.
            string retorno = "";
            String[] contexto = context.Split(';');
            String[] recursoslist = recursos.Split(';');

            // só quem abre os perfis de segurança grava permissões
            Security s = new Security();
            // Only users allowed to open one of the two security-profile screens may change
            // permissions; Security.CheckRecurso decides per screen name.
            if (!s.CheckRecurso("perfseg.aspx", Convert.ToString(Session["user"])) && !s.CheckRecurso("perfsegcli.aspx", Convert.ToString(Session["user"])))
            {
                return "Usuário não tem permissão para alterar perfis de segurança !";
            }

            SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            SqlCommand mycomm = new SqlCommand("",myConnection);
            // Parameters are added once; only @RECURSO changes between inserts. The context stored
            // is the first ';' segment of context.
            mycomm.Parameters.AddWithValue("@USUARIO", usuario);
            mycomm.Parameters.AddWithValue("@CONTEXTO", contexto[0]);
            mycomm.Parameters.AddWithValue("@RECURSO", "");
            myConnection.Open();

            try
            {
                // Existing rows are deleted before the new ones go in, with no transaction, so an
                // error after this leaves only the permissions inserted so far.
                mycomm.CommandText = "DELETE FROM ZZALTATORPERMIS WHERE CODUSUARIO=@USUARIO";
                mycomm.ExecuteNonQuery();

                foreach(string item in recursoslist)
                {
                    // Empty items are skipped, e.g. "Chapas;Cavaletes;" inserts two rows. The
                    // INSERT names no columns, so it depends on the table's column order:
                    // resource, user, date, context.
                    if(item!=""){
                        mycomm.CommandText = "INSERT INTO ZZALTATORPERMIS VALUES(@RECURSO,@USUARIO,getdate(),@CONTEXTO)";
                        mycomm.Parameters["@RECURSO"].Value = item;
                        mycomm.ExecuteNonQuery();
                    }
                }


                myConnection.Close();
                return retorno = "true";
            }
            catch (Exception e)
            {
                myConnection.Close();
                retorno = e.Message;
                return retorno;
            }
        }

        /// <summary>
        /// Baixa chapas gerando movimento de saída no ERP
        /// </summary>
        /// <param name="datamov"></param>
        /// <param name="itens"></param>
        /// <param name="lotes"></param>
        /// <param name="usuario"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string baixachapamov(string datamov, string itens, string lotes, string usuario) {
            // Posts one ERP exit movement for the slab items in itens, dated today, and returns
            // the new movement id with a leading ';'.
            DAO d = new DAO();

            Security s = new Security();

            // The permission is checked for the usuario argument, not the session user.
            if(!s.CheckRecurso("baixachapas",usuario))
            {
                return "Usuário não tem permissão para usar o recurso de Baixa de Chapas !";
            }

            string codcoligada = Session["codcoligada"].ToString();
            string codfilial = "1";
            string tmvsaida = "";
            string localdestino = "";
            string movdestino = "-1";
            string strMovid = "";

            SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            SqlCommand mycomm = new SqlCommand("", myConnection);
            myConnection.Open();

            try
            {
                // Exit type and destination location come from the same lookups as in
                // geramovporlote; a missing row makes ToString throw and returns the parameter
                // message.
                mycomm.CommandText = "SELECT TOP 1 CODTMVSAIDA FROM KPARAMETROSFACTOR(NOLOCK) WHERE CODCOLIGADA=" + codcoligada;
                tmvsaida = mycomm.ExecuteScalar().ToString();

                mycomm.CommandText = "SELECT TOP 1 CODLOCAL FROM KLOCALESTOQUE(NOLOCK) WHERE CODCOLIGADA=" + codcoligada + " AND TIPOLOCAL='A' ";
                localdestino = mycomm.ExecuteScalar().ToString();
            }
            catch (Exception)
            {
                myConnection.Close();
                return "Verifique os Parâmetros de Tipo de Movimento Entrada/Saída e Local de Estoque";
            }

            // The filial is the fixed value set above, and @CODCOLIGADA and @CODFILIAL
            // placeholders inside itens are filled before the XML is spliced into the schema.
            string xml = @"
                         <MovMovimento>
                          <Context>
                          <CodColigada>" + codcoligada + @"</CodColigada>
                          <CodUsuario>" + usuario + @"</CodUsuario>
                          <CodSistema>T</CodSistema>
                          </Context>
                          <TMOV>
                            <CODCOLIGADA>" + codcoligada + @"</CODCOLIGADA>
                            <IDMOV>-1</IDMOV>
                            <CODFILIAL>" + codfilial + @"</CODFILIAL>
                            <CODLOC>" + localdestino + @"</CODLOC>
                            <CODTMV>" + tmvsaida + @"</CODTMV>
                            <TIPO>P</TIPO>
                            <STATUS>A</STATUS>
                            <DATAEMISSAO>" + DateTime.Today.ToString("yyyy-MM-dd") + @"</DATAEMISSAO>
                            <DATASAIDA>" + DateTime.Today.ToString("yyyy-MM-dd") + @"</DATASAIDA>
                            <CODMOEVALORLIQUIDO>R$</CODMOEVALORLIQUIDO>
                            <DATAMOVIMENTO>" + DateTime.Today.ToString("yyyy-MM-dd") + @"</DATAMOVIMENTO>
                            <FLAGPROCESSADO>0</FLAGPROCESSADO>
                            <STSEMAIL>0</STSEMAIL>
                            <INTEGRADOAUTOMACAO>101</INTEGRADOAUTOMACAO>
                            <INTEGRAAPLICACAO>K</INTEGRAAPLICACAO>
                            <IDINTEGRACAO>101</IDINTEGRACAO>
                          </TMOV>" + itens.Replace("@CODCOLIGADA", codcoligada).Replace("@CODFILIAL", codfilial) + @"<TMOVCOMPL>
                            <CODCOLIGADA>" + codcoligada + @"</CODCOLIGADA>
                            <IDMOV>-1</IDMOV>
                          </TMOVCOMPL>
  
               </MovMovimento>";


            try
            {
                wstotvs.RM_IwsDataServer wsData = new wstotvs.RM_IwsDataServer();
                wsData.Url = ConfigurationManager.AppSettings["urlwstotvs"] + "/wsDataServer/IwsDataServer";
                wsData.PreAuthenticate = true;
                wsData.Credentials = new NetworkCredential(ConfigurationManager.AppSettings["userwstotvs"], ConfigurationManager.AppSettings["senhawstotvs"]);
                string xmlschema = wsData.GetSchema("MovMovimentoTBCData", "CODCOLIGADA=" + codcoligada + ";CODSISTEMA=T;CODUSUARIO=" + usuario);

                xml = xmlschema.Replace("</MovMovimento>", "") +
                      xml.Replace("<MovMovimento>", "");

                var saida = wsData.SaveRecord("MovMovimentoTBCData", xml, "CODCOLIGADA=" + codcoligada + ";CODSISTEMA=T;CODUSUARIO=" + usuario);
                string retorno = "";
                string movprod = "";
                // A reply longer than 11 characters is an error cut at "==="; otherwise the id is
                // returned as ";<idmov>", e.g. ";123456".
                if (saida.Length > 11)
                {
                    throw new Exception("Erro " + saida.Substring(0, saida.IndexOf("===")));
                }
                retorno = "<RetornoIncProd>" + saida + "</RetornoIncProd>";

                movprod = saida.Replace(codcoligada + ";", "");
                movdestino = movprod;

                strMovid = strMovid + ";" + movprod;
                
                myConnection.Close();
                return strMovid;
            }
            catch (Exception e)
            {
                myConnection.Close();
                return e.Message;
            }
        }

        /// <summary>
        /// Gera movimento no ERP via ws e retorna o id do movimento gerado
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string PostMovto(string user, string xml, string codcoligada, string idmov, string filial)
        {
            // Posts caller-built movement XML to the ERP and returns the new id or the ERP error
            // text.
            DataSet ds = new DataSet();
            // Reading the XML into a DataSet makes malformed input throw here, before any ERP
            // call.
            ds.ReadXml(new StringReader(xml.Replace("@CODCOLIGADA", codcoligada)));


            wstotvs.RM_IwsDataServer wsData = new wstotvs.RM_IwsDataServer();
            wsData.Url = ConfigurationManager.AppSettings["urlwstotvs"] + "/wsDataServer/IwsDataServer";
            wsData.PreAuthenticate = true;
            wsData.Credentials = new NetworkCredential(ConfigurationManager.AppSettings["userwstotvs"], ConfigurationManager.AppSettings["senhawstotvs"]);
            string retorno = "";
            // When idmov is not "-1" no schema is fetched: "<MovMovimento>" has no closing tag to
            // remove, so the result is that tag followed by the caller XML without its own opening
            // tag.
            string schema = "<MovMovimento>";
            if (idmov == "-1")
            {
                try
                {
                    //cuidado com esta flag CODSISTEMA=T comcodsistema=E nao retorna o xml do schema
                    schema = wsData.GetSchema("MovMovimentoTBCData", "CODCOLIGADA=" + codcoligada + ";CODSISTEMA=T;CODUSUARIO=" + user);
                }
                catch (Exception e)
                {
                    return "Erro obtendo schema do ws: \n" + e.Message;
                }

            }
            
            // @CODCOLIGADA and @CODFILIAL placeholders in the caller XML are filled here before
            // the save.
            retorno = schema.Replace("</MovMovimento>", "")
                + xml.Replace("<MovMovimento>", "").Replace("@CODCOLIGADA", codcoligada).Replace("@CODFILIAL",filial);

            string path = AppDomain.CurrentDomain.BaseDirectory + @"\Logs\EnvMovWeb.txt";
            // The request overwrites EnvMovWeb.txt and the reply overwrites RetMovWeb.xml on every
            // call.
            File.WriteAllText(path, retorno);
            try
            {
                string saida = wsData.SaveRecord("MovMovimentoTBCData", retorno, "CODCOLIGADA=" + codcoligada + ";CODSISTEMA=T;CODUSUARIO=" + user);
                
                string pathlog = AppDomain.CurrentDomain.BaseDirectory + @"\Logs\RetMovWeb.xml";

                XmlDocument xret = new XmlDocument();
                xret.LoadXml("<Result><![CDATA[" + saida + "]]></Result>");
                xret.Save(pathlog);

                // A reply longer than 11 characters is returned unchanged as the error; otherwise
                // "coligada;" is removed, e.g. "1;500" becomes "500".
                if (saida.Length > 11)
                {
                    return saida;
                }
                                
                string movimentos = saida.Replace(codcoligada + ";", "");

                return movimentos;
            }
            catch (Exception e)
            {
                return e.Message;
            }

        }

        /// <summary>
        /// Gera um movimento no ERP via ws para cada bloco
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string PostMovtoBlocoApp(string user, string xml, string codcoligada, string idmov, string filial)
        {
            // Builds one ERP movement per block from a shared template and reports each block's
            // outcome in one text.
            string retorno = "";
            DataSet d = new DataSet();
            // The payload must contain a TITMLOTEPRDZ table with IDLOTE, QUANTIDADE2, IDPRD and
            // BLOCO for every block.
            d.ReadXml(new StringReader(xml.Replace("@CODCOLIGADA", codcoligada)));


            wstotvs.RM_IwsDataServer wsData = new wstotvs.RM_IwsDataServer();
            wsData.Url = ConfigurationManager.AppSettings["urlwstotvs"] + "/wsDataServer/IwsDataServer";
            wsData.PreAuthenticate = true;
            wsData.Credentials = new NetworkCredential(ConfigurationManager.AppSettings["userwstotvs"], ConfigurationManager.AppSettings["senhawstotvs"]);
            
            string str = "";
            string schema = "<MovMovimento>";
            if (idmov == "-1")
            {
                try
                {
                    schema = wsData.GetSchema("MovMovimentoTBCData", "CODCOLIGADA=" + codcoligada + ";CODSISTEMA=T;CODUSUARIO=" + user);
                }
                catch (Exception e)
                {
                    return "Erro obtendo schema do ws: \n" + e.Message;
                }

            }

            // The template must contain the tokens IDPRDITEM and QTDITEM; each block fills them
            // and gets one TITMLOTEPRD element appended before the closing tag, always as item 1.
            str = schema.Replace("</MovMovimento>", "")
                + xml.Replace("<MovMovimento>", "").Replace("@CODCOLIGADA", codcoligada).Replace("@CODFILIAL", filial);


                // Each block's request is written to MovAppBlocos_<BLOCO>.txt.
                string path = AppDomain.CurrentDomain.BaseDirectory + @"\Logs\MovAppBlocos"+".txt";
                foreach (DataRow item in d.Tables["TITMLOTEPRDZ"].Rows)
                {
                    string part2 = "<TITMLOTEPRD><CODCOLIGADA>" + Session["codcoligada"] + "</CODCOLIGADA><IDMOV>-1</IDMOV><NSEQITMMOV>1</NSEQITMMOV><IDLOTE>" + item["IDLOTE"] + "</IDLOTE><QUANTIDADE2>" + item["QUANTIDADE2"] + "</QUANTIDADE2></TITMLOTEPRD>";
                    try
                    {

                        string str2 = str.Replace("IDPRDITEM", item["IDPRD"].ToString()).Replace("QTDITEM", item["QUANTIDADE2"].ToString()).Replace("</MovMovimento>", part2 + "</MovMovimento>");


                        File.WriteAllText(path.Replace(".txt", "_" + item["BLOCO"] + ".txt"), str2);



                        string saida = wsData.SaveRecord("MovMovimentoTBCData", str2, "CODCOLIGADA=" + codcoligada + ";CODSISTEMA=T;CODUSUARIO=" + user);

                        string pathlog = AppDomain.CurrentDomain.BaseDirectory + @"\Logs\RetMovWeb.xml";

                        XmlDocument xret = new XmlDocument();
                        xret.LoadXml("<Result><![CDATA[" + saida + "]]></Result>");
                        xret.Save(pathlog);

                        // Failures keep at most 200 characters of the ERP reply; successes list
                        // the movement id. A failing block does not stop the others, and the
                        // result is never "true", so callers read the text.
                        if (saida.Length > 11)
                        {

                            retorno = retorno + "Bloco " + item["BLOCO"] + " Não foi Incluído. Motivo: \n" + saida.Substring(0, Math.Min(200, saida.Length)) + "\n\n";
                        }
                        else
                        {
                            retorno = retorno + "Bloco " + item["BLOCO"] + " Incluído com Sucesso - Movimento IdMov " + saida.Replace(codcoligada + ";", "") + "\n\n";
                        }
                    }
                    catch (Exception e)
                    {
                        retorno = retorno + "Bloco " + item["BLOCO"] + " Não foi Incluído \n" + e.Message;
                    }
                }

                return retorno;

         
        }

        /// <summary>
        /// Deleta movimentos via ws
        /// </summary>
        /// <param name="user"></param>
        /// <param name="codcoligada"></param>
        /// <param name="idmov"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string DeletaMov(string user, string codcoligada, string idmov)
        {
            // Deletes ERP movements one by one, reporting each id's outcome.
            wstotvs.RM_IwsDataServer wsData = new wstotvs.RM_IwsDataServer();
            wsData.Url = ConfigurationManager.AppSettings["urlwstotvs"] + "/wsDataServer/IwsDataServer";
            wsData.PreAuthenticate = true;
            wsData.Credentials = new NetworkCredential(ConfigurationManager.AppSettings["userwstotvs"], ConfigurationManager.AppSettings["senhawstotvs"]);

            string retorno1 = "";
            // Ids are separated by ';' and empty entries are skipped, e.g. "10;11;" deletes 10 and
            // 11.
            string[] list = idmov.Split(';');
            string retorno = "";

            foreach (string item in list)
            {
                if (item == "")
                {
                    continue;
                }
                try
                {
                    // The full record is read by "coligada;id" first, because DeleteRecord takes
                    // the record XML rather than the key.
                    retorno1 = wsData.ReadRecord("MovMovimentoTBCData", codcoligada + ";" + item, "CODCOLIGADA=" + codcoligada + ";CODSISTEMA=T;CODUSUARIO=" + user);
                    string saida = wsData.DeleteRecord("MovMovimentoTBCData", retorno1, "CODCOLIGADA=" + codcoligada + ";CODSISTEMA=T;CODUSUARIO=" + user);
                    // Success is recognized when the lower-cased reply contains "sucesso" at a
                    // position greater than 0; any other reply is reported as an error for that
                    // id.
                    if (saida.ToLower().IndexOf("sucesso") > 0)
                        retorno = retorno + "Movimento ID " + item + " excluído com sucesso \n";
                    else
                        retorno = retorno + "Erro ao excluir Movimento ID " + item + ": " + saida + "\n";
                }
                catch (Exception e)
                {
                    retorno = retorno + "Erro ao excluir Movimento ID " + item + ": " + e.Message + "\n";
                }
            }
            return retorno;
        }

        /// <summary>
        /// Marca movimento para concluído
        /// </summary>
        /// <param name="user"></param>
        /// <param name="codcoligada"></param>
        /// <param name="idmov"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string ConcluirMov(string user, string codcoligada, string idmov)
        {
            // Marks movements finished directly in the database instead of through the ERP
            // service.
            SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            SqlCommand mycomm = new SqlCommand("", myConnection);
            myConnection.Open();

            string[] list = idmov.Split(';');
            string retorno = "";

            foreach (string item in list)
            {
                if (item == "")
                {
                    continue;
                }
                try
                {
                    // A failure closes the connection, so it is reopened before the next id.
                    if (myConnection.State != ConnectionState.Open) myConnection.Open();
                    // The movement gets STATUS 'F'; the item updates below must run in this order,
                    // because the next one copies QUANTIDADE before the one after zeroes it, e.g.
                    // an item of 12 ends with QUANTIDADECONCLUIDA 12 and QUANTIDADE 0.
                    mycomm.CommandText = "UPDATE TMOV SET STATUS='F' WHERE IDMOV=" + item + " AND CODCOLIGADA='" + codcoligada + "'";
                    mycomm.ExecuteNonQuery();

                    mycomm.CommandText = "UPDATE TITMMOV SET QUANTIDADECONCLUIDA=QUANTIDADE "+
                        " WHERE QUANTIDADE>0 AND "+
                        " IDMOV=" + item + " AND CODCOLIGADA='" + codcoligada + "'";
                    mycomm.ExecuteNonQuery();

                    mycomm.CommandText = "UPDATE TITMMOV SET QUANTIDADE=0, QUANTIDADEARECEBER=0 " +
                        " WHERE QUANTIDADE>0 AND "+
                        " IDMOV=" + item + " AND CODCOLIGADA='" + codcoligada + "'";
                    mycomm.ExecuteNonQuery();

                    retorno = retorno + "Movimento ID " + item + " CONCLUÍDO com sucesso \n";
                }
                catch (Exception e)
                {
                    myConnection.Close();
                    retorno = retorno + "Erro ao Concluir Movimento ID " + item + ": " + e.Message + "\n";
                }
            }
            myConnection.Close();
            return retorno;
        }

        /// <summary>
        /// processo de fatura movimentos
        /// parametros codcoligada, idmov, user e xml do dataset
        /// </summary>
        /// <param name="user"></param>
        /// <param name="codcoligada"></param>
        /// <param name="xml"></param>
        /// <param name="idmovlist"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string FaturaMov(string user, string codcoligada, string xml, string idmovlist)
        {
            // Invoices the listed movements through the ERP process MovFaturamentoProc.
            SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            // The filial of the first listed movement replaces @CODFILIAL in the process XML; ids
            // arrive ';'-separated and are turned into a SQL list, and no match makes ToString
            // throw outside any try.
            SqlCommand mycomm = new SqlCommand("SELECT TOP 1 CODFILIAL FROM TMOV(NOLOCK) WHERE CODCOLIGADA=" + codcoligada + " AND IDMOV in ("+idmovlist.Replace(";",",")+")", myConnection);
            myConnection.Open();
            object codfilial = mycomm.ExecuteScalar();

            xml = xml.Replace("@CODFILIAL", codfilial.ToString());

            Zaltator.wsProcess.RM_IwsProcess wsprocess = new Zaltator.wsProcess.RM_IwsProcess();
            wsprocess.Url = ConfigurationManager.AppSettings["urlwstotvs"] + "/wsProcess/IwsProcess";
            wsprocess.PreAuthenticate = true;
            wsprocess.Credentials = new NetworkCredential(ConfigurationManager.AppSettings["userwstotvs"], ConfigurationManager.AppSettings["senhawstotvs"]);

            try
            {
                // Only whether the call throws matters: its reply is discarded and success is
                // "true"; on failure the XML is saved as LogFaturaMov_<user>.xml in UTF-8.
                string retornows = wsprocess.ExecuteWithXmlParams("MovFaturamentoProc", xml);
                return "true";
            }
            catch (Exception e)
            {
                string path = AppDomain.CurrentDomain.BaseDirectory + @"\Logs\LogFaturaMov_" + user + ".xml";
                File.WriteAllText(path, xml,Encoding.UTF8);
                return "Erro gerando carga via ws: \n" + e.Message;
            }
        }

        /// <summary>
        /// Fatura carga
        /// </summary>
        /// <param name="user"></param>
        /// <param name="codcoligada"></param>
        /// <param name="xml"></param>
        /// <param name="idmovlist"></param>
        /// <param name="idcarga"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string FaturaMov2(string user, string codcoligada, string xml, string idmovlist, string idcarga)
        {
            // Invoices a load: reads the source movement, its target movement type and the load's
            // vehicle, fills the XML placeholders, and returns the ERP process reply unchanged.
            DAO d = new DAO();
            string pathxml = AppDomain.CurrentDomain.BaseDirectory + @"\Logs\XmlFaturaCarga_" + idcarga + ".xml";
            DataSet ds = new DataSet();
            ds.ReadXml(new StringReader(xml.Replace("@CODCOLIGADA", codcoligada)));
            //pegar dados da TMOV para gerar o faturamento
            SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            myConnection.Open();
            // The target type is the CODTMVPED of the source movement's type; of the header values
            // read, only CODFILIAL and CODTMV reach the XML, together with this target type.
            SqlCommand mycomm = new SqlCommand("SELECT TOP 1 " +
                "(select CODTMVPED from ttmv(nolock) where codtmv=TMOV.CODTMV AND CODCOLIGADA=TMOV.CODCOLIGADA) CODTMVDESTINO, "+ 
                "CODFILIAL,CODCPG,CODVEN1, CODRPR, NUMEROMOV, CODCFO, CODLOC, CODTMV " +
                "FROM TMOV(NOLOCK) WHERE CODCOLIGADA=" + codcoligada + " AND IDMOV in ("+idmovlist.Replace(";",",")+")", myConnection);

            DataSet ds1 = new DataSet();
            SqlDataAdapter da = new SqlDataAdapter(mycomm);
            da.Fill(ds1);

            string novoidmov = d.NewKey("IDMOV", codcoligada, "T").ToString();

            String codfilial = ds1.Tables[0].Rows[0]["CODFILIAL"].ToString();
            String codlocal = ds1.Tables[0].Rows[0]["CODLOC"].ToString();
            String codcfo = ds1.Tables[0].Rows[0]["CODCFO"].ToString();
            String numeromov = ds1.Tables[0].Rows[0]["NUMEROMOV"].ToString();
            String origem = ds1.Tables[0].Rows[0]["CODTMV"].ToString();
            String destino = ds1.Tables[0].Rows[0]["CODTMVDESTINO"].ToString();

            String codcpg = ds1.Tables[0].Rows[0]["CODCPG"].ToString();
            String codrpr = ds1.Tables[0].Rows[0]["CODRPR"].ToString();
            String codven1 = ds1.Tables[0].Rows[0]["CODVEN1"].ToString();

            mycomm.CommandText = "SELECT TOP 1 "+
                "CODTMV, CODTDOLANNF, CODMOEDALAN, (select SERIE FROM TTMVSERIE(NOLOCK) WHERE CODTMV=TTMV.CODTMV AND CODCOLIGADA=TTMV.CODCOLIGADA AND PRINCIPAL=1) SERIE FROM "+
                "TTMV(NOLOCK) WHERE CODCOLIGADA=" + codcoligada + " AND " +
                "CODTMV=(select CODTMVPED from ttmv(nolock) where codtmv='" + origem + "' and codcoligada=" + codcoligada + ") ";
            DataSet ds2 = new DataSet();
            SqlDataAdapter da2 = new SqlDataAdapter(mycomm);
            // The series lookup needs a TTMV row for the target type, and Rows[0] throws outside
            // any try when none exists.
            da2.Fill(ds2);

            String codtmv = ds2.Tables[0].Rows[0]["CODTMV"].ToString();
            String codtdolannf = ds2.Tables[0].Rows[0]["CODTDOLANNF"].ToString();
            String codmoedalan = ds2.Tables[0].Rows[0]["CODMOEDALAN"].ToString();
            String serie = ds2.Tables[0].Rows[0]["SERIE"].ToString();
            
            String idmov = "0";

            String nseqitmmov = "0";

            String database = DateTime.Today.ToString("yyyy-MM-dd");

            mycomm.CommandText = @"SELECT A.*, B.PLACA, B.UF FROM ZMDCARGAS A(NOLOCK), TVEICULOS B(NOLOCK) WHERE A.IDVEICULO=B.IDVEICULO AND 
             A.IDCARGA=" + idcarga + @" AND 
             A.codcoligada=" + codcoligada;
             DataSet ds3 = new DataSet();
            SqlDataAdapter da3 = new SqlDataAdapter(mycomm);
            // The load must have ZMDCARGAS rows joined to a vehicle, or Rows[0] throws.
            da3.Fill(ds3);

            String codtra = ds3.Tables[0].Rows[0]["CODTRA"].ToString();
             String placa = ds3.Tables[0].Rows[0]["PLACA"].ToString();
             String uf = ds3.Tables[0].Rows[0]["UF"].ToString();  

             String placa1 = ds3.Tables[0].Rows[0]["PLACA1"].ToString();
             String placa2 = ds3.Tables[0].Rows[0]["PLACA2"].ToString();  

            Zaltator.wsProcess.RM_IwsProcess wsprocess = new Zaltator.wsProcess.RM_IwsProcess();
            wsprocess.Url = ConfigurationManager.AppSettings["urlwstotvs"] + "/wsProcess/IwsProcess";
            wsprocess.PreAuthenticate = true;
            wsprocess.Credentials = new NetworkCredential(ConfigurationManager.AppSettings["userwstotvs"], ConfigurationManager.AppSettings["senhawstotvs"]);

            try
            {
                // Placeholders are replaced case-sensitively: @CODCOLIGADA, @CODFILIAL,
                // @codtmvorigem, @codtmvdestino and @database (today as yyyy-MM-dd); the filled
                // XML is saved as XmlFaturaCarga_<idcarga>.xml before the call.
                xml = xml.Replace("@CODCOLIGADA", codcoligada).Replace("@CODFILIAL", codfilial).Replace("@codtmvorigem", origem).Replace("@codtmvdestino", destino).Replace("@database", database);
                pathxml = AppDomain.CurrentDomain.BaseDirectory + @"\Logs\XmlFaturaCarga_" + idcarga + ".xml";
                File.WriteAllText(pathxml, xml,Encoding.UTF8);
                // Unlike FaturaMov, ExecuteWithParams is used and its reply is returned to the
                // caller as is.
                string retornows = wsprocess.ExecuteWithParams("MovFaturamentoProc", xml);

                return retornows;
            }
            catch (Exception e)
            {
                pathxml = AppDomain.CurrentDomain.BaseDirectory + @"\Logs\LogErroFaturaCarga_" + idcarga + ".xml";
                File.WriteAllText(pathxml, e.Message,Encoding.UTF8);
                return "Erro faturando carga via ws: \n" + e.Message;
            }
        }

        /// <summary>
        /// Grava/Altera dados de carga
        /// </summary>
        /// <param name="idcarga"></param>
        /// <param name="idveiculo"></param>
        /// <param name="idmotorista"></param>
        /// <param name="user"></param>
        /// <param name="codcfo"></param>
        /// <param name="codcoligada"></param>
        /// <param name="xmldata"></param>
        /// <param name="novo"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string postcargas(string idcarga, string idveiculo, string idmotorista, string user, string codcfo, string codcoligada, string xmldata, bool novo, string placa1, string placa2, string codtra)
        {
            // Saves a load as one ZMDCARGAS row per lot and returns "true;" followed by the load
            // id.
            XmlDocument xdoc = new XmlDocument();
            SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            SqlCommand mycomm = new SqlCommand("", myConnection);
            myConnection.Open();
            xdoc.LoadXml(xmldata);
            DataSet ds = new DataSet();
            StringReader sr = new StringReader(xmldata);
            ds.ReadXml(sr);
            // The payload needs a Bloco table with IdLote, IdMov and NSeq columns.
            DataTable dt = ds.Tables["Bloco"].Copy();

            DAO dao = new DAO();
            // A new load takes its id from dao.NewKey; an existing load has all its rows deleted
            // and rewritten, so the payload must list every lot of the load.
            if(idcarga == "")
                idcarga = dao.NewKey("IDCARGA", "0", "Z").ToString();
            else
            {
                //limpa os dados para gravar novamente
                mycomm.CommandText = "DELETE FROM ZMDCARGAS WHERE IDCARGA=" + idcarga + " AND CODCOLIGADA="+codcoligada;
                mycomm.ExecuteNonQuery();
            }

            // Empty vehicle, driver, plates and carrier become SQL NULL; plates and carrier are
            // otherwise quoted as text.
            if (idveiculo == "")
                idveiculo = "NULL";

            if (idmotorista == "")
                idmotorista = "NULL";

            if (placa1 == "")
                placa1 = "NULL";
            else
                placa1 = "'" + placa1 + "'";

            if (placa2 == "")
                placa2 = "NULL";
            else
                placa2 = "'" + placa2 + "'";

            if (codtra == "")
                codtra = "NULL";
            else
                codtra = "'" + codtra + "'";


            // The first failing insert returns its message; rows inserted before it remain, and
            // for an existing load the earlier delete has already removed the old rows.
            foreach (DataRow item in dt.Rows)
            {
                try
                {
                    string idlote = item["IdLote"].ToString();
                    mycomm.CommandText = @"INSERT INTO ZMDCARGAS(PLACA1, PLACA2, CODTRA, IDVEICULO, IDMOTORISTA,CODCFO, CODCOLIGADA, IDCARGA,IDLOTE,IDMOV,NSEQITMMOV, RECCREATEDBY, RECMODIFIEDBY,RECCREATEDON, RECMODIFIEDON) 
                            VALUES (" + placa1 + ","+ placa2 + ","+ codtra + ","+ idveiculo + "," + idmotorista + ",'" + codcfo + "'," + codcoligada + "," + idcarga + "," + idlote +",'"+ item["IdMov"].ToString()+ "','"+ item["NSeq"].ToString()+"','"+user+"','"+user+"',GETDATE(),getdate())";

                    mycomm.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    myConnection.Close();
                    return e.Message;
                }

            }

            myConnection.Close();
            // The id is returned even for a new load so the caller can reference it, e.g.
            // "true;57".
            return "true;"+idcarga;
        }


        /// <summary>
        /// Enviar e-Mail de aviso de lotes em carga 
        /// </summary>
        /// <param name="texto"></param>
        /// <param name="assunto"></param>
        /// <param name="destinatarios"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string SendMail(string texto, string assunto, string destinatarios, string codcoligada, string idcarga)
        {
            SqlDataAdapter da = null;
            SqlConnection dbConn = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            // Reads the mail sender settings; when ZMAILPARAMS has several rows, the loop below
            // keeps the values of the last one.
            SqlCommand myComm = new SqlCommand("SELECT * FROM ZMAILPARAMS(NOLOCK)", dbConn);
            SqlCommand myComm2 = new SqlCommand("SELECT GUID FROM ZLOTEPRDCOMPL(NOLOCK) WHERE CODCOLIGADA=" + codcoligada + " AND IDLOTE IN " +
            "(SELECT IDLOTE FROM ZMDCARGAS(NOLOCK) WHERE IDCARGA=" + idcarga + ")", dbConn);

            dbConn.Open();

            da = new SqlDataAdapter(myComm);
            DataTable dt = new DataTable();
            da.Fill(dt);
            
            dbConn.Close();
            string email = string.Empty;
            string senha = string.Empty;
            string smtp = string.Empty;
            string porta = string.Empty;
            string ssl = string.Empty;
            string nome = string.Empty;

            SRMSCriptografia enc = new SRMSCriptografia();

            foreach (DataRow row in dt.Rows)
            {
                email = row["USERMAIL"].ToString();
                senha = row["PASSWORD"].ToString();
                smtp = row["SMTP"].ToString();
                porta = row["PORTA"].ToString();
                ssl = row["SSL"].ToString();
                nome = row["NOME"].ToString();
            }

            MailAddress from = new MailAddress(email, nome);
            // destinatarios is passed to MailAddress, which takes a single address.
            MailAddress to = new MailAddress(destinatarios);
            MailMessage message = new MailMessage(from, to);
            message.IsBodyHtml = true;

            // Empty subject and body fall back to the "assunto_mail_carga" and "corpo_mail_carga"
            // settings.
            if (assunto == "")
                message.Subject = ConfigurationManager.AppSettings["assunto_mail_carga"].ToString();
            else
                message.Subject = assunto;

            // Lists the load's lots with net quantity as M3; the adapter opens and closes the
            // connection itself, since it was closed above.
            string strSQL = "SELECT DESCRICAOLOTE,QUANTIDADELIQUIDA M3, RGLOTE, GUID FROM ZLOTEPRDCOMPL(NOLOCK) WHERE CODCOLIGADA=" + codcoligada + " AND IDLOTE IN " +
             "(SELECT IDLOTE FROM ZMDCARGAS(NOLOCK) WHERE IDCARGA=" + idcarga + ")";

            SqlDataAdapter dablocos = new SqlDataAdapter(strSQL, dbConn);
                    DataSet lstblocos = new DataSet();

                    dablocos.Fill(lstblocos, "Blocos");
                    string bloco = "";
                    foreach (DataRow item in lstblocos.Tables[0].Rows)
                    {
                        // Lots without an Imagens\<GUID> folder add no attachment and no body
                        // line; for the others each defeito.jpg is attached as
                        // ParecerBloco_<RGLOTE>.jpg.
                        if(!Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + @"\Imagens\" + item["GUID"] + @"\"))
                        {
                            continue;
                        }
                        string[] photos = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory + @"\Imagens\" + item["GUID"] + @"\", "defeito.jpg");

                        foreach (string photo in photos)
                        {
                            System.Net.Mail.Attachment attachment;
                            attachment = new System.Net.Mail.Attachment(photo, "application/octet-stream");

                            System.Net.Mime.ContentDisposition disposition = attachment.ContentDisposition;
                            disposition.FileName = "ParecerBloco_"+item["RGLOTE"]+".jpg";
                            attachment.Name = disposition.FileName;
                            message.Attachments.Add(attachment);
                        }
                        bloco = bloco + "<br>Bloco " + item["RGLOTE"] + " - " + item["DESCRICAOLOTE"] + " - " + item["M3"] + " m3";
                    }

            if (texto == "")
                message.Body = ConfigurationManager.AppSettings["corpo_mail_carga"].ToString() + "<br>" + bloco + "<hr>";
            else
                message.Body = texto + "\n" + bloco + "<hr>";

            // The SMTP port is parsed from text and SSL is on only when the setting is "1".
            SmtpClient client = new SmtpClient(smtp, Convert.ToInt32(porta));
            client.Credentials = new NetworkCredential(email, senha);
            client.EnableSsl = ssl == "1";


            try
            {
                client.Send(message);
                return "true";
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        /// <summary>
        /// Deleta carga (ZMDCARGAS) com status não confirmado
        /// </summary>
        /// <param name="user"></param>
        /// <param name="codcoligada"></param>
        /// <param name="idcarga"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string DeleteCarga(string user, string codcoligada, string idcarga)
        {
            // Deletes a load only while its rows have STATUS NULL; rows with a status stay, and
            // "true" is returned even when nothing matched.
            SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            SqlCommand mycomm = new SqlCommand("DELETE FROM ZMDCARGAS WHERE STATUS IS NULL AND "+
                " CODCOLIGADA=" + codcoligada + " AND IDCARGA=" + idcarga, myConnection);
            
            myConnection.Open();
            try
            {
                mycomm.ExecuteNonQuery();
                return "true";
            }
            catch(Exception e)
            {
                return e.Message;
            }
            finally { myConnection.Close(); }
        }

        /// <summary>
        /// Replica lotes para outra coligada
        /// </summary>
        /// <param name="usuario"></param>
        /// <param name="coligadaorigem"></param>
        /// <param name="coligadadestino"></param>
        /// <param name="blocos"></param>
        /// <param name="dataestoque"></param>
        [WebMethod(EnableSession = true)]
        public string ReplicaBlocos(string usuario, string coligadaorigem, string coligadadestino, string blocos,string dataestoque)
        {
            // Copies lots and their two complement tables from one coligada to another under new
            // lot ids reserved from GAUTOINC.
            DAO d = new DAO();
            SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            myConnection.Open();
            SqlCommand mycomm = new SqlCommand("", myConnection);
            try
            {
                SqlConnection myConnectionToUpdateLot = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
                
                myConnectionToUpdateLot.Open();
                
                // blocos is placed right after IN, so it must arrive with its parentheses, e.g.
                // "(10,11,12)"; the count sizes the id range reserved below.
                mycomm.CommandText = "SELECT COUNT(IDLOTE) QTDBLOCOS FROM TLOTEPRD(NOLOCK) WHERE CODCOLIGADA=" + coligadaorigem + " AND IDLOTE IN " + blocos;
                object qtdblocos = mycomm.ExecuteScalar();

                // Start a local transaction in order to update de AutoIncrement for using in the manual key id.
                SqlTransaction transaction = myConnectionToUpdateLot.BeginTransaction();
                // The key reservation runs on its own connection inside a transaction that covers
                // only the read and the update of GAUTOINC.
                string numLotStart = string.Empty;
                
                try
                {
                    SqlCommand command = myConnectionToUpdateLot.CreateCommand();
                    SqlCommand anotherCommand = myConnectionToUpdateLot.CreateCommand();
                    command.Transaction = transaction;
                    anotherCommand.Transaction = transaction;

                    //busca chave
                    command.CommandText = "SELECT VALAUTOINC+1 FROM GAUTOINC WHERE CODCOLIGADA=" + coligadadestino + " AND CODAUTOINC='IDLOTEPRD' ";
                    // The range starts at VALAUTOINC + 1, and the counter jumps by count + 2, e.g.
                    // VALAUTOINC 1000 and 3 lots give start 1001 and a new counter of 1006; the
                    // lots then get ids 1002, 1003 and 1004 from ROW_NUMBER() + start.
                    numLotStart = command.ExecuteScalar().ToString();

                    //atualiza chave
                    anotherCommand.CommandText = "UPDATE GAUTOINC SET VALAUTOINC=" + Convert.ToString(Convert.ToInt32(numLotStart) + Convert.ToInt32(qtdblocos) + 2) + " WHERE CODCOLIGADA=" + coligadadestino + " AND CODAUTOINC='IDLOTEPRD' ";
                    anotherCommand.ExecuteNonQuery();

                    // Attempt to commit the transaction.
                    transaction.Commit();

                }
                catch (SqlException sqlError)
                {
                    // Only SqlException triggers the rollback here; any other error reaches the
                    // outer catch.
                    transaction.Rollback();
                    myConnectionToUpdateLot.Close();
                    return sqlError.Message;
                }
                finally
                {
                    myConnectionToUpdateLot.Close();
                }
                string numlotact = numLotStart;

                // Temporary tables exist only on the connection that created them, so every step
                // below must run on this same mycomm connection.
                mycomm.CommandText = "SELECT * INTO #TEMPSTONE001 FROM TLOTEPRD(NOLOCK) WHERE CODCOLIGADA=" + coligadaorigem +" AND IDLOTE IN "+blocos+" ORDER BY IDLOTE";
                mycomm.ExecuteNonQuery();

                //update #temp
                mycomm.CommandText = "UPDATE #TEMPSTONE001 SET DATAENTRADA='"+dataestoque+"', DATAFABRICACAO='"+dataestoque+"',  IDLOTE= t.row, IDSTATUS=1, CAMPOLIVRE1='ZaltaTor [Replica]', "+
                    "    RECCREATEDON=GETDATE(),RECMODIFIEDON=GETDATE(), RECCREATEDBY='"+usuario+"', RECMODIFIEDBY='"+usuario+"', "+
                    "    CODCOLIGADA=" + coligadadestino + "  " +
                    "    FROM #TEMPSTONE001  " +
                    "  JOIN  " +
                    "(SELECT ROW_NUMBER() OVER(ORDER BY IDLOTE ASC) + "+numlotact+" as row, IDLOTE from #TEMPSTONE001) as t ON " +
                    " #TEMPSTONE001.IDLOTE = t.IDLOTE";

                // New ids come from ROW_NUMBER() over the old IDLOTE plus the start, so old order
                // is kept; the three tables share that mapping only if each holds rows for the
                // same set of source lots.
                mycomm.ExecuteNonQuery();

                // SELECT * relies on the temporary copy having the target table's exact column
                // order, which SELECT INTO preserves.
                mycomm.CommandText = "INSERT INTO TLOTEPRD SELECT * FROM " +
                    " #TEMPSTONE001 ";

                mycomm.ExecuteNonQuery();

                mycomm.CommandText = "DROP TABLE #TEMPSTONE001 ";
                mycomm.ExecuteNonQuery();

                //tlote prdcompl
                mycomm.CommandText = "SELECT * INTO #TEMPSTONE002 FROM TLOTEPRDCOMPL(NOLOCK) WHERE CODCOLIGADA=" + coligadaorigem + " AND IDLOTE IN " + blocos + " ORDER BY IDLOTE";
                mycomm.ExecuteNonQuery();

                //update #temp
                mycomm.CommandText = "UPDATE #TEMPSTONE002  SET IDLOTE= t.row, "+
                    "  RECCREATEDON=GETDATE(),RECMODIFIEDON=GETDATE(), RECCREATEDBY='" + usuario + "', "+
                    "  RECMODIFIEDBY='" + usuario + "', CODCOLIGADA=" + coligadadestino + " "+
                    "    FROM #TEMPSTONE002  " +
                    "  JOIN  " +
                    "(SELECT ROW_NUMBER() OVER(ORDER BY IDLOTE ASC) + "+numlotact+" as row, IDLOTE from #TEMPSTONE002) as t ON " +
                    " #TEMPSTONE002.IDLOTE = t.IDLOTE";

                // The complement rows get the same renumbering, coligada and audit values as the
                // lots.
                mycomm.ExecuteNonQuery();

                mycomm.CommandText = "INSERT INTO TLOTEPRDCOMPL SELECT * FROM " +
                    " #TEMPSTONE002 ";

                mycomm.ExecuteNonQuery();

                mycomm.CommandText = "DROP TABLE #TEMPSTONE002 ";
                mycomm.ExecuteNonQuery();
               
                //zlote prdcompl
                mycomm.CommandText = "SELECT * INTO #TEMPSTONE003 FROM ZLOTEPRDCOMPL(NOLOCK) WHERE CODCOLIGADA=" + coligadaorigem + " AND IDLOTE IN " + blocos + " ORDER BY IDLOTE";
                mycomm.ExecuteNonQuery();

                // IDLOTEORIGEM is set to the source id before IDLOTE is renumbered, so each
                // replica keeps a pointer to its original lot.
                mycomm.CommandText = "UPDATE #TEMPSTONE003  SET IDLOTEORIGEM=IDLOTE";
                mycomm.ExecuteNonQuery();                

                //update #temp
                mycomm.CommandText = "UPDATE #TEMPSTONE003  SET CODLOCALIZACAO=NULL,IDMOV=NULL, NSEQITMMOV=NULL, IDLOTE= t.row, " +
                    "CODORDEM='Replica', ULTIMAALTERACAO=GETDATE(), "+
                    "ULTIMOUSUARIO='" + usuario + "', USERNAME='" + usuario + "', " +
                    " CODCOLIGADA="+coligadadestino+" " +
                    "    FROM #TEMPSTONE003  " +
                    "  JOIN  " +
                    "(SELECT ROW_NUMBER() OVER(ORDER BY IDLOTE ASC) + " + numlotact + " as row, IDLOTE from #TEMPSTONE003) as t ON " +
                    " #TEMPSTONE003.IDLOTE = t.IDLOTE";

                // Replicas lose location and movement links and are marked CODORDEM 'Replica'.
                mycomm.ExecuteNonQuery();

                mycomm.CommandText = "INSERT INTO ZLOTEPRDCOMPL SELECT * FROM " +
                    " #TEMPSTONE003 ";

                mycomm.ExecuteNonQuery();
            
                mycomm.CommandText = "DROP TABLE #TEMPSTONE003 ";
                mycomm.ExecuteNonQuery();
                

                myConnection.Close();
                return "true";
            }
            catch (Exception e)
            {
                myConnection.Close();
                return e.Message;
            }
        }

        /// <summary>
        /// Gerar XML de nfe para envio à receita
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string geraNFe(string xml)
        {
            //HOMOLOGAÇÃO
            string postData = ConfigurationManager.AppSettings["urlnfe"]; //Web service de homologação de NFe do Estado de São Paulo
            // The action string is carried as the action parameter of the Content-Type header set
            // below.
            string action = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao"; // Parametro action da requisição soap

            //Conversão da URI passada para o objeto
            Uri objUri = new Uri(postData);

            //Criação do Objeto da WebRequest do Framework passado o Objeto e utilizando o cast para HttpWebRequest
            HttpWebRequest objWebRequest = (HttpWebRequest)System.Net.WebRequest.Create(objUri);


            // The XML is sent as given; ASCII encoding turns any character outside ASCII into '?'.
            string strUSR = xml; //Conteúdo xml a ser enviado

            //É necessário fazer um Encode dos dados, utilizando o ASCII.GetBytes
            Byte[] btPostData = Encoding.ASCII.GetBytes(strUSR);

            //Definição do tempo de espera de 5 minutos e definição do ContentType para soap+xml
            objWebRequest.Timeout = 300000;
            // ContentLength must equal the number of encoded bytes written to the request stream.
            objWebRequest.ContentType = "application/soap+xml; charset=utf-8; action=" + action;
            objWebRequest.Method = "POST";
            objWebRequest.ContentLength = btPostData.Length;

            //Criação da Stream passando o Objeto da Requisição
            Stream objStrReqst = objWebRequest.GetRequestStream();

            //Escrevendo os parametros na Stream
            objStrReqst.Write(btPostData, 0, btPostData.Length);

            //Fechando a Stream de requisição
            objStrReqst.Close();


            //Recebendo a resposta
            HttpWebResponse objWebResponse = (HttpWebResponse)objWebRequest.GetResponse();


            //Criação de Stream para receber os dados da requisição
            Stream objStrRes = objWebResponse.GetResponseStream();

            //Criação de Stream leitura para receber os dados da Stream da Resposta
            StreamReader objStrResLer = new StreamReader(objStrRes, Encoding.ASCII);

            // The reply is decoded as ASCII and returned unchanged; network or HTTP errors are not
            // caught and reach the caller as SOAP faults.
            string resposta = objStrResLer.ReadToEnd();
            objWebResponse.Close();
            return resposta;
        }


        [WebMethod(EnableSession = true)]
        public string PostHorariosOP (string xml)
        {
            // Updates the start and end times of finishing runs in ZZALTATOR404 from a list of ID,
            // HORARIO1 and HORARIO2 rows.
            DataSet ds = new DataSet();
            ds.ReadXml(new StringReader(xml));
            
            SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            SqlCommand mycomm = new SqlCommand("", myConnection);
            myConnection.Open();

            if (ds.Tables.Count == 0)
                return "Nenhum item para alterar !";

            
           
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                 // Rows missing either time are skipped.
                 if(dr["HORARIO2"].ToString() =="" || dr["HORARIO1"].ToString()==""){
                    continue;
                }
                
                // Dropping dashes and turning 'T' into a space converts "YYYY-MM-DDThh:mm" into
                // "YYYYMMDD hh:mm", which SQL Server reads as a date; the first failing row
                // returns its message and earlier rows stay updated.
                string sql = "UPDATE ZZALTATOR404 SET DTHRINI='" + dr["HORARIO1"].ToString().Replace("-", "").Replace("T", " ") + "', DTHRFIM='" + dr["HORARIO2"].ToString().Replace("-", "").Replace("T", " ") + "' WHERE ID = " + dr["ID"];
                mycomm.CommandText = sql;

                try
                {
                    mycomm.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    myConnection.Close();
                    return e.Message;


                }
                
            }
            myConnection.Close();
            return "true";
        }




        /// <summary>
        /// Remove movimentos de beneficiamento e atividades relacionadas no Stone
        /// </summary>
        /// <param name="id"></param>
        /// <param name="codusuario"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string RemoveBeneficiamento(string id, string codusuario)
        {
            // Undoes a finishing run recorded by geramovporlote, identified by its ZZALTATOR404
            // id: deletes its ERP movements, then its lots, inputs, allocations, stops and the run
            // row.
            string endpoint = ConfigurationManager.AppSettings["urlwstotvs"] + "/wsDataServer.asmx";
            

            SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            SqlCommand mycomm = new SqlCommand("SELECT CODCOLIGADA, IDMOV FROM ZPRODMOV(NOLOCK) WHERE STATUS IS NULL AND "+
                " IDBENEF="+id+" ORDER BY IDMOV DESC", myConnection);
            myConnection.Open();

            // The lots of the run's entry movements are captured into a temporary table before the
            // ERP deletions, so the lot deletes below work from the list as it stood.
            mycomm.CommandText = "SELECT IDBENEF, TITMLOTEPRD.CODCOLIGADA, IDLOTE INTO #TEMPZALTATOR989 "+
                    "FROM TITMLOTEPRD(NOLOCK) "+
                    "     JOIN ZPRODMOV ON TITMLOTEPRD.IDMOV=ZPRODMOV.IDMOV AND ZPRODMOV.CODCOLIGADA=TITMLOTEPRD.CODCOLIGADA "+
                    "  WHERE ZPRODMOV.TIPO='E'  AND ZPRODMOV.IDBENEF=" + id;
            mycomm.ExecuteNonQuery();

            // Only movements not yet marked DELETADO are listed, highest IDMOV first.
            mycomm.CommandText = "SELECT CODCOLIGADA, IDMOV FROM ZPRODMOV(NOLOCK) WHERE STATUS IS NULL AND " +
                " IDBENEF=" + id + " ORDER BY IDMOV DESC";

            DataSet ds = new DataSet();
            SqlDataAdapter da = new SqlDataAdapter();
            da.SelectCommand = mycomm;
            da.Fill(ds);

            string retorno = "";
            foreach(DataRow dr in ds.Tables[0].Rows)
            {
                wsTotvs_2.RM_IwsDataServer wsData = new wsTotvs_2.RM_IwsDataServer();
                wsData.Url = ConfigurationManager.AppSettings["urlwstotvs"] + "/wsDataServer/IwsDataServer";
                wsData.PreAuthenticate = true;
                wsData.Credentials = new NetworkCredential(ConfigurationManager.AppSettings["userwstotvs"], ConfigurationManager.AppSettings["senhawstotvs"]);
                try
                {
                    object saida = wsData.DeleteRecordByKey("MovMovimentoTBCData", dr["CODCOLIGADA"].ToString() + ";" + dr["IDMOV"].ToString(), "CODCOLIGADA=" + dr["CODCOLIGADA"].ToString() + ";CODUSUARIO=" + codusuario + ";CODSISTEMA=T");
                    // Success is recognized by "sucesso" in the reply. retorno becomes "true"
                    // after the first success; a failure replaces "true" with its message, and an
                    // exception replaces everything collected so far with the full exception text.
                    if(saida.ToString().IndexOf("sucesso")==-1)
                    {
                        retorno = (retorno == "true" ? "" : retorno) +"Movimento Id "+dr["IDMOV"].ToString() + " não foi excluído.\n"+saida.ToString();
                    }else
                    {
                        if (retorno == "") retorno = "true";
                        // excluído no ERP: não volta a ser excluído se outro falhar
                        SqlCommand deletado = new SqlCommand("UPDATE ZPRODMOV SET STATUS='DELETADO' WHERE IDMOV=@IDMOV AND CODCOLIGADA=@CODCOLIGADA", myConnection);
                        deletado.Parameters.AddWithValue("@IDMOV", dr["IDMOV"]);
                        deletado.Parameters.AddWithValue("@CODCOLIGADA", dr["CODCOLIGADA"]);
                        deletado.ExecuteNonQuery();
                    }
                    
                }
                catch (Exception e)
                {
                    retorno = e.ToString();
                }
            }
            // Any failure stops before local data is touched; movements already deleted are marked
            // DELETADO, so calling again tries only the rest.
            if (retorno != "" && retorno != "true")
            {
                mycomm.CommandText = "DROP TABLE  #TEMPZALTATOR989";
                mycomm.ExecuteNonQuery();
                myConnection.Close();
                return retorno;
            }

            // The coligada is taken from any ZPRODMOV row of the run; the complement tables and
            // the lot locations are deleted before TLOTEPRD itself.
            mycomm.CommandText = "DELETE FROM ZLOTEPRDCOMPL WHERE CODCOLIGADA=(select TOP 1 CODCOLIGADA FROM ZPRODMOV WHERE IDBENEF=" + id + ") AND "+
                " IDLOTE IN " +
                " (SELECT IDLOTE FROM #TEMPZALTATOR989 WHERE IDBENEF=" + id + ")          ";

            mycomm.ExecuteNonQuery();

            mycomm.CommandText = "DELETE FROM TLOTEPRDCOMPL WHERE CODCOLIGADA=(select TOP 1 CODCOLIGADA FROM ZPRODMOV WHERE IDBENEF=" + id + ") AND " +
                " IDLOTE IN " +
                " (SELECT IDLOTE FROM #TEMPZALTATOR989 WHERE IDBENEF=" + id + ")          ";

            mycomm.ExecuteNonQuery();

            mycomm.CommandText = "DELETE FROM TLOTEPRDLOC WHERE CODCOLIGADA=(select TOP 1 CODCOLIGADA FROM ZPRODMOV WHERE IDBENEF=" + id + ") AND " +
                " IDLOTE IN " +
                " (SELECT IDLOTE FROM #TEMPZALTATOR989 WHERE IDBENEF=" + id + ")          ";

            mycomm.ExecuteNonQuery();

            mycomm.CommandText = "DELETE FROM TLOTEPRD WHERE CODCOLIGADA=(select TOP 1 CODCOLIGADA FROM ZPRODMOV WHERE IDBENEF=" + id + ") AND " +
                " IDLOTE IN " +
                " (SELECT IDLOTE FROM #TEMPZALTATOR989 WHERE IDBENEF=" + id + ")          ";

            mycomm.ExecuteNonQuery();
            

            mycomm.CommandText = "DROP TABLE  #TEMPZALTATOR989";
            mycomm.ExecuteNonQuery();
            //insumos
            mycomm.CommandText = "DELETE FROM KATVORDEMMP WHERE IDATVMPRELAC=" + id;
            // Inputs are found by IDATVMPRELAC, where geramovporlote stored the run id.
            mycomm.ExecuteNonQuery();

            //máquina
            mycomm.CommandText = "DELETE FROM KMAOOBRAALOC WHERE INDICEPROCESSO=" + id;
            // Machine allocations are matched by INDICEPROCESSO and stops by CODAGENTE, both equal
            // to the run id.
            mycomm.ExecuteNonQuery();

            //parada/atividade
            mycomm.CommandText = "DELETE FROM KPARADAATV WHERE CODAGENTE='" + id + "'";
            mycomm.ExecuteNonQuery();

            //log beneficiamento prod
            mycomm.CommandText = "UPDATE ZPRODMOV SET STATUS='DELETADO' WHERE IDBENEF='" + id + "'";
            // All ZPRODMOV rows of the run are marked DELETADO and the run row is removed; the
            // return is "true" when at least one movement was deleted and empty when there were
            // none to delete.
            mycomm.ExecuteNonQuery();


            mycomm.CommandText = "DELETE FROM ZZALTATOR404 WHERE ID='" + id + "'";
            mycomm.ExecuteNonQuery();
            myConnection.Close();
            
            return retorno;
        }

        /// <summary>
        /// Registra Repasse em chapa no Stone
        /// </summary>
        /// <param name="codcoligada"></param>
        /// <param name="lotes"></param>
        /// <param name="observacao"></param>
        /// <param name="motivo"></param>
        /// <param name="codusuario"></param>
        /// <param name="datarepasse"></param>
        /// <param name="bloco"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string RepasseChapa(string codcoligada, string lotes, string observacao, string motivo, string codusuario, string datarepasse, string bloco)
        {
            // Records a rework for each listed lot in ZREPASSE with the session user; the
            // codusuario argument is not used.
            string retorno = "true";
            
            SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            SqlCommand mycomm = new SqlCommand("", myConnection);
            myConnection.Open();
            
            // Ids are separated by ',' and "0" is skipped, e.g. "0,15,16" writes two rows; errors
            // are not caught and surface as SOAP faults, otherwise the result is always "true".
            string[] list = lotes.Split(',');
                                    
            foreach (string idlote in list)
            {
                if (idlote == "0")
                {
                    continue;
                }

                mycomm.CommandText = "INSERT INTO ZREPASSE (CODCOLIGADA, IDLOTE, DATAHORA, USUARIO, CODMOTIVO, OBSERVACAO, BLOCO, RECCREATEDON) "+
                    "   VALUES(" + codcoligada + ", " + idlote + ", '" + Convert.ToDateTime(datarepasse).ToString("yyyyMMdd") + "','" + Session["user"] + "','" + motivo + "','" + observacao + "','"+bloco+"', GETDATE())";
                mycomm.ExecuteNonQuery();
                
            }
            myConnection.Close();
            return retorno;
            
        }

        /// <summary>
        /// Processa as mudanças em massa de blocos
        /// </summary>
        /// <param name="lotes"></param>
        /// <param name="camposzlote"></param>
        /// <param name="campostlote"></param>
        /// <param name="camposcompl"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string ChangeMultiBlocos(string lotes, string camposzlote, string campostlote, string camposcompl)
        {
            Security s = new Security();

            // Requires the "multiblocos" resource for the session user.
            if (!s.CheckRecurso("multiblocos", Session["user"].ToString()))
            {
                return "Usuário não tem permissão para usar o recurso de alterações múltiplas em Blocos !";
            }
            SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            SqlCommand mycomm = new SqlCommand("", myConnection);
            myConnection.Open();

            DataSet ds = new DataSet();
            // lotes: IDLOTE,CODCOLIGADA de cada bloco, separados por ';'; campos: pares coluna/valor (JSON), com os valores como parâmetros
            DAO d = new DAO();
            // Each entry is "IDLOTE,CODCOLIGADA" and entries are separated by ';', e.g.
            // "101,1;102,1"; an entry without a comma throws on [1].
            string[] list = lotes.Split(';');
            foreach (string lote in list)
            {        
                string idlote = lote.Split(',')[0], codcoligada = lote.Split(',')[1];
                // Parameters are cleared for each lot so pairs added by Pares for the previous lot
                // do not pile up on the shared command.
                mycomm.Parameters.Clear();
                mycomm.Parameters.AddWithValue("@IDLOTE", idlote);
                mycomm.Parameters.AddWithValue("@CODCOLIGADA", codcoligada);
                mycomm.Parameters.AddWithValue("@USUARIO", Session["user"]);
                SqlDataAdapter da1 = new SqlDataAdapter("SELECT * FROM ZLOTEPRDCOMPL(NOLOCK) WHERE IDLOTE=@IDLOTE AND CODCOLIGADA=@CODCOLIGADA", myConnection);
                SqlDataAdapter da2 = new SqlDataAdapter("SELECT * FROM TLOTEPRD(NOLOCK) WHERE IDLOTE=@IDLOTE AND CODCOLIGADA=@CODCOLIGADA", myConnection);
                SqlDataAdapter da3 = new SqlDataAdapter("SELECT * FROM TLOTEPRDCOMPL(NOLOCK) WHERE IDLOTE=@IDLOTE AND CODCOLIGADA=@CODCOLIGADA", myConnection);
                foreach (SqlDataAdapter da in new[] { da1, da2, da3 })
                {
                    da.SelectCommand.Parameters.AddWithValue("@IDLOTE", idlote);
                    da.SelectCommand.Parameters.AddWithValue("@CODCOLIGADA", codcoligada);
                }
                // Snapshots are taken per lot before its updates; only tables actually updated get
                // a _NEW snapshot, so GeraLog logs only those.
                da1.Fill(ds, "ZLOTEPRDCOMPL_OLD");
                da2.Fill(ds, "TLOTEPRD_OLD");
                da3.Fill(ds, "TLOTEPRDCOMPL_OLD");


                try
                {
                    if (camposzlote != "")
                    {
                        // Each of the three tables is updated only when its JSON is non-empty,
                        // always stamped with the session user.
                        mycomm.CommandText = "UPDATE ZLOTEPRDCOMPL SET ULTIMOUSUARIO=@USUARIO, " + d.Pares(camposzlote, d.Colunas("ZLOTEPRDCOMPL"), ", ", mycomm, "z") + " WHERE IDLOTE=@IDLOTE AND CODCOLIGADA=@CODCOLIGADA";
                        mycomm.ExecuteNonQuery();
                        da1.Fill(ds, "ZLOTEPRDCOMPL_NEW");
                    }
                    if (camposcompl != "")
                    {
                        mycomm.CommandText = "UPDATE TLOTEPRDCOMPL SET RECMODIFIEDON=GETDATE(), RECMODIFIEDBY=@USUARIO, " + d.Pares(camposcompl, d.Colunas("TLOTEPRDCOMPL"), ", ", mycomm, "c") + " WHERE IDLOTE=@IDLOTE AND CODCOLIGADA=@CODCOLIGADA";
                        mycomm.ExecuteNonQuery();
                        da3.Fill(ds, "TLOTEPRDCOMPL_NEW");
                    }
                    if (campostlote != "")
                    {
                        mycomm.CommandText = "UPDATE TLOTEPRD SET RECMODIFIEDON=GETDATE(), RECMODIFIEDBY=@USUARIO, " + d.Pares(campostlote, d.Colunas("TLOTEPRD"), ", ", mycomm, "t") + " WHERE IDLOTE=@IDLOTE AND CODCOLIGADA=@CODCOLIGADA";
                        mycomm.ExecuteNonQuery();
                        da2.Fill(ds, "TLOTEPRD_NEW");
                    }
                }
                catch (Exception e)
                {
                    // An error returns at once; lots processed before it are already changed and
                    // logged.
                    myConnection.Close();
                    return e.Message;
                }
                // GeraLog runs outside the try, so a logging error surfaces as a SOAP fault;
                // ds.Clear empties the rows but keeps the tables, so the next lot's fills start
                // from empty tables.
                GeraLog(ds);
                ds.Clear();
            }
            myConnection.Close();
            return "true";
        }

        /// <summary>
        /// Processa as mudanças em massa de lotes no cubo de informações
        /// </summary>
        /// <param name="lotes"></param>
        /// <param name="camposzlote"></param>
        /// <param name="campostlote"></param>
        /// <param name="camposcompl"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string ChangeMultiChapas(string lotes, string camposzlote, string campostlote, string camposcompl)
        {
            // Applies the same field changes to a set of slabs in one pass per table, logging each
            // changed field.
            string retorno = "";

            Security s = new Security();
            if (!s.CheckRecurso("multichapas", Session["user"].ToString()))
            {
                return "Usuário não tem permissão para usar o recurso de alterações múltiplas em Chapas !";
            }
            SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            SqlCommand mycomm = new SqlCommand("", myConnection);
            DataSet ds = new DataSet();
            // lotes: IDLOTE das chapas, separados por ','; campos: pares coluna/valor (JSON), com os valores como parâmetros
            DAO d = new DAO();
            // The lot list is matched as a parameter rather than spliced into the SQL:
            // ','+@LOTES+',' LIKE '%,'+IDLOTE+',%'. With @LOTES "15,16" the text ",15,16," matches
            // lot 16 through "%,16,%" but not lot 1, and spaces are removed first so "15, 16"
            // works too.
            string doslotes = "','+@LOTES+',' LIKE '%,'+CAST(IDLOTE AS VARCHAR)+',%' AND CODCOLIGADA=@CODCOLIGADA";
            mycomm.Parameters.AddWithValue("@LOTES", lotes.Replace(" ", ""));
            mycomm.Parameters.AddWithValue("@CODCOLIGADA", Session["codcoligada"]);
            mycomm.Parameters.AddWithValue("@USUARIO", Session["user"]);
            SqlDataAdapter da1 = new SqlDataAdapter("SELECT * FROM ZLOTEPRDCOMPL(NOLOCK) WHERE " + doslotes, myConnection);
            SqlDataAdapter da2 = new SqlDataAdapter("SELECT * FROM TLOTEPRD(NOLOCK) WHERE " + doslotes, myConnection);
            SqlDataAdapter da3 = new SqlDataAdapter("SELECT * FROM TLOTEPRDCOMPL(NOLOCK) WHERE " + doslotes, myConnection);
            foreach (SqlDataAdapter da in new[] { da1, da2, da3 })
            {
                da.SelectCommand.Parameters.AddWithValue("@LOTES", lotes.Replace(" ", ""));
                da.SelectCommand.Parameters.AddWithValue("@CODCOLIGADA", Session["codcoligada"]);
            }
            // The adapters open and close the connection themselves, so the snapshots can be taken
            // before Open.
            da1.Fill(ds, "ZLOTEPRDCOMPL_OLD");
            da2.Fill(ds, "TLOTEPRD_OLD");
            da3.Fill(ds, "TLOTEPRDCOMPL_OLD");
            myConnection.Open();

            try
            {
                if (camposzlote != "")
                {
                    mycomm.CommandText = "UPDATE ZLOTEPRDCOMPL SET ULTIMOUSUARIO=@USUARIO, " + d.Pares(camposzlote, d.Colunas("ZLOTEPRDCOMPL"), ", ", mycomm, "z") + " WHERE " + doslotes;
                    mycomm.ExecuteNonQuery();
                    // The net area is recomputed only when the JSON names comprimentoliquido or
                    // alturaliquida in lower case; a JSON text starts with '{', so the > 0 test
                    // never misses a key.
                    if (camposzlote.IndexOf("comprimentoliquido") > 0 || camposzlote.IndexOf("alturaliquida") > 0)
                    {
                        mycomm.CommandText = "UPDATE ZLOTEPRDCOMPL SET QUANTIDADELIQUIDA=ROUND(COMPRIMENTOLIQUIDO * ALTURALIQUIDA,3) WHERE " + doslotes;
                        mycomm.ExecuteNonQuery();
                    }
                    da1.Fill(ds, "ZLOTEPRDCOMPL_NEW");
                }
                if (camposcompl != "")
                {
                    mycomm.CommandText = "UPDATE TLOTEPRDCOMPL SET RECMODIFIEDON=GETDATE(), RECMODIFIEDBY=@USUARIO, " + d.Pares(camposcompl, d.Colunas("TLOTEPRDCOMPL"), ", ", mycomm, "c") + " WHERE " + doslotes;
                    mycomm.ExecuteNonQuery();
                    da3.Fill(ds, "TLOTEPRDCOMPL_NEW");
                }
                if (campostlote != "")
                {
                    mycomm.CommandText = "UPDATE TLOTEPRD SET RECMODIFIEDON=GETDATE(), RECMODIFIEDBY=@USUARIO, " + d.Pares(campostlote, d.Colunas("TLOTEPRD"), ", ", mycomm, "t") + " WHERE " + doslotes;
                    mycomm.ExecuteNonQuery();
                    da2.Fill(ds, "TLOTEPRD_NEW");
                }
                myConnection.Close();
                // GeraLog runs after Close because it opens its own connection.
                GeraLog(ds);
                return "true";
            }
            catch (Exception e)
            {
                myConnection.Close();
                return e.Message;
            }
        }

        /// <summary>
        /// Gera LOG (ZLOGLOTEPRD) das alterações de campos dos lotes
        /// </summary>
        /// <param name="dslotes"></param>
        /// <returns></returns>
        public bool GeraLog(DataSet dslotes)
        {
            // Writes one ZLOGLOTEPRD row for every column whose text changed between the _OLD and
            // _NEW snapshot of each lot, for each of the three lot tables that has a _NEW snapshot
            // with rows; it always returns true and lets exceptions reach its caller.
            DAO d1 = new DAO();
            SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
            myConnection.Open();

            if (dslotes.Tables["ZLOTEPRDCOMPL_NEW"] != null
                && dslotes.Tables["ZLOTEPRDCOMPL_NEW"].Rows.Count > 0)
            {
                foreach (DataRow lote in dslotes.Tables["ZLOTEPRDCOMPL_NEW"].Rows)
                {
                    // The old row is found by IDLOTE, which must be an int column for Field<int>;
                    // CopyToDataTable throws when no old row matches, so every _NEW lot needs an
                    // _OLD snapshot.
                    DataTable oldtable = dslotes.Tables["ZLOTEPRDCOMPL_OLD"].AsEnumerable()
                                .Where(r => r.Field<int>("IDLOTE") == Convert.ToInt32(lote["IDLOTE"])).CopyToDataTable();

                    foreach (DataColumn col in oldtable.Columns)
                    {
                        // Audit stamps change on every save and are skipped so they do not flood
                        // the log.
                        if (col.ColumnName == "RECMODIFIEDON" || col.ColumnName == "RECMODIFIEDBY" || col.ColumnName == "ULTIMOUSUARIO")
                        {
                            continue;
                        }
                        string valatual = lote[col.ColumnName].ToString();
                        string valorant = oldtable.Rows[0][col.ColumnName].ToString();
                        // Values are compared as text, so NULL and empty look the same, e.g.
                        // DBNull and "" produce no log row; each change takes a new IDLOG key from
                        // d1.NewKey.
                        if (valatual != valorant)
                        {
                            string idlogs = d1.NewKey("IDLOG", lote["CODCOLIGADA"].ToString(), "Z").ToString();
                            SqlCommand mycomm = new SqlCommand("", myConnection);
                            // TABELA holds the table name with ".S"; the values and the session
                            // user go in as parameters.
                            mycomm.CommandText = @"INSERT INTO ZLOGLOTEPRD (CODCOLIGADA,IDLOTE,IDLOG,CAMPO,TABELA,VALORATUAL, VALORANTERIOR, USUARIO,DATAHORA) 
                            VALUES (" + lote["CODCOLIGADA"] + "," + lote["IDLOTE"] + "," + idlogs + ",'" + col.ColumnName + "','ZLOTEPRDCOMPL.S',@VALORATUAL,@VALORANTERIOR,@USUARIO,getdate())";
                            mycomm.Parameters.AddWithValue("@VALORATUAL", valatual);
                            mycomm.Parameters.AddWithValue("@VALORANTERIOR", valorant);
                            mycomm.Parameters.AddWithValue("@USUARIO", Convert.ToString(Session["user"]));
                            mycomm.ExecuteNonQuery();
                        }
                    }
                }
            }
            if (dslotes.Tables["TLOTEPRD_NEW"] != null
                && dslotes.Tables["TLOTEPRD_NEW"].Rows.Count > 0)
            {
                foreach (DataRow lote in dslotes.Tables["TLOTEPRD_NEW"].Rows)
                {
                    // Same lookup of the old TLOTEPRD row by IDLOTE; an unmatched lot throws in
                    // CopyToDataTable.
                    DataTable oldtable = dslotes.Tables["TLOTEPRD_OLD"].AsEnumerable()
                                .Where(r => r.Field<int>("IDLOTE") == Convert.ToInt32(lote["IDLOTE"])).CopyToDataTable();

                    foreach (DataColumn col in oldtable.Columns)
                    {
                        string valatual = lote[col.ColumnName].ToString();
                        string valorant = oldtable.Rows[0][col.ColumnName].ToString();
                        if (col.ColumnName == "RECMODIFIEDON" || col.ColumnName == "RECMODIFIEDBY" || col.ColumnName == "ULTIMOUSUARIO")
                        {
                            continue;
                        }
                        if (valatual != valorant)
                        {
                            // Changed TLOTEPRD columns are logged under the "TLOTEPRD.S" label
                            // with a new IDLOG key.
                            string idlogs = d1.NewKey("IDLOG", lote["CODCOLIGADA"].ToString(), "Z").ToString();
                            SqlCommand mycomm = new SqlCommand("", myConnection);
                            mycomm.CommandText = @"INSERT INTO ZLOGLOTEPRD (CODCOLIGADA,IDLOTE,IDLOG,CAMPO,TABELA,VALORATUAL, VALORANTERIOR, USUARIO,DATAHORA) 
                            VALUES (" + lote["CODCOLIGADA"] + "," + lote["IDLOTE"] + "," + idlogs + ",'" + col.ColumnName + "','TLOTEPRD.S',@VALORATUAL,@VALORANTERIOR,@USUARIO,getdate())";
                            mycomm.Parameters.AddWithValue("@VALORATUAL", valatual);
                            mycomm.Parameters.AddWithValue("@VALORANTERIOR", valorant);
                            mycomm.Parameters.AddWithValue("@USUARIO", Convert.ToString(Session["user"]));
                            mycomm.ExecuteNonQuery();
                        }
                    }
                }
            }
            if (dslotes.Tables["TLOTEPRDCOMPL_NEW"] != null
                && dslotes.Tables["TLOTEPRDCOMPL_NEW"].Rows.Count > 0)
            {
                foreach (DataRow lote in dslotes.Tables["TLOTEPRDCOMPL_NEW"].Rows)
                {
                    // Old complement rows are matched by IDLOTE the same way.
                    DataTable oldtable = dslotes.Tables["TLOTEPRDCOMPL_OLD"].AsEnumerable()
                                .Where(r => r.Field<int>("IDLOTE") == Convert.ToInt32(lote["IDLOTE"])).CopyToDataTable();

                    foreach (DataColumn col in oldtable.Columns)
                    {
                        if (col.ColumnName == "RECMODIFIEDON" || col.ColumnName == "RECMODIFIEDBY" || col.ColumnName == "ULTIMOUSUARIO")
                        {
                            continue;
                        }
                        string valatual = lote[col.ColumnName].ToString();
                        string valorant = oldtable.Rows[0][col.ColumnName].ToString();
                        if (valatual != valorant)
                        {
                            // Changed TLOTEPRDCOMPL columns are logged under "TLOTEPRDCOMPL.S"
                            // with the session user.
                            string idlogs = d1.NewKey("IDLOG", lote["CODCOLIGADA"].ToString(), "Z").ToString();
                            SqlCommand mycomm = new SqlCommand("", myConnection);
                            mycomm.CommandText = @"INSERT INTO ZLOGLOTEPRD (CODCOLIGADA,IDLOTE,IDLOG,CAMPO,TABELA,VALORATUAL, VALORANTERIOR, USUARIO,DATAHORA) 
                            VALUES (" + lote["CODCOLIGADA"] + "," + lote["IDLOTE"] + "," + idlogs + ",'" + col.ColumnName + "','TLOTEPRDCOMPL.S',@VALORATUAL,@VALORANTERIOR,@USUARIO,getdate())";
                            mycomm.Parameters.AddWithValue("@VALORATUAL", valatual);
                            mycomm.Parameters.AddWithValue("@VALORANTERIOR", valorant);
                            mycomm.Parameters.AddWithValue("@USUARIO", Convert.ToString(Session["user"]));
                            mycomm.ExecuteNonQuery();
                        }
                    }
                }
            }
            myConnection.Close();
            return true;
        }

     
        
    }
}
