<%@ Page Title="Produtos" Language="C#" MasterPageFile="~/Lists.Master" AutoEventWireup="true" CodeBehind="listprod.aspx.cs" Inherits="Zaltator.listprod" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <form id="form1" runat="server">
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsBase" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateField HeaderText="Id"><ItemTemplate>
                    <a href="#" onclick="window.opener.$('#IDPRODUTO').val(this.innerText); window.close(); return false;"><%# Eval("IDPRD") %></a>
                </ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="CODIGOPRD" HeaderText="Código" />
                <asp:BoundField DataField="NOMEFANTASIA" HeaderText="Produto" />
                <asp:BoundField DataField="CODUNDCONTROLE" HeaderText="Unidade" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsBase" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" OnSelecting="dsBase_Selecting"
            SelectCommand="SELECT IDPRD, CODIGOPRD, NOMEFANTASIA, CODUNDCONTROLE FROM TPRD(NOLOCK) WHERE CODCOLIGADA=@CODCOLIGADA AND INATIVO=0 ORDER BY NOMEFANTASIA">
            <SelectParameters><asp:Parameter Name="CODCOLIGADA" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
    <script>$('.table').DataTable({ fixedHeader: true, paginate: false });</script>
</asp:Content>
