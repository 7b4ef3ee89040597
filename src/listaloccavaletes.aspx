<%@ Page Title="Locais de cavaletes" Language="C#" MasterPageFile="~/Lists.Master" AutoEventWireup="true" CodeBehind="listaloccavaletes.aspx.cs" Inherits="Zaltator.listaloccavaletes" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <form id="form1" runat="server">
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsBlocos" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateField HeaderText="Local"><ItemTemplate>
                    <a href="#" onclick="window.opener.$('#codloccavalete').val(this.innerText); window.close(); return false;"><%# Eval("CODLOCALIZACAO") %></a>
                </ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="DESCRICAO" HeaderText="Descrição" />
                <asp:BoundField DataField="CAVALETES" HeaderText="Cavaletes" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsBlocos" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT L.CODLOCALIZACAO, L.DESCRICAO, (SELECT COUNT(*) FROM ZCAVALETE C(NOLOCK) WHERE C.CODLOCCAVALETE=L.CODLOCALIZACAO AND C.CODCOLIGADA=L.CODCOLIGADA AND C.ATIVO=1) CAVALETES FROM ZLOCALIZACAO L(NOLOCK) WHERE L.CODCOLIGADA=@CODCOLIGADA ORDER BY L.CODLOCALIZACAO">
            <SelectParameters><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
    <script>$('.table').DataTable({ fixedHeader: true, paginate: false });</script>
</asp:Content>
