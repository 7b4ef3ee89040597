/*
 * Serves a browser front end as a JSON endpoint rather than a visual page: Page_Load reads the get
 * query-string value on the first request, runs the one branch matching it, and writes the answer
 * before Response.End stops the page. Each branch opens its own SqlConnection from the
 * stoneconnection string, runs its SQL, and closes the connection again before writing. Read
 * branches copy every DataTable row into a dictionary keyed by column name and serialize the list
 * with JavaScriptSerializer, while write branches answer with a short status text. Named entries
 * of consultas are turned into commands by Consulta, which fills their parameters from the session
 * or the query string. Posted forms arrive as JSON name/value arrays whose names are checked
 * against DAO.Colunas before they become SQL column lists with numbered parameters. The session
 * values user, authp, codcoligada, codfilial and codlocindustria are read here, and only
 * codlocindustria is ever given a default.
 */
using System;
using System.Web.UI;
using System.Data.SqlClient;
using System.Configuration;
using System.Data;
using System.IO;
using System.Web.UI.WebControls;
using System.Runtime.Serialization.Json;
using System.Web.Script.Serialization;
using System.Collections.Generic;
using System.Web.UI.HtmlControls;
using System.Net.Mail;
using System.Net.Configuration;
using Zaltator.wstotvs;
using System.Net;
using System.Web.Configuration;
using System.Xml;
using System.Xml.Serialization;
using Newtonsoft.Json;
using System.Net.Http;
using Zaltator.classes;
using System.Text.RegularExpressions;

namespace Zaltator
{
    public partial class singledit : System.Web.UI.Page
    {
        // Consultas e comandos que as páginas pedem pelo nome (sql=): o texto fica no servidor e do pedido vêm só os valores,
        // como parâmetros (@nome é o parâmetro nome da query string; @CODCOLIGADA, @CODFILIAL, @CODLOC e @CODUSUARIO vêm da sessão)
        static readonly Dictionary<string, string> consultas = new Dictionary<string, string>
        {
            // tracker
            { "lote", "SELECT Z.DESCRICAOLOTE, Z.QUANTIDADELIQUIDA, Z.CODLOCALIZACAO, S.DESCRICAO STATUS FROM ZLOTEPRDCOMPL Z LEFT JOIN TLOTEPRD T ON T.IDLOTE=Z.IDLOTE AND T.CODCOLIGADA=Z.CODCOLIGADA " +
                "LEFT JOIN TSTATUSLOTEPRD S ON S.IDSTATUS=T.IDSTATUS WHERE Z.CODCOLIGADA=@CODCOLIGADA AND Z.RGLOTE=@rglote" },
            { "movimentoslote", "SELECT M.IDMOV, M.NUMEROMOV, M.CODTMV, (SELECT NOME FROM TTMV WHERE CODTMV=M.CODTMV AND CODCOLIGADA=M.CODCOLIGADA) NOMETMV, M.DATAEMISSAO, M.CODCFO, L.QUANTIDADE2, M.STATUS FROM TITMLOTEPRD L " +
                "JOIN TMOV M ON M.IDMOV=L.IDMOV AND M.CODCOLIGADA=L.CODCOLIGADA WHERE L.CODCOLIGADA=@CODCOLIGADA AND L.IDLOTE IN (SELECT IDLOTE FROM ZLOTEPRDCOMPL WHERE CODCOLIGADA=@CODCOLIGADA AND RGLOTE=@rglote) ORDER BY M.IDMOV" },
            { "cargaslote", "SELECT C.IDCARGA, C.RECCREATEDON, F.NOMEFANTASIA CLIENTE, M.NUMEROMOV FROM ZMDCARGAS C LEFT JOIN FCFO F ON F.CODCOLIGADA=C.CODCOLIGADA AND F.CODCFO=C.CODCFO LEFT JOIN TMOV M ON M.IDMOV=C.IDMOV AND M.CODCOLIGADA=C.CODCOLIGADA " +
                "WHERE C.CODCOLIGADA=@CODCOLIGADA AND C.IDLOTE IN (SELECT IDLOTE FROM ZLOTEPRDCOMPL WHERE CODCOLIGADA=@CODCOLIGADA AND RGLOTE=@rglote)" },
            // trackship
            { "carga", "SELECT MIN(C.RECCREATEDON) DATA, MAX(C.CODCFO) CODCFO, MAX(F.NOMEFANTASIA) CLIENTE, MAX(V.DESCRICAO) VEICULO, MAX(COALESCE(C.PLACA1, V.PLACA)) PLACA, MAX(C.RECCREATEDBY) USUARIO " +
                "FROM ZMDCARGAS C LEFT JOIN FCFO F ON F.CODCOLIGADA=C.CODCOLIGADA AND F.CODCFO=C.CODCFO LEFT JOIN TVEICULOS V ON V.IDVEICULO=C.IDVEICULO WHERE C.CODCOLIGADA=@CODCOLIGADA AND C.IDCARGA=@idcarga" },
            { "lotescarga", "SELECT M.NUMEROMOV, C.NSEQITMMOV, Z.RGLOTE, Z.DESCRICAOLOTE, Z.QUANTIDADELIQUIDA, M.STATUS FROM ZMDCARGAS C JOIN TMOV M ON M.IDMOV=C.IDMOV AND M.CODCOLIGADA=C.CODCOLIGADA " +
                "LEFT JOIN ZLOTEPRDCOMPL Z ON Z.IDLOTE=C.IDLOTE AND Z.CODCOLIGADA=C.CODCOLIGADA WHERE C.CODCOLIGADA=@CODCOLIGADA AND C.IDCARGA=@idcarga ORDER BY M.NUMEROMOV, C.NSEQITMMOV" },
            { "notascarga", "SELECT DISTINCT N.IDMOV, N.NUMEROMOV, N.CODTMV, N.DATAEMISSAO, P.NUMEROMOV PEDIDO FROM TMOVRELAC R JOIN TMOV N ON N.IDMOV=R.IDMOVDESTINO AND N.CODCOLIGADA=R.CODCOLDESTINO " +
                "JOIN TMOV P ON P.IDMOV=R.IDMOVORIGEM AND P.CODCOLIGADA=R.CODCOLORIGEM WHERE R.CODCOLORIGEM=@CODCOLIGADA AND R.IDMOVORIGEM IN (SELECT IDMOV FROM ZMDCARGAS WHERE CODCOLIGADA=@CODCOLIGADA AND IDCARGA=@idcarga)" },
            // cargamont
            { "lotespedidos", "SELECT L.IDMOV, L.NSEQITMMOV, L.IDLOTE, M.NUMEROMOV, Z.RGLOTE, Z.DESCRICAOLOTE, L.QUANTIDADE2, C.IDCARGA FROM TITMLOTEPRD L JOIN TMOV M ON M.IDMOV=L.IDMOV AND M.CODCOLIGADA=L.CODCOLIGADA " +
                "JOIN ZLOTEPRDCOMPL Z ON Z.IDLOTE=L.IDLOTE AND Z.CODCOLIGADA=L.CODCOLIGADA LEFT JOIN ZMDCARGAS C ON C.IDLOTE=L.IDLOTE AND C.IDMOV=L.IDMOV AND C.CODCOLIGADA=L.CODCOLIGADA " +
                "WHERE M.CODCOLIGADA=@CODCOLIGADA AND M.STATUS='A' AND M.CODCFO=@codcfo AND M.CODTMV IN (SELECT CODTMV FROM TTMV WHERE CODCOLIGADA=M.CODCOLIGADA AND CODTMVPED IS NOT NULL) " +
                "AND (C.IDCARGA IS NULL OR C.IDCARGA=@idcarga) ORDER BY M.NUMEROMOV, L.NSEQITMMOV" },
            { "cargascliente", "SELECT C.IDCARGA, MIN(C.RECCREATEDON) DATA, COUNT(DISTINCT C.IDMOV) PEDIDOS, COUNT(C.IDLOTE) LOTES, SUM(Z.QUANTIDADELIQUIDA) QUANTIDADE, MAX(C.IDVEICULO) IDVEICULO, MAX(C.IDMOTORISTA) IDMOTORISTA, " +
                "MAX(C.PLACA1) PLACA1, MAX(C.PLACA2) PLACA2, MAX(C.CODTRA) CODTRA, MAX(C.STATUS) STATUS FROM ZMDCARGAS C LEFT JOIN ZLOTEPRDCOMPL Z ON Z.IDLOTE=C.IDLOTE AND Z.CODCOLIGADA=C.CODCOLIGADA " +
                "WHERE C.CODCOLIGADA=@CODCOLIGADA AND C.CODCFO=@codcfo GROUP BY C.IDCARGA ORDER BY C.IDCARGA DESC" },
            { "movimentoscarga", "SELECT DISTINCT IDMOV FROM ZMDCARGAS WHERE CODCOLIGADA=@CODCOLIGADA AND IDCARGA=@idcarga" },
            { "clientesemail", "SELECT CODCFO, NOMEFANTASIA, EMAIL FROM FCFO WHERE CODCOLIGADA=@CODCOLIGADA AND PAGREC IN (1, 3) ORDER BY NOMEFANTASIA" },
            { "veiculos", "SELECT IDVEICULO, DESCRICAO, PLACA FROM TVEICULOS ORDER BY DESCRICAO" },
            // ordermi, ordermiedit, cargami
            { "pedidosmi", "SELECT M.IDMOV, M.NUMEROMOV, M.DATAEMISSAO, F.NOMEFANTASIA CLIENTE, M.STATUS, " +
                "(SELECT COUNT(*) FROM TITMMOV WHERE IDMOV=M.IDMOV AND CODCOLIGADA=M.CODCOLIGADA) ITENS, (SELECT SUM(QUANTIDADE+COALESCE(QUANTIDADECONCLUIDA,0)) FROM TITMMOV WHERE IDMOV=M.IDMOV AND CODCOLIGADA=M.CODCOLIGADA) QUANTIDADE, " +
                "(SELECT SUM(VALORTOTALITEM) FROM TITMMOV WHERE IDMOV=M.IDMOV AND CODCOLIGADA=M.CODCOLIGADA) VALOR FROM TMOV M LEFT JOIN FCFO F ON F.CODCOLIGADA=M.CODCOLCFO AND F.CODCFO=M.CODCFO " +
                "WHERE M.CODCOLIGADA=@CODCOLIGADA AND M.CODTMV=@codtmv AND (@status='' OR M.STATUS=@status) ORDER BY M.NUMEROMOV DESC" },
            { "estoquemi", "SELECT TOP 50 Z.IDLOTE, Z.IDPRD, Z.RGLOTE, Z.DESCRICAOLOTE, Z.QUANTIDADELIQUIDA QUANTIDADE FROM ZLOTEPRDCOMPL Z JOIN TLOTEPRD T ON T.IDLOTE=Z.IDLOTE AND T.CODCOLIGADA=Z.CODCOLIGADA AND T.IDSTATUS=1 " +
                "WHERE Z.CODCOLIGADA=@CODCOLIGADA AND Z.IDLOTE IN (SELECT IDLOTE FROM TLOTEPRDLOC WHERE CODCOLIGADA=Z.CODCOLIGADA AND SALDOFISICO2>0) AND ','+@no+',' NOT LIKE '%,'+CAST(Z.IDLOTE AS VARCHAR)+',%' " +
                "AND Z.IDLOTE NOT IN (SELECT L.IDLOTE FROM TITMLOTEPRD L JOIN TMOV M ON M.IDMOV=L.IDMOV AND M.CODCOLIGADA=L.CODCOLIGADA WHERE M.CODCOLIGADA=Z.CODCOLIGADA AND M.CODTMV=@codtmv AND M.STATUS='A' AND M.IDMOV<>@idmov) " +
                "AND (@filtro='' OR Z.RGLOTE LIKE @filtro+'%' OR Z.DESCRICAOLOTE LIKE '%'+@filtro+'%') ORDER BY Z.RGLOTE" },
            { "clientes", "SELECT CODCFO, NOMEFANTASIA FROM FCFO WHERE CODCOLIGADA=@CODCOLIGADA AND PAGREC IN (1, 3) ORDER BY NOMEFANTASIA" },
            { "locais", "SELECT CODLOC, NOME FROM TLOC WHERE CODCOLIGADA=@CODCOLIGADA AND CODFILIAL=@CODFILIAL ORDER BY CODLOC" },
            { "pedido", "SELECT NUMEROMOV, CODCFO, DATAEMISSAO, CODLOC, STATUS FROM TMOV WHERE CODCOLIGADA=@CODCOLIGADA AND IDMOV=@idmov" },
            { "itenspedido", "SELECT L.IDLOTE, I.IDPRD, Z.RGLOTE, Z.DESCRICAOLOTE, L.QUANTIDADE2 QUANTIDADE, I.PRECOUNITARIO FROM TITMMOV I JOIN TITMLOTEPRD L ON L.IDMOV=I.IDMOV AND L.NSEQITMMOV=I.NSEQITMMOV AND L.CODCOLIGADA=I.CODCOLIGADA " +
                "JOIN ZLOTEPRDCOMPL Z ON Z.IDLOTE=L.IDLOTE AND Z.CODCOLIGADA=L.CODCOLIGADA WHERE I.CODCOLIGADA=@CODCOLIGADA AND I.IDMOV=@idmov ORDER BY I.NSEQITMMOV" },
            // listas dos cadastros (editform.js, data-sql)
            { "listacfo", "SELECT CODCFO CODIGO, NOME DESCRICAO FROM FCFO(NOLOCK) WHERE PAGREC IN (1, 3) ORDER BY NOME" },
            { "listacfo2", "SELECT CODCFO CODIGO, NOME DESCRICAO FROM FCFO(NOLOCK) WHERE PAGREC IN (2, 3) ORDER BY NOME" },
            { "defeitos", "SELECT CODDEFEITO CODIGO, DESCRICAO FROM ZSDDEFEITO(NOLOCK) ORDER BY CODDEFEITO" },
            // prodsub (querysql)
            { "produtos", "SELECT TOP 50 IDPRD, CODIGOPRD, NOMEFANTASIA FROM TPRD(NOLOCK) WHERE CODCOLIGADA=@CODCOLIGADA AND INATIVO=0 AND NOMEFANTASIA LIKE '%'+@nome+'%' ORDER BY NOMEFANTASIA" },
            // bundle.js, inblockapp, replblocks
            { "chapalivre", "SELECT IDLOTE, RGLOTE, DESCRICAOLOTE, QUANTIDADELIQUIDA, CODCAVALETE FROM ZLOTEPRDCOMPL(NOLOCK) WHERE RGLOTE=@rglote AND DESCRICAOLOTE LIKE 'CHAPA%' AND CODCOLIGADA=@CODCOLIGADA AND (CODCAVALETE IS NULL OR LEN(CODCAVALETE)<3) " +
                "AND IDLOTE IN (SELECT IDLOTE FROM TLOTEPRDLOC WHERE CODCOLIGADA=@CODCOLIGADA AND CODLOC='01' AND SALDOFISICO2>0.2 UNION ALL SELECT IDLOTE FROM TLOTETERCEIROS WHERE CODCOLIGADA=@CODCOLIGADA AND CODLOC='01' AND SALDO>0.2)" },
            { "blocossemmov", "SELECT IDLOTE, IDPRD, RGLOTE, DESCRICAOLOTE, QUANTIDADELIQUIDA FROM ZLOTEPRDCOMPL(NOLOCK) WHERE CODCOLIGADA=@CODCOLIGADA AND DESCRICAOLOTE LIKE 'BLOCO%' " +
                "AND IDLOTE NOT IN (SELECT IDLOTE FROM TITMLOTEPRD(NOLOCK) WHERE CODCOLIGADA=ZLOTEPRDCOMPL.CODCOLIGADA) ORDER BY RGLOTE" },
            { "outrascoligadas", "SELECT CODCOLIGADA, NOME FROM GCOLIGADA(NOLOCK) WHERE CODCOLIGADA<>@CODCOLIGADA ORDER BY CODCOLIGADA" },
            // comandos: fichaedit (queryexec), slabs (multichapas), blocos marcados (multiblocos)
            { "addprocesso", "INSERT INTO KATVESTRUTURA (CODCOLIGADA, CODFILIAL, CODESTRUTURA, CODATIVIDADE, FAZPARTEMODELOBASE, PERMITEEXCLUSAO, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) " +
                "VALUES (@CODCOLIGADA, @CODFILIAL, @codestrutura, @codatividade, 1, 1, @CODUSUARIO, GETDATE(), @CODUSUARIO, GETDATE())" },
            { "qualidadechapas", "UPDATE ZLOTEPRDCOMPL SET CODCLASSIFICACAO=@codclassificacao, ULTIMOUSUARIO=@CODUSUARIO WHERE ','+@vidlote+',' LIKE '%,'+CAST(IDLOTE AS VARCHAR)+',%' AND CODCOLIGADA=@CODCOLIGADA" },
            { "localizacaoblocos", "UPDATE ZLOTEPRDCOMPL SET CODLOCALIZACAO=@codlocalizacao, ULTIMOUSUARIO=@CODUSUARIO WHERE ','+@vidlote+',' LIKE '%,'+CAST(IDLOTE AS VARCHAR)+',%' AND CODCOLIGADA=@CODCOLIGADA" },
        };

