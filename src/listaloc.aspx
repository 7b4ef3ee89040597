<%@ Page Title="Localizações" Language="C#" MasterPageFile="~/Lists.Master" AutoEventWireup="true" CodeBehind="listaloc.aspx.cs" Inherits="Zaltator.listaloc" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <form id="form1" runat="server">
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsBlocos" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateField HeaderText="Código"><ItemTemplate>
                    <a href="#" onclick="window.opener.$('#codlocalizacao').val(this.innerText); window.close(); return false;"><%# Eval("CODLOCALIZACAO") %></a>
                </ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="DESCRICAO" HeaderText="Descrição" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsBlocos" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT CODLOCALIZACAO, DESCRICAO FROM ZLOCALIZACAO(NOLOCK) WHERE CODCOLIGADA=@CODCOLIGADA ORDER BY CODLOCALIZACAO">
            <SelectParameters><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
    <script>$('.table').DataTable({ fixedHeader: true, paginate: false });</script>
</asp:Content>
