<%@ Page Title="Locais de estoque" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="tloc.aspx.cs" Inherits="Zaltator.tloc" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <h3>Locais de estoque</h3>
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsBase" AutoGenerateColumns="false" CssClass="table" ShowHeaderWhenEmpty="true">
            <Columns>
                <asp:BoundField DataField="CODFILIAL" HeaderText="Filial" />
                <asp:BoundField DataField="CODLOC" HeaderText="Local" />
                <asp:BoundField DataField="NOME" HeaderText="Nome" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsBase" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" OnSelecting="dsBase_Selecting"
            SelectCommand="SELECT CODFILIAL, CODLOC, NOME FROM TLOC(NOLOCK) WHERE CODCOLIGADA = @codcoligada ORDER BY CODFILIAL, CODLOC">
            <SelectParameters>
                <asp:Parameter Name="codcoligada" />
            </SelectParameters>
        </asp:SqlDataSource>
    </form>
    <script>$('.table').DataTable({ fixedHeader: true, paginate: false });</script>
</asp:Content>
