<%@ Page Title="Materiais" Language="C#" MasterPageFile="~/Lists.Master" AutoEventWireup="true" CodeBehind="listmat.aspx.cs" Inherits="Zaltator.listmat" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <form id="form1" runat="server">
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsChapas" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateField HeaderText="Código"><ItemTemplate>
                    <a href="#" onclick="window.opener.$('#codtbfat').val(this.innerText); window.close(); return false;"><%# Eval("CODTB4") %></a>
                </ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="DESCRICAO" HeaderText="Material" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsChapas" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT CODTB4, DESCRICAO FROM TTB4(NOLOCK) WHERE CODCOLIGADA=@CODCOLIGADA ORDER BY DESCRICAO">
            <SelectParameters><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
    <script>$('.table').DataTable({ fixedHeader: true, paginate: false });</script>
</asp:Content>
