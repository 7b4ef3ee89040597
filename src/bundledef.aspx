<%@ Page Title="RDC - Chapa" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="bundledef.aspx.cs" Inherits="Zaltator.bundledef" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <h3>Defeitos da chapa <%: Request.QueryString["slab"] %> - cavalete <asp:Label ID="lbbundle" runat="server"><%: Request.QueryString["bundle"] %></asp:Label></h3>
        <p>Defeito: <asp:DropDownList ID="coddefeito" runat="server" DataSourceID="dsDefeitos" DataTextField="DESCRICAO" DataValueField="CODDEFEITO" />
            Observação: <input id="observacao" size="50" /> <input type="button" value="Registrar" onclick="registra();" /></p>
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsDefChapa" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
            <Columns>
                <asp:BoundField DataField="DESCRICAO" HeaderText="Defeito" />
                <asp:BoundField DataField="OBSERVACAO" HeaderText="Observação" />
                <asp:BoundField DataField="RECCREATEDBY" HeaderText="Usuário" />
                <asp:BoundField DataField="RECCREATEDON" HeaderText="Data" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsDefeitos" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" SelectCommand="SELECT CODDEFEITO, DESCRICAO FROM ZSDDEFEITO(NOLOCK) ORDER BY DESCRICAO" />
        <asp:SqlDataSource ID="dsDefChapa" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT D.OBSERVACAO, D.RECCREATEDBY, D.RECCREATEDON, F.DESCRICAO FROM ZSDDEFCHAPA D(NOLOCK) JOIN ZSDDEFEITO F(NOLOCK) ON F.CODDEFEITO=D.CODDEFEITO WHERE D.IDLOTE=@IDLOTE AND D.CODCOLIGADA=@CODCOLIGADA ORDER BY D.RECCREATEDON">
            <SelectParameters><asp:QueryStringParameter Name="IDLOTE" QueryStringField="idlote" /><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
    <script>
        // registra o defeito pelo formulário genérico (webservices postform)
        function registra() {
            var idlote = parseInt(new URLSearchParams(location.search).get('idlote')), def = $('#coddefeito').val();
            $.post('webservices.asmx/postform', { fields: JSON.stringify({ IDLOTE: idlote, CODDEFEITO: def, OBSERVACAO: $('#observacao').val() }), values: '',
                key: JSON.stringify({ IDLOTE: idlote, CODDEFEITO: def, RECCREATEDON: null }), table: 'ZSDDEFCHAPA', type: 'insert', codcoligada: '' }, function (r) {
                if ($(r).text() == 'true') location.reload(); else toastr.warning($(r).text());
            });
        }
    </script>
</asp:Content>
