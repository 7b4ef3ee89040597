<%@ Page Title="Teares" Language="C#" MasterPageFile="~/Lists.Master" AutoEventWireup="true" CodeBehind="listtear.aspx.cs" Inherits="Zaltator.listtear" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <form id="form1" runat="server">
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsTear" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateField HeaderText="Tear"><ItemTemplate>
                    <a href="#" onclick="window.opener.$('#tear').val(this.innerText); window.close(); return false;"><%# Eval("CODEQUIPAMENTO") %></a>
                </ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="DSCEQUIPAMENTO" HeaderText="Descrição" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsTear" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT CODEQUIPAMENTO, DSCEQUIPAMENTO FROM KEQUIPAMENTO(NOLOCK) WHERE CODCOLIGADA=@CODCOLIGADA ORDER BY CODEQUIPAMENTO">
            <SelectParameters><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
    <script>$('.table').DataTable({ fixedHeader: true, paginate: false });</script>
</asp:Content>
