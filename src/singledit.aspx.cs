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

namespace Zaltator
{
    public partial class singledit : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

            if (!IsPostBack)
            {
                string idBloco = Request.QueryString["idbloco"];
                string get = Request.QueryString["get"];


                //Editar Bloco
                if (get == "editblock")
                {


                    SqlDataAdapter da = null;
                    SqlConnection con =
                        new SqlConnection(
                            ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
                    SqlCommand sql =
                        new SqlCommand(
                            "SELECT *,Convert(varchar(10),CONVERT(date,datainc,106),103) DATACONVERT FROM TZALTATOR3213(NOLOCK) WHERE ID=@id", con);
                    sql.Parameters.AddWithValue("@id", idBloco);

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


                if (get == "editqueue")
                {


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


                    string estagio = Request.QueryString["estagio"];
                    string bloco = Request.QueryString["bloco"];
                    string atv = Request.QueryString["atv"];

                    SqlDataAdapter da = null;
                    

                    SqlConnection con =
                        new SqlConnection(
                            ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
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


                    string idMaterial = Request.QueryString["idmaterial"];

                    SqlDataAdapter da = null;
                    SqlConnection con =
                        new SqlConnection(
                            ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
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


                if (get == "geraloglote")
                {
                }


                //gravar bundle
                if (get == "addbundle")
                {
                    SqlDataAdapter da = null;
                    SqlConnection con =
                        new SqlConnection(
                            ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
                    SqlCommand sql =
                        new SqlCommand(
                            "",
                            con);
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
                    Response.Write("[{\"true\"}]");
                    Response.End();
                }



                if (get == "postbloco")
                {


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

                    id = result[0]["value"];

                    foreach (var line in result)
                    {
                        object column_name = line["name"];
                        object column_value = line["value"];

                        if ((column_name.Equals("id")) && (column_value == ""))
                        {
                            insert = true;
                        }
                        else
                        {
                            if (column_name.Equals("datareserva"))
                                continue;
                            if (!insert)
                            {
                                if (column_value.Equals(""))
                                    column_value = "null";
                                if (column_name.Equals("datainc"))
                                    column_value = DateTime.Parse(column_value.ToString()).ToString("yyyyMMdd");
                                sqlupdate += column_name + "='" + column_value + "', ";
                            }
                            else
                            {
                                if (column_value.Equals(""))
                                    column_value = "null";
                                if (column_name.Equals("datainc"))
                                    column_value = DateTime.Parse(column_value.ToString()).ToString("yyyyMMdd");
                                sqlupdate += column_name + ",";
                                sqlinsert += column_value + "','";
                            }
                        }

                    }
                    #endregion

                    sqlupdate = sqlupdate.Replace("id='" + id + "',", "").Replace("'null'", "null");
                    sqlinsert = sqlinsert.Replace("'null'", "null");

                    SqlConnection con =
                        new SqlConnection(
                            ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);

                    if (insert)
                    {
                        SQL = "INSERT INTO TZALTATOR3213 (" + sqlupdate.Substring(0, sqlupdate.Length - 1) +
                              ", USUARIO, DATACREATE) VALUES('" + sqlinsert + Session["user"] + "',getdate())";

                    }
                    else
                    {
                        SQL = "UPDATE TZALTATOR3213 SET " + sqlupdate.Substring(0, sqlupdate.Length - 2) +
                              " WHERE ID=" + id;
                    }

                    SqlCommand sql =
                        new SqlCommand(
                            SQL,
                            con);

                    con.Open();
                    sql.ExecuteNonQuery();
                    con.Close();

                    Response.Clear();
                    Response.ContentType = "application/json; charset=utf-8";

                    Response.Write(serializer.Serialize("retorno:ok"));
                    Response.End();
                }



                //mudar status da fila
                if (get == "changestatus")
                {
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

                    Zaltator.classes.DAO dao= new classes.DAO();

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
                    SqlCommand sql =
                        new SqlCommand(
                            sqlQuery.Replace("@CODUSUARIO",Session["user"].ToString()).Replace("@CODCOLIGADA", Session["codcoligada"].ToString()), con);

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


                //atualizar múltiplos blocos
                if (get == "multiblocos")
                {
                    var id = Request.QueryString["vidlote"];

                    var security = new Security();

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


                    SqlCommand sql =
                        new SqlCommand(
                            sqlQuery.Replace("'NULL'", "NULL").Replace("@CODUSUARIO", Session["user"].ToString()).Replace("@CODCOLIGADA", Session["codcoligada"].ToString()),
                            con);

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
                    SqlCommand sql =
                        new SqlCommand(
                            sqlQuery.Replace("'NULL'", "NULL").Replace("@CODUSUARIO", Session["user"].ToString()).Replace("@CODCOLIGADA", Session["codcoligada"].ToString()),
                            con);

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
                    string idFila = Request.QueryString["idbloco"];
                    string idstatus = Request.QueryString["idstatus"];
                    string blocos = Request.QueryString["blocos"];
                    string[] listaBlocos = new string[0];


                    string sql = "UPDATE TZALTATOR3214 SET IDSTATUS=@idstatus WHERE ID=@idfila";
                    string sql2 = "";

                    // LIBERAR FILA COMPLETO
                    if (idstatus == "2")
                    {
                        sql = "UPDATE TZALTATOR3214 SET IDSTATUS=@idstatus, DATAHORASTATUS=GETDATE(), BLOCOSATEND=@blocos WHERE ID=@idfila";

                        listaBlocos = blocos.Split(',');
                        string blocosIn = string.Empty;
                        for (int i = 0; i < listaBlocos.Length; i++)
                            blocosIn += (i > 0 ? "," : "") + "@bloco" + i;

                        sql2 = "UPDATE TZALTATOR3213 SET IDSTATUS=771, IDFILA=@idfila,DATARESERVA=GETDATE(),CLIENTERESERVA=(SELECT TOP 1 NOMECLIENTE FROM TZALTATOR3214(NOLOCK) WHERE ID=@idfila) WHERE NUMBLOCO IN (" + blocosIn + ")";

                    }

                    // LIBERAR FILA PARCIAL
                    if (idstatus == "1")
                    {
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
                    Command.Parameters.AddWithValue("@idstatus", idstatus);
                    Command.Parameters.AddWithValue("@idfila", idFila);
                    Command.Parameters.AddWithValue("@blocos", (object)blocos ?? DBNull.Value);
                    for (int i = 0; i < listaBlocos.Length; i++)
                        Command.Parameters.AddWithValue("@bloco" + i, listaBlocos[i]);

                    con.Open();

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
                    string idLote = Request.QueryString["idlote"];
                    string numBox = Request.QueryString["numbox"];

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
                    
                    sql = @"UPDATE ZLOTEPRDAUXMAIN"+
                           @"  SET"+
                           @"  QUANTIDADE=(SELECT SUM(QUANTIDADE) FROM ZLOTEPRDAUX(NOLOCK) WHERE CODCOLIGADA=1 AND NUMBOX=@numbox) ,"+ 
                          @"  M2=(SELECT SUM(M2) FROM ZLOTEPRDAUX(NOLOCK) WHERE CODCOLIGADA = 1 AND NUMBOX = @numbox)"+
                          @"  WHERE CODCOLIGADA="+ Session["codcoligada"] + @" AND NUMBOX=@numbox";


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
                id= idBloco;

                foreach (var line in result)
                {
                    object column_name = line["name"];
                    object column_value = line["value"];
                    
                    
                        #region change value
                        if (column_value.Equals(""))
                        {
                            column_value = "null";
                        }

                        if (column_name.Equals("datainc"))
                            column_value = DateTime.Parse(column_value.ToString()).ToString("yyyyMMdd");

                        sqlupdate += column_name + "='" + column_value + "', ";
                    #endregion

                }

                sqlupdate = sqlupdate.Replace("id='" + id + "',", "").Replace("'null'", "null");
                sqlinsert = sqlinsert.Replace("'null'", "null");

                #endregion
                


                    SQL = "UPDATE TZALTATOR3213 SET " + sqlupdate.Substring(0, sqlupdate.Length - 2) +", IDSTATUS=771, DATARESERVA=GETDATE(), USUARIORESERVA='"+Session["user"]+"' WHERE ID=" + id;

                    SqlConnection con =
                        new SqlConnection(
                            ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);

                    SqlCommand sql =
                        new SqlCommand(
                            SQL,
                            con);

                    con.Open();
                    sql.ExecuteNonQuery();
                    con.Close();

                    Response.Clear();
                    Response.ContentType = "application/json; charset=utf-8";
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
                id = idBloco;
                if (idBloco == "") insert = true;

                    string jsonData;
                    using (StreamReader reader = new StreamReader(Request.InputStream))
                    {
                        jsonData = reader.ReadToEnd();
                    }

                    var serializer = new JavaScriptSerializer();
                    dynamic result = serializer.DeserializeObject(jsonData);

                    foreach (var line in result)
                    {
                        object column_name = line["name"];
                        object column_value = line["value"];

                        if (!(column_name.Equals("datainc")) && !(column_name.Equals("usuario")) && !(column_name.Equals("id")))
                        {
                            #region change value
                            if (!insert)
                            {


                                if (column_value.Equals(""))
                                {
                                    column_value = "null";
                                }



                                sqlupdate += column_name + "='" + column_value + "', ";

                            }
                            else
                            {
                                if (column_value.Equals(""))
                                {
                                    column_value = "null";
                                }



                                if (column_name.Equals("datainc"))
                                    column_value = DateTime.Parse(column_value.ToString()).ToString("yyyyMMdd");

                                sqlupdate += column_name + ",";
                                sqlinsert += column_value + "','";


                            }
                            #endregion 
                        }
                    }

                    sqlupdate = sqlupdate.Replace("id='" + id + "',", "").Replace("'null'", "null");
                    sqlinsert = sqlinsert.Replace("'null'", "null");
                    #endregion

                    SqlConnection con =
                        new SqlConnection(
                            ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);

                    if (insert)
                    {
                        SQL = "INSERT INTO TZALTATOR3214 (" + sqlupdate.Substring(0, sqlupdate.Length - 1) +
                              ", USUARIO, DATAINC) VALUES('" + sqlinsert + Session["user"] + "',getdate())";

                    }
                    else
                    {
                        SQL = "UPDATE TZALTATOR3214 SET " + sqlupdate.Substring(0, sqlupdate.Length - 2) +
                              " WHERE ID=" + id;
                    }
                    
                    SqlCommand sql =
                        new SqlCommand(
                            SQL,
                            con);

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

                    
                    SqlDataAdapter da = null;
                    SqlConnection con =
                        new SqlConnection(
                            ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
                    SqlCommand sql =
                        new SqlCommand(
                            "SELECT " + campos + " FROM " + tabela + "(NOLOCK) WHERE " + key.Replace("@CODCOLIGADA", Session["codcoligada"].ToString()),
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

                if (get == "getquerysql")
                {

                    string sql = Request.QueryString["sql"];
                    if (Session["codlocindustria"] == null) Session["codlocindustria"] = "01";

                    SqlDataAdapter da = null;

                    SqlConnection con =
                        new SqlConnection(
                            ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);

                    SqlCommand Sql =
                        new SqlCommand(
                            sql.Replace("@CODCOLIGADA", Session["codcoligada"].ToString()).Replace("@CODFILIAL", Session["codfilial"].ToString()).Replace("@CODLOC", Session["codlocindustria"].ToString()),
                            con);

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

                    foreach (DataRow dr in dt.Rows)
                    {
                        emailadmin = dr["usuario"].ToString();
                        userPassword = dr["senha"].ToString();
                        smtp = dr["SERVIDORSMTP"].ToString(); ;
                        securePort = dr["PORT"].ToString();
                        ssl = dr["SSL"].ToString();
                    }

                    var clearpassword = srms.DecryptStringConn(userPassword);

                        MailMessage mail = new MailMessage(emailadmin, "contato@mail.example");
                        SmtpClient client = new SmtpClient();

                    client.Port = Convert.ToInt32(securePort);
                    client.UseDefaultCredentials = false;
                    client.EnableSsl = ssl == "1";
                    client.Credentials = new System.Net.NetworkCredential(emailadmin, clearpassword);
                    client.Host = smtp;
                    mail.Subject = "Aviso - Reserva de Bloco";
                    mail.Body = "O Bloco " + bloco + " foi reservado para sua empresa. \n\r";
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

                    message.Subject = System.Configuration.ConfigurationManager.AppSettings["assunto_mail_carga"].ToString();
                    message.Body = System.Configuration.ConfigurationManager.AppSettings["corpo_mail_carga"].ToString();
                    System.Net.Mail.SmtpClient client = new System.Net.Mail.SmtpClient(smtp, Convert.ToInt32(securePort));
                    client.Credentials = new System.Net.NetworkCredential(emailadmin, userPassword);
                    client.EnableSsl = ssl == "1";

                    try
                    {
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
                        data = reader.ReadToEnd();
                    }

                    var serializer = new JavaScriptSerializer();
                    var ds = new RM_IwsDataServer();

                    var sample = WebConfigurationManager.OpenWebConfiguration("~");
                    ds.Url = sample.AppSettings.Settings["urlwstotvs"].Value;
                    ds.PreAuthenticate = true;
                    ds.Credentials = new NetworkCredential("mestre", sample.AppSettings.Settings["senhawsmov"].Value);


                    string final_xml= "", xml_structure = "";

                    xml_structure = ds.GetSchema("MovMovimentoTBCData", "CODCOLIGADA=1;CODSISTEMA=T;CODUSUARIO=mestre");
                    final_xml = xml_structure.Replace("</MovMovimento>", "") + data.Replace("<MovMovimento>","");

                    XmlDocument xmldoc = new XmlDocument();
                    xmldoc.XmlResolver = null;
                    xmldoc.LoadXml(final_xml);
                    xmldoc.Save(AppDomain.CurrentDomain.BaseDirectory + @"Logs\ZaltaTor.xml");
                    var teste = ds.SaveRecord("MovMovimentoTBCData",final_xml,"CODCOLIGADA=1;CODSISTEMA=T;CODUSUARIO=mestre");
                      

                    Response.Clear();
                    Response.ContentType = "application/json; charset=utf-8";
                    
                    Response.Write(serializer.Serialize("retorno:ok"));
                    Response.End();
                }


                if (get == "querysql")
                {

                    string sql = Request.QueryString["sql"];


                    SqlDataAdapter da = null;
                    SqlConnection con =
                        new SqlConnection(
                            ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
                    SqlCommand Sql =
                        new SqlCommand(
                            sql,
                            con);

                    con.Open();
                    da = new SqlDataAdapter(Sql);
                    DataTable dt = new DataTable();
                    da.Fill(dt);
                    con.Close();



                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    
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


                    SqlDataAdapter da = null;
                    SqlConnection con =
                        new SqlConnection(
                            ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);
                    SqlCommand sql =
                        new SqlCommand(
                            "UPDATE " + tabela + " SET " + campos + " WHERE " + key,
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
                
                if(get== "UpdateBundlesProcess")
                {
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
                    string pulltop = " top 50";
                    if (filter != " AND 1=1 ")
                    {
                        pulltop = " TOP 200 ";
                    }

                    

                    string Sql = @"SELECT "+ pulltop + @" *,
                                                        CONVERT(VARCHAR,DATACRIACAO,103)+' '+CONVERT(VARCHAR,DATACRIACAO,108)  data2,
                                                             round(totalm2*10.7639,3) FT2,
                                                          (SELECT top 1 REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(replace(DESCRICAOLOTE,'chapa',''),'0,030',''),' - ',''),'0,020',''),'POLIDA',''),'BRUTA',''),'GRANITO','') FROM ZLOTEPRDCOMPL Z(NOLOCK) WHERE CODCAVALETE=ZCAVALETE.CODCAVALETE AND CODCOLIGADA=ZCAVALETE.CODCOLIGADA) MATERIALCHAPA ,
                                                          (SELECT top 1 ESPESSURALIQUIDA*100 FROM ZLOTEPRDCOMPL Z(NOLOCK) WHERE CODCAVALETE=ZCAVALETE.CODCAVALETE AND CODCOLIGADA=ZCAVALETE.CODCOLIGADA) THICK ,
                                                          (SELECT top 1 NUMBLORIGEM FROM ZLOTEPRDCOMPL Z(NOLOCK) WHERE CODCAVALETE=ZCAVALETE.CODCAVALETE AND CODCOLIGADA=ZCAVALETE.CODCOLIGADA) BLOCK,
                                                          (SELECT TOP 1 A.DESCRICAO FROM ZCLASSIFICACAO A(NOLOCK), ZLOTEPRDCOMPL B(NOLOCK) WHERE A.CODCLASSIFICACAO=B.CODCLASSIFICACAO AND  CODCAVALETE=ZCAVALETE.CODCAVALETE AND CODCOLIGADA=ZCAVALETE.CODCOLIGADA) QUALIDADE  
                                                          FROM ZCAVALETE(NOLOCK) WHERE CODCOLIGADA=" + Session["codcoligada"] + " "+filter+ " ORDER BY MATERIALCHAPA, BLOCK, CODCAVALETE ";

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




                if (get == "TirasDataServer")
                {
                    var filter = Request.QueryString["filter"];
                    var ativo = Request.QueryString["ativo"];
                    string pulltop = " top 50";
                    if (filter != " AND 1=1 ")
                    {
                        pulltop = " TOP 200 ";
                    }



                    string Sql = @"SELECT " + pulltop + @" *,
                                                             round(M2*10.7639,3) FT2,
                                                          (SELECT top 1 REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(replace(DESCRICAOLOTE,'chapa',''),'0,030',''),' - ',''),'0,020',''),'POLIDA',''),'BRUTA',''),'GRANITO','') FROM ZLOTEPRDCOMPL Z(NOLOCK) WHERE IDLOTE IN (SELECT IDLOTE FROM ZLOTEPRDAUX(NOLOCK) WHERE NUMBOX=ZLOTEPRDAUXMAIN.NUMBOX AND CODCOLIGADA=ZLOTEPRDAUXMAIN.CODCOLIGADA) AND CODCOLIGADA=ZLOTEPRDAUXMAIN.CODCOLIGADA) MATERIALCHAPA ,
                                                          (SELECT top 1 ESPESSURALIQUIDA*100 FROM ZLOTEPRDCOMPL Z(NOLOCK) WHERE IDLOTE IN (SELECT IDLOTE FROM ZLOTEPRDAUX(NOLOCK) WHERE NUMBOX=ZLOTEPRDAUXMAIN.NUMBOX AND CODCOLIGADA=ZLOTEPRDAUXMAIN.CODCOLIGADA) AND CODCOLIGADA=ZLOTEPRDAUXMAIN.CODCOLIGADA) THICK ,
                                                          (SELECT top 1 NUMBLORIGEM FROM ZLOTEPRDCOMPL Z(NOLOCK) WHERE IDLOTE IN (SELECT IDLOTE FROM ZLOTEPRDAUX(NOLOCK) WHERE NUMBOX=ZLOTEPRDAUXMAIN.NUMBOX AND CODCOLIGADA=ZLOTEPRDAUXMAIN.CODCOLIGADA) AND CODCOLIGADA=ZLOTEPRDAUXMAIN.CODCOLIGADA) BLOCK,
                                                          (SELECT TOP 1 DESCRICAO FROM ZCLASSIFICACAO(NOLOCK) WHERE CODCLASSIFICACAO=ZLOTEPRDAUXMAIN.CODCLASSIFICACAO) QUALIDADE  
                                                          FROM ZLOTEPRDAUXMAIN(NOLOCK) WHERE CODCOLIGADA=" + Session["codcoligada"] + " " + filter + " ORDER BY MATERIALCHAPA, BLOCK, NUMBOX ";

                    SqlDataAdapter da = null;
                    SqlConnection con =
                        new SqlConnection(
                            ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);

                    SqlCommand Sql2 = new SqlCommand(Sql, con);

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
                    string Sql = "INSERT INTO ZFRENTEMATERIALITM VALUES (@codfrente,@codtbfat,'"+ Session["codcoligada"] + "')";
                    
                    SqlConnection con =
                        new SqlConnection(
                            ConfigurationManager.ConnectionStrings["stoneconnection"].ConnectionString);

                    SqlCommand Sql2 = new SqlCommand(Sql, con);
                    Sql2.Parameters.AddWithValue("@codfrente", codfrente ?? string.Empty);
                    Sql2.Parameters.AddWithValue("@codtbfat", codtbfat ?? string.Empty);

                    con.Open();
                    var erro = Sql2.ExecuteNonQuery().ToString();
                    con.Close();

                    Response.Clear();
                    Response.ContentType = "application/json; charset=utf-8";
                    Response.Write(erro);
                    Response.End();
                }




            }
        }


    }
}
