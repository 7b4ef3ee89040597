<%@ Page Title="Bloco" Language="C#" MasterPageFile="~/Lists.Master" AutoEventWireup="true" CodeBehind="loteeditbloco.aspx.cs" Inherits="Zaltator.loteeditbloco" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <form id="frmEditPadrao" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h3>Bloco <span id="rglote" class="v"></span> <small id="descricaolote" class="v"></small></h3>
        <p>Medidas brutas: <input id="comprimentobruto" class="z num" style="width:60px" /> x <input id="alturabruta" class="z num" style="width:60px" /> x <input id="espessurabruta" class="z num" style="width:60px" /> = <span id="quantidadebruta" class="v"></span></p>
        <p>Medidas líquidas: <input id="comprimentoliquido" class="z num" style="width:60px" /> x <input id="alturaliquida" class="z num" style="width:60px" /> x <input id="espessuraliquida" class="z num" style="width:60px" /> = <span id="quantidadeliquida" class="v"></span></p>
        <p>Localização: <input id="codlocalizacao" class="z" style="width:80px" /> <a href="#" onclick="lista('listaloc.aspx'); return false;">...</a> Qualidade: <input id="codclassificacao" class="z" style="width:50px" /> <a href="#" onclick="lista('listqual.aspx'); return false;">...</a> Frente: <input id="codfrente" class="z" style="width:60px" /> <a href="#" onclick="lista('listafrentes.aspx'); return false;">...</a> Status: <input id="idstatus" class="t num" style="width:40px" /> <a href="#" onclick="lista('liststatus.aspx'); return false;">...</a></p>
        <p>Quadrote: <input id="quadrote" class="c" style="width:40px" /> Prancha: <input id="prancha" class="c" style="width:40px" /></p>
        <p>Parecer técnico: <a href="#" onclick="lista('listadef.aspx'); return false;">Defeitos</a><br /><textarea id="parecertec" class="z" rows="3" cols="80"></textarea></p>
        <p><input type="button" value="Gravar" onclick="gravalote();" /> <input type="button" value="Fechar" onclick="window.close();" /></p>
        <h4>Alterações</h4>
        <asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate>
            <asp:GridView ID="GridView1" runat="server" DataSourceID="dsLogs" CssClass="table" AutoGenerateColumns="false" EmptyDataText="Nenhuma alteração.">
                <Columns>
                    <asp:BoundField DataField="DATAHORA" HeaderText="Data" DataFormatString="{0:dd/MM/yyyy HH:mm}" />
                    <asp:BoundField DataField="USUARIO" HeaderText="Usuário" />
                    <asp:BoundField DataField="TABELA" HeaderText="Tabela" />
                    <asp:BoundField DataField="CAMPO" HeaderText="Campo" />
                    <asp:BoundField DataField="VALORANTERIOR" HeaderText="Valor anterior" />
                    <asp:BoundField DataField="VALORATUAL" HeaderText="Valor atual" />
                </Columns>
            </asp:GridView>
        </ContentTemplate></asp:UpdatePanel>
        <h4>Movimentos</h4>
        <asp:UpdatePanel ID="UpdatePanel7" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <asp:Button ID="btrefreshmov" runat="server" Text="Movimentos do ERP" OnClick="buscamov" />
        </ContentTemplate></asp:UpdatePanel>
        <asp:UpdatePanel ID="UpdatePanelMov" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <asp:GridView ID="tablemov" runat="server" DataSourceID="dsMov" CssClass="table" EmptyDataText="Nenhum movimento." />
        </ContentTemplate></asp:UpdatePanel>
        <asp:SqlDataSource ID="dsLogs" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT DATAHORA, USUARIO, TABELA, CAMPO, VALORANTERIOR, VALORATUAL FROM ZLOGLOTEPRD(NOLOCK) WHERE IDLOTE=@IDLOTE AND CODCOLIGADA=@CODCOLIGADA ORDER BY IDLOG DESC">
            <SelectParameters><asp:QueryStringParameter Name="IDLOTE" QueryStringField="idlote" DefaultValue="0" /><asp:QueryStringParameter Name="CODCOLIGADA" QueryStringField="colig" DefaultValue="0" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsMov" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT IDMOV, HORARIOEMISSAO DATAEMISSAO, NUMEROMOV, CODTMV, USUARIOCRIACAO, STATUS, CODFILIAL, (SELECT TOP 1 NOME FROM FCFO(NOLOCK) WHERE CODCFO=TMOV.CODCFO AND CODCOLIGADA=TMOV.CODCOLCFO) NOME FROM TMOV(NOLOCK) WHERE CODCOLIGADA = @codcoligada AND IDMOV IN (SELECT IDMOV FROM TITMLOTEPRD(NOLOCK) WHERE CODCOLIGADA = TMOV.CODCOLIGADA AND IDLOTE = @idlote) ORDER BY IDMOV DESC">
            <SelectParameters><asp:SessionParameter Name="codcoligada" SessionField="codcoligada" /><asp:QueryStringParameter Name="idlote" QueryStringField="idlote" DefaultValue="0" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
    <script src="lote.js"></script>
    <script>$(carregalote);</script>
</asp:Content>
