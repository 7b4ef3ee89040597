<%@ Page Title="Classificações" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="classifica.aspx.cs" Inherits="Zaltator.classifica" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <h3>Classificações (qualidades) <asp:Label ID="Label1" runat="server" /></h3>
        <p>Código: <input type="text" name="input_pedido" id="input_pedido" /> Descrição: <input type="text" name="input_data" id="input_data" />
            <asp:Button ID="btnbuscacustomer" runat="server" Text="Buscar" OnClick="btnBusca_Click" />
            <asp:Button ID="Button1" runat="server" Text="Limpar" OnClick="limpa" />
            <asp:Button ID="Button4" runat="server" Text="Nova" OnClientClick="location.href='classedit.aspx'; return false;" /></p>
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsCarga" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
            <Columns>
                <asp:HyperLinkField DataTextField="CODIGO" HeaderText="Código" DataNavigateUrlFields="CODIGO" DataNavigateUrlFormatString="classedit.aspx?id={0}" />
                <asp:BoundField DataField="DESCRICAO" HeaderText="Descrição" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsCarga" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT CODCLASSIFICACAO CODIGO, DESCRICAO FROM ZCLASSIFICACAO(NOLOCK)">
            <SelectParameters></SelectParameters>
        </asp:SqlDataSource>
    </form>
</asp:Content>
