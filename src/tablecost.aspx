<%@ Page Title="Tabelas de custo" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="tablecost.aspx.cs" Inherits="Zaltator.tablecost" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <h3 id="titleblock" runat="server">Tabelas de custo <asp:Label ID="lbl" runat="server" /></h3>
        <p><asp:Button ID="Button4" runat="server" Text="Nova tabela"
            OnClientClick="var c = prompt('Código da nova tabela:'); if (c) location.href = 'tablecostedit.aspx?id=' + encodeURIComponent(c); return false;" /></p>
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsCarga" AutoGenerateColumns="false" CssClass="table" ShowHeaderWhenEmpty="true">
            <Columns>
                <asp:TemplateField HeaderText="Tabela"><ItemTemplate><a href='tablecostedit.aspx?id=<%# HttpUtility.UrlEncode(Eval("CODIGOTABELA").ToString()) %>'><%# Eval("CODIGOTABELA") %></a></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="ITENS" HeaderText="Itens" />
                <asp:BoundField DataField="VALOR" HeaderText="Valor" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsCarga" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT CODIGOTABELA, COUNT(ITEM) ITENS, SUM(VALOR) VALOR FROM ZZALTATOR101B(NOLOCK) GROUP BY CODIGOTABELA ORDER BY CODIGOTABELA" />
    </form>
    <script>$('.table').DataTable({ fixedHeader: true, paginate: false });</script>
</asp:Content>
