<%@ Page Title="Cavaletes" Language="C#" MasterPageFile="~/Lists.Master" AutoEventWireup="true" CodeBehind="listcav.aspx.cs" Inherits="Zaltator.listcav" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <form id="form1" runat="server">
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsBlocos" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateField HeaderText="Cavalete"><ItemTemplate>
                    <a href="#" onclick="window.opener.$('#codcavalete').val(this.innerText); window.close(); return false;"><%# Eval("CODCAVALETE") %></a>
                </ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="DESCRICAO" HeaderText="Descrição" />
                <asp:BoundField DataField="CODLOCCAVALETE" HeaderText="Localização" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsBlocos" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT CODCAVALETE, DESCRICAO, CODLOCCAVALETE FROM ZCAVALETE(NOLOCK) WHERE CODCOLIGADA=@CODCOLIGADA AND ATIVO=1 ORDER BY CODCAVALETE">
            <SelectParameters><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
    <script>$('.table').DataTable({ fixedHeader: true, paginate: false });</script>
</asp:Content>
