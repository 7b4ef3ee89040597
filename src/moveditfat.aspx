<%@ Page Title="Serrada" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="moveditfat.aspx.cs" Inherits="Zaltator.moveditfat" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="frmEditPedido" runat="server">
        <h3>Serrada <%: Request.QueryString["order"] %> - Consumo</h3>
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsConsumo" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
            <Columns>
                <asp:BoundField DataField="CODIGOPRD" HeaderText="Código" />
                <asp:BoundField DataField="NOMEFANTASIA" HeaderText="Produto" />
                <asp:BoundField DataField="QUANTIDADE" HeaderText="Quantidade" />
                <asp:BoundField DataField="EFETIVADO" HeaderText="Efetivado" />
            </Columns>
        </asp:GridView>
        <p>Quantidade: <asp:TextBox ID="qtdconsumo" runat="server" Width="80" /></p>
        <asp:SqlDataSource ID="dsConsumo" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT T.CODIGOPRD, T.NOMEFANTASIA, M.QUANTIDADE, M.EFETIVADO FROM KATVORDEMMP M(NOLOCK) JOIN TPRD T(NOLOCK) ON T.IDPRD=M.IDPRODUTO AND T.CODCOLIGADA=M.CODCOLIGADA WHERE M.CODORDEM=@CODORDEM AND M.CODCOLIGADA=@CODCOLIGADA ORDER BY M.IDATVORDEMMATERIAPRIMA">
            <SelectParameters><asp:QueryStringParameter Name="CODORDEM" QueryStringField="order" /><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsBlocos" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT K.IDLOTE, Z.RGLOTE, Z.DESCRICAOLOTE, Z.QUANTIDADELIQUIDA FROM ZKITEMMP K(NOLOCK) JOIN ZLOTEPRDCOMPL Z(NOLOCK) ON Z.IDLOTE=K.IDLOTE AND Z.CODCOLIGADA=K.CODCOLIGADA WHERE K.CODORDEM=@CODORDEM AND K.CODCOLIGADA=@CODCOLIGADA">
            <SelectParameters><asp:QueryStringParameter Name="CODORDEM" QueryStringField="order" /><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
</asp:Content>
