<%@ Page Title="Tratamentos" Language="C#" MasterPageFile="~/Lists.Master" AutoEventWireup="true" CodeBehind="listatrat.aspx.cs" Inherits="Zaltator.listatrat" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <form id="form1" runat="server">
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsBlocos" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateField HeaderText="Código"><ItemTemplate>
                    <a href="#" onclick="window.opener.$('#tratmat').val(this.innerText); window.close(); return false;"><%# Eval("CODCLIENTE") %></a>
                </ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="DESCRICAO" HeaderText="Descrição" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsBlocos" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT CODCLIENTE, DESCRICAO FROM GCONSIST(NOLOCK) WHERE CODCOLIGADA=@CODCOLIGADA AND CODTABELA='TRATMAT' ORDER BY DESCRICAO">
            <SelectParameters><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
    <script>$('.table').DataTable({ fixedHeader: true, paginate: false });</script>
</asp:Content>
