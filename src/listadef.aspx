<%@ Page Title="Defeitos" Language="C#" MasterPageFile="~/Lists.Master" AutoEventWireup="true" CodeBehind="listadef.aspx.cs" Inherits="Zaltator.listadef" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <form id="form1" runat="server">
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsBlocos" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
            <Columns>
                <asp:BoundField DataField="CODDEFEITO" HeaderText="Código" />
                <asp:TemplateField HeaderText="Defeito"><ItemTemplate>
                    <a href="#" onclick="var p = window.opener.$('#parecertec'); p.val($.trim(p.val() + ' ' + this.innerText)); window.close(); return false;"><%# Eval("DESCRICAO") %></a>
                </ItemTemplate></asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsBlocos" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT CODDEFEITO, DESCRICAO FROM ZSDDEFEITO(NOLOCK) ORDER BY DESCRICAO" />
    </form>
    <script>$('.table').DataTable({ fixedHeader: true, paginate: false });</script>
</asp:Content>
