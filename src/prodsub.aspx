<%@ Page Title="Componentes substitutos" Language="C#" MasterPageFile="~/Lists.Master" AutoEventWireup="true" CodeBehind="prodsub.aspx.cs" Inherits="Zaltator.prodsub" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <form id="form1" runat="server">
        <h3>Substitutos do produto <%: Request.QueryString["id"] %> na ficha <%: Request.QueryString["ficha"] %></h3>
        <p>Produto: <asp:TextBox ID="nomeprd" runat="server" placeholder="Digite parte do nome" />
            <select name="idproduto" id="idproduto"></select>
            <asp:Button ID="btnadd" runat="server" Text="Adicionar" OnClick="addproduto" /></p>
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsBase" AutoGenerateColumns="false" CssClass="table" ShowHeaderWhenEmpty="true">
            <Columns>
                <asp:BoundField DataField="CODIGOPRD" HeaderText="Código" />
                <asp:BoundField DataField="NOMEFANTASIA" HeaderText="Produto" />
                <asp:BoundField DataField="QTDUSADA" HeaderText="Quantidade" />
                <asp:TemplateField><ItemTemplate>
                    <asp:Button ID="btnremove" runat="server" Text="Remover" CommandArgument='<%# Eval("IDPRD") %>' OnClick="removeprod" />
                </ItemTemplate></asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsBase" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT S.IDPRD, T.CODIGOPRD, T.NOMEFANTASIA, S.QTDUSADA FROM KCOMPSUBSTITUTO S(NOLOCK) JOIN TPRD T(NOLOCK) ON T.IDPRD=S.IDPRD AND T.CODCOLIGADA=S.CODCOLIGADA WHERE S.CODCOLIGADA=@CODCOLIGADA AND S.CODESTRUTURA=@CODESTRUTURA AND S.IDPRDORIGEM=@IDPRDORIGEM ORDER BY T.NOMEFANTASIA">
            <SelectParameters>
                <asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /><asp:QueryStringParameter Name="CODESTRUTURA" QueryStringField="ficha" />
                <asp:QueryStringParameter Name="IDPRDORIGEM" QueryStringField="id" />
            </SelectParameters>
        </asp:SqlDataSource>
    </form>
    <script>
        $('#nomeprd').on('input', function () {
            var nome = $(this).val();
            if (nome.length < 2) return;
            $.getJSON('singledit.aspx', { get: 'querysql', sql: 'produtos', nome: nome }, function (r) {
                $('#idproduto').empty();
                $.each(r, function (i, p) { $('#idproduto').append($('<option>').val(p.IDPRD).text(p.CODIGOPRD + ' - ' + p.NOMEFANTASIA)); });
            });
        });
    </script>
</asp:Content>
