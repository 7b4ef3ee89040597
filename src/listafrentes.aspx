<%@ Page Title="Frentes" Language="C#" MasterPageFile="~/Lists.Master" AutoEventWireup="true" CodeBehind="listafrentes.aspx.cs" Inherits="Zaltator.listafrentes" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <form id="form1" runat="server">
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsBlocos" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateField HeaderText="Frente"><ItemTemplate>
                    <a href="#" onclick="window.opener.$('#codfrente').val(this.innerText); window.close(); return false;"><%# Eval("CODFRENTE") %></a>
                </ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="DESCRICAO" HeaderText="Descrição" />
                <asp:BoundField DataField="MATERIAL" HeaderText="Material" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsBlocos" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT F.CODFRENTE, F.DESCRICAO, T.DESCRICAO MATERIAL FROM ZFRENTEMATERIAL F(NOLOCK) LEFT JOIN ZFRENTEMATERIALITM I(NOLOCK) ON I.CODFRENTE=F.CODFRENTE AND I.CODCOLIGADA=F.CODCOLIGADA LEFT JOIN TTB4 T(NOLOCK) ON T.CODTB4=I.CODTBFAT AND T.CODCOLIGADA=I.CODCOLIGADA WHERE F.CODCOLIGADA=@CODCOLIGADA ORDER BY F.CODFRENTE, T.DESCRICAO">
            <SelectParameters><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
    <p>Vincular material à frente: <input id="vfrente" placeholder="Frente" /> <input id="codtbfat" placeholder="Material" />
        <a href="#" onclick="window.open('listmat.aspx', 'mat', 'width=600,height=500'); return false;">Materiais</a>
        <input type="button" value="Vincular" onclick="vincular();" /></p>
    <script>
        function vincular() {
            $.get('singledit.aspx', { get: 'VincMatFrente', codfrente: $('#vfrente').val(), codtbfat: $('#codtbfat').val() }, function () { location.reload(); })
                .fail(function () { toastr.warning('Material não vinculado !'); });
        }
    </script>
    <script>$('.table').DataTable({ fixedHeader: true, paginate: false });</script>
</asp:Content>
