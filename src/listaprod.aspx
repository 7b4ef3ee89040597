<%@ Page Title="Produtos" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="listaprod.aspx.cs" Inherits="Zaltator.listaprod" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h3><asp:Label ID="Label1" runat="server" Text="Produtos" /></h3>
        <asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate>
            <p>Nome: <input type="text" name="input_nome" id="input_nome" /> Código: <input type="text" name="input_pais" id="input_pais" /> (use % para parte do texto)
                <asp:Button ID="btnbuscacustomer" runat="server" Text="Buscar" OnClick="btnbuscacustomer_Click" />
                <asp:Button ID="Button1" runat="server" Text="Limpar" OnClientClick="location.href='listaprod.aspx'; return false;" /></p>
        </ContentTemplate></asp:UpdatePanel>
        <asp:UpdatePanel ID="UpdatePanel2" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <asp:GridView ID="GridView1" runat="server" DataSourceID="connection34" AutoGenerateColumns="false" CssClass="table" ShowHeaderWhenEmpty="true">
                <Columns>
                    <asp:TemplateField HeaderText="Id"><ItemTemplate><a href="prodedit.aspx?id=<%# HttpUtility.UrlEncode(Eval("IDPRD").ToString()) %>"><%# Eval("IDPRD") %></a></ItemTemplate></asp:TemplateField>
                    <asp:BoundField DataField="CODIGOPRD" HeaderText="Código" />
                    <asp:BoundField DataField="NOMEFANTASIA" HeaderText="Produto" />
                    <asp:BoundField DataField="CODUNDCONTROLE" HeaderText="Unidade" />
                    <asp:BoundField DataField="SALDOGERALFISICO" HeaderText="Saldo" />
                    <asp:BoundField DataField="STATUS" HeaderText="Situação" />
                </Columns>
            </asp:GridView>
        </ContentTemplate></asp:UpdatePanel>
        <asp:SqlDataSource ID="connection34" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" OnSelecting="connection34_Selecting"
            SelectCommand="SELECT TOP 200 IDPRD, CODIGOPRD, UPPER(NOMEFANTASIA) NOMEFANTASIA, CODUNDCONTROLE, SALDOGERALFISICO, CASE WHEN INATIVO='1' THEN 'Inativo' ELSE 'Ativo' END AS STATUS FROM TPRD(NOLOCK) WHERE CODCOLIGADA IN (0,@codcoligada) ORDER BY NOMEFANTASIA">
            <SelectParameters><asp:SessionParameter Name="codcoligada" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
</asp:Content>
