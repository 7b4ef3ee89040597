<%@ Page Title="Centros de custo" Language="C#" MasterPageFile="~/Lists.Master" AutoEventWireup="true" CodeBehind="listccusto.aspx.cs" Inherits="Zaltator.listccusto" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <form id="form1" runat="server">
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsBase" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateField HeaderText="Código"><ItemTemplate>
                    <a href="#" onclick="window.opener.$('#CODCCUSTO').val(this.innerText); window.close(); return false;"><%# Eval("CODCCUSTO") %></a>
                </ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="NOME" HeaderText="Nome" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsBase" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" OnSelecting="dsBase_Selecting"
            SelectCommand="SELECT CODCCUSTO, NOME FROM GCCUSTO(NOLOCK) WHERE CODCOLIGADA=@CODCOLIGADA ORDER BY CODCCUSTO">
            <SelectParameters><asp:Parameter Name="CODCOLIGADA" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
    <script>$('.table').DataTable({ fixedHeader: true, paginate: false });</script>
</asp:Content>
