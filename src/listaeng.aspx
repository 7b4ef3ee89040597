<%@ Page Title="Fichas técnicas" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="listaeng.aspx.cs" Inherits="Zaltator.listaeng" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <h3>Fichas técnicas</h3>
        <p><asp:Button ID="btnbuscacustomer" runat="server" Text="Nova ficha técnica" OnClientClick="location.href='fichaedit.aspx?id=-1'; return false;" />
            <asp:Button ID="Button1" runat="server" Text="Atualizar" /></p>
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsTear" AutoGenerateColumns="false" CssClass="table" ShowHeaderWhenEmpty="true">
            <Columns>
                <asp:TemplateField HeaderText="Código"><ItemTemplate><a href="fichaedit.aspx?id=<%# HttpUtility.UrlEncode(Eval("CODESTRUTURA").ToString()) %>"><%# Eval("CODESTRUTURA") %></a></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="DSCESTRUTURA" HeaderText="Descrição" />
                <asp:BoundField DataField="NOMEFANTASIA" HeaderText="Produto" />
                <asp:BoundField DataField="DUREZA" HeaderText="Dureza" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsTear" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT E.CODESTRUTURA, E.DSCESTRUTURA, T.NOMEFANTASIA, E.DUREZA FROM KESTRUTURA E(NOLOCK) LEFT JOIN TPRD T(NOLOCK) ON T.IDPRD=E.IDPRODUTO AND T.CODCOLIGADA=E.CODCOLIGADA WHERE E.CODCOLIGADA=@CODCOLIGADA ORDER BY E.CODESTRUTURA">
            <SelectParameters><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
</asp:Content>
