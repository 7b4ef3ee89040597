<%@ Page Title="Romaneio de carga" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="cargarom.aspx.cs" Inherits="Zaltator.cargarom" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <asp:FormView ID="FormView1" runat="server" DataSourceID="dsBlockDetail" EmptyDataText="Carga não encontrada.">
            <ItemTemplate>
                <h3>Romaneio da carga <%# Eval("IDCARGA") %></h3>
                <p>Cliente: <%# Eval("CODCFO") %> - <%# Eval("CLIENTE") %> | Carregamento: <%# Eval("DATA", "{0:dd/MM/yyyy HH:mm}") %></p>
                <p>Veículo: <%# Eval("VEICULO") %> <%# Eval("PLACA") %> | Placas: <%# Eval("PLACA1") %> <%# Eval("PLACA2") %> | Transportadora: <%# Eval("CODTRA") %> | Motorista: <%# Eval("IDMOTORISTA") %></p>
                <p>Lotes: <%# Eval("LOTES") %> | Quantidade: <%# Eval("QUANTIDADE") %></p>
            </ItemTemplate>
        </asp:FormView>
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsBlocos" AutoGenerateColumns="false" CssClass="table">
            <Columns>
                <asp:BoundField DataField="PEDIDO" HeaderText="Pedido" />
                <asp:BoundField DataField="RGLOTE" HeaderText="Lote" />
                <asp:BoundField DataField="DESCRICAOLOTE" HeaderText="Material" />
                <asp:BoundField DataField="COMPRIMENTOLIQUIDO" HeaderText="Comp." />
                <asp:BoundField DataField="ALTURALIQUIDA" HeaderText="Alt." />
                <asp:BoundField DataField="ESPESSURALIQUIDA" HeaderText="Larg./esp." />
                <asp:BoundField DataField="QUANTIDADELIQUIDA" HeaderText="Quantidade" />
            </Columns>
        </asp:GridView>
        <div id="divimgcarac" runat="server"></div>
        <asp:SqlDataSource ID="dsBlockDetail" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT C.IDCARGA, MAX(C.CODCFO) CODCFO, MAX(F.NOMEFANTASIA) CLIENTE, MIN(C.RECCREATEDON) DATA, MAX(V.DESCRICAO) VEICULO, MAX(V.PLACA) PLACA, MAX(C.PLACA1) PLACA1, MAX(C.PLACA2) PLACA2, MAX(C.CODTRA) CODTRA, MAX(C.IDMOTORISTA) IDMOTORISTA, COUNT(C.IDLOTE) LOTES, SUM(Z.QUANTIDADELIQUIDA) QUANTIDADE FROM ZMDCARGAS C(NOLOCK) LEFT JOIN FCFO F(NOLOCK) ON F.CODCOLIGADA=C.CODCOLIGADA AND F.CODCFO=C.CODCFO LEFT JOIN TVEICULOS V(NOLOCK) ON V.IDVEICULO=C.IDVEICULO LEFT JOIN ZLOTEPRDCOMPL Z(NOLOCK) ON Z.IDLOTE=C.IDLOTE AND Z.CODCOLIGADA=C.CODCOLIGADA WHERE C.IDCARGA = @idcarga AND C.CODCOLIGADA = @codcoligada GROUP BY C.IDCARGA">
            <SelectParameters>
                <asp:QueryStringParameter Name="idcarga" QueryStringField="idcarga" />
                <asp:SessionParameter Name="codcoligada" SessionField="codcoligada" />
            </SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsBlocos" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT M.NUMEROMOV PEDIDO, Z.RGLOTE, Z.DESCRICAOLOTE, Z.COMPRIMENTOLIQUIDO, Z.ALTURALIQUIDA, Z.ESPESSURALIQUIDA, Z.QUANTIDADELIQUIDA FROM ZMDCARGAS C(NOLOCK) JOIN ZLOTEPRDCOMPL Z(NOLOCK) ON Z.IDLOTE=C.IDLOTE AND Z.CODCOLIGADA=C.CODCOLIGADA LEFT JOIN TMOV M(NOLOCK) ON M.IDMOV=C.IDMOV AND M.CODCOLIGADA=C.CODCOLIGADA WHERE C.IDCARGA = @idcarga AND C.CODCOLIGADA = @codcoligada ORDER BY M.NUMEROMOV, Z.RGLOTE">
            <SelectParameters>
                <asp:QueryStringParameter Name="idcarga" QueryStringField="idcarga" />
                <asp:SessionParameter Name="codcoligada" SessionField="codcoligada" />
            </SelectParameters>
        </asp:SqlDataSource>
    </form>
</asp:Content>
