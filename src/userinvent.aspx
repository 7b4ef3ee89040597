<%@ Page Title="Inventário de permissões" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="userinvent.aspx.cs" Inherits="Zaltator.userinvent" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <h3>Permissões por usuário</h3>
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsInventario" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
            <Columns>
                <asp:BoundField DataField="CODUSUARIO" HeaderText="Usuário" />
                <asp:BoundField DataField="NOME" HeaderText="Nome" />
                <asp:BoundField DataField="RECURSO" HeaderText="Página / recurso" />
                <asp:BoundField DataField="DATA" HeaderText="Concedido em" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsInventario" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT P.CODUSUARIO, U.NOME, P.RECURSO, P.DATA FROM ZZALTATORPERMIS P(NOLOCK) JOIN GUSUARIO U(NOLOCK) ON U.CODUSUARIO=P.CODUSUARIO ORDER BY P.CODUSUARIO, P.RECURSO" />
    </form>
    <script>$('.table').DataTable({ fixedHeader: true, paginate: false });</script>
</asp:Content>