        // tabelas que as páginas leem por getedit
        static readonly HashSet<string> tabelas = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "FCFO", "KATIVIDADE", "KEQUIPAMENTO", "KESTRUTURA", "KMAOOBRA", "KORDEM", "KPOSTO", "TLOC", "TLOTEPRD", "TLOTEPRDCOMPL", "TPRD", "TTMV",
            "ZCAVALETE", "ZCLASSIFICACAO", "ZLOCALIZACAO", "ZLOTEPRDCOMPL", "ZSDDEFEITO", "ZZALTATOR405", "ZZALTATORPERMIS"
        };

        SqlCommand Consulta(string nome, SqlConnection con)
        {
            SqlCommand cmd = new SqlCommand(consultas[nome ?? ""], con);
            // Tokens are found with the \w+ pattern, and the Contains test binds a repeated token
            // only once: movimentoslote uses @CODCOLIGADA twice and @rglote once, and gets exactly
            // two parameters.
            foreach (Match m in Regex.Matches(cmd.CommandText, @"@\w+"))
                if (!cmd.Parameters.Contains(m.Value))
                {
                    string n = m.Value.Substring(1);
                    // CODLOC maps to Session codlocindustria, which getquerysql defaults to 01
                    // before calling this. For lote called with ?rglote=A1, @CODCOLIGADA takes
                    // Session codcoligada and @rglote takes A1.
                    object valor = n == "CODCOLIGADA" ? Session["codcoligada"] : n == "CODFILIAL" ? Session["codfilial"] : n == "CODLOC" ? Session["codlocindustria"] : n == "CODUSUARIO" ? Session["user"] : Request.QueryString[n];
                    // A missing value binds as an empty string, never as NULL, and several queries
                    // depend on that: in pedidosmi an absent status makes (@status='' OR
                    // M.STATUS=@status) true for every order, and an empty @filtro in estoquemi
                    // matches every lot. For @no, a list of 5,9 gives ,5,9, and excludes lots 5
                    // and 9 but not 59, while an empty list gives ,, and excludes nothing.
                    cmd.Parameters.AddWithValue(m.Value, valor ?? "");
                }
            return cmd;
        }

        /// <summary>
        /// Dispatches instead of rendering: each block tests get against one name, and since get
        /// holds a single value at most one block runs. Response.End at the end of a block throws
        /// ThreadAbortException and stops the page, so later blocks are never reached. The blocks
        /// that do not call it (geraloglote, and sendmail after a successful send) fall through to
        /// the page's normal output.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {

