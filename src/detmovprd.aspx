<%@ Page Title="Movimento" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="detmovprd.aspx.cs" Inherits="Zaltator.detmovprd" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <asp:FormView ID="FormView1" runat="server" DataSourceID="dsMov">
            <ItemTemplate>
                <h3>Movimento <%# Eval("NUMEROMOV") %> - <%# Eval("NOMETMV") %></h3>
                <p>Id: <%# Eval("IDMOV") %> | Tipo: <%# Eval("CODTMV") %> | Emissão: <%# Eval("DATAEMISSAO", "{0:dd/MM/yyyy}") %> | Status: <%# Eval("STATUS") %> | Local: <%# Eval("CODLOC") %></p>
                <p>Cliente/fornecedor: <%# Eval("CODCFO") %> - <%# Eval("CLIENTE") %> | Usuário: <%# Eval("USUARIOCRIACAO") %></p>
            </ItemTemplate>
        </asp:FormView>
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsItens" AutoGenerateColumns="false" CssClass="table" ShowHeaderWhenEmpty="true">
            <Columns>
                <asp:BoundField DataField="NSEQITMMOV" HeaderText="Item" />
                <asp:BoundField DataField="CODIGOPRD" HeaderText="Código" />
                <asp:BoundField DataField="NOMEFANTASIA" HeaderText="Produto" />
                <asp:BoundField DataField="RGLOTE" HeaderText="Lote" />
                <asp:BoundField DataField="QUANTIDADE" HeaderText="Quantidade" />
                <asp:BoundField DataField="QUANTIDADECONCLUIDA" HeaderText="Concluída" />
                <asp:BoundField DataField="PRECOUNITARIO" HeaderText="Preço" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsMov" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT M.IDMOV, M.NUMEROMOV, M.CODTMV, (SELECT NOME FROM TTMV(NOLOCK) WHERE CODTMV=M.CODTMV AND CODCOLIGADA=M.CODCOLIGADA) NOMETMV, M.DATAEMISSAO, M.STATUS, M.CODLOC, M.CODCFO, F.NOMEFANTASIA CLIENTE, M.USUARIOCRIACAO FROM TMOV M(NOLOCK) LEFT JOIN FCFO F(NOLOCK) ON F.CODCOLIGADA=M.CODCOLCFO AND F.CODCFO=M.CODCFO WHERE M.IDMOV = @idmov AND M.CODCOLIGADA = @codcoligada">
            <SelectParameters>
                <asp:QueryStringParameter Name="idmov" QueryStringField="idmov" />
                <asp:SessionParameter Name="codcoligada" SessionField="codcoligada" />
            </SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsItens" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT I.NSEQITMMOV, P.CODIGOPRD, P.NOMEFANTASIA, Z.RGLOTE, I.QUANTIDADE, I.QUANTIDADECONCLUIDA, I.PRECOUNITARIO FROM TITMMOV I(NOLOCK) JOIN TPRD P(NOLOCK) ON P.IDPRD=I.IDPRD AND P.CODCOLIGADA=I.CODCOLIGADA LEFT JOIN TITMLOTEPRD L(NOLOCK) ON L.IDMOV=I.IDMOV AND L.NSEQITMMOV=I.NSEQITMMOV AND L.CODCOLIGADA=I.CODCOLIGADA LEFT JOIN ZLOTEPRDCOMPL Z(NOLOCK) ON Z.IDLOTE=L.IDLOTE AND Z.CODCOLIGADA=L.CODCOLIGADA WHERE I.IDMOV = @idmov AND I.CODCOLIGADA = @codcoligada ORDER BY I.NSEQITMMOV">
            <SelectParameters>
                <asp:QueryStringParameter Name="idmov" QueryStringField="idmov" />
                <asp:SessionParameter Name="codcoligada" SessionField="codcoligada" />
            </SelectParameters>
        </asp:SqlDataSource>
    </form>
</asp:Content>
