<%@ Page Title="Materiais de recortados" Language="C#" MasterPageFile="~/Lists.Master" AutoEventWireup="true" CodeBehind="listmatrecortados.aspx.cs" Inherits="Zaltator.listmatrecortados" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <form id="form1" runat="server">
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsChapas" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
            <Columns>
                <asp:BoundField DataField="CODIGOPRD" HeaderText="Código" />
                <asp:TemplateField HeaderText="Produto"><ItemTemplate>
                    <a href="#" onclick="if (window.opener) window.opener.$('#DropDownList6').val('<%# Eval("IDPRD") %>').change(); window.close(); return false;"><%# Eval("NOMEFANTASIA") %></a>
                </ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="COMPRIMENTO" HeaderText="Comprimento" />
                <asp:BoundField DataField="LARGURA" HeaderText="Largura" />
                <asp:BoundField DataField="ESPESSURA" HeaderText="Espessura" />
                <asp:BoundField DataField="CODESTRUTURA" HeaderText="Ficha" />
                <asp:TemplateField><ItemTemplate><a href='linetempedit.aspx?id=<%# Eval("IDPRD") %>'>Medidas</a></ItemTemplate></asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsChapas" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT T.IDPRD, T.CODIGOPRD, T.NOMEFANTASIA, T.COMPRIMENTO, T.LARGURA, T.ESPESSURA, E.CODESTRUTURA FROM KESTRUTURA E(NOLOCK) JOIN TPRD T(NOLOCK) ON T.IDPRD=E.IDPRODUTO AND T.CODCOLIGADA=E.CODCOLIGADA WHERE E.FINALIDADE=3 AND E.STATUSESTR=1 AND E.CODCOLIGADA=@CODCOLIGADA ORDER BY T.NOMEFANTASIA">
            <SelectParameters><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
    <script>$('.table').DataTable({ fixedHeader: true, paginate: false });</script>
</asp:Content>