            // Only the first request is handled; a postback of form1 skips every branch and simply
            // renders the page.
            if (!IsPostBack)
            {
                // idbloco carries a different id depending on the branch: a TZALTATOR3213 ID for
                // editblock, removereserva and reservabloco, a TZALTATOR3214 ID for editqueue,
                // changestatusfila and postfila, and the served block list for changestatus.
                string idBloco = Request.QueryString["idbloco"];
                string get = Request.QueryString["get"];


                //Editar Bloco
                if (get == "editblock")
                {


                    // Reads one TZALTATOR3213 row by ID. idbloco is bound with no null fallback,
                    // so it has to be present for the command to carry a value for @id.
                    SqlDataAdapter da = null;
                    SqlConnection con =
                        new SqlConnection(
                            ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
                    // DATACONVERT adds datainc as dd/mm/yyyy text (style 103) next to the raw
                    // column selected by *, which the serializer would otherwise emit in its
                    // \/Date(...)\/ form.
                    SqlCommand sql =
                        new SqlCommand(
                            "SELECT *,Convert(varchar(10),CONVERT(date,datainc,106),103) DATACONVERT FROM TZALTATOR3213(NOLOCK) WHERE ID=@id", con);
                    sql.Parameters.AddWithValue("@id", idBloco);

                    con.Open();
                    da = new SqlDataAdapter(sql);
                    DataTable dt = new DataTable();
                    da.Fill(dt);
                    con.Close();



                    // Each DataRow becomes a dictionary keyed by column name, in column order. The
                    // list then serializes to a JSON array holding one object per row, or to []
                    // when nothing matched.
                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
                    Dictionary<string, object> row;
                    foreach (DataRow dr in dt.Rows)
                    {
                        row = new Dictionary<string, object>();
                        foreach (DataColumn col in dt.Columns)
                        {
                            row.Add(col.ColumnName, dr[col]);
                        }
                        rows.Add(row);
                    }

                    // Response.Clear drops anything buffered so far, so the body holds only the
                    // JSON. Response.End then sends that body and ends the request.
                    Response.Clear();
                    Response.ContentType = "application/json; charset=utf-8";
                    Response.Write(serializer.Serialize(rows));
                    Response.End();


                }


                if (get == "editqueue")
                {


                    // Same read as editblock, but against TZALTATOR3214, the queue table that
                    // changestatus, changestatusfila and postfila write to.
                    SqlDataAdapter da = null;
                    SqlConnection con =
                        new SqlConnection(
                            ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
                    SqlCommand sql =
                        new SqlCommand(
                            "SELECT *,Convert(varchar(10),CONVERT(date,datainc,106),103) DATACONVERT FROM TZALTATOR3214(NOLOCK) WHERE ID=@id", con);
                    sql.Parameters.AddWithValue("@id", idBloco);

                    con.Open();
                    da = new SqlDataAdapter(sql);
                    DataTable dt = new DataTable();
                    da.Fill(dt);
                    con.Close();



                    // Serialized the same way as editblock, with DATACONVERT again giving datainc
                    // as day/month/year text.
                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
                    Dictionary<string, object> row;
                    foreach (DataRow dr in dt.Rows)
                    {
                        row = new Dictionary<string, object>();
                        foreach (DataColumn col in dt.Columns)
                        {
                            row.Add(col.ColumnName, dr[col]);
                        }
                        rows.Add(row);
                    }

                    Response.Clear();
                    Response.ContentType = "application/json; charset=utf-8";
                    Response.Write(serializer.Serialize(rows));
                    Response.End();


                }




                if (get == "materials")
                {


                    // Returns every row of the VWZALTATOR3213A view sorted by DESCRICAO, with no
                    // filter and no parameter.
                    SqlDataAdapter da = null;
                    SqlConnection con =
                        new SqlConnection(
                            ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
                    SqlCommand sql =
                        new SqlCommand(
                            "SELECT * FROM VWZALTATOR3213A ORDER BY DESCRICAO", con);

                    con.Open();
                    da = new SqlDataAdapter(sql);
                    DataTable dt = new DataTable();
                    da.Fill(dt);
                    con.Close();



                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
                    Dictionary<string, object> row;
                    foreach (DataRow dr in dt.Rows)
                    {
                        row = new Dictionary<string, object>();
                        foreach (DataColumn col in dt.Columns)
                        {
                            row.Add(col.ColumnName, dr[col]);
                        }
                        rows.Add(row);
                    }

                    Response.Clear();
                    Response.ContentType = "application/json; charset=utf-8";
                    Response.Write(serializer.Serialize(rows));
                    Response.End();


                }


                if (get == "dt_benef_comp_")
                {


                    // estagio and bloco become parameters, and a missing one binds as an empty
                    // string, which then matches only empty stored values.
                    string estagio = Request.QueryString["estagio"];
                    string bloco = Request.QueryString["bloco"];
                    string atv = Request.QueryString["atv"];

                    // Lists the components that are not raw material (OBRIGASERMATERIAPRIMA=0) and
                    // whose product name does not start with CHAPA, with QTD computed as QTDUSADA
                    // divided by 10000.
                    SqlDataAdapter da = null;
                    

                    SqlConnection con =
                        new SqlConnection(
                            ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
                    // The candidate structures have FINALIDADE=2 and STATUSESTR=1 and use a
                    // product found in ZLOTEPRDCOMPL with NUMBLORIGEM equal to bloco. The outer
                    // filter keeps only components of the first active KATIVIDADE whose EXECUCAO,
                    // cast to text, equals estagio. Both TOP 10 and TOP 1 have no ORDER BY, so
                    // when more rows qualify, the engine picks which ones are kept.
                    SqlCommand sql =
                        new SqlCommand(@"SELECT K.IDPRODUTO, K.CODESTRUTURA FICHA, T.IDPRD, T.CODIGOPRD, T.NOMEFANTASIA, T.CODUNDCONTROLE,
                                                         K.QTDUSADA/10000 QTD FROM KCOMPONENTE K(NOLOCK), TPRD T(NOLOCK) 
                                            WHERE K.OBRIGASERMATERIAPRIMA=0 AND  K.CODCOLIGADA = " + Session["codcoligada"] + @" AND  T.NOMEFANTASIA NOT LIKE 'CHAPA%' AND
                                                  K.CODCOLIGADA = T.CODCOLIGADA AND T.IDPRD = K.IDPRODUTO AND
                                                  K.CODESTRUTURA IN(SELECT TOP 10 Y.CODESTRUTURA FROM KCOMPONENTE Y(NOLOCK), KESTRUTURA B(NOLOCK)
                                                                           WHERE B.FINALIDADE=2 AND  B.STATUSESTR=1 AND  Y.CODESTRUTURA=B.CODESTRUTURA AND Y.CODCOLIGADA=B.CODCOLIGADA AND  Y.CODCOLIGADA = K.CODCOLIGADA AND
                                                                                       Y.IDPRODUTO IN(SELECT  DISTINCT(IDPRD) FROM ZLOTEPRDCOMPL(NOLOCK)
                                                                                                              WHERE CODCOLIGADA = T.CODCOLIGADA AND
                                                                                                                       T.CODTB3FAT= @estagio AND NUMBLORIGEM = @bloco)) AND CODATIVIDADE IN (SELECT TOP 1 CODATIVIDADE FROM KATIVIDADE(NOLOCK) WHERE ATIVO=1 AND CAST(EXECUCAO AS VARCHAR) = @estagio) ORDER BY T.NOMEFANTASIA", con);
                    // AddWithValue infers a text type from the string, so the CAST comparison is
                    // done on text: a numeric EXECUCAO of 3 casts to '3' and matches estagio=3.
                    sql.Parameters.AddWithValue("@estagio", estagio ?? string.Empty);
                    sql.Parameters.AddWithValue("@bloco", bloco ?? string.Empty);

                    con.Open();
                    da = new SqlDataAdapter(sql);
                    DataTable dt = new DataTable();
                    da.Fill(dt);
                    con.Close();



                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
                    Dictionary<string, object> row;
                    foreach (DataRow dr in dt.Rows)
                    {
                        row = new Dictionary<string, object>();
                        foreach (DataColumn col in dt.Columns)
                        {
                            row.Add(col.ColumnName, dr[col]);
                        }
                        rows.Add(row);
                    }

                    Response.Clear();
                    Response.ContentType = "application/json; charset=utf-8";
                    Response.Write(serializer.Serialize(rows));
                    Response.End();


                }



                //PROCURAR BLOCO DISPONIVEL PARA VINCULAR NA TIRA
                if (get == "blocodisp")
                {


                    // idmaterial is compared with TPRD.CODTB4FAT of the lot's product.
                    string idMaterial = Request.QueryString["idmaterial"];

                    SqlDataAdapter da = null;
                    SqlConnection con =
                        new SqlConnection(
                            ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
                    // Finds lots whose description starts with BLOCO and which hold at least 1 in
                    // SALDOFISICO2. The join is not grouped, so a lot with that balance in two
                    // TLOTEPRDLOC rows appears twice. The aliases ID and NUMBLOCO become the keys
                    // of each JSON object.
                    SqlCommand sql =
                        new SqlCommand(
                            @"SELECT A.IDLOTE ID, RGLOTE NUMBLOCO FROM ZLOTEPRDCOMPL A(NOLOCK),TPRD(NOLOCK), TLOTEPRDLOC B(NOLOCK) WHERE TPRD.IDPRD=B.IDPRD AND TPRD.CODCOLIGADA=B.CODCOLIGADA AND  A.IDLOTE=B.IDLOTE AND A.CODCOLIGADA=B.CODCOLIGADA AND SALDOFISICO2>=1 AND DESCRICAOLOTE LIKE 'BLOCO%' AND  CODTB4FAT=@idmaterial ORDER BY RGLOTE", con);
                    sql.Parameters.AddWithValue("@idmaterial", idMaterial ?? string.Empty);

                    con.Open();
                    da = new SqlDataAdapter(sql);
                    DataTable dt = new DataTable();
                    da.Fill(dt);
                    con.Close();



                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
                    Dictionary<string, object> row;
                    foreach (DataRow dr in dt.Rows)
                    {
                        row = new Dictionary<string, object>();
                        foreach (DataColumn col in dt.Columns)
                        {
                            row.Add(col.ColumnName, dr[col]);
                        }
                        rows.Add(row);
                    }

                    Response.Clear();
                    Response.ContentType = "application/json; charset=utf-8";
                    Response.Write(serializer.Serialize(rows));
                    Response.End();


                }










                if (get == "filial")
                {


                    // Lists the branches of GFILIAL for CODCOLIGADA 2 only, whatever the session
                    // company is, with NOMEFANTASIA renamed NOME.
                    SqlDataAdapter da = null;
                    SqlConnection con =
                        new SqlConnection(
                            ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
                    SqlCommand sql =
                        new SqlCommand(
                            "SELECT CODFILIAL, NOMEFANTASIA NOME FROM GFILIAL(NOLOCK) WHERE CODCOLIGADA=2 ORDER BY NOME", con);

                    con.Open();
                    da = new SqlDataAdapter(sql);
                    DataTable dt = new DataTable();
                    da.Fill(dt);
                    con.Close();



                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
                    Dictionary<string, object> row;
                    foreach (DataRow dr in dt.Rows)
                    {
                        row = new Dictionary<string, object>();
                        foreach (DataColumn col in dt.Columns)
                        {
                            row.Add(col.ColumnName, dr[col]);
                        }
                        rows.Add(row);
                    }

                    Response.Clear();
                    Response.ContentType = "application/json; charset=utf-8";
                    Response.Write(serializer.Serialize(rows));
                    Response.End();


                }





                if (get == "status")
                {


                    // Returns the VWZALTATOR3213B view ordered by descricao, in whatever columns
                    // the view defines.
                    SqlDataAdapter da = null;
                    SqlConnection con =
                        new SqlConnection(
                            ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
                    SqlCommand sql =
                        new SqlCommand(
                            "SELECT * FROM VWZALTATOR3213B order by descricao ", con);

                    con.Open();
                    da = new SqlDataAdapter(sql);
                    DataTable dt = new DataTable();
                    da.Fill(dt);
                    con.Close();



                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
                    Dictionary<string, object> row;
                    foreach (DataRow dr in dt.Rows)
                    {
                        row = new Dictionary<string, object>();
                        foreach (DataColumn col in dt.Columns)
                        {
                            row.Add(col.ColumnName, dr[col]);
                        }
                        rows.Add(row);
                    }

                    Response.Clear();
                    Response.ContentType = "application/json; charset=utf-8";
                    Response.Write(serializer.Serialize(rows));
                    Response.End();


                }

                //busca lista de clientes
                if (get == "listcustom")
                {


                    // NOME LIKE '%%' matches any non-null NOME, so only customers whose NOME is
                    // NULL are left out. There is no company filter, so rows from every
                    // CODCOLIGADA are returned, each carrying its CODCOLIGADA.
                    SqlDataAdapter da = null;
                    SqlConnection con =
                        new SqlConnection(
                            ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
                    SqlCommand sql =
                        new SqlCommand(
                            "SELECT CODCFO, NOMEFANTASIA, CODCOLIGADA FROM FCFO(NOLOCK) WHERE NOME LIKE '%%' ", con);

                    con.Open();
                    da = new SqlDataAdapter(sql);
                    DataTable dt = new DataTable();
                    da.Fill(dt);
                    con.Close();



                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
                    Dictionary<string, object> row;
                    foreach (DataRow dr in dt.Rows)
                    {
                        row = new Dictionary<string, object>();
                        foreach (DataColumn col in dt.Columns)
                        {
                            row.Add(col.ColumnName, dr[col]);
                        }
                        rows.Add(row);
                    }

                    Response.Clear();
                    Response.ContentType = "application/json; charset=utf-8";
                    Response.Write(serializer.Serialize(rows));
                    Response.End();


                }







                if (get == "classificacao")
                {


                    // Returns the VWZALTATOR3213C view ordered by descricao, with no filter.
                    SqlDataAdapter da = null;
                    SqlConnection con =
                        new SqlConnection(
                            ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
                    SqlCommand sql =
                        new SqlCommand(
                            "SELECT * FROM VWZALTATOR3213C order by descricao ", con);

                    con.Open();
                    da = new SqlDataAdapter(sql);
                    DataTable dt = new DataTable();
                    da.Fill(dt);
                    con.Close();



                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
                    Dictionary<string, object> row;
                    foreach (DataRow dr in dt.Rows)
                    {
                        row = new Dictionary<string, object>();
                        foreach (DataColumn col in dt.Columns)
                        {
                            row.Add(col.ColumnName, dr[col]);
                        }
                        rows.Add(row);
                    }

                    Response.Clear();
                    Response.ContentType = "application/json; charset=utf-8";
                    Response.Write(serializer.Serialize(rows));
                    Response.End();


                }


                // This block does nothing and does not end the response, so the page renders its
                // normal output for get=geraloglote.
                if (get == "geraloglote")
                {
                }


                //gravar bundle
                if (get == "addbundle")
                {
                    // Creates a ZCAVALETE row for the code given as bundle, always under
                    // CODCOLIGADA 1. The row is active, has zero counts, weights, area and
                    // thickness, and a NULL classification, and records the session user as
                    // creator.
                    SqlDataAdapter da = null;
                    SqlConnection con =
                        new SqlConnection(
                            ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
                    SqlCommand sql =
                        new SqlCommand(
                            "",
                            con);
                    // A missing bundle binds as empty text, so the insert still runs with an empty
                    // CODCAVALETE unless the table rejects it.
                    string BundleNo = Request.QueryString["bundle"];

                    con.Open();
                    sql.CommandText =
                        "INSERT INTO ZCAVALETE(CODCOLIGADA, CODCAVALETE, QTDEMAXLOTES, TOTALM2, ATIVO,DATACRIACAO,USUARIOCRIACAO, PESOBRUTO, PESOLIQUIDO, CHAPAS, ESPESSURA, CODCLASSIFICACAO)  VALUES (1,@bundle,0,0,1,GETDATE(),@usuario,0,0,0,0,NULL)  ";
                    sql.Parameters.AddWithValue("@bundle", BundleNo ?? string.Empty);
                    sql.Parameters.AddWithValue("@usuario", Convert.ToString(Session["user"]));
                    sql.ExecuteNonQuery();
                    con.Close();

                    Response.Clear();
                    Response.ContentType = "application/json; charset=utf-8";
                    // This fixed text is written whatever ExecuteNonQuery returned; an insert
                    // error throws before this point and the request fails instead.
                    Response.Write("[{\"true\"}]");
                    Response.End();
                }



                if (get == "postbloco")
                {


                    // sqlupdate serves two roles: it is the column list for an insert and the SET
                    // list for an update. sqlinsert only gathers the parameter names used in an
                    // insert.
                    string sqlupdate = string.Empty;
                    string sqlinsert = string.Empty;
                    bool insert = false;
                    string SQL = string.Empty;
                    string id = string.Empty;

                    #region deserializarequest

                    string jsonData;
                    using (StreamReader reader = new StreamReader(Request.InputStream))
                    {
                        jsonData = reader.ReadToEnd();
                    }

                    var serializer = new JavaScriptSerializer();

                    // DeserializeObject yields an object[] whose items are Dictionary<string,
                    // object>, so result[0]["value"] and line["name"] resolve through dynamic
                    // dispatch.
                    dynamic result = serializer.DeserializeObject(jsonData);

                    // The first entry of the posted array is taken as the record id, so the form
                    // has to send id first; an empty array throws here.
                    id = result[0]["value"];

                    // os nomes do formulário são conferidos com as colunas da tabela; os valores vão como parâmetros
                    HashSet<string> colunas = new classes.DAO().Colunas("TZALTATOR3213");
                    // The command collects @p0, @p1 and so on while the fields are read; its text
                    // and connection are set only after the loop.
                    SqlCommand sql = new SqlCommand();

                    foreach (var line in result)
                    {
                        object column_name = line["name"];
                        object column_value = line["value"];

                        // An id entry with an empty value switches to insert mode. An id with a
                        // value falls to the else branch and is skipped, and the update stays
                        // keyed by the id read above.
                        if ((column_name.Equals("id")) && (column_value == ""))
                        {
                            insert = true;
                        }
                        else
                        {
                            // datareserva is never written from this form, and id is never a SET
                            // column; both are skipped before the column check.
                            if (column_name.Equals("datareserva") || column_name.Equals("id"))
                                continue;
                            // A name that is not a TZALTATOR3213 column aborts the whole request
                            // with ArgumentException, before anything runs, since the command
                            // executes only after the loop.
                            if (!colunas.Contains(column_name.ToString()))
                                throw new ArgumentException("Campo inválido: " + column_name);
                            // Empty strings become DBNull, so the column is set to NULL. datainc
                            // is rewritten as yyyyMMdd text after DateTime.Parse under the server
                            // culture, and a value it cannot read throws FormatException.
                            if (column_value.Equals(""))
                                column_value = DBNull.Value;
                            else if (column_name.Equals("datainc"))
                                column_value = DateTime.Parse(column_value.ToString()).ToString("yyyyMMdd");
                            // Parameter names follow the number of parameters already added: the
                            // first kept field gets @p0, the next @p1, and so on.
                            string parametro = "@p" + sql.Parameters.Count;
                            sql.Parameters.AddWithValue(parametro, column_value);
                            // insert is decided when the id entry is read, so entries placed
                            // before it would be built as update pairs; with id first, every later
                            // entry follows the chosen mode.
                            if (!insert)
                            {
                                sqlupdate += column_name + "=" + parametro + ", ";
                            }
                            else
                            {
                                sqlupdate += column_name + ",";
                                sqlinsert += parametro + ",";
                            }
                        }

                    }
                    #endregion

                    SqlConnection con =
                        new SqlConnection(
                            ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);

                    if (insert)
                    {
                        // Cutting one character drops the trailing comma of the column list. For
                        // example, fields numbloco=B1 and obs empty give INSERT INTO TZALTATOR3213
                        // (numbloco,obs, USUARIO, DATACREATE) VALUES(@p0,@p1,@usuario,getdate()),
                        // with @p1 bound to DBNull. With no field besides id, the list is empty
                        // and Substring(0, -1) throws ArgumentOutOfRangeException.
                        SQL = "INSERT INTO TZALTATOR3213 (" + sqlupdate.Substring(0, sqlupdate.Length - 1) +
                              ", USUARIO, DATACREATE) VALUES(" + sqlinsert + "@usuario,getdate())";
                        sql.Parameters.AddWithValue("@usuario", Convert.ToString(Session["user"]));

                    }
                    else
                    {
                        // Cutting two characters drops the trailing comma and space, so
                        // numbloco=@p0, obs=@p1, becomes numbloco=@p0, obs=@p1 ahead of WHERE
                        // ID=@id. At least one field is needed here as well.
                        SQL = "UPDATE TZALTATOR3213 SET " + sqlupdate.Substring(0, sqlupdate.Length - 2) +
                              " WHERE ID=@id";
                        sql.Parameters.AddWithValue("@id", id);
                    }

                    sql.CommandText = SQL;
                    sql.Connection = con;

                    con.Open();
                    sql.ExecuteNonQuery();
                    con.Close();

                    Response.Clear();
                    Response.ContentType = "application/json; charset=utf-8";

                    // Serialize applied to a plain string writes a quoted JSON string, so the body
                    // is "retorno:ok" including the quotes.
                    Response.Write(serializer.Serialize("retorno:ok"));
                    Response.End();
                }



                //mudar status da fila
                if (get == "changestatus")
                {
                    // Marks one queue entry with IDSTATUS 2 and stores the idbloco value in
                    // BLOCOSATEND as given. Unlike changestatusfila, it leaves the TZALTATOR3213
                    // rows of those blocks unchanged.
                    string blocoAtend = Request.QueryString["idbloco"];
                    string idFila = Request.QueryString["idfila"];
                    string sql = "UPDATE TZALTATOR3214 SET IDSTATUS=2, BLOCOSATEND=@blocoatend WHERE ID=@idfila";

                    SqlConnection con =
                        new SqlConnection(
                            ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);


                    SqlCommand Command =
                        new SqlCommand(
                            sql,
                            con);
                    Command.Parameters.AddWithValue("@blocoatend", blocoAtend);
                    Command.Parameters.AddWithValue("@idfila", idFila);

                    con.Open();
                    Command.ExecuteNonQuery();
                    con.Close();

                    Response.Clear();
                    Response.ContentType = "application/json; charset=utf-8";
                    var serializer = new JavaScriptSerializer();

                    Response.Write(serializer.Serialize("retorno:ok"));
                    Response.End();
                }



                if (get == "queryexec")
                {

                    // checklogin needs Session user, authp and codcoligada to be set; if any of
                    // them is null, its ToString throws before the check is made.
                    Zaltator.classes.DAO dao= new classes.DAO();

                    // A failed login writes the message and Response.End stops the request, so the
                    // token is never examined.
                    if (!dao.checklogin(Session["user"].ToString(), Session["authp"].ToString(), Session["codcoligada"].ToString()))
                    {
                        Response.Clear();
                        Response.ContentType = "application/json; charset=utf-8";
                        Response.Write("Usuário não Autenticado !");
                        Response.End();
                    }

                    string sqlQuery = Request.QueryString["sql"];
                    string token = Request.QueryString["token"];

                    // The token has to equal this literal exactly; any other value, a missing one
                    // included, ends the request with the message.
                    if (token != "YOUR_ACCESS_TOKEN")
                    {
                        Response.Clear();
                        Response.ContentType = "application/json; charset=utf-8";
                        Response.Write("Acesso Inválido - Token");
                        Response.End();
                    }


                    //RESPONSE BEGIN

                    SqlConnection con =
                        new SqlConnection(
                            ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
                    // sql names an entry of consultas, such as addprocesso, whose own parameters
                    // are then filled from the session and the query string.
                    SqlCommand sql = Consulta(sqlQuery, con);

                    // The connection is opened before the try, so only ExecuteNonQuery errors,
                    // such as a constraint violation, are caught; the connection is closed on both
                    // paths.
                    con.Open();
                    JavaScriptSerializer serializer;
                    try
                    {
                        sql.ExecuteNonQuery();
                        con.Close();
                    }
                    catch (Exception err)
                    {
                        // The SQL error message is sent back as plain text, and Response.End stops
                        // the request before the ok answer below.
                        con.Close();
                        Response.Clear();
                        Response.ContentType = "application/json; charset=utf-8";

                        Response.Write(err.Message);
                        Response.End();
                        
                    }


                    Response.Clear();
                    Response.ContentType = "application/json; charset=utf-8";


                    // Reached only when the command succeeded. The affected row count is not
                    // reported, so a command that changed zero rows still answers ok.
                    serializer = new JavaScriptSerializer();

                    Response.Write(serializer.Serialize("retorno:ok"));
                    Response.End();
                }


                //atualizar múltiplos blocos
                if (get == "multiblocos")
                {
                    // vidlote is a comma list of IDLOTE values, which Consulta binds as @vidlote.
                    // localizacaoblocos wraps both sides in commas, so 12,15 becomes ,12,15, and
                    // matches lots 12 and 15 but not 1 or 125.
                    var id = Request.QueryString["vidlote"];

                    // The checks run in the order permission, login, token, and each failure
                    // writes its own message and ends the request, so the caller sees only the
                    // first check that failed.
                    var security = new Security();

                    // CheckRecurso is given the resource name multiblocos and the session user; a
                    // null user throws here before any message is written.
                    if (!security.CheckRecurso("multiblocos", Session["user"].ToString()))
                    {

                        Response.Clear();
                        Response.ContentType = "application/json; charset=utf-8";
                        Response.Write("Usuário não tem permissão para usar o recurso de alterações múltiplas em Blocos !");
                        Response.End();
                    }


                    Zaltator.classes.DAO dao = new classes.DAO();

                    if (!dao.checklogin(Session["user"].ToString(), Session["authp"].ToString(), Session["codcoligada"].ToString()))
                    {
                        Response.Clear();
                        Response.ContentType = "application/json; charset=utf-8";
                        Response.Write("Usuário não Autenticado !");
                        Response.End();
                    }

                    string sqlQuery = Request.QueryString["sql"];
                    string token = Request.QueryString["token"];

                    if (token != "YOUR_ACCESS_TOKEN")
                    {
                        Response.Clear();
                        Response.ContentType = "application/json; charset=utf-8";
                        Response.Write("Acesso Inválido - Token");
                        Response.End();
                    }


                    //RESPONSE BEGIN

                    SqlConnection con =
                        new SqlConnection(
                            ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);


                    // With sql=localizacaoblocos, codlocalizacao and vidlote come from the query
                    // string, while ULTIMOUSUARIO and CODCOLIGADA come from the session.
                    SqlCommand sql = Consulta(sqlQuery, con);

                    con.Open();
                    JavaScriptSerializer serializer;
                    try
                    {
                        sql.ExecuteNonQuery();
                        con.Close();
                    }
                    catch (Exception err)
                    {
                        con.Close();
                        Response.Clear();
                        Response.ContentType = "application/json; charset=utf-8";

                        Response.Write(err.Message);
                        Response.End();

                    }


                    Response.Clear();
                    Response.ContentType = "application/json; charset=utf-8";


                    serializer = new JavaScriptSerializer();

                    Response.Write(serializer.Serialize("retorno:ok"));
                    Response.End();
                }





                //atualizar múltiplas chapas
                if (get == "multichapas")
                {
                    // Follows the same sequence as multiblocos, under the resource multichapas.
                    // With sql=qualidadechapas, codclassificacao is written to every lot listed in
                    // vidlote within the session company.
                    var id = Request.QueryString["vidlote"];

                    var security = new Security();

                    if (!security.CheckRecurso("multichapas", Session["user"].ToString()))
                    {

                        Response.Clear();
                        Response.ContentType = "application/json; charset=utf-8";
                        Response.Write("Usuário não tem permissão para usar o recurso de alterações múltiplas em Chapas !");
                        Response.End();
                    }


                    Zaltator.classes.DAO dao = new Zaltator.classes.DAO();

                    if (!dao.checklogin(Session["user"].ToString(), Session["authp"].ToString(), Session["codcoligada"].ToString()))
                    {
                        Response.Clear();
                        Response.ContentType = "application/json; charset=utf-8";
                        Response.Write("Usuário não Autenticado !");
                        Response.End();
                    }

                    string sqlQuery = Request.QueryString["sql"];
                    string token = Request.QueryString["token"];

                    if (token != "YOUR_ACCESS_TOKEN")
                    {
                        Response.Clear();
                        Response.ContentType = "application/json; charset=utf-8";
                        Response.Write("Acesso Inválido - Token");
                        Response.End();
                    }


                    //RESPONSE BEGIN

                    SqlConnection con =
                        new SqlConnection(
                            ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
                    // An empty vidlote gives ,, which contains no ,id, pattern, so no lot is
                    // updated and the answer is still ok.
                    SqlCommand sql = Consulta(sqlQuery, con);

                    con.Open();
                    JavaScriptSerializer serializer;
                    try
                    {
                        sql.ExecuteNonQuery();
                        con.Close();
                    }
                    catch (Exception err)
                    {
                        con.Close();
                        Response.Clear();
                        Response.ContentType = "application/json; charset=utf-8";

                        Response.Write(err.Message);
                        Response.End();

                    }


                    Response.Clear();
                    Response.ContentType = "application/json; charset=utf-8";


                    serializer = new JavaScriptSerializer();

                    Response.Write(serializer.Serialize("retorno:ok"));
                    Response.End();
                }


                //mudar status da fila
                if (get == "changestatusfila")
                {
                    // Here idbloco is the queue ID. idstatus picks one of two modes below; any
                    // other value runs only this first update, setting IDSTATUS to that value.
                    string idFila = Request.QueryString["idbloco"];
                    string idstatus = Request.QueryString["idstatus"];
                    string blocos = Request.QueryString["blocos"];
                    string[] listaBlocos = new string[0];


                    string sql = "UPDATE TZALTATOR3214 SET IDSTATUS=@idstatus WHERE ID=@idfila";
                    string sql2 = "";

                    // LIBERAR FILA COMPLETO
                    if (idstatus == "2")
                    {
                        // Mode 2 stamps DATAHORASTATUS and stores the raw block list in
                        // BLOCOSATEND; sql2 then reserves each listed block under this queue.
                        sql = "UPDATE TZALTATOR3214 SET IDSTATUS=@idstatus, DATAHORASTATUS=GETDATE(), BLOCOSATEND=@blocos WHERE ID=@idfila";

                        // blocos has to be present in this mode, since Split on null throws
                        // NullReferenceException. Each item gets its own parameter, so B1,B2 gives
                        // NUMBLOCO IN (@bloco0,@bloco1). Items are not trimmed, so B1, B2 binds '
                        // B2' with its leading space.
                        listaBlocos = blocos.Split(',');
                        string blocosIn = string.Empty;
                        for (int i = 0; i < listaBlocos.Length; i++)
                            blocosIn += (i > 0 ? "," : "") + "@bloco" + i;

                        // The listed blocks get IDSTATUS 771, this queue as IDFILA, the current
                        // time as DATARESERVA, and the queue's NOMECLIENTE, read by a subquery on
                        // the same @idfila.
                        sql2 = "UPDATE TZALTATOR3213 SET IDSTATUS=771, IDFILA=@idfila,DATARESERVA=GETDATE(),CLIENTERESERVA=(SELECT TOP 1 NOMECLIENTE FROM TZALTATOR3214(NOLOCK) WHERE ID=@idfila) WHERE NUMBLOCO IN (" + blocosIn + ")";

                    }

                    // LIBERAR FILA PARCIAL
                    if (idstatus == "1")
                    {
                        // Mode 1 reopens the queue by setting status 1 and clearing the status
                        // time and the served blocks. sql2 then frees every block that points at
                        // this queue, selected by IDFILA rather than by a list.
                        sql = "UPDATE TZALTATOR3214 SET IDSTATUS=1, DATAHORASTATUS=null, BLOCOSATEND=NULL WHERE ID=@idfila";

                        sql2 = "UPDATE TZALTATOR3213 SET IDSTATUS=1, IDFILA=NULL, DATARESERVA=NULL,CLIENTERESERVA=NULL WHERE IDFILA=@idfila";
                    }



                    SqlConnection con =
                        new SqlConnection(
                            ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);


                    SqlCommand Command =
                        new SqlCommand(
                            sql,
                            con);
                    // Every parameter is bound on the one command, even those its text does not
                    // use, so the same command can run sql and then sql2 after only CommandText
                    // changes. @blocos is DBNull when blocos is absent.
                    Command.Parameters.AddWithValue("@idstatus", idstatus);
                    Command.Parameters.AddWithValue("@idfila", idFila);
                    Command.Parameters.AddWithValue("@blocos", (object)blocos ?? DBNull.Value);
                    for (int i = 0; i < listaBlocos.Length; i++)
                        Command.Parameters.AddWithValue("@bloco" + i, listaBlocos[i]);

                    con.Open();

                    // sql runs first and the block update follows on the same open connection; for
                    // idstatus values other than 1 and 2, sql2 stays empty and is skipped.
                    Command.ExecuteNonQuery();

                    if (sql2 != "")
                    {
                        Command.CommandText = sql2;
                        Command.ExecuteNonQuery();
                    }

                    con.Close();

                    Response.Clear();
                    Response.ContentType = "application/json; charset=utf-8";
                    var serializer = new JavaScriptSerializer();

                    Response.Write(serializer.Serialize("retorno:ok"));
                    Response.End();
                }



                //remover reserva do bloco
                if (get == "removereserva")
                {
                    string idReserva = Request.QueryString["idbloco"];

                    // Frees one TZALTATOR3213 row by ID: the status goes back to 1 and
                    // CLIENTERESERVA, DATARESERVA, CPFRESERVA, CNPJRESERVA, USUARIORESERVA,
                    // TELEFONECLIENTE, EMAILCLIENTE and NOMECONTATO are all set to NULL.
                    string sql = "UPDATE TZALTATOR3213 SET IDSTATUS=1, CLIENTERESERVA=NULL, DATARESERVA=NULL, CPFRESERVA=NULL, CNPJRESERVA=NULL, USUARIORESERVA=NULL, TELEFONECLIENTE=NULL, EMAILCLIENTE=NULL, NOMECONTATO=NULL WHERE ID=@id";

                    SqlConnection con =
                        new SqlConnection(
                            ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);


                    SqlCommand Command =
                        new SqlCommand(
                            sql,
                            con);
                    Command.Parameters.AddWithValue("@id", idReserva);

                    con.Open();

                    Command.ExecuteNonQuery();

                    con.Close();

                    Response.Clear();
                    Response.ContentType = "application/json; charset=utf-8";
                    var serializer = new JavaScriptSerializer();

                    Response.Write(serializer.Serialize("retorno:ok"));
                    Response.End();
                }


                //desvincula lote do box
                if(get == "desvinculalotetiras")
                {
                    // Removes one lot from a box and then recomputes the box totals; the delete
                    // has to run first so the sums no longer include the removed lot.
                    string idLote = Request.QueryString["idlote"];
                    string numBox = Request.QueryString["numbox"];

                    // Matches CODCOLIGADA 1 together with the given lot and box. idlote is bound
                    // as is, so it has to be present.
                    string sql = @"DELETE FROM ZLOTEPRDAUX WHERE IDLOTE=@idlote AND CODCOLIGADA=1 AND NUMBOX=@numbox";

                    SqlConnection con =
                        new SqlConnection(
                            ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);

                    SqlCommand Command =
                        new SqlCommand(
                            sql,
                            con);
                    Command.Parameters.AddWithValue("@idlote", idLote);
                    Command.Parameters.AddWithValue("@numbox", numBox ?? string.Empty);

                    con.Open();

                    Command.ExecuteNonQuery();
                    
                    // QUANTIDADE and M2 are re-summed from the ZLOTEPRDAUX rows left in the box.
                    // Removing a lot of 2.5 m2 from a box holding 2.5 and 1.5 leaves M2 at 1.5.
                    // When the last lot goes, SUM over no rows yields NULL, so both totals become
                    // NULL rather than 0.
                    sql = @"UPDATE ZLOTEPRDAUXMAIN"+
                           @"  SET"+
                           @"  QUANTIDADE=(SELECT SUM(QUANTIDADE) FROM ZLOTEPRDAUX(NOLOCK) WHERE CODCOLIGADA=1 AND NUMBOX=@numbox) ,"+ 
                          @"  M2=(SELECT SUM(M2) FROM ZLOTEPRDAUX(NOLOCK) WHERE CODCOLIGADA = 1 AND NUMBOX = @numbox)"+
                          @"  WHERE CODCOLIGADA="+ Session["codcoligada"] + @" AND NUMBOX=@numbox";


                    // A second command on the still-open connection, bound only to @numbox.
                    SqlCommand Command2 =
                        new SqlCommand(
                            sql,
                            con);
                    Command2.Parameters.AddWithValue("@numbox", numBox ?? string.Empty);

                    Command2.ExecuteNonQuery();

                    con.Close();

                    Response.Clear();
                    Response.ContentType = "application/json; charset=utf-8";
                    var serializer = new JavaScriptSerializer();

                    Response.Write(serializer.Serialize("retorno:ok"));
                    Response.End();
                }


                  
                //OBTER ESPESSURAS
                if (get == "getthick")
                {
                    SqlDataAdapter da = null;
                    SqlConnection con =
                        new SqlConnection(
                            ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
                    // Returns every row and column of ZESPSERRADA, unfiltered.
                    SqlCommand sql =
                        new SqlCommand(
                            "SELECT * FROM ZESPSERRADA(NOLOCK)",
                            con);

                    con.Open();
                    da = new SqlDataAdapter(sql);
                    DataTable dt = new DataTable();
                    da.Fill(dt);
                    con.Close();



                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
                    Dictionary<string, object> row;
                    foreach (DataRow dr in dt.Rows)
                    {
                        row = new Dictionary<string, object>();
                        foreach (DataColumn col in dt.Columns)
                        {
                            row.Add(col.ColumnName, dr[col]);
                        }
                        rows.Add(row);
                    }

                    Response.Clear();
                    Response.ContentType = "application/json; charset=utf-8";
                    Response.Write(serializer.Serialize(rows));
                    Response.End();


                }

                //SALVAR TEXTO RESERVA DO BLOCO
                if (get == "reservabloco")
                {
                    // Saves the reservation form for the block given by idbloco and marks it
                    // reserved in the same UPDATE; the body lists only the fields to write.
                    string sqlupdate = string.Empty;
                    string sqlinsert = string.Empty;
                    bool insert = false;
                    string SQL = string.Empty;
                    string id = string.Empty;

                    #region deserializarequest
              
                string jsonData;
                using (StreamReader reader = new StreamReader(Request.InputStream))
                {
                    jsonData = reader.ReadToEnd();
                }

                var serializer = new JavaScriptSerializer();
                dynamic result = serializer.DeserializeObject(jsonData);
                // The row is chosen by idbloco from the query string, not by any id in the body;
                // body entries named id are skipped below.
                id= idBloco;

                // os nomes do formulário são conferidos com as colunas da tabela; os valores vão como parâmetros
                HashSet<string> colunas = new classes.DAO().Colunas("TZALTATOR3213");
                SqlCommand sql = new SqlCommand();

                foreach (var line in result)
                {
                    object column_name = line["name"];
                    object column_value = line["value"];
                    
                    
                        #region change value
                        if (column_name.Equals("id"))
                            continue;
                        // An unknown field name throws ArgumentException before any SQL runs.
                        if (!colunas.Contains(column_name.ToString()))
                            throw new ArgumentException("Campo inválido: " + column_name);
                        // Empty values become NULL, and datainc is rewritten as yyyyMMdd, throwing
                        // FormatException when DateTime.Parse cannot read it.
                        if (column_value.Equals(""))
                        {
                            column_value = DBNull.Value;
                        }

                        else if (column_name.Equals("datainc"))
                            column_value = DateTime.Parse(column_value.ToString()).ToString("yyyyMMdd");

                        // The name is built from Count before the value is added, and the add
                        // reads Count again before it grows, so both use the same index: the first
                        // field, say CLIENTERESERVA, gives CLIENTERESERVA=@p0 and parameter @p0.
                        sqlupdate += column_name + "=@p" + sql.Parameters.Count + ", ";
                        sql.Parameters.AddWithValue("@p" + sql.Parameters.Count, column_value);
                    #endregion

                }

                #endregion
                


                    // The form fields are followed by fixed reservation values: IDSTATUS 771, the
                    // current time and the session user. One field CLIENTERESERVA gives UPDATE
                    // TZALTATOR3213 SET CLIENTERESERVA=@p0, IDSTATUS=771, DATARESERVA=GETDATE(),
                    // USUARIORESERVA=@usuario WHERE ID=@id. With no field, Substring gets a
                    // negative length and throws.
                    SQL = "UPDATE TZALTATOR3213 SET " + sqlupdate.Substring(0, sqlupdate.Length - 2) +", IDSTATUS=771, DATARESERVA=GETDATE(), USUARIORESERVA=@usuario WHERE ID=@id";
                    sql.Parameters.AddWithValue("@usuario", Convert.ToString(Session["user"]));
                    sql.Parameters.AddWithValue("@id", id);

                    SqlConnection con =
                        new SqlConnection(
                            ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);

                    sql.CommandText = SQL;
                    sql.Connection = con;

                    con.Open();
                    sql.ExecuteNonQuery();
                    con.Close();

                    Response.Clear();
                    Response.ContentType = "application/json; charset=utf-8";
                    // Answers the quoted string retorno:ok once the update has run, whether or not
                    // any row matched the ID.
                    Response.Write(serializer.Serialize("retorno:ok"));
                    Response.End();
                }




                if (get == "postfila")
                {
                    string sqlupdate = string.Empty;
                    string sqlinsert = string.Empty;
                    bool insert = false;
                    string SQL = string.Empty;
                    string id = string.Empty;

                    #region deserializarequest
                // Insert or update is decided by idbloco rather than by the body: an empty idbloco
                // inserts, and any other value updates that TZALTATOR3214 ID. With no idbloco at
                // all, id stays null and @id gets no value to send, so idbloco has to be present,
                // even if empty.
                id = idBloco;
                if (idBloco == "") insert = true;

                    string jsonData;
                    using (StreamReader reader = new StreamReader(Request.InputStream))
                    {
                        jsonData = reader.ReadToEnd();
                    }

                    var serializer = new JavaScriptSerializer();
                    dynamic result = serializer.DeserializeObject(jsonData);

                    // os nomes do formulário são conferidos com as colunas da tabela; os valores vão como parâmetros
                    HashSet<string> colunas = new classes.DAO().Colunas("TZALTATOR3214");
                    SqlCommand sql = new SqlCommand();

                    foreach (var line in result)
                    {
                        object column_name = line["name"];
                        object column_value = line["value"];

                        // datainc, usuario and id are filled by the server or used as the key, so
                        // those body entries are dropped before the column check.
                        if (!(column_name.Equals("datainc")) && !(column_name.Equals("usuario")) && !(column_name.Equals("id")))
                        {
                            #region change value
                            // A name that is not a TZALTATOR3214 column aborts the request with
                            // ArgumentException.
                            if (!colunas.Contains(column_name.ToString()))
                                throw new ArgumentException("Campo inválido: " + column_name);
                            if (column_value.Equals(""))
                            {
                                column_value = DBNull.Value;
                            }
                            string parametro = "@p" + sql.Parameters.Count;
                            sql.Parameters.AddWithValue(parametro, column_value);

                            if (!insert)
                            {
                                sqlupdate += column_name + "=" + parametro + ", ";

                            }
                            else
                            {
                                sqlupdate += column_name + ",";
                                sqlinsert += parametro + ",";
                            }
                            #endregion 
                        }
                    }

                    #endregion

                    SqlConnection con =
                        new SqlConnection(
                            ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);

                    if (insert)
                    {
                        // On insert, USUARIO is the session user and DATAINC the current time. A
                        // single field nomecliente gives INSERT INTO TZALTATOR3214 (nomecliente,
                        // USUARIO, DATAINC) VALUES(@p0,@usuario,getdate()).
                        SQL = "INSERT INTO TZALTATOR3214 (" + sqlupdate.Substring(0, sqlupdate.Length - 1) +
                              ", USUARIO, DATAINC) VALUES(" + sqlinsert + "@usuario,getdate())";
                        sql.Parameters.AddWithValue("@usuario", Convert.ToString(Session["user"]));

                    }
                    else
                    {
                        // On update, only the posted fields change, and USUARIO and DATAINC keep
                        // their stored values.
                        SQL = "UPDATE TZALTATOR3214 SET " + sqlupdate.Substring(0, sqlupdate.Length - 2) +
                              " WHERE ID=@id";
                        sql.Parameters.AddWithValue("@id", id);
                    }
                    
                    sql.CommandText = SQL;
                    sql.Connection = con;

                    con.Open();
                    sql.ExecuteNonQuery();
                    con.Close();

                    Response.Clear();
                    Response.ContentType = "application/json; charset=utf-8";
                    Response.Write(serializer.Serialize("retorno:ok"));
                    Response.End();
                }





                if (get == "getcustomer")
                {

                    string cnpj = Request.QueryString["cnpj"];

                    SqlDataAdapter da = null;
                    SqlConnection con =
                        new SqlConnection(
                            ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
                    // Looks a customer up by CGCCFO equal to cnpj, among CODCOLIGADA 0 rows only;
                    // the value is compared as stored, punctuation included.
                    SqlCommand sql =
                        new SqlCommand(
                            "SELECT CODCFO, NOMEFANTASIA FROM FCFO(NOLOCK) WHERE CODCOLIGADA=0 AND  CGCCFO=@cnpj",
                            con);
                    sql.Parameters.AddWithValue("@cnpj", cnpj ?? string.Empty);

                    con.Open();
                    da = new SqlDataAdapter(sql);
                    DataTable dt = new DataTable();
                    da.Fill(dt);
                    con.Close();



                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
                    Dictionary<string, object> row;
                    foreach (DataRow dr in dt.Rows)
                    {
                        row = new Dictionary<string, object>();
                        foreach (DataColumn col in dt.Columns)
                        {
                            row.Add(col.ColumnName, dr[col]);
                        }
                        rows.Add(row);
                    }

                    Response.Clear();
                    Response.ContentType = "application/json; charset=utf-8";
                    Response.Write(serializer.Serialize(rows));
                    Response.End();


                }






                //QUERY POST RESPONSE


                if (get == "getedit")
                {

                    string key = Request.QueryString["key"];
                    string campos = Request.QueryString["campos"];
                    string tabela = Request.QueryString["tabela"];
                    string ordem = Request.QueryString["ordem"];

                    // tabela (das que as páginas leem), campos (com apelido) e ordem são nomes conferidos com as colunas da tabela;
                    // a chave traz pares coluna/valor (JSON)
                    if (Session["user"] == null || !new classes.DAO().checklogin(Session["user"].ToString(), Session["authp"].ToString(), Session["codcoligada"].ToString()))
                    {
                        Response.Clear();
                        Response.ContentType = "application/json; charset=utf-8";
                        Response.Write("Usuário não Autenticado !");
                        Response.End();
                    }
                    classes.DAO dao = new classes.DAO();
                    // A table outside tabelas gets an empty column set, so every field fails the
                    // check below and the request ends with Campo inválido.
                    HashSet<string> colunas = tabelas.Contains(tabela ?? "") ? dao.Colunas(tabela) : new HashSet<string>();
                    // Each comma-separated field must be one word, optionally followed by an alias
                    // word, and that first word must be a column. So campos=CODCFO, NOME N passes,
                    // NOME AS N fails the pattern, and an empty campos yields one empty field that
                    // fails. ordem must be a single column name and is checked again for each
                    // field.
                    foreach (string campo in (campos ?? "").Split(','))
                        if (!Regex.IsMatch(campo, @"^\s*(\w+)(\s+\w+)?\s*$") || !colunas.Contains(campo.Trim().Split(' ')[0]) || (!string.IsNullOrEmpty(ordem) && !colunas.Contains(ordem)))
                        {
                            Response.Clear();
                            Response.ContentType = "application/json; charset=utf-8";
                            Response.Write("Campo inválido: " + campo);
                            Response.End();
                        }

                    SqlDataAdapter da = null;
                    SqlConnection con =
                        new SqlConnection(
                            ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
                    SqlCommand sql = new SqlCommand("", con);
                    // Pares receives the key JSON, the allowed columns, the AND separator, the
                    // command and the prefix k. When it returns an empty string, the WHERE becomes
                    // 1=1 and every row of the table is read.
                    string where = dao.Pares(key, colunas, " AND ", sql, "k");
                    // For example, tabela=TLOC, campos=CODLOC, NOME and ordem=NOME with no key
                    // give SELECT CODLOC, NOME FROM TLOC(NOLOCK) WHERE 1=1 ORDER BY NOME; an alias
                    // becomes the JSON key in place of the column name.
                    sql.CommandText = "SELECT " + campos + " FROM " + tabela + "(NOLOCK) WHERE " + (where == "" ? "1=1" : where) + (!string.IsNullOrEmpty(ordem) ? " ORDER BY " + ordem : "");

                    con.Open();
                    da = new SqlDataAdapter(sql);
                    DataTable dt = new DataTable();
                    da.Fill(dt);
                    con.Close();



                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
                    Dictionary<string, object> row;
                    foreach (DataRow dr in dt.Rows)
                    {
                        row = new Dictionary<string, object>();
                        foreach (DataColumn col in dt.Columns)
                        {
                            row.Add(col.ColumnName, dr[col]);
                        }
                        rows.Add(row);
                    }

                    Response.Clear();
                    Response.ContentType = "application/json; charset=utf-8";
                    Response.Write(serializer.Serialize(rows));
                    Response.End();
                }

                if (get == "getquerysql")
                {

                    string sql = Request.QueryString["sql"];
                    if (Session["user"] == null || !new classes.DAO().checklogin(Session["user"].ToString(), Session["authp"].ToString(), Session["codcoligada"].ToString()))
                    {
                        Response.Clear();
                        Response.ContentType = "application/json; charset=utf-8";
                        Response.Write("Usuário não Autenticado !");
                        Response.End();
                    }
                    // Sets the default before Consulta reads it, so a query using @CODLOC gets 01
                    // when the session has no value; the default then stays in the session for
                    // later requests.
                    if (Session["codlocindustria"] == null) Session["codlocindustria"] = "01";

                    SqlDataAdapter da = null;

                    SqlConnection con =
                        new SqlConnection(
                            ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);

                    // Runs the named query as a read, and Fill loads its first result set.
                    // MaxJsonLength keeps its default here, so a very large result makes Serialize
                    // throw.
                    SqlCommand Sql = Consulta(sql, con);

                    con.Open();
                    da = new SqlDataAdapter(Sql);
                    DataTable dt = new DataTable();
                    da.Fill(dt);
                    con.Close();



                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
                    Dictionary<string, object> row;
                    foreach (DataRow dr in dt.Rows)
                    {
                        row = new Dictionary<string, object>();
                        foreach (DataColumn col in dt.Columns)
                        {
                            row.Add(col.ColumnName, dr[col]);
                        }
                        rows.Add(row);
                    }

                    Response.Clear();
                    Response.ContentType = "application/json; charset=utf-8";
                    Response.Write(serializer.Serialize(rows));
                    Response.End();
                }


                //enviar e-mail
                if (get == "sendmail")
                {

                    
                    Zaltator.classes.DAO dao = new Zaltator.classes.DAO();

                    string bloco = Request.QueryString["bloco"];

                    SqlDataAdapter da = null;
                    SqlConnection con =
                        new SqlConnection(
                            ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
                    SqlCommand sql =
                        new SqlCommand(
                            "SELECT * FROM GMAILPARAMS(NOLOCK) where codcoligada=1",
                            con);

                    con.Open();
                    da = new SqlDataAdapter(sql);
                    DataTable dt = new DataTable();
                    da.Fill(dt);
                    con.Close();
                    

                    string emailadmin=string.Empty, userPassword= string.Empty, smtp =string.Empty, securePort= string.Empty, ssl= string.Empty;
                    Zaltator.classes.SRMSCriptografia srms = new classes.SRMSCriptografia();

                    // Reads the mail settings of company 1; with several rows the last one read
                    // wins. With no row, the strings stay empty and Convert.ToInt32 below throws
                    // FormatException.
                    foreach (DataRow dr in dt.Rows)
                    {
                        emailadmin = dr["usuario"].ToString();
                        userPassword = dr["senha"].ToString();
                        smtp = dr["SERVIDORSMTP"].ToString(); ;
                        securePort = dr["PORT"].ToString();
                        ssl = dr["SSL"].ToString();
                    }

                    // The stored password is decrypted by DecryptStringConn before it is handed to
                    // the SMTP credentials.
                    var clearpassword = srms.DecryptStringConn(userPassword);

                        // The sender is the account read above and the recipient is fixed; only
                        // the block number taken from the query string varies in the body.
                        MailMessage mail = new MailMessage(emailadmin, "contato@mail.example");
                        SmtpClient client = new SmtpClient();

                    client.Port = Convert.ToInt32(securePort);
                    client.UseDefaultCredentials = false;
                    // SSL is turned on only when the SSL column reads exactly 1.
                    client.EnableSsl = ssl == "1";
                    client.Credentials = new System.Net.NetworkCredential(emailadmin, clearpassword);
                    client.Host = smtp;
                    mail.Subject = "Aviso - Reserva de Bloco";
                    mail.Body = "O Bloco " + bloco + " foi reservado para sua empresa. \n\r";
                    // Sends synchronously, and an SMTP failure is not caught, so it fails the
                    // request. No Response.End follows, so after a successful send the page
                    // renders its normal output.
                    client.Send(mail);
                    
                    
                }


                //enviar e-mail carga
                if (get == "sendmailcarga")
                {

                    
                    Zaltator.classes.DAO dao = new Zaltator.classes.DAO();

                    string idCarga = Request.QueryString["idcarga"];

                    SqlDataAdapter da = null;
                    SqlConnection con =
                        new SqlConnection(
                            ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
                    SqlCommand sql =
                        new SqlCommand(
                            "SELECT * FROM ZMAILPARAMS(NOLOCK)",
                            con);

                    con.Open();
                    da = new SqlDataAdapter(sql);
                    DataTable dt = new DataTable();
                    da.Fill(dt);
                    con.Close();
                    
                    
                    string emailadmin = string.Empty, userPassword = string.Empty, smtp = string.Empty, securePort = string.Empty, ssl = string.Empty, nome= string.Empty;
                    Zaltator.classes.SRMSCriptografia srms = new classes.SRMSCriptografia();

                    // ZMAILPARAMS is read whole, and the last row wins. Its column names differ
                    // from those of GMAILPARAMS, and NOME becomes the display name of the sender.
                    foreach (DataRow dr in dt.Rows)
                    {
                        emailadmin = dr["USERMAIL"].ToString();
                        userPassword = dr["PASSWORD"].ToString();
                        smtp = dr["SMTP"].ToString(); ;
                        securePort = dr["PORTA"].ToString();
                        ssl = dr["SSL"].ToString();
                        nome = dr["NOME"].ToString();
                    }
                    
                    System.Net.Mail.MailAddress from = new System.Net.Mail.MailAddress(emailadmin,nome);
                    System.Net.Mail.MailAddress to = new System.Net.Mail.MailAddress("suporte@mail.example");
                    System.Net.Mail.MailMessage message = new System.Net.Mail.MailMessage(from, to);

                    // Subject and body come from the assunto_mail_carga and corpo_mail_carga app
                    // settings; a missing key makes ToString throw NullReferenceException.
                    message.Subject = System.Configuration.ConfigurationManager.AppSettings["assunto_mail_carga"].ToString();
                    message.Body = System.Configuration.ConfigurationManager.AppSettings["corpo_mail_carga"].ToString();
                    System.Net.Mail.SmtpClient client = new System.Net.Mail.SmtpClient(smtp, Convert.ToInt32(securePort));
                    // The PASSWORD column is passed on as read, with no decryption step of the
                    // kind sendmail applies.
                    client.Credentials = new System.Net.NetworkCredential(emailadmin, userPassword);
                    client.EnableSsl = ssl == "1";

                    try
                    {
                        // A send failure answers with the exception text and ends the request
                        // there; a successful send answers true.
                        client.Send(message);
                    }
                    catch(Exception ex)
                    {
                        Response.Clear();
                        Response.ContentType = "application/json; charset=utf-8";
                        Response.Write(ex.Message);
                        Response.End();

                    }

                    Response.Clear();
                    Response.ContentType = "application/json; charset=utf-8";
                    Response.Write("true");
                    Response.End();



                }

                
                //integracao wsmov
                if (get == "wsmov")
                {

                    string data;
                    using (StreamReader reader = new StreamReader(Request.InputStream))
                    {
                        // The body is an XML MovMovimento fragment, which is spliced into the
                        // service schema below.
                        data = reader.ReadToEnd();
                    }

                    var serializer = new JavaScriptSerializer();
                    var ds = new RM_IwsDataServer();

                    // The service URL and the password for user mestre come from the appSettings
                    // of the site's web.config, opened through OpenWebConfiguration.
                    var conf = WebConfigurationManager.OpenWebConfiguration("~");
                    ds.Url = conf.AppSettings.Settings["urlwstotvs"].Value;
                    ds.PreAuthenticate = true;
                    ds.Credentials = new NetworkCredential("mestre", conf.AppSettings.Settings["senhawsmov"].Value);


                    string final_xml= "", xml_structure = "";

                    // GetSchema returns the XML schema document for MovMovimentoTBCData, in the
                    // context given by company 1, system T and user mestre.
                    xml_structure = ds.GetSchema("MovMovimentoTBCData", "CODCOLIGADA=1;CODSISTEMA=T;CODUSUARIO=mestre");
                    // Splices the two strings into one MovMovimento document: the schema loses its
                    // closing tag and the posted data its opening tag, so the data's own closing
                    // tag closes the root. <MovMovimento>S</MovMovimento> plus
                    // <MovMovimento><TMOV>D</TMOV></MovMovimento> gives
                    // <MovMovimento>S<TMOV>D</TMOV></MovMovimento>. Replace removes every
                    // occurrence of each tag, not only the outer one.
                    final_xml = xml_structure.Replace("</MovMovimento>", "") + data.Replace("<MovMovimento>","");

                    XmlDocument xmldoc = new XmlDocument();
                    // With no resolver, LoadXml fetches no external entities or DTDs. Malformed
                    // XML throws here, before the log is written or the record is saved.
                    xmldoc.XmlResolver = null;
                    xmldoc.LoadXml(final_xml);
                    // Each call overwrites Logs\ZaltaTor.xml under the application folder, and
                    // Save needs that folder to exist.
                    xmldoc.Save(AppDomain.CurrentDomain.BaseDirectory + @"Logs\ZaltaTor.xml");
                    // The spliced string, not the parsed document, is what goes to SaveRecord. The
                    // ok answer below does not depend on what it returns, and a service fault
                    // throws and fails the request.
                    var teste = ds.SaveRecord("MovMovimentoTBCData",final_xml,"CODCOLIGADA=1;CODSISTEMA=T;CODUSUARIO=mestre");
                      

                    Response.Clear();
                    Response.ContentType = "application/json; charset=utf-8";
                    
                    Response.Write(serializer.Serialize("retorno:ok"));
                    Response.End();
                }


                if (get == "querysql")
                {

                    // Uses the same named lookup as getquerysql, but without the CODLOC default.
                    string sql = Request.QueryString["sql"];

                    if (Session["user"] == null || !new classes.DAO().checklogin(Session["user"].ToString(), Session["authp"].ToString(), Session["codcoligada"].ToString()))
                    {
                        Response.Clear();
                        Response.ContentType = "application/json; charset=utf-8";
                        Response.Write("Usuário não Autenticado !");
                        Response.End();
                    }

                    SqlDataAdapter da = null;
                    SqlConnection con =
                        new SqlConnection(
                            ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
                    SqlCommand Sql = Consulta(sql, con);

                    con.Open();
                    da = new SqlDataAdapter(Sql);
                    DataTable dt = new DataTable();
                    da.Fill(dt);
                    con.Close();



                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    
                    // Raising MaxJsonLength to the largest int lets large result sets serialize;
                    // with the default limit, Serialize throws InvalidOperationException.
                    serializer.MaxJsonLength=Int32.MaxValue;
                    List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
                    Dictionary<string, object> row;
                    foreach (DataRow dr in dt.Rows)
                    {
                        row = new Dictionary<string, object>();
                        foreach (DataColumn col in dt.Columns)
                        {
                            row.Add(col.ColumnName, dr[col]);
                        }
                        rows.Add(row);
                    }

                    Response.Clear();
                    Response.ContentType = "application/json; charset=utf-8";
                    Response.Write(serializer.Serialize(rows));
                    Response.End();
                }




                //QUERY POST RESPONSE


                if (get == "postlote")
                {

                    string key = Request.QueryString["key"];
                    string campos = Request.QueryString["campos"];
                    string tabela = Request.QueryString["tabela"];

                    // tabela: TLOTEPRD, a que lote.js grava; campos e key: pares coluna/valor (JSON) conferidos com as colunas da tabela,
                    // os valores como parâmetros
                    if (Session["user"] == null || !new classes.DAO().checklogin(Session["user"].ToString(), Session["authp"].ToString(), Session["codcoligada"].ToString()))
                    {
                        Response.Clear();
                        Response.ContentType = "application/json; charset=utf-8";
                        Response.Write("Usuário não Autenticado !");
                        Response.End();
                    }
                    classes.DAO dao = new classes.DAO();
                    // Only TLOTEPRD gets its column set; any other tabela gets an empty one, so no
                    // posted name can match a column.
                    HashSet<string> colunas = "TLOTEPRD".Equals(tabela, StringComparison.OrdinalIgnoreCase) ? dao.Colunas(tabela) : new HashSet<string>();

                    SqlDataAdapter da = null;
                    SqlConnection con =
                        new SqlConnection(
                            ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
                    SqlCommand sql = new SqlCommand("", con);
                    // Both the SET list and the WHERE come from Pares on the same command: campos
                    // with the separator ", " and prefix c, and key with " AND " and prefix k.
                    sql.CommandText = "UPDATE " + tabela + " SET " + dao.Pares(campos, colunas, ", ", sql, "c") + " WHERE " + dao.Pares(key, colunas, " AND ", sql, "k");

                    con.Open();
                    // The UPDATE runs through Fill; it returns no result set, so the table stays
                    // empty and the answer is [].
                    da = new SqlDataAdapter(sql);
                    DataTable dt = new DataTable();
                    da.Fill(dt);
                    con.Close();



                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
                    Dictionary<string, object> row;
                    foreach (DataRow dr in dt.Rows)
                    {
                        row = new Dictionary<string, object>();
                        foreach (DataColumn col in dt.Columns)
                        {
                            row.Add(col.ColumnName, dr[col]);
                        }
                        rows.Add(row);
                    }

                    Response.Clear();
                    Response.ContentType = "application/json; charset=utf-8";
                    Response.Write(serializer.Serialize(rows));
                    Response.End();
                }
                
                if(get== "UpdateBundlesProcess")
                {
                    // Runs SP_UPDATEBUNDLES with no parameters and answers Sucesso as plain text
                    // once it returns. An error or the default 30-second command timeout throws
                    // and fails the request.
                    var sql = "EXEC DBO.SP_UPDATEBUNDLES";

                    SqlConnection con =
                        new SqlConnection(
                            ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);


                    SqlCommand Command =
                        new SqlCommand(
                            sql,
                            con);

                    con.Open();
                    Command.ExecuteNonQuery();
                    con.Close();

                    Response.Clear();
                    Response.ContentType = "application/json; charset=utf-8";

                    Response.Write("Sucesso");
                    Response.End();

                }


                if(get== "BundleDataServer")
                {
                    var filter = Request.QueryString["filter"];
                    var ativo = Request.QueryString["ativo"];
                    // Without a filter the list stops at 50 bundles; with a filter it allows up to
                    // 200.
                    string pulltop = " top 50";
                    // filter: o texto procurado no cavalete, no bloco ou na descrição (parâmetro)
                    if (!string.IsNullOrEmpty(filter))
                    {
                        pulltop = " TOP 200 ";
                    }

                    

                    // Each row adds to the ZCAVALETE columns: data2 as dd/mm/yyyy hh:mi:ss text,
                    // and FT2 as totalm2 times 10.7639 (square metres to square feet) rounded to 3
                    // places, so 10 gives 107.639. From the first lot found in the bundle it also
                    // takes the material with chapa, POLIDA, BRUTA, GRANITO and the thickness
                    // strings stripped, ESPESSURALIQUIDA times 100, the origin block and the
                    // quality. A bundle with no lots gets NULL in those four.
                    string Sql = @"SELECT "+ pulltop + @" *,
                                                        CONVERT(VARCHAR,DATACRIACAO,103)+' '+CONVERT(VARCHAR,DATACRIACAO,108)  data2,
                                                             round(totalm2*10.7639,3) FT2,
                                                          (SELECT top 1 REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(replace(DESCRICAOLOTE,'chapa',''),'0,030',''),' - ',''),'0,020',''),'POLIDA',''),'BRUTA',''),'GRANITO','') FROM ZLOTEPRDCOMPL Z(NOLOCK) WHERE CODCAVALETE=ZCAVALETE.CODCAVALETE AND CODCOLIGADA=ZCAVALETE.CODCOLIGADA) MATERIALCHAPA ,
                                                          (SELECT top 1 ESPESSURALIQUIDA*100 FROM ZLOTEPRDCOMPL Z(NOLOCK) WHERE CODCAVALETE=ZCAVALETE.CODCAVALETE AND CODCOLIGADA=ZCAVALETE.CODCOLIGADA) THICK ,
                                                          (SELECT top 1 NUMBLORIGEM FROM ZLOTEPRDCOMPL Z(NOLOCK) WHERE CODCAVALETE=ZCAVALETE.CODCAVALETE AND CODCOLIGADA=ZCAVALETE.CODCOLIGADA) BLOCK,
                                                          (SELECT TOP 1 A.DESCRICAO FROM ZCLASSIFICACAO A(NOLOCK), ZLOTEPRDCOMPL B(NOLOCK) WHERE A.CODCLASSIFICACAO=B.CODCLASSIFICACAO AND  CODCAVALETE=ZCAVALETE.CODCAVALETE AND CODCOLIGADA=ZCAVALETE.CODCOLIGADA) QUALIDADE  
                                                          FROM ZCAVALETE(NOLOCK) WHERE CODCOLIGADA=" + Session["codcoligada"] + " "+(string.IsNullOrEmpty(filter) ? "" : " AND (CODCAVALETE LIKE '%'+@filter+'%' OR BLOCO LIKE '%'+@filter+'%' OR DESCRICAO LIKE '%'+@filter+'%') ")+ " ORDER BY MATERIALCHAPA, BLOCK, CODCAVALETE ";

                    SqlDataAdapter da = null;
                    SqlConnection con =
                        new SqlConnection(
                            ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
                    
                    SqlCommand Sql2 = new SqlCommand(Sql,con);
                    // @filter is bound even when the text never uses it. A filter of ab matches
                    // bundles whose CODCAVALETE, BLOCO or DESCRICAO contains ab, and the ORDER BY
                    // can sort on the MATERIALCHAPA and BLOCK aliases.
                    Sql2.Parameters.AddWithValue("@filter", filter ?? "");

                    con.Open();
                    da = new SqlDataAdapter(Sql2);
                    DataTable dt = new DataTable();
                    da.Fill(dt);
                    con.Close();



                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    serializer.MaxJsonLength = Int32.MaxValue;

                    List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
                    Dictionary<string, object> row;
                    foreach (DataRow dr in dt.Rows)
                    {
                        row = new Dictionary<string, object>();
                        foreach (DataColumn col in dt.Columns)
                        {
                            row.Add(col.ColumnName, dr[col]);
                        }
                        rows.Add(row);
                    }

                    Response.Clear();
                    Response.ContentType = "application/json; charset=utf-8";
                    Response.Write(serializer.Serialize(rows));
                    Response.End();
                }




                if (get == "TirasDataServer")
                {
                    var filter = Request.QueryString["filter"];
                    var ativo = Request.QueryString["ativo"];
                    string pulltop = " top 50";
                    // filter: o número da caixa (parâmetro)
                    if (!string.IsNullOrEmpty(filter))
                    {
                        pulltop = " TOP 200 ";
                    }



                    // Boxes come from ZLOTEPRDAUXMAIN, with FT2 computed from M2 in the same way.
                    // Material, thickness and block come from the first ZLOTEPRDCOMPL lot linked
                    // to the box through ZLOTEPRDAUX, while the quality comes from the box's own
                    // CODCLASSIFICACAO. A filter keeps only the box whose NUMBOX equals it.
                    string Sql = @"SELECT " + pulltop + @" *,
                                                             round(M2*10.7639,3) FT2,
                                                          (SELECT top 1 REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(replace(DESCRICAOLOTE,'chapa',''),'0,030',''),' - ',''),'0,020',''),'POLIDA',''),'BRUTA',''),'GRANITO','') FROM ZLOTEPRDCOMPL Z(NOLOCK) WHERE IDLOTE IN (SELECT IDLOTE FROM ZLOTEPRDAUX(NOLOCK) WHERE NUMBOX=ZLOTEPRDAUXMAIN.NUMBOX AND CODCOLIGADA=ZLOTEPRDAUXMAIN.CODCOLIGADA) AND CODCOLIGADA=ZLOTEPRDAUXMAIN.CODCOLIGADA) MATERIALCHAPA ,
                                                          (SELECT top 1 ESPESSURALIQUIDA*100 FROM ZLOTEPRDCOMPL Z(NOLOCK) WHERE IDLOTE IN (SELECT IDLOTE FROM ZLOTEPRDAUX(NOLOCK) WHERE NUMBOX=ZLOTEPRDAUXMAIN.NUMBOX AND CODCOLIGADA=ZLOTEPRDAUXMAIN.CODCOLIGADA) AND CODCOLIGADA=ZLOTEPRDAUXMAIN.CODCOLIGADA) THICK ,
                                                          (SELECT top 1 NUMBLORIGEM FROM ZLOTEPRDCOMPL Z(NOLOCK) WHERE IDLOTE IN (SELECT IDLOTE FROM ZLOTEPRDAUX(NOLOCK) WHERE NUMBOX=ZLOTEPRDAUXMAIN.NUMBOX AND CODCOLIGADA=ZLOTEPRDAUXMAIN.CODCOLIGADA) AND CODCOLIGADA=ZLOTEPRDAUXMAIN.CODCOLIGADA) BLOCK,
                                                          (SELECT TOP 1 DESCRICAO FROM ZCLASSIFICACAO(NOLOCK) WHERE CODCLASSIFICACAO=ZLOTEPRDAUXMAIN.CODCLASSIFICACAO) QUALIDADE  
                                                          FROM ZLOTEPRDAUXMAIN(NOLOCK) WHERE CODCOLIGADA=" + Session["codcoligada"] + " " + (string.IsNullOrEmpty(filter) ? "" : " AND NUMBOX=@filter ") + " ORDER BY MATERIALCHAPA, BLOCK, NUMBOX ";

                    SqlDataAdapter da = null;
                    SqlConnection con =
                        new SqlConnection(
                            ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);

                    SqlCommand Sql2 = new SqlCommand(Sql, con);
                    Sql2.Parameters.AddWithValue("@filter", filter ?? "");

                    con.Open();
                    da = new SqlDataAdapter(Sql2);
                    DataTable dt = new DataTable();
                    da.Fill(dt);
                    con.Close();



                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    serializer.MaxJsonLength = Int32.MaxValue;

                    List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
                    Dictionary<string, object> row;
                    foreach (DataRow dr in dt.Rows)
                    {
                        row = new Dictionary<string, object>();
                        foreach (DataColumn col in dt.Columns)
                        {
                            row.Add(col.ColumnName, dr[col]);
                        }
                        rows.Add(row);
                    }

                    Response.Clear();
                    Response.ContentType = "application/json; charset=utf-8";
                    Response.Write(serializer.Serialize(rows));
                    Response.End();
                }


                if (get == "UserDataServer")
                {
                    var filter = Request.QueryString["filter"];
                    var ativo = Request.QueryString["ativo"];

                    // Lists the users with STATUS 1, ordered by NOME.
                    string Sql = @"SELECT CODUSUARIO, NOME, STATUS FROM GUSUARIO(NOLOCK) WHERE STATUS=1  ORDER BY NOME";

                    SqlDataAdapter da = null;
                    SqlConnection con =
                        new SqlConnection(
                            ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
                    
                    SqlCommand Sql2 = new SqlCommand(Sql,con);

                    con.Open();
                    da = new SqlDataAdapter(Sql2);
                    DataTable dt = new DataTable();
                    da.Fill(dt);
                    con.Close();



                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    serializer.MaxJsonLength = Int32.MaxValue;

                    List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
                    Dictionary<string, object> row;
                    foreach (DataRow dr in dt.Rows)
                    {
                        row = new Dictionary<string, object>();
                        foreach (DataColumn col in dt.Columns)
                        {
                            row.Add(col.ColumnName, dr[col]);
                        }
                        rows.Add(row);
                    }

                    Response.Clear();
                    Response.ContentType = "application/json; charset=utf-8";
                    Response.Write(serializer.Serialize(rows));
                    Response.End();
                }



                //Vincular Material do Bloco na Frente
                if (get == "VincMatFrente")
                {
                    var codfrente = Request.QueryString["codfrente"];
                    var codtbfat = Request.QueryString["codtbfat"];
                    // VALUES without a column list fills the columns of ZFRENTEMATERIALITM in
                    // table order: codfrente, then codtbfat, then the session company as a quoted
                    // literal.
                    string Sql = "INSERT INTO ZFRENTEMATERIALITM VALUES (@codfrente,@codtbfat,'"+ Session["codcoligada"] + "')";
                    
                    SqlConnection con =
                        new SqlConnection(
                            ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);

                    SqlCommand Sql2 = new SqlCommand(Sql, con);
                    Sql2.Parameters.AddWithValue("@codfrente", codfrente ?? string.Empty);
                    Sql2.Parameters.AddWithValue("@codtbfat", codtbfat ?? string.Empty);

                    con.Open();
                    // The answer is the affected row count as text, 1 for a successful insert; a
                    // duplicate or constraint error throws instead of answering.
                    var retorno = Sql2.ExecuteNonQuery().ToString();
                    con.Close();

                    Response.Clear();
                    Response.ContentType = "application/json; charset=utf-8";
                    Response.Write(retorno);
                    Response.End();
                }




            }
        }


    }
}
