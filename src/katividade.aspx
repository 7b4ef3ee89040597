<%@ Page Title="Atividades" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="katividade.aspx.cs" Inherits="Zaltator.katividade" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <h3><asp:Label ID="Label1" runat="server" Text="Atividades" /></h3>
        <p><asp:Button ID="Button4" runat="server" Text="Nova atividade" OnClientClick="location.href='katvedit.aspx?id=-1'; return false;" /></p>
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsCarga" AutoGenerateColumns="false" CssClass="table" ShowHeaderWhenEmpty="true">
            <Columns>
                <asp:TemplateField HeaderText="Código"><ItemTemplate><a href="katvedit.aspx?id=<%# HttpUtility.UrlEncode(Eval("CODIGO").ToString()) %>"><%# Eval("CODIGO") %></a></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="DESCRICAO" HeaderText="Descrição" />
                <asp:BoundField DataField="EXECUCAO" HeaderText="Execução" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsCarga" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" OnSelecting="dsCarga_Selecting"
            SelectCommand="SELECT CODATIVIDADE CODIGO, DSCATIVIDADE DESCRICAO, EXECUCAO FROM KATIVIDADE(NOLOCK) WHERE CODCOLIGADA=@CODCOLIGADA ORDER BY CODATIVIDADE">
            <SelectParameters><asp:Parameter Name="CODCOLIGADA" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
    <script>$('.table').DataTable({ fixedHeader: true, paginate: false });</script>
</asp:Content>
