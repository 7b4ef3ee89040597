<%@ Page Title="Departamentos" Language="C#" MasterPageFile="~/Lists.Master" AutoEventWireup="true" CodeBehind="listdep.aspx.cs" Inherits="Zaltator.listdep" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <form id="form1" runat="server">
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsBase" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateField HeaderText="Código"><ItemTemplate>
                    <a href="#" onclick="window.opener.$('#CODDEPARTAMENTO').val(this.innerText); window.close(); return false;"><%# Eval("CODDEPARTAMENTO") %></a>
                </ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="NOME" HeaderText="Nome" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsBase" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" OnSelecting="dsBase_Selecting"
            SelectCommand="SELECT CODDEPARTAMENTO, NOME FROM GDEPTO(NOLOCK) WHERE CODCOLIGADA=@CODCOLIGADA AND CODFILIAL=@CODFILIAL ORDER BY CODDEPARTAMENTO">
            <SelectParameters><asp:Parameter Name="CODCOLIGADA" /><asp:Parameter Name="CODFILIAL" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
    <script>$('.table').DataTable({ fixedHeader: true, paginate: false });</script>
</asp:Content>
