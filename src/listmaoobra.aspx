<%@ Page Title="Mão de obra" Language="C#" MasterPageFile="~/Lists.Master" AutoEventWireup="true" CodeBehind="listmaoobra.aspx.cs" Inherits="Zaltator.listmaoobra" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <form id="form1" runat="server">
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsTear" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateField HeaderText="Código"><ItemTemplate>
                    <a href="#" onclick="window.opener.$('#DropDownList2').val(this.innerText); window.close(); return false;"><%# Eval("CODMO") %></a>
                </ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="NOMEFUNC" HeaderText="Nome" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsTear" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT CODMO, NOMEFUNC FROM KMAOOBRA(NOLOCK) WHERE CODCOLIGADA=@CODCOLIGADA ORDER BY NOMEFUNC">
            <SelectParameters><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
    <script>$('.table').DataTable({ fixedHeader: true, paginate: false });</script>
</asp:Content>
